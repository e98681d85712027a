#define ENABLE_ADMOB
using UnityEngine;
using System.Collections;
using System.IO;
using UI = UnityEngine.UI;
using TELSALIA.Foundation;
using TELSALIA.Media;
using TELSALIA.Process;
using SWorker;
using Giant.Common;
using Giant.DataModel;
using Giant.MasterData;
using Giant.Ad;

namespace Giant.Scene.Runner
{
    ///////////////////////////////////////////////////////////////////////////
    public class ResultPanel : MonoBehaviour
    {
        ///////////////////////////////////////////////////////////////////////
        [SerializeField] private TheModel         _model;
        [SerializeField] private GameObject       _figureCamera;
        [SerializeField] private GameObject       _shareCamera;
        [SerializeField] private UnitController   _unitController;
        [SerializeField] private CanvasGroup      _canvasGroup;
        [SerializeField] private TELSALIA.UI.UGuiNumber _coinsNumber;
        [SerializeField] private TELSALIA.UI.UGuiNumber _lvNumber;
        [SerializeField] private GameObject       _lvUpMark;
        [SerializeField] private UI.Image         _expBar;
        [SerializeField] private UI.Text          _scoreLabel;
        [SerializeField] private UI.Text          _distanceLabel;
        [SerializeField] private UI.Text          _coinsLabel;
        [SerializeField] private TELSALIA.UI.UGuiNumber _totalScoreNumber;
        [SerializeField] private GameObject       _totalScoreBestMark;
        [SerializeField] private GameObject       _totalScoreBonusBalloon;
        [SerializeField] private UI.Text          _totalScoreBonusLabel;
        [SerializeField] private TELSALIA.UI.UGuiNumber _totalCoinsNumber;
        [SerializeField] private GameObject       _totalCoinsBonusBalloon;
        [SerializeField] private UI.Text          _totalCoinsBonusLabel;
        [SerializeField] private GameObject       _adCoinsBalloon;
        [SerializeField] private UI.Text          _adCoinsLabel;
        [SerializeField] private GameObject       _panelAdAndShare;
        [SerializeField] private GameObject       _panelButtons;
        [SerializeField] private UI.Button        _buttonTwitter;
        [SerializeField] private UI.Button        _buttonFacebook;
        private TheModel Model { get { return _model; } }
        ///////////////////////////////////////////////////////////////////////
        private StateStack _sm = new StateStack();
        private StateStack Sm { get { return _sm; } }
        private int _exitCode = -1;
        public  int ExitCode { get { return _exitCode; } private set { _exitCode = value; } }
        private int _buttonId = -1;
        private TELSALIA.Media.SoundPlayer _expPlayer;
        private System.Action<int> _valueChanger;
        private int _distanceInGame;
        private bool _watchedAd;
        /// <summary>
        /// 変数初期化
        /// </summary>
        public void Reset()
        {
            _exitCode     = -1;
            _buttonId     = -1;
            _watchedAd    = false;
            _dispExp      = (int)GameData.SaveData.Exp;
            _dispLv       = GameData.ExpToLv(_dispExp);
            _dispScore    = 0;
            _dispDistance = 0;
            _dispCoins    = 0;
            _dispTotalScore = 0;
            _dispTotalCoins = 0;
            _distanceInGame = Model.ScaledDistance;

            _canvasGroup.alpha = 0.0f;
            _panelAdAndShare.SetActive(false);
            _panelButtons.SetActive(false);
            _totalScoreBonusBalloon.SetActive(false);
            _totalCoinsBonusBalloon.SetActive(false);
            _adCoinsBalloon.GetComponent<UI.Button>().interactable = Singleton<AdController>.Instance.CanPlayMovie;
            _adCoinsBalloon.SetActive(false);
            Apply();

            Sm.Init  (StateMain_);
            Sm.Push(StateAddExp_);
            Sm.Push(StateFadeIn_);
            Sm.Push(StateCalc_);
        }
        ///////////////////////////////////////////////////////////////////////
        public void Apply()
        {
            _coinsNumber.Value = (int)GameData.SaveData.Coins;
            _lvNumber.Value    = _dispLv;
            _scoreLabel.text    = _dispScore   .ToString("N0");
            _distanceLabel.text = _dispDistance.ToString("N0");
            _coinsLabel.text    = _dispCoins   .ToString("N0");
            _totalScoreNumber.Value = _dispTotalScore;
            _totalCoinsNumber.Value = _dispTotalCoins;
            _adCoinsBalloon.SetActive(!_watchedAd && _dispTotalCoins > 0);
            _adCoinsLabel.text = _dispTotalCoins   .ToString("N0");
            bool enableAd = (Singleton<AdController>.Instance.CanPlayMovie && (Application.internetReachability != NetworkReachability.NotReachable));
            _adCoinsBalloon.GetComponent<UI.Button>().interactable = enableAd;

            GiantLvMaster lvMaster = GameData.LvMaster;
            float rate = 0.0f;
            if(_dispLv >= lvMaster.Records.Count)
            {
                rate = 1.0f;
            }
            else
            {
                int lv0 = 0;
                int lv1 = lvMaster.Records[_dispLv].Exp;
                if(_dispLv > 1)
                {
                    lv0 = lvMaster.Records[_dispLv - 1].Exp;
                }
                rate = (float)(_dispExp - lv0) / (lv1 - lv0);
            }
            _expBar.transform.localScale = new Vector3(rate, 1.0f, 1.0f);
        }
        ///////////////////////////////////////////////////////////////////////
        private void Start()
        {
#if ENABLE_ADMOB
            IGAWorksSDK.StartSession("Result");
#endif
            StartCoroutine(Snapshot_());
            Reset();
        }
        ///////////////////////////////////////////////////////////////////////
        private void Update()
        {
            Sm.Update();
            Vector3 euler = _unitController.transform.localEulerAngles;
            euler.y -= 45.0f * Director.DeltaTime;
            if(euler.y <= -360.0f)
            {
                euler.y += 360.0f;
            }
            _unitController.transform.localEulerAngles = euler;
            Apply();
        }
        private StateStackResult StateFadeIn_()
        {
            StateStackResult result = StateStackResult.Yield;
            Sm.Timer = Mathf.Clamp01(Sm.Timer + (Director.DeltaTime * 2.0f));
            _canvasGroup.alpha = Sm.Timer;
            if(Sm.Began)
            {
            }
            if(Sm.Timer >= 1.0f)
            {
                Sm.Pull();
            }
            return result;
        }
        ///////////////////////////////////////////////////////////////////////
        private StateStackResult StateFadeOut_()
        {
            StateStackResult result = StateStackResult.Yield;
            Sm.Timer = Mathf.Clamp01(Sm.Timer + (Director.DeltaTime * 2.0f));
            _canvasGroup.alpha = 1.0f -Sm.Timer;
            if(Sm.Timer >= 1.0f)
            {
                Sm.Pull();
            }
            return result;
        }
        ///////////////////////////////////////////////////////////////////////
        private int _distanceScore;
        private int _distanceCoins;
        private StateStackResult StateCalc_()
        {
            StateStackResult result = StateStackResult.Yield;
            GiantBonusMaster bonusMaster = GameData.BonusMaster;
            var records = bonusMaster.Records;
            for(int i = 0;i < records.Count; ++i)
            {
                GiantBonusRecord record = records[i];
                if(record.RewardType == "スコア")
                {
                    if(_distanceInGame >= record.Distance)
                    {
                        if(_distanceScore < record.RewardValue)
                        {
                            _distanceScore = record.RewardValue;
                        }
                    }
                }
                else if(record.RewardType == "コイン")
                {
                    if(_distanceInGame >= record.Distance)
                    {
                        if(_distanceCoins < record.RewardValue)
                        {
                            _distanceCoins = record.RewardValue;
                        }
                    }
                }
            }
            _addingExp = (Model.Score + _distanceScore + 99) / 100;
            Sm.Pull();
            return result;
        }
        private StateStackResult StateMain_()
        {
            StateStackResult result = StateStackResult.Yield;
            if(Sm.Phase == 0)
            {
                _valueChanger = delegate(int n) { _dispScore += n; };
                Sm.Phase = 1;
                Sm.Push(StateCount_);
                Sm.Count = Model.Score;
            }
            else if(Sm.Phase == 1)
            {
                _valueChanger = delegate(int n) { _dispDistance += n; };
                Sm.Phase = 2;
                Sm.Push(StateCount_);
                Sm.Count = _distanceInGame;
            }
            else if(Sm.Phase == 2)
            {
                _valueChanger = delegate(int n) { _dispCoins += n; };
                Sm.Phase = 3;
                Sm.Push(StateCount_);
                Sm.Count = Model.Coins;
            }
            else if(Sm.Phase == 3)
            {
                _valueChanger = delegate(int n)
                {
                    _dispTotalScore += n;
                    _totalScoreBestMark.SetActive(GameData.SaveData.ScoreInGame < _dispTotalScore);
                };
                Sm.Phase = 4;
                Sm.Push(StateCount_);
                Sm.Count = _dispScore;
            }
            else if(Sm.Phase == 4)
            {
                _valueChanger = delegate(int n)
                {
                    _dispTotalCoins += n;
                    GameData.SaveData.Coins += n;
                };
                Sm.Phase = 5;
                Sm.Push(StateCount_);
                Sm.Count = _dispCoins;
            }
            else if(Sm.Phase == 5)
            {
                Sm.Phase = 10;
                Sm.Push(StateWait_);
                Sm.Timer = 1.0f;
            }
            else if(Sm.Phase == 10)
            {
                Sm.Phase = 11;
                if(_distanceScore > 0)
                {
                    _totalScoreBonusBalloon.SetActive(true);
                    _totalScoreBonusLabel.text = _distanceScore.ToString("N0");
                    Sm.Push(StateWait_);
                    Sm.Timer = 0.5f;
                    _valueChanger = delegate(int n)
                    {
                        _dispTotalScore += n;
                        _totalScoreBestMark.SetActive(GameData.SaveData.ScoreInGame < _dispTotalScore);
                    };
                    Sm.Push(StateCount_);
                    Sm.Count = _distanceScore;
                }
            }
            else if(Sm.Phase == 11)
            {
                Sm.Phase = 20;
                if(_distanceCoins > 0)
                {
                    _totalCoinsBonusBalloon.SetActive(true);
                    _totalCoinsBonusLabel.text = _distanceCoins.ToString("N0");
                    Sm.Push(StateWait_);
                    Sm.Timer = 0.5f;
                    _valueChanger = delegate(int n)
                    {
                        _dispTotalCoins += n;
                        GameData.SaveData.Coins += n;
                    };
                    Sm.Push(StateCount_);
                    Sm.Count = _distanceCoins;
                }
            }
            else if(Sm.Phase == 20)
            {
                _buttonId = -1;
                _totalScoreBonusBalloon.SetActive(false);
                _totalCoinsBonusBalloon.SetActive(false);
                _panelAdAndShare.SetActive(true);
                _panelButtons.SetActive(true);
                Sm.Phase = 21;
            }
            else if(Sm.Phase == 21)
            {
                if(_buttonId >= 0)
                {
                    Singleton<SoundManager>.Instance.Play("SE_SYS_01");
                    if(_buttonId == 10 || _buttonId == 11)
                    {
                        _panelAdAndShare.SetActive(false);
                        _panelButtons.SetActive(false);
                        Sm.Phase = 22;
                    }
                    else if(_buttonId == 12)
                    {
                        Sm.Phase = 30;
                    }
                    else
                    {
                        Sm.Phase = 90;
                    }
                }
            }
            else if(Sm.Phase == 22)
            {
                _endOfShare = false;
                StartCoroutine(Tweet_(_buttonId == 10));
                Sm.Phase = 23;
            }
            else if(Sm.Phase == 23)
            {
                if(_endOfShare)
                {
                    Sm.Phase = 20;
                }
            }
            else if(Sm.Phase == 30)
            {
                Sm.Phase = 31;
                Sm.Push(StatePlayMovie_);
            }
            else if(Sm.Phase == 31)
            {
                Sm.Phase = 20;
                _valueChanger = delegate(int n)
                {
                    _dispTotalCoins += n;
                    GameData.SaveData.Coins += n;
                };
                Sm.Push(StateCount_);
                Sm.Count = _watchedAd ? _dispTotalCoins : 0;
            }
            else if(Sm.Phase == 90)
            {
                if(_buttonId >= 0)
                {
                    Singleton<SoundManager>.Instance.Play("SE_SYS_01");
                    Sm.Phase = 91;
                    Sm.Push(StateFadeOut_);
                }
            }
            else if(Sm.Phase == 91)
            {
                SaveData saveData = GameData.SaveData;
                _figureCamera.SetActive(false);
                saveData.TotalScore           += _dispTotalScore;
                if(saveData.ScoreInGame < _dispTotalScore)
                {
                    saveData.ScoreInGame = _dispTotalScore;
                }
                if(saveData.ScoreInGame > saveData.PostedScore)
                {
                    Singleton<LeaderBoard>.Instance.SendScore((int)saveData.ScoreInGame);
                }
                saveData.TotalDistance        += _distanceInGame;
                saveData.TotalDestruction     += Model.Destruction;
                if(saveData.DestructionInGame < Model.Destruction)
                {
                    saveData.DestructionInGame = Model.Destruction;
                }
                GameData.SaveDataManager.Save();
                if(_buttonId == 1)
                {
                    ExitCode = 1;
                }
                else if(_buttonId == 2)
                {
                    ExitCode = 2;
                }
                Sm.Phase = 99;
            }
            else if(Sm.Phase == 99)
            {
                // wait
            }
            return result;
        }
        private StateStackResult StatePlayMovie_()
        {
            StateStackResult result = StateStackResult.Yield;
            if(Sm.Phase == 0)
            {
                Sm.Timer += Director.DeltaTime;
                if(Singleton<AdController>.Instance.CanPlayMovie)
                {
                    Singleton<AdController>.Instance.RequestPlayMovie();
                    Sm.Phase = 1;
                    Sm.Timer = 0.0f;
                }
                else if(Sm.Timer >= 3.0f)
                {
                    Sm.Phase = 90;
                    Sm.Timer = 0.0f;
                }
            }
            else if(Sm.Phase == 1)
            {
                Sm.Timer += Director.DeltaTime;
                if(Singleton<AdController>.Instance.IsMoviePlaying)
                {
                    Sm.Phase = 2;
                    Sm.Timer = 0.0f;
                }
                else if(Sm.Timer >= 3.0f)
                {
                    Sm.Phase = 90;
                    Sm.Timer = 0.0f;
                }
            }
            else if(Sm.Phase == 2)
            {
                if(!Singleton<AdController>.Instance.IsMoviePlaying)
                {
                    _watchedAd = true;
                    Sm.Phase = 99;
                }
            }
            else if(Sm.Phase == 90)
            {
                Sm.Phase = 99;
            }
            else if(Sm.Phase == 99)
            {
                Sm.Pull();
            }
            return result;
        }
        ///////////////////////////////////////////////////////////////////////
        private int _addingExp;
        private StateStackResult StateAddExp_()
        {
            StateStackResult result = StateStackResult.Yield;
            GiantLvMaster lvMaster = GameData.LvMaster;
            if(_addingExp <= 0 || _dispLv >= lvMaster.Records.Count)
            {
                GameData.SaveData.Exp = _dispExp;
                _addingExp = 0;
                if(_expPlayer != null)
                {
                    Singleton<SoundManager>.Instance.RemovePlayer(_expPlayer);
                    _expPlayer = null;
                }
                Sm.Pull();
                return result;
            }
            if(Sm.Began)
            {
                _expPlayer = Singleton<SoundManager>.Instance.AddPlayer("SE_SYS_03", true);
            }
            int lvExp = _dispExp;
            int nextExp = lvMaster.Records[_dispLv].Exp;
            int add = 1;
            if(_addingExp >= 10)
            {
                add = 10;
            }
            if((lvExp + add) > nextExp)
            {
                add = nextExp - lvExp;
            }
            lvExp += add;
            _addingExp -= add;
            if(lvExp >= nextExp)
            {
                Sm.Push(StateLvUp_);
            }
            _dispExp = lvExp;
            return result;
        }
        private StateStackResult StateLvUp_()
        {
            StateStackResult result = StateStackResult.Yield;
            if(Sm.Began)
            {
                _lvUpMark.SetActive(true);
            }
            Sm.Timer += Director.DeltaTime;
            if(Sm.Timer >= 0.5f)
            {
                _lvUpMark.SetActive(false);
                _dispLv++;
                Sm.Pull();
            }
            return result;
        }
        ///////////////////////////////////////////////////////////////////////
        private int _dispLv;
        private int _dispExp;
        private int _dispScore;
        private int _dispDistance;
        private int _dispCoins;
        private int _dispTotalScore;
        private int _dispTotalCoins;
        private int _dispBonusScore;
        private int _dispBonusCoins;
        private StateStackResult StateCount_()
        {
            StateStackResult result = StateStackResult.Yield;
            if(Sm.Began)
            {
                Sm.Phase = 1;
                Sm.Count = Mathf.Clamp(Sm.Count, 0, 99999);
            }
            int add = 0;
            if(Sm.Phase <= 10000)
            {
                add = Sm.Phase;
                if((Sm.Count % (add * 10)) == 0)
                {
                    add = 0;
                    Sm.Phase *= 10;
                }
                Sm.Count -= add;
                if(_valueChanger != null)
                {
                    _valueChanger(add);
                }
            }
            if(Sm.Phase > 10000 || Sm.Count == 0)
            {
                Sm.Pull();
            }
            return result;
        }
        ///////////////////////////////////////////////////////////////////////
        private StateStackResult StateWait_()
        {
            StateStackResult result = StateStackResult.Yield;
            Sm.Timer -= Director.DeltaTime;
            if(Sm.Timer <= Mathf.Epsilon)
            {
                Sm.Pull();
            }
            return result;
        }
        ///////////////////////////////////////////////////////////////////////
        public void OnButtonClicked(int value)
        {
            if(_buttonId < 0)
            {
                _buttonId = value;
            }
        }
        ///////////////////////////////////////////////////////////////////////
        System.Collections.IEnumerator Snapshot_()
        {
            _unitController.gameObject.SetActive(true);
            yield return null;
            _unitController.Play("Walk");
            Camera camera = _figureCamera.GetComponent<Camera>();
            RenderTexture rt = camera.targetTexture;
            while(true)
            {
                yield return new WaitForEndOfFrame();
                Color color = RenderSettings.ambientLight;
                RenderSettings.ambientLight = Color.white;
                RenderTexture.active = rt;
                camera.Render();
                RenderTexture.active = null;
                RenderSettings.ambientLight = color;
            }
        }
        ///////////////////////////////////////////////////////////////////////
        bool _endOfShare;
        System.Collections.IEnumerator Tweet_(bool isTwitter)
        {
            _endOfShare = false;
            string appliDir = Application.persistentDataPath;
            string[] pngFiles = Directory.GetFiles(appliDir, "*.png", SearchOption.TopDirectoryOnly);
            foreach(string file in pngFiles)
            {
                File.Delete(file);
            }
            Camera camera = _shareCamera.GetComponent<Camera>();

            // この時点ではカメラオブジェクトは非アクティブだが、置き場所やカメラの向きは保持してくれる。
            _shareCamera.SetActive(true);
            yield return null;

            yield return new WaitForEndOfFrame();
            RenderTexture rt = camera.targetTexture;
            Texture2D tx = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            RenderTexture.active = rt;
            camera.Render();
            RenderTexture.active = null;
            tx.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tx.Apply();
            byte[] bytes = tx.EncodeToPNG();
            Destroy(tx);
            string image = appliDir + "/" + Path.GetRandomFileName() + ".png";
            File.WriteAllBytes(image, bytes);

            string message = null;
            string url = "http://links.example/giantrun";
            if(isTwitter)
            {
                SocialWorker.PostTwitter(message, url, image, delegate(SocialWorkerResult r)
                {
                    if(r != SocialWorkerResult.Success)
                    {
                        SocialWorker.CreateChooser(url, image);
                    }
                });
            }
            else
            {
                SocialWorker.PostFacebook(image, delegate(SocialWorkerResult r)
                {
                    if(r != SocialWorkerResult.Success)
                    {
                        SocialWorker.CreateChooser(url, image);
                    }
                });
            }
            _shareCamera.SetActive(false);
            _endOfShare = true;
        }
    }
    ///////////////////////////////////////////////////////////////////////////
}
