// The "Reward" scene as its scene file would hold it: the trophy list with its banner prefab, the coins and the Back button.
using UnityEngine;
using UnityEngine.UI;
using Giant.Scene.Reward;
using B = Host.Build;

namespace Host
{
	public static class RewardScene
	{
		public static void Build()
		{
			var model = B.Obj<TheModel>("TheModel");
			B.Set(model, "_mainCamera", B.Obj<Camera>("Main Camera"));
			var scene = B.Obj<SceneReward>("SceneReward");
			B.Set(scene, "_model", model);

			var canvas = B.Obj("Canvas").transform;
			var scrollView = B.Obj<ScrollRect>("ScrollView", canvas);
			var content = B.Obj<RectTransform>("Content", scrollView.transform);
			scrollView.content = content;
			scrollView.horizontal = false;
			B.Set(scene, "_scrollView", scrollView);
			B.Set(scene, "_scrollContent", content.gameObject);
			B.Set(scene, "_coinsNumber", B.Number("Coins", canvas));
			B.Set(scene, "_prefabs", new GameObject[] { Banner() });

			B.Button("Back", canvas, scene.OnBackButtonClicked);
		}

		// The RewardBanner prefab: a cleared and an open base, the trophy's texts and its reward icon.
		static GameObject Banner()
		{
			var banner = B.Obj<RewardBanner>("RewardBanner");
			var root = banner.transform;
			B.Set(banner, "_clearedBase", B.Obj("ClearedBase", root));
			B.Set(banner, "_notClearedBase", B.Obj("NotClearedBase", root));
			B.Set(banner, "_description", B.Text("Description", root));
			B.Set(banner, "_condition", B.Text("Condition", root));
			B.Set(banner, "_coinValue", B.Text("CoinValue", root));
			B.Set(banner, "_icon", B.Obj<Image>("Icon", root));
			return B.Asset(banner.gameObject);
		}
	}
}
