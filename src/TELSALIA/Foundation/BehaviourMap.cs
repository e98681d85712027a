/*
 * Serializable string-to-MonoBehaviour map and its pair type, edited in the inspector and looked
 * up by key.
 */
using System;
using UnityEngine;

/////////////////////////////////////////////////////////////////

namespace TELSALIA.Foundation
{
	[Serializable]
	public class BehaviourMap : InspectableMap< string, MonoBehaviour, BehaviourMapPair > {}

	[Serializable]
	public class BehaviourMapPair : InspectableKvp< string, MonoBehaviour > {}
}
