/*
 * Empty SceneModel subclass that serves as SceneReward's model type.
 */
using TELSALIA.Process;

namespace Giant.Scene.Reward
{
	public class TheModel : SceneModel
	{
		void Awake()
		{
		}
	}
}
