/*
 * Empty SceneModel subclass that serves as ScenePlayerSelect's model type.
 */
using TELSALIA.Process;

namespace Giant.Scene.PlayerSelect
{
	public class TheModel : SceneModel
	{
		void Awake()
		{
		}
	}
}
