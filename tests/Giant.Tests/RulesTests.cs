// The game's rules: SaveData's ranges and date bits, the touch reading, the giant's
// falls and blinks, the result's count-up and level-up, the HP bar, the field objects' contact rules, the number text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Host;
using Giant.DataModel;
using Giant.Scene.Runner;
using TELSALIA.UI;

public class RulesTests
{
	// ---- the running scene

	// A fresh save whose date trophies are granted (no panel covers the title), then the title.
	static void Boot()
	{
		var folder = Path.Combine( Path.GetTempPath(), "giant-rules-" + Path.GetRandomFileName() );
		UnityEngine.Random.InitState( 1 );
		Game.Start( folder );
		for( int id = 40; id <= 42; id++ ) GameData.SaveData.GiveReward( id );
		GameData.SaveDataManager.Save();
		Game.Start( folder );
		Game.Execute( "wait 1" );
	}

	// Title to a running giant that loses no HP.
	static void StartRun()
	{
		Boot();
		Game.Execute( "toggle NoDamage" );
		Game.Execute( "click Start" );
		Game.Execute( "wait 6" );
	}

	static TheModel Model { get { return UnityEngine.Object.FindObjectOfType<TheModel>(); } }
	static Player Player { get { return Model.Player; } }
	static Vector3 PlayerAt { get { return Player.transform.localPosition; } }

	static GameObject Find( string name )
	{
		return Engine.Objects.First( go => go.name == name );
	}

	static void Frames( int n )
	{
		for( int i = 0; i < n; i++ ) Engine.Frame();
	}

	// A field object of `id` placed `ahead` in front of the giant, in line with it unless `dx` moves it aside.
	static ScrollObject Place( int id, float ahead, float dx = 0f )
	{
		var so = Model.ScrollController.AllocateObject( id );
		so.transform.localPosition = new Vector3( PlayerAt.x + dx, 0f, (float)Model.Distance + ahead );
		return so;
	}

	static bool Smashed( ScrollObject so )
	{
		return so.transform.Cast<Transform>().First( t => t.name == "BodyDestruction" ).gameObject.activeSelf && !so.GetComponent<BoxCollider>().enabled;
	}

	// ---- SaveData

	[Fact]
	public void SaveData_ClampsItsFiguresCountsAndDateBits()
	{
		var data = new SaveData();
		Assert.Equal( 3, data.GetTotalUnitObtained() );

		data.Exp = -5;
		Assert.Equal( 0, data.Exp );
		data.Exp = 120000;
		Assert.Equal( 99999, data.Exp );
		data.ScoreInGame = 1000000;
		Assert.Equal( 999999, data.ScoreInGame );
		data.PlayerId = 0;
		Assert.Equal( 1, data.PlayerId );
		data.PlayerId = 31;
		Assert.Equal( 30, data.PlayerId );

		data.SetUnitObtain( 5, 99 );
		data.IncUnitObtain( 5 );
		Assert.Equal( 99, data.UnitObtainCount[5] );
		data.SetUnitObtain( 5, 0 );
		data.DecUnitObtain( 5 );
		Assert.Equal( 0, data.UnitObtainCount[5] );
		data.FillObtain();
		Assert.Equal( 2, data.UnitObtainCount[1] );
		Assert.Equal( 1, data.UnitObtainCount[30] );

		// Every date step has passed: the line-up runs to 30, bits 28..30 stand whatever is stored,
		// and a giant past 30 counts as not obtained even when owned.
		Assert.Equal( 30, data.UnitLineUpLimit );
		data.UnitLineUpFlags = 0;
		Assert.True( data.IsUnitLineUp( 28 ) && data.IsUnitLineUp( 29 ) && data.IsUnitLineUp( 30 ) );
		Assert.False( data.IsUnitLineUp( 31 ) );
		data.SetUnitObtain( 31, 1 );
		Assert.True( data.IsUnitObtained( 30 ) );
		Assert.False( data.IsUnitObtained( 31 ) );
		Assert.Equal( 30, data.GetTotalUnitObtained() );
	}

	// ---- InputManager

	static InputManager Input()
	{
		InputManager input = null;
		Engine.Reset();
		Engine.Build( () => input = Host.Build.Obj<InputManager>( "InputManager" ) );
		return input;
	}

