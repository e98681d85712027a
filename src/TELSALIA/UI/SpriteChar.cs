/*
 * Shows one character as a sprite on a SpriteRenderer, looking up its glyph in a GlyphMap. Setting
 * Character only records a request. Update swaps the sprite when that request differs from the
 * shown character, and copies Color to the renderer when the two differ. Size and offset reads use
 * the requested character, so layout can run before the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TELSALIA.UI
{
	/// <summary>
	/// SpriteChar.
	/// </summary>
	public class SpriteChar : MonoBehaviour
	{
		#region Fields
		[SerializeField]
		GlyphMap 		_glyphMap;

		[SerializeField]
		char			_currentChar;
		[SerializeField]
		char			_requestChar;

		[SerializeField]
		SpriteRenderer	_renderer;

		Glyph			_glyph;
		Color			_color 		= Color.white;
		#endregion

		#region Properties
		public GlyphMap GlyphMap
		{
			private get { return _glyphMap; }
			set { _glyphMap = value; }
		}

		char CurrentChar
		{
			get { return _currentChar; }
			set { _currentChar = value; }
		}

		char RequestChar
		{
			get { return _requestChar; }
			set { _requestChar = value; }
		}

		public char Character
		{
			get { return RequestChar; }
			set { RequestChar = value; }
		}

		SpriteRenderer Renderer
		{
			get { return _renderer; }
			set { _renderer = value; }
		}

		/// <summary>
		/// Cached glyph for the requested character. It is filled from the map only while null, and
		/// Update clears it when the character changes.
		/// </summary>
		Glyph Glyph
		{
			get
			{
				if( _glyph == null )
				{
					_glyph = GlyphMap[RequestChar];
				}
				return _glyph;
			}
			set { _glyph = value; }
		}

		public Color Color
		{
			get { return _color; }
			set { _color = value; }
		}

		float Opacity
		{
			get { return _color.a; }
			set { _color.a = Mathf.Clamp01( value ); }
		}

		public Vector2 CurrentSize
		{
			get
			{
				var glyph = Glyph;
				// Until Update applies a new character, the cached glyph belongs to the old one,
				// so the map is queried directly.
				if( CurrentChar != RequestChar )
				{
					glyph = GlyphMap[RequestChar];
				}
				if( glyph == null ) return Vector2.zero;
				return glyph.Size;
			}
		}

		public float CurrentWidth
		{
			get { return CurrentSize.x; }
		}

		public float CurrentHeight
		{
			get { return CurrentSize.y; }
		}

		public Vector3 CurrentOffset
		{
			get
			{
				var glyph = Glyph;
				if( CurrentChar != RequestChar )
				{
					glyph = GlyphMap[RequestChar];
				}
				if( glyph == null ) return Vector3.zero;
				return glyph.Offset;
			}
		}
		#endregion

		#region MonoBehaviour
		void Awake()
		{
			Renderer = GetComponent<SpriteRenderer>();
		}

		void Update()
		{
			if( Renderer == null ) return;

			// Update character
			if( RequestChar != CurrentChar )
			{
				// Clearing the cache makes the next read fetch the glyph for RequestChar. If that
				// lookup gives null, the old sprite stays, but the character is still marked
				// current.
				Glyph = null; // Set null to update next glyph
				if( Glyph != null )
				{
					Renderer.sprite = Glyph.Sprite;
				}
				CurrentChar = RequestChar;
			}

			if( Renderer.color != Color )
			{
				Renderer.color = Color;
			}
		}
		#endregion

		#region Public functions
		public void SetActive( bool value = true )
		{
			gameObject.SetActive( value );
		}
		#endregion
	} // end of class
} // end of namespace
