using Xunit;

// The economy jobs: the sanctuary, the quarry, a monument raised by workers, the port. Buildings are
// clicked by their id (100, 101, … in level-file order), bottom-menu buttons by their point (x ≈ 600,
// 700, 800, 900 for the first to fourth slot). Leaving the level saves it, so the results are read
// from the saved game.
public class EconomyTests
{
	[Fact]
	public void SanctuaryHiresAWorkerAndAPriestThenUpgradesWorkersToCamelsAndElephants()
	{
		using (var run = new GameRun())
		{
			// Level 3: the sanctuary is building 100; each hire or upgrade trains 5 s.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 3, "click 100", "wait 0.1", "click 600 48", "wait 5.5", "click 700 48", "wait 5.5", "click 800 48", "wait 5.5", "click 900 48", "wait 5.5"));
			string save = run.SaveFile("Alice/Gameplay");
			Assert.Contains("GameStateGold = 800", save); // 1000 - 20 - 30 - 50 - 100
			Assert.Contains("GameStateTotalWorkers = 4", save);
			Assert.Contains("GameStateTotalPriests = 2", save);
			Assert.Contains("GameStateSpruceUp = CharacterType_Elephant", save);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void QuarryTradeSendsWorkersWhoBringStoneForGold()
	{
		using (var run = new GameRun())
		{
			// Level 3: the quarry is building 101; the third trade sends all 3 workers, each its own, for
			// 40 gold and 10 s; each brings 100 stone home, and the trades are offered again.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 3, "click 101", "wait 0.1", "click 800 48", "wait 16", "click 101", "wait 0.1", "screen"));
			string save = run.SaveFile("Alice/Gameplay");
			Assert.Contains("GameStateGold = 960", save);
			Assert.Contains("GameStateStone = 500", save);
			Assert.Contains("GameStateAvailableWorkers = 3", save);
			Assert.Contains("click Button(Clone)  800 48", output.Substring(output.LastIndexOf("> screen")));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void MenusRefuseAQuarryTradeWithoutEnoughFreeWorkersAndAnElephantBeforeTheCamel()
	{
		using (var run = new GameRun())
		{
			// Level 3: one of the 3 workers goes to the monument, so the third quarry trade (3
			// workers) is refused; the elephant (fourth sanctuary button) needs camels first.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 3, "click 102", "wait 0.1", "click 700 48", "click 101", "wait 0.1", "click 800 48", "click 100", "wait 0.1", "click 900 48", "wait 6"));
			string save = run.SaveFile("Alice/Gameplay");
			Assert.Contains("_CurrentState=Waiting:::mUniqueID=101", save);
			Assert.Contains("GameStateAvailableWorkers = 2", save);
			Assert.Contains("GameStateSpruceUp = CharacterType_Worker", save);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void WorkersInEaterModeRaiseTheMonumentToItsLastStage()
	{
		using (var run = new GameRun())
		{
			// Level 3: Pyramid_1 is building 102; two workers eat 100 gold and 40 stone through
			// Pyramid_2 up to Pyramid_3, then go home.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 3, "click 102", "wait 0.1", "click 700 48", "wait 0.5", "click 700 48", "wait 14"));
			string save = run.SaveFile("Alice/Gameplay");
			Assert.Contains("mCurrentBuildingInfo=Pyramid_3", save);
			Assert.Contains("GameStateGold = 900", save);
			Assert.Contains("GameStateStone = 160", save);
			Assert.Contains("GameStateAvailableWorkers = 3", save);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void PriestOpensThePortThenTradesWithTheShip()
	{
		using (var run = new GameRun())
		{
			// Level 5: the port is building 105; opening costs 20 gold and takes 5 s, the first ship
			// comes 5 s later with one of the port's offers (20 stone for 50 gold, or 40 gold for 30
			// stone), the trade takes 5 s, then the priest brings the goods home. Gold is not checked:
			// the den's thief takes some meanwhile.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 5, "click 105", "wait 0.1", "click 600 48", "wait 14.5", "click 105", "wait 0.1", "click 780 48", "wait 16"));
			string save = run.SaveFile("Alice/Gameplay");
			Assert.Matches("GameStateStone = (80|130)\n", save);
			Assert.Contains("GameStateAvailablePriests = 2", save);
			Assert.Contains("_CurrentState=StatePortWaitingForTrade", save);
			Assert.DoesNotContain("Error:", output);
		}
	}
}