	// One frame with one finger at (x, y) pixels from the screen's middle, read with `dt` as the scene passes it.
	static void Touch( InputManager input, TouchPhase phase, float x, float y, float dt = 1f / 30f )
	{
		var touch = new Touch();
		touch.fingerId = 0;
		touch.phase = phase;
		touch.position = new Vector2( Screen.width * 0.5f + x, Screen.height * 0.5f + y );
		Engine.SetTouches( touch );
		Engine.Frame();
		input.Tick( dt );
	}

	[Fact]
	public void Input_JumpsOnlyInTheLowerRightZone()
	{
		var input = Input();
		float w = Screen.width, h = Screen.height;
		foreach( var at in new[] { new Vector2( 0.8f, 0.1f ), new Vector2( 0.5f, 0.1f ), new Vector2( 0.8f, 0.3f ) } )
		{
			Touch( input, TouchPhase.Began, at.x * w - w * 0.5f, at.y * h - h * 0.5f );
			Assert.Equal( at.x > 0.6f && at.y < 0.25f, input.IsJumpPressed );
			Assert.Equal( at.x > 0.6f && at.y < 0.25f ? PlayerSwipeId.None : PlayerSwipeId.Expiration, input.PlayerSwipeId );
			Touch( input, TouchPhase.Ended, at.x * w - w * 0.5f, at.y * h - h * 0.5f );
			Assert.False( input.IsJumpPressed );
		}
	}

	[Fact]
	public void Input_ReadsSwipeDirectionsReversalDownAndExpiry()
	{
		var input = Input();
		// A finger that has not moved yet gives no direction.
		Touch( input, TouchPhase.Began, 0f, 0f );
		Assert.Equal( PlayerSwipeId.Expiration, input.PlayerSwipeId );
		Touch( input, TouchPhase.Moved, 50f, 0f );
		Assert.Equal( PlayerSwipeId.Right, input.PlayerSwipeId );
		Assert.True( input.IsSwiping );
		// Turning back starts the swipe again from the turn: the next move to the left reads Left,
		// though the finger is still right of where it began.
		Touch( input, TouchPhase.Moved, 30f, 0f );
		Assert.Equal( PlayerSwipeId.Expiration, input.PlayerSwipeId );
		Touch( input, TouchPhase.Moved, 20f, 0f );
		Assert.Equal( PlayerSwipeId.Left, input.PlayerSwipeId );
		// A move down within the direction's life reads Down; after it has run out, it reads as expired.
		Touch( input, TouchPhase.Moved, 0f, 0f, 0.001f );
		Assert.Equal( PlayerSwipeId.Left, input.PlayerSwipeId );
		Touch( input, TouchPhase.Moved, 0f, -20f, 0.001f );
		Assert.Equal( PlayerSwipeId.Down, input.PlayerSwipeId );
		Assert.False( input.IsSwiping );
		Touch( input, TouchPhase.Moved, 0f, -20f );
		Touch( input, TouchPhase.Moved, 0f, -40f );
		Assert.Equal( PlayerSwipeId.Expiration, input.PlayerSwipeId );
		// Lifting the finger ends the swipe.
		Touch( input, TouchPhase.Ended, 0f, -40f );
		Assert.Equal( PlayerSwipeId.None, input.PlayerSwipeId );
		Engine.SetTouches();
		Engine.Frame();
		input.Tick( 1f / 30f );
		Assert.Equal( PlayerSwipeId.None, input.PlayerSwipeId );
	}

	// ---- Player

	[Fact]
	public void Player_LandsFromAJumpFallsIntoAPitSinksAndRisesOnContinue()
	{
		StartRun();
		Game.Execute( "tap 0.8 0.1" );
		Assert.True( PlayerAt.y > 0.3f );
		Game.Execute( "wait 1" );
		Assert.Equal( 0f, PlayerAt.y );

		// The ground under and just ahead of the giant drops to y -1: it falls onto it, cannot walk on
		// from below -0.5 and sinks.
		foreach( GameObject go in Engine.Objects.ToList() )
		{
			var so = go.GetComponent<ScrollObject>();
			if( so == null || !go.activeInHierarchy || ( so.Id != 1 && so.Id != 4 ) ) continue;
			var p = go.transform.localPosition;
			if( p.z > -1.5f && p.z < 3f ) go.transform.localPosition = new Vector3( p.x, -1f, p.z );
		}
		Frames( 10 );
		Assert.InRange( PlayerAt.y, -1.5f, -1f );
		Game.Execute( "wait 3" );
		Assert.True( PlayerAt.y < -2f );
		Assert.Contains( "\nAdMovie: button", Game.Execute( "show" ) );
		Game.Execute( "wait 4" );
		Assert.Equal( -5f, PlayerAt.y );

		Game.Execute( "click AdMovie" );
		Game.Execute( "wait 10" );
		Assert.Equal( 0f, PlayerAt.y );
		double distance = Model.Distance;
		Game.Execute( "wait 1" );
		Assert.True( Model.Distance > distance );
	}

