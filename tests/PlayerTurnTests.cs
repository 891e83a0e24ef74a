/*
 * Checks the player's turn on the game map: selection highlights, hover paths, moves, attacks, the
 * deselect warning, long-press hints, passing the turn, restart and the arrow that follows an
 * off-screen AI unit. Most tests reach the mission through OpenMission, which takes the tavern
 * hero to the elder and presses through the dialog; the rest load a small map built by Map.
 * Highlights are read per tile through Glow and path arrows through Arrows, each checked right
 * after the command that should change them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Control = MapObject.TeamParameters.ControlType;

/// <summary>
/// The player's turn in the game scene, on the mission map opened from the tavern elder's dialog:
///   y=3: W W . . .    W water, F forest, H hills
///   y=2: . S B . .    S the player's swordsmen, B the AI's bandit
///   y=1: . F S H .
///   y=0: . . . . .
/// </summary>
public class PlayerTurnTests : GameTest
{
    private PlayerControl Player
    {
        get { return GM.PlayerControl; }
    }

    private void OpenMission()
    {
        Open(1);
        // With the hero selected, one click on the elder's cell at (4,3) is enough here to reach
        // the dialog; three presses start the mission.
        Run("wait 0.2", "click 1 2", "click 4 3", "press DialogButton", "press DialogButton", "press DialogButton", "wait 0.2");
        Assert.Equal("Mission", GM.Map.name);
        // The tavern's way to the elder went with its map.
        Assert.Empty(Arrows());
    }

    private static Vector3[] Arrows()
    {
        // Arrow positions in child order, which the path checks compare step by step from the
        // unit's next cell to the target.
        return GM.GetComponentInChildren<ArrowPath>().GetComponentsInChildren<SpriteRenderer>().Select(a => a.transform.position).ToArray();
    }

    private static Vector3 TilePosition(int x, int y)
    {
        return GM.MapManager.GetMapTile(x, y).transform.position;
    }

    private static bool NextTurnInteractable
    {
        get { return Find<Button>("NextTurn").interactable; }
    }

    [Fact]
    public void SelectingHighlightsMovesAndTargetsAndHoverDrawsTheWay()
    {
        OpenMission();
        Run("click 1 2");

        Assert.Same(UnitAt(1, 2), Player.SelectedUnit);
        // Blue marks cells the unit can reach, such as (0,0); red marks targets, such as the
        // bandit at (2,2); water at (0,3) and the own swordsman at (2,1) get no glow.
        Assert.True(Glow(0, 0).b > 0 && Glow(0, 0).r == 0);
        Assert.True(Glow(2, 2).r > 0 && Glow(2, 2).b == 0);
        Assert.Equal(0, Glow(0, 3).a);
        Assert.Equal(0, Glow(2, 1).a);

        Run("hover 0 0");
        Assert.Equal(TilePosition(0, 0), Find<HoverTile>("HoverTile").transform.position);
        // From (1,2) to (0,0) the arrows sit at (0,2), (0,1) and (0,0): one per step, none on the
        // start cell.
        Assert.Equal(new[] { TilePosition(0, 2), TilePosition(0, 1), TilePosition(0, 0) }, Arrows());

        Run("hover 2 2");
        // The bandit is adjacent, so its path is a single arrow on its own cell.
        Assert.Equal(new[] { TilePosition(2, 2) }, Arrows());

        // (4,0) is out of reach: the hover tile follows the pointer, but no path is drawn.
        Run("hover 4 0");
        Assert.Equal(TilePosition(4, 0), Find<HoverTile>("HoverTile").transform.position);
        Assert.Empty(Arrows());
    }

    [Fact]
    public void TypedCellsGetTheirEventsAfterALoadAndMistypedLinesAreSkipped()
    {
        Open(1);
        Run("wait 0.2", "click 1 2", "click 4 3");
        MapTile hovered = GM.MapManager.GetMapTile(4, 3);
        Run("press DialogButton", "press DialogButton", "press DialogButton", "wait 0.2");
        // The pool gave the tile object that the pointer was on to another cell of the new map.
        Assert.NotEqual((4, 3), (hovered.X, hovered.Y));

        // The tile info reports the cell the reused tile now stands on, not the cell it had when
        // hovered.
        Run("hover " + hovered.X + " " + hovered.Y);
        Assert.Contains("[" + hovered.X + ", " + hovered.Y + "]", Find<Text>("TileInfo").text);
        Assert.True(Host.Execute("key UpArrow") && Host.Execute("mouse 10"));
    }

    [Fact]
    public void MovingLocksNextTurnAndTheOwnCellKeepsTheAttack()
    {
        OpenMission();
        Unit unit = UnitAt(1, 2);
        // Moving drops the selection and locks NextTurn until the walk ends.
        Run("click 1 2", "click 0 0");

        Assert.False(NextTurnInteractable);
        Assert.Null(Player.SelectedUnit);
        Run("wait 1");
        Assert.Empty(Arrows());
        Assert.Same(unit, UnitAt(0, 0));
        // The unit rests at its tile's position plus Unit.UnitShift.
        Assert.Equal(TilePosition(0, 0) + Unit.UnitShift, unit.transform.position);
        Assert.False(unit.MoveAvailible);
        Assert.True(unit.AttackAvailible);
        Assert.True(NextTurnInteractable);

        Unit other = UnitAt(2, 1);
        // The first click selects the second swordsman; clicking its own cell spends its move but
        // keeps the attack, so the adjacent bandit still glows red and (2,0) is no longer
        // reachable.
        Run("click 2 1", "click 2 1");
        Assert.Same(other, Player.SelectedUnit);
        Assert.False(other.MoveAvailible);
        Assert.True(other.AttackAvailible);
        Assert.True(NextTurnInteractable);
        Assert.True(Glow(2, 2).r > 0);
        Assert.Equal(0, Glow(2, 0).a);
    }

    [Fact]
    public void AttackMovesFirstWhenTheTargetIsOutOfReach()
    {
        Open(1);
        // A 5 by 1 strip with the target three cells away, beyond a single attack's reach.
        GM.MapLoader.LoadMap(Map(5, 1, new[] { Control.Player, Control.AI }, ("Swordsman", 0, 0, 0), ("Swordsman", 3, 0, 1)));
        Unit attacker = UnitAt(0, 0), target = UnitAt(3, 0);
        Run("wait 0.1", "click 0 0", "click 3 0");
        Assert.Equal("Ожидаемый урон: 5", Find<Text>("AttackDamage").text);

        // The attacker walks to (2,0) beside the target, then strikes: 5 damage leaves the target
        // at 5, and the reply lowers the attacker's health.
        Run("press Attack", "wait 2");
        Assert.Empty(Arrows());
        Assert.Same(attacker, UnitAt(2, 0));
        Assert.Equal(5, target.Health);
        Assert.True(attacker.Health < 10);
        Assert.False(attacker.AttackAvailible);
        Assert.True(NextTurnInteractable);
    }

    [Fact]
    public void DeselectWarningAsksBeforeAMovedUnitGivesUpItsAttack()
    {
        OpenMission();
        Unit unit = UnitAt(2, 1);
        // Having stayed in place, the unit still holds its attack; clicking an unreachable cell
        // asks before deselecting.
        Run("click 2 1", "click 2 1", "click 4 0");
        Assert.NotNull(Find<DeselectWarning>("DeselectWarning"));
        Assert.Same(unit, Player.SelectedUnit);

        // No keeps both the selection and the attack.
        Run("press No");
        Assert.Null(Find<DeselectWarning>("DeselectWarning"));
        Assert.Same(unit, Player.SelectedUnit);
        Assert.True(unit.AttackAvailible);

        // Yes deselects and gives up the attack, so the bandit's red glow goes.
        Run("click 4 0", "press Yes");
        Assert.Null(Find<DeselectWarning>("DeselectWarning"));
        Assert.Null(Player.SelectedUnit);
        Assert.False(unit.AttackAvailible);
        Assert.Equal(0, Glow(2, 2).a);
    }

    [Fact]
    public void HoldingShowsTheHintAndItsReleaseIsNoClick()
    {
        OpenMission();
        Run("click 1 2");
        MapTile tile = GM.MapManager.GetMapTile(2, 2);
        // A pointer held half a second on the bandit opens its hint and shows its attack range,
        // such as (3,2).
        tile.OnPointerDown(null);
        Run("wait 0.5");

        Assert.NotNull(Find<HintInfo>("HintInfo"));
        Assert.Equal("Разбойник", Find<Text>("HintUnitName").text);
        Assert.Equal("Равнина", Find<Text>("HintTileName").text);
        Assert.True(Glow(3, 2).r > 0);

        // The release and click that follow the hold are swallowed: the hint closes, the hero's
        // moves glow again, no attack preview opens and the selection stays.
        tile.OnPointerUp(null);
        tile.OnPointerClick(null);
        Run("wait 0.1");
        Assert.Null(Find<HintInfo>("HintInfo"));
        Assert.Equal(0, Glow(3, 2).a);
        Assert.True(Glow(0, 0).b > 0);
        Assert.Null(Find<AttackInfo>("AttackInfo"));
        Assert.Same(UnitAt(1, 2), Player.SelectedUnit);

        Run("click 2 2");
        Assert.NotNull(Find<AttackInfo>("AttackInfo"));
    }

    [Fact]
    public void NextTurnOnlyOnThePlayersTurnAndRestartReloads()
    {
        Open(1);
        Run("wait 0.2");
        Assert.Null(Find<Button>("NextTurn"));
        Assert.Null(Find<Button>("Restart"));

        OpenMission();
        Assert.Equal("Turn: 0", Find<Text>("TurnInfo").text);
        Assert.True(NextTurnInteractable);
        // While the AI plays, the counter reads 1, the button is locked and clicks select nothing;
        // four seconds bring the player's turn 0 back.
        Run("press NextTurn");
        Assert.Equal("Turn: 1", Find<Text>("TurnInfo").text);
        Assert.False(NextTurnInteractable);
        Run("click 1 2");
        Assert.Null(Player.SelectedUnit);
        Run("wait 4");
        Assert.Equal("Turn: 0", Find<Text>("TurnInfo").text);
        Assert.True(NextTurnInteractable);

        // Restart after a move reloads the mission: the unit is back at (1,2) with full health and
        // its move, and the bandit is back.
        Run("click 1 2", "click 0 0", "press Restart", "wait 1");
        Assert.Null(UnitAt(0, 0));
        Assert.Equal(10, UnitAt(1, 2).Health);
        Assert.True(UnitAt(1, 2).MoveAvailible && UnitAt(2, 2) != null);
        Assert.Equal("Turn: 0", Find<Text>("TurnInfo").text);
        Assert.True(NextTurnInteractable);
        Run("click 1 2", "click 0 2", "wait 1");
        Assert.NotNull(UnitAt(0, 2));
    }

    [Fact]
    public void ActionArrowPointsAtAnAIUnitActingOffScreen()
    {
        Open(1);
        // A 30-cell-wide map: one bandit near the player, one far off at x = 28.
        GM.MapLoader.LoadMap(Map(30, 3, new[] { Control.Player, Control.AI }, ("Swordsman", 0, 1, 0), ("Bandit", 3, 1, 1), ("Bandit", 28, 1, 1)));
        ActionArrow arrow = Find<ActionArrow>("ActionArrow");
        // The arrow stays hidden while the near bandit acts, shows while the far one acts at the
        // anchored x the test expects (to one decimal), then hides again.
        Run("wait 0.1", "press NextTurn", "wait 0.75");
        Assert.False(arrow.Image.enabled);

        Run("wait 0.5");
        Assert.True(arrow.Image.enabled);
        Assert.Equal(1270, arrow.RectTransform.anchoredPosition.x, 1);

        Run("wait 1");
        Assert.False(arrow.Image.enabled);
    }
}
