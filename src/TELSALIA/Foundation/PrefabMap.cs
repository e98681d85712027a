/*
 * Serializable string-to-GameObject map and its pair type, edited in the inspector and looked up
 * by key.
 */
using System;
using UnityEngine;

/////////////////////////////////////////////////////////////////

namespace TELSALIA.Foundation
{
	[Serializable]
	public class PrefabMap : InspectableMap< string, GameObject, PrefabMapPair > {}

	[Serializable]
	public class PrefabMapPair : InspectableKvp< string, GameObject > {}
}
