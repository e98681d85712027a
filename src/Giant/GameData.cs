/*
 * Keeps one persistent GameData instance that the rest of the game reaches through static
 * accessors. Those accessors cover the SaveDataManager and its SaveData, the master data assets
 * cast to their concrete types, unit prefabs and sprites, and reward icons. The sound and debug
 * switches live in fields that are written back to PlayerPrefs on every set. PushArgv and PullArgv
 * hand one-shot values between scenes through a shared dictionary. ExpToLv and ExpToHp turn
 * experience into a level and HP by reading LvMaster.
 */
using System.Collections.Generic;
using UnityEngine;
using Giant.MasterData;
using TELSALIA.Utility;
using TELSALIA.Foundation;

namespace Giant
{
namespace DataModel
{

public class GameData : Singleton<GameData>
{

	[SerializeField]
	private SaveDataManager _saveDataManager = null;

	// マスターデータ
	[SerializeField]
	private ScriptableObject _textMaster = null;
	[SerializeField]
	private ScriptableObject _lvMaster = null;
	[SerializeField]
	private ScriptableObject _unitMaster = null;
	[SerializeField]
	private ScriptableObject _terrainMaster = null;
	[SerializeField]
	private ScriptableObject _stripMaster = null;
	[SerializeField]
	private ScriptableObject _runningMaster = null;
	[SerializeField]
	private ScriptableObject _trophyMaster = null;
	[SerializeField]
	private ScriptableObject _bonusMaster = null;

	// Debugスイッチ
	[SerializeField]
	private bool _soundEnabled = true;
	[SerializeField]
	private bool _debugEnabled = false;

	// 怪獣プレファブ
	[SerializeField]
	private GameObject[] _unitPrefabs;
	[SerializeField]
	private Sprite[] _unitNames;
	[SerializeField]
	private Sprite[] _unitIcons;

	// イベント参加報酬画像用のスプライトマップ
	[SerializeField]
	private SpriteMap _rewardIcons = new SpriteMap();

	// 画面遷移時にデータを引き渡したい場合の一時データ
	// dictionaryはシリアライズされない
	private Dictionary<string, object> _argv = new Dictionary<string, object>();

	// セーブデータ アクセサ
	public static SaveDataManager SaveDataManager { get { return Instance._saveDataManager; } }
	/// <summary>
	/// Returns the manager's live SaveData object; SaveDataManager.Load copies into that object
	/// rather than replacing it, so a reference taken here stays current.
	/// </summary>
	public static SaveData SaveData { get { return Instance._saveDataManager.SaveData; } }
	
	// マスターデータ アクセサ
	public static GiantTextMaster TextMaster { get { return Instance._textMaster as GiantTextMaster; } }
	public static GiantLvMaster LvMaster { get { return Instance._lvMaster as GiantLvMaster; } }
	public static GiantUnitMaster UnitMaster { get { return Instance._unitMaster as GiantUnitMaster; } }
	public static GiantTerrainMaster TerrainMaster { get { return Instance._terrainMaster as GiantTerrainMaster; } }
	public static GiantStripMaster StripMaster { get { return Instance._stripMaster as GiantStripMaster; } }
	public static GiantRunningMaster RunningMaster { get { return Instance._runningMaster as GiantRunningMaster; } }
	public static GiantTrophyMaster TrophyMaster { get { return Instance._trophyMaster as GiantTrophyMaster; } }
	public static GiantBonusMaster BonusMaster { get { return Instance._bonusMaster as GiantBonusMaster; } }
	
