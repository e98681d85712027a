/*
 * Serializable string-to-string map and its pair type, edited in the inspector and looked up by
 * key.
 */
using System;
using UnityEngine;

/////////////////////////////////////////////////////////////////

namespace TELSALIA.Foundation
{
	[Serializable]
	public class StringMap : InspectableMap< string, string, StringMapPair > {}

	[Serializable]
	public class StringMapPair : InspectableKvp< string, string > {}
}
