using Xunit;

// Level 1 from start to end: its tutorial, the end of the level with the medal and the progress
// it saves, and a game saved from the pause menu and continued later from the main menu.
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
	public void TheTutorialLocksTheLotsUntilItIsReadOrSkipped()
	{
		using (var run = new GameRun())
		{
			string output = run.Play(Steps.PlayUnlockedLevel(run, 1, "wait 1", "screen", "click 101", "wait 1", "screen",
				"click ScenarioDisplay_skip", "wait 0.5", "click 101", "wait 0.5", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Welcome! Your people need a town.\"", screens[1]);
			// A click anywhere turns the page; the lot it fell on stays shut.
			Assert.Contains("\"Click a lot, then build a house on it.\"", screens[2]);
			Assert.Contains("click ScenarioDisplay_skip", screens[2]);
			Assert.DoesNotContain("\"Lot\"", screens[2]);
			Assert.DoesNotContain("click ScenarioDisplay_continue", screens[3]);
			Assert.Contains("\"Lot\"", screens[3]);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AHutEndsLevel1WithGoldAndAReplayKeepsTheBestTime()
	{
		using (var run = new GameRun())
		{
			string output = run.Play(Steps.PlayUnlockedLevel(run, 1, [.. BuildHut("101"), "wait 20", "screen", EndContinue, "wait 2", "screen"]));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Mission completed!\"", screens[1]);
			Assert.Contains("\"Gold medal time!\"", screens[1]);
			// A first gold medal leads through the player's city, with no restart offered.
			Assert.DoesNotContain("\"Restart\"", screens[1]);
			Assert.Contains("\"The city of Alice\"", screens[2]);
			string progress = run.SaveFile("Alice/Episodes/FullGame");
			Assert.Contains("HighestLevelCompleted = 1\n", progress);
			Assert.Contains("Gold = 0,1,0,", progress);
			Assert.Contains("levelTime = 0,6,0,", progress);

			// The far lot takes longer: the level is won again, the best time stays.
			output += run.Play(Steps.Start(Steps.PlayLevel(1, [.. BuildHut("102"), "wait 22", "screen", EndContinue, "wait 2", "screen"])));
			screens = output.Split("> screen");
			Assert.Contains("\"Restart\"", screens[3]);
			Assert.Contains("click LevelButton2", screens[4]);
			Assert.Contains("\"00'06\"", screens[4]);
			Assert.Contains("levelTime = 0,6,0,", run.SaveFile("Alice/Episodes/FullGame"));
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
}
