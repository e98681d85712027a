// The boot: the persistent objects under one SingletonRoot, and the save slots they write and read back.
using System;
using System.IO;
using Giant.DataModel;
using TELSALIA.Foundation;
using UnityEngine;
using Xunit;

namespace Giant.Tests
{
	public class BootTests
	{
		[Fact]
		public void FirstStartWritesBothSlotsAndTheSecondLoadsThem()
		{
			string folder = Path.Combine( Path.GetTempPath(), "GiantBootTests", Guid.NewGuid().ToString( "N" ) );
			Host.Game.Start( folder );
			Assert.True( File.Exists( Path.Combine( folder, "savedata0.bytes" ) ) );
			Assert.True( File.Exists( Path.Combine( folder, "savedata1.bytes" ) ) );
			Assert.NotNull( GameData.Instance.transform.parent.GetComponent<SingletonRoot>() );
			Assert.Equal( 30, GameData.ExpToLv( 99999 ) );

			GameData.SaveData.Coins = 4321;
			GameData.SaveDataManager.Save();
			Host.Game.Start( folder );
			Assert.Equal( 4321, GameData.SaveData.Coins );
		}
	}
}
