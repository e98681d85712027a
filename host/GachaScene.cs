// The "Gacha" scene as its scene file would hold it: the gacha box with its body and halo nodes, the overlay with the
// redraw panel, message box and buttons, the trophy panel and the share camera.
using UnityEngine;
using UnityEngine.UI;
using Giant.Common;
using Giant.DataModel;
using Giant.Scene.Gacha;
using B = Host.Build;

namespace Host
{
	public static class GachaScene
	{
		/// <summary>
		/// Registered as the "Gacha" scene builder in Game.Start; it reads GameData.TrophyMaster,
		/// so Boot.Build must already have run.
		/// </summary>
		public static void Build()
		{
			var model = B.Obj<TheModel>("TheModel");
			B.Set(model, "_mainCamera", B.Obj<Camera>("Main Camera"));
			var scene = B.Obj<SceneGacha>("SceneGacha");
			B.Set(scene, "_model", model);
			var rewardManager = scene.gameObject.AddComponent<RewardManager>();
			B.Set(rewardManager, "_trophyMaster", GameData.TrophyMaster);
			B.Set(scene, "_rewardManager", rewardManager);

			var box = B.Obj("GachaBox");
			var body = B.Obj("BodyNode", box.transform);
			B.Set(scene, "_gachaBox", box);
			B.Set(scene, "_bodyNode", body);
			// The halo hangs under the body node, which hangs under the box.
			B.Set(scene, "_haloNode", B.Obj("HaloNode", body.transform));

			var overlay = B.Obj("CanvasOverlay");
			var nameBanner = B.Obj<Image>("NameBanner", overlay.transform);
			nameBanner.gameObject.AddComponent<RectTransform>();
			nameBanner.gameObject.SetActive(false);
			B.Set(scene, "_canvasOverlay", overlay);
			B.Set(scene, "_nameBanner", nameBanner);
			// The field name _fevoriteNumber is written as it stands, since Build.Set finds fields
			// by exact name.
			B.Set(scene, "_fevoriteNumber", B.Number("FavoriteNumber", overlay.transform));
			B.Set(scene, "_newMark", B.Obj<Image>("NewMark", overlay.transform));

			var redraw = B.Obj("PanelRedrawing", overlay.transform);
			// OnButtonClicked codes used in this scene: 10 redraw OK, 11 ad movie, 0 OK, 20
			// Twitter, 21 Facebook.
			B.Button("OK", redraw.transform, () => scene.OnButtonClicked(10));
			B.Set(scene, "_panelRedrawing", redraw);
			B.Set(scene, "_buttonAdMovie", B.Button("AdMovie", redraw.transform, () => scene.OnButtonClicked(11)));

			var messageBox = B.Obj("MessageBox", overlay.transform);
			B.Set(scene, "_messageBox", messageBox);
			B.Set(scene, "_descLabel", B.Text("Description", messageBox.transform));

			var buttons = B.Obj("PanelButtons", overlay.transform);
			B.Button("OK", buttons.transform, () => scene.OnButtonClicked(0));
			B.Button("Twitter", buttons.transform, () => scene.OnButtonClicked(20));
			B.Button("Facebook", buttons.transform, () => scene.OnButtonClicked(21));
			B.Set(scene, "_panelButtons", buttons);

			B.Set(scene, "_achievePanel", Achieve(B.Obj("Canvas").transform));
			var shareCamera = B.Obj<Camera>("ShareCamera");
			B.Set(scene, "_shareCamera", shareCamera.gameObject);

			// Hidden only after every child is built and stored, so the scene holds all
			// references; while inactive, Game's click and show commands skip these objects.
			shareCamera.gameObject.SetActive(false);
			redraw.SetActive(false);
			messageBox.SetActive(false);
			buttons.SetActive(false);
			overlay.SetActive(false);
		}

		// The trophy panel, hidden until a trophy is cleared; a tap closes it.
		static AchievePanel Achieve(Transform parent)
		{
			// Title is a plain object while description and reward label are Text, so Game's show
			// lists only the two texts.
			var panel = B.Obj<AchievePanel>("AchievePanel", parent);
			var root = panel.transform;
			B.Set(panel, "_canvasGroup", panel.gameObject.AddComponent<CanvasGroup>());
			B.Set(panel, "_title", B.Obj("Title", root));
			B.Set(panel, "_description", B.Text("Description", root));
			B.Set(panel, "_rewardIcon", B.Obj<Image>("RewardIcon", root));
			B.Set(panel, "_rewardLabel", B.Text("RewardLabel", root));
			// Deactivated last, after its fields are set; its children stay out of Game's Find and
			// Show until the panel is activated.
			panel.gameObject.SetActive(false);
			return panel;
		}
	}
}
