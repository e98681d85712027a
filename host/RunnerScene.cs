// The Runner scene as its scene file holds it: SceneRunner, TheModel with camera, player and scroll field, and the UI panels.
using UnityEngine;
using UnityEngine.UI;
using TELSALIA.Process;
using Giant;
using Giant.Common;
using Giant.DataModel;
using Giant.Scene.Runner;
using B = Host.Build;

namespace Host
{
	public static class RunnerScene
	{
		/// <summary>
		/// Registered as the "Runner" scene builder and loaded first by Game.Start; it reads
		/// masters from GameData, so Boot.Build must have run, and it needs the Landform and Figure
		/// layers Game.Start defines.
		/// </summary>
		public static void Build()
		{
			// --- SceneRunner and TheModel
			var runnerGo = B.Obj( "SceneRunner" );
			// SceneRunner and its RewardManager share the SceneRunner object.
			var runner = runnerGo.AddComponent<SceneRunner>();
			var rewardManager = runnerGo.AddComponent<RewardManager>();
			B.Set( rewardManager, "_trophyMaster", GameData.TrophyMaster );

			var model = B.Obj<TheModel>( "TheModel" );
			B.Set( runner, "_model", model );
			B.Set( model, "_lvMaster", GameData.LvMaster );
			B.Set( model, "_terrainMaster", GameData.TerrainMaster );
			B.Set( model, "_stripMaster", GameData.StripMaster );

			var camera = B.Obj<Camera>( "MainCamera", model.transform );
			// Under TheModel, 9 units up and 8 back, pitched 40 degrees down.
			camera.transform.localPosition = new Vector3( 0f, 9f, -8f );
			camera.transform.localEulerAngles = new Vector3( 40f, 0f, 0f );
			var cameraController = camera.gameObject.AddComponent<CameraController>();
			B.Set( cameraController, "_model", model );
			// Curve keys: 0 at time 0, -0.3 at 0.1, back to 0 at 0.5.
			B.Set( cameraController, "_curve", new AnimationCurve( new Keyframe( 0f, 0f ), new Keyframe( 0.1f, -0.3f ), new Keyframe( 0.5f, 0f ) ) );
			B.Set( model, "_mainCamera", camera );

			// Player is parented under this task object rather than directly under TheModel.
			var rootTask = B.Obj<TaskManager>( "RootTask", model.transform );
			B.Set( model, "_rootTask", rootTask );

			var input = B.Obj<InputManager>( "InputManager", model.transform );
			B.Set( runner, "_inputManager", input );

			var player = B.Obj<Player>( "Player", rootTask.transform );
			// 0.2 is the low end of the PlayerScale debug slider range set below.
			player.transform.localScale = new Vector3( 0.2f, 0.2f, 0.2f );
			B.Set( player, "_model", model );
			B.Set( player, "_inputManager", input );
			B.Set( player, "_movingDistance", 8f );
			// 40 and 120 lie inside the ranges of the matching debug sliders: 0 to 90 for limit, 0
			// to 360 for adding and attenuation.
			B.Set( player, "_limitDegrees", 40f );
			B.Set( player, "_addingDegrees", 120f );
			B.Set( player, "_attenuationDegrees", 120f );
			B.Set( model, "_player", player );

			var scroll = B.Obj<ScrollController>( "ScrollController", model.transform );
			var pool = B.Obj( "Pool", scroll.transform );
			// A fresh FieldStrips asset filled with every JSON strip under data/strips, in ordinal
			// file-name order, each with its recover count already set up by Data.Strips.
			var strips = ScriptableObject.CreateInstance<FieldStrips>();
			strips.Items.AddRange( Data.Strips() );
			B.Set( scroll, "_model", model );
			B.Set( scroll, "_poolNode", pool );
			B.Set( scroll, "_stripSamples", strips );
			// RunnerField.Prefabs builds a new prefab map each time this scene is built.
			B.Set( scroll, "_fieldPrefabs", RunnerField.Prefabs() );
			B.Set( model, "_scrollController", scroll );

			var light = B.Obj<Light>( "DirectionalLight" );
			light.transform.localEulerAngles = new Vector3( 50f, -30f, 0f );
			B.Set( runner, "_directionalLight", light );
			// Light curves: ratio stays 0 until 0.8 then rises to 1 at 1; X angle goes 50, 20, 50;
			// Y goes -30 to 30. The starting euler angles (50, -30) match the curves' values at 0.
			B.Set( runner, "_lightRatio", new AnimationCurve( new Keyframe( 0f, 0f ), new Keyframe( 0.8f, 0f ), new Keyframe( 1f, 1f ) ) );
			B.Set( runner, "_lightAngleX", new AnimationCurve( new Keyframe( 0f, 50f ), new Keyframe( 0.5f, 20f ), new Keyframe( 1f, 50f ) ) );
			B.Set( runner, "_lightAngleY", new AnimationCurve( new Keyframe( 0f, -30f ), new Keyframe( 1f, 30f ) ) );
			for( int i = 0; i < 3; i++ )
			{
				// Three clouds at heights 12, 14 and 16.
				B.Obj<Cloud>( "Cloud" + i ).transform.localPosition = new Vector3( 0f, 12f + i * 2f, 0f );
			}

			// Result figure: the unit on the Figure layer and the cameras that film it and the share image.
			int figure = LayerMask.NameToLayer( "Figure" );
			var unit = B.Obj<UnitController>( "ResultUnit" );
			// Uses the layer looked up above; Game.Start defines Figure as layer 10.
			unit.gameObject.layer = figure;
			// Far below the field at y -100; the figure camera sits at (0, -99, -4), one unit
			// above and four in front of it.
			unit.transform.localPosition = new Vector3( 0f, -100f, 0f );
			unit.gameObject.SetActive( false );
			B.Set( runner, "_resultUnitController", unit );
			var figureCamera = B.Obj<Camera>( "FigureCamera" );
			figureCamera.transform.localPosition = new Vector3( 0f, -99f, -4f );
			// The share camera rides on the main camera and starts inactive.
			var shareCamera = B.Obj<Camera>( "ShareCamera", camera.transform );
			shareCamera.gameObject.SetActive( false );

			// --- UI
			var canvas = B.Obj( "Canvas" ).transform;

			// Title
			var title = B.Obj<TitlePanel>( "PanelTitle", canvas );
			B.Set( title, "_canvasGroup", title.gameObject.AddComponent<CanvasGroup>() );
			B.Set( title, "_coinsNumber", B.Number( "TitleCoins", title.transform ) );
			B.Set( title, "_lvNumber", B.Number( "TitleLv", title.transform ) );
			B.Set( title, "_labelHighScore", B.Text( "HighScore", title.transform ) );
			// Every title button calls a SceneRunner handler; only Gacha and Ranking are kept in
			// fields, Gacha on the panel and Ranking on the runner.
			B.Button( "Start", title.transform, runner.OnTitleStartButtonClicked );
			B.Button( "PlayerChange", title.transform, runner.OnTitlePlayerChangeButtonClicked );
			B.Set( title, "_buttonGacha", B.Button( "Gacha", title.transform, runner.OnTitleGachaButtonClicked ) );
			B.Button( "Reward", title.transform, runner.OnTitleRewardButtonClicked );
			B.Set( runner, "_buttonRanking", B.Button( "Ranking", title.transform, runner.OnTitleRankingButtonClicked ) );
			B.Button( "DebugMenu", title.transform, runner.OnDebugMenuButtonClicked );
			// Panels start inactive, so Game's click and show skip their contents until they are
			// activated.
			title.gameObject.SetActive( false );
			B.Set( runner, "_panelTitle", title.gameObject );

			// Running HUD
			var running = B.Obj( "PanelRunning", canvas );
			B.Set( runner, "_distanceNumber", B.Number( "Distance", running.transform ) );
			B.Set( runner, "_scoreNumber", B.Number( "Score", running.transform ) );
			B.Set( runner, "_slCoinsNumber", B.Number( "SlCoins", running.transform ) );
			B.Set( runner, "_glCoinsNumber", B.Number( "GlCoins", running.transform ) );
			var countDown = B.Number( "CountDown", running.transform );
			countDown.gameObject.SetActive( false );
			B.Set( runner, "_countDownNumber", countDown );
			var hpBar = B.Obj<HpBar>( "HpBar", running.transform );
			// The bar is HpBar > Base > Body, each given a RectTransform through Rect; Game's show
			// reads Body's x scale as the HP figure.
			B.Set( hpBar, "_barRootTransform", Rect( hpBar.gameObject ) );
			var barBase = B.Obj<Image>( "Base", hpBar.transform );
			B.Set( hpBar, "_barBaseTransform", Rect( barBase.gameObject ) );
			var barBody = B.Obj<Image>( "Body", barBase.transform );
			B.Set( hpBar, "_barBodyTransform", Rect( barBody.gameObject ) );
			B.Set( hpBar, "_model", model );
			// _barBody takes the Body Image itself, while _barBodyTransform takes its
			// RectTransform.
			B.Set( hpBar, "_barBody", barBody );
			var jumpArea = B.Obj( "JumpArea", running.transform );
			jumpArea.AddComponent<Image>();
			// The jump area carries an Image and an Animator and is handed to TheModel, not to the
			// runner.
			jumpArea.AddComponent<Animator>();
			B.Set( model, "_jumpArea", jumpArea );
			running.SetActive( false );
			B.Set( runner, "_panelRunning", running );

			// Continue
			var cont = B.Obj<ContinuePanel>( "PanelContinue", canvas );
			B.Set( cont, "_model", model );
			B.Set( cont, "_canvasGroup", cont.gameObject.AddComponent<CanvasGroup>() );
			B.Set( cont, "_countDownNumber", B.Number( "ContinueCount", cont.transform ) );
			// Exit and AdMovie call ContinuePanel's own handlers; only AdMovie is kept in a field.
			B.Button( "Exit", cont.transform, cont.OnExitClicked );
			B.Set( cont, "_buttonMovie", B.Button( "AdMovie", cont.transform, cont.OnAdMovieClicked ) );
			cont.gameObject.SetActive( false );
			B.Set( runner, "_panelContinue", cont.gameObject );

			// Result
			var result = B.Obj<ResultPanel>( "PanelResult", canvas );
			var rt = result.transform;
			B.Set( result, "_model", model );
			// The result panel shares the figure camera, share camera and ResultUnit created
			// above.
			B.Set( result, "_figureCamera", figureCamera.gameObject );
			B.Set( result, "_shareCamera", shareCamera.gameObject );
			B.Set( result, "_unitController", unit );
			B.Set( result, "_canvasGroup", result.gameObject.AddComponent<CanvasGroup>() );
			B.Set( result, "_coinsNumber", B.Number( "ResultCoins", rt ) );
			B.Set( result, "_lvNumber", B.Number( "ResultLv", rt ) );
			// Mark makes an inactive object with an Image, used for the marks and balloons that
			// start hidden.
			B.Set( result, "_lvUpMark", Mark( "LvUp", rt ) );
			B.Set( result, "_expBar", B.Obj<Image>( "ExpBar", rt ) );
			B.Set( result, "_scoreLabel", B.Text( "ResultScore", rt ) );
			B.Set( result, "_distanceLabel", B.Text( "ResultDistance", rt ) );
			B.Set( result, "_coinsLabel", B.Text( "ResultCoinsGot", rt ) );
			B.Set( result, "_totalScoreNumber", B.Number( "TotalScore", rt ) );
			B.Set( result, "_totalScoreBestMark", Mark( "Best", rt ) );
			var scoreBonus = Mark( "ScoreBonus", rt );
			B.Set( result, "_totalScoreBonusBalloon", scoreBonus );
			// Each bonus label is a child of its balloon, so it is hidden while the balloon is.
			B.Set( result, "_totalScoreBonusLabel", B.Text( "ScoreBonusValue", scoreBonus.transform ) );
			B.Set( result, "_totalCoinsNumber", B.Number( "TotalCoins", rt ) );
			var coinsBonus = Mark( "CoinsBonus", rt );
			B.Set( result, "_totalCoinsBonusBalloon", coinsBonus );
			B.Set( result, "_totalCoinsBonusLabel", B.Text( "CoinsBonusValue", coinsBonus.transform ) );
			var adAndShare = B.Obj( "AdAndShare", rt );
			// OnButtonClicked codes: 12 ad coins, 10 Twitter, 11 Facebook, 1 Title, 2 Retry.
			var adCoins = B.Button( "AdCoins", adAndShare.transform, () => result.OnButtonClicked( 12 ) );
			// The AdCoins button object itself is the balloon, and its value label is its child.
			B.Set( result, "_adCoinsBalloon", adCoins.gameObject );
			B.Set( result, "_adCoinsLabel", B.Text( "AdCoinsValue", adCoins.transform ) );
			B.Set( result, "_buttonTwitter", B.Button( "Twitter", adAndShare.transform, () => result.OnButtonClicked( 10 ) ) );
			B.Set( result, "_buttonFacebook", B.Button( "Facebook", adAndShare.transform, () => result.OnButtonClicked( 11 ) ) );
			B.Set( result, "_panelAdAndShare", adAndShare );
			var buttons = B.Obj( "Buttons", rt );
			B.Button( "Title", buttons.transform, () => result.OnButtonClicked( 1 ) );
			B.Button( "Retry", buttons.transform, () => result.OnButtonClicked( 2 ) );
			B.Set( result, "_panelButtons", buttons );
			result.gameObject.SetActive( false );
			B.Set( runner, "_panelResult", result.gameObject );

			// Achievement, closed by a tap
			var achieve = B.Obj<AchievePanel>( "PanelAchieve", canvas );
			B.Set( achieve, "_canvasGroup", achieve.gameObject.AddComponent<CanvasGroup>() );
			// Unlike the Gacha scene's panel, the title here is an inactive Mark.
			B.Set( achieve, "_title", Mark( "AchieveTitle", achieve.transform ) );
			B.Set( achieve, "_description", B.Text( "AchieveDescription", achieve.transform ) );
			B.Set( achieve, "_rewardIcon", B.Obj<Image>( "RewardIcon", achieve.transform ) );
			B.Set( achieve, "_rewardLabel", B.Text( "AchieveReward", achieve.transform ) );
			achieve.gameObject.SetActive( false );
			B.Set( runner, "_achievePanel", achieve );

			var coins = B.Obj<Image>( "Coins", canvas ).gameObject;
			coins.SetActive( false );
			B.Set( runner, "_coins", coins );

			// Settings with the sound switch
			B.Set( runner, "_buttonEnterSetting", B.Button( "EnterSetting", canvas, runner.OnEnterSettingButtonClicked ) );
			var setting = B.Obj( "PanelSetting", canvas );
			B.Button( "LeaveSetting", setting.transform, runner.OnLeaveSettingButtonClicked );
			// The switch is declared before the button so the click lambda can capture it; it is
			// assigned right after, since the button must exist before the component is added to
			// it, and the lambda reads it at click time.
			SoundSwitch soundSwitch = null;
			var soundButton = B.Button( "SoundSwitch", setting.transform, () => soundSwitch.OnButtonClicked() );
			soundSwitch = soundButton.gameObject.AddComponent<SoundSwitch>();
			B.Set( soundSwitch, "_button", soundButton );
			// The Image is the one B.Button added to the button object.
			B.Set( soundSwitch, "_image", soundButton.GetComponent<Image>() );
			B.Set( soundSwitch, "_imageEnabled", B.Sprite( "SoundOn" ) );
			B.Set( soundSwitch, "_imageDisabled", B.Sprite( "SoundOff" ) );
			setting.SetActive( false );
			B.Set( runner, "_panelSetting", setting );

			// Debug sliders and toggles, each calling SceneRunner's handler with its own GameObject
			var debug = B.Obj( "PanelDebug", canvas ).transform;
			// Sliders and toggles are stored on TheModel while their handlers live on SceneRunner;
			// ranges: scroll speed 0 to 20, ratio 0.1 to 3, difficulty 1 to 4.
			B.Set( model, "_sliderScrollSpeed", Slider( "ScrollSpeed", debug, 0f, 20f, runner.OnScrollSpeedValueChanged ) );
			B.Set( model, "_sliderScrollRatio", Slider( "ScrollRatio", debug, 0.1f, 3f, runner.OnScrollRatioValueChanged ) );
			B.Set( model, "_toggleScrollRatio", Toggle( "ScrollRatioDebugging", debug, runner.OnScrollRatioDebuggingValueChanged ) );
			B.Set( model, "_sliderDifficulty", Slider( "Difficulty", debug, 1f, 4f, runner.OnDifficultyValueChanged ) );
			B.Set( model, "_toggleDifficulty", Toggle( "DifficultyDebugging", debug, runner.OnDifficultyDebuggingValueChanged ) );
			B.Set( model, "_sliderPlayerSpeed", Slider( "PlayerSpeed", debug, 0f, 20f, runner.OnPlayerSpeedValueChanged ) );
			B.Set( model, "_sliderPlayerScale", Slider( "PlayerScale", debug, 0.2f, 2.5f, runner.OnPlayerScaleValueChanged ) );
			B.Set( model, "_sliderPlayerLimitDegrees", Slider( "PlayerLimitDegrees", debug, 0f, 90f, runner.OnPlayerLimitDegreesValueChanged ) );
			B.Set( model, "_sliderPlayerAddingDegrees", Slider( "PlayerAddingDegrees", debug, 0f, 360f, runner.OnPlayerAddingDegreesValueChanged ) );
			B.Set( model, "_sliderPlayerAttenuationDegrees", Slider( "PlayerAttenuationDegrees", debug, 0f, 360f, runner.OnPlayerAttenuationDegreesValueChanged ) );
			B.Set( model, "_toggleNoDamage", Toggle( "NoDamage", debug, runner.OnNoDamageValueChanged ) );
		}

