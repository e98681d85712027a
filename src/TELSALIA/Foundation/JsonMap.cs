/*
 * Serializable string-to-TextAsset map and its pair type, edited in the inspector and looked up by
 * key.
 */
using System;
using UnityEngine;

/////////////////////////////////////////////////////////////////

namespace TELSALIA.Foundation
{
	[Serializable]
	public class JsonMap : InspectableMap< string, TextAsset, JsonMapPair > {}

	[Serializable]
	public class JsonMapPair : InspectableKvp< string, TextAsset > {}
}
