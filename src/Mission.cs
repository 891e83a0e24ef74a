using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mission in the save-slot flow; SaveCode keys its progress in a save.
/// </summary>
public class Mission : ScriptableObject
{
    public string SaveCode;
    public List<Mission> Dependencies = new List<Mission>();
}
