// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders that the host registers by name.
using System;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static void Register(string name, Action build) { Engine._builders[name] = build; }

		public static void LoadScene(string sceneName) { Engine._pendingScene = sceneName; }

		public static Scene GetActiveScene() { return new Scene { name = Engine._sceneName }; }
	}
}
