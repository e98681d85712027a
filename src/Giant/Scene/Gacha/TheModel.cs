/*
 * An empty scene model, used as SceneGacha's SceneFrame type argument.
 */
using TELSALIA.Process;

namespace Giant.Scene.Gacha {
public class TheModel : SceneModel {

	void Awake()
	{
	}
}

} // namespace Giant.Scene.Gacha {
