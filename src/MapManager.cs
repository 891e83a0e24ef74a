/*
 * Builds and owns the scene objects for a map. Each cell gets one MapTile spawned from TilePrefab,
 * plus a second-layer MapTile from SubTilePrefab where the level has a sub-tile. Both grids are
 * indexed [y, x] and placed at position (x, y) under this transform. Width and Height come from
 * the loaded MapObject, so Level must be set before they are read. UpdateTile resyncs one cell
 * after the level data changes, and ClearMap recycles everything before a new level is built.
 */
using UnityEngine;
public class MapManager : ModernBehaviour {

    [SerializeField]
    private GameObject TilePrefab;
    [SerializeField]
    private GameObject SubTilePrefab;

    public TileSpritesListObject TileSpritesList;

    private MapObject Level;
    /// <summary>
    /// Indexed [y, x]; MapSubTiles holds null in cells without a sub-tile.
    /// </summary>
    private MapTile[,] MapTiles;
    private MapTile[,] MapSubTiles;

    public int Width
    {
        get { return Level.Width; }
    }

    public int Height
    {
        get { return Level.Height; }
    }

    public void LoadMap(MapObject level)
    {
        // ClearMap must run before Level is replaced, because its loops walk the old arrays using
        // the old level's Width and Height.
        ClearMap();
        Level = level;
        CreateTiles();
    }

    public TileType GetTile(int x, int y)
    {
        return MapTiles[y, x].Parameters;
    }

    public MapTile GetMapTile(int x, int y)
    {
        return MapTiles[y, x];
    }

    public MapTile GetMapSubTile( int x, int y )
    {
        return MapSubTiles[y, x];
    }

    /// <summary>
    /// Re-reads cell (x, y) from Level. The base tile is always reapplied, and the sub-tile is
    /// created, updated or recycled depending on whether the level now has one there.
    /// </summary>
    public void UpdateTile( int x, int y )
    {
        TileSpriteObject tile = Level.GetTile( x, y );
        MapTiles[y, x].SetTile( tile, x, y );

        TileSpriteObject subTile = Level.GetSubTile( x, y );
        MapTile mapSubTile = GetMapSubTile( x, y );
        if( subTile != null )
        {
            if( mapSubTile == null )
            {
                mapSubTile = CreateMapSubTile( x, y );
            }
            mapSubTile.SetTile( subTile, x, y );
        }
        else if( mapSubTile != null )
        {
            mapSubTile.Recycle();
            // Nulling the slot stops later GetMapSubTile calls from returning the recycled object.
            MapSubTiles[y, x] = null;
        }
    }

    private void CreateTiles()
    {
        MapTiles = new MapTile[Height, Width];
        MapSubTiles = new MapTile[Height, Width];

        for( int y = 0; y < Height; y++ )
        {
            for( int x = 0; x < Width; x++ )
            {
                TileSpriteObject tile = Level.GetTile(x, y);
                GameObject obj = TilePrefab.Spawn( transform, new Vector3( x, y ) );
                MapTile mapTile = obj.GetComponent<MapTile>();
                mapTile.SetTile( tile, x, y );

                MapTiles[y, x] = mapTile;

                TileSpriteObject subTile = Level.GetSubTile( x, y );
                if( subTile != null )
                {
                    MapTile mapSubTile = CreateMapSubTile( x, y );
                    mapSubTile.SetTile( subTile, x, y );
                }
            }
        }
    }

    /// <summary>
    /// Returns the cell's existing sub-tile if there is one, so callers can use this to get or
    /// create.
    /// </summary>
    private MapTile CreateMapSubTile( int x, int y )
    {
        MapTile subTile = GetMapSubTile( x, y );
        if( subTile != null )
        {
            return subTile;
        }

        GameObject obj = SubTilePrefab.Spawn( transform, new Vector3( x, y ) );
        MapTile mapSubTile = obj.GetComponent<MapTile>();
        MapSubTiles[y, x] = mapSubTile;

        return mapSubTile;
    }

    public void ClearMap()
    {
        if( MapTiles != null )
        {
            for( int y = 0; y < Height; y++ )
            {
                for( int x = 0; x < Width; x++ )
                {
                    MapTile mapTile = GetMapTile(x, y);
                    if( mapTile != null )
                    {
                        mapTile.Recycle();
                    }
                }
            }
            MapTiles = null;
        }

        if( MapSubTiles != null )
        {
            for( int y = 0; y < Height; y++ )
            {
                for( int x = 0; x < Width; x++ )
                {
                    MapTile mapSubTile = GetMapSubTile(x, y);
                    if( mapSubTile != null )
                    {
                        mapSubTile.Recycle();
                    }
                }
            }
            MapSubTiles = null;
        }

        // Finally recycles every MapTile found under this object, inactive ones included because
        // of the true argument, which also reaches objects not held in the arrays.
        foreach( MapTile mapObject in gameObject.GetComponentsInChildren<MapTile>( true ) )
        {
            mapObject.gameObject.Recycle();
        }
    }
}
