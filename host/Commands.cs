using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turns the host's typed commands into frames and input, as a player's mouse and keyboard would.
/// </summary>
public class Commands
{
    public static readonly int FramesPerSecond = 60;

    private MapTile Hovered;
    /// <summary>
    /// A map load hands pooled tiles out again: the same object may stand at another cell.
    /// </summary>
    private (int X, int Y) HoveredCell;

    public void Start(int scene)
    {
        SceneManager.LoadScene(scene);
        EngineLoop.Step();
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
        {
            EngineLoop.Step();
        }
    }

    public void Wait(float seconds)
    {
        Frames(Mathf.RoundToInt(seconds * FramesPerSecond));
    }

    /// <summary>
    /// Runs one command line; false when it asks to quit.
    /// </summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        Console.WriteLine("> " + line.Trim());
        if (words[0] == "quit")
        {
            return false;
        }
        bool step;
        try
        {
            step = Run(words);
        }
        catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            // A mistyped line is told and skipped, as an unknown command is.
            Console.WriteLine("Can't read \"" + line.Trim() + "\": " + e.Message);
            return true;
        }
        if (step)
        {
            EngineLoop.Step();
        }
        return true;
    }

    /// <summary>
    /// Runs one command; true when a frame follows it.
    /// </summary>
    private bool Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Wait(Float(words[1]));
                return false;
            case "hover":
                Hover(Tile(words));
                break;
            case "click":
                Click(Tile(words), 0);
                break;
            case "hold":
                Click(Tile(words), Float(words[3]));
                break;
            case "drag":
                Drag(Tile(words), new Vector2(Float(words[3]), Float(words[4])));
                break;
            case "press":
                Press(words[1]);
                break;
            case "key":
                Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "axis":
                Input.SetAxis(words[1], Float(words[2]));
                break;
            case "mouse":
                Input.mousePosition = new Vector3(Float(words[1]), Float(words[2]));
                break;
            case "screen":
                Screen.SetResolution((int)Float(words[1]), (int)Float(words[2]), false);
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                return false;
        }
        return true;
    }

    private static float Float(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static MapTile Tile(string[] words)
    {
        int x = int.Parse(words[1]), y = int.Parse(words[2]);
        MapManager map = Singleton<GameManager>.Instance.MapManager;
        if (Singleton<GameManager>.Instance.Map == null || x < 0 || y < 0 || x >= map.Width || y >= map.Height)
        {
            Console.WriteLine(string.Format("No tile at {0} {1}", x, y));
            return null;
        }
        return map.GetMapTile(x, y);
    }

    private static PointerEventData Pointer(MapTile tile)
    {
        Vector3 viewport = Camera.main.WorldToViewportPoint(tile.transform.TransformPoint(Unit.UnitCenter));
        return Pointer(new Vector2(viewport.x * Screen.width, viewport.y * Screen.height));
    }

    private static PointerEventData Pointer(Vector2 position)
    {
        return new PointerEventData(null) { pointerId = -1, position = position };
    }

    public void Hover(MapTile tile)
    {
        if (tile == null || (tile == Hovered && HoveredCell == (tile.X, tile.Y)))
        {
            return;
        }
        if (Hovered != null)
        {
            Hovered.OnPointerExit(Pointer(Hovered));
        }
        Hovered = tile;
        HoveredCell = (tile.X, tile.Y);
        tile.OnPointerEnter(Pointer(tile));
    }

    /// <summary>
    /// Press, hold for the given seconds, release and click, all on one tile.
    /// </summary>
    public void Click(MapTile tile, float seconds)
    {
        if (tile == null)
        {
            return;
        }
        Hover(tile);
        tile.OnPointerDown(Pointer(tile));
        Wait(seconds);
        tile.OnPointerUp(Pointer(tile));
        tile.OnPointerClick(Pointer(tile));
    }

    /// <summary>
    /// A drag that starts on the tile and moves the pointer by delta screen pixels, in a few frames.
    /// </summary>
    public void Drag(MapTile tile, Vector2 delta)
    {
        if (tile == null)
        {
            return;
        }
        Hover(tile);
        Vector2 start = Pointer(tile).position;
        tile.OnPointerDown(Pointer(start));
        tile.OnBeginDrag(Pointer(start));
        const int steps = 5;
        for (int i = 1; i <= steps; i++)
        {
            EngineLoop.Step();
            tile.OnDrag(Pointer(start + delta * ((float)i / steps)));
        }
        tile.OnEndDrag(Pointer(start + delta));
        tile.OnPointerUp(Pointer(start + delta));
        tile.OnPointerClick(Pointer(start + delta));
    }

    /// <summary>
    /// Clicks the active, interactable button of that name.
    /// </summary>
    public void Press(string name)
    {
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (button.gameObject.name == name && button.interactable)
            {
                button.onClick.Invoke();
                return;
            }
        }
        Console.WriteLine("No active button: " + name);
    }
}
