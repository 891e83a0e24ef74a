/*
 * Drives the tavern scene and the mission it leads to through the host's text commands, checking
 * dialogs, the mission's win and loss paths, unlocks, the intro and outro scene chain, save slots
 * and mission availability. Most tests open a scene with Open, then issue clicks, presses and
 * waits in a player's order: select the hero at (1,2), click a cell to walk there, wait for the
 * walk, then click a character to open its dialog. The save and availability tests work on
 * GameProgress directly, using the two mission assets that Missions loads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MissionTests : GameTest
{
    private static List<Mission> Missions
    {
        // A new list on each get, always Mission1 then Mission2; the availability test compares
        // AvailableMissions against this order.
        get { return new List<Mission> { Resources.Load<Mission>("Missions/Mission1"), Resources.Load<Mission>("Missions/Mission2") }; }
    }

    private static string Shown(string name)
    {
        // Find returns null when no such Text exists, so reading text then throws and the test
        // fails at that line.
        return Find<Text>(name).text;
    }

    private static MissionsManager MM
    {
        get { return MissionsManager.Instance; }
    }

    [Fact]
    public void TavernHidesTurnButtonsAndPeasantSaysOneLine()
    {
        // Scene 1 is the tavern; it has no turn or restart buttons.
        Open(1);

        Assert.True(MM.IsTavern);
        Assert.Null(Find<Button>("NextTurn"));
        Assert.Null(Find<Button>("Restart"));
        // Only the elder at (4,3) starts with the exclamation mark; the peasant at (3,0) and the
        // hero at (1,2) have none.
        Assert.True(UnitAt(4, 3).Visual.ShowExclamation);
        Assert.False(UnitAt(3, 0).Visual.ShowExclamation);
        Assert.False(UnitAt(1, 2).Visual.ShowExclamation);

        // Select the hero, walk it to (3,1) beside the peasant, wait a second for the walk, then
        // click the peasant to talk.
        Run("click 1 2", "click 3 1", "wait 1", "click 3 0");
        Assert.Equal("Крестьянин", Shown("DialogName"));
        // The peasant's line may be any of its Parameters.Texts, so the test accepts each of them;
        // its dialog has a single closing button.
        Assert.Contains(Shown("DialogText"), UnitAt(3, 0).Parameters.Texts);
        Assert.Equal("Завершить", Shown("DialogButtonText"));
        Assert.Equal("Peasant_1", Find<Image>("DialogUnitImage").sprite.name);

        Run("press DialogButton");
        Assert.Null(Find<DialogInfo>("DialogInfo"));
        Assert.True(MM.IsTavern);
    }

    [Fact]
    public void EldersSequenceLoadsTheMissionAndAWinUnlocksTheKing()
    {
        Open(1);
        Assert.Null(UnitAt(5, 1));
        // The same walk, this time to (4,2) just below the elder.
        Run("click 1 2", "click 4 2", "wait 1", "click 4 3");
        Assert.Equal("Староста", Shown("DialogName"));
        Assert.Equal("Здравствуй, путник!", Shown("DialogText"));
        Assert.Equal("Дальше", Shown("DialogButtonText"));
        // Two presses step through the middle of the elder's dialog; the last page's button starts
        // the mission instead of advancing.
        Run("press DialogButton", "press DialogButton");
        Assert.Equal("Прогони их, и деревня будет у тебя в долгу.", Shown("DialogText"));
        Assert.Equal("Начать миссию", Shown("DialogButtonText"));

        // A second lets the mission map load; unlike the tavern it has a NextTurn button.
        Run("press DialogButton", "wait 1");
        Assert.Equal("Mission", GM.Map.name);
        Assert.True(MM.IsSpecialMap);
        Assert.NotNull(Find<Button>("NextTurn"));

        Unit attacker = UnitAt(1, 2), bandit = UnitAt(2, 2);
        // Selecting the attacker and clicking the bandit opens the attack preview: no defence on a
        // plain tile and an expected damage of 10.
        Run("click 1 2", "click 2 2");
        Assert.Equal("Разбойник", Shown("AttackName"));
        Assert.Equal("Защита местности: 0%", Shown("AttackDefence"));
        Assert.Equal("Ожидаемый урон: 10", Shown("AttackDamage"));

        // Right after the attack the selection and preview are gone, and NextTurn stays locked
        // while the strike plays out.
        Run("press Attack");
        Assert.Null(GM.PlayerControl.SelectedUnit);
        Assert.Null(Find<AttackInfo>("AttackInfo"));
        Assert.False(Find<Button>("NextTurn").interactable);
        // At 0.25 s the bandit's health is already 0 and its sprite is half faded; by 0.75 s it is
        // off the map and out of team 1.
        Run("wait 0.25");
        Assert.Equal(0, bandit.Health);
        Assert.InRange(bandit.GetComponent<SpriteRenderer>().color.a, 0.1f, 0.9f);
        Run("wait 0.5");
        Assert.True(bandit.IsDead);
        Assert.False(bandit.gameObject.activeSelf);
        Assert.Null(UnitAt(2, 2));
        Assert.DoesNotContain(bandit, GM.UnitsManager.GetTeamUnits(1));
        Assert.Same(attacker, UnitAt(1, 2));
        Assert.False(attacker.MoveAvailible || attacker.AttackAvailible);

        // The results window fades the music out while it waits to appear.
        Run("wait 0.15");
        // Checked at 0.9 s after the attack, while music still plays; by 1.6 s team 0 has won, the
        // results window is up, the music stopped and the win sound played.
        SKSound music = SoundKit.Instance.BackgroundSound;
        Assert.True(music.IsPlaying);
        Run("wait 0.7");
        Assert.Contains("Game finished, winner: 0", Logs);
        Assert.NotNull(Find<RectTransform>("ResultsWindow"));
        Assert.False(music.IsPlaying);
        Assert.Contains("SoundKit: play one-shot Win volume 1", Logs);
        Assert.Equal("Mission", GM.Map.name);

        // After the results the game returns to the tavern; the win added the "Mission" unlock,
        // which puts the King at (5,1) with an exclamation mark.
        Run("wait 1.5");
        Assert.True(MM.IsTavern);
        Assert.False(MM.IsSpecialMap);
        Assert.True(Singleton<Unlocks>.Instance.HaveUnlock("Mission"));
        Assert.Equal("King", UnitAt(5, 1).Parameters.name);
        Assert.True(UnitAt(5, 1).Visual.ShowExclamation);
    }

    [Fact]
    public void LostMissionReturnsToTavernWithoutUnlock()
    {
        Open(1);
        Run("click 1 2", "click 4 2", "wait 1", "click 4 3", "press DialogButton", "press DialogButton", "press DialogButton", "wait 1");
        Assert.Equal("Mission", GM.Map.name);

        // The loop runs over a copy, so removing units doesn't touch the collection being
        // enumerated.
        foreach (Unit unit in GM.UnitsManager.GetTeamUnits(0).ToList())
        {
            GM.UnitsManager.RemoveUnit(unit);
        }
        // With team 0 empty, team 1 wins; ten seconds cover the results window and the return to
        // the tavern.
        Host.Wait(10);

        Assert.Contains("Game finished, winner: 1", Logs);
        Assert.Contains("SoundKit: play one-shot Lose volume 1", Logs);
        Assert.True(MM.IsTavern);
        Assert.False(MM.IsSpecialMap);
        Assert.False(Singleton<Unlocks>.Instance.HaveUnlock("Mission"));
        Assert.Null(UnitAt(5, 1));
    }

    [Fact]
    public void UnlockSpawnsWaitingUnitAtOnceBesideABlockerAndSurvivesRestart()
    {
        Open(1);
        Unit hero = UnitAt(1, 2);
        // The hero is walked onto (5,1), the King's cell, so that cell is taken when the unlock
        // arrives.
        Run("click 1 2", "click 5 2", "wait 1", "click 5 1", "wait 1");
        Assert.Same(hero, UnitAt(5, 1));

        // An unlock added in the tavern spawns the King at once; with (5,1) taken it must land on
        // a neighbour. Example: (5,0) gives |5-5| + |0-1| = 1.
        Singleton<Unlocks>.Instance.AddUnlock("Mission");

        Unit king = GM.UnitsManager.GetTeamUnits(1).Single(u => u.Parameters.name == "King");
        Assert.Equal(1, Mathf.Abs(king.X - 5) + Mathf.Abs(king.Y - 1));
        Assert.DoesNotContain(Logs, line => line.StartsWith("Can't create unit"));

        // The unlock outlives the engine reset, so the reopened tavern places the King on his own
        // cell at (5,1).
        EngineLoop.Reset();
        Open(1);
        Assert.Equal("King", UnitAt(5, 1).Parameters.name);
    }

    [Fact]
    public void KingWinsTheGameThenOutroRestartIntroStart()
    {
        Open(1);
        Singleton<Unlocks>.Instance.AddUnlock("Mission");
        int completed = 0;
        GM.OnGameCompleted += () => completed++;

        // With the unlock the King stands at (5,1); the hero walks below him to (5,2) and opens
        // his dialog.
        Run("click 1 2", "click 5 2", "wait 1", "click 5 1", "press DialogButton");
        Assert.Equal("Начать миссию", Shown("DialogButtonText"));
        // The King's last button completes the game once and loads scene 2, the outro.
        Run("press DialogButton");
        Assert.Equal(1, completed);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);

        // Restart in the outro goes to scene 0, the intro, whose Start button leads back to the
        // tavern.
        Run("wait 1", "press Restart");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Run("wait 1", "press Start", "wait 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(MM.IsTavern);
    }

    [Fact]
    public void EmptySlotStartsNewGameAndMissionListOpensTheGame()
    {
        // Scene -1 is the slot menu; a slot without a save reads "empty".
        Open(-1);
        Assert.Equal("Slot 1: empty", Shown("Slot1"));
        Assert.Equal("Slot 3: empty", Shown("Slot3"));

        // An empty slot creates a new game only in slot 1, stored at index 0, and opens scene -2,
        // the mission list.
        Run("press Slot1");
        Assert.Equal(-2, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Jesus.GetAllSlots()[0]);
        Assert.Null(Jesus.GetAllSlots()[1]);
        Assert.Equal("Mission2", Shown("Mission2"));

        Run("press Mission1", "wait 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(MM.IsTavern);
    }

    [Fact]
    public void SavedSlotContinuesWithItsProgressAndSaveTime()
    {
        // The save is written before the menu opens, so the menu reads it when it starts.
        GameProgress saved = GameProgress.NewGame(Missions);
        saved.SetProgressFor(Missions[0], new MissionProgress { Complete = true });
        Jesus.SaveInSlot(2, saved);

        Open(-1);
        // The label shows the save time to the minute, in the invariant culture the base class
        // sets.
        Assert.Equal("Slot 2: " + saved.SaveTime.ToString("yyyy-MM-dd HH:mm"), Shown("Slot2"));
        Run("press Slot2");

        Assert.Equal(-2, SceneManager.GetActiveScene().buildIndex);
        // Slots are zero-based here: slot 2 is at index 1.
        GameProgress loaded = Jesus.GetAllSlots()[1];
        loaded.Reanimate(Missions);
        Assert.Equal(saved.SaveTime, loaded.SaveTime);
        Assert.True(loaded.GetProgressFor(Missions[0]).Complete);
        // With Mission1 complete, both missions count as available.
        Assert.Equal(2, loaded.AvailableMissions().Count());
    }

    [Fact]
    public void AvailableMissionsFollowDependencies()
    {
        GameProgress progress = GameProgress.NewGame(Missions);
        // A new game offers only Mission1; Mission2 appears once Mission1 is complete.
        Assert.Equal(new[] { Missions[0] }, progress.AvailableMissions().Select(m => m.Item1));

        // A progress record that isn't complete leaves Mission2 locked.
        progress.SetProgressFor(Missions[0], new MissionProgress { Complete = false });
        Assert.Single(progress.AvailableMissions());

        progress.SetProgressFor(Missions[0], new MissionProgress { Complete = true });
        Assert.Equal(Missions, progress.AvailableMissions().Select(m => m.Item1));
        // Mission2 is offered with its own fresh, incomplete progress.
        Assert.False(progress.AvailableMissions().Last().Item2.Complete);
    }
}
