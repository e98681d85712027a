/*
 * Enums for sprite text alignment and how a sprite gauge increases.
 */
namespace TELSALIA.UI
{
	public enum SpriteTextAlignment
	{
		Left,
		Center,
		Right,
	}

	public enum SpriteGaugeIncreaseType
	{
		Linear,
		Constant,
		Deceleration,
	}
}
