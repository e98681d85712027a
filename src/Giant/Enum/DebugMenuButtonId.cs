namespace Giant.Enum
{
	// SceneDebugMenu.SetButtonId keeps the larger value, so None stays the lowest.
	public enum DebugMenuButtonId
	{
		None,
		Transition,
	}
}
