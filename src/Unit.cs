/*
 * Holds one map unit: its grid cell, team, health and per-turn move and attack flags, plus a
 * coroutine that walks it along a path tile by tile. GetPossibleMoves floods outward from the
 * unit's cell, spending move points per tile type. It then drops cells held by other teams and
 * gathers the attack targets reachable from what remains. OnEnable fetches the GameManager
 * singleton and subscribes TurnChanged, which restores the flags and applies tile healing when the
 * unit's team index comes up. When health reaches zero, a death animation plays and then the
 * static OnUnitDestroyed event is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Unit : ModernBehaviour
{
  /// <summary>
  /// Offset added to a cell's corner when spawning and moving, so the unit sits half a tile right
  /// of the cell origin.
  /// </summary>
  public static readonly Vector3 UnitShift = new Vector3(0.5f, 0);
  public static readonly Vector3 UnitCenter = new Vector3(0.5f, 0.5f);



  private UnitHealth _UnitHealth;
  /// <summary>
  /// Looked up on first access and cached; the search covers this object and its children.
  /// </summary>
  public UnitHealth UnitHealth
  {
    get
    {
      if (_UnitHealth == null)
      {
        _UnitHealth = GetComponentInChildren<UnitHealth>();
      }
      return _UnitHealth;
    }
  }

  private UnitVisual _Visual;
  public UnitVisual Visual
  {
    get
    {
      if (_Visual == null)
      {
        _Visual = GetComponent<UnitVisual>();
      }
      return _Visual;
    }
  }

  public int X { get; private set; }
  public int Y { get; private set; }
  public UnitType Parameters { get; private set; }

  /// <summary>
  /// Starts as an empty lambda so it can be invoked with no subscribers.
  /// </summary>
  public Action<int> OnHealthChanged = a => { };
  /// <summary>
  /// Static, so a single event serves every unit; UnitsManager subscribes to it to take dead units
  /// off its grid.
  /// </summary>
  public static Action<Unit> OnUnitDestroyed = a => { };

  [Space(10)]
  [SerializeField]
  [Tooltip("Unit move speed (tiles per second)")]
  public float Speed = 5f;
  public int TeamIndex { get; private set; }
  public MapObject.TeamParameters Team { get; private set; }

  public bool IsDead { get { return Health <= 0; } }
  public static readonly int MaxHealth = 10;
  public int Health = MaxHealth;

  private bool _MovaAvailible;
  /// <summary>
  /// The setter redraws opacity only when the value actually changes, so repeated assignments cost
  /// nothing.
  /// </summary>
  public bool MoveAvailible
  {
    get { return _MovaAvailible; }
    private set
    {
      if (_MovaAvailible != value)
      {
        _MovaAvailible = value;
        Visual.UpdateUnitOpacity();
      }
    }
  }

  private bool _AttackAvailible;
  public bool AttackAvailible
  {
    get { return _AttackAvailible; }
    private set
    {
      if (_AttackAvailible != value)
      {
        _AttackAvailible = value;
        Visual.UpdateUnitOpacity();
      }
    }
  }



  private int PreviousTurn;

  private GameManager GM;
  private UnitsManager UnitsManager;
  private MapManager MapManager;

  private void Awake()
  {
  }

  private void OnEnable()
  {
    // Init must run first because TurnManager is reached through GM; Init fetches the managers
    // only once.
    Init();

    GM.TurnManager.OnNextTurn += TurnChanged;
  }

  private void OnDisable()
  {
    // Stops a running MoveUnit coroutine, so its finish callback is never invoked for an
    // interrupted walk.
    StopAllCoroutines();

    if (GM != null)
    {
      GM.TurnManager.OnNextTurn -= TurnChanged;
    }
  }

  public void SetParameters(UnitType parameters, int x, int y, int team, bool isFlipped = false)
  {
    // Reset does not read Parameters, but SetTeam reads Parameters.Sprites, so Parameters is
    // assigned before SetTeam is called.
    Reset();

    Parameters = parameters;

    SetTeam(team);

    SetPosition(x, y);

    Visual.UpdateUnitOpacity();

    Visual.LookAt(isFlipped ? -1 : 1);
    Visual.UpdateRenderOrder(X, Y);

    // The exclamation shows only on NPC-controlled units whose ActionOnEnd loads a map or wins the
    // game.
    bool showExclamation = parameters.ActionOnEnd == UnitType.DialogResult.LoadMap ||
        parameters.ActionOnEnd == UnitType.DialogResult.WinGame;
    Visual.ShowExclamation = Team.Control == MapObject.TeamParameters.ControlType.NPC && showExclamation;
  }



  private void Init()
  {
    if (GM == null)
    {
      GM = Singleton<GameManager>.Instance;
      UnitsManager = GM.UnitsManager;
      MapManager = GM.MapManager;
    }
  }

  public void Reset()
  {
    Init();

    // -1 never equals a team index, so the next TurnChanged for this team counts as a new turn and
    // plays the select animation.
    PreviousTurn = -1;
    SetHealth(MaxHealth);
    UnitHealth.Reset();
    MoveAvailible = true;
    AttackAvailible = true;
    Visual.Reset();
  }

  public void SetPosition(int x, int y)
  {
    X = x;
    Y = y;
  }

  public void SetTeam(int team)
  {
    TeamIndex = team;
    // The same index selects both the team entry and the sprite, so Map.Teams and
    // Parameters.Sprites each need an entry for every team.
    Team = GM.Map.Teams[TeamIndex];

    Visual.SetSprite(Parameters.Sprites[team]);
  }



  public void FinishTurn()
  {
    // FinishAttack clears both flags afterwards, so the outcome never depends on FinishMove's
    // rules.
    FinishMove(true);
    FinishAttack();
  }

  /// <summary>
  /// The move flag is cleared unless the type can move repeatedly; the attack flag is cleared only
  /// when the unit actually moved and its type cannot attack after moving.
  /// </summary>
  private void FinishMove(bool unitMoved = true)
  {
    if (!Parameters.CanMoveRepeatedly)
    {
      MoveAvailible = false;
    }
    if (unitMoved && !Parameters.CanAttackAfterMove)
    {
      AttackAvailible = false;
    }
  }

  public void FinishAttack()
  {
    MoveAvailible = false;
    AttackAvailible = false;
  }



  public void MoveOnTheSameTile(Action finishDelegate = null)
  {
    // Passing false keeps the attack available, because staying put is not a real move; the
    // callback runs synchronously.
    FinishMove(false);

    if (finishDelegate != null)
    {
      finishDelegate();
    }
  }

  public void MoveToTile(WalkableTile tile, Action finishDelegate = null)
  {
    // The path runs from the first step to the destination and leaves out the starting cell; the
    // flags update here, before any animation frame.
    List<WalkableTile> path = tile.GetFullPath(true);
    FinishMove();
    StartCoroutine(MoveUnit(path, finishDelegate));
  }
  private IEnumerator MoveUnit(List<WalkableTile> path, Action finishDelegate = null)
  {
    RenderOrderCalculator renderCalc = new RenderOrderCalculator(MapManager.Width);

    // t restarts at 0 for each tile. Each frame lerps from the current position toward the target
    // by the growing t, so movement eases in and lands exactly on the target. At Speed 5, time
    // scale 1 and 60 fps, t rises about 0.083 per frame, so each tile takes about 12 frames.
    float t = 0f;
    foreach (WalkableTile tile in path)
    {
      Vector3 targetPos = new Vector3(tile.X, tile.Y) + UnitShift;
      renderCalc.Update(X, Y, tile.X, tile.Y);

      // An exact comparison works here because Mathf.Min caps t at exactly 1.
      while (t != 1f)
      {
        t = Mathf.Min(1, t + Speed * GM.GameTimeScale * Time.deltaTime);
        transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, t);
        Visual.UpdateRenderOrder(renderCalc);

        yield return null;
      }

      // X and Y are updated after each step, so they always name the last tile reached.
      SetPosition(tile.X, tile.Y);
      t = 0f;
    }
    if (finishDelegate != null)
    {
      finishDelegate();
    }
  }



  private void TurnChanged(int turn, MapObject.TeamParameters team)
  {
    // The turn value is compared with the team index, so only this unit's team regains its flags
    // and receives healing.
    if (turn == TeamIndex)
    {
      MoveAvailible = true;
      AttackAvailible = true;

      // ChangeHealth ignores 0, so tiles with no healing raise no health event.
      int healingAmount = MapManager.GetTile(X, Y).HealingAmount;
      RecieveHeal(healingAmount);


      // A repeated notification for the same team does not replay the animation; PreviousTurn is
      // updated on every turn, so the team's next turn after another team's turn does.
      if (PreviousTurn != turn)
      {
        Visual.StartSelectAnimation();
      }
    }
    PreviousTurn = turn;
  }



  /// <summary>
  /// Result of GetPossibleMoves: reachable cells, attackable cells with the positions they can be
  /// attacked from, enemy units in reach, and enemies attackable without moving.
  /// </summary>
  public class PossibleMoves
  {

    public List<WalkableTile> Tiles = new List<WalkableTile>(50);
    public List<AttackableTile> AttackableTiles = new List<AttackableTile>(10);
    public List<AttackableUnit> AttackableUnits = new List<AttackableUnit>(5);

    public List<AttackableUnit> AttackableFromCurrentTile = new List<AttackableUnit>(5);

    /// <summary>
    /// This stays empty when (x, y) is not among Tiles; otherwise it keeps the enemies whose attack
    /// cell lists that tile as a possible position.
    /// </summary>
    public void SetAttackableFromCurrentTile(int x, int y)
    {
      AttackableFromCurrentTile.Clear();

      WalkableTile currentTile = Tiles.Find(a => a.X == x && a.Y == y);
      if (currentTile != null)
      {
        foreach (AttackableUnit attackable in AttackableUnits)
        {
          if (attackable.Tile.PossiblePositions.Contains(currentTile))
          {
            AttackableFromCurrentTile.Add(attackable);
          }
        }
      }
    }
  }

  /// <summary>
  /// A search node whose Previous chain leads back to the start cell; CanStopOnTile is cleared when
  /// a teammate stands there.
  /// </summary>
  public class WalkableTile
  {

    public int X, Y;
    public int MovePointsLeft;
    public WalkableTile Previous;
    public bool CanStopOnTile = true;

    public WalkableTile(int x, int y, int points, WalkableTile previous = null)
    {
      X = x;
      Y = y;
      MovePointsLeft = points;
      Previous = previous;
    }

    public List<WalkableTile> GetFullPath(bool removeFirst)
    {
      List<WalkableTile> path = new List<WalkableTile>();

      // Collects the chain from this tile back to the start. For the chain A→B→C called on C, this
      // yields [C,B,A]; removeFirst drops A, and reversing gives [B,C].
      for (WalkableTile tile = this; tile != null; tile = tile.Previous)
      {
        path.Add(tile);
      }
      if (removeFirst)
      {
        path.RemoveLast();
      }

      path.Reverse();

      return path;
    }

  }

  /// <summary>
  /// A cell that can be attacked, with every walkable tile it can be attacked from.
  /// </summary>
  public class AttackableTile
  {
    public int X, Y;
    public WalkableTile BestPosition;
    public List<WalkableTile> PossiblePositions = new List<WalkableTile>(5);

    public AttackableTile(WalkableTile attackerPosition, int x, int y)
    {
      X = x;
      Y = y;

      AddPosition(attackerPosition);
      BestPosition = attackerPosition;
    }

    public void AddPosition(WalkableTile tile)
    {
      PossiblePositions.Add(tile);
    }

    /// <summary>
    /// The constructor always adds one position, so the list is never empty here. Keeps the
    /// position with the most move points left; on ties the earliest position wins.
    /// </summary>
    public void CalculateBestPosition()
    {
      BestPosition = PossiblePositions.First();

      if (BestPosition != null)
      {
        foreach (WalkableTile tile in PossiblePositions)
        {
          if (BestPosition.MovePointsLeft < tile.MovePointsLeft)
          {
            BestPosition = tile;
          }
        }
      }
    }

  }

  public class AttackableUnit
  {

    public Unit Unit;
    public AttackableTile Tile;

    public AttackableUnit(Unit unit, AttackableTile tile)
    {
      Unit = unit;
      Tile = tile;
    }
  }





  /// <summary>
  /// Reused as the work queue by every GetPossibleMoves call and cleared at its start.
  /// </summary>
  private List<WalkableTile> UncheckedTiles = new List<WalkableTile>(10);
  public PossibleMoves GetPossibleMoves(bool ignoreTeamUnits = false)
  {
    PossibleMoves moves = new PossibleMoves();

    UncheckedTiles.Clear();
    UncheckedTiles.Add(new WalkableTile(X, Y, Parameters.MovePoints));

    while (!UncheckedTiles.Empty())
    {
      // Taking from the front makes this a first-in, first-out search. Revisiting a cell with more
      // points left overwrites the stored entry and expands it again, so each cell ends with the
      // highest remaining points found.
      WalkableTile tile = UncheckedTiles.First();
      UncheckedTiles.RemoveFirst();

      WalkableTile existentTile = moves.Tiles.Find(a => a.X == tile.X && a.Y == tile.Y);
      if (existentTile != null)
      {
        if (tile.MovePointsLeft > existentTile.MovePointsLeft)
        {
          existentTile.MovePointsLeft = tile.MovePointsLeft;
          // Relinking Previous makes GetFullPath follow the cheaper route.
          existentTile.Previous = tile.Previous;

          AddAdjacentTiles(UncheckedTiles, existentTile);
        }
      }
      else
      {
        // A copy is stored, while neighbours are queued with the original node as their Previous.
        moves.Tiles.Add(new WalkableTile(tile.X, tile.Y, tile.MovePointsLeft, tile.Previous));

        AddAdjacentTiles(UncheckedTiles, tile);
      }
    }

    // Cells of other teams are removed. Teammate cells, including this unit's own starting cell,
    // stay reachable but are marked non-stoppable unless ignoreTeamUnits is set.
    RemoveOccupiedTiles(moves.Tiles, ignoreTeamUnits);

    // Only types that can both check far units and attack after moving look for attacks from every
    // reachable cell; all others look only from their current cell.
    if (Parameters.CanCheckFarUnits && Parameters.CanAttackAfterMove)
    {
      foreach (WalkableTile tile in moves.Tiles)
      {
        AddAttackableTiles(moves, tile, ignoreTeamUnits);
      }
    }
    else
    {
      AddAttackableTiles(moves, moves.Tiles.Find(a => a.X == X && a.Y == Y), ignoreTeamUnits);
    }

    foreach (AttackableTile tile in moves.AttackableTiles)
    {
      tile.CalculateBestPosition();
    }

    moves.SetAttackableFromCurrentTile(X, Y);

    return moves;
  }

  private void AddAdjacentTiles(List<WalkableTile> list, WalkableTile tile)
  {
    // Only the four orthogonal neighbours are queued; diagonals are never queued.
    AddWalkableTile(UncheckedTiles, tile.X - 1, tile.Y, tile);
    AddWalkableTile(UncheckedTiles, tile.X + 1, tile.Y, tile);
    AddWalkableTile(UncheckedTiles, tile.X, tile.Y - 1, tile);
    AddWalkableTile(UncheckedTiles, tile.X, tile.Y + 1, tile);
  }

  private void AddWalkableTile(List<WalkableTile> list, int x, int y, WalkableTile current)
  {
    if (0 <= x && x < MapManager.Width &&
        0 <= y && y < MapManager.Height)
    {
      Unit opponentUnit = UnitsManager.GetUnit(x, y);
      // Teammates can be walked through, but cells holding another team's unit block the search.
      if (!opponentUnit || opponentUnit.TeamIndex == TeamIndex)
      {
        TileType tileType = MapManager.GetTile(x, y);

        int movePointsLeft = current.MovePointsLeft - Parameters.GetMovePrice(tileType);
        // With 1 point left and a price of 2, the result is -1 and the cell is not queued.
        if (movePointsLeft >= 0)
        {
          list.Add(new WalkableTile(x, y, movePointsLeft, current));
        }
      }
    }
  }

  private void RemoveOccupiedTiles(List<WalkableTile> tiles, bool ignoreTeamUnits)
  {
    for (int i = 0; i < tiles.Count; i++)
    {
      WalkableTile tile = tiles[i];
      Unit unit = UnitsManager.GetUnit(tile.X, tile.Y);
      if (unit != null)
      {
        if (unit.TeamIndex != TeamIndex)
        {
          // Decrementing i makes the element shifted into slot i get checked next.
          tiles.RemoveAt(i--);
        }
        else if (!ignoreTeamUnits)
        {
          tile.CanStopOnTile = false;
        }
      }
    }
  }

  private void AddAttackableTiles(PossibleMoves moves, WalkableTile tile, bool ignoreTeamUnits)
  {
    Unit unit = UnitsManager.GetUnit(tile.X, tile.Y);
    // This skips origins occupied by another team's unit, or by a teammate other than this unit
    // unless ignoreTeamUnits is set.
    if (unit != null && ((!ignoreTeamUnits && unit != this) || unit.TeamIndex != TeamIndex))
    {
      return;
    }

    int minLen = Parameters.AttackDistanceMin;
    int maxLen = Parameters.AttackDistanceMax;

    // Enumerates the diamond |i|+|j| ≤ maxLen and skips cells closer than minLen. For min 2 and
    // max 2 this yields 8 cells; for min 1 and max 1, the 4 neighbours.
    for (int i = -maxLen; i <= maxLen; i++)
    {
      int x = Mathf.Abs(i);
      for (int j = -maxLen + x; j <= maxLen - x; j++)
      {
        int y = Mathf.Abs(j);
        if (x + y < minLen)
        {
          continue;
        }

        AddAttackableTile(moves, tile, tile.X + i, tile.Y + j, ignoreTeamUnits);
      }
    }
  }

  private void AddAttackableTile(PossibleMoves moves, WalkableTile tile, int x, int y, bool ignoreTeamUnits)
  {
    if (0 <= x && x < MapManager.Width &&
        0 <= y && y < MapManager.Height)
    {
      Unit unit = UnitsManager.GetUnit(x, y);
      if (unit != null)
      {
        if (unit.TeamIndex == TeamIndex && !ignoreTeamUnits)
        {
          return;
        }
      }

      // Each cell gets one AttackableTile; reaching it from another origin adds that origin as a
      // further position.
      AttackableTile attackable = moves.AttackableTiles.Find(a => a.X == x && a.Y == y);
      if (attackable == null)
      {
        attackable = new AttackableTile(tile, x, y);
        moves.AttackableTiles.Add(attackable);
      }
      else
      {
        attackable.AddPosition(tile);
      }

      // Empty cells are recorded as attackable too, but only cells with enemies add an
      // AttackableUnit.
      AddAttackableUnit(moves, attackable, unit);
    }
  }

  private void AddAttackableUnit(PossibleMoves moves, AttackableTile tile, Unit unit)
  {
    if (unit == null || unit.TeamIndex == TeamIndex)
    {
      return;
    }

    // Units are matched by reference, so an enemy keeps its first record.
    AttackableUnit attackableUnit = moves.AttackableUnits.Find(a => a.Unit == unit);
    if (attackableUnit == null)
    {
      moves.AttackableUnits.Add(new AttackableUnit(unit, tile));
    }
  }



  public float GetDamage(UnitType unit, float missingHealth = 0)
  {
    // Damage scales with remaining health and is floored at 0. For example, a base of 0.5 with
    // Health 10 and missingHealth 4 gives 3.
    return Mathf.Max(0, Parameters.GetBaseDamge(unit) * (Health - missingHealth));
  }

  private void SetHealth(int amount)
  {
    // The value is clamped to 0..MaxHealth and the event fires before Kill; every call that leaves
    // Health at 0 calls Kill.
    Health = Math.Max(0, Math.Min(amount, MaxHealth));
    OnHealthChanged(Health);

    if (Health <= 0)
    {
      Kill();
    }
  }

  private void ChangeHealth(int amount)
  {
    if (amount == 0)
    {
      return;
    }
    SetHealth(Health + amount);
  }

  public static int RoundDamage(float damage)
  {
    // Mathf.RoundToInt rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
    return Mathf.RoundToInt(damage);
  }

  public void RecieveDamage(int damage)
  {
    ChangeHealth(-damage);
  }

  public void RecieveDamage(float damage)
  {
    RecieveDamage(RoundDamage(damage));
  }

  public void RecieveHeal(int amount)
  {
    ChangeHealth(amount);
  }

  public void RecieveHeal(float amount)
  {
    ChangeHealth(RoundDamage(amount));
  }

  private void Kill()
  {
    Log.Write(string.Format("Dead: {0}", this), true);
    // The unit stays on the manager's grid until the death animation finishes and OnUnitDestroyed
    // fires.
    Visual.StartDeathAnimation(() =>
    {
      OnUnitDestroyed(this);
    });
  }



  /// <summary>
  /// Used in log messages; " [Moved]" is appended once the move flag has been cleared.
  /// </summary>
  public override string ToString()
  {
    return string.Format("{0}; hp: {1}, team: {2}{3}",
        Parameters, Health, TeamIndex, MoveAvailible ? string.Empty : " [Moved]");
  }

}