		static RectTransform Rect( GameObject go )
		{
			// Reuses an existing RectTransform or adds one, so repeated calls on one object return
			// the same RectTransform.
			var rect = go.GetComponent<RectTransform>();
			return rect != null ? rect : go.AddComponent<RectTransform>();
		}

		static GameObject Mark( string name, Transform parent )
		{
			var go = B.Obj( name, parent );
			go.AddComponent<Image>();
			go.SetActive( false );
			return go;
		}

		static Slider Slider( string name, Transform parent, float min, float max, System.Action<GameObject> handler )
		{
			var slider = B.Obj<Slider>( name, parent );
			// The range is set before any listener is added; a value from Game's slide command is
			// clamped into it.
			slider.minValue = min;
			slider.maxValue = max;
			var label = B.Obj<DebugSlider>( name + "Label", parent );
			B.Set( label, "_slider", slider );
			B.Set( label, "_valueLabel", B.Text( "Value", label.transform ) );
			// Listeners fire in the order added: the DebugSlider label first, then the handler,
			// which gets the slider's GameObject and not the value.
			slider.onValueChanged.AddListener( label.OnValueChanged );
			slider.onValueChanged.AddListener( v => handler( slider.gameObject ) );
			return slider;
		}

		static Toggle Toggle( string name, Transform parent, System.Action<GameObject> handler )
		{
			var toggle = B.Obj<Toggle>( name, parent );
			// The handler gets the toggle's GameObject; the new on or off value is dropped.
			toggle.onValueChanged.AddListener( v => handler( toggle.gameObject ) );
			return toggle;
		}
	}
}
