/*
 * Finds a shortest route between two map tiles for a given unit using A* over the four-way grid,
 * with Manhattan distance as the estimate and the unit's move price per tile as the step cost. A
 * grid of Tile records mirrors the map's MapTiles. CleanAll resets it before each search and
 * rebuilds it when the map size changes or a new map is loaded. OpenSet is kept ordered by
 * TotalScore, apart from the end tile, which is put at the front. A found route comes back as a
 * Path running from end to start, and no route gives null.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AStar : ModernBehaviour {

    /// <summary>
    /// Per-search record for one map cell: its open/closed status, its cost from the start
    /// (ReachScore), that cost plus the estimate to the end (TotalScore), and the tile it was
    /// reached from.
    /// </summary>
    public class Tile
    {
        public enum Type
        {
            NotVisited,
            Open,
            Closed
        }
        public Type Status;
        public MapTile MapTile;
        /// <summary>
        /// Both scores start at MovementType.Unreachable, which serves here as the value meaning no
        /// cost is known yet.
        /// </summary>
        public int ReachScore = MovementType.Unreachable;
        public int TotalScore = MovementType.Unreachable;
        public Tile Previous;

        public void SetOpen( int reach, int total )
        {
            Status = Type.Open;
            ReachScore = reach;
            TotalScore = total;
        }

        public void SetClose()
        {
            Status = Type.Closed;
        }

        /// <summary>
        /// Used for tiles the unit cannot enter, so later neighbour checks skip them as closed.
        /// </summary>
        public void SetCloseUnreachable()
        {
            ReachScore = TotalScore = MovementType.Unreachable;
            SetClose();
        }

        public void Clean()
        {
            Status = Type.NotVisited;
            ReachScore = MovementType.Unreachable;
            TotalScore = MovementType.Unreachable;
            Previous = null;
        }
    }

    /// <summary>
    /// Walks the Previous links from the reached end tile back to the start, so BackwardsPath[0] is
    /// the end and the last entry is the start, whose Previous is null. ReachScore is the end
    /// tile's total move cost.
    /// </summary>
    public class Path
    {
        public List<MapTile> BackwardsPath = new List<MapTile>();
        public int ReachScore;

        public Path(Tile tile)
        {
            ReachScore = tile.ReachScore;
            while (tile != null)
            {
                BackwardsPath.Add(tile.MapTile);
                tile = tile.Previous;
            }
        }
    }

    /// <summary>
    /// Indexed [y, x] like the map. It is reused between searches and rebuilt only when it is null
    /// or its size no longer matches MapManager.
    /// </summary>
    private Tile[,] TilesSet;
    /// <summary>
    /// Tiles waiting to be expanded, ordered by ascending TotalScore by AddOpenTile.
    /// </summary>
    private LinkedList<Tile> OpenSet = new LinkedList<Tile>();
    private Unit Unit;
    private MapTile EndTile;

    private GameManager GameManager;
    private MapLoader MapLoader;
    private MapManager MapManager;

    private void OnEnable()
    {
        GameManager = Singleton<GameManager>.Instance;
        MapLoader = GameManager.MapLoader;
        MapManager = GameManager.MapManager;

        // A new map replaces the MapTile objects, so MapLoaded drops the grid to force a rebuild.
        MapLoader.OnMapLoaded += MapLoaded;
    }

    private void OnDisable()
    {
        MapLoader.OnMapLoaded -= MapLoaded;
    }

    public Path GetMinimalPath( MapTile start, MapTile end, Unit unit )
    {
        // Resets every Tile and empties OpenSet, so state from an earlier search does not carry
        // into this one.
        CleanAll();
        Unit = unit;
        EndTile = end;

        //start in open set
        AddOpenTile( TilesSet[start.Y, start.X], 0, null );

        // The loop ends when no open tiles remain, meaning every reachable tile has been closed
        // without meeting end.
        while( OpenSet.First != null )
        {
            Tile current = OpenSet.First.Value;

            //currently considered tile is the end tile, found the way!
            if( current.MapTile == end )
            {
                return new Path( current );
            }

            //this current tile is now closed, process its neighbours
            OpenSet.RemoveFirst();
            current.SetClose();
            // Only the four orthogonal neighbours are tried; AddNeighbour drops coordinates
            // outside the map.
            AddNeighbour( current, current.MapTile.X + 1, current.MapTile.Y );
            AddNeighbour( current, current.MapTile.X - 1, current.MapTile.Y );
            AddNeighbour( current, current.MapTile.X, current.MapTile.Y + 1 );
            AddNeighbour( current, current.MapTile.X, current.MapTile.Y - 1 );
        }

        //end tile not reached, we have unreachable tile
        return null;
    }

    private void AddNeighbour( Tile tile, int x, int y )
    {
        if( x < 0 || x >= MapManager.Width || y < 0 || y >= MapManager.Height )
        {
            return;
        }

        Tile neighbour = TilesSet[y, x];

        if( neighbour.Status == Tile.Type.Closed )
        {
            return;
        }

        // This is the unit's price for entering the neighbour. Tiles it cannot enter are closed at
        // once with unreachable scores, so they are not priced again in this search.
        int move = Unit.Parameters.GetMovePrice( neighbour.MapTile.Parameters );
        if( move == MovementType.Unreachable )
        {
            neighbour.SetCloseUnreachable();
            return;
        }

        // Example: a current ReachScore of 4 and a move price of 2 give reach 6.
        int reach = tile.ReachScore + move;

        //not in open set, add
        if( neighbour.Status == Tile.Type.NotVisited )
        {
            AddOpenTile( neighbour, reach, tile );
        }

        // A cheaper route to a tile that is already open takes it to its new place in OpenSet.
        if( reach < neighbour.ReachScore )
        {
            // The existing node is removed first so the tile does not sit in OpenSet twice. For a
            // tile just added above, reach equals its ReachScore, so this branch is skipped.
            OpenSet.Remove( neighbour );
            AddOpenTile( neighbour, reach, tile );
        }
    }

    private void AddOpenTile( Tile tile, int reach, Tile cameFrom )
    {
        // Example: reach 6 at (2,3) with the end at (5,1) gives 6 + 3 + 2 = 11.
        int total = reach + GetHeuristicPrice( tile.MapTile, EndTile );
        tile.SetOpen( reach, total );
        tile.Previous = cameFrom;

        LinkedListNode<Tile> nodeToBeforeInsert = null;
        if( tile.MapTile != EndTile )
        {
            // Inserts before the first node with a strictly greater TotalScore, so ties keep
            // arrival order: totals [3,5,7] with a new 5 become [3,5,5,7].
            for( LinkedListNode<Tile> node = OpenSet.First; node != null; node = node.Next )
            {
                if( node.Value.TotalScore > total )
                {
                    nodeToBeforeInsert = node;
                    break;
                }
            }
        }
        else //end tile should go first
        {
            // Putting the end tile first makes the next loop iteration in GetMinimalPath return
            // it. The route used is the one through which it was first opened or last improved.
            nodeToBeforeInsert = OpenSet.First;
        }


        if( nodeToBeforeInsert != null )
        {
            OpenSet.AddBefore( nodeToBeforeInsert, tile );
        }
        else
        {
            OpenSet.AddLast( tile );
        }
    }

    /// <summary>
    /// Manhattan distance, matching the four-direction moves; for example, (1,1) to (4,3) is 3 + 2
    /// = 5.
    /// </summary>
    private int GetHeuristicPrice( MapTile a, MapTile b )
    {
        return Mathf.Abs( a.X - b.X ) + Mathf.Abs( a.Y - b.Y );
    }

    private void CleanAll()
    {
        OpenSet.Clear();
        if( TilesSet == null
            || TilesSet.GetLength( 0 ) != MapManager.Height
            || TilesSet.GetLength( 1 ) != MapManager.Width )
        {
            // MapTile references are taken from MapManager here, so the grid reflects the map that
            // was loaded when it was built.
            TilesSet = new Tile[MapManager.Height, MapManager.Width];
            for( int y = 0; y < MapManager.Height; y++ )
            {
                for( int x = 0; x < MapManager.Width; x++ )
                {
                    TilesSet[y, x] = new Tile() { MapTile = MapManager.GetMapTile( x, y ) };
                }
            }
        }

        for( int y = 0; y < MapManager.Height; y++ )
        {
            for( int x = 0; x < MapManager.Width; x++ )
            {
                TilesSet[y, x].Clean();
            }
        }
    }

    private void MapLoaded()
    {
        // Clearing TilesSet forces CleanAll to rebuild against the new map's tiles even when the
        // size is unchanged.
        TilesSet = null;
        CleanAll();
    }
}
