/*
 * Serializable string-to-Sprite map and its pair type, edited in the inspector and looked up by
 * key.
 */
using System;
using UnityEngine;

/////////////////////////////////////////////////////////////////

namespace TELSALIA.Foundation
{
	[Serializable]
	public class SpriteMap : InspectableMap< string, Sprite, SpriteMapPair > {}

	[Serializable]
	public class SpriteMapPair : InspectableKvp< string, Sprite > {}
}
