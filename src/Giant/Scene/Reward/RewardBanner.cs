/*
 * Fills one trophy row on the reward list from the trophy set through Trophy and from the saved
 * progress. Start picks the cleared or not-cleared base and icon by whether the reward was
 * granted. It then writes the localized description, a progress line that depends on
 * ConditionType, and the coin amount for "コイン" rewards. Trophy has to be set before Start runs;
 * SceneReward sets it right after instantiating the prefab.
 */
using TELSALIA.Foundation;
using TELSALIA.Utility;
using UnityEngine;
using UnityEngine.UI;
using Giant.DataModel;
using Giant.MasterData;

namespace Giant.Scene.Reward
{
	public class RewardBanner : MonoBehaviour
	{
		[SerializeField] GiantTrophyRecord _trophy;

		[SerializeField] GameObject _clearedBase;
		[SerializeField] GameObject _notClearedBase;		
		[SerializeField] Text _description;
		[SerializeField] Text _condition;
		[SerializeField] Text _coinValue;
		[SerializeField] Image _icon;
		
		/// <summary>
		/// Write-only from outside; only Start reads it.
		/// </summary>
		public GiantTrophyRecord Trophy
		{
			private get { return _trophy; }
			set { _trophy = value; }
		}

		void Awake()
		{
		}
		
		// Use this for initialization
		void Start()
		{
			var saveData = GameData.SaveData;

			bool flag = saveData.HasGrantedReward(Trophy.Id);

			if (flag)
			{
				_clearedBase.SetActive(true);
				_notClearedBase.SetActive(false);
				// RewardIcon1 is the cleared icon, the same one AchievePanel shows when the reward
				// is granted.
				_icon.sprite = GameData.RewardIcons[Trophy.RewardIcon1];
			}
			else
			{
				_clearedBase.SetActive(false);
				_notClearedBase.SetActive(true);
				_icon.sprite = GameData.RewardIcons[Trophy.RewardIcon0];
			}

			// 説明文
			var desc = GameData.GetLocalizedText(Trophy.DescriptionId, "");
			_description.text = string.Format(desc, Trophy.ConditionValue.ToString("N0"));

			// 条件
			if (Trophy.ConditionType == "到達レベル")
			{
				// Progress lines read current/target and are not capped; for example, level 15
				// against a target of 10 shows "15/10". A condition type not listed here leaves
				// the prefab's own text.
				_condition.text = string.Format("{0}/{1}", GameData.ExpToLv((int)saveData.Exp).ToString("N0"), Trophy.ConditionValue.ToString("N0"));
			}
			if (Trophy.ConditionType == "巨人取得数")
			{
				_condition.text = string.Format("{0}/{1}", saveData.GetTotalUnitObtained().ToString("N0"), Trophy.ConditionValue.ToString("N0"));
			}
			if (Trophy.ConditionType == "累計距離")
			{
				_condition.text = string.Format("{0}/{1}", saveData.TotalDistance.ToString("N0"), Trophy.ConditionValue.ToString("N0"));
			}
			if (Trophy.ConditionType == "小計スコア")
			{
				_condition.text = string.Format("{0}/{1}", saveData.ScoreInGame.ToString("N0"), Trophy.ConditionValue.ToString("N0"));
			}
			if (Trophy.ConditionType == "小計破壊数")
			{
				_condition.text = string.Format("{0}/{1}", saveData.DestructionInGame.ToString("N0"), Trophy.ConditionValue.ToString("N0"));
			}
			if (Trophy.ConditionType == "累計破壊数")
			{
				_condition.text = string.Format("{0}/{1}", saveData.TotalDestruction.ToString("N0"), Trophy.ConditionValue.ToString("N0"));
			}
			if (Trophy.ConditionType == "ガチャ開放")
			{
				// (例) 20150929
				var year   = Trophy.ConditionValue / 10000 % 10000;
				var month  = Trophy.ConditionValue / 100 % 100;
				var day    = (Trophy.ConditionValue / 1) % 100;
				// Date unlocks show the date instead of progress: 20150929 becomes "2015/09/29".
				_condition.text = string.Format("{0:0000}/{1:00}/{2:00}", year, month, day);
			}
			
			// 報酬量
			if (Trophy.RewardType == "コイン")
			{
				_coinValue.text = Trophy.RewardValue.ToString("N0");
				_coinValue.gameObject.SetActive(true);
			}
			else
			{
				// Non-coin rewards show no amount.
				_coinValue.gameObject.SetActive(false);
			}
		}
	}
}
