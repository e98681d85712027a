/*
 * Bonus master: score and coin bonuses granted for the distance of a run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Giant.MasterData
{
	[Serializable]
	public class GiantBonusRecord
	{
		public string RewardType;
		public int Distance;
		public int RewardValue;
	}

	public class GiantBonusMaster : ScriptableObject
	{
		public List<GiantBonusRecord> Records = new List<GiantBonusRecord>();
	}
}
