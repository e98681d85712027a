/*
 * Describes one bundle entry of the catalog; the constructor resets every property through the
 * virtual Clear, so a derived override also runs at construction.
 */
using System.IO;

namespace TELSALIA.Foundation
{
	public class AssetInfo
	{
		public string _path = string.Empty;

		// デフォルト設定
		public AssetInfo()
		{
			Clear();
		}

		// 名前
		public string Name { get; private set; }

		/// <summary>AssetBundleのリソースIDアドレス（ディレクトリパスを含むファイル名）</summary>
		public string Path
		{
			get
			{
				return _path;
			}
			set
			{
				// For example, "ui/title" stores Path "ui/title.unity3d" and Name "title"; a null
				// or empty value clears both.
				if (!string.IsNullOrEmpty(value))
				{
					_path = value + ".unity3d";
					Name = System.IO.Path.GetFileName(value);
				}
				else
				{
					_path = string.Empty;
					Name = string.Empty;
				}
			}
		}

		/// <summary>バージョン</summary>
		public int Version { get; set; }

		/// <summary>コンテンツのCRC・AssetBundlingで付与される</summary>
		public uint Crc { get; set; }

		/// <summary>ロードタイミング</summary>
		public AssetLoadTiming LoadTiming { get; set; }

		/// <summary>サーチ先のリソースタイプ</summary>
		public AssetResourceType ResourceType { get; set; }

		/// <summary>リソースを配置しているストレージタイプ</summary>
		public AssetStorageType StorageType { get; set; }

		// 初期化
		protected virtual void Clear()
		{
			Path = string.Empty;
			// Clear leaves Version at -1 and CRC at 0, and sets the three enum properties to None.
			Version = -1;
			Crc = 0;

			LoadTiming = AssetLoadTiming.None;
			ResourceType = AssetResourceType.None;
			StorageType = AssetStorageType.None;
		}
	}
}
