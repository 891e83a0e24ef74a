/*
 * Plays turns for teams controlled by the computer. On each turn event, an IdleAI team waits and
 * then passes, an NPC team passes at once, and an AI team has its units collected and run one by
 * one in a coroutine. Each unit attacks the enemy with the lowest DefenderDamage if
 * AttackIfPossible is set and a target exists; otherwise it moves according to MoveIfCannotAttack.
 * The settings come from the current team's AISettings. Each unit's action reports completion
 * through the shared UnitActionFinished flag, and a map load stops any turn in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameAI : ModernBehaviour
{
    [SerializeField]
    private ActionArrow ActionArrow;
    [SerializeField]
    private float IdleAIWaitTime = 1f;
    [SerializeField]
    private float WaitBetweenUnits = 0.5f;
    [SerializeField]
    private float WaitAtTheEndOfTurn = 0.5f;
    private GameManager GameManager;
    private TurnManager TurnManager;
    private MapManager MapManager;
    private MapLoader MapLoader;
    private UnitsManager UnitsManager;
    private FightManager FightManager;
    private UnitsControl UnitsControl;
    private AStar AStar;

    /// <summary>
    /// Settings of the team whose turn is running, replaced on every turn event.
    /// </summary>
    private MapObject.AISettings AI;
    /// <summary>
    /// Set false before each unit acts and true by whichever path ends its action. Every branch of
    /// ControlUnit, MoveUnit and MoveToTile must eventually set it, or ControlUnits waits forever.
    /// </summary>
    private bool UnitActionFinished;

    private void OnEnable()
    {
        GameManager = GameManager.Instance;
        TurnManager = GameManager.TurnManager;
        UnitsManager = GameManager.UnitsManager;
        FightManager = GameManager.FightManager;
        MapManager = GameManager.MapManager;
        MapLoader = GameManager.MapLoader;
        UnitsControl = GameManager.UnitsControl;
        AStar = GameManager.AStar;

        MapLoader.OnMapLoaded += MapLoaded;
        TurnManager.OnNextTurn += NextTurn;
    }

    private void OnDisable()
    {
        if (MapLoader != null)
        {
            MapLoader.OnMapLoaded -= MapLoaded;
        }
        if (TurnManager != null)
        {
            TurnManager.OnNextTurn -= NextTurn;
        }
    }

    private void MapLoaded()
    {
        // Drops any turn coroutine still running for the previous map.
        StopAllCoroutines();
        if (ActionArrow != null)
        {
            ActionArrow.StopTargeting();
        }
    }

    private void NextTurn(int turn, MapObject.TeamParameters team)
    {
        AI = team.AI;
        // Any other control type is ignored here, and this component does not advance the turn for
        // it.
        switch (team.Control)
        {
            case MapObject.TeamParameters.ControlType.IdleAI:
                StartCoroutine(IdleWaitRoutine());
                break;
            case MapObject.TeamParameters.ControlType.AI:
                PlayTurn();
                break;
            case MapObject.TeamParameters.ControlType.NPC:
                TurnManager.NextTurn();
                break;
        }
    }

    private IEnumerator IdleWaitRoutine()
    {
        yield return new WaitForSeconds(IdleAIWaitTime);
        TurnManager.NextTurn();
    }

    private void PlayTurn()
    {
        var units = new List<Unit>(10);
        // Scans the grid row by row, so units act in order of y, then x; only units whose
        // TeamIndex equals TurnManager.CurrentTurn are taken.
        for (int y = 0; y < GameManager.Instance.Map.Height; ++y)
        {
            for (int x = 0; x < GameManager.Instance.Map.Width; ++x)
            {
                var unit = UnitsManager.GetUnit(x, y);
                if (unit != null && unit.TeamIndex == TurnManager.CurrentTurn)
                {
                    units.Add(unit);
                }
            }
        }

        StartCoroutine(ControlUnits(units));
    }

    private IEnumerator ControlUnits(List<Unit> units)
    {
        // One WaitForSeconds object is reused for every pause between units.
        var unitWait = new WaitForSeconds(WaitBetweenUnits);

        yield return unitWait;

        foreach (var unit in units)
        {
            if (ActionArrow != null)
            {
                ActionArrow.StartTargeting(unit);
            }
            
            // Reset before acting so the wait below ends only for this unit's action; the
            // callbacks given to UnitsControl set it back to true.
            UnitActionFinished = false;
            ControlUnit(unit);
            yield return new WaitUntil(() => UnitActionFinished);

            // Called after the action completes, even when the unit did nothing.
            unit.FinishTurn();
            yield return unitWait;

            if (ActionArrow != null)
            {
                ActionArrow.StopTargeting();
            }
        }
        // After the last unit, or after the opening wait for a team with no units, the turn passes
        // on.
        yield return new WaitForSeconds(WaitAtTheEndOfTurn);
        TurnManager.NextTurn();
    }

    private void ControlUnit(Unit unit)
    {
        Unit.PossibleMoves moves = unit.GetPossibleMoves();

        if (AI.AttackIfPossible)
        {
            // A null result means no attackable unit, and control falls through to movement.
            Unit.AttackableUnit enemy = ChooseBestUnitToAttack(unit, moves);
            if (enemy != null)
            {
                AttackEnemy(unit, enemy);
                return;
            }
        }

        // cant find target
        MoveUnit(unit, moves);
    }

    private void AttackEnemy(Unit unit, Unit.AttackableUnit enemy)
    {
        Unit.WalkableTile attackPosition;
        // Nearest uses the tile's BestPosition, BestDefence the candidate with the lowest
        // DamageFactor, and Random any candidate; an unknown value logs an error and falls back to
        // Nearest.
        switch (AI.AttackFromTile)
        {
            case MapObject.AISettings.AttackPosition.Nearest:
                attackPosition = enemy.Tile.BestPosition;
                break;
            case MapObject.AISettings.AttackPosition.BestDefence:
                attackPosition = GetBestAttackPosition(enemy.Tile.PossiblePositions);
                break;
            case MapObject.AISettings.AttackPosition.Random:
                attackPosition = enemy.Tile.PossiblePositions.Random();
                break;
            default:
                Log.Error("Unsupported attack position: " + AI.AttackFromTile + ", using nearest instead");
                attackPosition = enemy.Tile.BestPosition;
                break;
        }

        UnitsControl.MoveAndAttack(unit, attackPosition, enemy.Unit, () => UnitActionFinished = true);
    }

    private Unit.AttackableUnit ChooseBestUnitToAttack(Unit unit, Unit.PossibleMoves moves)
    {
        Unit.AttackableUnit result = null;

        // The strict comparison keeps the first enemy on ties: DefenderDamage values 3, 1, 1
        // select the second enemy.
        float minEnemyDamage = float.MaxValue;

        foreach (var enemy in moves.AttackableUnits)
        {
            var calc = FightManager.CalculateFight(unit, enemy.Unit);
            if (calc.DefenderDamage < minEnemyDamage)
            {
                minEnemyDamage = calc.DefenderDamage;
                result = enemy;
            }
        }

        return result;
    }

    private Unit.WalkableTile GetBestAttackPosition(List<Unit.WalkableTile> tiles)
    {
        Unit.WalkableTile result = null;

        // Picks the candidate whose map tile has the lowest DamageFactor, keeping the first on
        // ties: factors 0.8, 0.5, 0.5 pick the second tile.
        float minDamage = float.MaxValue;

        foreach (var tile in tiles)
        {
            var mTile = MapManager.GetTile(tile.X, tile.Y);
            if (mTile.DamageFactor < minDamage)
            {
                minDamage = mTile.DamageFactor;
                result = tile;
            }
        }
        
        return result;
    }

    private void MoveUnit(Unit unit, Unit.PossibleMoves moves)
    {
        switch (AI.MoveIfCannotAttack)
        {
            case MapObject.AISettings.Move.None:
                UnitActionFinished = true;
                break;
            case MapObject.AISettings.Move.BestDefence:
                MoveToTile(unit, GetBestDefencedTileToMove(moves));
                break;
            case MapObject.AISettings.Move.NearestEnemy:
                MoveToTile(unit, GetTileToNearestEnemy(unit, moves));
                break;
            case MapObject.AISettings.Move.Random:
                MoveToTile(unit, GetRandomTileToMove(moves));
                break;
            default:
                Log.Error("Unknown AI MoveIfCannotAttack: " + AI.MoveIfCannotAttack);
                UnitActionFinished = true;
                break;
        }
    }

    private void MoveToTile(Unit unit, Unit.WalkableTile tile)
    {
        // A null target or the unit's own tile counts as a finished action with no movement.
        if (tile == null || (unit.X == tile.X && unit.Y == tile.Y))
        {
            UnitActionFinished = true;
        }
        else
        {
            UnitsControl.MoveUnit(unit, tile, () => UnitActionFinished = true);
        }
    }

    private Unit.WalkableTile GetBestDefencedTileToMove(Unit.PossibleMoves moves)
    {
        Unit.WalkableTile result = null;

        float minDamage = float.MaxValue;
        foreach (var tile in moves.Tiles)
        {
            // Tiles the unit may only pass through are skipped; if none remain, the result is null
            // and the unit stays in place.
            if (!tile.CanStopOnTile)
            {
                continue;
            }

            var mapTile = MapManager.GetTile(tile.X, tile.Y);
            if (mapTile.DamageFactor < minDamage)
            {
                result = tile;
                minDamage = mapTile.DamageFactor;
            }
        }
        return result;
    }

    private Unit.WalkableTile GetRandomTileToMove(Unit.PossibleMoves moves)
    {
        var tiles = new List<Unit.WalkableTile>(moves.Tiles.Count);

        foreach (var tile in moves.Tiles)
        {
            if (tile.CanStopOnTile)
            {
                tiles.Add(tile);
            }
        }

        return tiles.Random();
    }

    private Unit.WalkableTile GetTileToNearestEnemy(Unit unit, Unit.PossibleMoves moves)
    {
        AStar.Path path = GetPathToNearestEnemy(unit);
        if (path == null)
        {
            return moves.Tiles.First();
        }

        // Returns the first tile in BackwardsPath order that has no unit on it and appears in
        // moves.Tiles. If none qualifies, or there is no path, the first reachable tile is used.
        foreach (var tile in path.BackwardsPath)
        {
            if (UnitsManager.GetUnit(tile) == null) // empty tile
            {
                Unit.WalkableTile moveTo = moves.Tiles.Find(a => a.X == tile.X && a.Y == tile.Y);
                if (moveTo != null)
                {
                    return moveTo;
                }
            }
        }

        return moves.Tiles.First();
    }

    private AStar.Path GetPathToNearestEnemy(Unit unit)
    {
        AStar.Path bestPath = null;

        for (int y = 0; y < MapManager.Height; ++y)
        {
            for (int x = 0; x < MapManager.Width; ++x)
            {
                var target = UnitsManager.GetUnit(x, y);
                if (target == null || target.TeamIndex == unit.TeamIndex)
                {
                    continue;
                }

                AStar.Path path = GetPathToEnemy(unit, target);
                // The first enemy's path is always stored, even if null or unreachable. A later
                // path replaces it when the stored one is null, or when the new path exists, is
                // not Unreachable and has a lower ReachScore.
                if (bestPath == null || (path != null && path.ReachScore != MovementType.Unreachable && path.ReachScore < bestPath.ReachScore))
                {
                    bestPath = path;
                }
            }
        }

        return bestPath;
    }

    private AStar.Path GetPathToEnemy(Unit unit, Unit enemy)
    {
        MapTile start = MapManager.GetMapTile(unit.X, unit.Y);
        MapTile target = MapManager.GetMapTile(enemy.X, enemy.Y);

        return AStar.GetMinimalPath(start, target, unit);
    }
}
