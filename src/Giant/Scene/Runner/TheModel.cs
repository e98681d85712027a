/*
 * Holds a run's scene state: master data, the player and scroll controller references, scroll
 * settings, and the score, coin, destruction and HP counters. Awake copies the current settings
 * into debug sliders and toggles, then calls Reset. Reset zeroes the score and coin counters and
 * refills HP from saved experience. Game objects change this state through the Apply methods,
 * which clamp their results or forward requests to the player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Giant.DataModel;
using Giant.MasterData;
using TELSALIA.Foundation;
using TELSALIA.Media;
using TELSALIA.Process;
using UnityEngine.UI;


namespace Giant.Scene.Runner
{
    //-------------------------------------------------------------------------------
    // Model Class
    //-------------------------------------------------------------------------------
	public class TheModel : SceneModel
	{
	//------------------------------------------------------
	// Member Variable
	//------------------------------------------------------
		[SerializeField]
        private ScriptableObject _lvMaster;

		[SerializeField]
		private ScriptableObject _terrainMaster;

		[SerializeField]
		private ScriptableObject _stripMaster;


		[SerializeField]
		private Player _player;
        [SerializeField]
        private GameObject _jumpArea;
        [SerializeField]
        private ScrollController _scrollController;
        [SerializeField][Header("--- TheModel")]
        private float _scrollSpeed = 6f;
        /// <summary>
        /// The Range attribute limits only the inspector; the ScrollRatio setter accepts any value.
        /// </summary>
        [SerializeField][Range(0.1f, 3f)]
        private float _scrollRatio = 1f;
        /// <summary>
        /// The Difficulty setter also clamps to 1 through 4, matching this inspector range.
        /// </summary>
        [SerializeField][Range(1,4)]
        private int _difficulty = 1;

		[SerializeField]
		private double _distance;
		[SerializeField]
		private int _score;
		[SerializeField]
		private int _coins;
		[SerializeField]
		private int _glCoins;
		[SerializeField]
		private int _slCoins;
		[SerializeField]
		private int _destruction;

		/// <summary>
		/// Set by Continue from saved experience; CurrentHp is kept between 0 and this value.
		/// </summary>
		private float _maxHp;
        private float _curHp;

        /// <summary>
        /// Not serialized; their toggles are only initialized from them in Awake.
        /// </summary>
        private bool _scrollRatioDebugging;
        private bool _difficultyDebugging;
        [SerializeField]
		private Slider _sliderScrollSpeed;
        [SerializeField]
        private Slider _sliderScrollRatio;
        [SerializeField]
        private Toggle _toggleScrollRatio;
        [SerializeField]
        private Slider _sliderDifficulty;
        [SerializeField]
        private Toggle _toggleDifficulty;
        [SerializeField]
        private Slider _sliderPlayerSpeed;
        [SerializeField]
        private Slider _sliderPlayerScale;
        [SerializeField]
        private Slider _sliderPlayerLimitDegrees;
        [SerializeField]
        private Slider _sliderPlayerAddingDegrees;
        [SerializeField]
        private Slider _sliderPlayerAttenuationDegrees;
        [SerializeField]
        private Toggle _toggleNoDamage;
        [SerializeField]
        private bool _noDamage;

    //------------------------------------------------------
    // Property
    //------------------------------------------------------
		public GiantLvMaster LvMaster
		{
			// Each master is cast with as, so a ScriptableObject of another type gives null rather
			// than throwing.
			get { return _lvMaster as GiantLvMaster; }
		}


		public GiantTerrainMaster TerrainMaster
		{
			get { return _terrainMaster as GiantTerrainMaster; }
		}


		public GiantStripMaster StripMaster
		{
			get { return _stripMaster as GiantStripMaster; }
		}

		
		public Player Player
        {
            get { return _player; }
        }
        public ScrollController ScrollController
        {
            get { return _scrollController; }
        }
        public float ScrollSpeed
        {
            get { return _scrollSpeed; }
            set { _scrollSpeed = value; }
        }
        public float ScrollRatio
        {
            get { return _scrollRatio; }
            set { _scrollRatio = value; }
        }
        public bool ScrollRatioDebugging
        {
            get { return _scrollRatioDebugging; }
            set { _scrollRatioDebugging = value; }
        }
        public int Difficulty
        {
            get { return _difficulty; }
            set { _difficulty = Mathf.Clamp( value, 1, 4 ); }
        }
        public bool DifficultyDebugging
        {
            get { return _difficultyDebugging; }
            set { _difficultyDebugging = value; }
        }
        public double Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }
		public int ScaledDistance
		{
			// Distances below 50 give negative values. For example, 57.3 gives floor(7.3) * 10 =
			// 70, and 45 gives -50.
			get{ return Mathf.FloorToInt((float)(_distance-50)) * 10; }
		}
		public int Score
		{
			get { return _score; }
			private set { _score = value; }
		}
		public int Coins
		{
			get { return _coins; }
			private set { _coins = value; }
		}
		public int GlCoins
		{
			get { return _glCoins; }
			private set { _glCoins = value; }
		}
		public int SlCoins
		{
			get { return _slCoins; }
			private set { _slCoins = value; }
		}
		public int Destruction
		{
			get { return _destruction; }
			private set { _destruction = value; }
		}


		public float CurrentHp
		{
			get { return _curHp; }
			private set { _curHp = value; }
		}
		public float MaxHp
		{
			get { return _maxHp; }
			private set { _maxHp = value; }
		}
        public bool NoDamage
        {
            get { return _noDamage; }
            set { _noDamage = value; }
        }

        private GameObject JumpArea
        {
            get { return _jumpArea; }
        }


	//------------------------------------------------------
	// Unity Event Method
	//------------------------------------------------------
		private void Awake()
		{
            // Every slider and toggle here, and Player, must be assigned, since each is used
            // without a null check.
            _sliderScrollSpeed.value    = ScrollSpeed;
            _sliderScrollRatio.value    = ScrollRatio;
            _toggleScrollRatio.isOn     = _scrollRatioDebugging;

            _sliderDifficulty.value     = Difficulty;
            _toggleDifficulty.isOn      = _difficultyDebugging;

            _sliderPlayerSpeed.value    = Player.MovingDistance;
            _sliderPlayerScale.value    = Player.transform.localScale.x;
            _sliderPlayerLimitDegrees.value    = Player.LimitDegrees;
            _sliderPlayerAddingDegrees.value    = Player.AddingDegrees;
            _sliderPlayerAttenuationDegrees.value    = Player.AttenuationDegrees;

            _toggleNoDamage.isOn        = _noDamage;

            Reset();
		}


	//------------------------------------------------------
	// Public Method
	//------------------------------------------------------
		public void Reset()
		{
			// Destruction and Distance are not cleared here.
			Score = 0;
			Coins = 0;
			GlCoins = 0;
			SlCoins = 0;

			Continue();
		}


		public void Continue()
		{
			// Exp is cast to int before it is converted to HP.
			_maxHp = GameData.ExpToHp((int)GameData.SaveData.Exp);
			_curHp = _maxHp;
		}


		public GiantTerrainRecord GetTerrainRecordWithId( int id )
		{
			GiantTerrainMaster master = _terrainMaster as GiantTerrainMaster;
			if( master != null )
			{
				// What an unknown id returns depends on the master's indexer.
				return master[id];
			}
			return null;
		}


		/// <summary>
		/// Returns the last record in the level master. The master must exist and hold at least one
		/// record.
		/// </summary>
		public GiantLvRecord GetMaxLvRecord()
		{
			GiantLvMaster master = _lvMaster as GiantLvMaster;

			var records = master.Records;

			return records[records.Count - 1];
		}


		public void ApplyReset()
		{
			Player.RequestReset();
		}
		public void ApplyStart()
		{
			Player.RequestStart();
		}


		//--- Score ---
		public void ApplyAddScore( int value )
		{
			// Negative values can lower the score but never below 0, and the score caps at 999999.
			Score = Mathf.Clamp( Score + value, 0, 999999 );
		}


		//--- Coins ---
		public void ApplyAddCoins( int value )
		{
			Coins = Mathf.Clamp( Coins + value, 0, 999999 );
			// Each pickup also counts once in GlCoins or SlCoins. For example, 50 adds 50 to Coins
			// and 1 to GlCoins, while 10, zero or a negative value adds 1 to SlCoins.
			if(value >= 50){
				GlCoins = Mathf.Clamp( GlCoins + 1, 0, 999999999);
			}else{
				SlCoins = Mathf.Clamp( SlCoins + 1, 0, 999999999);
			}
		}


		//--- Destruction ---
		public void ApplyDestruction()
		{
			// Unclamped, unlike the other counters.
			Destruction += 1;
		}


		//--- HP ---
		public void ApplyAddHp( float value )
		{
			CurrentHp = Mathf.Clamp( CurrentHp + value, 0f, MaxHp );
		}
		/// <summary>
		/// Damage is applied as negative HP unless NoDamage is on. The result is true when HP is at
		/// or below 0, which still happens with NoDamage if HP was already 0. For example, HP 3 and
		/// damage 5 clamps to 0 and returns true.
		/// </summary>
		public bool ApplyDamage( float value )
		{
            if( !NoDamage )
            {
    			ApplyAddHp( value * -1.0f );
            }

            return ( CurrentHp <= 0 );
		}
		public void ApplyRecover( float value )
		{
			ApplyAddHp( value );
		}
        public void ApplyContinue()
        {
            // HP is refilled before the player is asked to resurrect.
            Continue();
            Player.RequestResurrection();
        }
        public void ApplyBlinking(float timer = 1.0f)
        {
            Player.RequestBlinking(timer);
        }
        public void ApplyJumpAreaPushed()
        {
            // The jump area must carry an Animator with a Push trigger.
            JumpArea.GetComponent<Animator>().SetTrigger("Push");
        }
	}
}
