/*
 * Holds all persistent player progress in a serializable object whose setters cast each value to
 * int and clamp it into a fixed range. Unit lineup and reward states are ulong bitmasks, and
 * owned-unit counts sit in a 64-slot array. UnitLineUpLimit adds a dependence on the current date,
 * both for lineup bits 28 to 30 and for which units count as obtained. CopyTo pushes every field
 * through the setters, and that is how a loaded copy is poured into the live object.
 */
using UnityEngine;
using System;

namespace Giant
{
namespace DataModel
{

[Serializable]
public class SaveData
{
	// バージョン(アイテムの追加・削除・順番変更があった場合はインクリメント)
	public static readonly ulong CurrentVersion = 2;
	[SerializeField]
	private ulong _version;
	public ulong Version { get { return _version; } set { _version = value; } }

	// プレイヤー・アイコンID
	[SerializeField]
	private long _playerId = 1;
	/// <summary>
	/// Reading clamps the stored id into 1..30 and writes it back, so an out-of-range value is
	/// corrected the first time it is read.
	/// </summary>
	public long PlayerId { get { _playerId = Mathf.Clamp( (int)_playerId, 1, 30 ); return _playerId; } set { _playerId = value; } }

	// EXP
	[SerializeField]
	private long _exp = 0;
	/// <summary>
	/// The value is cast to int and then clamped; for example, -5 is stored as 0 and 120000 as
	/// 99999.
	/// </summary>
	public long Exp { get { return _exp; } set { _exp = Mathf.Clamp( (int)value, 0, 99999); } }

	// コイン
	[SerializeField]
	private long _coins = 0;
	public long Coins { get { return _coins; } set { _coins = Mathf.Clamp( (int)value, 0, 99999); } }

	// 総スコア
	[SerializeField]
	private long _totalScore = 0;
	public long TotalScore { get { return _totalScore; } set { _totalScore = Mathf.Clamp( (int)value, 0, 999999999 ); } }

	// ゲーム中の獲得スコア
	[SerializeField]
	private long _scoreInGame = 0;
	public long ScoreInGame { get { return _scoreInGame; } set { _scoreInGame = Mathf.Clamp( (int)value, 0, 999999 ); } }

	// リーダーボードに送信したスコア
	[SerializeField]
	private long _postedScore = 0;
	public long PostedScore { get { return _postedScore; } set { _postedScore = Mathf.Clamp( (int)value, 0, 999999 ); } }

	// 総累計距離
	[SerializeField]
	private long _totalDistance = 0;
	public long TotalDistance { get { return _totalDistance; } set { _totalDistance = Mathf.Clamp( (int)value, 0, 999999999); } }

	// 総破壊数
	[SerializeField]
	private long _totalDestruction = 0;
	public long TotalDestruction { get { return _totalDestruction; } set { _totalDestruction = Mathf.Clamp( (int)value, 0, 999999999); } }

	// ゲーム中の破壊数
	[SerializeField]
	private long _destructionInGame = 0;
	public long DestructionInGame { get { return _destructionInGame; } set { _destructionInGame = Mathf.Clamp( (int)value, 0, 99999); } }

	// ラインナップ選択フラグ
	[SerializeField]
	private ulong _unitLineUpFlags = 555430UL;
	/// <summary>
	/// Starts at 27 and adds one for each of three fixed DateTime thresholds the device's local
	/// clock has reached, so the result is always between 27 and 30.
	/// </summary>
	public int UnitLineUpLimit
	{
		get
		{
			DateTime now = DateTime.Now;
			DateTime durationList = new DateTime( 2016, 11, 11, 0, 0, 0 );
			DateTime durationPitly = new DateTime( 2016, 12, 01, 0, 0, 0 );
			DateTime durationKimani = new DateTime( 2017, 01, 01, 0, 0, 0 );
			int index = 27;
			if ( now >= durationList )
			{
				index++;
			}
			if ( now >= durationPitly )
			{
				index++;
			}
			if ( now >= durationKimani )
			{
				index++;
			}
			return index;
		}
	}
	public ulong UnitLineUpFlags
	{
		get
		{
			// Bits 28 to 30 come from the date limit here, not from storage; with a limit of 29,
			// the result always has bits 28 and 29 set, whatever was saved.
			ulong result = _unitLineUpFlags;
			int index = UnitLineUpLimit;

			if ( index >= 28 )
			{
				result |= 1UL << 28;
			}
			if ( index >= 29 )
			{
				result |= 1UL << 29;
			}
			if ( index >= 30 )
			{
				result |= 1UL << 30;
			}

			return result;
		}
		set
		{
			// The setter clears those three bits before storing, so they exist only through the
			// getter's date check and are never frozen into a save or a copy.
			ulong mask = 0;
			mask |= 1UL << 28;
			mask |= 1UL << 29;
			mask |= 1UL << 30;
			value &= ~mask;
			_unitLineUpFlags = value;
		}
	}

	// 怪獣ごとの所持数
	[SerializeField]
	private int[] _unitObtainCount = new int[ 64 ];
	/// <summary>
	/// This is the live array, so writes made through it skip the 0..99 clamp of SetUnitObtain.
	/// </summary>
	public int[] UnitObtainCount { get { return _unitObtainCount; } }

	// イベント報酬受け渡し済みフラグ　必要に応じて拡張を検討すること
	[SerializeField]
	private ulong _rewardDoneFlags = 0;
	public ulong RewardDoneFlags { get { return _rewardDoneFlags; } set { _rewardDoneFlags = value; } }

