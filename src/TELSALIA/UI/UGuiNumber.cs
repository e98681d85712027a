/*
 * Renders a clamped integer through UGuiText, reformatting only when the requested value changes.
 * Update clamps the request, clears Buffer, and raises FormatEvent so a listener appends the text,
 * then lets the base class lay it out. Start installs DefaultFormatter.
 */
using System;
using System.Text;
using UnityEngine;

namespace TELSALIA.UI
{
	/// <summary>
	/// UGuiNumber.
	/// </summary>
	public class UGuiNumber : UGuiText
	{
		#region Fields
		[SerializeField]
		int _minValue = int.MinValue;
		[SerializeField]
		int _maxValue = int.MaxValue;

		[SerializeField]
		int _currentValue = int.MaxValue;
		[SerializeField]
		int _requestValue = 0;

		[SerializeField]
		FormatEvent		_formatEvent = new FormatEvent();
		#endregion

		#region Properties
		public int MinValue
		{
			get { return _minValue; }
			set { _minValue = value; }
		}

		public int MaxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; }
		}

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

		FormatEvent FormatEvent
		{
			get { return _formatEvent; }
		}

		public UnityEngine.Events.UnityAction<UGuiNumber> Formatter
		{
			set
			{
				// Inspector listeners take precedence: a formatter set in code replaces runtime
				// listeners only when there are no persistent ones.
				if( 0 >= FormatEvent.GetPersistentEventCount() )
				{
					FormatEvent.RemoveAllListeners();
					FormatEvent.AddListener( value );
				}
			}
		}
		#endregion

		#region MonoBehaviour
		void Start()
		{
			Formatter = DefaultFormatter;
		}

		protected override void Update()
		{
			if( RequestValue == CurrentValue ) return;

			CurrentValue = RequestValue;
			int curVal   = Mathf.Clamp( CurrentValue, MinValue, MaxValue );
			// Writing the clamped value back means a request of 150 with MaxValue 100 reads back
			// as 100 and is not reformatted the next frame.
			RequestValue = CurrentValue = curVal;

			if( Buffer == null )
			{
				Buffer = new StringBuilder( 16 );
			}

			Buffer.Length = 0;
			FormatEvent.Invoke( this );

			base.Update();
		}
		#endregion

		#region Public functions
		public void DefaultFormatter( UGuiNumber o )
		{
			o.Buffer.Append( o.Value.ToString() );
		}

		public void N0Formatter( UGuiNumber o )
		{
			o.Buffer.Append( o.Value.ToString( "N0" ) );
		} 
		#endregion
	} // end of class
} // end of namespace
