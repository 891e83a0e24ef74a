using UnityEngine;

public class TileType : ScriptableObject
{
    public string Name;
    public string Description;
    public int DefencePercent;
    public int HealingAmount;

    /// <summary>
    /// Share of damage a unit on this tile takes.
    /// </summary>
    public float DamageFactor
    {
        get { return 1 - DefencePercent / 100f; }
    }
}
