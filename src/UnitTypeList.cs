using System.Collections.Generic;
using UnityEngine;

public class UnitTypeList : ScriptableObject
{
    public List<UnitType> Units = new List<UnitType>();

    /// <summary>
    /// Null when no unit type has that ID.
    /// </summary>
    public UnitType GetUnit(string id)
    {
        return Units.Find(a => a.ID == id);
    }
}
