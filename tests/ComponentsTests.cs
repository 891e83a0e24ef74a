/*
 * Checks presentation under the running engine: camera scrolling and fitting, highlight and glow
 * pulses, music changes, the exclamation bob and small components built by hand. Tests step frames
 * with Run or Host.Frames, then read transforms, material colours or Logs, where SoundKit writes
 * each play and stop.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Control = MapObject.TeamParameters.ControlType;

public class ComponentsTests : GameTest
{
    // The camera stays at the origin; CameraScroll moves the GameManager object, the map's parent.
    private static void AssertMapAt(float x, float y)
    {
        // Two decimal places absorb float drift from per-frame movement.
        Assert.Equal(x, GM.transform.position.x, 2);
        Assert.Equal(y, GM.transform.position.y, 2);
    }

    /// <summary>
    /// A player's unit at (1, 0) and an idle enemy at (0, 0), on a map with music.
    /// </summary>
    private static void Duel(string attacker, string target)
    {
        MapObject map = Map(3, 1, new[] { Control.Player, Control.IdleAI }, (attacker, 1, 0, 0), (target, 0, 0, 1));
        // The placeholder clip takes its file name, "Mission", which is the name the music log
        // shows.
        map.BackgroundMusic = Resources.Load<AudioClip>("Music/Mission");
        GM.MapLoader.LoadMap(map);
    }

    [Fact]
    public void CameraScrollsByAxesMouseEdgeAndDragWithinTheMap()
    {
        Open(1);
        // The tavern map fits on screen, so the axis input moves nothing.
        AssertMapAt(-3, -2.5f);
        Run("axis Horizontal 1", "wait 1");
        AssertMapAt(-3, -2.5f);

        MapObject map = GM.MapLoader.LoadRandomMap(40, 30);
        Assert.All(map.Tiles, tile => Assert.Contains(tile, GM.MapManager.TileSpritesList.Tiles));
        Assert.Same(map.GetTile(39, 29), GM.MapManager.GetMapTile(39, 29).TileSpriteObject);
        AssertMapAt(-8, -4.5f);

        Run("wait 1");
        // Scrolling runs 10 units a second, so one second takes x from -8 to -18. Two more seconds
        // would reach -38 but clamp at -32 = -(40 - 8). Three seconds up would reach -34.5 but
        // clamp at -25.5 = -(30 - 4.5).
        AssertMapAt(-18, -4.5f);
        Run("wait 2", "axis Horizontal 0", "axis Vertical 1", "wait 3", "axis Vertical 0");
        AssertMapAt(-32, -25.5f);

        Run("mouse 5 360", "wait 1");
        // A pointer near the left edge scrolls the map the other way.
        AssertMapAt(-32 + 61 / 6f, -25.5f);

        // With 9 units over 720 pixels (80 pixels a unit), a drag of -160 and 80 moves the map by
        // -2 and +1. A drag selects no unit.
        Run("mouse 640 360", "drag 30 20 -160 80");
        AssertMapAt(-34 + 61 / 6f, -24.5f);
        Assert.Null(GM.PlayerControl.SelectedUnit);
    }

    [Fact]
    public void ScreenChangeRefitsTheCameraAndClampsTheMapAgain()
    {
        Open(1);
        GM.MapLoader.LoadRandomMap(40, 30);
        Assert.Equal(4.5f, Camera.main.orthographicSize, 3);

        Run("screen 1280 1024");

        // The view keeps 16 units across: 8 / (1280/1024) = 6.4, where it was 8 / (16/9) = 4.5.
        // The map's y then clamps again.
        Assert.Equal(6.4f, Camera.main.orthographicSize, 3);
        AssertMapAt(-8, -6.4f);
    }

    [Fact]
    public void AUnitPulsesAtItsTeamsTurn()
    {
        Open(1);
        Duel("Swordsman", "Bandit");
        // Only the unit whose team is playing pulses, and the pulse has died out by 0.6 seconds.
        Material own = UnitAt(1, 0).GetComponent<SpriteRenderer>().material;
        Run("wait 0.1");
        Assert.True(own.GetColor("_Highlight").a > 0);
        Assert.Equal(0, UnitAt(0, 0).GetComponent<SpriteRenderer>().material.GetColor("_Highlight").a);
        Run("wait 0.5");
        Assert.Equal(0, own.GetColor("_Highlight").a);
    }

    [Fact]
    public void EachMapPlaysItsMusicAndStopsTheLast()
    {
        Open(1);
        Duel("Swordsman", "Bandit");
        // Loading the duel stops the tavern music before playing its own; a map without music only
        // stops the last one.
        Assert.Equal(new[] { "SoundKit: stop music Tavern", "SoundKit: play music Mission volume 1" }, Logs.Skip(Logs.Count - 2));
        GM.MapLoader.LoadMap(Map(2, 1, new[] { Control.Player }));
        Assert.Equal("SoundKit: stop music Mission", Logs.Last());
        Assert.False(SoundKit.Instance.BackgroundSound.IsPlaying);
    }

    [Fact]
    public void SelectionGlowPulsesComesBackAfterAHintAndStops()
    {
        Open(1);
        MapObject map = Map(7, 1, new[] { Control.Player, Control.IdleAI }, ("Swordsman", 0, 0, 0), ("Bandit", 4, 0, 1));
        map.EnableHints = true;
        GM.MapLoader.LoadMap(map);
        Run("wait 0.1", "click 0 0");
        List<float> glow = new List<float>();
        // 70 frames cover a full blue pulse, from 0 to 1, on the reachable cell (2,0).
        for (int i = 0; i < 70; i++)
        {
            Host.Frames(1);
            glow.Add(Glow(2, 0).b);
        }
        Assert.Equal(1, glow.Max());
        Assert.Equal(0, glow.Min());
        Assert.Equal(0, Glow(5, 0).a);

        // A press on the bandit shows its hint: its attack zone glows red over the blue moves.
        MapTile bandit = GM.MapManager.GetMapTile(4, 0);
        bandit.OnPointerDown(null);
        Run("wait 0.7");
        Assert.True(Glow(2, 0).r > 0 && Glow(2, 0).b == 0 && Glow(5, 0).r > 0);
        // Releasing the press hides the red again and brings the blue moves back.
        bandit.OnPointerUp(null);
        Run("wait 0.5");
        Assert.True(Glow(2, 0).r == 0 && Glow(2, 0).b > 0);
        Assert.Equal(0, Glow(5, 0).a);

        // A click on an unreachable cell drops the selection and its glow.
        Run("click 6 0", "wait 0.5");
        Assert.Equal(0, Glow(2, 0).a);
    }

    [Fact]
    public void ExclamationBobsBetweenItsHeights()
    {
        Open(1);
        Transform mark = UnitAt(4, 3).GetComponentInChildren<Exclamation>().transform;
        List<float> heights = new List<float>();
        for (int i = 0; i < 150; i++)
        {
            Host.Frames(1);
            heights.Add(mark.localPosition.y);
        }
        Assert.Equal(1.1f, heights.Min(), 3);
        Assert.Equal(1.2f, heights.Max(), 3);
        Assert.True(heights.Last() < heights.Max());
    }

    [Fact]
    public void QuitButtonStopsTheProgram()
    {
        Open(0);
        Run("press Quit");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void UnitTypesAreFoundByIdAndAnUnknownOneIsLogged()
    {
        Open(1);
        // The two are the same object because Resources caches each loaded path.
        Assert.Same(Resources.Load<UnitType>("Units/Swordsman"), GM.UnitsManager.GetUnitTypeByID("Мечник"));
        Assert.Null(GM.UnitsManager.GetUnitTypeByID("Dragon"));
        Assert.Contains("Couldn't find unit 'Dragon' to create", Logs);
    }

    [Fact]
    public void SmallComponentsBuiltAsTheirScenesWould()
    {
        // With no scene open, Ok plays its own sound, while Back has none and plays the UniSounds
        // click.
        new GameObject("Ok").AddComponent<Button>().gameObject.AddComponent<ButtonSound>().Sound = Resources.Load<AudioClip>("Sounds/Ok");
        new GameObject("Back").AddComponent<Button>().gameObject.AddComponent<ButtonSound>();
        new GameObject("UniSounds").AddComponent<UniSounds>().ButtonClick = Resources.Load<AudioClip>("Sounds/Click");
        Run("wait 0.1", "press Ok", "press Back");
        Assert.Equal(new[] { "SoundKit: play one-shot Ok volume 1", "SoundKit: play one-shot Click volume 1" }, Logs.Skip(Logs.Count - 2));

        GameObject popup = new GameObject("Popup");
        popup.SetActive(false);
        Transform parent = new GameObject("Parent").transform;
        ButtonObjectEnabler enabler = new GameObject("Enabler").AddComponent<ButtonObjectEnabler>();
        Scenes.Set(enabler, "GameObject", popup);
        Scenes.Set(enabler, "ParentObject", parent);
        enabler.ButtonClicked();
        // Exactly one object ends up under the parent, and it is active although the popup was
        // not.
        Assert.True(parent.GetComponentsInChildren<Transform>().Single(t => t != parent).gameObject.activeInHierarchy);

        ResourcesCopyManager copy = new GameObject("Copy").AddComponent<ResourcesCopyManager>();
        Run("wait 0.1");
        // The copy manager has removed itself within 0.1 seconds.
        Assert.Null(copy.GetComponent<ResourcesCopyManager>());
    }
}
