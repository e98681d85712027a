// Saving: SaveDataManager's two slots in the persistent folder, and the MessagePack packing under them.
using System;
using System.IO;
using System.Text;
using Giant.DataModel;
using MsgPack;
using UnityEngine;
using Xunit;

namespace Giant.Tests
{
	public class SaveTests
	{
		/// <summary>
		/// Each instance gets its own folder under one shared parent directory.
		/// </summary>
		string _folder = Path.Combine( Path.GetTempPath(), "GiantSaveTests", Guid.NewGuid().ToString( "N" ) );

		// A manager woken on an empty folder, as the boot makes it.
		SaveDataManager Manager()
		{
			SaveDataManager manager = null;
			Engine.Reset();
			// The path has to be set before Build, because the manager reads the folder as it
			// wakes.
			Engine.SetPersistentDataPath( _folder );
			Engine.Build( () => manager = Host.Build.Obj<SaveDataManager>( "SaveDataManager" ) );
			return manager;
		}

		string Slot( int n )
		{
			// Slots are named savedata0.bytes and savedata1.bytes.
			return Path.Combine( _folder, "savedata" + n + ".bytes" );
		}

		// A slot file in the manager's layout: sum, IV, xor, AES ciphertext of the packed data.
		static void WriteSlot( string path, SaveData data )
		{
			byte[] packed = new ObjectPacker().Pack( data );
			int sum = 0, xor = 0;
			// The checksums are taken over the packed bytes before encryption: bytes {1, 2, 3}
			// give sum 6 and xor 0.
			foreach( byte b in packed ) { sum += b; xor ^= b; }
			byte[] enc;
			string iv;
			SaveDataManager.EncryptAes( out enc, out iv, packed );
			byte[] ivBytes = Encoding.UTF8.GetBytes( iv );
			using( var w = new BinaryWriter( File.Create( path ) ) )
			{
				// BinaryWriter writes each int as four little-endian bytes, and the IV is written
				// as its UTF-8 string bytes, prefixed by their count.
				w.Write( sum ); w.Write( ivBytes.Length ); w.Write( ivBytes ); w.Write( xor ); w.Write( enc.Length ); w.Write( enc );
			}
		}

		[Fact]
		public void SavedSlotLoadsBackIntoTheLiveData()
		{
			var manager = Manager();
			SaveData live = manager.SaveData;
			live.Coins = 321;
			live.Exp = 1500;
			live.SetUnitObtain( 5, 3 );
			// Setting both the top bit and the bottom bit checks that all 64 bits survive the
			// round trip.
			live.RewardDoneFlags = 0x8000000000000001UL;
			Assert.True( manager.Save() );

			live.Coins = 0;
			live.Exp = 0;
			live.SetUnitObtain( 5, 0 );
			live.RewardDoneFlags = 0;
			Assert.True( manager.Load() );

			// Load fills the existing SaveData object instead of replacing it.
			Assert.Same( live, manager.SaveData );
			Assert.Equal( 321, live.Coins );
			Assert.Equal( 1500, live.Exp );
			Assert.Equal( 3, live.UnitObtainCount[5] );
			Assert.Equal( 0x8000000000000001UL, live.RewardDoneFlags );
		}

		[Fact]
		public void ChangedByteAndOtherVersionAreRejectedAndTheOtherSlotServes()
		{
			var manager = Manager();
			manager.SaveData.Coins = 5;
			manager.Save();		// slot 1
			manager.SaveData.Coins = 7;
			manager.Save();		// slot 0, now current

			byte[] bytes = File.ReadAllBytes( Slot( 0 ) );
			// XOR with 0x5a changes the last ciphertext byte, so that slot must fail to load.
			bytes[bytes.Length - 1] ^= 0x5a;
			File.WriteAllBytes( Slot( 0 ), bytes );
			Assert.Null( manager.Load( Slot( 0 ) ) );
			manager.SaveData.Coins = 0;
			// With slot 0 rejected, Load falls back to slot 1, which holds Coins 5.
			Assert.True( manager.Load() );
			Assert.Equal( 5, manager.SaveData.Coins );

			var data = new SaveData();
			data.Version = SaveData.CurrentVersion;
			WriteSlot( Slot( 1 ), data );
			Assert.NotNull( manager.Load( Slot( 1 ) ) );
			data.Version = SaveData.CurrentVersion - 1;
			WriteSlot( Slot( 1 ), data );
			// A slot from any version other than the current one is refused.
			Assert.Null( manager.Load( Slot( 1 ) ) );

			// Both slots are now unusable, so Load reports false and leaves the live data as it
			// was.
			Assert.False( manager.Load() );
			Assert.Equal( 5, manager.SaveData.Coins );
		}

		[Fact]
		public void PackerRoundTripsFieldsAndRejectsMalformedData()
		{
			var packer = new ObjectPacker();
			var data = new SaveData();
			data.Version = 9;
			data.PlayerId = 12;
			data.TotalScore = 123456789;
			data.UnitLineUpFlags = 0x5UL;
			// Index 63 exercises the highest unit slot the packer must carry.
			data.SetUnitObtain( 63, 99 );
			byte[] packed = packer.Pack( data );

			// AES zero padding follows the map on load.
			byte[] padded = new byte[packed.Length + 11];
			// Eleven zero bytes follow the map; Unpack reads one map and ignores the trailing
			// zeros.
			packed.CopyTo( padded, 0 );
			SaveData back = packer.Unpack<SaveData>( padded );
			Assert.Equal( data.DumpString(), back.DumpString() );

			// Half the bytes cut the map off partway through.
			Assert.Throws<FormatException>( () => packer.Unpack<SaveData>( packed.AsSpan( 0, packed.Length / 2 ).ToArray() ) );
			// 0xc1 is the one byte value the MessagePack format never uses.
			Assert.Throws<FormatException>( () => packer.Unpack<SaveData>( new byte[] { 0xc1, 0x00 } ) );
		}
	}
}
