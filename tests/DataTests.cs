using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The shipped data as a player meets it: the levels from the world map, the saved language, a house's rent timer.
public class DataTests
{
	// A profile that has completed levels 1 to 4, in the episode save the game wrote on its first way
	// to the world map (past the first cinematic).
	static GameRun FourLevelsDone()
	{
		var run = new GameRun();
		run.Play(Steps.StartAs("Alice", "click 745 557", "wait 3", "click FadeMask", "wait 1"));
		string episode = Path.Combine(run.DataPath, "Alice", "Episodes", "FullGame.txt");
		string saved = File.ReadAllText(episode);
		Assert.Contains("HighestLevelCompleted = 0", saved);
		File.WriteAllText(episode, saved.Replace("HighestLevelCompleted = 0", "HighestLevelCompleted = 4"));
		return run;
	}

	// Quitting inside a level saves it, which is the save job's: only what ran before counts here.
	static string BeforeQuit(string output)
	{
		return output.Substring(0, output.IndexOf("> quit"));
	}

	[Fact]
	public void EachShippedLevelIsBuiltFromTheWorldMap()
	{
		using (var run = new GameRun())
		{
			// A profile that has completed levels 1 to 39 (level 1 played last) plays each level in turn, back
			// to the world map each time through the pause menu (its Menu, then World map); the map shows
			// the level left, and the next one beside it.
			int[] levels = [.. Enumerable.Range(1, 40)];
			string[] leave = ["screen", "click 84 629", "wait 0.1", "click 487 332", "wait 2"];
			Steps.PlayUnlockedLevel(run, 40); // only its saves: the levels are played below
			string episode = Path.Combine(run.DataPath, "Alice", "Episodes", "FullGame.txt");
			File.WriteAllText(episode, File.ReadAllText(episode).Replace("LastLevelPlayed = 39", "LastLevelPlayed = 1"));
			string output = BeforeQuit(run.Play(Steps.Start([.. Steps.PlayLevel(1, leave), .. levels.Skip(1).SelectMany(level => Steps.PlayLevel(level, leave)[2..])])));
			string[] screens = output.Split("> screen");
			for (int i = 0; i < levels.Length; i++)
			{
				string file = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Configs", "Levels", "Level-" + levels[i] + ".txt"));
				Assert.Contains("\"Level " + levels[i] + "\"", screens[i + 1]);
				// Each building is a clickable object named by its unique id.
				Assert.Equal(Regex.Matches(file, @"^\[Building\]", RegexOptions.Multiline | RegexOptions.IgnoreCase).Count,
					Regex.Matches(screens[i + 1], @"^click \d+ ", RegexOptions.Multiline).Count);
				// Its objective is shown.
				Assert.Matches("\"(Build|Upgrade|Gather|Finish) \\d+ ", screens[i + 1]);
			}
			// A road to an unknown waypoint throws, a repeated road warns, a waypoint off its cell is an error.
			Assert.DoesNotContain("Error:", output);
			Assert.DoesNotContain("Warning:", output);
			Assert.DoesNotContain("Unknown", output);
		}
	}

	[Fact]
	public void TheMenuSpeaksTheSavedLanguage()
	{
		using (var run = new GameRun())
		{
			run.Play(Steps.StartAs("Alice"));
			string globals = Path.Combine(run.DataPath, "Globals.txt");
			File.WriteAllText(globals, File.ReadAllText(globals).Replace("Language = English", "Language = French"));
			string output = run.Play(Steps.Start("screen"));
			// The French column of Configs/Local, with "@@" of CURRENT_PROFILE_ON_WAX ("{0}@@{1} %") a line break.
			Assert.Contains("\"Jouer\"", output);
			Assert.Contains("\"Alice\n0 %\"", output);
			Assert.DoesNotContain("ID : ", output);
			Assert.DoesNotContain("Error:", output);
		}
	}

	[Fact]
	public void AHousesRentIsReadyAfterItsCollectionTime()
	{
		using (GameRun run = FourLevelsDone())
		{
			// Level 2 starts with a House_1_0 (TIMEBETWEENCOLLECTIONINSECONDS=10, COLLECTEDGOLD=10) and no
			// joy, so its collect timer runs at game speed from the click that starts the level.
			string output = BeforeQuit(run.Play(Steps.Start(Steps.PlayLevel(2, "wait 9.4", "screen", "wait 1", "screen"))));
			string[] screens = output.Split("> screen");
			Assert.DoesNotContain("ResourceText  \"10\"", screens[1]);
			Assert.Contains("ResourceText  \"10\"", screens[2]);
			Assert.Contains("click collect_icon", screens[2]);
			Assert.DoesNotContain("Error:", output);
		}
	}
}

