/*
 * Asset holding a serialized list of tile sprite objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileSpritesListObject : ScriptableObject
{
    public List<TileSpriteObject> Tiles = new List<TileSpriteObject>();
}
