using TELSALIA.Process;
using Giant.UI;

namespace Giant.Scene.Gacha {
public class TheModel : SceneModel {

	void Awake()
	{
	}
}

} // namespace Giant.Scene.Gacha {
