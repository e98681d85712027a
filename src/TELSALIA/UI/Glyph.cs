using UnityEngine;

namespace TELSALIA.UI
{
	/// <summary>
	/// グリフ.
	/// </summary>
	[System.Serializable]
	public class Glyph
	{
		#region Constructor
		#endregion

		#region Fields
		[SerializeField]
		Sprite 		_sprite;

		// If this value is 0, the size of sprite used for this glyph.
		[SerializeField]
		Vector2		_size = Vector2.zero;

		[SerializeField]
		Vector2		_offset = Vector2.zero;
		#endregion

		#region Properties
		public Sprite Sprite
		{
			get { return _sprite; }
		}

		public Vector2 RawSize
		{
			get { return Sprite.rect.size; }
		}

		public Vector2 Size
		{
			get {
				if( _size.magnitude == 0f )
				{
					return RawSize;
				}
				return _size;
			}
		}

		public Vector2 Offset
		{
			get { return _offset; }
		}
		#endregion
	} // end of class
} // end of namespace
