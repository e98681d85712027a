/*
 * Keeps one shared AssetData per path. A request that finishes loading moves into the item table,
 * and the manager holds one reference to it. Append hands out further references to items already
 * held, or makes fresh data from the catalog entry. Remove drops a reference and, when the count
 * falls to zero, unloads the item and forgets it. Tick does the moving at most once per frame,
 * called either from Update when the flag is set or from outside, and LateUpdate re-arms it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TELSALIA.Foundation
{
	// アセットマネージャー
	public class AssetManager : MonoBehaviour
	{
		// 更新フラグ：Updateによって毎フレーム更新させるかのフラグ。外部で更新させる場合はfalseにすること
		[SerializeField]
		bool _updateEnabled;
		// 更新フラグ
		public bool UpdateEnabled
		{
			get
			{
				return _updateEnabled;
			}
			set
			{
				_updateEnabled = value;
			}
		}

		// Updateループでの更新済みフラグ：Updateを一括管理するのに利用
		bool _isTickDone;

		// アセットカタログ
		AssetCatalog _catalog = new AssetCatalog();

		// アセット管理リスト
		Dictionary<string, AssetData> _items = new Dictionary<string, AssetData>();
		// リクエスト一覧
		List<AssetData> _request = new List<AssetData>();

		// ロード中判定
		bool HasLoading
		{
			get
			{
				for (int i = 0; i < _request.Count; ++i)
				{
					AssetData e = _request[i];
					if (e.IsLoading)
					{
						return true;
					}
				}

				return false;
			}
		}

		// エラー発生判定
		bool HasError
		{
			get
			{
				for (int i = 0; i < _request.Count; ++i)
				{
					AssetData e = _request[i];
					if (e.IsError)
					{
						return true;
					}
				}

				return false;
			}
		}

		// 更新：シーン終了前に呼ばないように注意
		void Update()
		{
			if (_updateEnabled)
			{
				Tick();
			}
		}

		// フレーム最後に更新済みのフラグを解除
		void LateUpdate()
		{
			_isTickDone = false;
		}

		// 更新
		public void Tick()
		{
			// 更新済み
			if (_isTickDone)
			{
				return;
			}

			// リクエストの状態をチェック
			for (int i = 0; i < _request.Count; /* loop */)
			{
				var e = _request[i];
				if (e.IsDone)
				{
					// ロック（アセットマネージャーはアセットに対してロックを持つ）
					e.Lock();

					// アイテムリストに追加
					_items.Add(e.Path, e);

					// 完了したらリクエストは削除
					_request.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}

			_isTickDone = true;
		}

		// アペンド：すでにアセットが存在していた場合はロックして返す
		AssetData Append( string assetPath )
		{
			AssetData a;
			// 管理リスト検索
			if (_items.TryGetValue(assetPath, out a))
			{
				// ロック
				a.Lock();

				// 成功
				return a;
			}

			// カタログ検索
			AssetInfo info = _catalog[assetPath];
			if (info != null)
			{
				// カタログのエントリからデータを生成
				a = new AssetData(info);
			}
			else
			{
				// 登録なし
				a = null;
			}

			return a;
		}

		// アセット削除
		void Remove( string assetPath )
		{
			AssetData a;
			if (_items.TryGetValue(assetPath, out a))
			{
				// Unlock reports true once the count is at or below zero; the item leaves the
				// table even if UnloadImmediate declines because the bundle is absent or not Done.
				if (a.Unlock())
				{
					// アンロード：参照カウント０なのでロックはかけず即時アンロードする
					a.UnloadImmediate();

					// アイテムから削除
					_items.Remove(assetPath);
				}
			}
		}
	}

	// アセットカタログ
	public class AssetCatalog
	{
		Dictionary<string, AssetInfo> _items = new Dictionary<string, AssetInfo>();

		// インデクサ
		public AssetInfo this[string assetPath]
		{
			get
			{
				AssetInfo a;
				if (_items.TryGetValue(assetPath, out a))
				{
					return a;
				}

				return null;
			}
		}

		/// <summary>デバッグ用カタログの生成</summary>
		public void GenerateDebugCatalog()
		{
			// デバッグビルド以外では実行させない
			if (!TELSALIA.Utility.DebugHelper.IsDebugBuild)
			{
				return;
			}
		}
	}
}
