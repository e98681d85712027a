/*
 * Trophy master: achievements with their condition, reward and reward icon keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Giant.MasterData
{
	[Serializable]
	public class GiantTrophyRecord
	{
		public int Id;
		public string DescriptionId;
		public string ConditionType;
		public int ConditionValue;
		public string RewardType;
		public int RewardValue;
		public string RewardIcon0;
		public string RewardIcon1;
		public string ScreenName;
	}

	public class GiantTrophyMaster : ScriptableObject
	{
		/// <summary>
		/// List order is the search order of the indexer below, so with repeated ids the earlier
		/// record wins.
		/// </summary>
		public List<GiantTrophyRecord> Records = new List<GiantTrophyRecord>();

		/// <summary>
		/// Linear search by Id on every call; gives null when no record matches and the first match
		/// when ids repeat.
		/// </summary>
		public GiantTrophyRecord this[int id]
		{
			get { return Records.Find(r => r.Id == id); }
		}
	}
}
