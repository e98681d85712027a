using UnityEngine;
using TELSALIA.Foundation;

namespace TELSALIA.UI
{
	/// <summary>
	/// グリフマップペア.
	/// </summary>
	[System.Serializable]
	public class GlyphMapPair : InspectableKvp<char, Glyph> {}
} // end of namespace
