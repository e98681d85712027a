/*
 * Runs full-screen fades and scene loads from one persistent singleton, pushing a 0–1 ratio into
 * an ITransition taken from the first entry of the serialized behaviour array. Each public call
 * sets IsBusy and starts a coroutine, and that coroutine clears IsBusy when it ends, so callers
 * can poll it. A scene load fades out over the duration, loads the scene by name, waits a frame,
 * then holds while IsWaiting is true before it fades back in. Update forwards to the transition
 * every frame, so the material follows whatever ratio the coroutines last set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TELSALIA.Foundation;

namespace TELSALIA.Process
{
	public class TransitionController : Singleton<TransitionController>
	{
		#region Fields
		/// <summary>
		/// Signature for hooks the load coroutine calls just before and just after the scene load;
		/// the timing argument says which of the two it is.
		/// </summary>
		public delegate void Callback( TransitionController controller, TransitionTiming timing );

		[SerializeField]
		float _duration = 0.5f;

		[SerializeField]
		bool		_isBusy;
		/// <summary>
		/// Outside code sets this to hold a scene load between the load and the fade-in, and the
		/// load coroutine polls it once per frame.
		/// </summary>
		[SerializeField]
		bool		_isWaiting;

		[SerializeField]
		MonoBehaviour[]	_behaviours;

		ITransition _iTransition;
		#endregion

		#region Properties
		public bool IsBusy
		{
			get { return _isBusy; }
			set { _isBusy = value; }
		}

		public bool IsWaiting
		{
			get { return _isWaiting; }
			set { _isWaiting = value; }
		}

		/// <summary>
		/// Found once from the first serialized behaviour's GameObject and then cached, so
		/// _behaviours needs at least one element. While no ITransition is found, every access
		/// searches again.
		/// </summary>
		ITransition ITransition
		{
			get
			{
				if( (_iTransition == null) )
				{
					_iTransition = _behaviours[0].GetComponent<ITransition>();
				}
				return _iTransition;
			}
		}
		#endregion

		#region MonoBehaviour funcitons
		/// <summary>
		/// When IsOwner holds, CheckInstance decides whether this object stays, and the method
		/// returns before DontDestroyOnLoad if it does not.
		/// </summary>
		protected override void Awake()
		{
			if( IsOwner )
			{
				if( !CheckInstance() ) return;

				// Set this object persisting
				DontDestroyOnLoad( gameObject );
			}
		}

		void Update()
		{
			if( ITransition == null ) return;

			ITransition.UpdateMaterial();
		}
		#endregion

		#region Public functions
		public void SetColor( Color color )
		{
			ITransition.SetColor( color );
		}

		/// <summary>
		/// Starts the load coroutine with no callbacks. The duration applies to both the fade-out
		/// and the fade-in, so with the default of 0.5 s a load takes about 1 s plus the load
		/// itself.
		/// </summary>
		public void LoadScene( string nextScene, float duration = 0.5f )
		{
			StartCoroutine( CoroutineLoadScene_( nextScene, duration ) );
			IsBusy = true;
		}

		public void FadeOut( float duration )
		{
			IsBusy = true;
			StartCoroutine( CoroutineFadeOut_( duration ) );
		}

		public void FadeIn( float duration )
		{
			IsBusy = true;
			StartCoroutine( CoroutineFadeIn_( duration ) );
		}
		#endregion

		#region Private functions
		System.Collections.IEnumerator CoroutineLoadScene_( string nextScene, float duration, Callback cb = null )
		{
			// Fade-out: the ratio climbs from 0 to 1 with elapsed time, so 0.25 s into a 0.5 s
			// duration it is 0.5. With no transition, or a zero or negative duration, the
			// coroutine goes straight to the load.
			if( (ITransition != null) && (0 < duration) )
			{
				var startTime = Time.timeSinceLevelLoad;
				var deltaTime = 0.0f;
				// The do-while sets at least one ratio and exits only after a frame where elapsed
				// time reached the duration, so the last value set is exactly 1 after clamping.
				do
				{
					deltaTime = (Time.timeSinceLevelLoad - startTime);
					var ratio = Mathf.Lerp( 0.0f, 1.0f, Mathf.Clamp01( (deltaTime / duration) ) );
					ITransition.SetRatio( ratio );
					yield return null;
				} while( deltaTime < duration );
			}

			// Callback
			if( null != cb )
			{
				cb( this, TransitionTiming.BeforeLoad );
			}

			// A null or empty scene name skips the load, but the fade-in still runs, so the call
			// becomes a plain fade out and back in.
			if( !string.IsNullOrEmpty( nextScene ) )
			{
				// Load new scene
				SceneManager.LoadScene( nextScene );

				Resources.UnloadUnusedAssets();
			}

			// This one-frame pause lets the scene load requested above take effect before the
			// AfterLoad hook runs.
			yield return null;

			// Callback
			if( null != cb )
			{
				cb( this, TransitionTiming.AfterLoad );
			}

			// Wait while this process is busy(not finished)
			while( IsWaiting )
			{
				yield return null;
			}

			// Start Fade-in
			if( (ITransition != null) && (0 < duration) )
			{
				// The start time is read again because Time.timeSinceLevelLoad restarts with the
				// new scene, so reusing the earlier start time would give a negative elapsed time.
				float startTime = Time.timeSinceLevelLoad;
				float deltaTime = 0.0f;
				do
				{
					deltaTime   = (Time.timeSinceLevelLoad - startTime);
					float ratio = Mathf.Lerp( 1.0f, 0.0f, Mathf.Clamp01( (deltaTime / duration) ) );
					ITransition.SetRatio( ratio );
					yield return null;
				} while( deltaTime < duration );
			}

			IsBusy = false;
		}

		/// <summary>
		/// Same timing as the first half of a load, and it leaves the screen covered at ratio 1.
		/// </summary>
		System.Collections.IEnumerator CoroutineFadeOut_( float duration, Callback cb = null )
		{
			if( (ITransition != null) && (0 < duration) )
			{
				float startTime = Time.timeSinceLevelLoad;
				float deltaTime = 0.0f;
				do
				{
					deltaTime = (Time.timeSinceLevelLoad - startTime);

					float ratio = Mathf.Lerp( 0.0f, 1.0f, Mathf.Clamp01( (deltaTime / duration) ) );
					ITransition.SetRatio( ratio );
					yield return null;
				} while( deltaTime < duration );
			}

			IsBusy = false;
		}

		/// <summary>
		/// Reverse of the fade-out: the ratio falls from 1 to 0 and ends uncovered.
		/// </summary>
		System.Collections.IEnumerator CoroutineFadeIn_( float duration, Callback cb = null )
		{
			if( (ITransition != null) && (0 < duration) )
			{
				float startTime = Time.timeSinceLevelLoad;
				float deltaTime = 0.0f;
				do
				{
					deltaTime = (Time.timeSinceLevelLoad - startTime);

					float ratio = Mathf.Lerp( 1.0f, 0.0f, Mathf.Clamp01( (deltaTime / duration) ) );
					ITransition.SetRatio( ratio );
					yield return null;
				} while( deltaTime < duration );
			}

			IsBusy = false;
		}
		#endregion
	} // end of class
} // end of namespace
