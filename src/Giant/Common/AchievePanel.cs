/*
 * Shows a popup for one trophy and grants its reward. Reset hides the panel, fills it through
 * SetTrophy, and starts StateMain_ on the panel's own StateStack, which Update ticks each frame.
 * StateMain_ fades the panel in, waits for a tap, fades it out, then sets ExitCode to 0. SetTrophy
 * writes the reward into GameData.SaveData and saves at once, so the grant happens when the panel
 * is filled, not when it is dismissed.
 */
using TELSALIA.Foundation;
using TELSALIA.Process;
using TELSALIA.Utility;
using TELSALIA.UI;
using TELSALIA.Media;
using UnityEngine;
using UnityEngine.UI;
using Giant.DataModel;
using Giant.MasterData;

namespace Giant.Common
{
	public class AchievePanel : MonoBehaviour
	{
		[SerializeField] CanvasGroup _canvasGroup;
		[SerializeField] GameObject _title;
		[SerializeField] Text _description;
		[SerializeField] Image _rewardIcon;
		[SerializeField] Text _rewardLabel;
		
		GiantTrophyRecord _trophy;
		
		/// <summary>
		/// Only this component's Update advances this stack, so the popup does not progress while
		/// the object is inactive.
		/// </summary>
		[SerializeField] StateStack _sm = new StateStack();
		
		/// <summary>
		/// Stays -1 while the popup runs; StateMain_ sets it to 0 once the panel has fully faded
		/// out, so callers can poll it.
		/// </summary>
		int _exitCode = -1;

		public StateStack Sm
		{
			get { return _sm; }
		}

		public int ExitCode
		{
			get { return _exitCode; }
		}

		/// <summary>
		/// Each call credits the reward again. A "ガチャ" reward passes RewardValue to SetUnitLineUp,
		/// and any other type adds RewardValue to Coins; both branches save immediately.
		/// </summary>
		public void SetTrophy(GiantTrophyRecord trophy)
		{
			_trophy = trophy;
			var desc = GameData.GetLocalizedText(_trophy.DescriptionId, "");
			_title.SetActive(_trophy.ConditionType != "ガチャ開放");
			_rewardIcon.sprite = GameData.RewardIcons[_trophy.RewardIcon1];
			// The localized text has a {0} slot for the target, formatted with thousands
			// separators; for example, 12000 becomes "12,000" under a culture that groups digits
			// with commas.
			_description.text = string.Format(desc, _trophy.ConditionValue.ToString("N0"));
			
			if (_trophy.RewardType == "ガチャ")
			{
				_rewardLabel.text = "ガチャに追加されました！";
				GameData.SaveData.SetUnitLineUp(_trophy.RewardValue);
				GameData.SaveDataManager.Save();
			}
			else
			{
				_rewardLabel.text = "コインが付与されました！";
				GameData.SaveData.Coins += _trophy.RewardValue;
				GameData.SaveDataManager.Save();
			}
		}

		void Update()
		{
			_sm.Update();
		}
		
		public void Reset(GiantTrophyRecord trophy)
		{
			_exitCode = -1;
			// Alpha starts at 0 so that phase 0 fades in from nothing.
			_canvasGroup.alpha = 0.0f;
			
			SetTrophy(trophy);
			_sm.Init(StateMain_);
		}
		
		StateStackResult StateMain_()
		{
			var result = StateStackResult.Yield;
			
			if (Sm.Phase == 0)
			{
				// Timer rises at twice the frame time, so the fade-in lasts 0.5 seconds; Clamp01
				// keeps the last step from overshooting 1.
				Sm.Timer = Mathf.Clamp01(Sm.Timer + Director.DeltaTime * 2.0f);
				_canvasGroup.alpha = Sm.Timer;
				if (Sm.Timer >= 1.0f)
				{
					Sm.Phase = 1;
					Sm.Timer = 0.0f;
				}
			}
			else if (Sm.Phase == 1)
			{
				Sm.Timer = Mathf.Clamp01(Sm.Timer + Director.DeltaTime);
				// Only a new touch on the first finger dismisses the popup; a touch already held
				// when it appeared is in Moved or Stationary and is ignored.
				if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
				{
					Sm.Phase = 2;
					Sm.Timer = 0.0f;
				}
			}
			else if (Sm.Phase == 2)
			{
				Sm.Timer = Mathf.Clamp01(Sm.Timer + Director.DeltaTime * 2.0f);
				_canvasGroup.alpha = 1.0f - Sm.Timer;
				if (Sm.Timer >= 1.0f)
				{
					Sm.Phase = 3;
					Sm.Timer = 0.0f;
				}
			}
			else
			{
				// The state keeps yielding after this, so the panel stays in phase 3 at alpha 0
				// until Reset is called again.
				_exitCode = 0;
			}
			
			return result;
		}
	}
}
