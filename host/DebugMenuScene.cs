// The "DebugMenu" scene as its scene file would hold it: the debug switch, the save figures, a button per scene
// and the paged scroll view with its Next and page buttons.
using UnityEngine;
using UnityEngine.UI;
using Giant.DataModel;
using Giant.Scene.DebugMenu;
using B = Host.Build;

namespace Host
{
	public static class DebugMenuScene
	{
		static readonly string[] Scenes = { "Runner", "PlayerSelect", "Gacha", "Reward", "DebugMenu" };

		public static void Build()
		{
			var menu = B.Obj<SceneDebugMenu>("SceneDebugMenu");
			var canvas = B.Obj("Canvas").transform;

			var scroll = B.Obj<HSnapScrollRect>("ScrollView", canvas);
			var content = B.Obj<RectTransform>("Content", scroll.transform);
			scroll.content = content;
			scroll.vertical = false;
			var page0 = B.Obj("Page0", content);
			var page1 = B.Obj("Page1", content);

			var toggle = B.Obj<Toggle>("DebugSwitch", page0.transform);
			toggle.onValueChanged.AddListener(on => GameData.DebugEnabled = on);
			B.Set(menu, "_toggleDebug", toggle);
			B.Set(menu, "_labelCoins", B.Text("Coins", page0.transform));
			B.Set(menu, "_labelTotalDistance", B.Text("TotalDistance", page0.transform));
			B.Set(menu, "_labelDestructionInGame", B.Text("DestructionInGame", page0.transform));
			B.Set(menu, "_labelTotalDestruction", B.Text("TotalDestruction", page0.transform));

			foreach (var name in Scenes)
			{
				B.Button(name, page1.transform, () => menu.SetNextScene(name));
			}

			B.Button("Next", canvas, scroll.OnNextButtonClicked);
			B.Button("Page00", canvas, scroll.OnPage00ButtonClicked);
			B.Button("Page01", canvas, scroll.OnPage01ButtonClicked);
			B.Button("Page02", canvas, scroll.OnPage02ButtonClicked);
		}
	}
}
