using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program afresh: no objects, no prefs, no saves; the scenes are the host's.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly Commands Host = new Commands();
    protected readonly List<string> Logs = new List<string>();
    private readonly List<string> Exceptions = new List<string>();

    protected GameTest()
    {
        EngineLoop.Reset();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        string saves = Path.Combine(Application.persistentDataPath, "SaveGames");
        if (Directory.Exists(saves))
        {
            Directory.Delete(saves, true);
        }
        Scenes.Register();
        // The system language and number format are the machine's; the tests expect English ones.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        Application.logMessageReceived += Logged;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Logged;
        EngineLoop.Reset();
        // The engine catches what a message or coroutine throws, as Unity does; a test fails on any.
        Assert.Empty(Exceptions);
    }

    private void Logged(string condition, string stackTrace, LogType type)
    {
        Logs.Add(condition);
        if (type == LogType.Exception)
        {
            Exceptions.Add(condition + "\n" + stackTrace);
        }
    }

    protected static GameManager GM
    {
        get { return Singleton<GameManager>.Instance; }
    }

    /// <summary>
    /// Opens a scene as the program does and runs its first frames.
    /// </summary>
    protected void Open(int scene)
    {
        Host.Start(scene);
        Host.Frames(2);
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Execute(command);
        }
    }

    protected static Unit UnitAt(int x, int y)
    {
        return GM.UnitsManager.GetUnit(x, y);
    }

    protected static T Find<T>(string name) where T : Component
    {
        foreach (T component in UnityEngine.Object.FindObjectsOfType<T>())
        {
            if (component.gameObject.name == name)
            {
                return component;
            }
        }
        return null;
    }

    /// <summary>
    /// A small map of plain tiles with the given tile types at some cells, and units given as
    /// (unit type, x, y, team).
    /// </summary>
    protected static MapObject Map(int width, int height, MapObject.TeamParameters.ControlType[] teams, params (string type, int x, int y, int team)[] units)
    {
        MapObject map = ScriptableObject.CreateInstance<MapObject>();
        map.Width = width;
        map.Height = height;
        for (int i = 0; i < width * height; i++)
        {
            map.Tiles.Add(Resources.Load<TileSpriteObject>("Tiles/Plain"));
        }
        foreach (MapObject.TeamParameters.ControlType control in teams)
        {
            map.Teams.Add(new MapObject.TeamParameters { Control = control, AI = new MapObject.AISettings() });
        }
        foreach (var unit in units)
        {
            map.Units.Add(new MapObject.UnitObject { Type = Resources.Load<UnitType>("Units/" + unit.type), X = unit.x, Y = unit.y, Team = unit.team });
        }
        return map;
    }

    protected static void SetTile(MapObject map, int x, int y, string tile)
    {
        map.Tiles[y * map.Width + x] = Resources.Load<TileSpriteObject>("Tiles/" + tile);
    }

    /// <summary>
    /// The tile's pulsing highlight colour at this frame (zero when none).
    /// </summary>
    protected static Color Glow(int x, int y)
    {
        return GM.MapManager.GetMapTile(x, y).SpriteRenderer.material.GetColor("_Highlight");
    }
}
