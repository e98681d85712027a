/*
 * Lays out Buffer as a row of SpriteChar children, one per character. Each Update instantiates
 * CharPrefab for indices beyond the pool, assigns characters, and finds the total width for the
 * alignment. It then places each child from that starting x and deactivates leftovers instead of
 * destroying them. With kerning, each character advances by its own glyph width; otherwise each
 * takes a FixedWidth slot with the glyph centred in it.
 */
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
				// Returns null for any index at or past Count.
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
				// Reads as 0 while kerning is on.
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
			int index = Characters.Count;
			for(; index < reqLength; ++index ) // Generate SpriteChar objects
			{
				// The prefab must carry a SpriteChar. Each new child shares this text's GlyphMap
				// and starts in DefaultColor.
				var go = Instantiate( CharPrefab );
				var spriteChar = go.GetComponent<SpriteChar>();
				go.layer = this.gameObject.layer;
				go.transform.parent = this.transform;
				go.transform.localScale = Vector3.one;
				spriteChar.GlyphMap = GlyphMap;
				spriteChar.Color = DefaultColor;
				spriteChar.Character = Buffer[index];
				Characters.Add( spriteChar );
			}

			index = 0;
			for(; index < reqLength; ++index ) // Update characters
			{
				var spriteChar = Characters[index];
				spriteChar.Character = Buffer[index];
			}

			float totalWidth = GetTotalWidth();
			Vector3 sPos = Vector3.zero;
			switch( Alignment )
			{
				case SpriteTextAlignment.Left  :                     break;
				// Centre starts at minus half the width: three fixed slots of 16 with margin 2
				// total 52, so the first slot starts at x = −26.
				case SpriteTextAlignment.Center: sPos.x -= totalWidth * 0.5f; break;
				case SpriteTextAlignment.Right : sPos.x -= totalWidth;        break;
			}

			for(index = 0; index < reqLength; ++index ) // Update positions
			{
				var spriteChar = Characters[index];
				var cWidth  = spriteChar.CurrentWidth;
				float offset = sPos.x;
				if( IsKerning )
				{
					spriteChar.transform.localPosition = (sPos + spriteChar.CurrentOffset);
					sPos.x = offset + cWidth;
				}
				else
				{
					// Centres the glyph in its slot: a 10-wide glyph in a 16 slot starts 3 units
					// in, and the next slot begins at offset + FixedWidth.
					sPos.x +=  (FixedWidth - cWidth) * 0.5f;
					spriteChar.transform.localPosition = (sPos + spriteChar.CurrentOffset);
					sPos.x = offset + FixedWidth;
				}
				sPos.x += Margine;
				spriteChar.SetActive();
			}

			for(; index < Characters.Count; ++index ) // Deactivates
			{
				var spriteChar = Characters[index];
				spriteChar.SetActive( false );
			}
		}
		#endregion

		#region Private functions
		/// <summary>
		/// Sums the advances and drops one trailing margin: widths 10 and 12 with margin 2 give 24.
		/// Kerning reads each child's width, so Update creates the children before calling this.
		/// </summary>
		float GetTotalWidth()
		{
			float sum = 0.0f;
			int reqLength = Buffer.Length;
			if( IsKerning )
			{
				for(int i = 0; i < reqLength; ++i )
				{
					var spriteChar = Characters[i];
					sum += (spriteChar.CurrentWidth + Margine);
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
			// Also updates DefaultColor so that children created later match.
			DefaultColor = value;
			for(int i = 0; i < Characters.Count; ++i )
			{
				var spriteChar = Characters[i];
				spriteChar.Color = value;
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