	// ---- field objects

	[Fact]
	public void FieldObjects_HurtOnlyWhenNotBlinkingAndLeaveTheScreenToThePool()
	{
		StartRun();
		Game.Execute( "toggle NoDamage" );
		var body = Player.GetComponentInChildren<SkinnedMeshRenderer>();

		// Blinking: the body shows every other frame and obstacles pass through harmlessly.
		Model.ApplyBlinking( 1f );
		var obstacle = Place( 103, 0.2f );
		float hp = Model.CurrentHp;
		var shown = new List<bool>();
		for( int i = 0; i < 6; i++ ) { Engine.Frame(); shown.Add( body.enabled ); }
		Assert.Contains( true, shown );
		Assert.Contains( false, shown );
		Assert.False( Smashed( obstacle ) );
		Game.Execute( "wait 1.2" );
		Assert.True( body.enabled );
		Assert.False( Player.IsInvincible );
		Assert.True( Model.CurrentHp > hp - 30f );

		// Not blinking: an obstacle hits for its master value and starts the blinking.
		obstacle = Place( 103, 0.2f );
		hp = Model.CurrentHp;
		Frames( 3 );
		Assert.True( Smashed( obstacle ) );
		Assert.InRange( hp - Model.CurrentHp, 30f, 31f );
		Assert.True( Player.IsInvincible );

		// A building is smashed while blinking too, and scores once however long it touches.
		int score = Model.Score;
		var building = Place( 200, 0.2f );
		Frames( 4 );
		Assert.True( Smashed( building ) );
		Assert.Equal( score + 10, Model.Score );

		// Past the screen's edge behind the giant, it goes back to the pool.
		float z = 0f;
		for( int i = 0; i < 300 && building.gameObject.activeSelf; i++ ) { z = building.transform.localPosition.z; Engine.Frame(); }
		Assert.True( z < -8f );
		Assert.False( building.gameObject.activeSelf );
		Assert.Equal( "Pool", building.transform.parent.name );
	}

	[Fact]
	public void Missiles_WaitLockedUntilTheirLauncherLetsThemGo()
	{
		StartRun();
		// Launcher 131 lets its missile go when it comes within 6; launcher 130 when the giant is in line within 8.
		var near = (ScrollObj130)Place( 131, 14f, 2.5f );
		var nearMissile = Place( 121, 15f, 2.5f );
		near.SetMissile( (ScrollObj121)nearMissile );
		var aside = (ScrollObj131)Place( 130, 12f, -2.5f );
		var asideMissile = Place( 121, 13f, -2.5f );
		aside.SetMissile( (ScrollObj121)asideMissile );
		Frames( 3 );

		Func<ScrollObject, ScrollObject, float> gap = ( a, b ) => b.transform.localPosition.z - a.transform.localPosition.z;
		while( near.transform.localPosition.z >= 6.5f ) Engine.Frame();
		Assert.Equal( 1f, gap( near, nearMissile ), 2 );
		Frames( 10 );
		Assert.True( gap( near, nearMissile ) < 0.5f );
		Assert.Equal( 1f, gap( aside, asideMissile ), 2 );
		while( aside.transform.localPosition.z > 0f ) Engine.Frame();
		Assert.Equal( 1f, gap( aside, asideMissile ), 2 );
	}

	// ---- ResultPanel

