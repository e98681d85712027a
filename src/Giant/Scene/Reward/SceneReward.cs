/*
 * Shows the trophy list with the coin total and returns to the runner scene when the back button
 * is pressed. Awake pushes StateInit_ onto the frame's state stack. Start instantiates one
 * RewardBanner per trophy with an Id of 30 or less. Tick drives the stack, where StateInit_ polls
 * the flag that OnBackButtonClicked sets.
 */
using TELSALIA.Foundation;
using TELSALIA.Utility;
using TELSALIA.Media;
using TELSALIA.UI;
using TELSALIA.Process;
using Giant.Ad;
using Giant.Common;
using Giant.DataModel;
using Giant.MasterData;
using UnityEngine;
using UnityEngine.UI;

namespace Giant.Scene.Reward
{
	public class SceneReward : SceneFrame<TheModel>
	{
		[SerializeField][Header("--- SceneReward")] ScrollRect _scrollView;
		[SerializeField] GameObject _scrollContent;
		[SerializeField] UGuiNumber _coinsNumber;
		[SerializeField] GameObject[] _prefabs;
		
		int _buttonId;
		
		protected override void Awake ()
		{
			base.Awake();
			Sm.Push(StateInit_);
		}
		
		// Use this for initialization
		void Start ()
		{
			var saveData = GameData.SaveData;
			var trophyMaster = GameData.TrophyMaster;
			var records = trophyMaster.Records;
			for (int t = 0; t < records.Count; ++t)
			{
				var trophy = records[t];
				// Trophies with an Id above 30 are left out of the list.
				if ((trophy.Id > 30))
				{
					continue;
				}
				var go = Instantiate(_prefabs[0]);

				go.name = string.Format("Trophy{0:00}", records[t].Id);
				// Passing false keeps the prefab's local layout instead of preserving its world
				// position, so the row fits into the scroll content.
				go.transform.SetParent(_scrollContent.transform, false);
			
				var rewardBanner = go.GetComponent<RewardBanner>();
				// Set before the banner's Start, which reads it.
				rewardBanner.Trophy = trophy;
			}
			
			_coinsNumber.Value = (int)saveData.Coins;
		}

		public override void Tick()
		{
			Sm.Update();
			
			base.Tick();
		}

		StateStackResult StateInit_()
		{
			var result = StateStackResult.Yield;

			if (_buttonId == 1)
			{
				// 他画面に遷移
				Singleton<SoundManager>.Instance.Play("SE_SYS_01");
				PushStateTransition("Runner", 0.5f, 0.5f);
			}
			
			return result;
		}

		StateStackResult StateTransition_()
		{
			var result = StateStackResult.Yield;

			return result;
		}

		public void OnBackButtonClicked()
		{
			_buttonId = 1;
		}
	}
}
