/*
 * Asset pairing a tile's sprite with its TileType parameters.
 */
using UnityEngine;

public class TileSpriteObject : ScriptableObject
{
    public Sprite Sprite;
    public TileType Parameters;
}
