/*
 * Asset for one kind of unit: movement, attack range and rules, per-team sprites, damage table and
 * dialog. Move prices come from its MovementType, and damage from Damages with BaseDamage as the
 * fallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitType : ScriptableObject
{
    public enum DialogResult
    {
        None,
        WinGame,
        LoadMap
    }

    [Serializable]
    public class TargetDamage
    {
        public UnitType Target;
        public float Damage;
    }

    public string ID;
    public string Description;
    public int MovePoints;
    /// <summary>
    /// By default only adjacent targets, at distance 1, are in range.
    /// </summary>
    public int AttackDistanceMin = 1;
    public int AttackDistanceMax = 1;
    public bool CanAttackAfterMove;
    public bool CanCheckFarUnits;
    public bool CanMoveRepeatedly;

    /// <summary>
    /// Indexed by team.
    /// </summary>
    public List<Sprite> Sprites = new List<Sprite>();
    public List<Sprite> HighresSprites = new List<Sprite>();

    public MovementType Movement;

    /// <summary>
    /// Damage per health point of the attacker, for targets missing from Damages.
    /// </summary>
    public float BaseDamage;
    public List<TargetDamage> Damages = new List<TargetDamage>();

    public bool SayAllSequence;
    public List<string> Texts = new List<string>();
    public DialogResult ActionOnEnd;
    public MapObject MapToLoad;

    public Sprite GetHighresSprite(int team)
    {
        // Indexed by team, like Sprites; a team without an entry throws.
        return HighresSprites[team];
    }

    public int GetMovePrice(TileType tile)
    {
        // A tile that Movement does not price costs MovementType.Unreachable (1000).
        return Movement.GetPrice(tile);
    }

    public float GetBaseDamge(UnitType target)
    {
        TargetDamage damage = Damages.Find(a => a.Target == target);
        // For example, if Damages lists only type A at 0.8, a type A target gives 0.8 and any
        // other target gives BaseDamage.
        return damage != null ? damage.Damage : BaseDamage;
    }

    public override string ToString()
    {
        // Shows the asset name, for instance in logs.
        return name;
    }
}
