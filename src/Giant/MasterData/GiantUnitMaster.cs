/*
 * Unit master: one record per giant id (0 is the "None" placeholder) with its description text id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Giant.MasterData
{
	[Serializable]
	public class GiantUnitRecord
	{
		public int Id;
		public string DescId;
	}

	public class GiantUnitMaster : ScriptableObject
	{
		public List<GiantUnitRecord> Records = new List<GiantUnitRecord>();

		public GiantUnitRecord this[int id]
		{
			get { return Records.Find(r => r.Id == id); }
		}
	}
}
