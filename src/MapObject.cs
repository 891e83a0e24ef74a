using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level: tiles in rows (index y * Width + x), teams and the units placed on it.
/// </summary>
public class MapObject : ScriptableObject
{
    [Serializable]
    public class TeamParameters
    {
        public enum ControlType
        {
            Player,
            AI,
            IdleAI,
            NPC
        }

        public ControlType Control;
        public AISettings AI = new AISettings();
        public bool UnitsFlipped;
    }

    [Serializable]
    public class AISettings
    {
        public enum AttackPosition
        {
            Nearest,
            BestDefence,
            Random
        }

        public enum Move
        {
            None,
            BestDefence,
            NearestEnemy,
            Random
        }

        public bool AttackIfPossible;
        public AttackPosition AttackFromTile;
        public Move MoveIfCannotAttack;
    }

    [Serializable]
    public class UnitObject
    {
        public int X, Y;
        public UnitType Type;
        public int Team;
        public bool AdditionalFlip;
        /// <summary>
        /// Unlock names the player must have for the unit to appear.
        /// </summary>
        public List<string> Requirements = new List<string>();

        public bool MeetsRequirements()
        {
            return Requirements.TrueForAll(Singleton<Unlocks>.Instance.HaveUnlock);
        }
    }

    public int Width;
    public int Height;
    public List<TileSpriteObject> Tiles = new List<TileSpriteObject>();
    /// <summary>
    /// May be shorter than Tiles or hold nulls: those cells have no sub-tile.
    /// </summary>
    public List<TileSpriteObject> SubTiles = new List<TileSpriteObject>();
    public List<TeamParameters> Teams = new List<TeamParameters>();
    public List<UnitObject> Units = new List<UnitObject>();

    public bool SingleTeamControl;
    public bool EnableHints;
    public bool ShowVictory;
    public AudioClip BackgroundMusic;

    public TileSpriteObject GetTile(int x, int y)
    {
        return Tiles[y * Width + x];
    }

    public TileSpriteObject GetSubTile(int x, int y)
    {
        int index = y * Width + x;
        return index < SubTiles.Count ? SubTiles[index] : null;
    }

    public void CreateRandomMap(int width, int height)
    {
        Width = width;
        Height = height;
        Tiles.Clear();
        SubTiles.Clear();

        List<TileSpriteObject> tiles = Singleton<GameManager>.Instance.MapManager.TileSpritesList.Tiles;
        for (int i = 0; i < width * height; i++)
        {
            Tiles.Add(tiles.Random());
        }
        // Turns need a team, even with no units.
        Teams.Clear();
        Teams.Add(new TeamParameters());
    }
}
