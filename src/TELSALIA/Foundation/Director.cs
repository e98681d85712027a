/*
 * Persistent singleton that holds frame-wide game state. It counts physics and rendered frames,
 * keeps previous, current and next scene names, and ticks each registered scene frame once per
 * Update in the order the frames entered. It also owns objects locked across scene loads until
 * Reboot destroys them. The counter, scene, screen and frame accessors go through Instance, so a
 * Director must exist before they are used. The time wrappers and path helpers read Unity
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TELSALIA.Process;


namespace TELSALIA.Foundation
{
	public class Director : Singleton<Director>
	{
		private static readonly string AssetBundleRoot = string.Empty;
		
#region properties
		
		private TELSALIA.Media.MusicManager _musicManager;
		private TELSALIA.Media.SoundManager _soundManager;
		private List<SceneFrameBase> _sceneFrames = new List<SceneFrameBase>();
				
		public static float RealTime { get { return Time.unscaledDeltaTime; } }
		public static float FixedDeltaTime { get { return Time.fixedDeltaTime; } }
		public static float DeltaTime { get { return Time.deltaTime; } }
		
		public static float TimeScale
		{
			get { return Time.timeScale; }
			set { Time.timeScale = value; }
		}
		
		/// <summary>
		/// Starts at 1 and gains one per FixedUpdate; Reboot puts it back to 1.
		/// </summary>
		private ulong _fixedCount = 1;
		public static ulong FixedCount { get { return Instance._fixedCount; } }
		
		/// <summary>
		/// Incremented in LateUpdate, after Update has ticked the scene frames, so every Tick in
		/// one frame sees the same count.
		/// </summary>
		private ulong _frameCount = 1;
		public static ulong FrameCount { get { return Instance._frameCount; } }
		
		private string _prevScene = string.Empty;
		public static string PrevScene { get { return Instance._prevScene; } set { Instance._prevScene = value; } }
		
		private string _thisScene = string.Empty;
		public static string ThisScene { get { return Instance._thisScene; } set { Instance._thisScene = value; } }
		
		private string _nextScene = string.Empty;
		public static string NextScene { get { return Instance._nextScene; } set { Instance._nextScene = value; } }
		
		/// <summary>
		/// Read once when the Director is created, so ScreenWidth and ScreenHeight do not follow
		/// later resolution changes.
		/// </summary>
		private Vector3 _screenSize = new Vector3( Screen.width, Screen.height );
		public static Vector3 ScreenSize { get { return Instance._screenSize; } }
		public static int ScreenWidth { get { return (int)ScreenSize.x; } }
		public static int ScreenHeight { get { return (int)ScreenSize.y; } }
		
		/// <summary>
		/// A width-to-height ratio above 1.49 gives a UI height of 640, and anything else gives
		/// 768. At 1920x1080 the ratio is about 1.78, giving 640; at 1024x768 it is 1.33, giving
		/// 768.
		/// </summary>
		public static int UIHeight
		{
			get
			{
				int screenWidth = ScreenWidth;
				int screenHeight = ScreenHeight;
				float ratio = (float)screenWidth / (float)screenHeight;
				if( ratio > 1.77f ) return 640;
				if( ratio > 1.59f ) return 640;
				if( ratio > 1.49f ) return 640;
				return 768;
			}
		}
		
		/// <summary>
		/// Scales the screen width by the factor that maps screen height to UIHeight, rounding up.
		/// For 1920x1080 that is 1920 × 640 / 1080 = 1137.8, so 1138.
		/// </summary>
		public static int UIWidth
		{
			get
			{
				int screenWidth = ScreenWidth;
				int screenHeight = ScreenHeight;
				int uiHeight = UIHeight;
				float ratio = (float)uiHeight / (float)screenHeight;
				return Mathf.CeilToInt( screenWidth * ratio );
			}
		}
		
#endregion
		
#region lifecycle
		
		/// <summary>
		/// Non-owners skip everything. An owner that is not the found instance is destroyed by
		/// CheckInstance before it could be kept across loads.
		/// </summary>
		protected override void Awake()
		{
			if( IsOwner == false ) return;
			if( CheckInstance() == false ) return;
			DontDestroyOnLoad( gameObject );
		}

		private void FixedUpdate()
		{
			_fixedCount++;
		}

		private void Update()
		{
			for( int i = 0; i < _sceneFrames.Count; i++ )
			{
				var frame = _sceneFrames[ i ];
				frame.Tick();
			}
		}
		
		private void LateUpdate()
		{
			_frameCount++;
		}

#endregion
		
#region config
		
#region event
		
		void OnApplicationPause( bool pauseStatus )
		{
			if( pauseStatus == false )
			{
				return;
			}
		}
		
#endregion event
		
#region scene frame
		
		/// <summary>
		/// A frame already in the list is ignored. UpdateEnabled is cleared when the frame is
		/// registered.
		/// </summary>
		public static void EnterSceneFrame( SceneFrameBase frame )
		{
			if( Instance._sceneFrames.Contains( frame ) == false )
			{
				frame.UpdateEnabled = false;
				Instance._sceneFrames.Add( frame );
				return;
			}
		}
		
		/// <summary>
		/// Does nothing when no Director is found or the frame was never registered.
		/// </summary>
		public static void LeaveSceneFrame( SceneFrameBase frame )
		{
			if( Instance == null ) return;
			if( Instance._sceneFrames.Contains( frame ) == true )
			{
				Instance._sceneFrames.Remove( frame );
				return;
			}
		}
		
		public static void ClearSceneFrame()
		{
			Instance._sceneFrames.Clear();
		}
		
#endregion scene frame
		
#endregion config
		
#region reuse
		
		public static void Reboot()
		{
			Instance.Reboot_();
		}
		
		/// <summary>
		/// Scene frames and scene names are left as they are.
		/// </summary>
		private void Reboot_()
		{
			_fixedCount = 1;
			_frameCount = 1;
			
			RemoveLockedObjects();
		}
		
		/// <summary>
		/// Kept alive across scene loads by LockObject and destroyed by RemoveLockedObject,
		/// RemoveLockedObjects or Reboot.
		/// </summary>
		private List<GameObject> _lockedObjects = new List<GameObject>();
		
		public static void LockObject( GameObject item )
		{
			GameObject.DontDestroyOnLoad( item );
			Instance._lockedObjects.Add( item );
		}
		
		public static void RemoveLockedObject( GameObject item )
		{
			var container = Instance._lockedObjects;
			if( container.Contains( item ) == false ) return;
			GameObject.Destroy( item );
			container.Remove( item );
		}
		
		public static void RemoveLockedObjects()
		{
			foreach( var item in Instance._lockedObjects )
			{
				GameObject.Destroy( item );
			}
			Instance._lockedObjects.Clear();
		}
		
#endregion
		
#region path
		
		/// <summary>
		/// Only the relative part is lowercased. For "Save/Slot1.dat" the result is the persistent
		/// data path followed by "/save/slot1.dat".
		/// </summary>
		public static string RelativeToDocumentPath( string path )
		{
			string root = Application.persistentDataPath;
			string result = root + "/" + path.ToLower();
			return result;
		}
		
		/// <summary>
		/// Adds the file scheme and escapes characters such as spaces so the path can be used as a
		/// URI.
		/// </summary>
		public static string RelativeToDocumentUri( string path )
		{
			string root = "file://" + RelativeToDocumentPath( path );
			string final = System.Uri.EscapeUriString( root );
			return final;
		}
		
		public static string RelativeToCachePath( string path )
		{
			string root = Application.temporaryCachePath;
			string result = root + "/" + path.ToLower();
			return result;
		}
		
		public static string RelativeToAssetBundlePath( string path )
		{
			string root = AssetBundleRoot;
			string final = root + "/android/" + path.ToLower();
			return final;
		}
		
		/// <summary>
		/// Follows the jar URI form, which puts "!/" after the archive path and before the entry
		/// inside it.
		/// </summary>
		public static string RelativeToStreamingAssetsPath( string path )
		{
			string root = Application.dataPath;
			string final = root + "!/assets/android/" + path.ToLower();
			return final;
		}
		
		public static string RelativeToStreamingAssetsUri( string path )
		{
			string root = "jar:file://" + RelativeToStreamingAssetsPath( path );
			string final = System.Uri.EscapeUriString( root );
			return final;
		}
		
#endregion
	}
}
