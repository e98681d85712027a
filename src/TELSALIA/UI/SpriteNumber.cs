/*
 * Renders an integer through SpriteText, rebuilding the buffer only when the requested value
 * differs from the last one drawn. Without a FormatDelegate the value is written with ToString;
 * otherwise the delegate fills the buffer.
 */
using System;
using System.Text;
using UnityEngine;

namespace TELSALIA.UI
{
	/// <summary>
	/// SpriteNumber.
	/// </summary>
	public class SpriteNumber : SpriteText
	{
		#region Fields
		/// <summary>
		/// Starting at int.MaxValue makes the default request of 0 differ, so it is drawn on the
		/// first Update.
		/// </summary>
		[SerializeField]
		int _currentValue = int.MaxValue;
		[SerializeField]
		int _requestValue = 0;

		Action<StringBuilder,int>	_formatDelegate;
		#endregion

		#region Properties
		public int Value
		{
			get { return RequestValue; }
			set { RequestValue = value; }
		}

		int CurrentValue
		{
			get { return _currentValue; }
			set { _currentValue = value; }
		}

		public int RequestValue
		{
			private get { return _requestValue; }
			set { _requestValue = value; }
		}

		public Action<StringBuilder,int> FormatDelegate
		{
			get { return _formatDelegate; }
			set { _formatDelegate = value; }
		}
		#endregion

		#region Mono Behaviour
		protected override void Update()
		{
			if( RequestValue == CurrentValue ) return;

			if( Buffer == null )
			{
				Buffer = new StringBuilder( 16 );
			}

			Buffer.Length = 0;
			if( FormatDelegate == null )
			{
				Buffer.Append( RequestValue.ToString() );
			}
			else
			{
				FormatDelegate.Invoke( Buffer, Value );
			}

			base.Update();

			CurrentValue = RequestValue;
		}
		#endregion
	} // end of class
} // end of namespace
