/*
 * Moves the main camera every frame. LateUpdate follows the player sideways at a third of its x
 * position and adds _cameraOffset. After RequestLanding, the landing state fills that offset from
 * an animation curve for half a second and then clears it.
 */
using UnityEngine;
using TELSALIA.Foundation;
using TELSALIA.Utility;
using TELSALIA.Process;

namespace Giant.Scene.Runner
{
	public class CameraController : MonoBehaviour
	{
		[SerializeField] TheModel _model;
		[SerializeField] AnimationCurve _curve = new AnimationCurve();
		[SerializeField] StateStack _sm = new StateStack();

		Vector3 _cameraHomePosition = Vector3.zero;
		Vector3 _cameraOffset = Vector3.zero;

		TheModel Model
		{
			get { return _model; }
		}

		Camera MainCamera
		{
			get { return _model.MainCamera; }
		}

		Player Player
		{
			get { return _model.Player; }
		}
		
		AnimationCurve Curve
		{
			get { return _curve; }
		}

		StateStack Sm
		{
			get { return _sm; }
		}

		void Awake()
		{
			// The home position is read only once, so _model has to be assigned before Awake.
			_cameraHomePosition = MainCamera.transform.localPosition;
			
			Sm.Init(StateIdle_);
		}

		public void Update()
		{
			Sm.Update();
		}
		
		void LateUpdate()
		{
			var position = _cameraHomePosition;
			// For example, a player x of 6 moves the camera 2 units from its home position.
			position.x += Player.transform.localPosition.x / 3.0f;

			MainCamera.transform.localPosition = position + _cameraOffset;
		}
		
		public void RequestLanding()
		{
			// Restarts the landing offset even if one is already running.
			Sm.Init(StateLanding_);
		}

		StateStackResult StateIdle_()
		{
			var result = StateStackResult.Yield;

			return result;
		}

		StateStackResult StateLanding_()
		{
			var result = StateStackResult.Yield;

			Sm.Timer += Director.DeltaTime;
			if (Sm.Timer > 0.5f)
			{
				_cameraOffset = Vector3.zero;
				Sm.Init(StateIdle_);
			}
			else
			{
				// The curve is sampled only over 0 to 0.5 seconds of Timer, so only that part of
				// it matters.
				_cameraOffset.y = Curve.Evaluate(Sm.Timer);
			}

			return result;
		}
	}
}
