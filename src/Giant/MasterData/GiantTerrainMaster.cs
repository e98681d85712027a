/*
 * Terrain master: the value (damage, score, coins or recovery) of each scroll object id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Giant.MasterData
{
	[Serializable]
	public class GiantTerrainRecord
	{
		public int Id;
		public int Value;
	}

	public class GiantTerrainMaster : ScriptableObject
	{
		public List<GiantTerrainRecord> Records = new List<GiantTerrainRecord>();

		public GiantTerrainRecord this[int id]
		{
			get { return Records.Find(r => r.Id == id); }
		}
	}
}
