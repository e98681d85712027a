/*
 * Runs a runner scene in which a player advances, a health drain ends each run, and menus, rewards
 * and ads sit around the running state. Awake builds the player body and hands StateInit_ to Sm.
 * Tick then runs once per frame and does the following, in order: it updates the scroll ratio and
 * difficulty from GameData.RunningMaster by distance, ticks input and the root task, updates Sm
 * and the scroll controller, and updates the lighting. The State*_ methods return StateStackResult
 * and each keeps its progress in Sm.Phase, Sm.Timer and Sm.Count. The public On*Clicked and
 * On*ValueChanged handlers only set fields or Model values, which the state methods and Tick read
 * on later frames.
 */
using TELSALIA.Media;
using TELSALIA.Process;
using TELSALIA.UI;
using Giant.Ad;
using Giant.Common;
using Giant.DataModel;
using Giant.MasterData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Giant.Scene.Runner
{
    public class SceneRunner : SceneFrame<TheModel>
    {
        [Header("--- SceneRunner")]
        [SerializeField] private GameObject[] _prefabs;
        [SerializeField] private InputManager _inputManager;
        [SerializeField] private RewardManager _rewardManager;
        [SerializeField] private GameObject _panelTitle;
        [SerializeField] private GameObject _panelRunning;
        [SerializeField] private GameObject _panelContinue;
        [SerializeField] private GameObject _panelResult;
        [SerializeField] private GameObject _coins;
        [SerializeField] private Button _buttonRanking;
        [SerializeField] private AchievePanel _achievePanel;
        [SerializeField] private UGuiNumber _distanceNumber;
        [SerializeField] private UGuiNumber _scoreNumber;
        [SerializeField] private UGuiNumber _slCoinsNumber;
        [SerializeField] private UGuiNumber _glCoinsNumber;
        [SerializeField] private UGuiNumber _countDownNumber;
        [SerializeField] private UnitController _resultUnitController;
        [SerializeField] private Light _directionalLight;
        [SerializeField] private AnimationCurve _lightRatio = new AnimationCurve();
        [SerializeField] private AnimationCurve _lightAngleX = new AnimationCurve();
        [SerializeField] private AnimationCurve _lightAngleY = new AnimationCurve();
        /// <summary>
        /// Starts at 1 so that Tick can always read records[_runningRecordIndex - 1] as the
        /// previous record. Tick only moves it forward, so the record search never rescans earlier
        /// records.
        /// </summary>
        private int _runningRecordIndex = 1;
        /// <summary>
        /// Replaced in StateInit_ by whatever GameData.PullArgv returns for "SceneRunner", when
        /// that is a non-null dictionary. Only its "InitialState" key is read.
        /// </summary>
        private Dictionary<string, object> _argv = new Dictionary<string, object>();
        /// <summary>
        /// Is -1 until the debug menu button is clicked, then 0. Tick then starts the DebugMenu
        /// transition and sets it to 1, so the transition is pushed once at most.
        /// </summary>
        private int _debugButtonId = -1;
        /// <summary>
        /// Is 0 when no title button is pending. The title button handlers set it to 1 for start, 2
        /// for player select, 3 for gacha, 4 for reward and 5 for ranking. A handler writes only
        /// while the value is 0, so the first click wins.
        /// </summary>
        private int _titleButtonId = 0;
        /// <summary>
        /// Set to true when the continue panel returns an exit code of 2 or more. Nothing in this
        /// class sets it back to false, so a later death or sinking skips the continue panel and
        /// waits 5 instead of 1 before showing the result.
        /// </summary>
        private bool _continued = false;
        /// <summary>
        /// Accumulates Dt scaled by the scroll ratio across frames. StateRunning_ converts each
        /// whole 0.1 into one point of damage and keeps the remainder.
        /// </summary>
        private float _hpTimer = 0f;

        private InputManager InputManager
        {
            get
            {
                return _inputManager;
            }
        }

        private Player Player
        {
            get
            {
                return Model.Player;
            }
        }

        private ScrollController ScrollController
        {
            get
            {
                return Model.ScrollController;
            }
        }

        [SerializeField] private Button _buttonEnterSetting;
        [SerializeField] private GameObject _panelSetting;

        private Dictionary<string, object> Argv
        {
            get
            {
                return _argv;
            }
        }

        /// <summary>
        /// Reads the save data before base.Awake, then registers the Player's TaskNode under the
        /// root task. It instantiates the body prefab chosen by saveData.PlayerId and gives the
        /// same prefab to the result screen's unit controller.
        /// </summary>
        protected override void Awake()
        {
            SaveData saveData = GameData.SaveData;
            base.Awake();
            var task = Model.RootTask;
            task.Append(Player.GetComponent<TaskNode>(), task);
            var playerPrefab = GameData.UnitPrefabs[saveData.PlayerId];
            var playerBody = Instantiate(playerPrefab);
            playerBody.name = "Body";
            // Assigning transform.parent keeps the body's world transform, so the local scale is
            // set back to one afterwards to match the Player's own scale.
            playerBody.transform.parent = Player.transform;
            playerBody.transform.localScale = Vector3.one;
            Player.SetBody(playerBody.GetComponent<GiantBody>());
            _resultUnitController.AttachBody(playerPrefab);
            // Falls back to a RewardManager on this object when none was assigned in the
            // inspector, because the title, died and sinking states call it without a null check.
            if (_rewardManager == null) {
                _rewardManager = GetComponent<RewardManager>();
            }
            Sm.Push(StateInit_);
        }

        private void Start()
        {
            IGAWorksSDK.StartSession("Title");
        }

        public override void Tick()
        {
            // The click handler only sets the value to 0, and the transition is pushed here inside
            // the frame loop. Setting the value to 1 keeps the transition from being pushed again
            // on every frame.
            if (_debugButtonId == 0) {
                PushStateTransition("DebugMenu", 0.5f, 0.5f);
                _debugButtonId = 1;
            }
            var runningMaster = GameData.RunningMaster;
            var records = runningMaster.Records;
            // Finds the first record at or beyond the current distance. Example: with record
            // distances 0, 1000 and 3000 and a ScaledDistance of 2000, the index becomes 2, so
            // prev is 1000 and next is 3000. If the distance is past every record, the index stays
            // where it was.
            for (int i = _runningRecordIndex; i < records.Count; i++) {
                var record = records[i];
                if (record.Distance >= Model.ScaledDistance) {
                    _runningRecordIndex = i;
                    break;
                }
            }
            var prevRecord = records[_runningRecordIndex - 1];
            var nextRecord = records[_runningRecordIndex];
            // Gives the fraction of the way from prev to next. In the example above this is (2000
            // − 1000) / (3000 − 1000) = 0.5, so ScrollRatio lands halfway between the two records'
            // ScrollSpeed values. Clamp01 holds it at 1 once the distance passes the last record.
            float ratio = Mathf.Clamp01((float)(Model.ScaledDistance - prevRecord.Distance) / (nextRecord.Distance - prevRecord.Distance));
            // When the debug toggles are on, the slider handlers own these values and the record
            // table does not overwrite them.
            if (!Model.ScrollRatioDebugging) {
                Model.ScrollRatio = Mathf.Lerp(prevRecord.ScrollSpeed, nextRecord.ScrollSpeed, ratio);
            }
            if (!Model.DifficultyDebugging) {
                Model.Difficulty = nextRecord.Difficulty;
            }

            // The root task and the scroll controller both tick by Dt multiplied by ScrollRatio,
            // so they speed up with the record table. Input ticks by plain Dt. Sm.Update runs
            // after the tasks, so the state methods see this frame's task results.
            InputManager.Tick(Dt);
            var task = Model.RootTask;
            task.OnEnterFrame();
            task.Tick(Dt * Model.ScrollRatio);
            task.OnLeaveFrame();
            Sm.Update();
            ScrollController.Tick(Dt * Model.ScrollRatio);
            UpdateAmbientLight_();
            UpdateDirectionalLight_();

            // Keeps the ranking button disabled until the leaderboard reports that the user is
            // authenticated.
            _buttonRanking.interactable = LeaderBoard.Instance.IsAuthenticated;

            base.Tick();
        }

        /// <summary>
        /// Cycles the ambient colour every 10000 units of distance, split into four quarters of
        /// 2500. m picks the quarter with integer division, and _lightRatio maps the progress
        /// within that quarter, from 0 to 1, to a blend weight. Example: a distance of 6250 gives m
        /// = 2 and a curve input of (6250 − 5000) / 2500 = 0.5.
        /// </summary>
        private void UpdateAmbientLight_()
        {
            var m = (Model.ScaledDistance / 2500) % 4;
            var a = _lightRatio.Evaluate((Model.ScaledDistance % 10000 - m * 2500f) / 2500f);
            var p = Color.white;
            var q = Color.white;
            // Each quarter's end colour is the next quarter's start colour, and quarter 3 ends on
            // white where quarter 0 begins, so the colour has no jump at the quarter boundaries or
            // when the cycle wraps.
            if (m == 0) {
                p = Color.white;
                q = new Color(0.9176471f, 0.5803922f, 0.3960784f);
            }
            else if (m == 1) {
                p = new Color(0.9176471f, 0.5803922f, 0.3960784f);
                q = new Color(0.3960784f, 0.4f, 0.9176471f);
            }
            else if (m == 2) {
                p = new Color(0.3960784f, 0.4f, 0.9176471f);
                q = new Color(0.5882353f, 0.7686275f, 0.8745098f);
            }
            else if (m == 3) {
                p = new Color(0.5882353f, 0.7686275f, 0.8745098f);
                q = Color.white;
            }
            RenderSettings.ambientLight = Color.Lerp(p, q, a);
        }

        private void UpdateDirectionalLight_()
        {
            // Unlike the ambient light, this value does not wrap. At 15000 the curves are
            // evaluated at 1.5, so what happens past 1 depends on each curve's wrap mode.
            var a = Model.ScaledDistance / 10000f;
            var euler = _directionalLight.transform.localEulerAngles;
            euler.x = _lightAngleX.Evaluate(a);
            euler.y = _lightAngleY.Evaluate(a);
            _directionalLight.transform.localEulerAngles = euler;
        }

        /// <summary>
        /// Decides whether the scene opens on the title or goes straight into a run. The argv
        /// pulled in the Sm.Began block is read by the TryGetValue below.
        /// </summary>
        private StateStackResult StateInit_()
        {
            var result = StateStackResult.Yield;
            if (Sm.Began) {
                var pulled = GameData.PullArgv("SceneRunner") as Dictionary<string, object>;
                if (pulled != null) {
                    _argv = pulled;
                }
            }
            ScrollController.Reset();
            object initialState;
            // A missing key leaves t as "Title". A value that is not a string becomes null through
            // the as cast, and null is not "Title", so it takes the running path. The restart from
            // the result screen stores "Running" here.
            Argv.TryGetValue("InitialState", out initialState);
            var t = "Title";
            if (initialState != null) {
                t = initialState as string;
            } if (t == "Title") {
                Sm.Swap(StateTitle_);
            }
            else {
                // Follows the same sequence as the title start button, but with a 0.5 wait instead
                // of 1.
                Sm.Swap(StateRunning_);
                Sm.Push(StateCountDown_);
                PushStateWaitDeltaTime(0.5f);
            }
            return result;
        }

        /// <summary>
        /// Shows the title panel and handles the pending title button. While no button is pending,
        /// it checks the reward manager for achievements.
        /// </summary>
        private StateStackResult StateTitle_()
        {
            var result = StateStackResult.Yield;
            if (Sm.Began) {
                SoundManager.Instance.Play("SE_SYS_06", 1f, 1f);
                Model.ApplyReset();
                _panelTitle.SetActive(true);
                _coins.SetActive(true);
                _titleButtonId = 0;
            }
            // Phase 0 handles input and phase 1 waits on the achievement panel. A choice made
            // while the panel is up waits until the panel closes.
            if (Sm.Phase == 0) {
                if (_titleButtonId > 0) {
                    SoundManager.Instance.Play("SE_SYS_01", 1f, 1f);
                    if (_titleButtonId == 1) {
                        Sm.Swap(StateRunning_);
                        Sm.Push(StateCountDown_);
                        PushStateWaitDeltaTime(1f);
                    }
                    else if (_titleButtonId == 2) {
                        PushStateTransition("PlayerSelect", 0.5f, 0.5f);
                    }
                    else if (_titleButtonId == 3) {
                        _panelTitle.GetComponent<TitlePanel>().ApplyGacha();
                        PushStateTransition("Gacha", 0.5f, 0.5f);
                        PushStateWaitDeltaTime(1f);
                    }
                    else if (_titleButtonId == 4) {
                        PushStateTransition("Reward", 0.5f, 0.5f);
                    }
                    else if (_titleButtonId == 5) {
                        LeaderBoard.Instance.ShowLeaderBoard();
                        _titleButtonId = 0;
                    }
                }
                else {
                    // When CheckAchieved returns an index of 0 or more, that entry of TrophyMaster
                    // is shown. Coming back to phase 0 checks again, so several achievements are
                    // shown one after another.
                    var index = _rewardManager.CheckAchieved(true);
                    if (index >= 0) {
                        _rewardManager.DoUpdate(true);
                        _achievePanel.Reset(GameData.TrophyMaster[index]);
                        _achievePanel.gameObject.SetActive(true);
                        Sm.Phase = 1;
                    }
                }
            }
            else if (Sm.Phase == 1) {
                if (_achievePanel.ExitCode >= 0) {
                    _achievePanel.gameObject.SetActive(false);
                    Sm.Phase = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts down from 3.9 and grows and spins the player in on the way. Each time the whole
        /// number falls, SE_SYS_05 plays for 3, 2 and 1 and SE_SYS_02 plays for 0. Sm.Count starts
        /// at 4 so that the first drop to 3 also plays a sound.
        /// </summary>
        private StateStackResult StateCountDown_()
        {
            var result = StateStackResult.Yield;
            if (Sm.Began) {
                _panelTitle.SetActive(false);
                _coins.SetActive(false);
                _panelRunning.SetActive(true);
                _countDownNumber.gameObject.SetActive(true);
                Sm.Timer = 3.9f;
                Sm.Count = 4;
            }
            // Clamps at 0, so the end check below is reached even when Dt overshoots the remaining
            // time.
            Sm.Timer = Mathf.Clamp(Sm.Timer - Dt, 0f, 10f);
            var c = Mathf.FloorToInt(Sm.Timer);
            if (c != Sm.Count) {
                if (c >= 1) {
                    SoundManager.Instance.Play("SE_SYS_05", 1f, 1f);
                }
                if (c == 0) {
                    SoundManager.Instance.Play("SE_SYS_02", 1f, 1f);
                }
                Sm.Count = c;
            }
            _countDownNumber.Value = c;
            if (Sm.Phase == 0) {
                var scale = Player.transform.localScale;
                var eulerAngles = Player.transform.localEulerAngles;
                {
                    // Below 2, the scale grows by 3 per unit of Dt within the range 0.2 to 2.5,
                    // and y and z copy x so the growth is uniform. The y angle follows the timer
                    // times 720, which is 1440 at 2 and 720 at 1, two full turns, and it is held
                    // at 0 below 1.
                    if (Sm.Timer < 2f) {
                        scale.x = Mathf.Clamp(scale.x + Dt * 3f, 0.2f, 2.5f);
                        eulerAngles.y = Sm.Timer * 720f;
                    }
                    if (Sm.Timer < 1f) {
                        eulerAngles.y = 0f;
                    }
                    scale.y = scale.x;
                    scale.z = scale.x;
                }
                Player.transform.localScale = scale;
                Player.transform.localEulerAngles = eulerAngles;
            }
            // Epsilon is used because the clamp leaves the timer at exactly 0 when time runs out.
            if (Sm.Timer <= Mathf.Epsilon) {
                _countDownNumber.gameObject.SetActive(false);
                Sm.Pull();
            }
            return result;
        }

        /// <summary>
        /// In the Sm.Began block it starts the run and returns before the per-frame logic. On later
        /// frames it updates the HUD, applies the health drain and checks the exits. Reaching zero
        /// HP takes priority over the player being unable to go forward.
        /// </summary>
        private StateStackResult StateRunning_()
        {
            var result = StateStackResult.Yield;
            if (Sm.Began) {
                IGAWorksSDK.StartSession("GameStart");
                MusicManager.Instance.Play("BGM_01", true, 1f);
                ScrollController.SetEnable(true);
                Model.ApplyStart();
                _panelRunning.SetActive(true);
                return result;
            }

            _distanceNumber.Value = Model.ScaledDistance;
            _scoreNumber.Value = Model.Score;
            _slCoinsNumber.Value = Model.SlCoins;
            _glCoinsNumber.Value = Model.GlCoins;
            _hpTimer += Dt * Model.ScrollRatio;
            // Takes one damage for each 0.1 accumulated. Example: an accumulated 0.25 applies 2
            // damage and leaves 0.05 for the next frame, so the drain does not depend on the frame
            // rate.
            while (_hpTimer >= 0.1f) {
                _hpTimer -= 0.1f;
                Model.ApplyDamage(1f);
            }
            if (Model.CurrentHp <= 0f) {
                Sm.Swap(StateDied_);
                // Returns Continue instead of Yield on the swap, and on the sinking swap below.
                return StateStackResult.Continue;
            }
            else if (!Player.CanGoForward()) {
                Sm.Swap(StateSinking_);
                return StateStackResult.Continue;
            }
            else if (_panelSetting.activeInHierarchy) {
                Sm.Push(StateMenu_);
            }
            return result;
        }

        /// <summary>
        /// Covers everything after HP reaches zero. Phase 0 waits, phases 1 and 2 handle the
        /// continue panel, phases 10 to 30 show the result screen and achievements and handle the
        /// restart, and phases 90 onward revive the player for another run.
        /// </summary>
        private StateStackResult StateDied_()
        {
            var result = StateStackResult.Yield;
            var continuePanel = _panelContinue.GetComponent<ContinuePanel>();
            var resultPanel = _panelResult.GetComponent<ResultPanel>();
            if (Sm.Began) {
                MusicManager.Instance.Stop();
                SoundManager.Instance.Play("SE_SYS_04", 1f, 1f);
                Player.RequestDeath();
                ScrollController.SetEnable(false);
            }

            // Sm.Timer is clamped to 10, which is above both waits of 1 and 5.
            if (Sm.Phase == 0) {
                Sm.Timer = Mathf.Clamp(Sm.Timer + Dt, 0f, 10f);
                if (!_continued) {
                    if (Sm.Timer >= 1f) {
                        Sm.Phase = 1;
                        Sm.Timer = 0f;
                    }
                }
                else {
                    if (Sm.Timer >= 5f) {
                        Sm.Phase = 10;
                        Sm.Timer = 0f;
                        if (_continued) {
                            Sm.Push(StatePlayMovie_);
                        }
                    }
                }
            }
            else if (Sm.Phase == 1) {
                continuePanel.Reset();
                _panelContinue.SetActive(true);
                Sm.Phase = 2;
            }
            else if (Sm.Phase == 2) {
                // An exit code of 0 or 1 declines and goes to the result screen. Any higher code
                // accepts the continue and marks _continued.
                int index = continuePanel.ExitCode;
                if (index >= 0) {
                    _panelContinue.SetActive(false);
                    if (index <= 1) {
                        Sm.Phase = 10;
                    }
                    else {
                        _continued = true;
                        Sm.Phase = 90;
                    }
                }
            }
            else if (Sm.Phase == 10) {
                resultPanel.Reset();
                _panelRunning.SetActive(false);
                _panelResult.SetActive(true);
                _coins.SetActive(true);
                _panelContinue.SetActive(false);
                Sm.Phase = 11;
            }
            else if (Sm.Phase == 11) {
                if (resultPanel.ExitCode >= 0) {
                    Sm.Phase = 20;
                }
            }
            else if (Sm.Phase == 20) {
                // Shows one achievement at a time and returns here from phase 21 until
                // CheckAchieved(false) returns a negative index.
                var index = _rewardManager.CheckAchieved(false);
                if (index < 0) {
                    Sm.Phase = 30;
                }
                else {
                    _rewardManager.DoUpdate(false);
                    _achievePanel.Reset(GameData.TrophyMaster[index]);
                    _achievePanel.gameObject.SetActive(true);
                    Sm.Phase = 21;
                }
            }
            else if (Sm.Phase == 21) {
                if (_achievePanel.ExitCode >= 0) {
                    _achievePanel.gameObject.SetActive(false);
                    Sm.Phase = 20;
                }
            }
            else if (Sm.Phase == 30) {
                // Result exit code 1 restarts after an interstitial ad. Code 2 restarts at once,
                // storing "InitialState" = "Running" under "SceneRunner" so that StateInit_ in the
                // reloaded scene skips the title.
                var index = resultPanel.ExitCode;
                if (index == 1) {
                    AdController.Instance.ShowIntersAd(AdController.IntersAdType.BeforePlaying);
                    Sm.Phase = 31;
                }
                else if (index == 2) {
                    var args = new Dictionary<string, object>();
                    args.Add("InitialState", "Running");
                    GameData.PushArgv("SceneRunner", args);
                    PushStateTransition("Runner", 0.5f, 0.5f);
                }
            }
            else if (Sm.Phase == 31) {
                if (AdController.Instance.HasIntersAdClosed) {
                    PushStateTransition("Runner", 0.5f, 0.5f);
                }
            }
            else if (Sm.Phase == 90) {
                // The continue restores HP to MaxHp before the countdown, so the running state's
                // HP check does not end the run again straight away.
                Model.ApplyContinue();
                Model.ApplyRecover(Model.MaxHp);
                Sm.Phase = 91;
            }
            else if (Sm.Phase == 91) {
                // Waits one unit of accumulated Dt before handing StateCountDown_ to Sm.Push. The
                // sinking state waits for the player's height instead.
                Sm.Timer = Mathf.Clamp01(Sm.Timer + Dt);
                if (Sm.Timer >= 1f) {
                    Sm.Phase = 92;
                    Sm.Timer = 0f;
                    Sm.Push(StateCountDown_);
                    Sm.Phase = 1;
                }
            }
            else if (Sm.Phase == 92) {
                // Resumes the run: it restarts the music, the player and scrolling, then swaps
                // back to StateRunning_.
                MusicManager.Instance.Play("BGM_01", true, 1f);
                Player.RequestRestart();
                ScrollController.SetEnable(true);
                Sm.Swap(StateRunning_);
                
            }
            return result;
        }

        /// <summary>
        /// Follows the same phase flow as StateDied_, but it starts from Player.RequestSinking.
        /// Before the countdown, phase 91 waits until the player's local y is back at 0 or above
        /// instead of waiting on a timer.
        /// </summary>
        private StateStackResult StateSinking_()
        {
            var result = StateStackResult.Yield;
            var continuePanel = _panelContinue.GetComponent<ContinuePanel>();
            var resultPanel = _panelResult.GetComponent<ResultPanel>();
            if (Sm.Began) {
                MusicManager.Instance.Stop();
                SoundManager.Instance.Play("SE_SYS_04", 1f, 1f);
                Player.RequestSinking();
                ScrollController.SetEnable(false);
            }

            if (Sm.Phase == 0) {
                Sm.Timer = Mathf.Clamp(Sm.Timer + Dt, 0f, 10f);
                if (!_continued) {
                    if (Sm.Timer >= 1f) {
                        Sm.Phase = 1;
                        Sm.Timer = 0f;
                    }
                }
                else {
                    if (Sm.Timer >= 5f) {
                        Sm.Phase = 10;
                        Sm.Timer = 0f;
                        if (_continued) {
                            Sm.Push(StatePlayMovie_);
                        }
                    }
                }
            }
            else if (Sm.Phase == 1) {
                continuePanel.Reset();
                _panelContinue.SetActive(true);
                Sm.Phase = 2;
            }
            else if (Sm.Phase == 2) {
                int index = continuePanel.ExitCode;
                if (index >= 0) {
                    _panelContinue.SetActive(false);
                    if (index <= 1) {
                        Sm.Phase = 10;
                    }
                    else {
                        _continued = true;
                        Sm.Phase = 90;
                    }
                }
            }
            else if (Sm.Phase == 10) {
                resultPanel.Reset();
                _panelRunning.SetActive(false);
                _panelResult.SetActive(true);
                _coins.SetActive(true);
                _panelContinue.SetActive(false);
                Sm.Phase = 11;
            }
            else if (Sm.Phase == 11) {
                if (resultPanel.ExitCode >= 0) {
                    Sm.Phase = 20;
                }
            }
            else if (Sm.Phase == 20) {
                var index = _rewardManager.CheckAchieved(false);
                if (index < 0) {
                    Sm.Phase = 30;
                }
                else {
                    _rewardManager.DoUpdate(false);
                    _achievePanel.Reset(GameData.TrophyMaster[index]);
                    _achievePanel.gameObject.SetActive(true);
                    Sm.Phase = 21;
                }
            }
            else if (Sm.Phase == 21) {
                if (_achievePanel.ExitCode >= 0) {
                    _achievePanel.gameObject.SetActive(false);
                    Sm.Phase = 20;
                }
            }
            else if (Sm.Phase == 30) {
                var index = resultPanel.ExitCode;
                if (index == 1) {
                    AdController.Instance.ShowIntersAd(AdController.IntersAdType.BeforePlaying);
                    Sm.Phase = 31;
                }
                else if (index == 2) {
                    var args = new Dictionary<string, object>();
                    args.Add("InitialState", "Running");
                    GameData.PushArgv("SceneRunner", args);
                    PushStateTransition("Runner", 0.5f, 0.5f);
                }
            }
            else if (Sm.Phase == 31) {
                if (AdController.Instance.HasIntersAdClosed) {
                    PushStateTransition("Runner", 0.5f, 0.5f);
                }
            }
            else if (Sm.Phase == 90) {
                Model.ApplyContinue();
                Model.ApplyRecover(Model.MaxHp);
                Sm.Phase = 91;
            }
            else if (Sm.Phase == 91) {
                if (Player.transform.localPosition.y >= 0f) {
                    Sm.Phase = 92;
                    Sm.Push(StateCountDown_);
                    Sm.Phase = 1;
                }
            }
            else if (Sm.Phase == 92) {
                MusicManager.Instance.Play("BGM_01", true, 1f);
                Player.RequestRestart();
                ScrollController.SetEnable(true);
                Sm.Swap(StateRunning_);
                
            }
            return result;
        }

        /// <summary>
        /// Drives the movie ad through phases. Phase 0 waits up to 5 for the ad to become playable.
        /// Phase 1 waits up to 5 for playback to start and gives up at once on an error. Phase 2
        /// waits for the ad to close. Every path ends in phase 99.
        /// </summary>
        private StateStackResult StatePlayMovie_()
        {
            var result = StateStackResult.Yield;
            if (Sm.Phase == 0) {
                Sm.Timer += Dt;
                // When the ad never becomes playable, phase 0 moves to phase 90 after 5 and skips
                // the movie.
                if (AdController.Instance.CanPlayMovie) {
                    AdController.Instance.RequestPlayMovie();
                    Sm.Phase = 1;
                    Sm.Timer = 0f;
                }
                else if (Sm.Timer >= 5f) {
                    Sm.Phase = 90;
                    Sm.Timer = 0f;
                }
            }
            else if (Sm.Phase == 1) {
                Sm.Timer += Dt;
                if (AdController.Instance.IsMoviePlaying) {
                    Sm.Phase = 2;
                    Sm.Timer = 0f;
                }
                else if (AdController.Instance.HasErrorOccurred) {
                    Sm.Phase = 90;
                }
                else if (Sm.Timer >= 5f) {
                    Sm.Phase = 90;
                    Sm.Timer = 0f;
                }
            }
            else if (Sm.Phase == 2) {
                if (AdController.Instance.HasAdClosed) {
                    Sm.Phase = 99;
                }
            }
            else if (Sm.Phase == 10) {
                Sm.Timer += Dt;
                if (Sm.Timer >= 0.5f) {
                    Sm.Phase = 99;
                }
            }
            else if (Sm.Phase == 90) {
                Sm.Phase = 99;
            }
            else if (Sm.Phase == 99) {
                {
                    // Puts autorotation back to portrait only before the Sm.Pull below.
                    Screen.autorotateToPortrait = true;
                    Screen.autorotateToPortraitUpsideDown = false;
                    Screen.autorotateToLandscapeLeft = false;
                    Screen.autorotateToLandscapeRight = false;
                }
                Sm.Pull();
            }
            return result;
        }

        /// <summary>
        /// Holds scrolling off while the settings panel is active, then turns it back on. The panel
        /// is closed by OnLeaveSettingButtonClicked, which deactivates it.
        /// </summary>
        private StateStackResult StateMenu_()
        {
            var result = StateStackResult.Yield;
            if (Sm.Began) {
                ScrollController.SetEnable(false);
            }
            if (!_panelSetting.activeInHierarchy) {
                ScrollController.SetEnable(true);
                Sm.Pull();
            }
            return result;
        }

        private StateStackResult StateTransition_()
        {
            var result = StateStackResult.Yield;
            return result;
        }

        /// <summary>
        /// Returns defaultValue when the object has no Slider, so the slider handlers below write 0
        /// in that case.
        /// </summary>
        private float GetSliderValue_(GameObject obj, float defaultValue = 0f)
        {
            var slider = obj.GetComponent<Slider>();
            if (slider == null) {
                return defaultValue;
            }
            return slider.value;
        }

        /// <summary>
        /// This and the next four title handlers only record an id while none is pending.
        /// StateTitle_ acts on it in its phase 0, and only the ranking choice clears it there.
        /// </summary>
        public void OnTitleStartButtonClicked()
        {
            if (_titleButtonId == 0) {
                _titleButtonId = 1;
            }
        }

        public void OnTitlePlayerChangeButtonClicked()
        {
            if (_titleButtonId == 0) {
                _titleButtonId = 2;
            }
        }

        public void OnTitleGachaButtonClicked()
        {
            if (_titleButtonId == 0) {
                _titleButtonId = 3;
            }
        }

        public void OnTitleRewardButtonClicked()
        {
            if (_titleButtonId == 0) {
                _titleButtonId = 4;
            }
        }

        public void OnTitleRankingButtonClicked()
        {
            if (_titleButtonId == 0) {
                _titleButtonId = 5;
            }
        }

        /// <summary>
        /// Hides the enter button while the settings panel is open. StateRunning_ checks
        /// activeInHierarchy to notice the panel.
        /// </summary>
        public void OnEnterSettingButtonClicked()
        {
            _buttonEnterSetting.gameObject.SetActive(false);
            _panelSetting.SetActive(true);
        }

        public void OnLeaveSettingButtonClicked()
        {
            _buttonEnterSetting.gameObject.SetActive(true);
            _panelSetting.SetActive(false);
        }

        public void OnDebugMenuButtonClicked()
        {
            if (_debugButtonId < 0) {
                _debugButtonId = 0;
            }
        }

        public void OnScrollSpeedValueChanged(GameObject sender)
        {
            Model.ScrollSpeed = GetSliderValue_(sender);
        }

        public void OnScrollRatioValueChanged(GameObject sender)
        {
            Model.ScrollRatio = GetSliderValue_(sender);
        }

        public void OnScrollRatioDebuggingValueChanged(GameObject sender)
        {
            Model.ScrollRatioDebugging = sender.GetComponent<Toggle>().isOn;
        }

        /// <summary>
        /// Truncates to one decimal. Example: a slider value of 1.37 gives 1.3.
        /// </summary>
        public void OnPlayerSpeedValueChanged(GameObject sender)
        {
            var v = GetSliderValue_(sender);
            v = Mathf.FloorToInt(v * 10f) / 10f;
            Player.MovingDistance = v;
        }

        public void OnPlayerScaleValueChanged(GameObject sender)
        {
            var v = GetSliderValue_(sender);
            // Scales the player uniformly on all three axes.
            Player.transform.localScale = new Vector3(v, v, v);
        }

        public void OnPlayerLimitDegreesValueChanged(GameObject sender)
        {
            Player.LimitDegrees = GetSliderValue_(sender);
        }

        public void OnPlayerAddingDegreesValueChanged(GameObject sender)
        {
            Player.AddingDegrees = GetSliderValue_(sender);
        }

        public void OnPlayerAttenuationDegreesValueChanged(GameObject sender)
        {
            Player.AttenuationDegrees = GetSliderValue_(sender);
        }

        public void OnDifficultyValueChanged(GameObject sender)
        {
            // Adds 0.1 before flooring so that slider values just under a whole number still reach
            // it. Example: 2.95 becomes 3, while 2.85 becomes 2.
            Model.Difficulty = Mathf.FloorToInt(GetSliderValue_(sender) + 0.1f);
        }

        public void OnDifficultyDebuggingValueChanged(GameObject sender)
        {
            Model.DifficultyDebugging = sender.GetComponent<Toggle>().isOn;
        }

        public void OnNoDamageValueChanged(GameObject sender)
        {
            Model.NoDamage = sender.GetComponent<Toggle>().isOn;
        }
    }
}
