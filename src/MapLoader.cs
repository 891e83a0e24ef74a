/*
 * Loads a MapObject into the scene. It clears existing tiles and units, records the map on
 * GameManager, builds tiles and then units, and finally raises OnMapLoaded so listeners such as
 * AStar rebuild their state.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class MapLoader : ModernBehaviour {

    public Action OnMapLoaded;

    private GameManager GameManager;
    private MapManager MapManager;
    private UnitsManager UnitsManager;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Awake may not have run when LoadMap is first called, so references are fetched on demand and
    /// only once.
    /// </summary>
    private void Init()
    {
        if(GameManager == null)
        {
            GameManager = Singleton<GameManager>.Instance;
            MapManager = GameManager.MapManager;
            UnitsManager = GameManager.UnitsManager;
        }
    }

    public void LoadMap( MapObject map )
    {
        Init();
        MapManager.ClearMap();
        UnitsManager.RemoveAllUnits();

        GameManager.Map = map;
        MapManager.LoadMap( map );
        UnitsManager.LoadUnits( map );

        // OnMapLoaded has no default handler, so it is null-checked before it is invoked.
        if( OnMapLoaded != null )
        {
            OnMapLoaded();
        }
    }

    public MapObject LoadRandomMap( int width, int height )
    {
        // A fresh MapObject instance is filled with random content of the given size and loaded
        // like any other map.
        MapObject map = ScriptableObject.CreateInstance<MapObject>();
        map.CreateRandomMap( width, height );
        LoadMap(map);
        return map;
    }
}
