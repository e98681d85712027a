// The screens behind the title's PlayerChange, Gacha, Reward and DebugMenu buttons, as the host builds and plays them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Giant.DataModel;
using Giant.Scene.Gacha;
using Host;

public class ScenesTests
{
	// Starts the game on a fresh folder whose save `arrange` has prepared (as earlier sessions would have left it),
	// with the date trophies 40..42 already granted so that no trophy panel covers the title.
	static void Boot(Action<SaveData> arrange = null)
	{
		var folder = Path.Combine(Path.GetTempPath(), "giant-scenes-" + Path.GetRandomFileName());
		UnityEngine.Random.InitState(1);
		Game.Start(folder);
		for (int id = 40; id <= 42; id++) GameData.SaveData.GiveReward(id);
		if (arrange != null) arrange(GameData.SaveData);
		GameData.SaveDataManager.Save();
		Game.Start(folder);
		Run("wait 1");
	}

	static string Run(params string[] lines)
	{
		var shown = "";
		foreach (var line in lines) shown = Game.Execute(line);
		return shown;
	}

	static string Scene()
	{
		return SceneManager.GetActiveScene().name;
	}

	// The save as written to the file: reading it back drops whatever was changed without saving.
	static SaveData Saved()
	{
		GameData.SaveDataManager.Load();
		return GameData.SaveData;
	}

	static GameObject Find(string name, GameObject parent = null)
	{
		return Engine.Objects.FirstOrDefault(go => go.name == name && (parent == null || go.transform.parent == parent.transform));
	}

	[Fact]
	public void PlayerSelect_SavesOnlyAnObtainedGiantAndStartRunsWithIt()
	{
		Boot(s => s.IncUnitObtain(2));

		// One to the right of giant 1 stands giant 30: in the line-up, not obtained.
		Run("click PlayerChange", "wait 2");
		Assert.Equal("PlayerSelect", Scene());
		Assert.Contains("stone giant", Run("show"));
		Assert.Contains("not obtained yet", Run("swipe right 0.5", "wait 1", "show"), StringComparison.OrdinalIgnoreCase);
		Run("click Back", "wait 3");
		Assert.Equal("Runner", Scene());
		Assert.Equal(1, Saved().PlayerId);

		// One to the left stands giant 2, obtained: Start saves it and the run begins with its body.
		Run("click PlayerChange", "wait 2", "swipe left 0.5", "wait 1", "click Start", "wait 4");
		Assert.Equal("Runner", Scene());
		Assert.Equal(2, Saved().PlayerId);
		Assert.NotNull(Find("Giant02"));
		Assert.Null(Find("Giant01"));
		Assert.DoesNotContain("PlayerChange: button", Run("show"));
	}

	[Fact]
	public void Gacha_DrawTakesCoinsAndRedrawByAdMovieGivesTheDrawBack()
	{
		Boot(s => s.Coins = 3000);
		var before = Saved().UnitObtainCount.ToArray();

		Run("click Gacha", "wait 3");
		Assert.Equal("Gacha", Scene());
		var drawn = Saved().UnitObtainCount.ToArray();
		Assert.Equal(2000, GameData.SaveData.Coins);
		var id = Enumerable.Range(0, 64).Single(i => drawn[i] == before[i] + 1);
		Assert.True(GameData.SaveData.IsUnitLineUp(id));
		Assert.Equal(before.Sum() + 1, drawn.Sum());

		// The redraw panel offers OK and the ad movie; the movie gives the draw back and draws again for free.
		Assert.Matches("(?m)^AdMovie: button$", Run("wait 6", "show"));
		// While the movie plays, nothing is drawn again.
		var movie = UnityEngine.Object.FindObjectOfType<AdfurikunMovieRewardUtility>();
		movie.enabled = false;
		Run("click AdMovie", "wait 3");
		Assert.False(SceneGacha.IsRedrawing);
		movie.enabled = true;
		Run("wait 3");
		Assert.Equal("Gacha", Scene());
		Assert.Equal(2000, Saved().Coins);
		Assert.Equal(before.Sum() + 1, GameData.SaveData.UnitObtainCount.Sum());

		var shown = Run("wait 5", "show");
		Assert.DoesNotContain("AdMovie", shown);
		Assert.Contains("Twitter: button", shown);

		// Sharing writes the share camera's picture for the post and brings the buttons back.
		Assert.Contains("Twitter: button", Run("click Twitter", "wait 1", "show"));
		Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.png"));
		Run("click OK");
		for (int i = 0; i < 10 && Scene() == "Gacha"; i++) Run("tap 0.5 0.5", "wait 1");
		Assert.Equal("Runner", Scene());
	}

	[Fact]
	public void Reward_ListsClearedAndOpenTrophiesWithProgress()
	{
		Boot(s => { s.GiveReward(1); s.TotalDistance = 1234; });

		var shown = Run("click Reward", "wait 2", "show");
		Assert.Equal("Reward", Scene());
		Assert.Contains("Reach level 3", shown);
		Assert.Contains("Walk 5,000 m in total", shown);
		Assert.Contains("1,234/5,000", shown);
		Assert.True(Find("ClearedBase", Find("Trophy01")).activeSelf);
		Assert.True(Find("NotClearedBase", Find("Trophy12")).activeSelf);
		Assert.False(Find("ClearedBase", Find("Trophy12")).activeSelf);
		Assert.Null(Find("Trophy40"));

		Run("click Back", "wait 3");
		Assert.Equal("Runner", Scene());
	}

	[Fact]
	public void DebugMenu_ShowsSaveFiguresSnapsToPagesAndJumpsToAScene()
	{
		Boot(s => { s.Coins = 4321; s.TotalDistance = 98765; });

		var shown = Run("click DebugMenu", "wait 2", "show");
		Assert.Equal("DebugMenu", Scene());
		Assert.Contains("4,321", shown);
		Assert.Contains("98,765", shown);
		Assert.Contains("DebugSwitch: toggle off", shown);

		var content = (RectTransform)Find("Content").transform;
		Run("click Page02", "wait 1");
		Assert.Equal(-2 * 1136f, content.anchoredPosition.x);
		Run("click Next", "wait 1");
		Assert.Equal(0f, content.anchoredPosition.x);

		Run("click Reward", "wait 2");
		Assert.Equal("Reward", Scene());
	}
}
