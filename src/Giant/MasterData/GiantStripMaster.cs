/*
 * Strip master: per difficulty, weighted sets of four field strip group names (such as "A2").
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Giant.MasterData
{
	[Serializable]
	public class GiantStripRecord
	{
		public int Difficulty;
		public int Probability;
		public string Strip1;
		public string Strip2;
		public string Strip3;
		public string Strip4;
	}

	public class GiantStripMaster : ScriptableObject
	{
		public List<GiantStripRecord> Records = new List<GiantStripRecord>();
	}
}
