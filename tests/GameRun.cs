using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as Program does, in-process, and types commands into it; each test gets its own saved-settings folder.
/// </summary>
public sealed class GameRun : IDisposable
{
	public readonly string PrefsDir;
	readonly StringWriter output = new StringWriter();

	public GameRun(string script = null, string prefsDir = null)
	{
		PrefsDir = prefsDir ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_PREFS_DIR", PrefsDir);
		Engine.Output = output;
		UnityEngine.Random.seed = 1;
		if (script == null) SceneBuilder.Build();
		else SceneBuilder.BuildSingle(script);
	}

	public string Printed { get { return output.ToString(); } }

	// Runs the commands and returns what they printed.
	public string Do(params string[] commands)
	{
		int start = output.GetStringBuilder().Length;
		foreach (string c in commands) Headless.Execute(Headless.Split(c));
		return output.ToString().Substring(start);
	}

	public void Dispose()
	{
		Engine.Quit();
		Engine.Output = Console.Out;
	}
}
