/*
 * Animates a horizontal sprite bar toward a requested value by scaling the GameObject's x axis by
 * current/max. Setting RequestValue clamps it to 0..MaxValue, records the start and target, and
 * works out a per-step delta for the increase type. Tick then rebuilds the current value from
 * elapsed time until the lerp time has passed. Update ticks on Director.DeltaTime unless the node
 * is in slave mode.
 */
using TELSALIA.Foundation;
using TELSALIA.Process;
using UnityEngine;

namespace TELSALIA.UI
{
	/// <summary>
	/// SpriteGauge.
	/// </summary>
	public class SpriteGauge : TaskNode
	{
		#region Fields
		[SerializeField]
		private Sprite 				_barSprite;
		[SerializeField]
		private SpriteRenderer		_barRenderer;

		[SerializeField]
		private SpriteGaugeIncreaseType _increaseType = SpriteGaugeIncreaseType.Constant;

		[SerializeField]
		private float			_maxValue = 100.0f;

		[SerializeField]
		private float			_currentValue = 100.0f;
		[SerializeField]
		private float			_requestValue = 100.0f;
		private float			_srcValue     = 100.0f;
		private float			_dstValue     = 100.0f;

		[SerializeField]
		private float 			_lerpTime = 0.2f;

		[SerializeField]
		private int				_lerpStep = 10;

		private float			_deltaValue;

		[SerializeField]
		private Vector3			_barScale = Vector3.one;

		[SerializeField]
		private Color 			_barColor = Color.white;

		private float			_pastTime;
		#endregion

		#region Properties
		public float MaxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; }
		}

		public float CurrentValue
		{
			get { return _currentValue; }
		}
		public float RequestValue
		{
			get { return _requestValue; }
			set
			{
				value = Mathf.Clamp( value, 0.0f, _maxValue );
				// A request within Approximately of the previous one is ignored, so an animation
				// already running is not restarted.
				if( Mathf.Approximately( _requestValue, value ) ) return;
				_requestValue = value;

				_srcValue = _currentValue;
				_dstValue = value;
				_pastTime = 0f;
				_deltaValue = _dstValue - _srcValue;
				// Linear keeps the whole distance, and Constant splits it into _lerpStep equal
				// steps. Deceleration divides it by the triangular number n(n+1)/2, for example 55
				// when n is 10, so steps of 10, 9 … 1 units add up to the full distance.
				if( _increaseType == SpriteGaugeIncreaseType.Linear ) // Do nothing
				{
				}
				else if( _increaseType == SpriteGaugeIncreaseType.Constant )
				{
					_deltaValue /= _lerpStep;
				}
				else if( _increaseType == SpriteGaugeIncreaseType.Deceleration )
				{
					_deltaValue /= ((_lerpStep) * (_lerpStep + 1)) >> 1;
				}
			}
		}

		public Sprite BarSprite
		{
			get { return _barSprite; }
			set
			{
				_barSprite = value;
				if( _barRenderer != null ) _barRenderer.sprite = value;
			}
		}

		public Color BarColor
		{
			get { return _barColor; }
			set
			{
				_barColor = value;
				if( _barRenderer != null ) _barRenderer.color = value;
			}
		}
		#endregion

		#region TaskNode functions
		protected override void Awake()
		{
			if( _barRenderer == null )
			{
				_barRenderer = this.gameObject.GetComponent<SpriteRenderer>();
				if( _barRenderer == null )
				{
					_barRenderer = this.gameObject.AddComponent<SpriteRenderer>();
				}
				BarColor = _barColor;
			}
			if( _barSprite == null )
			{
				_barSprite = _barRenderer.sprite;
			}
			BarSprite = _barSprite;
		}

		protected override void Update()
		{
			if( !IsSlaveMode )
			{
				Tick( Director.DeltaTime );
			}
		}

		public override void Tick( float dt )
		{
			if( _barRenderer == null )
			{
				return; // It may be Reserved for destroying
			}

			if( _pastTime < _lerpTime )
			{
				_pastTime += dt;
				if( _lerpTime <= _pastTime )
				{
					_currentValue = _dstValue;
				}
				else
				{
					// increase point
					int incPoint = Mathf.FloorToInt( _pastTime * _lerpStep / _lerpTime );
					float increase = _deltaValue;
					if( _increaseType == SpriteGaugeIncreaseType.Linear )
					{
						increase *= _pastTime / _lerpTime;
					}
					else if( _increaseType == SpriteGaugeIncreaseType.Constant )
					{
						increase *= incPoint;
					}
					else if( _increaseType == SpriteGaugeIncreaseType.Deceleration )
					{
						// Deceleration takes the first k terms of n, n−1, …: T(n) − T(n−k). With n
						// = 10 and k = 2 that is 55 − 36 = 19 of 55 units.
						incPoint = _lerpStep - incPoint;
						increase *= ((_lerpStep) * (_lerpStep + 1) >> 1) - (incPoint * (incPoint + 1) >> 1);
					}
					// Clamping at _dstValue in either direction keeps the bar from overshooting
					// the target.
					if( increase > 0.0f ) // plus
					{
						_currentValue = Mathf.Clamp( _srcValue + increase, 0.0f, _dstValue );
					}
					else if( increase < 0.0f ) // minus
					{
						_currentValue = Mathf.Clamp( _srcValue + increase, _dstValue, _maxValue );
					}
					else
					{
						_currentValue = _srcValue;
					}
				}

				// update gauge
				Vector3 scale = transform.localScale;
				scale.x = _barScale.x * (_currentValue / _maxValue);
				scale.y = _barScale.y;
				transform.localScale = scale;
			}
		}
		#endregion
	} // end of class
} // end of namespace
