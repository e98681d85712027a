/*
 * Finds the first trophy whose condition the saved progress meets and grants it. CheckAchieved
 * walks the trophy records in order, skips those already granted, and compares each ConditionType
 * against level, units obtained, distance, score or destruction totals. Date-based "ガチャ開放" entries
 * count only when isHome is true. DoUpdate grants at most one trophy per call, so a caller repeats
 * it until it returns false.
 */
using System;
using TELSALIA.Foundation;
using Giant.DataModel;
using Giant.MasterData;
using UnityEngine;

namespace Giant.Common
{
	public class RewardManager : MonoBehaviour
	{
		[SerializeField] GiantTrophyMaster _trophyMaster;

		SaveData _saveData;

		SaveData SaveData
		{
			get { return _saveData; }
		}
		
		void Awake()
		{
			_saveData = GameData.SaveData;
			// A master assigned in the inspector takes precedence over the shared GameData one.
			if (_trophyMaster == null)
			{
				_trophyMaster = GameData.TrophyMaster;
			}
		}

		/// <summary>
		/// Returns true after granting one trophy; returns false when nothing qualifies or the id
		/// has no master record.
		/// </summary>
		public bool DoUpdate(bool isHome = false)
		{
			int achieved = CheckAchieved(isHome);

			if (achieved < 0)
			{
				return false;
			}

			var trophy = _trophyMaster[achieved];
			if (trophy == null)
			{
				return false;
			}

			IGAWorksSDK.StartSession(trophy.ScreenName);

			SaveData.GiveReward(achieved);

			return true;
		}

		public int CheckAchieved(bool isHome = false)
		{
			var records = _trophyMaster.Records;
			var level = GameData.ExpToLv((int)_saveData.Exp);
			var totalUnitObtained = SaveData.GetTotalUnitObtained();
			// Record order decides which trophy wins when several are met at once, because the
			// first match returns.
			for (int i = 0; i < records.Count; ++i)
			{
				var record = records[i];
				if (SaveData.HasGrantedReward(record.Id))
				{
					continue;
				}
				if (record.ConditionType == "到達レベル" && level >= record.ConditionValue)
				{
					return record.Id;
				}
				if (record.ConditionType == "巨人取得数" && totalUnitObtained >= record.ConditionValue)
				{
					return record.Id;
				}
				if (record.ConditionType == "累計距離" && (int)SaveData.TotalDistance >= record.ConditionValue)
				{
					return record.Id;
				}
				if (record.ConditionType == "小計スコア" && (int)SaveData.ScoreInGame >= record.ConditionValue)
				{
					return record.Id;
				}
				if (record.ConditionType == "小計破壊数" && (int)SaveData.DestructionInGame >= record.ConditionValue)
				{
					return record.Id;
				}
				if (record.ConditionType == "累計破壊数" && (int)SaveData.TotalDestruction >= record.ConditionValue)
				{
					return record.Id;
				}
				if (isHome && record.ConditionType == "ガチャ開放")
				{
					// 年月日のフォーマット:YYYYMMDD (例) 20150929
					var year   = record.ConditionValue / 10000 % 10000;
					// Worked example: 20150929 gives year 2015, month 201509 % 100 = 9 and day 29,
					// and the target is local midnight of that date. A value that does not form a
					// real date makes the DateTime constructor throw.
					var month  = record.ConditionValue / 100 % 100;
					var day    = (record.ConditionValue / 1) % 100;
					var now    = System.DateTime.Now;
					var target = new DateTime(year, month, day, 0, 0, 0);
					if (now >= target)
					{
						return record.Id;
					}
				}
			}
			// -1 means no ungranted trophy currently qualifies.
			return -1;
		}
	}
}
