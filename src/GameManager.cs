/*
 * Singleton that lazily finds and caches the scene's manager components, so other scripts reach
 * each other through it. Pointer events on tiles arrive through the Tile* methods, which look up
 * the unit for that tile and pass both to the matching Action field. TileClicked first hands the
 * coordinates to PlayerControl. Game end is reported through OnGameFinished, either directly from
 * QuitGame or, when UnitsManager reports one team left, after GameUI shows the results. The Action
 * fields start as empty lambdas so they can be invoked without a null check.
 */
using UnityEngine;
using System;

public class GameManager : Singleton<GameManager> {

    /// <summary>
    /// Set by MapLoader.LoadMap to the map currently loaded.
    /// </summary>
    [HideInInspector]
    public MapObject Map;
    public float GameTimeScale = 1f;
    public Action OnGameCompleted = () => { };
    public Action<MissionProgress> OnGameFinished = a => { };

    /// <summary>
    /// Each accessor looks its component up on first use and caches it. MapManager and UnitsManager
    /// are searched among children; the others are searched on this GameObject.
    /// </summary>
    private MapLoader _MapLoader;
    public MapLoader MapLoader
    {
        get
        {
            if( _MapLoader == null )
            {
                _MapLoader = GetComponent<MapLoader>();
            }
            return _MapLoader;
        }
    }

    private MapManager _MapManager;
    public MapManager MapManager
    {
        get
        {
            if( _MapManager == null )
            {
                _MapManager = GetComponentInChildren<MapManager>();
            }
            return _MapManager;
        }
    }

    private UnitsManager _UnitsManager;
    public UnitsManager UnitsManager
    {
        get
        {
            if( _UnitsManager == null )
            {
                _UnitsManager = GetComponentInChildren<UnitsManager>();
            }
            return _UnitsManager;
        }
    }

    private PlayerControl _PlayerControl;
    public PlayerControl PlayerControl
    {
        get
        {
            if( _PlayerControl == null )
            {
                _PlayerControl = GetComponent<PlayerControl>();
            }
            return _PlayerControl;
        }
    }

    private TurnManager _TurnManager;
    public TurnManager TurnManager
    {
        get
        {
            if( _TurnManager == null )
            {
                _TurnManager = GetComponent<TurnManager>();
            }
            return _TurnManager;
        }
    }

    private FightManager _FightManager;
    public FightManager FightManager
    {
        get
        {
            if( _FightManager == null )
            {
                _FightManager = GetComponent<FightManager>();
            }
            return _FightManager;
        }
    }

    private UnitsControl _UnitsControl;
    public UnitsControl UnitsControl
    {
        get
        {
            if( _UnitsControl == null )
            {
                _UnitsControl = GetComponent<UnitsControl>();
            }
            return _UnitsControl;
        }
    }

    private AStar _AStar;
    public AStar AStar
    {
        get
        {
            if( _AStar == null )
            {
                _AStar = GetComponent<AStar>();
            }
            return _AStar;
        }
    }

    private CameraScroll _CameraScroll;
    public CameraScroll CameraScroll
    {
        get
        {
            if( _CameraScroll == null )
            {
                _CameraScroll = GetComponent<CameraScroll>();
            }
            return _CameraScroll;
        }
    }

    private InputManager _InputManager;
    public InputManager InputManager
    {
        get
        {
            if( _InputManager == null )
            {
                _InputManager = GetComponent<InputManager>();
            }
            return _InputManager;
        }
    }

    public GameUI GameUI;

    /// <summary>
    /// Set by TileHoverStart and cleared by TileHoverStop before their events fire, so handlers see
    /// the current value.
    /// </summary>
    public MapTile HoveredTile
    {
        get;
        private set;
    }

    private void OnEnable()
    {
        // Reading UnitsManager here runs its lazy lookup, so the component has to be present under
        // this object by the time it is enabled.
        UnitsManager.OnOneTeamLeft += OneTeamLeft;
    }

    private void OnDisable()
    {
        UnitsManager.OnOneTeamLeft -= OneTeamLeft;
    }

    public void QuitGame( bool win = false )
    {
        // Only Complete is set; the other MissionProgress fields keep their defaults.
        MissionProgress progress = new MissionProgress();
        progress.Complete = win;
        QuitGame( progress );
    }

    public void QuitGame( MissionProgress progress )
    {
        // Everything that happens at game end is left to OnGameFinished's subscribers.
        OnGameFinished( progress );
    }

    public void ClearMap()
    {
        // This is the same clearing order as MapLoader.LoadMap: tiles first, then units.
        MapManager.ClearMap();
        UnitsManager.RemoveAllUnits();
    }

    public Action<MapTile, Unit> OnTileHoverStart = ( a, b ) => { };
    public void TileHoverStart(MapTile tile)
    {
        HoveredTile = tile;
        // The second argument is whatever UnitsManager.GetUnit returns for this tile.
        OnTileHoverStart( tile, UnitsManager.GetUnit( tile ) );
    }

    public Action<MapTile, Unit> OnTileDown = ( a, b ) => { };
    public void TileDown( MapTile tile )
    {
        OnTileDown( tile, UnitsManager.GetUnit( tile ) );
    }

    public Action<MapTile, Unit> OnTileUp = ( a, b ) => { };
    public void TileUp( MapTile tile )
    {
        OnTileUp( tile, UnitsManager.GetUnit( tile ) );
    }

    public Action<MapTile, Unit> OnTileClicked = ( a, b ) => { };
    public void TileClicked( MapTile tile )
    {
        // PlayerControl acts on the click before any OnTileClicked listener runs.
        PlayerControl.TileClicked( tile.X, tile.Y );
        OnTileClicked( tile, UnitsManager.GetUnit( tile ) );
    }

    public Action<MapTile, Unit> OnTileHoverStop = ( a, b ) => { };
    public void TileHoverStop( MapTile tile )
    {
        HoveredTile = null;
        OnTileHoverStop( tile, UnitsManager.GetUnit( tile ) );
    }

    #region PublicMethods

    public void WinGame()
    {
        QuitGame( true );
    }

    public void LoseGame()
    {
        QuitGame( false );
    }

    private void OneTeamLeft( int team )
    {
        Log.Write( "Game finished, winner: " + team, true );
        // A win by team 0 counts as a completed mission; a win by any other team gives Complete
        // false.
        MissionProgress result = new MissionProgress() { Complete = team == 0 };
        if( GameUI != null )
        {
            // With a GameUI present, quitting waits until the results screen invokes the callback,
            // which captures result.
            GameUI.ShowGameResults( result, () => QuitGame( result ) );
        }
        else
        {
            QuitGame( result );
        }
    }

    #endregion //PublicMethods
}
