/*
 * Asset holding a serialized, ordered list of MapObject levels.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapsList : ScriptableObject
{
    public List<MapObject> Maps = new List<MapObject>();
}
