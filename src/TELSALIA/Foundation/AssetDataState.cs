/*
 * Enums for asset loading state and asset categories; only AssetDataState has values beyond None.
 */
namespace TELSALIA.Foundation
{
	public enum AssetDataState
	{
		None,
		Loading,
		Done,
		Unload,
		Error,
	}

	public enum AssetLoadTiming
	{
		None,
	}

	public enum AssetResourceType
	{
		None,
	}

	public enum AssetStorageType
	{
		None,
	}
}
