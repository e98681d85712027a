/*
 * Shows the title screen's coin count, level and high score from save data, and fades the panel in
 * through its state stack. Displayed coins count down towards the real value each frame, so a
 * spend recorded by ApplyGacha plays out as a visible countdown.
 */
using UnityEngine;
using Giant.DataModel;
using TELSALIA.Foundation;
using TELSALIA.Process;
using TELSALIA.UI;
using UnityEngine.UI;

namespace Giant.Scene.Runner
{
    public class TitlePanel : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private UGuiNumber _coinsNumber;
        [SerializeField]
        private UGuiNumber _lvNumber;
        [SerializeField]
        private Text _labelHighScore;
        [SerializeField]
        private Button _buttonGacha;

        private int _dispCoins;
        private int _realCoins;

        StateStack _sm = new StateStack();
        private StateStack Sm
        {
            get { return _sm; }
        }


        private void Awake()
        {
            Apply_();
            
            Sm.Init(StateMain_);
        }

        private void Start()
        {
            // Reapplies the save data at Start, resetting the displayed values and setting alpha
            // back to 0.
            Apply_();
        }
        private void Update()
        {
            // Drops by 50 per frame and stops at the real value; for example, 1000 down to 0 takes
            // 20 frames. If the real value is higher, Clamp returns it at once.
            _dispCoins = Mathf.Clamp(_dispCoins - 50, _realCoins, _dispCoins);
            _coinsNumber.Value = _dispCoins;
            Sm.Update();
        }

        private void Apply_()
        {
            SaveData data = GameData.SaveData;
            _dispCoins = (int)data.Coins;
            _realCoins = (int)data.Coins;
            _canvasGroup.alpha = 0;
            _lvNumber.Value = GameData.Lv;

            _labelHighScore.text = data.ScoreInGame.ToString("N0") + "点";
            // Computed only in Apply_, so ApplyGacha does not change it.
            _buttonGacha.interactable = (data.Coins >= 1000);

            _coinsNumber.Value = _dispCoins;
        }

        public void ApplyGacha()
        {
            // Only the display target moves; save data is not changed here.
            _realCoins -= 1000;
        }


        private StateStackResult StateMain_()
        {
            StateStackResult stateResult = StateStackResult.Yield;

            if( Sm.Phase == 0 )
            {
                // The timer rises by twice the frame delta, so the fade takes about half a second.
                Sm.Timer = Mathf.Clamp01(Sm.Timer + Director.DeltaTime * 2.0f);
                _canvasGroup.alpha = Sm.Timer;
                if( Sm.Timer >= 1.0f )
                {
                    Sm.Phase = 1;
                }
            }
            else if( Sm.Phase == 1 )
            {

            }

            return stateResult;
        }
    }
}
