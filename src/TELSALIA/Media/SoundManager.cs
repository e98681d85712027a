/*
 * Sound effect player. One main AudioSource plays one-shots by clip name, and a pool of
 * SoundPlayer wrappers, each on its own AudioSource, plays clips that callers keep and control.
 * Pausing stops the main source and pauses the pool. Resuming plays again only the pool players
 * still marked Enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TELSALIA.Process;
using TELSALIA.Foundation;

namespace TELSALIA.Media
{
	public class SoundManager : Singleton< SoundManager >
	{
		private static readonly int MaxCh = 10;
		
		private SoundPlayer _player;
		public SoundPlayer MainPlayer { get { return _player; } }
		
		private bool _paused = false;
		
		[SerializeField] private
		AudioClipMap _audioClipMap = new AudioClipMap();
		
		private float _volume = 1f;
		public float Volume
		{
			get { return _volume; }
			set { _volume = Mathf.Clamp01( value ); _player.Volume = _volume; }
		}
		
		public bool IsPaused
		{
			get
			{
				return _paused;
			}
		}

		private List< SoundPlayer > _players = new List< SoundPlayer >();
		
		protected override void Awake()
		{
			if( IsOwner == false ) return;
			if( CheckInstance() == false ) return;
			DontDestroyOnLoad( gameObject );
		}
		
		private void Start()
		{
			_player = new SoundPlayer();
			_player.Source = gameObject.AddComponent< AudioSource >();
		}
		
		private void Update()
		{
		}
		
		/// <summary>
		/// Refuses while paused, for a null player, or for an unknown name. The pitch stays set on
		/// the player's source after the one-shot.
		/// </summary>
		public bool Play( string assetName, SoundPlayer player, float volume = 1f, float pitch = 1f )
		{
			if( IsPaused == true ) return false;
			if( player == null ) return false;
			AudioClip clip;
			if( _audioClipMap.TryGetValue( assetName, out clip ) == false ) return false;
			
			player.Pitch = pitch;
			
			player.PlayOneShot( clip, volume );
			return true;
		}
		
		public bool Play( string assetName, float volume = 1f, float pitch = 1f )
		{
			return Play( assetName, _player, volume, pitch );
		}
		
		/// <summary>
		/// Reuses the first pooled player that is not playing; otherwise it adds a new AudioSource.
		/// No reuse is tried while paused, because paused sources also report not playing. A player
		/// started while paused is paused at once.
		/// </summary>
		public SoundPlayer AddPlayer( string assetName, bool loop = false, float volume = 1f )
		{
			AudioClip clip;
			if( _audioClipMap.TryGetValue( assetName, out clip ) == false ) return null;
			
			SoundPlayer player = null;
			if( IsPaused == false )
			{
				foreach( var item in _players )
				{
					if( item.IsPlaying == false )
					{
						player = item;
						break;
					}
				}
			}
			
			if( player == null )
			{
				player = new SoundPlayer();
				player.Source = gameObject.AddComponent< AudioSource >();
				_players.Add( player );
			}

			player.Clip = clip;
			player.Loop = loop;
			player.Volume = volume;

			player.Play();
			if( IsPaused == true ){ player.Pause(); }
			player.Enabled = true;
			return player;
		}

		/// <summary>
		/// The player stays in the pool for reuse. Disabling it keeps Resume from restarting it.
		/// </summary>
		public void RemovePlayer( SoundPlayer player )
		{
			if( player == null ) return;
			player.Enabled = false;
			player.Stop();
		}
		
		/// <summary>
		/// Players that had already finished are disabled, so Resume does not play them again.
		/// Calling with the current state does nothing.
		/// </summary>
		public void Pause( bool pause = true )
		{
			if( IsPaused == pause ) return;
			if( pause == true )
			{
				_player.Stop();
				foreach( var item in _players )
				{
					if( item.IsPlaying == false ) { item.Enabled = false; }
					item.Pause();
				}
			}
			else
			{
				foreach( var item in _players )
				{
					item.Resume();
				}
			}
			
			_paused = pause;
		}
		
		public void Resume()
		{
			Pause( false );
		}
	}
	
	/// <summary>
	/// Wrapper over one AudioSource; every member except Enabled needs Source set. Enabled decides
	/// whether Resume plays again.
	/// </summary>
	[Serializable]
	public class SoundPlayer
	{
		private AudioSource _source;
		private bool _enabled = true;
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}
		
		public AudioSource Source
		{
			get { return _source; }
			set { _source = value; }
		}
		
		public float Volume
		{
			get { return _source.volume; }
			set { _source.volume = value; }
		}
		
		public float Pitch
		{
			get { return _source.pitch; }
			set { _source.pitch = value; }
		}
		
		public bool IsPlaying { get { return _source.isPlaying; } }

		public AudioClip Clip
		{
			get { return _source.clip; }
			set { _source.clip = value; }
		}
		
		public bool Loop
		{
			get { return _source.loop; }
			set { _source.loop = value; }
		}

		public void Play()
		{ _source.Play(); }
		public void PlayOneShot( AudioClip clip, float volume ) { _source.PlayOneShot( clip, volume ); }
		public void Stop() { _source.Stop(); }
		public void Pause() { _source.Pause(); }
		public void Resume() { if( Enabled == true ) { Play(); } }
	}
	
};
