using System.IO;
using Xunit;

// The menu jobs: start, profiles, damaged saves, settings, credits, quit. The menu buttons are all
// named "Button(Clone)", so they are clicked by their screen point.
public class MenuTests
{
	const string Profiles = "click 745 493", Settings = "click 745 429", Extras = "click 745 365", Quit = "click 745 301";
	const string Slot0 = "click 725 557", Slot1 = "click 725 493", Delete0 = "click 870 561", Delete1 = "click 870 497";
	const string Ok = "click 745 301", Yes = "click 745 365", Back = "click 751 236", Credits = "click 745 557";
	const string MusicDown = "click 637 428", SoundUp = "click 837 522", SoundDown = "click 637 522", FullScreen = "click 745 365";

	[Fact]
	public void StartSkipsTheSplashOnAClickAndAsksForAName()
	{
		using (var run = new GameRun())
		{
			// Without the click the splash and the movie last about 5 s.
			string output = run.Play(Steps.Start("screen"));
			Assert.Contains("\"Enter your name\"", output);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void CreatingAProfileSavesItAndOpensTheMainMenu()
	{
		using (var run = new GameRun())
		{
			string output = run.Play(Steps.StartAs("Alice", "screen"));
			Assert.Contains("\"Main menu\"", output);
			Assert.Contains("\"Alice\n0%\"", output);
			Assert.Contains("Index = 0", run.SaveFile("Alice/Profile"));
			output += run.Play(Steps.Start("screen"));
			Assert.Contains("\"Main menu\"", output.Substring(output.LastIndexOf("> screen")));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void NameEntryRefusesAnEmptyOrTakenName()
	{
		using (var run = new GameRun())
		{
			// Not letters or digits are dropped, and names compare without case: "a-LI ce" is "Alice".
			string output = run.Play(Steps.StartAs("Alice", Profiles, Slot1, "wait 0.1", Steps.TypeName(""), Ok, "screen", Steps.TypeName("a-LI ce"), Ok, "key Return", "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"The name is empty.\"", screens[1]);
			Assert.Contains("\"This name is already used.\"", screens[2]);
			Assert.DoesNotContain("\"Main menu\"", screens[1] + screens[2]);
			Assert.Single(Directory.GetDirectories(run.DataPath));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void TheChosenProfileIsKeptAcrossARestart()
	{
		using (var run = new GameRun())
		{
			// A profile just made in another slot is still the current one at the next start. Each time the
			// name field is shown its default name is selected, so typing replaces it.
			run.Play(Steps.Start("type Alice", "key Return", "wait 0.1", Profiles, Slot1, "wait 0.1", "type Bob", "key Return"));
			string output = run.Play(Steps.Start("screen", Profiles, Slot0, "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Bob\n0%\"", screens[1]);
			Assert.Contains("\"Alice\n0%\"", screens[2]);
			Assert.Contains("CurrentProfileIndex = 0", run.SaveFile("Globals"));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void DeletingAProfileRemovesItsSavesButNotTheCurrentOne()
	{
		using (var run = new GameRun())
		{
			string output = run.Play(Steps.StartAs("Alice", Profiles, Slot1, "wait 0.1", Steps.TypeName("Bob"), "key Return", Profiles, Delete0, "screen", Yes, Delete1, "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Delete the profile Alice?\"", screens[1]);
			Assert.Contains("\"The current profile cannot be deleted.\"", screens[2]);
			Assert.False(Directory.Exists(Path.Combine(run.DataPath, "Alice")));
			Assert.Contains("Index = 1", run.SaveFile("Bob/Profile"));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void ADamagedSaveIsReportedOnceAndRewritten()
	{
		using (var run = new GameRun())
		{
			// Damaged settings on a first start: after the warning the player still names a profile.
			File.WriteAllText(Path.Combine(run.DataPath, "Globals.txt"), "Language = English\nMusicVolume\n");
			string output = run.Play(Steps.Start("screen", Ok, "wait 0.1", "screen", Steps.TypeName("Alice"), "key Return"));
			Assert.Contains("\"The settings were damaged and have been reset.\n\"", output);
			Assert.Contains("\"Enter your name\"", output);
			File.AppendAllText(Path.Combine(run.DataPath, "Alice", "Profile.txt"), "oops\n");
			output = run.Play(Steps.Start("screen", Ok, "screen"));
			Assert.Contains("\"A profile was damaged and has been reset.\n\n\"Alice\"\"", output);
			Assert.Contains("\"Main menu\"", output);
			output = run.Play(Steps.Start("screen"));
			Assert.DoesNotContain("damaged", output);
			Assert.Contains("\"Main menu\"", output);
			Assert.DoesNotContain("Error:", output);

			// Damaged progress (levels 1-3 completed, level 3 last played) is reset as a whole: Play
			// starts the episode afresh, and the world map offers level 1 with no error.
			run.Play(Steps.ToWorldMap("Alice"));
			string episode = Path.Combine(run.DataPath, "Alice", "Episodes", "FullGame.txt");
			File.WriteAllText(episode, File.ReadAllText(episode).Replace("HighestLevelCompleted = 0", "HighestLevelCompleted: 3").Replace("LastLevelPlayed = 1", "LastLevelPlayed = 3"));
			output = run.Play(Steps.Start(Ok, "wait 0.1", Credits, "wait 2", "click FadeMask", "wait 1", "screen"));
			Assert.Contains("click LevelButton1 ", output);
			Assert.Contains("LastLevelPlayed = 1\n", run.SaveFile("Alice/Episodes/FullGame"));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AProfileDamagedInItsSlotIsStillListed()
	{
		using (var run = new GameRun())
		{
			// Nefer in slot 0, then Tiye in slot 2, the current one; Tiye's slot is damaged.
			run.Play(Steps.StartAs("Nefer", Profiles, "click 725 429", "wait 0.1", Steps.TypeName("Tiye"), "key Return"));
			string profile = Path.Combine(run.DataPath, "Tiye", "Profile.txt");
			File.WriteAllText(profile, File.ReadAllText(profile).Replace("Index = 2", "Index = two"));
			string output = run.Play(Steps.Start(Ok, "wait 0.1", "screen", Profiles, "screen"));
			string[] screens = output.Split("> screen");
			Assert.Contains("\"Main menu\"", screens[1]);
			Assert.Contains("\"Tiye\n0%\"", screens[1]);
			Assert.Contains("\"Nefer (0%)\"", screens[2]);
			Assert.Contains("\"Tiye (0%)\"", screens[2]);
			Assert.Contains("Index = 2", run.SaveFile("Tiye/Profile"));
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void VolumesAreKeptAcrossARestart()
	{
		using (var run = new GameRun())
		{
			// The sound is at its top, 10, so "+" leaves it there.
			run.Play(Steps.StartAs("Alice", Settings, MusicDown, MusicDown, SoundUp, SoundDown));
			string globals = run.SaveFile("Globals");
			Assert.Contains("MusicVolume = 8", globals);
			Assert.Contains("SoundVolume = 9", globals);
			string output = run.Play(Steps.Start(Settings, "screen"));
			Assert.Contains("text  ButtonText(Clone)  \"8\"", output);
			Assert.Contains("text  ButtonText(Clone)  \"9\"", output);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void FullScreenIsKeptAcrossARestart()
	{
		using (var run = new GameRun())
		{
			run.Play(Steps.StartAs("Alice", Settings, FullScreen, "wait 0.1"));
			Assert.Contains("Fullscreen = 1", run.SaveFile("Globals"));
			string output = run.Play(Steps.Start(Settings, "screen"));
			Assert.Contains("\"Windowed\"", output);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void SettingsShowTheVersionAndExtrasTheCredits()
	{
		using (var run = new GameRun())
		{
			string output = run.Play(Steps.StartAs("Alice", Settings, "screen", Back, Extras, Credits, "wait 1.5", "screen"));
			Assert.Contains("\"Version: 1.0.0\"", output);
			Assert.Contains("\"Design\"", output);
			Assert.Contains("\"The design team\"", output);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void QuitAfterConfirmingEndsTheGame()
	{
		using (var run = new GameRun())
		{
			string output = run.Play(Steps.StartAs("Alice", Quit, "screen", Yes, "screen"));
			Assert.Contains("\"Do you really want to quit?\"", output);
			Assert.EndsWith("> " + Yes, output.TrimEnd());
			Assert.DoesNotContain("Error:", output);
		}
	}
}
