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
	public class ObjectMap : InspectableMap< string, GameObject, ObjectMapPair > {}

	[Serializable]
	public class ObjectMapPair : InspectableKvp< string, GameObject > {}
}
