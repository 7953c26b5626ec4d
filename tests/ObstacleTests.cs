using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The obstacle, treasure and thief jobs of levels 4 and 5, and the road rules they rest on. Level 4
// (roads A1-A2-A3-A4 and A2-B1-B2-B3): sanctuary 100 at A1, build site 101 at A2, the rock 102 on
// A2-A3 with the treasure 103 behind it, the nomads 104 on A3-A4 before build site 105, the crocodile
// 106 on B1-B2 before build site 107, the broken bridge 108 on B2-B3 before build site 109. Obstacle
// menus, the dig menu and the sanctuary's camel button all have a button at 800 48.
public class ObstacleTests
{
	const string Act = "click 800 48", NoRoad = "\"No road leads here.\"";

	// The building a character of the saved game was last sent to (characters in the game's order).
	static string Destination(GameRun run, int character)
	{
		return Regex.Match(run.SaveFile("Alice/Gameplay"), "GameStateCharacters_" + character + " = [^\n]*?:::mDestination=(\\w+)").Groups[1].Value;
	}

	[Fact]
	public void ClearingTheRockOpensTheRoadToTheTreasureWhichTheNearestFreeWorkerDigs()
	{
		using (var run = new GameRun())
		{
			// Worker 0 clears the rock; worker 1 stays at the sanctuary. Right after, worker 0 stands by
			// the rock, nearer the treasure than the sanctuary is, so it goes to dig. Right after the
			// dig it stands farther from build site 101 than the sanctuary, so worker 1 goes there.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 4, "click 103", "wait 0.1", "screen", "click 102", "wait 0.1", Act, "wait 6.5",
				"click 103", "wait 0.1", "screen", Act, "wait 6.6", "screen", "click 101", "wait 0.1", "click 700 48", "wait 0.1", "click 700 48"));
			string[] screens = output.Split("> screen");
			Assert.Contains(NoRoad, screens[1]);
			Assert.DoesNotContain("click Button(Clone)  800 48", screens[1]);
			Assert.DoesNotContain("click 102 ", screens[2]);
			Assert.DoesNotContain(NoRoad, screens[2]);
			Assert.Contains("click Button(Clone)  800 48", screens[2]);
			Assert.Contains("\"Found 200 gold!\"", screens[3]);
			Assert.Contains("\"700\"", screens[3]);
			Assert.Equal("103", Destination(run, 0));
			Assert.Equal("101", Destination(run, 1));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void PayingTheNomadsOpensTheRoadBehindThem()
	{
		using (var run = new GameRun())
		{
			// The nomads stand behind the rock: first the rock goes, then a priest pays them 50 gold.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 4, "click 104", "wait 0.1", "screen", "click 102", "wait 0.1", Act, "wait 6.5",
				"click 105", "wait 0.1", "screen", "click 104", "wait 0.1", Act, "wait 3", "click 105", "wait 0.1", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains(NoRoad, screens[1]);
			Assert.Contains(NoRoad, screens[2]);
			Assert.DoesNotContain("click 104 ", screens[3]);
			Assert.DoesNotContain(NoRoad, screens[3]);
			Assert.Contains("\"Lot\"", screens[3]);
			Assert.Contains("\"450\"", screens[3]);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void OnlyCamelWorkersRemoveTheCrocodileThenTheBridgeIsRepairedWithStone()
	{
		using (var run = new GameRun())
		{
			// Plain workers cannot: the button sends nobody. Camels cost 50 gold; the bridge 30 stone.
			string output = run.Play(Steps.PlayUnlockedLevel(run, 4, "click 106", "wait 0.1", Act, "wait 0.1", "screen",
				"click 100", "wait 0.1", Act, "wait 5.5", "click 106", "wait 0.1", Act, "wait 6.5", "click 109", "wait 0.1", "screen",
				"click 108", "wait 0.1", Act, "wait 6", "click 109", "wait 0.1", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"2/2\"", screens[1]);
			Assert.DoesNotContain("click 106 ", screens[2]);
			Assert.Contains(NoRoad, screens[2]);
			Assert.Contains("\"450\"", screens[3]);
			Assert.Contains("\"170\"", screens[3]);
			Assert.DoesNotContain(NoRoad, screens[3]);
			Assert.Contains("\"Lot\"", screens[3]);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AThiefStealsFromTheSanctuaryUnlessItIsCaughtAndHeldOrShakenAfterwards()
	{
		// Level 5: sanctuary 100, temple 101, house 102, build site 103, thief den 104. Thieves come
		// (the first within 20 s) once the level clock runs, which the first errand, a house built on
		// 103, starts. Left alone, the thief takes 50 gold at the sanctuary. Caught on its way back and
		// dragged to and fro (each 200 px jerk is a shake, each shake gives back a fifth), it returns
		// all 50 after five shakes and vanishes.
		string[] house = { "click 103", "wait 0.1", "click 700 48", "wait 0.1", "click 700 48" };
		using (var run = new GameRun())
		{
			string output = run.Play(Steps.PlayUnlockedLevel(run, 5, [.. house, "wait 16.4", "screen",
				"drag 305 528 505 528 305 528 505 528 305 528 505 528 305 528", "wait 1", "screen"]));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"210\"", screens[1]);
			Assert.Contains("click Character(Clone)  305 528", screens[1]);
			Assert.Contains("\"260\"", screens[2]);
			Assert.Contains("\"+50\"", screens[2]);
			Assert.DoesNotContain("Character(Clone) ", screens[2]);
			Assert.DoesNotContain("Error:", output);
		}
		// Clicked as soon as it shows, the thief is caught and held where it stands, then vanishes after
		// 5 s without reaching the sanctuary.
		using (var run = new GameRun())
		{
			string[] poll = Enumerable.Range(0, 30).SelectMany(i => new[] { "wait 0.5", "click Character(Clone)", "screen" }).ToArray();
			string output = run.Play(Steps.PlayUnlockedLevel(run, 5, [.. house, .. poll]));
			string[] screens = output.Split("> screen");
			// Where the thief is shown, screen after screen: after the catch, always the same point.
			var thief = Regex.Matches(output, "click Character\\(Clone\\) .*").Select(m => m.Value).ToList();
			Assert.True(thief.Count >= 5);
			Assert.Single(thief.Skip(1).Distinct());
			Assert.DoesNotContain("Character(Clone) ", screens[screens.Length - 1]);
			Assert.Contains("\"260\"", screens[screens.Length - 1]);
			Assert.DoesNotContain("\"-50\"", output);
			Assert.DoesNotContain("Error:", output);
		}
	}
}
