// The rules that read the master data and the field strips of data/, through the masters
// and the Runner scene that Game.Start loads from there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Host;
using Giant.Common;
using Giant.DataModel;
using Giant.MasterData;
using Giant.Scene.Runner;

public class DataTests : IDisposable
{
	readonly string _folder = Path.Combine( Path.GetTempPath(), "giant-data-" + Guid.NewGuid().ToString( "N" ) );

	public void Dispose()
	{
		if( Directory.Exists( _folder ) ) Directory.Delete( _folder, true );
	}

	// A fresh save on the title; the title has granted the first dated trophy (40) on its own.
	void Start( int seed = 1 )
	{
		UnityEngine.Random.InitState( seed );
		Game.Start( _folder );
		Game.Execute( "wait 1" );
	}

	static TheModel Model { get { return UnityEngine.Object.FindObjectOfType<TheModel>(); } }

	// ---- GameData

	[Fact]
	public void ExpToLv_TakesTheHighestLevelReachedWhateverTheOrderAndHpFollowsIt()
	{
		Start();
		for( int pass = 0; pass < 2; pass++ )
		{
			// Lv 1 from 0, lv 2 from 10, lv 30 from 4,350; below every threshold no level and no HP.
			Assert.Equal( 1, GameData.ExpToLv( 9 ) );
			Assert.Equal( 2, GameData.ExpToLv( 10 ) );
			Assert.Equal( 29, GameData.ExpToLv( 4349 ) );
			Assert.Equal( 30, GameData.ExpToLv( 4350 ) );
			Assert.Equal( -1, GameData.ExpToLv( -1 ) );
			Assert.Equal( 310, GameData.ExpToHp( 29 ) );
			Assert.Equal( 590, GameData.ExpToHp( 5000 ) );
			Assert.Equal( 0, GameData.ExpToHp( -1 ) );
			GameData.LvMaster.Records.Reverse();
		}
	}

	[Fact]
	public void GetLocalizedText_GivesTheTextOfAnIdOrTheIdItself()
	{
		Start();
		Assert.Equal( "Giant No.01, the stone giant.＠It hums while marching.", GameData.GetLocalizedText( "TEXT_ID_DESC_UNIT_01", "" ) );
		Assert.Equal( "TEXT_ID_NOWHERE", GameData.GetLocalizedText( "TEXT_ID_NOWHERE", "" ) );
	}

	// The masters no other test reads through their callers: the level master gives the giant's HP, the running
	// master the difficulty and speed at a distance, the terrain master what a field object is worth.
	// (Strips: Course_...; trophies: CheckAchieved_...; text, units and bonus: RunnerTests, ScenesTests, RulesTests.)
	[Fact]
	public void Masters_LvRunningAndTerrainReachTheRunner()
	{
		Start();
		Assert.Equal( 300f, Model.MaxHp );

		// 7,000 m lies between the 6,000 m (x1.3) and 9,000 m (x1.4, difficulty 3) records.
		Model.Distance = 50 + 700;
		Engine.Frame();
		Assert.Equal( 3, Model.Difficulty );
		Assert.Equal( 1.3f + 0.1f / 3f, Model.ScrollRatio, 3 );

		Model.ApplyAddHp( -200f );
		var recovery = Model.ScrollController.AllocateObject( 110 );
		recovery.ApplyContact();
		recovery.OnUpdate( 0f );
		Assert.Equal( 100f + 150f, Model.CurrentHp );
	}

	// ---- RewardManager

	static void SetFigure( string figure, int value )
	{
		var save = GameData.SaveData;
		switch( figure )
		{
		case "Exp": save.Exp = value; break;
		case "Units": for( int id = 0; id < 64; id++ ) save.SetUnitObtain( id, id >= 1 && id <= value ? 1 : 0 ); break;
		case "TotalDistance": save.TotalDistance = value; break;
		case "ScoreInGame": save.ScoreInGame = value; break;
		case "DestructionInGame": save.DestructionInGame = value; break;
		case "TotalDestruction": save.TotalDestruction = value; break;
		}
	}

