/*
 * Turns tile clicks on a Player team's turn into selecting, moving and attacking. Select works out
 * the unit's moves and targets, stores them in SelectedUnit, Moves, MoveTiles and Targets, and
 * highlights those tiles. Deselect undoes all of that, and each new turn and each map load calls
 * it. Moves and attacks go to GM.UnitsControl with FinishAction as the callback. ActionsToFinish
 * counts them, and CanAct blocks further clicks until the count is back to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's orders on a Player team's turn: selecting a unit, moving it, choosing and attacking
/// a target.
/// </summary>
public class PlayerControl : ModernBehaviour
{
    [SerializeField]
    private Color MoveColor = new Color(0, 0, 1, 0.5f);
    [SerializeField]
    private Color AttackColor = new Color(1, 0, 0, 0.5f);

    public Unit SelectedUnit { get; private set; }
    /// <summary>
    /// Moves and attacks started and not yet finished.
    /// </summary>
    public int ActionsToFinish { get; private set; }

    /// <summary>
    /// Listeners start as empty lambdas, so they can be invoked without null checks.
    /// </summary>
    public Action<int> OnActionsWaitingChanged = a => { };
    public Action<Unit.AttackableUnit> OnAttackTargetChanged = a => { };

    /// <summary>
    /// Kept so AttackClicked can tell whether the target is reachable without moving.
    /// </summary>
    private Unit.PossibleMoves Moves;
    /// <summary>
    /// Stays empty once the unit has moved, so later clicks can only hit targets.
    /// </summary>
    private List<Unit.WalkableTile> MoveTiles = new List<Unit.WalkableTile>();
    private List<Unit.AttackableUnit> Targets = new List<Unit.AttackableUnit>();
    /// <summary>
    /// Every tile that Highlight touched, so Deselect clears exactly these and no others.
    /// </summary>
    private List<MapTile> HighlightedTiles = new List<MapTile>();

    private GameManager GM;

    private void OnEnable()
    {
        GM = Singleton<GameManager>.Instance;
        GM.TurnManager.OnNextTurn += NextTurn;
        GM.MapLoader.OnMapLoaded += MapLoaded;
    }

    private void OnDisable()
    {
        if (GM != null)
        {
            GM.TurnManager.OnNextTurn -= NextTurn;
            GM.MapLoader.OnMapLoaded -= MapLoaded;
        }
    }

    private void NextTurn(int turn, MapObject.TeamParameters team)
    {
        Deselect();
    }

    private void MapLoaded()
    {
        // Actions of the old map never report back, and the turn is not set yet, so no event here.
        ActionsToFinish = 0;
        Deselect();
    }

    /// <summary>
    /// A null team, meaning no turn set yet, also blocks input, as does any move or attack still
    /// running.
    /// </summary>
    private bool CanAct
    {
        get
        {
            MapObject.TeamParameters team = GM.TurnManager.CurrentTeam;
            return team != null && team.Control == MapObject.TeamParameters.ControlType.Player && ActionsToFinish == 0;
        }
    }

    /// <summary>
    /// Checks in order: move tile, then target, then the deselect warning, then select or deselect.
    /// For example, a click on an enemy in Targets only reports it for the fight prediction; the
    /// attack waits for AttackClicked.
    /// </summary>
    public void TileClicked(int x, int y)
    {
        // The release that ends a press showing a hint is not a click.
        if (!CanAct || (GM.GameUI != null && GM.GameUI.HintWasShown))
        {
            return;
        }

        if (SelectedUnit != null)
        {
            Unit.WalkableTile moveTo = GetMoveTo(x, y);
            if (moveTo != null)
            {
                Move(SelectedUnit, moveTo);
                return;
            }

            Unit.AttackableUnit target = GetAttackableUnit(x, y);
            if (target != null)
            {
                OnAttackTargetChanged(target);
                return;
            }

            // A unit that moved and can still attack asks before giving its attack up.
            if (!SelectedUnit.MoveAvailible && SelectedUnit.AttackAvailible && GM.GameUI != null)
            {
                Unit unit = SelectedUnit;
                // The unit is captured here because SelectedUnit may be cleared before the answer
                // comes back.
                GM.GameUI.ShowDeselectWarning(unit.X, unit.Y, yes =>
                {
                    if (yes)
                    {
                        unit.FinishTurn();
                        Deselect();
                    }
                });
                return;
            }
        }

        Unit clicked = GM.UnitsManager.GetUnit(x, y);
        // Only units of the team whose turn it is can be selected; any other click clears the
        // selection.
        if (clicked != null && clicked.TeamIndex == GM.TurnManager.CurrentTurn)
        {
            Select(clicked);
        }
        else
        {
            Deselect();
        }
    }

    public Unit.WalkableTile GetMoveTo(MapTile tile)
    {
        return tile == null ? null : GetMoveTo(tile.X, tile.Y);
    }

    public Unit.AttackableUnit GetAttackableUnit(MapTile tile)
    {
        return tile == null ? null : GetAttackableUnit(tile.X, tile.Y);
    }

    /// <summary>
    /// The unit's own cell counts, though another unit can't stop there.
    /// </summary>
    private Unit.WalkableTile GetMoveTo(int x, int y)
    {
        // Matching its own cell sends the click to Move's same-tile branch.
        return MoveTiles.Find(a => a.X == x && a.Y == y && (a.CanStopOnTile || (x == SelectedUnit.X && y == SelectedUnit.Y)));
    }

    private Unit.AttackableUnit GetAttackableUnit(int x, int y)
    {
        return Targets.Find(a => a.Tile.X == x && a.Tile.Y == y);
    }

    public void HideFightPrediction()
    {
        OnAttackTargetChanged(null);
    }

    public void AttackClicked(Unit target)
    {
        Unit.AttackableUnit attackable = GetAttackableUnit(target.X, target.Y);
        if (!CanAct || attackable == null)
        {
            return;
        }

        Unit attacker = SelectedUnit;
        // Read before Deselect, which sets Moves to null.
        bool fromHere = Moves.AttackableFromCurrentTile.Contains(attackable);
        Deselect();

        // Counted before the call, so CanAct stays false until UnitsControl calls FinishAction.
        StartAction();
        if (fromHere)
        {
            GM.UnitsControl.AttackUnit(attacker, target, FinishAction);
        }
        else
        {
            // The attacker first walks to the tile's BestPosition.
            GM.UnitsControl.MoveAndAttack(attacker, attackable.Tile.BestPosition, target, FinishAction);
        }
    }

    private void Move(Unit unit, Unit.WalkableTile tile)
    {
        // Staying in place counts no action and reselects, so the highlights show what the unit
        // can still do.
        if (tile.X == unit.X && tile.Y == unit.Y)
        {
            unit.MoveOnTheSameTile();
            Select(unit);
            return;
        }

        Deselect();
        StartAction();
        GM.UnitsControl.MoveUnit(unit, tile, () =>
        {
            // Reselecting after the move lets the unit attack at once if it still can.
            FinishAction();
            Select(unit);
        });
    }

    /// <summary>
    /// Selects the unit only while it can still act: move, or attack someone from where it stands.
    /// </summary>
    private void Select(Unit unit)
    {
        Deselect();

        Unit.PossibleMoves moves = unit.GetPossibleMoves();
        // No targets if the attack is used up, all reachable targets while it can still move,
        // otherwise only those in range now. For example, a unit that has moved with no enemy in
        // range gets an empty list and is not selected.
        List<Unit.AttackableUnit> targets = !unit.AttackAvailible ? new List<Unit.AttackableUnit>() :
            unit.MoveAvailible ? moves.AttackableUnits : moves.AttackableFromCurrentTile;
        if (!unit.MoveAvailible && targets.Empty())
        {
            return;
        }

        SelectedUnit = unit;
        Moves = moves;
        MoveTiles = unit.MoveAvailible ? moves.Tiles : new List<Unit.WalkableTile>();
        Targets = targets;

        foreach (Unit.WalkableTile tile in MoveTiles)
        {
            // Pass-through tiles stay in MoveTiles but are not highlighted.
            if (tile.CanStopOnTile)
            {
                Highlight(tile.X, tile.Y, MoveColor);
            }
        }
        foreach (Unit.AttackableUnit target in Targets)
        {
            Highlight(target.Tile.X, target.Tile.Y, AttackColor);
        }
        GetComponent<Overlay>().CallArrowCreation();
    }

    private void Highlight(int x, int y, Color color)
    {
        MapTile tile = GM.MapManager.GetMapTile(x, y);
        // A lasting highlight, so RestoreHighlight brings it back after hover highlights.
        tile.StartHighlight(color, false);
        HighlightedTiles.Add(tile);
    }

    private void Deselect()
    {
        foreach (MapTile tile in HighlightedTiles)
        {
            tile.StopHighlight();
        }
        HighlightedTiles.Clear();

        SelectedUnit = null;
        Moves = null;
        MoveTiles = new List<Unit.WalkableTile>();
        Targets = new List<Unit.AttackableUnit>();

        HideFightPrediction();
        // The overlay arrows are rebuilt whenever the selection changes.
        GetComponent<Overlay>().CallArrowCreation();
        if (GM.GameUI != null)
        {
            GM.GameUI.HideDeselectWarning();
        }
    }

    private void StartAction()
    {
        // Pre-increment, so listeners get the new count.
        OnActionsWaitingChanged(++ActionsToFinish);
    }

    private void FinishAction()
    {
        OnActionsWaitingChanged(--ActionsToFinish);
    }
}
