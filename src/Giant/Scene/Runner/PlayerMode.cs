namespace Giant.Scene.Runner
{
	public enum PlayerMode
	{
		None,
		Ready,
		Running,
		Died,
		Sinking,
		Resurrection,
	}

	public enum PlayerSwipeId
	{
		None,
		Left,
		Right,
		Down,
		Expiration,
	}

	// Terrain ids of the ground pieces, compared with ScrollObject.Id.
	public static class LandformId
	{
		public const int Ground = 1;
	}
}
