// The Runner scene as the host builds it, played through typed commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Host;
using Giant.DataModel;
using Giant.Scene.Runner;

/// <summary>
/// xUnit builds a new instance for every test, so the constructor and Dispose frame each test on
/// its own folder and seed.
/// </summary>
public class RunnerTests : IDisposable
{
	/// <summary>
	/// A fresh GUID per instance keeps each test's saves apart, so a test never loads what another
	/// one wrote.
	/// </summary>
	readonly string _folder = Path.Combine( Path.GetTempPath(), "giant-runner-" + Guid.NewGuid().ToString( "N" ) );

	public RunnerTests()
	{
		// The field is random: one seed keeps every run of a test on the same course.
		UnityEngine.Random.InitState( 1 );
		// The wait lets the title finish coming up before the test body sends its first command.
		Game.Start( _folder );
		Game.Execute( "wait 1" );
	}

	public void Dispose()
	{
		// The recursive delete removes every slot file and subfolder the game wrote during the
		// test.
		Directory.Delete( _folder, true );
	}

	/// <summary>
	/// The model is looked up on every read instead of being cached, so after Game.Start rebuilds
	/// the scene it resolves to whichever TheModel is present then.
	/// </summary>
	static TheModel Model { get { return UnityEngine.Object.FindObjectOfType<TheModel>(); } }

	static Vector3 PlayerAt { get { return Model.Player.transform.localPosition; } }

	/// <summary>
	/// The match must start a line of the dump, so a name that only appears inside another entry's
	/// text or at the end of a longer name does not count.
	/// </summary>
	static bool Shown( string name )
	{
		return Game.Execute( "show" ).Contains( "\n" + name + ":" );
	}

	// Closes the trophies the title grants on its own (the gacha openings whose date has passed).
	static void CloseTrophies()
	{
		// At most ten taps with two seconds each; the loop stops as soon as no trophy description
		// is listed.
		for( int i = 0; i < 10 && Shown( "AchieveDescription" ); i++ )
		{
			Game.Execute( "tap 0.5 0.5" );
			Game.Execute( "wait 2" );
		}
	}

	// Title to a running giant that takes no damage over time.
	static void StartRun()
	{
		CloseTrophies();
		Game.Execute( "toggle NoDamage" );
		Game.Execute( "click Start" );
		Game.Execute( "wait 6" );
	}

	/// <summary>
	/// Polls in half-second steps, so seconds = 20 allows up to 40 waits; the final assert fails
	/// the test when the condition never came true.
	/// </summary>
	static void WaitUntil( Func<bool> done, int seconds )
	{
		for( int i = 0; i < seconds * 2 && !done(); i++ )
		{
			Game.Execute( "wait 0.5" );
		}
		Assert.True( done() );
	}

	[Fact]
	public void TitleShowsSavedCoinsLevelAndHighScore()
	{
		CloseTrophies();
		GameData.SaveData.Coins = 1500;
		GameData.SaveData.Exp = 10;
		GameData.SaveData.ScoreInGame = 900;
		// The figures are saved and the game restarted on the same folder, so the title has to
		// read them back from disk; Exp 10 reaches level 2.
		GameData.SaveDataManager.Save();
		Game.Start( _folder );
		Game.Execute( "wait 1" );
		CloseTrophies();
		string screen = Game.Execute( "show" );
		Assert.Contains( "TitleCoins: number 1500", screen );
		Assert.Contains( "TitleLv: number 2", screen );
		Assert.Contains( "HighScore: text \"900点\"", screen );
		foreach( string button in new[] { "Start", "PlayerChange", "Gacha", "Reward", "Ranking", "DebugMenu" } )
		{
			// Both newlines pin the whole line to exactly "name: button".
			Assert.Contains( "\n" + button + ": button\n", screen );
		}
	}

	[Fact]
	public void RunCountsDownThenScrollsScoresJumpsAndSteers()
	{
		CloseTrophies();
		Game.Execute( "toggle NoDamage" );
		Game.Execute( "click Start" );
		// Two and a half seconds into the countdown it reads 2; after six seconds in all it has
		// gone and the field scrolls.
		Game.Execute( "wait 2.5" );
		Assert.Contains( "CountDown: number 2", Game.Execute( "show" ) );
		Game.Execute( "wait 3.5" );
		Assert.False( Shown( "CountDown" ) );
		int distance = Model.ScaledDistance;
		Game.Execute( "wait 1" );
		Assert.True( Model.ScaledDistance > distance );
		WaitUntil( () => Model.Score > 0, 20 );
		Assert.Contains( "Score: number " + Model.Score, Game.Execute( "show" ) );

		// (0.8, 0.1) falls in the lower-right jump zone that the input tests check.
		Game.Execute( "tap 0.8 0.1" );
		Assert.True( PlayerAt.y > 0.3f );
		Game.Execute( "wait 1" );
		float x = PlayerAt.x;
		Game.Execute( "swipe right 0.5" );
		Assert.True( PlayerAt.x > x + 0.3f );
	}

