/*
 * Running master: scroll speed ratio and difficulty by distance, in distance order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Giant.MasterData
{
	[Serializable]
	public class GiantRunningRecord
	{
		public int Distance;
		public float ScrollSpeed;
		public int Difficulty;
	}

	public class GiantRunningMaster : ScriptableObject
	{
		public List<GiantRunningRecord> Records = new List<GiantRunningRecord>();
	}
}
