using System;
using System.Collections.Generic;
using UnityEngine;

public class MovementType : ScriptableObject
{
    /// <summary>
    /// Cost of a tile that cannot be entered; larger than any unit's move points.
    /// </summary>
    public const int Unreachable = 1000;

    [Serializable]
    public class TilePrice
    {
        public TileType Tile;
        public int Price;
    }

    public List<TilePrice> Prices = new List<TilePrice>();

    /// <summary>
    /// A tile type missing from Prices is unreachable.
    /// </summary>
    public int GetPrice(TileType tile)
    {
        TilePrice price = Prices.Find(a => a.Tile == tile);
        return price != null ? price.Price : Unreachable;
    }
}
