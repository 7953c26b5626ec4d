using Xunit;

// Level 1 from start to end: its tutorial, the end of the level with the medal and the progress
// it saves (level 3 finished past its gold time for one without), and a game saved from the pause
// menu and continued later from the main menu; a level played after another starts its clock at zero.
public class LevelFlowTests
{
	const string EndContinue = "click 862 374", PauseMenu = "click 84 629", PauseMainMenu = "click 487 232", Play = "click 745 557", Yes = "click 745 365";

	// Once the tutorial's first page has faded in: skip it, then order a hut on a lot (the lot's
	// menu "house" button, then the hut).
	static string[] BuildHut(string lot)
	{
		return ["wait 1", "click ScenarioDisplay_skip", "wait 0.5", "click " + lot, "wait 0.5", "click 700 48", "wait 0.5", "click 600 48"];
	}

	[Fact]
	public void TheTutorialTurnsOnePageAClickAndLocksTheLotsUntilItIsSkipped()
	{
		using (var run = new GameRun())
		{
			string output = run.Play(Steps.PlayUnlockedLevel(run, 1, "click 101", "wait 1", "screen", "click ScenarioDisplay_continue", "wait 1", "screen",
				"click ScenarioDisplay_skip", "wait 0.5", "screen", "click 101", "wait 0.5", "screen"));
			string[] screens = output.Split("> screen");
			// The lot clicked while the first page fades in stays shut.
			Assert.Contains("\"Welcome! Your people need a town.\"", screens[1]);
			Assert.DoesNotContain("\"Lot\"", screens[1]);
			// "Click to continue" turns one page; the text has faded in with its box.
			Assert.Contains("\"Click a lot, then build a house on it.\"", screens[2]);
			Assert.DoesNotContain("\"Welcome!", screens[2]);
			// Skip, clear of "Click to continue", closes the dialog: its text is no longer seen.
			Assert.DoesNotContain("ScenarioDisplay", screens[3]);
			Assert.Contains("\"Lot\"", screens[4]);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AHutEndsLevel1WithGoldAndAReplayKeepsTheBestTime()
	{
		using (var run = new GameRun())
		{
			string output = run.Play(Steps.PlayUnlockedLevel(run, 1, [.. BuildHut("101"), "wait 20", "screen", EndContinue, "wait 2", "screen", "wait 4", "click BackButton", "wait 2", "screen"]));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Mission completed!\"", screens[1]);
			Assert.Contains("\"Gold medal time!\"", screens[1]);
			// A first gold medal leads through the player's city, with no restart offered; once the new
			// piece is revealed (5.5 s), its Continue goes on to the world map.
			Assert.DoesNotContain("\"Restart\"", screens[1]);
			Assert.Contains("\"The city of Alice\"", screens[2]);
			Assert.Contains("click LevelButton2", screens[3]);
			string progress = run.SaveFile("Alice/Episodes/FullGame");
			Assert.Contains("HighestLevelCompleted = 1\n", progress);
			Assert.Contains("Gold = 0,1,0,", progress);
			Assert.Contains("levelTime = 0,6,0,", progress);

			// The far lot takes longer: the level is won again, the best time stays.
			output += run.Play(Steps.Start(Steps.PlayLevel(1, [.. BuildHut("102"), "wait 22", "screen", EndContinue, "wait 2", "screen"])));
			screens = output.Split("> screen");
			Assert.Contains("\"Restart\"", screens[4]);
			Assert.Contains("click LevelButton2", screens[5]);
			Assert.Contains("\"00'06\"", screens[5]);
			Assert.Contains("levelTime = 0,6,0,", run.SaveFile("Alice/Episodes/FullGame"));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void Level3FinishedAfterItsGoldTimeEndsWithoutTheMedal()
	{
		using (var run = new GameRun())
		{
			// Two workers raise the monument (building 102) in 12 s from the first order; the gold time is 10 s.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 3, "click 102", "wait 0.1", "click 700 48", "wait 0.5", "click 700 48", "wait 19.5", "screen"));
			Assert.Contains("\"Mission completed!\"", output);
			Assert.DoesNotContain("\"Gold medal time!\"", output);
			Assert.Contains("\"Restart\"", output);
			Assert.Contains("\"Continue\"", output);
			string progress = run.SaveFile("Alice/Episodes/FullGame");
			Assert.Contains("HighestLevelCompleted = 3\n", progress);
			Assert.Contains("Gold = 0,0,0,0,", progress);
			Assert.Contains("levelTime = 0,600,600,12,", progress);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void ALevelPlayedAfterAnotherStartsItsClockAtZero()
	{
		using (var run = new GameRun())
		{
			// 10 s on level 2 with its clock running, left through the pause menu; then level 1 (its lot
			// 101 now numbered 107, at 339 544: building numbers keep rising across levels) is won in its own 6 s.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 2, ["click 101", "wait 0.1", "click 700 48", "wait 10", PauseMenu, "wait 0.1", "click 487 332", "wait 2",
				.. Steps.PlayLevel(1)[2..], .. BuildHut("339 544"), "wait 20", "screen"]));
			Assert.Contains("\"Gold medal time!\"", output);
			Assert.Contains("levelTime = 0,6,", run.SaveFile("Alice/Episodes/FullGame"));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AGameSavedFromThePauseMenuContinuesWhereItWasLeft()
	{
		using (var run = new GameRun())
		{
			// The worker is building the hut when the game is saved.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 1, [.. BuildHut("101"), "wait 4", PauseMenu, "wait 0.5", PauseMainMenu, "wait 1", "screen"]));
			Assert.Contains("\"Main menu\"", output);
			Assert.Contains("GameSaved = Completed\n", run.SaveFile("Alice/Profile"));
			string gameplay = run.SaveFile("Alice/Gameplay");
			Assert.Contains("GameStateGold = 80\n", gameplay);
			Assert.Contains(":::_CurrentState=InConstruction:::", gameplay);

			output += run.Play(Steps.Start(Play, "wait 0.5", "screen", Yes, "wait 4", "click TIP_CLICK", "wait 0.5", "screen", "wait 14", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Continue level 1?\"", screens[2]);
			// The gold spent, and the only worker still at work on the hut, which he then finishes.
			Assert.Contains("\"80\"", screens[3]);
			Assert.Contains("\"0/1\"", screens[3]);
			Assert.Contains("\"Mission completed!\"", screens[4]);
			// 4 s played before the save, 2 s after it.
			Assert.Contains("levelTime = 0,6,0,", run.SaveFile("Alice/Episodes/FullGame"));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void Level40WonEndsTheGameWithTheLastCinematicTheCreditsAndThePyramidInTheCity()
	{
		using (var run = new GameRun())
		{
			// Levels 1 to 39 done, cinematics 1 to 4 watched: two workers raise level 40's monument (building 102).
			string[] commands = Steps.PlayUnlockedLevel(run, 40, "click 102", "wait 0.1", "click 700 48", "wait 0.5", "click 700 48", "wait 20", "screen",
				EndContinue, "wait 6", "click BackButton", "wait 5", "screen", "wait 5", "screen", "click 751 236", "wait 3", "screen");
			string episode = run.DataPath + "/Alice/Episodes/FullGame.txt";
			System.IO.File.WriteAllText(episode, System.IO.File.ReadAllText(episode).Replace("CinematicPlayed = 0,1,1,1,1,1", "CinematicPlayed = 0,1,1,1,1,0"));
			string output = run.Play(commands);
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Mission completed!\"", screens[1]);
			// The first gold medal leads through the city, whose Continue plays the last cinematic, then the credits.
			Assert.Contains("\"Your city will stand for ever.\"", screens[2]);
			Assert.Contains("\"Credits\"", screens[3]);
			// Their Back shows the city with the finished game's pyramid.
			Assert.Contains("\"The city of Alice\"", screens[4]);
			string progress = run.SaveFile("Alice/Episodes/FullGame");
			Assert.Contains("HighestLevelCompleted = 40\n", progress);
			Assert.Contains("CinematicPlayed = 0,1,1,1,1,1\n", progress);
			Assert.Contains("PyramidAlreadyUnlocked = 1\n", progress);
			Assert.DoesNotContain("Error:", output);
		}
	}
}

[CollectionDefinition("Eclipse", DisableParallelization = true)]
public class EclipseCollection
{
}

// The eclipse of level 38: played from the world map, then in-process through the game's own classes
// as the loading screen and the level call them (shared static state, so it runs alone and resets it).
[Collection("Eclipse")]
public class EclipseTests
{
	// Frames of the level: the service manager updates the eclipse once each.
	static UnityEngine.Color Play(UnityEngine.Material material, float seconds)
	{
		for (int frame = 0; frame < seconds * 30; frame++)
		{
			UnityEngine.EngineHost.Frame();
			EclipseHandler.Instance().Update();
		}
		return material.color;
	}

	[Fact]
	public void Level38DarkensWithTheLevelTimeUntilItsScenarioEndsTheEclipse()
	{
		using (var run = new GameRun())
		{
			// Level 38 (level 1's layout) loads from the world map with its scenario, and the hut ends it.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 38, "click 101", "wait 0.5", "click 700 48", "wait 0.5", "click 600 48", "wait 8", "screen"));
			Assert.Contains("\"Mission completed!\"", output);
			Assert.DoesNotContain("Error:", output);
		}
		ParamsObject param = LoadLevelHelper.GetOrCreateParamObject();
		UnityEngine.GameObject ground = new UnityEngine.GameObject("Ground", typeof(UnityEngine.MeshRenderer));
		UnityEngine.Material material = ground.renderer.material;
		try
		{
			// Level 38 (120 s level time) loads and its background registers; the first order starts the clock.
			param.mLevelToLoad = 38;
			ResourceManager.Instance().SetInitialResources(100, 0, 0, 1, 1, 120, 10);
			EclipseHandler.OnLevelWasLoaded(-1);
			AudioManager.OnLevelWasLoaded(-1);
			ScenarioManager.OnLevelWasLoaded(38);
			ScenarioManager.ActivateScenario();
			EclipseHandler.Instance().RegisterMaterial(material);
			UnityEngine.Color dawn = material.color;
			ResourceManager.Instance().StartLevelTimer(true, false);
			// From 30 % to 70 % of the way to the day blue (r 173/255) over the level time.
			Assert.Equal(0.904, dawn.r, 3);
			Assert.Equal(0.839, Play(material, 60).r, 3);
			// The scenario's command, delivered as the scenario delivers it, fades back to white in 5 s.
			ScenarioManager.SkipScenario();
			Assert.Equal(0.920, Play(material, 2.5f).r, 3);
			UnityEngine.Color after = Play(material, 3);
			// White again, and as opaque as before: the ground does not vanish.
			Assert.Equal(new[] { 1f, 1f, 1f, 1f }, new[] { after.r, after.g, after.b, after.a });
		}
		finally
		{
			param.mLevelToLoad = 0;
			EclipseHandler.Instance().SetLevel();
			ScenarioManager.OnLevelWasLoaded(0);
			ResourceManager.Instance().ResetAllResourcesToZero();
			foreach (string name in new[] { "Sound Owner", "Pausable Sound Owner" })
				UnityEngine.Object.Destroy(UnityEngine.GameObject.Find(name));
			UnityEngine.Object.Destroy(param.gameObject);
			UnityEngine.Object.Destroy(ground);
			UnityEngine.EngineHost.Frame();
		}
	}
}
