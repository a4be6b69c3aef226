using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds the game scene (or, given a script name, an empty scene holding one object with that script)
/// and runs it headless, driven by typed commands on standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		if (args.Length == 1)
		{
			try { SceneBuilder.BuildSingle(args[0]); }
			catch (ArgumentException e) { Console.Error.WriteLine(e.Message); Environment.Exit(1); }
		}
		else SceneBuilder.Build();
		Headless.Run(Console.In);
	}
}
