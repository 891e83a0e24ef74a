/*
 * Owns every unit on the map: a grid indexed [y, x] and a list per team, both rebuilt by
 * LoadUnits. Units whose requirements are not met wait in NotSpawnedUnits and spawn when an unlock
 * opens. Moves update the grid before the unit's walk coroutine starts. Removing a Unit, including
 * deaths reported through Unit.OnUnitDestroyed, checks whether only one team still has units.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitsManager : ModernBehaviour
{
  [SerializeField]
  private GameObject UnitPrefab;

  [SerializeField]
  public UnitTypeList UnitTypes;

  private MapObject Map;
  private Unit[,] Units;
  private List<Unit>[] TeamUnits;

  public System.Action<int> OnOneTeamLeft = a => { };
  private List<MapObject.UnitObject> NotSpawnedUnits = new List<MapObject.UnitObject>();

  private MapManager MapManager;

  private void Awake()
  {
    MapManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>();
  }

  private void OnEnable()
  {
    Unit.OnUnitDestroyed += UnitDestroyed;

    Singleton<Unlocks>.Instance.OnUnlockOpened += UnlockOpened;
  }

  private void OnDisable()
  {
    Unit.OnUnitDestroyed -= UnitDestroyed;

    if (Singleton<Unlocks>.Exists(false))
    {
      Singleton<Unlocks>.Instance.OnUnlockOpened -= UnlockOpened;
    }
  }

  public Unit GetUnit(int x, int y)
  {
    // The row index comes first, so GetUnit(x, y) reads Units[y, x]; before any map is loaded it
    // returns null.
    return Units == null ? null : Units[y, x];
  }

  public Unit GetUnit(MapTile tile)
  {
    return GetUnit(tile.X, tile.Y);
  }

  public List<Unit> GetTeamUnits(int team)
  {
    // An out-of-range team index yields null rather than throwing.
    if (0 <= team && team < TeamUnits.Length)
    {
      return TeamUnits[team];
    }
    return null;
  }



  public void LoadUnits(MapObject map)
  {
    // Any previous map's units are cleared first; MapManager is looked up again if Awake did not
    // find it.
    RemoveAllUnits();

    if (MapManager == null)
    {
      MapManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<MapManager>();
    }

    if (MapManager == null)
    {
      return;
    }

    Map = map;
    // The grid is sized from MapManager, not from the map object.
    Units = new Unit[MapManager.Height, MapManager.Width];

    TeamUnits = new List<Unit>[Map.Teams.Count];
    for (int i = 0; i < Map.Teams.Count; i++)
    {
      TeamUnits[i] = new List<Unit>();
    }

    foreach (MapObject.UnitObject unit in map.Units)
    {
      CreateUnit(unit);
    }
  }

  public void CreateUnit(int x, int y, UnitType unitType, int team, bool additionalFlip)
  {
    if (team < 0 || team >= TeamUnits.Length)
    {
      Log.Error("Unit team index is wrong: " + team + ", not creating unit", true);
      return;
    }

    if (Units[y, x] == null)
    {
      Unit unit = UnitPrefab.Spawn(transform, new Vector3(x, y) + Unit.UnitShift).GetComponent<Unit>();
      unit.transform.localScale = Vector3.one;

      bool teamFlip = Map.Teams[team].UnitsFlipped;
      // additionalFlip inverts the team default: with a flipped team and additionalFlip set, the
      // unit is not flipped.
      bool flipped = additionalFlip ? !teamFlip : teamFlip;
      unit.SetParameters(unitType, x, y, team, flipped);

      // The unit is registered only after SetParameters has configured it.
      Units[y, x] = unit;
      TeamUnits[team].Add(unit);
    }
    else
    {
      Log.Error(string.Format("Can't create unit in [{0},{1}], there are another unit - {2}",
          x, y, Units[y, x]), true);
    }
  }

  public void CreateUnit(MapObject.UnitObject unit)
  {
    if (unit.MeetsRequirements())
    {
      CreateUnit(unit.X, unit.Y, unit.Type, unit.Team, unit.AdditionalFlip);
    }
    else
    {
      NotSpawnedUnits.Add(unit);
    }
  }

  public void RemoveAllUnits()
  {
    if (Units != null)
    {
      for (int i = 0; i < Units.GetLength(0); i++)
      {
        for (int j = 0; j < Units.GetLength(1); j++)
        {
          RemoveUnit(j, i);
        }
      }
      Units = null;
    }

    // remove remaining units (didn't be found in the loop above)
    Unit[] remainingUnits = gameObject.GetComponentsInChildren<Unit>(true);
    foreach (Unit unit in remainingUnits)
    {
      unit.gameObject.Recycle();
    }

    TeamUnits = null;
    NotSpawnedUnits.Clear();
  }

  public void RemoveUnit(int x, int y, bool recycleGameObject = true)
  {
    if (Units != null)
    {
      Unit unit = GetUnit(x, y);
      if (unit != null)
      {
        // Uses the unit's current TeamIndex; when recycleGameObject is false, the object is left
        // for the caller to dispose of.
        TeamUnits[unit.TeamIndex].Remove(unit);
        if (recycleGameObject)
        {
          unit.gameObject.Recycle();
        }
        Units[y, x] = null;
      }
    }
  }

  public void RemoveUnit(Unit unit, bool recycleGameObject = true)
  {
    RemoveUnit(unit.X, unit.Y, recycleGameObject);
    CheckWinConditions();
  }

  private void UnitDestroyed(Unit unit)
  {
    RemoveUnit(unit, false);
  }

  private void UnlockOpened(string unlock)
  {
    // Each eligible waiting unit is removed, with i-- keeping the index aligned. If its cell is
    // occupied, it takes the first stoppable tile in the standing unit's search order; if there is
    // none, CreateUnit logs an occupied-cell error.
    for (int i = 0; i < NotSpawnedUnits.Count; i++)
    {
      var unit = NotSpawnedUnits[i];
      if (unit.MeetsRequirements())
      {
        NotSpawnedUnits.RemoveAt(i--);

        int x = unit.X, y = unit.Y;
        Unit standingUnit = Units[y, x];
        if (standingUnit != null)
        {
          Unit.PossibleMoves moves = standingUnit.GetPossibleMoves();
          foreach (Unit.WalkableTile tile in moves.Tiles)
          {
            if (tile.CanStopOnTile)
            {
              x = tile.X;
              y = tile.Y;
              break;
            }
          }
        }

        CreateUnit(x, y, unit.Type, unit.Team, unit.AdditionalFlip);
      }
    }
  }



  private void CheckWinConditions()
  {
    // Returns as soon as two different teams are seen. Otherwise it raises the single remaining
    // team, or -1 when the grid is empty.
    int team = -1;
    for (int y = 0; y < MapManager.Height; y++)
    {
      for (int x = 0; x < MapManager.Width; x++)
      {
        Unit unit = GetUnit(x, y);
        if (!unit)
        {
          continue;
        }

        if (team == -1)
        {
          team = unit.TeamIndex;
        }

        if (team != unit.TeamIndex)
        {
          return;
        }
      }
    }

    OnOneTeamLeft(team);
  }



  public UnitType GetUnitTypeByID(string unitID)
  {
    UnitType type = UnitTypes.GetUnit(unitID);
    if (type == null)
    {
      Log.Error(string.Format("Couldn't find unit '{0}' to create", unitID), true);
    }
    return type;
  }



  public void MoveUnit(Unit unit, Unit.WalkableTile tile, System.Action onMoveFinished = null)
  {
    Unit unitInTile = Units[tile.Y, tile.X];
    // The unit's own cell is allowed, so staying put passes. The grid changes before the walk
    // starts, so the unit occupies its destination immediately.
    if (unitInTile == null || unitInTile == unit)
    {
      ChangeUnitPosition(unit, tile.X, tile.Y);
      unit.MoveToTile(tile, onMoveFinished);
    }
    else
    {
      Log.Error(string.Format("Trying to move unit [{0}] onto another unit [{1}]!",
          unit.Parameters.ID, unitInTile.Parameters.ID), true);
    }
  }

  public void Converse()
  {
    // Random.Range with ints excludes the upper bound, so a team from index 1 upward gives up a
    // unit to team 0; a null pick changes nothing.
    int team = Random.Range(1, TeamUnits.Length);
    Unit unit = TeamUnits[team].Random<Unit>();
    if (unit)
    {
      ChangeUnitTeam(unit, 0);
    }
  }

  private void ChangeUnitTeam(Unit unit, int team)
  {
    // The unit is removed from its old team's list before SetTeam replaces TeamIndex.
    TeamUnits[unit.TeamIndex].Remove(unit);
    unit.SetTeam(team);
    TeamUnits[team].Add(unit);
  }

  private void ChangeUnitPosition(Unit unit, int newX, int newY)
  {
    // The old cell is cleared first, so moving onto the same cell still leaves the unit in place.
    Units[unit.Y, unit.X] = null;

    Units[newY, newX] = unit;
    unit.SetPosition(newX, newY);
  }
}