	// Each condition type, first reached at its threshold: level 3 (exp 30), 5 giants, 5,000 m in total,
	// a best score of 1,000, 20 smashed in one run, 500 smashed in total.
	[Theory]
	[InlineData( "Exp", 29, 30, 1 )]
	[InlineData( "Units", 4, 5, 7 )]
	[InlineData( "TotalDistance", 4999, 5000, 12 )]
	[InlineData( "ScoreInGame", 999, 1000, 16 )]
	[InlineData( "DestructionInGame", 19, 20, 20 )]
	[InlineData( "TotalDestruction", 499, 500, 23 )]
	public void CheckAchieved_GivesTheFirstTrophyWhoseConditionIsReached( string figure, int below, int reached, int trophy )
	{
		Start();
		var rewards = UnityEngine.Object.FindObjectOfType<RewardManager>();
		SetFigure( figure, below );
		Assert.Equal( -1, rewards.CheckAchieved() );
		SetFigure( figure, reached );
		Assert.Equal( trophy, rewards.CheckAchieved() );

		// Once granted it is passed over.
		GameData.SaveData.GiveReward( trophy );
		Assert.Equal( -1, rewards.CheckAchieved() );
	}

	[Fact]
	public void CheckAchieved_OpensADatedTrophyOnlyAtHomeAndOnlyFromItsDate()
	{
		Start();
		var rewards = UnityEngine.Object.FindObjectOfType<RewardManager>();
		Assert.True( GameData.SaveData.HasGrantedReward( 40 ) );
		Assert.Equal( -1, rewards.CheckAchieved( false ) );
		Assert.Equal( 41, rewards.CheckAchieved( true ) );

		// Opening on 31 December 2999 (YYYYMMDD): not yet.
		GameData.TrophyMaster[41].ConditionValue = 29991231;
		Assert.Equal( 42, rewards.CheckAchieved( true ) );
	}

	// ---- FieldStrip

	[Fact]
	public void FieldStrip_GroupIsSheetLetterAndLengthClassAndCellsAreAddressedByRow()
	{
		var strips = Data.Strips();

		// File names begin with the group: 5-10 rows class 1, 11-15 class 2, 16-20 class 3, 21 and over class 4.
		foreach( var strip in strips )
		{
			Assert.Equal( strip.name.Substring( 0, 2 ), strip.GroupName );
		}
		Start();
		foreach( var record in GameData.StripMaster.Records )
		{
			foreach( var group in new[] { record.Strip1, record.Strip2, record.Strip3, record.Strip4 } )
			{
				Assert.Contains( strips, s => s.GroupName == group );
			}
		}

		// A row: ground, outside left, the seven parts, outside right. B1a: recovery 110 in row 4, part 3.
		var b1a = strips.Single( s => s.name == "B1a" );
		Assert.Equal( 1, b1a.RecoverCount );
		Assert.Equal( 2, strips.Single( s => s.name == "A2a" ).RecoverCount );
		Assert.Equal( 2, b1a.GetGroundId( 2 ) );
		Assert.Equal( 106, b1a.GetOutsideLeftId( 0 ) );
		Assert.Equal( 106, b1a.GetOutsideRightId( 4 ) );
		Assert.Equal( 103, b1a.GetPartsId( 1, 1 ) );
		Assert.Equal( 110, b1a.GetPartsId( 4, 3 ) );
		Assert.Equal( 110, b1a.GetCellWithIndex( b1a.PartsIndexAt( 4, 3 ) ) );
		b1a.SetCellWithIndex( b1a.PartsIndexAt( 5, 6 ), 108 );
		Assert.Equal( 108, b1a.GetPartsId( 5, 6 ) );
		Assert.Equal( 0, b1a.GetOutsideRightId( 5 ) );

		// Outside the strip: -1, and nothing is written.
		Assert.Equal( -1, b1a.GetGroundId( 6 ) );
		Assert.Equal( -1, b1a.GetGroundId( -1 ) );
		Assert.Equal( -1, b1a.GetPartsId( 0, 8 ) );
		Assert.Equal( -1, b1a.PartsIndexAt( 6, 0 ) );
		Assert.Equal( -1, b1a.GetCellWithIndex( -1 ) );
		b1a.SetPartsId( 6, 0, 200 );
		b1a.SetCellWithIndex( -1, 200 );
	}

	// ---- ScrollController

	// Rows 0-82 are laid out when the scene wakes and again when the title starts: one ground object
	// each, none made twice (a second one would wait in the pool).
	[Fact]
	public void Reset_LaysEachRowOfGroundOnce()
	{
		Start();
		var grounds = Engine.Objects.Select( go => go.GetComponent<ScrollObject>() ).Where( so => so != null && so.Id >= 1 && so.Id <= 4 ).ToList();
		Assert.Equal( 83, grounds.Count );
		Assert.Equal( 83, grounds.Select( so => Mathf.RoundToInt( so.transform.localPosition.z ) ).Distinct().Count() );
	}

