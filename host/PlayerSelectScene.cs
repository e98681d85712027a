// The "PlayerSelect" scene as its scene file would hold it: the giant carousel, its labels and the Back and Start buttons.
using UnityEngine;
using UnityEngine.UI;
using TELSALIA.UI;
using Giant.Common;
using Giant.Scene.PlayerSelect;
using B = Host.Build;

namespace Host
{
	public static class PlayerSelectScene
	{
		public static void Build()
		{
			var model = B.Obj<TheModel>("TheModel");
			B.Set(model, "_mainCamera", B.Obj<Camera>("Main Camera"));
			var scene = B.Obj<ScenePlayerSelect>("ScenePlayerSelect");
			B.Set(scene, "_model", model);

			var canvas = B.Obj("Canvas").transform;
			var bg = B.Obj<RawImage>("Background", canvas);
			// CheckeredBg is added on the background's own object and given its RawImage.
			B.Set(bg.gameObject.AddComponent<CheckeredBg>(), "_rawImage", bg);

			var nameBanner = B.Obj<Image>("NameBanner", canvas);
			nameBanner.gameObject.AddComponent<RectTransform>();
			var favourite = B.Obj("Favorite", canvas);
			// The rotation node is a top-level object, not under the canvas.
			B.Set(scene, "_rotationNode", B.Obj("RotationNode"));
			B.Set(scene, "_nameBanner", nameBanner);
			B.Set(scene, "_description", B.Text("Description", canvas));
			// _fevorite and _fevoriteNumber are written as the fields are named, since Build.Set
			// matches by exact name.
			B.Set(scene, "_fevorite", favourite);
			B.Set(scene, "_fevoriteNumber", B.Number("FavoriteNumber", favourite.transform));
			B.Set(scene, "_collectionRate", B.Number("CollectionRate", canvas));
			B.Set(scene, "_coinsNumber", B.Number("Coins", canvas));

			var unitRoot = B.Obj<UnitController>("UnitRoot").gameObject;
			// The UnitController object is built in the scene, marked through B.Asset and handed
			// over as the only prefab.
			B.Set(scene, "_prefabs", new GameObject[] { B.Asset(unitRoot) });

			// OnButtonClicked codes: 1 for Back, 2 for Start.
			B.Button("Back", canvas, () => scene.OnButtonClicked(1));
			B.Button("Start", canvas, () => scene.OnButtonClicked(2));
		}
	}
}
