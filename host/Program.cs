// The engine's host part: starts the first scene, runs frames and reads input commands, one a line.
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts the engine on the first scene of GameScenes, then reads commands from standard input,
/// echoes each one and passes it to EngineHost until input ends or a quit is requested. Each line
/// splits at its first space into a command word and an argument, and the argument is split again
/// into words for the commands that take numbers.
/// </summary>
public static class Program
{
	public static int Main()
	{
		EngineHost.Start(new GameScenes(), GameScenes.SceneNames);
		string line;
		// The quit flag is tested before reading, so no further line is consumed once a quit is
		// requested.
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			// The argument keeps its inner spaces, so "type" receives the whole text.
			string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] numbers = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float x, y;
			switch (command)
			{
			case "click":
				// "click 10 20" clicks that point; "click Play" fails to parse and is looked up by
				// name.
				if (numbers.Length == 2 && float.TryParse(numbers[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					&& float.TryParse(numbers[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
					EngineHost.Click(x, y);
				else if (!EngineHost.Click(argument))
					Console.WriteLine("nothing to click named " + argument);
				break;
			case "move":
				EngineHost.Move(float.Parse(numbers[0], CultureInfo.InvariantCulture), float.Parse(numbers[1], CultureInfo.InvariantCulture));
				break;
			case "drag":
				EngineHost.Drag(Array.ConvertAll(numbers, n => float.Parse(n, CultureInfo.InvariantCulture)));
				break;
			case "key":
				KeyCode key;
				if (Enum.TryParse(argument, true, out key))
					EngineHost.Key(key);
				else
					Console.WriteLine("unknown key " + argument);
				break;
			case "type":
				EngineHost.Type(argument);
				break;
			case "wait":
				EngineHost.Wait(float.Parse(argument, CultureInfo.InvariantCulture));
				break;
			case "screen":
				Console.Write(EngineHost.Screen());
				break;
			case "alert":
				EtceteraManager.AnswerAlert(argument);
				EngineHost.Frame();
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("commands: click NAME | click X Y | move X Y | drag X1 Y1 ... Xn Yn | key KEYCODE | type TEXT | wait SECONDS | screen | alert BUTTON | quit");
				break;
			}
		}
		// Input ran out without a quit command, so the engine is shut down here.
		if (!EngineHost.QuitRequested)
			Application.Quit();
		return 0;
	}
}
