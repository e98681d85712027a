// The persistent objects, made once as the game's first scene holds them: one SingletonRoot keeping its children (the singletons) over loads.
using UnityEngine;
using TELSALIA.Foundation;
using TELSALIA.Media;
using TELSALIA.Process;
using Giant.Ad;
using Giant.Common;
using Giant.DataModel;
using Giant.MasterData;

namespace Host
{
	public static class Boot
	{
		// Every clip name the code plays.
		static readonly string[] Sounds = { "SE_01", "SE_02", "SE_03", "SE_04", "SE_05", "SE_06", "SE_07", "SE_08", "SE_09", "SE_10",
			"SE_SYS_01", "SE_SYS_02", "SE_SYS_03", "SE_SYS_04", "SE_SYS_05", "SE_SYS_06", "SE_GACHA" };
		static readonly string[] Musics = { "BGM_01" };
		/// <summary>
		/// Entries per unit array: ids 0 to 30, where id 0 is the empty "None" unit and ids 1 to 30
		/// are giants.
		/// </summary>
		const int Units = 31;

		/// <summary>
		/// Run once through Engine.Build from Game.Start, before any scene is registered or loaded,
		/// so every scene builder can read the GameData masters set here. The root comes first
		/// because each Singleton call parents under it.
		/// </summary>
		public static void Build()
		{
			var root = Host.Build.Obj<SingletonRoot>( "SingletonRoot" ).transform;
			Singleton<Director>( "Director", root );

			var gameData = Singleton<GameData>( "GameData", root );
			// Every field below is set by name through Build.Set, so a renamed field in GameData
			// throws MissingFieldException here at boot.
			Host.Build.Set( gameData, "_saveDataManager", gameData.gameObject.AddComponent<SaveDataManager>() );
			Host.Build.Set( gameData, "_textMaster", Data.Master<GiantTextMaster>( "GiantTextMaster" ) );
			Host.Build.Set( gameData, "_lvMaster", Data.Master<GiantLvMaster>( "GiantLvMaster" ) );
			Host.Build.Set( gameData, "_unitMaster", Data.Master<GiantUnitMaster>( "GiantUnitMaster" ) );
			Host.Build.Set( gameData, "_terrainMaster", Data.Master<GiantTerrainMaster>( "GiantTerrainMaster" ) );
			Host.Build.Set( gameData, "_stripMaster", Data.Master<GiantStripMaster>( "GiantStripMaster" ) );
			Host.Build.Set( gameData, "_runningMaster", Data.Master<GiantRunningMaster>( "GiantRunningMaster" ) );
			Host.Build.Set( gameData, "_bonusMaster", Data.Master<GiantBonusMaster>( "GiantBonusMaster" ) );
			// Held in a local as well, since its records supply the reward icon keys further down.
			var trophies = Data.Master<GiantTrophyMaster>( "GiantTrophyMaster" );
			Host.Build.Set( gameData, "_trophyMaster", trophies );

			var prefabs = new GameObject[Units];
			var names = new Sprite[Units];
			var icons = new Sprite[Units];
			for( int id = 0; id < Units; id++ )
			{
				// The "00" format pads ids to two digits: id 7 gives Giant07, UnitName07 and
				// UnitIcon07; id 0 gets the None prefab but still UnitName00 and UnitIcon00.
				prefabs[id] = Unit( id == 0 ? "None" : "Giant" + id.ToString( "00" ) );
				names[id] = Host.Build.Sprite( "UnitName" + id.ToString( "00" ) );
				icons[id] = Host.Build.Sprite( "UnitIcon" + id.ToString( "00" ) );
			}
			Host.Build.Set( gameData, "_unitPrefabs", prefabs );
			Host.Build.Set( gameData, "_unitNames", names );
			Host.Build.Set( gameData, "_unitIcons", icons );

			var rewardIcons = new SpriteMap();
			// Each trophy contributes up to two icon keys; null or empty keys are skipped, so only
			// named keys get a blank sprite.
			foreach( var trophy in trophies.Records )
			{
				foreach( string key in new[] { trophy.RewardIcon0, trophy.RewardIcon1 } )
				{
					if( !string.IsNullOrEmpty( key ) ) rewardIcons.Add( key, Host.Build.Sprite( key ) );
				}
			}
			Host.Build.Set( gameData, "_rewardIcons", rewardIcons );

			// Both managers get maps of empty clips from Build.Clip, holding only the names listed
			// in Sounds and Musics.
			Host.Build.Set( Singleton<SoundManager>( "SoundManager", root ), "_audioClipMap", Clips( Sounds ) );
			Host.Build.Set( Singleton<MusicManager>( "MusicManager", root ), "_audioClipMap", Clips( Musics ) );

			var transition = Singleton<TransitionController>( "TransitionController", root );
			var fade = Host.Build.Obj<TransitionFade>( "TransitionFade", transition.transform );
			// Two materials, Alpha then CutOut, and the fade is the only entry in the controller's
			// behaviour list.
			Host.Build.Set( fade, "_materials", new[] { new Material( Shader.Find( "Transition/Alpha" ) ), new Material( Shader.Find( "Transition/CutOut" ) ) } );
			Host.Build.Set( transition, "_behaviours", new MonoBehaviour[] { fade } );

			var ad = Singleton<AdController>( "AdController", root );
			Host.Build.Set( ad, "_movie", ad.gameObject.AddComponent<AdfurikunMovieRewardUtility>() );
			Host.Build.Set( ad, "_inter", ad.gameObject.AddComponent<AdfurikunUtility>() );

			Singleton<IGAWorksSDK>( "IGAWorksSDK", root );
			Singleton<LeaderBoard>( "LeaderBoard", root );
		}

		// A child of the root: the root is the owner that keeps them all.
		static T Singleton<T>( string name, Transform root ) where T : MonoBehaviour
		{
			// Made under root with the given name, then _isOwner cleared before the caller sets
			// any other field.
			var c = Host.Build.Obj<T>( name, root );
			Host.Build.Set( c, "_isOwner", false );
			return c;
		}

		// A giant's prefab: body with its animator, and a skinned mesh below.
		static GameObject Unit( string name )
		{
			var unit = Host.Build.Obj( name );
			unit.AddComponent<Animator>();
			unit.AddComponent<GiantBody>();
			var mesh = Host.Build.Obj<SkinnedMeshRenderer>( "Mesh", unit.transform );
			mesh.sharedMaterials = new[] { new Material( Shader.Find( "Giant/Toon" ) ) };
			// Passed through Build.Asset, which calls Engine.MarkAsset, before being stored as one
			// of GameData's unit prefabs.
			return Host.Build.Asset( unit );
		}

		static AudioClipMap Clips( string[] names )
		{
			var map = new AudioClipMap();
			// One entry per name, added in array order, each with an empty clip of that name.
			foreach( string name in names ) map.Add( name, Host.Build.Clip( name ) );
			return map;
		}
	}
}
