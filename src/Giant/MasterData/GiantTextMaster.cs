/*
 * Text master: display text by text id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Giant.MasterData
{
	/// <summary>
	/// Each record pairs a lookup key with the text shown for it; both are strings, and matching on
	/// Id is exact.
	/// </summary>
	[Serializable]
	public class GiantTextRecord
	{
		public string Id;
		public string Text;
	}

	public class GiantTextMaster : ScriptableObject
	{
		public List<GiantTextRecord> Records = new List<GiantTextRecord>();

		/// <summary>
		/// Searches the list from the start on every call and returns null for an unknown id.
		/// </summary>
		public GiantTextRecord this[string id]
		{
			get { return Records.Find(r => r.Id == id); }
		}
	}
}
