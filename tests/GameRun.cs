using System;
using System.Diagnostics;
using System.IO;

// Plays the game through the host program, as a player does: one process per run, with its own save folder.
public sealed class GameRun : IDisposable
{
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public GameRun()
	{
		Directory.CreateDirectory(DataPath);
	}

	// Runs the host with these input lines (then quit) and returns all it printed.
	public string Play(params string[] commands)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "host.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		start.Environment["GAME_DATA_PATH"] = DataPath;
		using (Process host = Process.Start(start))
		{
			var error = host.StandardError.ReadToEndAsync();
			var output = host.StandardOutput.ReadToEndAsync();
			foreach (string command in commands)
				host.StandardInput.WriteLine(command);
			host.StandardInput.WriteLine("quit");
			host.StandardInput.Close();
			if (!host.WaitForExit(120000))
			{
				host.Kill(true);
				throw new TimeoutException("the game did not quit:\n" + output.Result);
			}
			return output.Result + error.Result;
		}
	}

	public string SaveFile(string name)
	{
		return File.ReadAllText(Path.Combine(DataPath, name + ".txt"));
	}

	public void Dispose()
	{
		Directory.Delete(DataPath, true);
	}
}
