/*
 * Wraps the ad SDK's rewarded-movie and interstitial utilities behind one singleton that survives
 * scene loads. Start registers this object as the movie source and then initializes the reward
 * movie. RequestPlayMovie asks for playback, and MovieRewardCallback turns each status code into
 * the playing, closed and error flags that callers poll. Interstitial state is read straight from
 * the interstitial utility.
 */
using UnityEngine;
using TELSALIA.Foundation;

namespace Giant.Ad
{
    public class AdController : Singleton<AdController>
    {
        [SerializeField]
        private AdfurikunMovieRewardUtility _movie;
        [SerializeField]
        private AdfurikunUtility _inter;

        /// <summary>
        /// Set only by status callbacks, not by RequestPlayMovie, so it turns true only once
        /// StartPlaying is reported.
        /// </summary>
        private bool _moviePlaying;


        private bool _adClosed;
        private bool _errorOccurred;


        private AdfurikunMovieRewardUtility MovieManager
        {
            get{ return _movie; }
        }
        private AdfurikunUtility IntersAd
        {
            get{ return _inter; }
        }


        public bool IsMoviePlaying
        {
            get{ return _moviePlaying; }
        }
        public bool CanPlayMovie
        {
            get{ return MovieManager.isPreparedMovieReward(); }
        }
        public bool HasAdClosed
        {
        	get{ return _adClosed; }
        }


        public bool HasErrorOccurred
        {
        	get{ return _errorOccurred; }
        }


        public bool HasIntersAdOpened
        {
            get { return _inter.HasIntersAdOpened; }
        }
        public bool HasIntersAdClosed
        {
            get { return _inter.HasIntersAdClosed; }
        }


        /// <summary>
        /// Only the owning instance is kept across scene loads; when CheckInstance fails, the
        /// method returns before DontDestroyOnLoad.
        /// </summary>
        protected override void Awake()
        {
            if( IsOwner )
            {
                if( !CheckInstance() )
                {
                    return;
                }

                DontDestroyOnLoad( gameObject );
            }
        }


		void Start () 
		{
			MovieManager.setMovieRewardSrcObject(gameObject);
			MovieManager.initializeMovieReward();
		}


		void Update () 
		{
			
		}


		/// <summary>
		/// Returns false without requesting anything while a movie is playing or none is prepared.
		/// True only means playback was requested, and IsMoviePlaying stays false until the
		/// StartPlaying status arrives.
		/// </summary>
		public bool RequestPlayMovie()
		{
            if( IsMoviePlaying )
            {
                return false;
            }

			if( !CanPlayMovie )
			{
				return false;
			}


			MovieManager.playMovieReward();
            return true;
		}


        public enum IntersAdType
        {
            BeforePlaying,
        }


        public void ShowIntersAd( IntersAdType index = IntersAdType.BeforePlaying )
        {
            // The enum value is passed as an integer index, so BeforePlaying is sent as 0.
            IntersAd.showIntersAd(IntersAd.gameObject, (int)index);
        }


		/// <summary>
		/// Only the first element, the status code, drives the flags; the media name and
		/// advertising identifier are read but not used. FinishedPlaying clears all three flags, so
		/// HasAdClosed turns true only on a later AdClose or a FailedPlaying, and only
		/// FailedPlaying sets the error flag.
		/// </summary>
		private void MovieRewardCallback(System.Collections.ArrayList vars)
		{
			int statusInt				= (int)vars[0];
			string mediaName			= (string)vars[1];
			string advertisingIdentifer	= (string)vars[2];
			
			AdfurikunMovieRewardUtility.ADF_MovieStatus status = (AdfurikunMovieRewardUtility.ADF_MovieStatus)statusInt;
			switch(status)
			{
			// No flag changes here because CanPlayMovie asks the movie utility directly.
			case AdfurikunMovieRewardUtility.ADF_MovieStatus.PrepareSuccess:
				// 広告の準備成功 CanPlayMovie
				break;
				
			case AdfurikunMovieRewardUtility.ADF_MovieStatus.StartPlaying:
                _moviePlaying = true;
				_adClosed = false;
				_errorOccurred = false;
				break;
				
			case AdfurikunMovieRewardUtility.ADF_MovieStatus.FinishedPlaying:
                _moviePlaying = false;
				_adClosed = false;
				_errorOccurred = false;
				break;
				
			case AdfurikunMovieRewardUtility.ADF_MovieStatus.FailedPlaying:
                _moviePlaying = false;
				_adClosed = true;
				_errorOccurred = true;
				break;

			case AdfurikunMovieRewardUtility.ADF_MovieStatus.AdClose:
                _moviePlaying = false;
				_adClosed = true;
				_errorOccurred = false;
				break;
				
			default: break;
			}
		}
    }
}
