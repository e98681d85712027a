/*
 * Owns the live SaveData and persists it to two alternating slot files under
 * Application.persistentDataPath. A save packs the object with MessagePack, takes an additive and
 * an XOR checksum of the packed bytes and encrypts them with AES-CBC under a fresh random IV. It
 * then writes the checksums, IV and ciphertext in a fixed binary layout. Save always writes the
 * slot not marked current in PlayerPrefs and moves the mark only on success. Load tries the marked
 * slot first, then the other, and copies the result into the existing object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using TELSALIA.Utility;

namespace Giant
{
namespace DataModel
{

public class SaveDataManager : MonoBehaviour
{
	[SerializeField]
	private SaveData _saveData = new SaveData();
	public SaveData SaveData { get { return _saveData; } }

	private static readonly string _encryptKey = "PLACEHOLDER_ENCRYPTION_KEY_32CHR";
	/// <summary>
	/// Sixteen characters from the alphanumeric set below encode to 16 UTF-8 bytes, the 128-bit
	/// block size the IV needs.
	/// </summary>
	private static readonly int _encryptPasswordLength = 16;
	private static readonly string _passwordChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
	private static readonly MsgPack.ObjectPacker _packer = new MsgPack.ObjectPacker();

	// 現在ロードしているスロット番号
	private int CurrentSlot
	{
		get
		{
			return PlayerPrefs.GetInt( "SaveDataSlot", 0 );
		}
		set
		{
			PlayerPrefs.SetInt( "SaveDataSlot", value );
			PlayerPrefs.Save();
		}
	}

	void Awake()
	{
		// セーブデータが無ければデフォルトデータで作成する
		// スロット方式なのでロードデータ・セーブデータを準備する
		// スロットが2つあるのは、セーブ中のトラブルに備えてバックアップを取る意味がある
		if ( !Load() )
		{
			// With a fresh slot mark of 0, the first call writes slot 1 and marks it, and the
			// second writes slot 0 and marks that, so both files hold the default data.
			Save();
			Save();
		}
	}

	// スロット番号からパス取得
	private string FilePathWithSlot_( int slot )
	{
		return Application.persistentDataPath + "/savedata" + slot.ToString() + ".bytes";
	}

	// 存在確認
	public bool Exists( string filePath )
	{
		return System.IO.File.Exists( filePath );
	}

	// プレイヤーデータへバイナリフォーマットで記録する(値がすべて正しくファイル書き込みされてても Trueで返る訳ではない)
	public bool Save( SaveData saveData, string filePath )
	{
		bool ret = false;
		
		// バージョンコントロール
		saveData.Version = SaveData.CurrentVersion;

		// エンコードをメモリストリームへ出力
		byte[] conData = _packer.Pack( saveData );

		// サムを先頭部に記録する	: チェックサム	: saveData
		// IV　次の 				: チェックサム	: IV
		// IV長 次の 				: 				: IV length
		// 暗号文が次に				: 				: CryptedData

		// サムを作る(中身に改変が無いかをロード時に気づくため。XorとAddの2つのサムを作る)
		int sum = 0;
		int xor = 0;
		// For example, packed bytes 0x01 and 0x03 give a sum of 4 and an xor of 2.
		for ( int i = 0; i < conData.Length; i++ )
		{
			sum += conData[ i ];
			xor ^= conData[ i ];
		}

		// エンコードデータの暗号化
		string b64iv;
		byte[] encryptData;
		EncryptAes( out encryptData, out b64iv, conData );	// AESでキーと乱数から生成したIVで暗号化

		// IVがBase64で返って来るのでbyte[]へ
		byte[] bytes = Encoding.UTF8.GetBytes( b64iv );

		// 意図したバイトフォーマットでファイル保存
		using ( var fs = new System.IO.FileStream( filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write ) )
		{
			using ( var bw = new System.IO.BinaryWriter( fs ) )
			{
				// Only a write sequence that completes returns true, and exceptions thrown while
				// writing are swallowed as false; opening the file sits outside the try, so a
				// failure there propagates.
				try
				{
					// Layout, with each int as little-endian 32 bits: sum, IV length, IV bytes,
					// xor, ciphertext length, ciphertext; Load reads the fields back in exactly
					// this order.
					bw.Write( sum );
					bw.Write( bytes.Length );
					bw.Write( bytes );
					bw.Write( xor );
					bw.Write( encryptData.Length );
					bw.Write( encryptData );
					ret = true;
				}
				catch ( Exception )
				{
				}
			}
		}

		// True
		return ret;
	}

	// 意図したバイトフォーマットで読み込んで 複合化してデシリアライズする
	// 
	public SaveData Load( string filePath )
	{
		// 存在確認
		if ( !Exists( filePath ) )
		{
			return null;
		}

		// データ読み出し
		SaveData ret = null;
		byte[] iv = null;
		byte[] enc = null;
		int sumA = 0;
		int sumB = 0;
		using ( var fs = new System.IO.FileStream( filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
		{
			using ( var br = new System.IO.BinaryReader( fs ) )
			{
				try
				{
					sumA = br.ReadInt32();
					int length = br.ReadInt32();
					iv = br.ReadBytes( length );
					// ReadBytes returns fewer bytes when the file is truncated; a short read nulls
					// the field, so the load fails instead of decrypting partial data.
					if ( iv.Length != length )
					{
						iv = null;
					}
					sumB = br.ReadInt32();
					length = br.ReadInt32();
					enc = br.ReadBytes( length );
					if ( enc.Length != length )
					{
						enc = null;
					}
				}
				catch ( Exception )
				{
					iv = null;
					enc = null;
				}
			}
		}

		if ( ( iv != null ) && ( enc != null ) )
		{
			// 暗号化データの複合化
			byte[] dec = null;
			string b64iv = System.Text.Encoding.UTF8.GetString( iv );
			DecryptAes( out dec, b64iv, enc );

			// サムチェック(中身の改ざん確認。サムが一致しなければロード失敗とする)
			int sum = 0;
			int xor = 0;
			// The decrypted buffer is as long as the ciphertext, padding included, and zero
			// padding adds only zero bytes, which change neither sum nor xor. For example, 37
			// packed bytes are padded to 48, and the 11 extra zeros leave both checksums matching.
			for ( int i = 0; i < dec.Length; i++ )
			{
				sum += dec[ i ];
				xor ^= dec[ i ];
			}
			
			if ( ( sum != sumA ) || ( xor != sumB ) )
			{
				// 改ざんがある疑いがあるのでロード失敗
				return null;
			}

			// デシリアライズ
			try
			{
				ret = _packer.Unpack<Giant.DataModel.SaveData>( dec );
			}
			catch ( System.FormatException )
			{
				return null;
			}

			// バージョンと一致しているか
			if ( ret.Version != SaveData.CurrentVersion )
			{
				// 古いバージョンと新しいバージョンは互換性無いので、新しくゲームを開始してください
				return null;
			}
		}
		return ret;
	}

	// このGameObject内のプレイヤーデータを作成する
	public bool Save()
	{
		// セーブデータ上書きせず、違うスロットに作成する前に、現在のスロット番号を記録で保存する
		int nextSlot = CurrentSlot ^ 0x01;

		// ファイル出力
		bool ret = Save( _saveData, FilePathWithSlot_( nextSlot ) );

		// セーブに成功したら、次のスロットに移す
		if ( ret )
		{
			// The slot just written becomes current only after a successful write, so a failed
			// save leaves the previous file and its mark untouched; XOR with 1 alternates between
			// 0 and 1.
			CurrentSlot = nextSlot;
		}
		
		// ここは ret を返す
		return ret;
	}

	//　このGameObject内のプレイヤーデータをロード
	public bool Load()
	{
		// 指定スロットの読み出し
		int currentSlot = CurrentSlot;
		SaveData saveData = Load( FilePathWithSlot_( currentSlot ) );
		
		// 成功したらリターン
		if ( saveData != null )
		{
			// CopyTo fills the existing object instead of replacing it, so references to SaveData
			// held elsewhere stay valid.
			saveData.CopyTo( _saveData );
			return true;
		}

		// 次のスロットの読み出し(現在のスロット番号が壊れてるかもしれないので2つ調べる)
		currentSlot ^= 0x01;
		// Reached when the marked slot is missing, unreadable, fails its checksums or carries
		// another version; the mark itself is not changed here.
		saveData = Load( FilePathWithSlot_( currentSlot ) );
		
		// 成功したらリターン
		if ( saveData != null )
		{
			saveData.CopyTo( _saveData );
			return true;
		}

		// 2つともだめだったらエラー
		return false;
	}

	public void Test()
	{
		// 値のセット
		_saveData.Exp = 1;
		_saveData.Coins = 2;
		_saveData.TotalScore = 11;
		_saveData.ScoreInGame = 12;
		_saveData.TotalDistance = 101;
		_saveData.TotalDestruction = 1001;
		_saveData.DestructionInGame= 1002;
		_saveData.UnitLineUpFlags = 0x075bcd15;
		for ( int i = 1; i < _saveData.UnitObtainCount.Length; i++ )
		{
			_saveData.SetUnitObtain( i, i );
		}
		_saveData.RewardDoneFlags = 543212345;

		Save();
		
		Load();

		_saveData.Dump();
	}

	// キーと乱数から生成したIVを使ってエンコード
	public static void EncryptAes( out byte[] dst, out string iv, byte[] src )
	{
		// 暗号化キーは固定なので、IVを乱数生成してランダム化する
		iv = CreatePassword( _encryptPasswordLength );

		// The IV is a new random string on every save and is stored next to the ciphertext,
		// because decryption needs the same one.
		dst = null;
		using ( var rm = new RijndaelManaged() )
		{
			// PaddingをPKCS7に指定しているが、Unity4兼のため、Zerosを使用する
			rm.Padding = PaddingMode.Zeros;
			// CBC
			rm.Mode = CipherMode.CBC;
			// 鍵長（bit）
			rm.KeySize = 256;
			// ブロック長（bit）
			rm.BlockSize = 128;
			// 対象keyをUTF8でByte配列に変換
			byte[] keyByte = System.Text.Encoding.UTF8.GetBytes( _encryptKey );
			// 対象IVをUTF8でByte配列に変換
			byte[] ivByte = System.Text.Encoding.UTF8.GetBytes( iv );

			using ( var ictE = rm.CreateEncryptor( keyByte, ivByte ) )
			{
				using ( var msEn = new System.IO.MemoryStream() )
				{
					using ( var csEn = new CryptoStream( msEn, ictE, CryptoStreamMode.Write ) )
					{
						csEn.Write( src, 0, src.Length );
						// FlushFinalBlock pads and emits the last block, so the bytes taken from
						// the memory stream include the tail.
						csEn.FlushFinalBlock();
						dst = msEn.ToArray();
					}
				}
			}
		}
	}

	// キーと乱数から生成したIVを使ってデコード
	public static void DecryptAes( out byte[] dst, string iv, byte[] src )
	{
		// Sized to the ciphertext because, with zero padding, the decrypted output is exactly that
		// long.
		dst = new byte[ src.Length ];
		
		using ( var rm = new RijndaelManaged() )
		{
			// PaddingをPKCS7に指定しているが、Unity4兼のため、Zerosを使用する
			rm.Padding = PaddingMode.Zeros;
			// CBC
			rm.Mode = CipherMode.CBC;
			// 鍵長（bit）
			rm.KeySize = 256;
			// ブロック長（bit）
			rm.BlockSize = 128;
			// 対象keyをUTF8でByte配列に変換
			byte[] keyByte = System.Text.Encoding.UTF8.GetBytes( _encryptKey );
			// 対象IVをUTF8でByte配列に変換
			byte[] ivByte = System.Text.Encoding.UTF8.GetBytes( iv );

			using ( var ictE = rm.CreateDecryptor( keyByte, ivByte ) )
			{
				using ( var msEn = new System.IO.MemoryStream( src ) )
				{
					using ( var csDe = new CryptoStream( msEn, ictE, CryptoStreamMode.Read ) )
					{
						// デコードはここで完了す
						csDe.Read( dst, 0, dst.Length );
					}
				}
			}
		}
	}
	
	// 指定した文字数から生成されるランダムな文字列を作る
	public static string CreatePassword( int count )
	{
		StringBuilder ret = new StringBuilder( count );
		using ( var rng = new RNGCryptoServiceProvider() )
		{
			byte[] buffer = new byte[ 4 ];
			for ( int i = count - 1; i >= 0; i-- )
			{
				rng.GetBytes( buffer );
				// Four random bytes per character are reduced modulo the 62-character set to pick
				// one character.
				char c = _passwordChars[ (int)( BitConverter.ToUInt32( buffer, 0 ) % (uint)_passwordChars.Length ) ];
				ret.Append( c );
			}
		}
		return ret.ToString();
	}
}

} // namespace DataModel

} // namespace Giant
