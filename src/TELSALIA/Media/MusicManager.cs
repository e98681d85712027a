/*
 * Background music player built on one AudioSource, which is added in Start, with a queue of
 * tracks driven by a state stack run every Update. StateNone_ waits for a record. StateCue_ plays
 * the head of the queue from volume 0 and fades it in. StatePlaying_ holds while that record is
 * alone. StateExchange_ fades it out once another is queued, drops it and cues the next. A
 * MoveVolume ramp multiplies the base volume, and every state idles while paused.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TELSALIA.Process;
using TELSALIA.Foundation;



namespace TELSALIA.Media
{
	public class MusicManager : Singleton< MusicManager >
	{
		private AudioSource _source;
		private bool _active = false;
		private bool _paused = false;
		
		[SerializeField] private
		AudioClipMap _audioClipMap = new AudioClipMap();
		
		private Queue< Record > _queue = new Queue< Record >();
		
		private string _bgmName = string.Empty;
		private float _volume = 1f;
		private float _moveVolume = 1f;
		private float _moveSpeed = 0.5f;
		private float _moveTimer = 0.5f;
		private float _moveFrom = 1f;
		private float _moveTo = 1f;
		
		/// <summary>
		/// Clamps to 0..1 and sends base volume times the ramp factor to the source. Setting 0.8
		/// with the ramp at 0.5 plays at 0.4.
		/// </summary>
		public float Volume
		{
			get { return _volume; }
			set { _volume = Mathf.Clamp01( value ); _source.volume = _volume * _moveVolume; }
		}
		
		public bool IsPlaying
		{
			get
			{
				if( _source == null ) return false;
				return _source.isPlaying;
			}
		}
		
		public float PlayTime
		{
			get
			{
				return _source.time;
			}
			set
			{
				_source.time = value;
			}
		}

		public bool IsPaused
		{
			get
			{
				return _paused;
			}
		}
		
		public class Record 
		{ 
			public Record() 
			{ 
				AssetName = string.Empty; 
				Looping = true; 
				Volume = 1f;
			}
		
			public string AssetName { get; set; }		// 곡
			public bool Looping { get; set; }			// 루핑 여부
			public float Volume { get; set; }
		}
		
		private StateStack _sm = new StateStack();
		public StateStack Sm { get { return _sm; } }
		
		protected override void Awake()
		{
			if( IsOwner == false ) return;
			if( CheckInstance() == false ) return;
			DontDestroyOnLoad( gameObject );
		}

		private void Start()
		{
			_source = gameObject.AddComponent< AudioSource >();
			Sm.Push( StateNone_ );
		}
		
		/// <summary>
		/// The ramp uses unscaled time. The timer is clamped to _moveSpeed seconds, and reassigning
		/// Volume pushes the new product to the source. After MoveVolume(0, 0.5) from 1, the factor
		/// is 0.5 at 0.25 s.
		/// </summary>
		private void Update()
		{
			if( Mathf.Approximately( _moveVolume, _moveTo ) == false )
			{
				_moveTimer = Mathf.Clamp( _moveTimer + Director.RealTime, 0, _moveSpeed );
				var ratio = _moveTimer / _moveSpeed;
				_moveVolume = Mathf.Lerp( _moveFrom, _moveTo, ratio );
				
				Volume = Volume;
			}
			
			Sm.Update();
		}
		
		/// <summary>
		/// Only the head of the queue is compared, so a name that matches a later entry is still
		/// appended.
		/// </summary>
		public void Enqueue( string assetName, bool loop = true )
		{
			if( _queue.Count > 0 )
			{
				var v = _queue.Peek();
				if( v.AssetName == assetName ) return;
			}
			
			Record record = new Record();
			record.AssetName = assetName;
			record.Looping = loop;
			_queue.Enqueue( record );
		}
		
		public void DequeueAll()
		{
			_queue.Clear();
			Sm.Swap( StateNone_ );
			Stop();
			Volume = 0;
		}
		
		/// <summary>
		/// 등록된 BGM을 재생한다.
		/// </summary>
		public bool Play( string assetName, bool loop = true, float volume = 1f )
		{
			// Returns false before Start has created the source, for the track already playing, or
			// for a name not in the clip map. An unknown name still stops the current track first.
			if( _source == null ) return false;
			if( assetName == _bgmName ) return false;
			
			var paused = _paused;
			if( _source.clip != null )
			{
				Stop();
			}
			_paused = paused;
			AudioClip clip;
			if( _audioClipMap.TryGetValue( assetName, out clip ) == false ) return false;
			_source.clip = clip;
			_bgmName = assetName;
			_source.loop = loop;
			_active = true;

			if( _paused == false )
			{
				_source.Play();
			}
			else
			{
				_source.Pause();
			}

			// A negative volume keeps the current base volume.
			if( volume >= 0f )
			{
				Volume = Mathf.Clamp01( volume );
			}

			return true;
		}

		public bool PlayLoop( string assetName, float volume = 1f )
		{
			return Play( assetName, true, volume );
		}

		public bool PlayOneShot( string assetName, float volume = 1f )
		{
			return Play( assetName, false, volume );
		}

		/// <summary>
		/// 현재 재는 중인 BGM을 멈추고 clip을 할당해제한다
		/// </summary>
		public bool Stop()
		{
			if( _source == null ) return false;
			if( _source.clip == null ) return false;
			_source.Stop();
			_source.clip = null;
			_bgmName = string.Empty;
			_active = false;
			Volume = 0;
			return true;
		}

		/// <summary>
		/// BGM 플레이를 일시멈춤/재개한다
		/// </summary>
		public void Pause( bool pause = true )
		{
			// The flag is stored even when there is no clip, so a later Play starts the track
			// paused.
			_paused = pause;
			
			if( _source == null ) return;
			if( _source.clip == null ) return;
			if( _active == false ) return;
			
			if( pause == true ) _source.Pause();
			else _source.Play();
		}

		/// <summary>
		/// Pause의 반대
		/// </summary>
		public void Resume()
		{
			Pause( false );
		}

		/// <summary>
		/// 곡 재생위치를 0으로 되돌림
		/// </summary>
		public bool Rewind()
		{
			if( _source == null ) return false;
			if( _source.clip == null ) return false;
			_source.time = 0;
			return true;
		}

		/// <summary>
		/// Ramps the multiplier from its present value to target over speed seconds; Update
		/// advances it.
		/// </summary>
		public void MoveVolume( float target, float speed = 0.5f )
		{
			_moveFrom = _moveVolume;
			_moveTo = target;
			_moveSpeed = speed;
			_moveTimer = 0f;
		}

		#region state
		
		private StateStackResult StateNone_()
		{
			var result = StateStackResult.Yield;
			if( IsPaused == true ) return result;
			if( _queue.Count > 0 ) { Sm.Swap( StateCue_ ); }
			return result;
		}
		
		private StateStackResult StateCue_()
		{
			var result = StateStackResult.Yield;
			if( IsPaused == true ) return result;
			
			// When Sm.Began is true, the head record is played at volume 0. An empty name drops
			// that record, stops playback and returns to StateNone_.
			if( Sm.Began == true )
			{
				bool hasClip = false;
				if( _queue.Count > 0 )
				{
					var record = _queue.Peek();
					if( string.IsNullOrEmpty( record.AssetName ) == false )
					{
						Play( record.AssetName, record.Looping, 0 );
						hasClip = true;
					}
				}
				if( hasClip == false )
				{
					if( _queue.Count > 0 )
					{
						_queue.Dequeue();			// 죽은 record면 skip
					}
					Stop();
					Sm.Swap( StateNone_ );
				}
				Volume = 0;
			}
			else
			{
				// During the fade-in, volume follows the doubled state timer, so it reaches 1
				// after about 0.5 s of scaled time.
				Sm.Timer += Director.DeltaTime * 2f;
				if( Mathf.Approximately( Volume = Mathf.Clamp01( Sm.Timer ), 1f ) )
				{
					Sm.Swap( StatePlaying_ );
				}
			}
			
			return result;
		}
		
		private StateStackResult StatePlaying_()
		{
			var result = StateStackResult.Yield;
			if( IsPaused == true ) return result;
			// The playing record stays at the head of the queue, so a count above one means a new
			// track is waiting.
			if( _queue.Count > 1 )
			{
				Sm.Swap( StateExchange_ );
			}
			else if( _queue.Count < 1 )
			{
				Sm.Swap( StateNone_ );
			}
			
			return result;
		}
		
		private StateStackResult StateExchange_()
		{
			var result = StateStackResult.Yield;
			if( IsPaused == true ) return result;
			
			// Fades out over about 0.5 s of scaled time, then dequeues the finished head and cues
			// the next record.
			Sm.Timer += Director.DeltaTime * 2f;
			if( Mathf.Approximately( Volume = 1f - Mathf.Clamp01( Sm.Timer ), 0 ) )
			{
				if( _queue.Count > 0 )
				{
					_queue.Dequeue();		// dequeue로 떨군다
					Sm.Swap( StateCue_ );
				}
				else
				{
					Sm.Swap( StateNone_ );
				}
			}
			
			return result;
		}
		
		#endregion state
	}
}
