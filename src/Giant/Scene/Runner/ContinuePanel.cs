/*
 * Runs a timed continue prompt on top of a StateStack, and Reset is the only place that installs
 * its states. Reset puts the main state at the bottom with a fade-in above it, and Update ticks
 * the stack each frame. The main state counts _timer down and waits for _buttonId to be set,
 * either by a click handler or by the timeout. It then plays a sound, replaces itself with the
 * exit state and pushes a fade-out, so ExitCode is set only after the fade-out pops.
 */
namespace Giant.Scene.Runner
{
    using TELSALIA.Foundation;
    using TELSALIA.Media;
    using TELSALIA.Process;
    using TELSALIA.UI;
    using UnityEngine;
    using UnityEngine.UI;
    using Giant.Ad;

    public class ContinuePanel : MonoBehaviour
    {
        [SerializeField] private TheModel _model = null;
        [SerializeField] private CanvasGroup _canvasGroup = null;
        [SerializeField] private UGuiNumber _countDownNumber = null;
        [SerializeField] private Button _buttonMovie = null;
        
        /// <summary>
        /// Stays -1 until the exit state copies _buttonId here: 0 for timeout, 1 for exit, 2 for
        /// movie.
        /// </summary>
        private int    _exitCode = -1;
        private StateStack _sm = new StateStack();

        /// <summary>
        /// The first of a click or the timeout wins, because each writer only changes this while it
        /// is still negative.
        /// </summary>
        private int   _buttonId = -1;
        /// <summary>
        /// Floored for display, starting at 5.9 shows 5 for 0.9 s and then 4 down to 0 for one
        /// second each.
        /// </summary>
        private float _timer    = 5.9f;

        /// <summary>Model</summary>
        private TheModel Model { get { return _model; } }

        /// <summary>通常ステートマシン</summary>
        private StateStack Sm { get { return _sm; } }

        /// <summary>終了コード</summary>
        public int ExitCode { 
            get { return _exitCode;  }
            private set { _exitCode = value; }
        }

        /// <summary>
        /// OnReset
        /// </summary>
        public void Reset()
        {
            _exitCode       = -1;
            _buttonId       = -1;
            _timer          = 5.9f;
            _canvasGroup.alpha = 0.0f;
            // This is only the initial state; Update also requires network reachability on every
            // frame.
            _buttonMovie.interactable = AdController.Instance.CanPlayMovie;
            
            // Main sits below fade-in, so main resumes once fade-in pulls itself off the stack.
            Sm.Init(StateMain_);
            Sm.Push(StateFadeIn_);
        }

        /// <summary>
        /// Update
        /// </summary>
        private void Update()
        {
            // This is refreshed here as well, so the number stays current while a fade state is on
            // top.
            _countDownNumber.Value = Mathf.FloorToInt(_timer);

            var availableMovie = AdController.Instance.CanPlayMovie && Application.internetReachability != NetworkReachability.NotReachable;
            _buttonMovie.interactable = availableMovie;

            Sm.Update();
        }

        private StateStackResult StateFadeIn_()
        {
            StateStackResult result			= StateStackResult.Yield;

            // Frame time accumulates and is clamped to 1, so the fade lasts about one second and
            // the timer doubles as the alpha.
            Sm.Timer = Mathf.Clamp01(Sm.Timer + Director.DeltaTime);

            _canvasGroup.alpha = Sm.Timer;
            if (Sm.Timer >= 1.0f) {
                Sm.Pull();
            }

            return result;
        }

        private StateStackResult StateFadeOut_()
        {
            var result = StateStackResult.Yield;
            Sm.Timer = Mathf.Clamp01(Sm.Timer + Director.DeltaTime);
            _canvasGroup.alpha = 1.0f - Sm.Timer;
            if (Sm.Timer >= 1.0f) {
                Sm.Pull();
            }
            return result;
        }

        private StateStackResult StateMain_()
        {
            var result = StateStackResult.Yield;

            // The clamp keeps the timer at zero instead of going negative after expiry.
            _timer = Mathf.Clamp(_timer - Director.DeltaTime, 0.0f, float.MaxValue);
            _countDownNumber.Value = Mathf.FloorToInt(_timer);

            // Swap then Push leaves fade-out on top of exit, so the panel fades before ExitCode is
            // published.
            if (_buttonId >= 0) {
                SoundManager.Instance.Play("SE_SYS_01", 1.0f, 1.0f);
                Sm.Swap(StateExit_);
                Sm.Push(StateFadeOut_);
            }
            else if (_timer <= Mathf.Epsilon && _buttonId < 0) {
                // A timeout records choice 0, so on the next frame it takes the branch above, with
                // the same sound and fade-out.
                _buttonId = 0;
            }

            return result;
        }

        private StateStackResult StateExit_()
        {
            StateStackResult result = StateStackResult.Yield;

            // This runs on every frame while exit is on top; the result stays Yield, so the owner
            // must poll ExitCode.
            if (_buttonId >= 0) {
                ExitCode = _buttonId;
            }

            return result;
        }

        /// <summary>
        /// OnExitClicked
        /// </summary>
        public void OnExitClicked()
        {
            if (_buttonId < 0) {
                _buttonId = 1;
            }
        }

        /// <summary>
        /// OnAdMovieClicked
        /// </summary>
        public void OnAdMovieClicked()
        {
            if (_buttonId < 0) {
                _buttonId = 2;
            }
        }


    }
}