[CollectionDefinition("Building table", DisableParallelization = true)]
public class BuildingTableCollection
{
}

// The game's own parsers in-process: config lines, the localisation table, the building table (shared
// static state, so these run alone).
[Collection("Building table")]
public class ParserTests : IDisposable
{
	static readonly MethodInfo ParseConfig = typeof(BuildingsInfoLoader).GetMethod("ParseConfig", BindingFlags.NonPublic | BindingFlags.Static);
	static readonly MethodInfo ClearBuildings = typeof(BuildingsInfoLoader).GetMethod("ClearBuildings", BindingFlags.NonPublic | BindingFlags.Static);

	// The loader's own parse of a config text into the building table (the game hands it Configs/Buildings).
	static void LoadBuildings(string text)
	{
		ClearBuildings.Invoke(null, null);
		ParseConfig.Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { ConfigManager.getConfig(text) }, null);
	}

	static string Section(BuildingTypeID id, string type, params string[] lines)
	{
		return "[BUILDING]\nBUILDINGTYPEID=" + (int)id + "\nBUILDINGTYPE=" + type + "\nDESCRIPTION=" + type + "\n" + string.Join("\n", lines) + "\n[END_BUILDING]\n";
	}

	// An empty table makes the next BuildingsInfoLoader parse the shipped asset again.
	public void Dispose()
	{
		ClearBuildings.Invoke(null, null);
	}

	[Fact]
	public void ConfigLinesBecomeSectionsAndValues()
	{
		// Keys and section names upper-cased, a value split at the first '=', both trimmed, blank lines skipped.
		Assert.Equal(new[] {
				new Node(NodeType.Section, "BUILDING", ""),
				new Node(NodeType.Value, "GOLDCOST", "5 = Five"),
				new Node(NodeType.Section_end, "BUILDING", "") },
			ConfigManager.getConfig("[Building]\n  goldCost = 5 = Five\r\n\n[end_Building]"));
		Assert.Empty(ConfigManager.getConfig(""));
		Assert.Throws<IndexOutOfRangeException>(() => ConfigManager.getConfig("[LEVEL]\nno value"));
	}

	[Fact]
	public void TheLocalisationTableReadsTheLanguageColumnAndTheSizeAfterIt()
	{
		string name = "Local-" + Guid.NewGuid().ToString("N");
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt");
		File.WriteAllText(file, "ID|English|Size|French|Size\nPLAY|Play|30|Jouer|45\nPLAY|Again|31|Encore|46\nSHORT|Short\nBAD|Bad|big|Mauvais|x\n");
		try
		{
			TextAsset asset = (TextAsset)Resources.Load(name, typeof(TextAsset));
			var french = new Localization();
			french.LoadTranslations("French", asset);
			// The first row of a repeated id is kept; short rows and rows with a non-integer size are skipped.
			StringSizePair play = french.TranslateText("PLAY");
			Assert.Equal(("Jouer", 45), (play.str, play.fontSize));
			StringSizePair missing = french.TranslateText("SHORT");
			Assert.Equal(("ID : SHORT", 28), (missing.str, missing.fontSize));
			Assert.Equal("ID : BAD", french.TranslateText("BAD").str);
			// Loaded once: another language needs a new Localization (LocalizationManager.SetNewLanguage).
			french.LoadTranslations("English", asset);
			Assert.Equal("Jouer", french.TranslateText("PLAY").str);
			// A language missing from the header leaves no table at all.
			var german = new Localization();
			german.LoadTranslations("German", asset);
			Assert.Throws<NullReferenceException>(() => german.TranslateText("PLAY"));
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void TheBuildingParserStopsOnAMissingOrRepeatedName()
	{
		Assert.Throws<NullReferenceException>(() => LoadBuildings("[BUILDING]\nBUILDINGTYPE=Hut\n[END_BUILDING]"));
		Assert.Throws<ArgumentNullException>(() => LoadBuildings("[BUILDING]\nDESCRIPTION=A hut\n[END_BUILDING]"));
		// A repeated name ends the parse, keeping what came before; a key a section omits reads as
		// 0, not as the previous section's value.
		Assert.Throws<ArgumentException>(() => LoadBuildings(
			Section(BuildingTypeID.House_1_0, "Hut", "DESCRIPTION=A hut", "GOLDCOST=5") + Section(BuildingTypeID.House_1_1, "Hall") +
			Section(BuildingTypeID.House_1_0, "Hut", "GOLDCOST=7") + Section(BuildingTypeID.Temple, "Tent")));
		Assert.Equal(5, BuildingsInfoLoader.GetBuildingInfo("Hut").GoldCost);
		BuildingInfo hall = BuildingsInfoLoader.GetBuildingInfo("Hall");
		Assert.Equal((0, "Hall"), (hall.GoldCost, hall.Description));
		Assert.Null(BuildingsInfoLoader.GetBuildingInfo("Tent"));
	}

	[Fact]
	public void EachBuildingTypeIdGetsItsInfoClassFilledFromItsKeys()
	{
		LoadBuildings(
			Section(BuildingTypeID.QUARRY, "Quarry", "DESCRIPTION=Dig@@Sell", "TRADE_2_CAMEL_STONE=7", "TRADE_3_ELEPHANT_TIMEINSECOND=2.5") +
			Section(BuildingTypeID.PORT_END, "zzPort6", "ACTIVATIONCOSTINGOLD=40", "TIMETOEXCHANGEINSECONDS=1.5", "STONEFORGOLD_GOLD_12=9") +
			Section(BuildingTypeID.THIEFLAST, "ThiefRain", "NORMALSKINCHANCES=30", "TREESKINCHANCES=50", "CAMELSKINCHANCES=20") +
			Section(BuildingTypeID.SANCTUARY, "Sanctuary", "MAXIMUM_WORKER=4") +
			Section(BuildingTypeID.MARKET, "Market", "TIMEBEFOREDEAL=12") +
			Section(BuildingTypeID.TEMPLE, "Temple", "MAXIMUMGOLDKEPT=300") +
			Section(BuildingTypeID.House_1_0, "House_1_0"));
		QuarryBuildingInfo quarry = Assert.IsType<QuarryBuildingInfo>(BuildingsInfoLoader.GetBuildingInfo("Quarry"));
		Assert.Equal((7, 2.5f, "Dig\nSell"), (quarry.Trade_2_Camel_Stone, quarry.Trade_3_Elephant_TimeInSecond, quarry.Description));
		PortBuildingInfo port = Assert.IsType<PortBuildingInfo>(BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.zzPort6));
		Assert.Equal((40, 1.5f, 9, "Port"), (port.ActivationCostInGold, port.TimeToExchangeInSeconds, port.StoneForGold_Gold_12, port.GenericBuildingType));
		Assert.Equal(new[] { 30, 50, 20 }, Assert.IsType<ThiefBuildingInfo>(BuildingsInfoLoader.GetBuildingInfo("ThiefRain")).ThiefSkinChances);
		Assert.Equal(4, Assert.IsType<SanctuaryBuildingInfo>(BuildingsInfoLoader.GetBuildingInfo("Sanctuary")).MaximumWorker);
		Assert.Equal(12f, Assert.IsType<MarketBuildingInfo>(BuildingsInfoLoader.GetBuildingInfo("Market")).TimeBeforeDeal);
		Assert.Equal(300, Assert.IsType<TempleBuildingInfo>(BuildingsInfoLoader.GetBuildingInfo("Temple")).MaximumGoldKept);
		Assert.IsType<BuildingInfo>(BuildingsInfoLoader.GetBuildingInfo("House_1_0"));
	}

	[Fact]
	public void EveryShippedBuildingLoadsUnderItsOwnId()
	{
		string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Configs", "Buildings.txt"));
		LoadBuildings(text);
		int sections = Regex.Matches(text, @"^\[BUILDING\]", RegexOptions.Multiline | RegexOptions.IgnoreCase).Count;
		Assert.Equal(sections, BuildingsInfoLoader.GetListOfTypeNames().Count);
		// Lookups by id take the first match, so two entries must not share one.
		foreach (string type in BuildingsInfoLoader.GetListOfTypeNames())
		{
			Assert.Same(BuildingsInfoLoader.GetBuildingInfo(type), BuildingsInfoLoader.GetBuildingInfo(BuildingsInfoLoader.GetBuildingInfo(type).buildingTypeID));
		}
	}
}