	// 初期所持怪獣
	public SaveData()
	{
		// A new object starts owning one each of units 1, 7 and 11; when a file is loaded, CopyTo
		// overwrites these counts.
		IncUnitObtain( 1 );
		IncUnitObtain( 7 );
		IncUnitObtain( 11 );
	}

	// セーブデータのコピー
	public void CopyTo( SaveData target )
	{
		target.Version = Version;
		target.PlayerId = PlayerId;
		target.Exp = Exp;
		target.Coins = Coins;
		target.TotalScore = TotalScore;
		target.ScoreInGame = ScoreInGame;
		target.PostedScore = PostedScore;
		target.TotalDistance = TotalDistance;
		target.TotalDestruction = TotalDestruction;
		target.DestructionInGame = DestructionInGame;
		target.UnitLineUpFlags = UnitLineUpFlags;
		// Counts are copied element by element into the target's existing array, so that array
		// must be at least as long as this one.
		for ( int i = 0; i < UnitObtainCount.Length; i++ )
		{
			target.UnitObtainCount[ i ] = UnitObtainCount[ i ];
		}
		target.RewardDoneFlags = RewardDoneFlags;
	}

	// 怪獣ごとの出撃可能操作(注:セットは解禁段階でしか使わない)
	public bool IsUnitLineUp( int id )
	{
		// C# masks a ulong shift count to its low six bits, so an id of 64 tests the same bit as
		// id 0.
		return ( ( UnitLineUpFlags & ( 1UL << id ) ) == 0 ) ? false : true;
	}
	public void SetUnitLineUp( int id )
	{
		UnitLineUpFlags |= ( 1UL << ( id % 64 ) );
	}
	public bool IsUnitObtained( int id )
	{
		int index = UnitLineUpLimit;
		// Ids above the date limit count as not obtained even with a positive count; with a limit
		// of 28, unit 29 reports false.
		if ( id > index )
		{
			return false;
		}
		return ( UnitObtainCount[ id ] > 0 ) ? true : false;
	}
	public void SetUnitObtain( int id, int value )
	{
		// Because of the 0..99 clamp, DecUnitObtain at 0 and IncUnitObtain at 99 leave the count
		// unchanged.
		UnitObtainCount[ id ] = Mathf.Clamp( value, 0, 99 );
	}
	public void IncUnitObtain( int id )
	{
		SetUnitObtain( id, UnitObtainCount[ id ] + 1 );
	}
	public void DecUnitObtain( int id )
	{
		SetUnitObtain( id, UnitObtainCount[ id ] - 1 );
	}

	// 報酬付与済み操作
	public bool HasGrantedReward( int id )
	{
		return ( ( RewardDoneFlags & ( 1UL << id ) ) == 0 ) ? false : true;
	}
	public void GiveReward( int id )
	{
		RewardDoneFlags |= ( 1UL << ( id % 64 ) );
	}

	// idと等価なフィールドへアクセスする
	public int GetUnitObtainedWithId (int id)
	{
		if (id < 0 || id >= _unitObtainCount.Length) return 0;
		return _unitObtainCount [id];
	}

	// 取得済み怪獣の総数
	public int GetTotalUnitObtained()
	{
		int value = 0;
		// Goes through IsUnitObtained, so the date limit applies; a fresh object gives 3.
		for ( int i = 0; i < 64; i++ )
		{
			if ( IsUnitObtained( i ) )
			{
				value++;
			}
		}
		return value;
	}

	// ユニットラインナップ充填
	public void FillLineUp()
	{
		for ( int i = 1; i <= 27; i++ )
		{
			SetUnitLineUp( i );
		}
	}

	// ユニット取得充填
	public void FillObtain()
	{
		// Adds one to each of units 1 to 30 rather than setting it, so unit 1 from the constructor
		// ends at 2.
		for ( int i = 1; i <= 30; i++ )
		{
			IncUnitObtain( i );
		}
	}

	// ダンプ出力
	public void Dump()
	{
		Debug.Log( DumpString() );
	}

	//ダンプ文字列取得
	public string DumpString()
	{
		string ret = string.Empty;

		int i;
		ret += "Version             " + Version + System.Environment.NewLine;
		ret += "PlayerId            " + PlayerId + System.Environment.NewLine;
		ret += "Exp                 " + Exp + System.Environment.NewLine;
		ret += "Coins               " + Coins + System.Environment.NewLine;
		ret += "TotalScore          " + TotalScore + System.Environment.NewLine;
		ret += "ScoreInGame         " + ScoreInGame + System.Environment.NewLine;
		ret += "PostedScore         " + PostedScore + System.Environment.NewLine;
		ret += "TotalDistance       " + TotalDistance + System.Environment.NewLine;
		ret += "TotalDestruction    " + TotalDestruction + System.Environment.NewLine;
		ret += "DestructionInGame   " + DestructionInGame + System.Environment.NewLine;
		ret += "UnitLineUpFlags     " + Convert.ToString( (long)UnitLineUpFlags, 2 ) + System.Environment.NewLine;
		for ( i = 0; i < UnitObtainCount.Length; i++ )
		{
			ret += string.Format( "UnitObtainCount[{0:00}] {1:00}\n", i, UnitObtainCount[ i ] );
		}
		ret += "RewardDoneFlags     " + Convert.ToString( (long)RewardDoneFlags, 2 ) + System.Environment.NewLine;

		return ret;
	}
}

} // namespace DataModel

} // namespace Giant
