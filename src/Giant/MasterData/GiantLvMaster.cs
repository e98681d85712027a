/*
 * Level master: the experience threshold and HP of each level, kept in level order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Giant.MasterData
{
	[Serializable]
	public class GiantLvRecord
	{
		public int Lv;
		public int Exp;
		public int Hp;
	}

	public class GiantLvMaster : ScriptableObject
	{
		public List<GiantLvRecord> Records = new List<GiantLvRecord>();

		public GiantLvRecord this[int lv]
		{
			get { return Records.Find(r => r.Lv == lv); }
		}
	}
}
