/*
 * Tracks whose turn it is. After a map loads, the first turn starts on the next Update instead of
 * inside the load event. NextTurn cycles through the map's teams and raises OnNextTurn with the
 * index and team.
 */
using System;
using UnityEngine;

public class TurnManager : ModernBehaviour
{
    private bool MapWasLoaded;

    private GameManager GM;
    private MapLoader MapLoader;

    /// <summary>
    /// No-op default, so raising the event needs no null check.
    /// </summary>
    public System.Action<int, MapObject.TeamParameters> OnNextTurn = (a, b) => { };

    public int CurrentTurn { get; private set; }
    public MapObject.TeamParameters CurrentTeam { get; private set; }
    private int TeamsAmount { get { return GM.Map.Teams.Count; } }

    private void Awake()
    {
        GM = GetComponent<GameManager>();
        MapLoader = GM.MapLoader;

        // Starts at -1 so the first NextTurn gives 0.
        CurrentTurn = -1;
    }

    private void OnEnable()
    {
        MapLoader.OnMapLoaded += MapLoaded;
    }
    private void OnDisable()
    {
        MapLoader.OnMapLoaded -= MapLoaded;
    }

    void Update()
    {
        if (MapWasLoaded)
        {
            MapWasLoaded = false;
            NextTurn();
        }
    }

    public void NextTurn()
    {
        if (GM.Map.SingleTeamControl == false)
        {
            // With 3 teams the index runs -1, 0, 1, 2, 0. In single-team control it stays 0.
            CurrentTurn = (CurrentTurn + 1) % TeamsAmount;
        }
        else
        {
            CurrentTurn = 0;
        }
        CurrentTeam = GM.Map.Teams[CurrentTurn];

        OnNextTurn(CurrentTurn, CurrentTeam);        
    }

    private void MapLoaded()
    {
        CurrentTurn = -1;
        CurrentTeam = null;

        // Deferred to Update, which starts turn 0 and clears the flag.
        MapWasLoaded = true;
    }    
}
