/*
 * Adds a loaded bundle, a load state and a reference count to a catalog entry. Lock and Unlock
 * move the count. UnloadImmediate frees the bundle only when nothing holds it and loading has
 * finished, while Unload only marks the state.
 */
using UnityEngine;

namespace TELSALIA.Foundation
{
	// AssetRequestから直接触れるデータ
	public class AssetData : AssetInfo
	{
		int _refCount;
		AssetBundle _bundle;

		public AssetData()
		{
		}
		public AssetData(AssetInfo info)
		{
			// Resets the bundle, state and count before the entry's values are copied in.
			Clear();

			Path = System.IO.Path.ChangeExtension(info.Path, null);
			Version = info.Version;
			Crc = info.Crc;

			LoadTiming = info.LoadTiming;
			ResourceType = info.ResourceType;
			StorageType = info.StorageType;
		}

		/// <summary>参照カウント</summary>
		public int RefCount
		{
			get
			{
				return _refCount;
			}
		}

		/// <summary>状態</summary>
		public AssetDataState State { get; set; }

		/// <summary>ロード中</summary>
		public bool IsLoading
		{
			get
			{
				return State == AssetDataState.Loading;
			}
		}

		/// <summary>ロード完了</summary>
		public bool IsDone
		{
			get
			{
				return State == AssetDataState.Done;
			}
		}

		/// <summary>アンロード完了</summary>
		public bool IsUnload
		{
			get
			{
				return State == AssetDataState.Unload;
			}
		}

		/// <summary>ロードエラー</summary>
		public bool IsError
		{
			get
			{
				return State == AssetDataState.Error;
			}
		}

		// クリア：アンロードされていなければアンロードする
		protected override void Clear()
		{
			// アンロード：ロード完了している場合のみ
			if (_bundle != null)
			{
				// Unload(true) also unloads objects already loaded from the bundle; a bundle that
				// is not Done is only dropped.
				if (IsDone)
				{
					_bundle.Unload(true);
				}
			}

			// 初期化
			_bundle = null;
			base.Clear();
			State = AssetDataState.None;
			_refCount = 0;
		}

		// ロック
		public void Lock()
		{
			_refCount++;
		}

		/// <summary>アンロック</summary>
		/// <returns>0以下になった場合はtrue</returns>
		public bool Unlock()
		{
			_refCount--;

			// From 1 the count goes to 0 and this returns true; a further call gives -1 and still
			// returns true.
			return _refCount <= 0;
		}

		/// <summary> 識別を開放</summary>
		public void Unload()
		{
			State = AssetDataState.Unload;
		}

		/// <summary>即時アンロード</summary>
		public bool UnloadImmediate()
		{
			// 参照カウントがあればスキップ
			if (_refCount > 0)
			{
				return false;
			}

			// アセットが存在していないとエラー
			if (_bundle == null)
			{
				return false;
			}

			// ロード完了でなければ失敗
			if (!IsDone)
			{
				return false;
			}

			// 参照カウントが無いアセットバンドルを削除する
			_bundle.Unload(true);
			_bundle = null;

			return true;
		}
	}
}
