/*
 * Drives a runner character through a stack of state methods for idle, running, dead and sinking.
 * OnUpdate cuts each frame's time into fixed 0.0167-second steps and runs the state stack once per
 * step, carrying the leftover time to the next call. Callers change Mode through the Request
 * methods, and each state method reads Mode and swaps itself out. A damage timer makes the body
 * blink, and a revive timer gives a grace period in which ground following is skipped. While
 * running, every scroll object overlapping the player is told of the contact on each update.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TELSALIA.Foundation;
using TELSALIA.Media;
using TELSALIA.Process;
using TELSALIA.Utility;

namespace Giant.Scene.Runner
{
	public class Player : TaskNode
	{
		[SerializeField]
		TheModel _model;
		TheModel Model
		{
			get { return _model; }
		}
		
		/// <summary>
		/// Holds the current state method; the states also use its Began flag and its per-state
		/// Phase and Timer values.
		/// </summary>
		StateStack _sm = new StateStack();
		StateStack Sm
		{
			get { return _sm; }
		}
		
		/// <summary>
		/// Mode is the requested mode; the state methods follow it rather than set it, except
		/// StateDead_, which calls RequestStart.
		/// </summary>
		PlayerMode	_mode;
		PlayerMode Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}
		
		[SerializeField]
		InputManager _inputManager;
		
		InputManager InputManager
		{
			get { return _inputManager; }
		}
		
		[SerializeField]
		Giant.Common.GiantBody _body;
		Giant.Common.GiantBody Body
		{
			get { return _body; }
		}
		[SerializeField]
		float _collisionRadius = 0.25f;
		
		[SerializeField]
		Vector3 _collisionLanding = new Vector3(0.5f, 0.1f, 0.5f);

		[SerializeField]
		private Animator _animator;
		
		public bool IsReady
		{
			get { return Mode == PlayerMode.Ready; }
		}
		
		public bool IsRunning
		{
			get { return Mode == PlayerMode.Running; }
		}
		
		bool IsDead
		{
			get { return Mode == PlayerMode.Died; }
		}
		
		bool IsSinking
		{
			get { return Mode == PlayerMode.Sinking; }
		}
		
		/// <summary>
		/// True while DamageTimer is above epsilon; OnUpdate counts it down.
		/// </summary>
		public bool IsInvincible
		{
			get { return DamageTimer > Mathf.Epsilon; }
		}
		
		bool IsRetired
		{
			get
			{
				return IsDead || IsSinking;
			}
		}
		
		[SerializeField]
		float _movingDistance = 1.0f;
		
		public float MovingDistance
		{
			get { return _movingDistance; }
			set { _movingDistance = value; }
		}
		
		[SerializeField]
		float _limitDegrees = 40.0f;
		
		public float LimitDegrees
		{
			get { return _limitDegrees; }
			set { _limitDegrees = value; }
		}
		
		[SerializeField]
		float _addingDegrees = 5.0f;
		
		public float AddingDegrees
		{
			get { return _addingDegrees; }
			set { _addingDegrees = value; }
		}
		
		[SerializeField]
		float _attenuationDegrees = 5.0f;
		
		public float AttenuationDegrees
		{
			get { return _attenuationDegrees; }
			set { _attenuationDegrees = value; }
		}
		/// <summary>
		/// Signed yaw offset from _baseRotation, kept within plus or minus _limitDegrees; it also
		/// drives sideways movement.
		/// </summary>
		float _currentDegrees = 0.0f;
		
		/// <summary>
		/// _isJumping covers a jump in StateRunning_, but in StateDead_ it also covers a plain
		/// fall.
		/// </summary>
		bool _isJumping;
		bool _isFalling;
		
		[SerializeField]
		float _vy0 = 16.0f;
		[SerializeField]
		float _gravity = -64.0f;
		float _vy;
		
		Vector3 _baseRotation = Vector3.zero;

		/// <summary>
		/// Time left over from the last OnUpdate that was too short to fill a whole step.
		/// </summary>
		float _lastDt = 0.0f;
		
		// ダメージタイマー.
		float _damageTimer = 0.0f;
		
		float DamageTimer
		{
			get { return _damageTimer; }
			set { _damageTimer = value; }
		}
		
		// 復活タイマー.
		float _reviveTimer = 0.0f;
		
		bool IsResurrection
		{
			get { return Mode == PlayerMode.Resurrection; }
		}

		/// <summary>
		/// While ReviveTimer is positive, CanGoForward returns true and StateRunning_ skips the
		/// fall-or-snap ground check.
		/// </summary>
		bool IsResurrected
		{
			get { return ReviveTimer > Mathf.Epsilon; }
		}
		
		float ReviveTimer
		{
			get { return _reviveTimer; }
			set { _reviveTimer = value; }
		}

		bool _blinking = false;
		bool IsBlinking
		{
			get { return _blinking; }
		}
		bool Blinking
		{
			set { _blinking = value; }
		}
		
		/// <summary>
		/// A jump press is kept in _shouldJump until _jumpWaitTimer, set to 0.1 s on landing, runs
		/// out.
		/// </summary>
		bool _shouldJump = false;
		float _jumpWaitTimer = 0.0f;
		
		protected override void Start()
		{
			_baseRotation = this.transform.localEulerAngles;
			
			Sm.Push(StateIdle_);
		}
		
		public override int OnUpdate(float dt)
		{
			// Example: dt 0.04 with no remainder gives Dt 0.04, a remainder of 0.0066 and two
			// steps; Dt then becomes 0.0334 for the timers below.
			Dt = dt + _lastDt;
			_lastDt = Dt % 0.0167f;
			
			int count = Mathf.FloorToInt(Dt / 0.0167f);
			for (int i = 0; i < count; ++i)
			{
				Dt = 0.0167f;
				Sm.Update();
			}
			Dt = count * 0.0167f;
			if (IsInvincible)
			{
				// Toggles once per OnUpdate call, not once per step, so the body shows on
				// alternate calls.
				Blinking = !IsBlinking;
				DamageTimer = Mathf.Clamp(DamageTimer - Dt, 0.0f, float.MaxValue);
			}
			else
			{
				Blinking = false;
			}
			
			if (IsRunning)
			{
				CollisionCheck_();
			}
			
			Body.SetVisible(!IsBlinking);
			
			return 0;
		}
		
		public void SetBody(Giant.Common.GiantBody body)
		{
			_body = body;
			_animator = body.GetComponent<Animator>();
		}
		
		/// <summary>
		/// Returns true during the revive grace. Returns false when no landform lies below, or when
		/// the player stands on Ground at y -0.5 or lower. Otherwise it casts a box forward from
		/// one unit up and is blocked only by a landform closer than 0.5.
		/// </summary>
		public bool CanGoForward()
		{
			if (IsResurrected)
			{
				return true;
			}
			RaycastHit hitInfo;
			ScrollObject so = RaycastLandform(out hitInfo);
			if (so == null)
			{
				return false;
			}
			if (so.Id == LandformId.Ground)
			{
				if (this.transform.position.y <= -0.5f)
				{
					return false;
				}
			}
			bool isHit = Physics.BoxCast(this.transform.position + Vector3.up * 1.0f, new Vector3(0.5f, 0.75f, 0.1f), Vector3.forward, out hitInfo, Quaternion.identity, Mathf.Infinity, GameHelper.LandformLayerMask);
			if (!isHit)
			{
				return true;
			}
			if (hitInfo.distance >= 0.5f)
			{
				return true;
			}
			return false;
		}
		
		public void RequestReset()
		{
			Mode = PlayerMode.None;
		}
		
		public void RequestStart()
		{
			Mode = PlayerMode.Running;
		}
		
		/// <summary>
		/// Gives 3 s of blinking and 3 s of revive grace; the dead and sinking states wait for
		/// Ready or Running before returning to StateRunning_.
		/// </summary>
		public void RequestRestart()
		{
			Mode = PlayerMode.Ready;
			DamageTimer = 3.0f;
			ReviveTimer = 3.0f;
			Blinking = false;
		}
		 
		/// <summary>
		/// Ignored unless Running, so a second death or a death while sinking has no effect.
		/// </summary>
		public void RequestDeath()
		{
			if (IsRunning == false)
			{
				return;
			}
			Mode = PlayerMode.Died;
			DamageTimer = 0.0f;
			Blinking = false;
		}
		
		/// <summary>
		/// Lets StateDead_ move on from phase 3, where it waits for this mode.
		/// </summary>
		public void RequestResurrection()
		{
			Mode = PlayerMode.Resurrection;
			DamageTimer = 0.0f;
			ReviveTimer = 0.0f;
			Blinking = false;
		}
		
		public void RequestSinking()
		{
			if (IsRunning == false)
			{
				return;
			}
			Mode = PlayerMode.Sinking;
			DamageTimer = 0.0f;
			Blinking = false;
		}
		
		public void RequestBlinking(float timer)
		{
			DamageTimer = timer;
		}
		
		/// <summary>
		/// Casts a box down from half a unit above the player and returns the ScrollObject on the
		/// hit rigidbody's object, or null.
		/// </summary>
		ScrollObject RaycastLandform(out RaycastHit hitInfo)
		{
			bool isHit = Physics.BoxCast(this.transform.position + Vector3.up * 0.5f, _collisionLanding, Vector3.down, out hitInfo, Quaternion.identity, Mathf.Infinity, GameHelper.LandformLayerMask);
			if (isHit)
			{
				Rigidbody rb = hitInfo.rigidbody;
				if (rb != null)
				{
					return rb.gameObject.GetComponent<ScrollObject>();
				}
			}
			return null;
		}

		/// <summary>
		/// Distinct objects are gathered first so an object with several colliders gets
		/// ApplyContact only once per check.
		/// </summary>
		void CollisionCheck_()
		{
			var gameObjects = new List<GameObject>();
			foreach (Collider p in Physics.OverlapSphere(this.transform.position + Vector3.up * _collisionRadius,  _collisionRadius))
			{
				Rigidbody rb = p.attachedRigidbody;
				if (rb == null)
				{
					continue;
				}
				GameObject o = rb.gameObject;
				ScrollObject so = o.GetComponent<ScrollObject>();
				if (so != null && !gameObjects.Contains(o))
				{
					gameObjects.Add(o);
				}
			}
			for (int i = 0; i < gameObjects.Count; ++i)
			{
				GameObject o = gameObjects[i];
				ScrollObject so = o.GetComponent<ScrollObject>();
				if (so != null)
				{
					so.ApplyContact();
				}
			}
		}
		
		/// <summary>
		/// Sets the Idle trigger on its first step and hands over to StateRunning_ once Mode is
		/// Running.
		/// </summary>
		StateStackResult StateIdle_()
		{
			var r = StateStackResult.Yield;
			if (Sm.Began)
			{
				_animator.SetTrigger("Idle");
			}
			if (IsRunning)
			{
				Sm.Swap(StateRunning_);
			}
			return r;
		}
		
		StateStackResult StateRunning_()
		{
			var r = StateStackResult.Yield;
			if (Sm.Began)
			{
				_animator.SetTrigger("Walk");
			}
			if (IsDead)
			{
				Sm.Swap(StateDead_);
				return StateStackResult.Continue;
			}
			if (IsSinking)
			{
				Sm.Swap(StateSinking_);
				return StateStackResult.Continue;
			}
			RaycastHit hitInfo;
			ScrollObject so = RaycastLandform(out hitInfo);
			// On level ground, a gap over 0.2 starts a fall from rest; being below the surface
			// snaps the player up to it, for example from 0.1 under.
			if (IsResurrected == false)
			{
				const float THRESHOLD = 0.2f;
				if (so != null)
				{
					float d = this.transform.position.y - hitInfo.point.y;
					if (_isJumping == false && _isFalling == false)
					{
						if (d > THRESHOLD)
						{
							_isFalling = true;
							_vy = 0.0f;
						}
						else if (d < 0.0f)
						{
							Vector3 p = this.transform.localPosition;
							p.y = hitInfo.point.y;
							this.transform.localPosition = p;
						}
					}
				}
			}
			// Gravity integration: a jump at 16 units/s under -64 peaks after 0.25 s at 2 units.
			// Landing clamps to the hit point, plays a sound, alerts the camera and starts the 0.1
			// s jump wait.
			if (_isJumping || _isFalling)
			{
				_vy += _gravity * Dt;
				Vector3 p = this.transform.localPosition;
				p.y += _vy * Dt;
				if (p.y <= hitInfo.point.y)
				{
					SoundManager.Instance.Play("SE_05");
					Model.MainCamera.GetComponent<CameraController>().RequestLanding();
					_isJumping = false;
					_isFalling = false;
					_vy = 0.0f;
					
					_shouldJump = false;
					_jumpWaitTimer = 0.1f;
					p.y = hitInfo.point.y;
				}
				this.transform.localPosition = p;
			}
			// During the grace period the height is not allowed below 0, so a sunken player comes
			// back to level.
			if (IsResurrected)
			{
				ReviveTimer = Mathf.Clamp(ReviveTimer - Dt, 0.0f, float.MaxValue);
				Vector3 p = this.transform.localPosition;
				if (p.y < 0.0f)
				{
					p.y = 0.0f;
					this.transform.localPosition = p;
				}
			}
			
			// A fall does not block this, so a jump can start mid-fall. It needs a height above
			// -0.5, and a buffered press fires once the wait timer is zero.
			if (_isJumping == false)
			{
				if (this.transform.localPosition.y > -0.5f)
				{
					if (this.InputManager.IsJumpPressed)
					{
						_shouldJump = true;
					}
					if (_jumpWaitTimer <= Mathf.Epsilon && _shouldJump)
					{
						SoundManager.Instance.Play("SE_04");
						_isJumping = true;
						_vy = _vy0;
						
						Model.ApplyJumpAreaPushed();
					}
				}
			}
			
			_jumpWaitTimer = Mathf.Clamp(_jumpWaitTimer - Dt, 0.0f, float.MaxValue);
			
			// With no active swipe, the angle decays toward zero at _attenuationDegrees per
			// second, and the clamps stop it crossing zero. A swipe to the same side grows it at
			// _addingDegrees, and a swipe against it turns it back at _attenuationDegrees.
			PlayerSwipeId id = this.InputManager.PlayerSwipeId;
			if (id == PlayerSwipeId.None || id == PlayerSwipeId.Expiration)
			{
				if (_currentDegrees > 0.0f)
				{
					_currentDegrees = Mathf.Clamp(_currentDegrees - _attenuationDegrees * Dt, 0, _limitDegrees);
				}
				else if (_currentDegrees < 0.0f)
				{
					_currentDegrees = Mathf.Clamp(_currentDegrees + _attenuationDegrees * Dt, -_limitDegrees, 0);
				}
			}
			else
			{
				float delta = 0.0f;
				if (id == PlayerSwipeId.Left)
				{
					delta = (_currentDegrees < 0.0f) ? -_addingDegrees : -_attenuationDegrees;
				}
				else if (id == PlayerSwipeId.Right)
				{
					delta = (_currentDegrees > 0.0f) ? _addingDegrees : _attenuationDegrees;
				}
				_currentDegrees += delta * Dt;
			}
			
			_currentDegrees = Mathf.Clamp(_currentDegrees, -_limitDegrees, _limitDegrees);
			
			// Below 2 degrees there is no sideways drift. cos(deg - 90) equals sin(deg), so at 30
			// degrees with _movingDistance 1 the player moves 0.5 units/s, kept within x -3 to 3.
			if (Mathf.Abs(_currentDegrees) > 2)
			{
				Vector3 p = this.transform.localPosition;
				p.x += Mathf.Cos((_currentDegrees - 90.0f) * Mathf.Deg2Rad) * _movingDistance * Dt;
				p.x = Mathf.Clamp(p.x, -3, 3);
				this.transform.localPosition = p;
			}
			
			
			Vector3 e = this.transform.localEulerAngles;
			e.y = _baseRotation.y + _currentDegrees;
			this.transform.localEulerAngles = e;
			
			return r;
		}
		
		/// <summary>
		/// Lands the player first, then runs these phases: face forward once landed, wait 0.5 s,
		/// shrink and spin, wait for resurrection, grow and spin back, then resume running.
		/// </summary>
		StateStackResult StateDead_()
		{
			var r = StateStackResult.Yield;
			// ジャンプ中なら着地させる.
			RaycastHit hitInfo;
			ScrollObject so = RaycastLandform(out hitInfo);
			if (so != null)
			{
				const float THRESHOLD = 0.2f;
				float d = this.transform.position.y - hitInfo.point.y;
				if (_isJumping == false)
				{
					if (d > THRESHOLD)
					{
						_isJumping = true;
						_vy = 0.0f;
					}
					else if (d < 0.0f)
					{
						Vector3 p = this.transform.localPosition;
						p.y = hitInfo.point.y;
						this.transform.localPosition = p;
					}
				}
			}
			if (_isJumping)
			{
				_vy += _gravity * Dt;
				Vector3 p = this.transform.localPosition;
				p.y += _vy * Dt;
				if (p.y <= hitInfo.point.y)
				{
					SoundManager.Instance.Play("SE_05");
					Model.MainCamera.GetComponent<CameraController>().RequestLanding();
					_isJumping = false;
					_vy = 0.0f;
					_shouldJump = false;
					_jumpWaitTimer = 0.1f;
					p.y = hitInfo.point.y;
				}
				this.transform.localPosition = p;
			}
			
			if (Sm.Phase == 0)
			{
				if (_isJumping == false)
				{
					this.transform.localEulerAngles = _baseRotation;
					_animator.SetTrigger("Idle");
					Sm.Phase = 1;
				}
			}
			else
			if (Sm.Phase == 1)
			{
				// 待ち時間.
				Sm.Timer += Dt;
				if (Sm.Timer > 0.5f)
				{
					Sm.Phase = 2;
					Sm.Timer = 0.0f;
				}
			}
			else
			if (Sm.Phase == 2)
			{
				// Clamp01 makes the timer stop at exactly 1, so scale ends at 0.2 after a
				// 720-degree turn.
				Sm.Timer = Mathf.Clamp01(Sm.Timer + Dt);
				Vector3 s = Vector3.one * Mathf.Lerp(2.5f, 0.2f, Sm.Timer);
				Vector3 d = this.transform.localEulerAngles;
				d.y = 720.0f * Sm.Timer;
				this.transform.localEulerAngles = d;
				this.transform.localScale = s;
				if (Sm.Timer >= 1.0f)
				{
					Sm.Phase = 3;
					Sm.Timer = 0.0f;
				}
			}
			else
			if (Sm.Phase == 3)
			{
				if (IsResurrection)
				{
					Sm.Phase = 4;
				}
			}
			else
			if (Sm.Phase == 4)
			{
				// The reverse of phase 2: scale 0.2 up to 2.5 with a turn of -720 degrees over one
				// second.
				Sm.Timer = Mathf.Clamp01(Sm.Timer + Dt);
				Vector3 s = Vector3.one * Mathf.Lerp(0.2f, 2.5f, Sm.Timer);
				Vector3 d = this.transform.localEulerAngles;
				d.y = -720.0f * Sm.Timer;
				this.transform.localEulerAngles = d;
				this.transform.localScale = s;
				if (Sm.Timer >= 1.0f)
				{
					Sm.Phase = -1;
					Sm.Timer = 0.0f;
				}
			}
			else
			if (Sm.Phase == -1)
			{
				this.transform.localEulerAngles = _baseRotation;
				// RequestStart sets Mode to Running, so a restart that left the player Ready still
				// counts as running here.
				if (IsReady || IsRunning)
				{
					RequestStart();
					Sm.Swap(StateRunning_);
				}
			}
			
			return r;
		}
		

		/// <summary>
		/// Falls onto the landform below, then sinks until the way ahead clears or the mode
		/// changes, then rises back to height 0.
		/// </summary>
		StateStackResult StateSinking_()
		{
			var r = StateStackResult.Yield;
			if (Sm.Began)
			{
				_animator.SetTrigger("Idle");
			}
			
			if (Sm.Phase == 0)
			{
				// 着地するまで沈む.
				RaycastHit hitInfo;
				ScrollObject so = RaycastLandform(out hitInfo);
				// With no landform below, phase 0 neither moves nor ends.
				if (so != null)
				{
					_vy += _gravity * Dt;
					Vector3 p = this.transform.localPosition;
					p.y += _vy * Dt;
					if (p.y <= hitInfo.point.y)
					{
						p.y = hitInfo.point.y;
						Sm.Phase = 1;
					}
					this.transform.localPosition = p;
				}
			}
			else
			if (Sm.Phase == 1)
			{
				// 沈む.
				Vector3 d = this.transform.localPosition;
				// Sinks 1 unit/s down to -5; from 0 it reaches -0.5 after 0.5 s, the depth at
				// which CanGoForward reports Ground as blocked.
				d.y -= 1.0f * Dt;
				if (d.y <= -5.0f)
				{
					d.y = -5.0f;
				}
				this.transform.localPosition = d;
				if (CanGoForward())
				{
					Sm.Phase = 2;
				}
				if (IsSinking == false)
				{
					Sm.Phase = 2;
				}
			}
			else
			if (Sm.Phase == 2)
			{
				// 復元.
				Vector3 d = this.transform.localPosition;
				// Rises 1.5 units/s; from -5 that takes about 3.3 s.
				d.y += 1.5f * Dt;
				if (d.y >= 0.0f)
				{
					d.y = 0.0f;
					this.transform.localEulerAngles = _baseRotation;
					Sm.Phase = -1;
				}
				this.transform.localPosition = d;
			}
			else
			if (Sm.Phase == -1)
			{
				if (IsReady || IsRunning)
				{
					Sm.Swap(StateRunning_);
				}
			}
			
			return r;
		}
		
	}
}
