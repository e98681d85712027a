/*
 * Runs the unit selection screen as a carousel. Awake builds one UnitController per line-up slot
 * on a circle of radius 5 around _rotationNode and turns the node so the saved player's slot sits
 * in front. StateMain_, driven from Tick, updates tones and the name and description panel when
 * the selection changes, spins the selected body, turns drags into node rotation and snaps to the
 * nearest slot on release. A button press stores the choice and swaps to StateIntersAd_, which
 * shows an interstitial ad on every third entry before the transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TELSALIA.Foundation;
using TELSALIA.Utility;
using TELSALIA.Media;
using TELSALIA.UI;
using TELSALIA.Process;
using Giant.Ad;
using Giant.Common;
using Giant.DataModel;
using Giant.MasterData;

namespace Giant.Scene.PlayerSelect
{
	public class ScenePlayerSelect : SceneFrame<TheModel>
	{
		[SerializeField][Header("--- ScenePlayerSelect")] GameObject _rotationNode;
		[SerializeField] UnityEngine.UI.Image _nameBanner;
		[SerializeField] UnityEngine.UI.Text _description;
		[SerializeField] GameObject _fevorite;
		[SerializeField] UGuiNumber _collectionRate;
		[SerializeField] UGuiNumber _coinsNumber;
		[SerializeField] UGuiNumber _fevoriteNumber;

		[SerializeField] GameObject[] _prefabs;
		
		List<UnitController> _unitControllers = new List<UnitController>();

		Vector2 _p0 = Vector2.zero;
		Vector2 _p1 = Vector2.zero;
		int _buttonId;
		int _loopCount;
		int _currIndex = -1;
		int _nextIndex;
		float _roundDegrees;
		
		/// <summary>
		/// Static, so the every-third-time ad count carries over between visits to this scene.
		/// </summary>
		public static int IntersAdCount = 0;
		
		protected override void Awake ()
		{
			base.Awake();

			var saveData = GameData.SaveData;
			var unitMaster = GameData.UnitMaster;
			var obtainedUnit = unitMaster.Records.FindAll(item => saveData.IsUnitObtained(item.Id) == true);

			// Slot count; every angle below divides 360 by it, so it has to be positive.
			_loopCount = saveData.UnitLineUpLimit;
			// PlayerId is 1-based and the slot index is 0-based.
			_nextIndex = (int)saveData.PlayerId - 1;

			if (_nextIndex >= _loopCount)
			{
				// 平常の使用は起きない
				_nextIndex = 0;
			}
			
			for (int i = 0; i < _loopCount; ++i)
			{
				var id   = 1 + i;
				// Slots start at 270 degrees, which is position (0, 0, -5), and step evenly; with
				// 12 slots, slot 1 sits at 300 degrees.
				var deg  = 270.0f + i * (360.0f / _loopCount);
				var rad  = deg * Mathf.Deg2Rad;
				var x    = Mathf.Cos(rad) * 5.0f;
				var z    = Mathf.Sin(rad) * 5.0f;
				var root = Instantiate(_prefabs[0]);
				var uc   = root.GetComponent<UnitController>();
				root.name = string.Format("unit{0:00}", id);
				var prefab = GameData.UnitPrefabs[id];
				// Slots not yet in the line-up show the placeholder prefab at index 0.
				if (!saveData.IsUnitLineUp(id))
				{
					prefab = GameData.UnitPrefabs[0];
				}
				prefab = uc.AttachBody(prefab);
				// A y rotation of 90 - deg points the body's forward axis along (cos deg, 0, sin
				// deg), the same direction as its position, so every unit faces outward.
				prefab.transform.localEulerAngles = new Vector3(0.0f, 90.0f - deg, 0.0f);
				prefab.transform.localPosition = new Vector3(x, 0.0f, z);
				uc.Id = id;
				// Holders sit at the node's origin and only the bodies are offset, so turning the
				// node swings them all around the circle.
				uc.transform.parent = _rotationNode.transform;
				uc.transform.localPosition = Vector3.zero;
				uc.transform.localEulerAngles = Vector3.zero;
				_unitControllers.Add(uc);
			}
			
			// The percentage is rounded up; for example, 7 obtained out of 12 slots gives 58.3 and
			// shows 59.
			_collectionRate.Value = Mathf.Clamp(Mathf.CeilToInt(obtainedUnit.Count * 100.0f / _loopCount), 0, 100);
			_coinsNumber.Value = (int)saveData.Coins;
			// Turning the node by i steps moves slot i to 270 degrees, the front position of slot
			// 0; for example, PlayerId 3 with 12 slots gives 60 degrees.
			_roundDegrees = (360.0f / _loopCount) * _nextIndex;

			Sm.Push(StateMain_);
		}

		public override void Tick()
		{
			Sm.Update();
			
			base.Tick();
		}

		StateStackResult StateMain_()
		{
			var result = StateStackResult.Yield;
			var saveData = GameData.SaveData;
			var unitMaster = GameData.UnitMaster;

			for (int i = 0; i < _unitControllers.Count; ++i)
			{
				var uc = _unitControllers[i];
				uc.SetMaterial(saveData.IsUnitObtained(uc.Id) ? 0 : 1);
			}

			// This runs once per selection change, including the first frame, because _currIndex
			// starts at -1.
			if (_currIndex != _nextIndex)
			{
				if (_currIndex >= 0)
				{
					var uc = _unitControllers[_currIndex];
					uc.Play("Idle");
					uc.ResetRotation();
				}
				if (_nextIndex >= 0)
				{
					var uc = _unitControllers[_nextIndex];
					uc.Play("Walk");
					uc.ResetRotation();
				}

				_currIndex = _nextIndex;
				var id = 1 + _currIndex;
				// Slots outside the line-up fall back to master record 0.
				if (!saveData.IsUnitLineUp(id))
				{
					id = 0;
				}
				var unitRecord = unitMaster[id];

				var masterId = id;
				var descId   = unitRecord.DescId;
				if (id <= 0)
				{
					_fevorite.SetActive(false);
				}
				
				// 未取得
				else if (!saveData.IsUnitObtained(id))
				{
					masterId = 0;
					descId   = "TEXT_ID_DESC_UNIT_NOT_AVAILABLE";
					_fevorite.SetActive(false);
				}
				else
				{
					_fevoriteNumber.Value = saveData.GetUnitObtainedWithId(id);
					_fevorite.SetActive(true);
				}
				var nameSprite = GameData.UnitNames[masterId];
				_nameBanner.sprite = nameSprite;
				_nameBanner.GetComponent<RectTransform>().sizeDelta = nameSprite.rect.size;
				
				var desc = GameData.GetLocalizedText(descId, "");
				// The full-width ＠ in the localized text marks a line break.
				_description.text = desc.Replace("＠", System.Environment.NewLine);
				
			}

			if (_currIndex >= 0)
			{
			    var uc = _unitControllers[_currIndex];
			    var angles = uc.Body.transform.localEulerAngles;
			    // The selected body spins 30 degrees per second, and ResetRotation undoes this
			    // when the selection moves away.
			    angles.y += 30.0f * Director.DeltaTime;
			    uc.Body.transform.localEulerAngles = angles;
			}
			
			// START or BACK が押された
			if (_buttonId >= 1)
			{
				Singleton<SoundManager>.Instance.Play("SE_SYS_01");
				var id = 1 + _currIndex;
				// The choice is saved only if the unit is obtained; otherwise the previously saved
				// PlayerId stays.
				if (saveData.IsUnitObtained(id))
				{
					saveData.PlayerId = id;

					GameData.SaveDataManager.Save();
				}

				if (_buttonId == 2)
				{
					// Runnerに遷移
					var args = new Dictionary<string, object>();
					args.Add("InitialState", "Running");
					GameData.PushArgv("SceneRunner", args);
				}

				Sm.Swap(StateIntersAd_);
				return result;
			}

			// Drag handling: phase 0 waits for a touch, phase 1 follows the finger and phase 2
			// snaps to a slot.
			if (Sm.Phase == 0)
			{
				if (IsTouchBegan_())
				{
					_p0 = GetTouchPosition_();
					_p1 = _p0;
					Sm.Phase = 1;
				}
			}
			else if (Sm.Phase == 1)
			{
				if (IsTouchEnded_())
				{
					Sm.Phase = 2;
				}
				
				// The position is still read on the release frame, so the final movement counts.
				_p1 = GetTouchPosition_();

				var distance = _p1 - _p0;
				distance.x /= Screen.width;
				distance.y /= Screen.height;
				// y方向の移動量、x方向の移動量
				
				_p0 = _p1;
				// A drag across the full screen width turns the carousel 25 degrees, and dragging
				// right lowers the angle.
				_roundDegrees -= distance.x * 25.0f;
			}
			else if (Sm.Phase == 2)
			{
				var deg = 360.0f / _loopCount;
				// a0 and a1 are the slot angles on either side; for example, 12 slots at 70
				// degrees give 60 and 90.
				var a0 = Mathf.FloorToInt(_roundDegrees / deg) * deg;
				var a1 = a0 + deg;
				// The angle moves a tenth of a step per frame toward the nearer slot, not scaled
				// by frame time: 70 goes to 67, 64, 61 and then clamps at 60.
				if (_roundDegrees - a0 < a1 - _roundDegrees)
				{
					_roundDegrees = Mathf.Clamp(_roundDegrees - deg * 0.1f, a0, a1);
				}
				else
				{
					_roundDegrees = Mathf.Clamp(_roundDegrees + deg * 0.1f, a0, a1);
				}
				if (_roundDegrees == a0 || _roundDegrees == a1)
				{
					_nextIndex = Mathf.RoundToInt(_roundDegrees / deg);
					// Snapping up to 360 gives an index equal to the slot count, which the modulo
					// turns into 0.
					_nextIndex %= _loopCount;
					Sm.Phase = 0;
				}
			}
			
			// The angle is kept in [0, 360) so that the floor in the snap phase works within one
			// turn.
			if (_roundDegrees < 0.0f)
			{
				_roundDegrees += 360.0f;
			}
			else if (_roundDegrees >= 360.0f)
			{
				_roundDegrees -= 360.0f;
			}
			_rotationNode.transform.localEulerAngles = new Vector3(0.0f, _roundDegrees , 0.0f);
			
			return result;
		}

		StateStackResult StateIntersAd_()
		{
			var result = StateStackResult.Yield;
				
			if (Sm.Began)
			{
				IntersAdCount++;
				// Counts 1 and 2 skip the ad; when the count wraps to 0, on every third entry, the
				// ad is shown.
				IntersAdCount %= 3;
				if ( IntersAdCount != 0 )
				{  
					PushStateTransition("Runner", 0.5f, 0.5f);
					return result;
				}  
			}

			if (Sm.Phase == 0)
			{
				Singleton<AdController>.Instance.ShowIntersAd(AdController.IntersAdType.BeforePlaying);
				Sm.Phase = 1;
			}
			else if (Sm.Phase == 1)
			{
				// Waits for the ad controller's closed flag before leaving.
				if (Singleton<AdController>.Instance.HasIntersAdClosed)
				{
					PushStateTransition("Runner", 0.5f, 0.5f);
				}
			}
			return result;
		}

		bool IsTouchBegan_()
		{
			if (Input.touchCount < 1)
			{
				return false;
			}
			return Input.GetTouch(0).phase == TouchPhase.Began;
		}
		
		bool IsTouch_()
		{
			if (Input.touchCount < 1)
			{
				return false;
			}
			var touch = Input.GetTouch(0);
			return (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved);
		}

		bool IsTouchEnded_()
		{
			if (Input.touchCount < 1)
			{
				return false;
			}
			var touch = Input.GetTouch(0);
			return (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
		}

		Vector2 GetTouchPosition_()
		{
			if (Input.touchCount < 1)
			{
				// With no touch, the origin is returned.
				return Vector3.zero;
			}
			return Input.GetTouch(0).position;
		}

		/// <summary>
		/// Any value of 1 or more triggers the exit path in StateMain_ on its next frame; a value
		/// of 2 also starts the runner in its "Running" state.
		/// </summary>
		public void OnButtonClicked(int value) 
		{
			_buttonId = value;
		}
	}
}
