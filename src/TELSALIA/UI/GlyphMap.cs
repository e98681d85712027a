using UnityEngine;
using TELSALIA.Foundation;

namespace TELSALIA.UI
{
	/// <summary>
	/// グリフマップ.
	/// </summary>
	[System.Serializable]
	public class GlyphMap : InspectableMap<char, Glyph, GlyphMapPair>
	{
		#region Constructor
		#endregion
	} // end of class
} // end of namespace
