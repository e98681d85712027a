/*
 * Runs a gacha draw as phases of one state on Sm. On entry it picks a random line-up unit, charges
 * 1000 coins unless this is a redraw, counts the unit as obtained and saves. The phases reveal the
 * unit under a white fade. On a first draw they offer a redraw through an ad movie, then show
 * result buttons with sharing, then the newly achieved trophies. The scene then leaves for
 * "Runner", showing an interstitial ad on every third exit. The static IsRedrawing and
 * IntersAdCount keep their values across the reload used for a redraw. Clicks reach the phases
 * through _buttonId, which latches the first click until phase 20 clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TELSALIA.Foundation;
using TELSALIA.Media;
using TELSALIA.Process;
using TELSALIA.Utility;
using TELSALIA.UI;
using Giant.Ad;
using Giant.Common;
using SWorker;
using Giant.DataModel;
using Giant.MasterData;
using UnityEngine;
using UnityEngine.UI;

namespace Giant.Scene.Gacha {

public class SceneGacha : SceneFrame<TheModel> {

	/// <summary>
	/// IsRedrawing is true during the free redraw pass; it skips the coin charge and the redraw
	/// offer and is cleared at phase 90.
	/// </summary>
	[Header("--- SceneGacha")]
	public static bool IsRedrawing = false;
	/// <summary>
	/// Counts exits modulo 3 to space out interstitial ads.
	/// </summary>
	public static int IntersAdCount;

	[SerializeField] RewardManager _rewardManager;
	[SerializeField] GameObject _gachaBox;
	[SerializeField] GameObject _bodyNode;
	[SerializeField] GameObject _haloNode;
	[SerializeField] GameObject _unitNode;
	[SerializeField] GameObject _canvasOverlay;
	[SerializeField] GameObject _panelRedrawing;
	[SerializeField] GameObject _messageBox;
	[SerializeField] GameObject _panelButtons;
	[SerializeField] Button _buttonAdMovie;
	[SerializeField] Image _nameBanner;
	[SerializeField] UGuiNumber _fevoriteNumber;
	[SerializeField] Image _newMark;
	[SerializeField] AchievePanel _achievePanel;
	[SerializeField] Text _descLabel;
	[SerializeField] GameObject _shareCamera;
	[SerializeField] GameObject[] _prefabs;

	/// <summary>
	/// Unit id used to index UnitPrefabs, UnitNames, UnitMaster and the save data's obtain counts.
	/// </summary>
	int _electedId = -1;
	/// <summary>
	/// -1 means no click pending. Ids: 10 keeps the unit, 11 redraws via a movie, 0 continues, 20
	/// shares to Twitter, 21 shares to Facebook.
	/// </summary>
	int _buttonId = -1;
	bool _endOfShare;

	protected override void Awake()
	{
		base.Awake();
		for (int i=0; i<1000; i++) MathHelper.GenRand(0, 100);
		Sm.Push(StateInit_);
	}

	public override void Tick()
	{
		Sm.Update();
		base.Tick();
	}

	StateStackResult StateInit_()
	{
		StateStackResult result = StateStackResult.Yield;
		var saveData = GameData.SaveData;
		// Runs once on entering the state; the line-up must contain at least one unit, because the
		// random result is used directly as a list index.
		if (Sm.Began) {
			var masterData = GameData.UnitMaster;
			var lineUpUnits = masterData.Records.FindAll(item => saveData.IsUnitLineUp(item.Id) == true);
			var index = MathHelper.GenRand(0, lineUpUnits.Count);
			_electedId = lineUpUnits[index].Id;
			_unitNode = Instantiate(GameData.UnitPrefabs[_electedId]);
			_unitNode.name = string.Format("unit{0:00}", _electedId);
			_unitNode.transform.parent = _bodyNode.transform;
			_unitNode.transform.localPosition = Vector3.zero;
			_unitNode.transform.localScale = Vector3.one;
			_unitNode.transform.localEulerAngles = Vector3.zero;
			var unitRecord = masterData[_electedId];
			var str = GameData.GetLocalizedText(unitRecord.DescId, string.Empty);
			// A full-width ＠ in the localized text marks a line break.
			_descLabel.text = str.Replace(@"＠", System.Environment.NewLine);
			// Only the first draw is charged; the obtain count rises on both passes, and phase 12
			// takes it back before a redraw.
			if (IsRedrawing == false) {
				IGAWorksSDK.StartSession("Gacha");
				GameData.SaveData.Coins -= 1000;
			}
			GameData.SaveData.IncUnitObtain(_electedId);
			GameData.SaveDataManager.Save();
		}
		// Phases 0 to 2 reveal the unit, 10 to 12 offer a redraw, 20 to 23 handle result buttons
		// and sharing, 30 to 31 show achievements, and 90 exits.
		if (Sm.Phase == 0) {
			Sm.Timer += Dt;
			if (Sm.Timer >= 3) {
				TransitionController.Instance.SetColor(Color.white);
				TransitionController.Instance.FadeOut(0.5f);
				Sm.Phase = 1;
				Sm.Timer = 0;
			}
		} else if (Sm.Phase == 1) {
			// Waits for the white fade-out to finish so the scene is rearranged while hidden.
			if (TransitionController.Instance.IsBusy == false) {
				_canvasOverlay.SetActive(true);
				_bodyNode.transform.parent = null;
				_gachaBox.SetActive(false);
				_bodyNode.transform.localPosition = Vector3.zero + Vector3.up;
				_bodyNode.transform.localScale = Vector3.one * 2.5f;
				_bodyNode.transform.localEulerAngles = new Vector3(0, 180, 0);
				_unitNode.transform.parent = null;
				_unitNode.transform.localEulerAngles = new Vector3(0, 155, 0);
				_unitNode.GetComponent<Animator>().SetTrigger("Walk");
				// The count already includes this draw, so 1 means the first time and shows the
				// NEW mark.
				var achieveCount = saveData.GetUnitObtainedWithId(_electedId);
				_nameBanner.gameObject.SetActive(true);
				_fevoriteNumber.Value = achieveCount;
				_newMark.enabled = (achieveCount == 1);
				var titleSprite = GameData.UnitNames[_electedId];
				_nameBanner.sprite = titleSprite;
				_nameBanner.GetComponent<RectTransform>().sizeDelta = titleSprite.rect.size;
				TransitionController.Instance.FadeIn(0.5f);
				Sm.Phase = 2;
			}
		} else if (Sm.Phase == 2) {
			if (TransitionController.Instance.IsBusy == false) {
				SoundManager.Instance.Play("SE_GACHA");
				// The fade colour goes back to black for later scene transitions.
				TransitionController.Instance.SetColor(Color.black);
				if (IsRedrawing == false) {
					Sm.Phase = 10;
				} else {
					Sm.Phase = 20;
				}
			}
		} else if (Sm.Phase == 10) {
			_panelRedrawing.SetActive(true);
			// The movie button stays disabled until phase 11 re-checks availability each frame.
			_buttonAdMovie.interactable = false;
			Sm.Phase = 11;
		} else if (Sm.Phase == 11) {
			if (_buttonId >= 0) {
				SoundManager.Instance.Play("SE_SYS_01");
				_panelRedrawing.SetActive(false);
				if (_buttonId == 10) {
					Sm.Phase = 20;
				} else if (_buttonId == 11) {
					Sm.Phase = 12;
					// Phase 12 is set before the push; StatePlayMovie_ runs its own phases from 0
					// and calls Pull when done. Every path there ends in Pull, so the redraw
					// follows even if no movie played.
					Sm.Push(StatePlayMovie_);
				}
			} else {
				_buttonAdMovie.interactable = (AdController.Instance.CanPlayMovie == true && Application.internetReachability != NetworkReachability.NotReachable);
			}
		} else if (Sm.Phase == 12) {
			// The flag survives the reload of "Gacha", making the next pass a free redraw.
			IsRedrawing = true;
			GameData.SaveData.DecUnitObtain(_electedId);
			GameData.SaveDataManager.Save();
			PushStateTransition("Gacha");
		} else if (Sm.Phase == 20) {
			// Clearing _buttonId re-arms OnButtonClicked, including after a share returns here.
			_buttonId = -1;
			_messageBox.SetActive(true);
			_panelButtons.SetActive(true);
			Sm.Phase = 21;
		} else if (Sm.Phase == 21) {
			if (_buttonId >= 0) {
				SoundManager.Instance.Play("SE_SYS_01");
				if (_buttonId == 0) {
					Sm.Phase = 30;
				} else if (_buttonId == 20) {
					_panelButtons.SetActive(false);
					Sm.Phase = 22;
				} else if (_buttonId == 21) {
					_panelButtons.SetActive(false);
					Sm.Phase = 22;
				}
			}
		} else if (Sm.Phase == 22) {
			_endOfShare = false;
			// Button 20 shares to Twitter and 21 to Facebook.
			StartCoroutine(Tweet_(_buttonId == 20));
			Sm.Phase = 23;
		} else if (Sm.Phase == 23) {
			if (_endOfShare == true) {
				Sm.Phase = 20;
			}
		} else if (Sm.Phase == 30) {
			// Loops 30, 31, 30 while CheckAchieved returns an id, showing one trophy panel per
			// pass until it returns a negative value.
			var achieveId = _rewardManager.CheckAchieved(false);
			if (achieveId < 0) {
				Sm.Phase = 90;
			} else {
				_rewardManager.DoUpdate(false);
				_achievePanel.Reset(GameData.TrophyMaster[achieveId]);
				_achievePanel.gameObject.SetActive(true);
				Sm.Phase = 31;
			}
		} else if (Sm.Phase == 31) {
			if (_achievePanel.ExitCode >= 0) {
				_achievePanel.gameObject.SetActive(false);
				Sm.Phase = 30;
			}
		} else if (Sm.Phase == 90) {
			IsRedrawing = false;
			Sm.Swap(StateIntersAd_);
		}
		// Once the unit is detached in phase 1, it turns 30 degrees per unit of Dt, wrapped into 0
		// to 360.
		if (_unitNode.transform.parent == null) {
			var angle = _unitNode.transform.localEulerAngles;
			angle.y -= 30 * Dt;
			if (angle.y < 0) angle.y += 360;
			_unitNode.transform.localEulerAngles = angle;
		}
		return result;
	}

	/**
	 * Dummy.
	 */
	StateStackResult StateTransition_()
	{
		var result = StateStackResult.Yield;
		return result;
	}

	/// <summary>
	/// Waits up to 5 of Dt for a movie to be ready, then up to 5 for playback or an error, then for
	/// the ad to close. It restores portrait-only autorotation and pulls itself off the stack.
	/// </summary>
	StateStackResult StatePlayMovie_()
	{
		var result = StateStackResult.Yield;
		if (Sm.Phase == 0) {
			Sm.Timer += Dt;
			if (AdController.Instance.CanPlayMovie == true) {
				AdController.Instance.RequestPlayMovie();
				Sm.Phase = 1;
				Sm.Timer = 0;
			} else if (Sm.Timer >= 5) {
				Sm.Phase = 90;
				Sm.Timer = 0;
			}
		} else if (Sm.Phase == 1) {
			Sm.Timer += Dt;
			if (AdController.Instance.IsMoviePlaying == true) {
				Sm.Phase = 2;
				Sm.Timer = 0;
			} else if (AdController.Instance.HasErrorOccurred == true) {
				Sm.Phase = 90;
			} else if (Sm.Timer >= 5) {
				Sm.Phase = 90;
				Sm.Timer = 0;
			}
		} else if (Sm.Phase == 2) {
			if (AdController.Instance.HasAdClosed == true) {
				Sm.Phase = 99;
			}
		} else if (Sm.Phase == 10) {
			Sm.Timer += Dt;
			if (Sm.Timer >= 0.5f) {
				Sm.Phase = 99;
			}
		} else if (Sm.Phase == 90) {
			Sm.Phase = 99;
		} else if (Sm.Phase == 99) {
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Sm.Pull();
		}
		return result;	
	}

	/// <summary>
	/// With the counter going 1, 2, 0, only every third exit shows the interstitial; the other
	/// exits transition at once.
	/// </summary>
	StateStackResult StateIntersAd_()
	{
		var result = StateStackResult.Yield;
		if (Sm.Began == true) {
			IntersAdCount++;
			IntersAdCount %= 3;
			if (IntersAdCount != 0) {
				PushStateTransition("Runner");
				return result;
			}
		}
		if (Sm.Phase == 0) {
			AdController.Instance.ShowIntersAd(AdController.IntersAdType.BeforePlaying);
			Sm.Phase = 1;
		} else if (Sm.Phase == 1) {
			if (AdController.Instance.HasIntersAdClosed == true) {
				PushStateTransition("Runner");
			}
		}
		return result;
	}

	public void OnButtonClicked(int value)
	{
		// The first click wins; later clicks are ignored until phase 20 resets the id to -1.
		if (_buttonId < 0) _buttonId = value;	
	}

	/// <summary>
	/// Deletes earlier PNGs in persistentDataPath and captures a screen-sized image from the share
	/// camera. It writes the image under a random name and posts it, opening the system chooser if
	/// the post does not succeed.
	/// </summary>
	IEnumerator Tweet_(bool isTwitter)
	{
		_endOfShare = false;
		var appliDir = Application.persistentDataPath;
		var pngFiles = Directory.GetFiles(appliDir, "*.png", SearchOption.TopDirectoryOnly);
		for (int i=0; i<pngFiles.Length; i++) File.Delete(pngFiles[i]);
		var camera = _shareCamera.GetComponent<Camera>();
		_shareCamera.SetActive(true);
		// Waits one frame and then the end of the next, so the newly activated camera is live
		// before pixels are read.
		yield return null;
		yield return new WaitForEndOfFrame();
		var texRender = camera.targetTexture;
		var tx = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		RenderTexture.active = texRender;
		camera.Render();
		RenderTexture.active = null;
		tx.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tx.Apply();
		var bytes = tx.EncodeToPNG();
		Destroy(tx);
		var pngPath = appliDir + "/" + Path.GetRandomFileName() + ".png";
		File.WriteAllBytes(pngPath, bytes);
		string message = null;
		string url = "http://share.example/game";
		if (isTwitter == true) {
			SocialWorker.PostTwitter(message, url, pngPath, (result) => {
				if (result != SocialWorkerResult.Success) {
					SocialWorker.CreateChooser(url, pngPath);
				}
			});
		} else {
			SocialWorker.PostFacebook(pngPath, (result) => {
				if (result != SocialWorkerResult.Success) {
					SocialWorker.CreateChooser(url, pngPath);
				}
			});
		}
		_shareCamera.SetActive(false);
		// Set once the post call is issued, not when its callback runs, so phase 23 returns to the
		// buttons right away.
		_endOfShare = true;
	}
}
	
} // namespace Giant.Scene.Gacha {
