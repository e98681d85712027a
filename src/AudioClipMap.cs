/*
 * Serializable string-to-AudioClip map and its pair type, edited in the inspector and looked up by
 * key.
 */
using UnityEngine;
using System;
using TELSALIA.Foundation;

/////////////////////////////////////////////////////////////////

[Serializable]
public class AudioClipMap : InspectableMap< string, AudioClip, AudioClipMapPair > {}

[Serializable]
public class AudioClipMapPair : InspectableKvp< string, AudioClip > {}