	[Fact]
	public void Result_CountsUpDigitByDigitAddsTheDistanceBonusAndLevelsUp()
	{
		StartRun();
		GameData.SaveData.Exp = 5;
		long coinsBefore = GameData.SaveData.Coins;
		Game.Execute( "toggle NoDamage" );
		Model.ApplyDamage( Model.MaxHp );
		Game.Execute( "wait 2" );
		// 2,050 m reached: bonus 500 score (over 200 for 1,000 m) and 50 coins.
		Model.Distance = 50 + 205;
		Model.ApplyAddScore( 1234 - Model.Score );
		int coins = Model.Coins;
		Game.Execute( "click Exit" );

		var scoreLabel = Find( "ResultScore" ).GetComponent<Text>();
		var steps = new List<string>();
		bool lvUp = false, bonusShown = false;
		for( int i = 0; i < 3000 && !Find( "Buttons" ).activeInHierarchy; i++ )
		{
			Engine.Frame();
			if( scoreLabel.text != "" && ( steps.Count == 0 || steps[steps.Count - 1] != scoreLabel.text ) ) steps.Add( scoreLabel.text );
			lvUp |= Find( "LvUp" ).activeInHierarchy;
			bonusShown |= Find( "ScoreBonus" ).activeInHierarchy && Find( "ScoreBonusValue" ).GetComponent<Text>().text == "500";
		}
		Assert.Equal( new[] { "0", "1", "2", "3", "4", "14", "24", "34", "134", "234", "1,234" }, steps );
		Assert.True( bonusShown );
		Assert.Equal( 1734, Find( "TotalScore" ).GetComponent<UGuiNumber>().Value );
		Assert.Equal( coins + 50, Find( "TotalCoins" ).GetComponent<UGuiNumber>().Value );
		Assert.Equal( coinsBefore + coins + 50, GameData.SaveData.Coins );

		// EXP 5 + (1,234 + 500 + 99) / 100 = 23: past level 2 (10), short of level 3 (30).
		Assert.True( lvUp );
		Assert.Equal( 23, GameData.SaveData.Exp );
		Assert.Equal( 2, Find( "ResultLv" ).GetComponent<UGuiNumber>().Value );
		Assert.Equal( 0.65f, Find( "ExpBar" ).transform.localScale.x, 3 );
	}

	// ---- HpBar

	static float Fill()
	{
		string line = Game.Execute( "show" ).Split( '\n' ).First( l => l.StartsWith( "HpBar: hp " ) );
		return float.Parse( line.Substring( 10 ), System.Globalization.CultureInfo.InvariantCulture );
	}

	[Fact]
	public void HpBar_FallsFastAndRisesSlowlyToTheHp()
	{
		StartRun();
		Game.Execute( "click EnterSetting" );
		Game.Execute( "wait 1" );
		Assert.Equal( 1f, Fill() );

		Model.ApplyAddHp( -Model.MaxHp / 2 );
		Frames( 5 );
		float fell = 1f - Fill();
		Assert.InRange( fell, 0.05f, 0.45f );
		Game.Execute( "wait 2" );
		Assert.Equal( 0.5f, Fill() );

		Model.ApplyRecover( Model.MaxHp / 4 );
		Frames( 5 );
		float rose = Fill() - 0.5f;
		Assert.InRange( rose, 0.01f, 0.24f );
		Assert.InRange( fell / rose, 1.5f, 2.5f );
		Game.Execute( "wait 3" );
		Assert.Equal( 0.75f, Fill() );
	}

	// ---- UGuiNumber and UGuiText

	[Fact]
	public void Number_WritesItsValueAndLaysTheCharactersOut()
	{
		UGuiNumber number = null;
		Engine.Reset();
		Engine.Build( () => number = Host.Build.Number( "Number", null ) );
		Host.Build.Set( number, "_margine", 2f );
		Func<List<float>> xs = () => number.transform.Cast<Transform>().Where( t => t.gameObject.activeSelf ).Select( t => t.localPosition.x ).ToList();

		number.Alignment = SpriteTextAlignment.Center;
		number.Value = -12;
		Engine.Frame();
		Assert.Equal( "-12", number.Buffer.ToString() );
		Assert.Equal( new[] { -26f, -8f, 10f }, xs() );

		number.Alignment = SpriteTextAlignment.Right;
		number.Value = 7;
		Engine.Frame();
		Assert.Equal( "7", number.Buffer.ToString() );
		Assert.Equal( new[] { -16f }, xs() );
		Assert.Equal( 3, number.transform.Cast<Transform>().Count() );

		number.Alignment = SpriteTextAlignment.Left;
		number.Value = 4567;
		Engine.Frame();
		Assert.Equal( new[] { 0f, 18f, 36f, 54f }, xs() );

		number.MaxValue = 999;
		number.Value = 5000;
		Engine.Frame();
		Assert.Equal( "999", number.Buffer.ToString() );
	}
}
