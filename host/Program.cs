using System;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part. Registers the scenes, loads the first one (argument, default 0),
/// then runs the commands read from standard input, one a line, until quit or the end of input,
/// and saves the prefs.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        var commands = new Commands();
        commands.Start(args.Length > 0 ? int.Parse(args[0]) : 0);

        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null && commands.Execute(line))
        {
        }
        // Unity saves the prefs when the application quits.
        PlayerPrefs.Save();
    }
}