	// Debugスイッチのアクセサ
	public static bool SoundEnabled
	{
		get { return Instance._soundEnabled; }
		set {
			Instance._soundEnabled = value;
			// Stored as 1 or 0 and saved at once, so the choice is read back by Awake after a
			// restart.
			PlayerPrefs.SetInt("SoundSwitch", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public static bool DebugEnabled
	{
		get { return Instance._debugEnabled; }
		set {
			Instance._debugEnabled = value;
			PlayerPrefs.SetInt("DebugSwitch", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	// 怪獣プレファブのアクセサ(インデックスは怪獣IDを意味するため、先頭にNoneを入れて調整済み)
	public static GameObject[] UnitPrefabs { get { return Instance._unitPrefabs; } }
	public static Sprite[] UnitNames { get { return Instance._unitNames; } }
	public static Sprite[] UnitIcons { get { return Instance._unitIcons; } }

	// イベント参加報酬画像用のスプライトマップのアクセサ
	public static SpriteMap RewardIcons { get { return Instance._rewardIcons; } }
	
	// プレイヤーレベルのアクセサ
	public static int Lv { get { return ExpToLv((int)SaveData.Exp); } }

	// 初期化(シーン遷移しても破棄しない)
	protected override void Awake()
	{
		// When IsOwner is true and CheckInstance returns false, Awake stops before the switches
		// are read.
		if ( IsOwner )
		{
			// 2重生成抑制
			if ( CheckInstance() == false )
			{
				return;
			}
			// DontDestroyOnLoad
			DontDestroyOnLoad( gameObject );
		}

		// Debugスイッチ初期化
		SoundEnabled = ( PlayerPrefs.GetInt( "SoundSwitch", 1 ) == 0 ) ? false : true;
		DebugEnabled = ( PlayerPrefs.GetInt( "DebugSwitch", 0 ) == 0 ) ? false : true;
	}

	// 一時データを押し込む
	public static void PushArgv( string key, object value )
	{
		// Dictionary.Add throws on a key that is already present, so a key must be pulled before
		// it can be pushed again.
		Instance._argv.Add( key, value );
	}

	// 一時データを引き抜く(1回引き抜いたらなくなる)
	public static object PullArgv( string key )
	{
		object ret = null;
		// A stored null and a missing key both come back as null.
		if ( Instance._argv.TryGetValue( key, out ret ) )
		{
			Instance._argv.Remove( key );
			return ret;
		}
		return null;
	}

	// ローカライズされたテキストを検索する
	public static string GetLocalizedText( string id, string lang )
	{
		// When the lookup yields no record, the id itself is returned, so the caller still has
		// text to show.
		GiantTextRecord record = TextMaster[ id ];
		// IDが見つからなかったらIDそのものを返す
		if ( record == null )
		{
			return id;
		}
		return record.Text;
	}

	// EXPを受け取りレベルに変換する(見つからなかったら-1を返す)
	public static int ExpToLv( int exp )
	{
		int retLv = -1;
		GiantLvMaster lvMaster = LvMaster;
		if ( lvMaster == null )
		{
			return retLv;
		}
		List<GiantLvRecord> records = lvMaster.Records;
		// Keeps the highest Lv whose Exp threshold is at or below exp, whatever the record order.
		// With records (1,0), (2,100) and (3,250), exp 180 gives 2 and exp 250 gives 3. An exp
		// below every threshold leaves -1.
		for ( int i = 0; i < records.Count; i++ )
		{
			GiantLvRecord record = records[i];
			// 最後の記録したレベルより大きい、かつ、与えられたexpが次レベルのexpへ到達しているか
			if ( record.Lv > retLv && record.Exp <= exp )
			{
				// 記録更新
				retLv = record.Lv;
			}
		}

		return retLv;
	}

	// EXPを受け取りレベルに変換してHPを得る(見つからなかったら0を返す)
	public static int ExpToHp( int exp )
	{
		int lv = ExpToLv( exp );
		// HP comes from the LvMaster record for the computed level; when that lookup yields null,
		// the result is 0.
		GiantLvRecord record = LvMaster[ lv ];
		if ( record != null )
		{
			return record.Hp;
		}
		return 0;
	}

}

} // namespace DataModel

} // namespace Giant
