using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TELSALIA.UI
{
	/// <summary>
	/// SpriteText.
	/// </summary>
	public class SpriteText : MonoBehaviour
	{
		#region Fields
		[SerializeField]
		GlyphMap				_glyphMap = new GlyphMap();

		[SerializeField]
		List<SpriteChar>		_characters = new List<SpriteChar>();

		[SerializeField]
		Color					_defaultColor = Color.white;

		[SerializeField]
		GameObject 				_charPrefab;

		[SerializeField]
		float					_fixedWidth = 16.0f;
		// ignore fixed width when kerning is enabled
		[SerializeField]
		SpriteTextAlignment 	_alignment;

		[SerializeField]
		bool					_kerning;
		[SerializeField]
		float					_margine;

		StringBuilder			_buffer;
		#endregion

		#region Properties
		public SpriteChar this[int index]
		{
			get
			{
				if( Characters.Count <= index )
				{
					return null;
				}
				return Characters[index];
			}
		}

		protected	GlyphMap GlyphMap
		{
			get { return _glyphMap; }
		}

		List<SpriteChar> Characters
		{
			get { return _characters; }
		}

		GameObject CharPrefab
		{
			get { return _charPrefab; }
		}

		public SpriteTextAlignment Alignment
		{
			get { return _alignment; }
			set { _alignment = value; }
		}

		bool IsKerning
		{
			get { return _kerning; }
			set { _kerning = value; }
		}

		float FixedWidth
		{
			get {
				if( IsKerning )
				{
					return 0.0f;
				}
				return _fixedWidth;
			}
			set { _fixedWidth = value; }
		}

		float Margine
		{
			get { return _margine; }
			set { _margine = value; }
		}

		public StringBuilder Buffer
		{
			get { return _buffer; }
			set { _buffer = value; }
		}

		public Color DefaultColor
		{
			get { return _defaultColor; }
			set { _defaultColor = value; }
		}
		#endregion

		#region MonoBehaviour
		protected virtual void Update()
		{
			if( Buffer == null ) return;

			int reqLength = Buffer.Length;
			int temp = Characters.Count;
			for(; temp < reqLength; ++temp ) // Generate SpriteChar objects
			{
				var cObj = Instantiate( CharPrefab );
				var cTemp = cObj.GetComponent<SpriteChar>();
				cObj.layer = this.gameObject.layer;
				cObj.transform.parent = this.transform;
				cObj.transform.localScale = Vector3.one;
				cTemp.GlyphMap = GlyphMap;
				cTemp.Color = DefaultColor;
				cTemp.Character = Buffer[temp];
				Characters.Add( cTemp );
			}

			temp = 0;
			for(; temp < reqLength; ++temp ) // Update characters
			{
				var cTemp = Characters[temp];
				cTemp.Character = Buffer[temp];
			}

			float totalWidth = GetTotalWidth();
			Vector3 sPos = Vector3.zero;
			switch( Alignment )
			{
				case SpriteTextAlignment.Left  :                     break;
				case SpriteTextAlignment.Center: sPos.x -= totalWidth * 0.5f; break;
				case SpriteTextAlignment.Right : sPos.x -= totalWidth;        break;
			}

			for(temp = 0; temp < reqLength; ++temp ) // Update positions
			{
				var cTemp   = Characters[temp];
				var cWidth  = cTemp.CurrentWidth;
				float offset = sPos.x;
				if( IsKerning )
				{
					cTemp.transform.localPosition = (sPos + cTemp.CurrentOffset);
					sPos.x = offset + cWidth;
				}
				else
				{
					sPos.x +=  (FixedWidth - cWidth) * 0.5f;
					cTemp.transform.localPosition = (sPos + cTemp.CurrentOffset);
					sPos.x = offset + FixedWidth;
				}
				sPos.x += Margine;
				cTemp.SetActive();
			}

			for(; temp < Characters.Count; ++temp ) // Deactivates
			{
				var cTemp = Characters[temp];
				cTemp.SetActive( false );
			}
		}
		#endregion

		#region Private functions
		float GetTotalWidth()
		{
			float sum = 0.0f;
			int reqLength = Buffer.Length;
			if( IsKerning )
			{
				for(int i = 0; i < reqLength; ++i )
				{
					var cTemp = Characters[i];
					sum += (cTemp.CurrentWidth + Margine);
				}
			}
			else
			{
				sum = (FixedWidth + Margine) * Buffer.Length;
			}

			if( reqLength > 0 )
			{
				sum -= Margine;
			}

			return sum;
		}
		#endregion

		#region Public functions
		public void SetColor( Color value )
		{
			DefaultColor = value;
			for(int i = 0; i < Characters.Count; ++i )
			{
				var cTemp = Characters[i];
				cTemp.Color = value;
			}
		}

		public void SetColorAt( Color value, int index )
		{
			var chr = this[index];
			if( null != chr )
			{
				chr.Color = value;
			}
		}
		#endregion
	} // end of class
} // end of namespace
