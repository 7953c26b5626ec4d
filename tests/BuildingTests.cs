using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

// The building jobs: select a building, read what a menu button does and costs, build on a lot, upgrade and demolish a house, collect rent,
// empty a temple, trade at the market, build an embellishment, and the road a worker walks. Level 2:
// sanctuary 100, house 101, temple 102, market 103, lot 104 on the road A1-A5, lot 105 round the
// corner A5-A6. Bottom-menu buttons are clicked by their point (y 48).
public class BuildingTests
{
	// The type a building of the saved game has become.
	static string Building(GameRun run, int id)
	{
		return Regex.Match(run.SaveFile("Alice/Gameplay"), "mUniqueID=" + id + ":::[^\n]*?:::mCurrentBuildingInfo=(\\w+)").Groups[1].Value;
	}

	[Fact]
	public void SelectingABuildingShowsItsMenuAndAClickOnTheGroundClosesIt()
	{
		using (var run = new GameRun())
		{
			// From a house (with its rent bar) to the temple, to the market, then to the ground.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 2, "click 101", "wait 0.1", "screen", "click 102", "wait 0.1", "screen",
				"click 103", "wait 0.1", "click 512 200", "wait 0.1", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Hut\"", screens[1]);
			Assert.Contains("\"Rent: 10 gold\"", screens[1]);
			Assert.Contains("click Button(Clone)  800 48", screens[1]);
			Assert.Contains("\"Temple\"", screens[2]);
			Assert.Contains("\"0 / 200\"", screens[2]);
			Assert.DoesNotContain("\"Hut\"", screens[2]);
			Assert.DoesNotContain("click Button(Clone)", screens[3].Replace("click Button(Clone) \"Menu\"  84 629", ""));
			Assert.DoesNotContain("\"Market\"", screens[3]);
			Assert.Contains("\"Level 2\"", screens[3]);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AMenuButtonTellsWhatItDoesAndCostsWhileThePointerIsOverIt()
	{
		using (var run = new GameRun())
		{
			// Level 1's lot: its house button tells the kinds of houses; in that menu, the hut button its
			// title, gold cost (20), workers (1) and rent (10); the popup goes once the pointer leaves.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 1, "wait 1", "click ScenarioDisplay_skip", "wait 0.5", "click 101", "wait 0.5", "move 700 48", "screen",
				"click 700 48", "wait 0.5", "move 600 48", "wait 0.1", "screen", "move 512 300", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Houses\"", screens[1]);
			Assert.Contains("\"A hut, a house or a villa: the bigger, the more rent it brings.\"", screens[1]);
			Assert.Contains("\"Hut\"\ntext  TextLithosBlack(Clone)  \"20\"", screens[2]);
			Assert.DoesNotContain("\"Hut\"", screens[3]);
			Assert.DoesNotContain("\"20\"", screens[3]);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AMarketOrderedOnALotIsBuiltByAWorker()
	{
		using (var run = new GameRun())
		{
			// The lot's "special" button, then the market: 60 gold, one worker, 5 s of work.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 2, "click 104", "wait 0.1", "click 800 48", "wait 0.1", "click 800 48", "wait 0.1", "screen",
				"wait 9", "click 104", "wait 0.1", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"440\"", screens[1]);
			Assert.Contains("\"1/2\"", screens[1]);
			Assert.Contains("\"Market\"", screens[2]);
			Assert.Contains("\"2/2\"", screens[2]);
			Assert.Equal("Market", Building(run, 104));
			Assert.Contains("GameStateGold = 440\n", run.SaveFile("Alice/Gameplay"));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AWorkerSentToABuildingWalksAPathAlongTheLevelsRoads()
	{
		using (var run = new GameRun())
		{
			// A hut on lot 105: the road runs east from the sanctuary's A1 to A5, then turns south to
			// A6. Two seconds on, the worker is on the straight part, where a beeline to A6 would not be.
			run.Play(Steps.PlayUnlockedLevel(run, 2, "click 105", "wait 0.1", "click 700 48", "wait 0.1", "click 600 48", "wait 2"));
			Match worker = Regex.Match(run.SaveFile("Alice/Gameplay"), "ClassType=WorkerCharacter:::[^\n]*?mOriginLocation=A1\\|[^\n]*?mDestinationLocation=A6\\|[^\n]*?" +
				"mSerializeCenterPos=([-\\d.]+)\\|([-\\d.]+):::[^\n]*?_State=Character\\+CharacterStateRunning:::");
			Assert.True(worker.Success);
			// The sprite is drawn 1 to the left of and 20 above the point it walks; A1 is (81.2, 224.2) and
			// A5 (695.6, 322.5) on screen.
			float x = float.Parse(worker.Groups[1].Value, CultureInfo.InvariantCulture) + 1f;
			float y = float.Parse(worker.Groups[2].Value, CultureInfo.InvariantCulture) + 20f;
			Assert.InRange(x, 300f, 690f);
			Assert.InRange(y - (224.2f + (x - 81.2f) * (322.5f - 224.2f) / (695.6f - 81.2f)), -1f, 1f);
		}
	}

	[Fact]
	public void AHouseIsUpgradedAndThenDemolished()
	{
		using (var run = new GameRun())
		{
			// The upgrade costs 40 gold and 10 stone and doubles the rent; demolishing leaves a lot.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 2, "click 101", "wait 0.1", "click 700 48", "wait 7", "click 101", "wait 0.1", "screen",
				"click 800 48", "wait 7", "click 101", "wait 0.1", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Hut +\"", screens[1]);
			Assert.Contains("\"Rent: 20 gold\"", screens[1]);
			Assert.Contains("\"Lot\"", screens[2]);
			Assert.Equal("BuildSite", Building(run, 101));
			string save = run.SaveFile("Alice/Gameplay");
			Assert.Contains("GameStateGold = 460\n", save);
			Assert.Contains("GameStateStone = 290\n", save);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void APriestCollectsTheRentAndAnotherEmptiesTheTempleThatGotHalfOfIt()
	{
		using (var run = new GameRun())
		{
			// The hut's 10 gold of rent is ready after 10 s; a click on the hut sends a priest for it.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 2, "wait 10", "click 101", "wait 5", "click 102", "wait 0.1", "screen",
				"click 700 48", "wait 5", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"510\"", screens[1]);
			Assert.Contains("\"5 / 200\"", screens[1]);
			Assert.Contains("\"515\"", screens[2]);
			Assert.Contains("\"0 / 200\"", screens[2]);
			Assert.Contains("GameStateAvailablePriests = 2\n", run.SaveFile("Alice/Gameplay"));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void APriestTradesStoneForGoldAtTheMarket()
	{
		using (var run = new GameRun())
		{
			// The first offer (100 stone for 200 gold) opens after 1.6 s.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 2, "click 103", "wait 1.8", "screen", "click 500 48", "wait 7"));
			Assert.Contains("\"_100   200_\"", output.Split("> screen")[1]);
			string save = run.SaveFile("Alice/Gameplay");
			Assert.Contains("GameStateGold = 700\n", save);
			Assert.Contains("GameStateStone = 200\n", save);
			Assert.Contains("GameStateAvailablePriests = 2\n", save);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AFountainRaisesTheJoyAndWithItTheRentRate()
	{
		using (var run = new GameRun())
		{
			// Level 3: the garden is building 103, the hut 105. A fountain costs 30 gold and gives 10
			// joy, which runs the rent timer 10 / 100 of half faster than the hut's other timer, which
			// started with it, from the fountain's end (8.3 s) to the quit (9.5 s).
			string output = run.Play(Steps.PlayUnlockedLevel(run, 3, "click 103", "wait 0.1", "click 500 48", "wait 9", "click 103", "wait 0.1", "screen"));
			Assert.Contains("\"Joy: +10\"", output.Split("> screen")[1]);
			Assert.Equal("Fountain", Building(run, 103));
			string save = run.SaveFile("Alice/Gameplay");
			Assert.Contains("GameStateGold = 970\n", save);
			Assert.Contains("GameStateJoy = 10\n", save);
			Match hut = Regex.Match(save, "mUniqueID=105:::[^\n]*?:::mBuildingTimer=([\\d.]+)\\|[^:]*:::mCollectTimer=([\\d.]+)\\|True:::");
			Assert.InRange(float.Parse(hut.Groups[2].Value, CultureInfo.InvariantCulture) - float.Parse(hut.Groups[1].Value, CultureInfo.InvariantCulture), 0.04f, 0.08f);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void OrdersWithoutAFreeWorkerOrWithAnEmptyTempleAreRefused()
	{
		using (var run = new GameRun())
		{
			// Both workers go to build huts; then the house's upgrade and demolish, and the temple's
			// collect and demolish, are clicked.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 2, "click 104", "wait 0.1", "click 700 48", "wait 0.1", "click 600 48", "wait 0.1",
				"click 105", "wait 0.1", "click 700 48", "wait 0.1", "click 600 48", "wait 0.1", "click 101", "wait 0.1", "click 700 48", "wait 0.1",
				"click 800 48", "wait 0.1", "click 102", "wait 0.1", "click 700 48", "wait 0.1", "click 800 48", "wait 0.5", "screen"));
			string screen = output.Split("> screen")[1];
			Assert.Contains("\"460\"", screen);
			Assert.Contains("\"0/2\"", screen);
			Assert.Contains("\"2/2\"", screen);
			Assert.Contains("click Button(Clone)  800 48", screen);
			string save = run.SaveFile("Alice/Gameplay");
			Assert.Contains("_CurrentState=Waiting:::mUniqueID=101:::", save);
			Assert.Contains("_CurrentState=Waiting:::mUniqueID=102:::", save);
			Assert.DoesNotContain("Error:", output);
		}
	}
}