	[Fact]
	public void HpRunningOutOffersContinueAndAdMovieResumesTheRun()
	{
		StartRun();
		// This second toggle undoes the one in StartRun before the damage is dealt.
		Game.Execute( "toggle NoDamage" );
		Model.ApplyDamage( Model.MaxHp );
		Game.Execute( "wait 3" );
		string screen = Game.Execute( "show" );
		Assert.Contains( "\nExit: button\n", screen );
		Assert.Contains( "\nAdMovie: button\n", screen );
		Assert.Contains( "HpBar: hp 0.00", screen );

		// The ad restores full HP and plays the countdown again before the field moves on.
		Game.Execute( "click AdMovie" );
		Game.Execute( "wait 2.5" );
		Assert.False( Shown( "AdMovie" ) );
		Assert.True( Shown( "CountDown" ) );
		Assert.Equal( Model.MaxHp, Model.CurrentHp );
		Game.Execute( "wait 5" );
		int distance = Model.ScaledDistance;
		Game.Execute( "wait 1" );
		Assert.True( Model.ScaledDistance > distance );
	}

	[Fact]
	public void ResultCountsTheRunAndSavesItsTotals()
	{
		StartRun();
		Game.Execute( "wait 2" );
		Game.Execute( "toggle NoDamage" );
		Model.ApplyDamage( Model.MaxHp );
		Game.Execute( "wait 3" );
		// The run's figures are taken before Exit, since the result screen and the save are
		// compared against them.
		int score = Model.Score, distance = Model.ScaledDistance, coins = Model.Coins;
		Game.Execute( "click Exit" );
		WaitUntil( () => Shown( "Title" ), 30 );
		string screen = Game.Execute( "show" );
		Assert.Contains( "ResultScore: text \"" + score.ToString( "N0" ) + "\"", screen );
		Assert.Contains( "ResultDistance: text \"" + distance.ToString( "N0" ) + "\"", screen );
		Assert.Contains( "ResultCoinsGot: text \"" + coins.ToString( "N0" ) + "\"", screen );
		// Exp is the score divided by 100 rounded up: a score of 1,234 gives (1,234 + 99) / 100 =
		// 13.
		Assert.Equal( ( score + 99 ) / 100, GameData.SaveData.Exp );

		Game.Execute( "click Title" );
		// Trophies can appear again on the way back to the title, so they are closed while polling
		// for Start.
		WaitUntil( () => { CloseTrophies(); return Shown( "Start" ); }, 10 );
		// Restarting proves that the totals and the high score were written to the save, not just
		// kept in memory.
		Game.Start( _folder );
		Game.Execute( "wait 1" );
		Assert.Equal( score, GameData.SaveData.ScoreInGame );
		Assert.Equal( distance, GameData.SaveData.TotalDistance );
		Assert.Equal( coins, GameData.SaveData.Coins );
		Assert.Equal( ( score + 99 ) / 100, GameData.SaveData.Exp );
		Assert.Contains( "HighScore: text \"" + score.ToString( "N0" ) + "点\"", Game.Execute( "show" ) );
	}

	[Fact]
	public void TitleGrantsAReachedTrophyOncePerTap()
	{
		var trophy = GameData.TrophyMaster[40];
		string screen = Game.Execute( "show" );
		Assert.Contains( "AchieveDescription: text \"" + GameData.GetLocalizedText( trophy.DescriptionId, "" ) + "\"", screen );
		Assert.Contains( "AchieveReward: text \"ガチャに追加されました！\"", screen );
		// Only trophy 40 is granted at boot; 41 waits until the first panel is tapped away.
		Assert.True( GameData.SaveData.HasGrantedReward( 40 ) );
		Assert.False( GameData.SaveData.HasGrantedReward( 41 ) );
		Game.Execute( "tap 0.5 0.5" );
		Game.Execute( "wait 2" );
		Assert.True( GameData.SaveData.HasGrantedReward( 41 ) );
		CloseTrophies();
		Assert.False( Shown( "AchieveDescription" ) );

		// After a restart no panel appears, because the grants were stored in the save.
		Game.Start( _folder );
		Game.Execute( "wait 2" );
		Assert.False( Shown( "AchieveDescription" ) );
	}

	[Fact]
	public void SettingsStopTheScrollAndKeepTheSoundSwitch()
	{
		StartRun();
		Game.Execute( "click EnterSetting" );
		Game.Execute( "wait 0.5" );
		double distance = Model.Distance;
		Game.Execute( "wait 1" );
		// While the settings panel is open, the distance does not change over a whole second.
		Assert.Equal( distance, Model.Distance );
		Assert.True( GameData.SoundEnabled );
		Game.Execute( "click SoundSwitch" );
		Assert.False( GameData.SoundEnabled );
		Game.Execute( "click LeaveSetting" );
		Game.Execute( "wait 1" );
		Assert.True( Model.Distance > distance );

		Game.Start( _folder );
		Game.Execute( "wait 1" );
		Assert.False( GameData.SoundEnabled );
		// GetInt defaults to 1 here, so reading 0 shows the switch was written to PlayerPrefs.
		Assert.Equal( 0, PlayerPrefs.GetInt( "SoundSwitch", 1 ) );
	}

	[Fact]
	public void RankingButtonShowsTheLeaderboards()
	{
		CloseTrophies();
		var log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured to catch the leaderboard call; the finally block puts
		// Console.Out back even if a command throws.
		Console.SetOut( log );
		try
		{
			Game.Execute( "click Ranking" );
			Game.Execute( "wait 0.5" );
		}
		finally
		{
			Console.SetOut( console );
		}
		Assert.Contains( "leaderboards", log.ToString() );
		// Start still works after the ranking call, so the title stays usable.
		Game.Execute( "click Start" );
		Game.Execute( "wait 2" );
		Assert.True( Shown( "CountDown" ) );
	}
}
