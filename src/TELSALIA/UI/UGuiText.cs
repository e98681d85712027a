/*
 * Draws the text held in a StringBuilder as a row of child objects cloned from a prefab, one per
 * character, and lays them out again every frame. Update grows a pool of UGuiChar instances to fit
 * the buffer and gives each its character. It gets the row's width from GetTotalWidth, moves the
 * start point to suit the alignment, then places each character either by its own width or in a
 * fixed-width slot, with the margin added between characters. The pool never shrinks: characters
 * past the end of the buffer are hidden and are reused when the text grows again.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

namespace TELSALIA.UI
{
	public class UGuiText : MonoBehaviour
	{
		//========================================================================
		// Field members.
		//========================================================================
		[SerializeField]  GameObject _charPrefab;
		[SerializeField]  SpriteTextAlignment _alignment;
		[SerializeField]  bool _kerning;
		[SerializeField]  float _margine;
		               /// <summary>
		               /// Shared by reference with every character the pool creates.
		               /// </summary>
		               [SerializeField]  GlyphMap _glyphMap = new GlyphMap();
		
		/// <summary>
		/// Pool of character objects; only entries below Buffer.Length are shown, the rest stay
		/// hidden.
		/// </summary>
		[SerializeField]  List<UGuiChar> _characters = new List<UGuiChar>();
		StringBuilder _buffer;
		[SerializeField]  Color _defaultColor = Color.white;
		/// <summary>
		/// Slot width used only when kerning is off; FixedWidth reads 0 while kerning is on.
		/// </summary>
		[SerializeField] float _fixedWidth = 16;

		//========================================================================
		// Property members.
		//========================================================================
		public UGuiChar this[int index]
		{
			// Returns null past the end, so SetColorAt can ignore an index that is too large.
			get { return index < Characters.Count ? Characters[index] : null; }
		}

		protected GlyphMap GlyphMap
		{
			get { return _glyphMap; }
		}
		
		List<UGuiChar> Characters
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
			get { return IsKerning ? 0 : _fixedWidth; }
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

		//========================================================================
		// Private members.
		//========================================================================
		protected virtual void Update()
		{
			// With no buffer nothing is touched, so existing characters keep their last position
			// and visibility.
			if (Buffer == null) { return; }
			int bufLen = Buffer.Length;
			int charLen = Characters.Count;

			//when the length of the buffer is longer than char object list.
			for (int i = charLen; i < bufLen; i++)
			{
				// New objects take this object's layer and unit scale so that they render as part
				// of the text.
				GameObject go = Instantiate(CharPrefab);
				UGuiChar sp = go.GetComponent<UGuiChar>();
				go.name = CharPrefab.name;
				go.transform.SetParent(transform);
				go.layer = gameObject.layer;
				sp.RectTransform.localScale = Vector3.one;
				sp.GlyphMap = GlyphMap;
				sp.Color = DefaultColor;
				sp.Character = Buffer[i];
				Characters.Add(sp);
				sp.Apply();
			}
			
			//update sprites.
			for (int i = 0; i < bufLen; i++)
			{
				UGuiChar sp = Characters[i];
				sp.Character = Buffer[i];
			}
			
			//calculate the widht of whole text.
			float totalWidth = GetTotalWidth();
			
			//make the left-aligned position.
			Vector3 drawPos = Vector3.zero;
			switch (Alignment)
			{
			case SpriteTextAlignment.Left:
				break;
			case SpriteTextAlignment.Center:
				// Example with kerning off, FixedWidth 16, Margine 2 and three characters: the
				// total width is 52, so drawing starts at x = -26 and the row ends at +26.
				drawPos.x -= totalWidth * 0.5f;
				break;
			case SpriteTextAlignment.Right:
				drawPos.x -= totalWidth;
				break;
			}
			
			//update positions and visibilities.
			int index = 0;
			for ( ; index < bufLen; index++)
			{
				UGuiChar spchar = Characters[index];
				float w = spchar.CurrentWidth;
				float x = drawPos.x;
				if (IsKerning) {
					spchar.RectTransform.localPosition = drawPos + spchar.CurrentOffset;
					drawPos.x = x + w;
				} else {
					// Centres the character in its slot: a width of 10 in a slot of 16 moves it 3
					// to the right, and the next slot still starts at x + 16.
					drawPos.x += (FixedWidth - w) * 0.5f;
					spchar.RectTransform.localPosition = drawPos + spchar.CurrentOffset;
					drawPos.x = x + FixedWidth;
				}
				drawPos.x += Margine;
				spchar.SetActive(true);
			}
			
			//hide rest.
			for ( ; index < charLen; index++)
			{
				UGuiChar spchar = Characters[index];
				spchar.SetActive(false);
			}
		}
		
		//----------------------------------------------------------------
		float GetTotalWidth()
		{
			float w = 0;
			int len = Buffer.Length;
			if (IsKerning) {
				for (int i = 0; i < len; i++)
				{
					UGuiChar spchar = Characters[i];
					w += spchar.CurrentWidth + Margine;
				}
			} else {
				w = (FixedWidth + Margine) * Buffer.Length;
			}
			// The margin is counted once per character, so one is removed here because margins
			// only fall between characters.
			if(len>0){
				w-=Margine;
			}
			return w;
		}

		//========================================================================
		// Public members.
		//========================================================================
		// Sets the colour of every drawn character.
		public void SetColor(Color value)
		{
			// Storing the colour in DefaultColor also applies it to characters that the pool
			// creates later.
			DefaultColor = value;
			for (int i=0;i<Characters.Count;i++) {
				var ch = Characters[i];
				ch.Color = value;
			}
		}
		
		public void SetColorAt(Color value, int index)
		{
			var ch = this[index];
			if (ch != null)
			{
				ch.Color = value;
			}
		}
	}
}
