/*
 * Activates Google Play Games and signs in the local user when the singleton wakes. The sign-in
 * callback sets the flag that gates showing the leaderboard and posting scores. A score that is
 * reported successfully is recorded in SaveData as PostedScore and saved at once.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using TELSALIA.Foundation;

namespace Giant.Common
{
/// <summary>
/// リーダーボード
/// </summary>
public class LeaderBoard : Singleton<LeaderBoard>
{
	// 認証成功
	private bool _authenticated = false;
	public bool IsAuthenticated { get { return _authenticated; } private set { _authenticated = value; } }

	// リーダーボードID
	private string _id = "YOUR_LEADERBOARD_ID";

	// 初期化
	protected override void Awake()
	{
		// 2重生成抑制
		if ( CheckInstance() == false )
		{
			// A rejected duplicate returns before Play Games is configured or sign-in is started.
			return;
		}

		// 破棄禁止
		if ( IsOwner )
		{
			DontDestroyOnLoad( gameObject );
		}

		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance( config );
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate( processAuthentication );
	}

	// 認証結果処理
	void processAuthentication( bool success )
	{
		if ( success )
		{
			// 認証成功時のみスコア送信などの処理ができます。
			_authenticated = true;
		}
		else
		{
			// 認証失敗時の処理。
		}
	}

	// リーダーボード画面表示
	public void ShowLeaderBoard()
	{
		// 認証完了していないと何もできない
		if ( !IsAuthenticated )
		{
			return;
		}

		Social.ShowLeaderboardUI();
	}

	// リーダーボードにスコア送信
	public void SendScore( int value )
	{
		// 認証完了していないと何もできない
		if ( !IsAuthenticated )
		{
			return;
		}
		Social.ReportScore( value, _id, success => {
			if ( success )
			{
				// 成功時の動作
				DataModel.SaveData saveData = DataModel.GameData.SaveData;
				// PostedScore clamps to 0..999999, so a reported 1234567 is recorded as 999999.
				saveData.PostedScore = value;
				DataModel.GameData.SaveDataManager.Save();
			}
			else
			{
				// 失敗時の処理
			}
		});

	}

}

} // namespace Giant.Common