	[Fact]
	public void GenerateFieldStrip_PlacesTheDrawnSetAfterRow10AndKeepsTheRequiredRecoveries()
	{
		Start();
		// Difficulty 1 draws only its second set (probability 1; the others 0): C1, B2, A3, D1, 40 rows in all.
		var sets = GameData.StripMaster.Records.Where( r => r.Difficulty == 1 ).ToList();
		foreach( var set in sets ) set.Probability = 0;
		sets[1].Probability = 1;
		sets[1].Strip1 = "C1"; sets[1].Strip2 = "B2"; sets[1].Strip3 = "A3"; sets[1].Strip4 = "D1";
		Assert.Equal( 1, Model.Difficulty );

		var buffer = ScriptableObject.CreateInstance<FieldStrip>();
		buffer.Length = 50;
		buffer.Width = 7;
		typeof( ScrollController ).GetMethod( "GenerateFieldStrip_", BindingFlags.NonPublic | BindingFlags.Instance )
			.Invoke( Model.ScrollController, new object[] { buffer, 1, 2 } );

		// Rows 0-9: plain ground with 20 buildings, none in rows 0-1 after an odd strip.
		int buildings = 0;
		for( int row = 0; row < 10; row++ )
		{
			Assert.Equal( 1, buffer.GetGroundId( row ) );
			Assert.Equal( 0, buffer.GetOutsideLeftId( row ) + buffer.GetOutsideRightId( row ) );
			for( int col = 0; col < 7; col++ )
			{
				int id = buffer.GetPartsId( row, col );
				if( id == 0 ) continue;
				Assert.True( row >= 2 && ( id >= 200 && id <= 205 || id >= 300 && id <= 305 || id >= 400 && id <= 406 ), "row " + row + ": " + id );
				buildings++;
			}
		}
		Assert.Equal( 20, buildings );

		// Rows 10-49: the four strips one after another; of their five recoveries two stay, the others
		// become a coin (111) or nothing (110).
		var strips = Data.Strips();
		int row0 = 10, kept = 0;
		foreach( string name in new[] { "C1", "B2", "A3", "D1" } )
		{
			var strip = strips.Single( s => s.name == name );
			for( int k = 0; k < strip.Length; k++, row0++ )
			{
				Assert.Equal( strip.GetGroundId( k ), buffer.GetGroundId( row0 ) );
				Assert.Equal( strip.GetOutsideLeftId( k ), buffer.GetOutsideLeftId( row0 ) );
				Assert.Equal( strip.GetOutsideRightId( k ), buffer.GetOutsideRightId( row0 ) );
				for( int col = 0; col < 7; col++ )
				{
					int id = strip.GetPartsId( k, col ), got = buffer.GetPartsId( row0, col );
					if( got == id && FieldStrip.IsRecoverId( id ) ) kept++;
					else Assert.Equal( id == 111 ? 108 : id == 110 ? 0 : id, got );
				}
			}
		}
		Assert.Equal( 50, row0 );
		Assert.Equal( 2, kept );
	}

	// The Runner scene's course from data/, scrolled at the title as a run scrolls it (the running master raising
	// the difficulty) to 12,000 m: every terrain id turns up, the distance marks included.
	[Fact]
	public void Course_FromTheDataReachesEveryTerrainId()
	{
		Start( 3 );
		var scroll = Model.ScrollController;
		scroll.SetEnable( true );
		var seen = new HashSet<int>();
		var difficulties = new HashSet<int>();
		while( Model.Distance < 50 + 1200 )
		{
			Engine.Frame();
			difficulties.Add( Model.Difficulty );
			foreach( Transform t in scroll.transform )
			{
				var so = t.GetComponent<ScrollObject>();
				if( so != null && t.gameObject.activeSelf ) seen.Add( so.Id );
			}
		}
		Assert.Equal( new[] { 1, 2, 3, 4 }, difficulties.OrderBy( d => d ) );
		var ids = new List<int> { 1, 2, 3, 4, 103, 106, 108, 109, 110, 111, 120, 121, 130, 131, 140 };
		ids.AddRange( Enumerable.Range( 100, 3 ) );
		ids.AddRange( Enumerable.Range( 160, 13 ) );
		ids.AddRange( Enumerable.Range( 200, 6 ) );
		ids.AddRange( Enumerable.Range( 300, 6 ) );
		ids.AddRange( Enumerable.Range( 400, 7 ) );
		Assert.Empty( ids.Except( seen ) );
	}
}
