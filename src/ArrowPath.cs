using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the selected unit's way with one arrow piece on each cell it would enter.
/// </summary>
public class ArrowPath : ModernBehaviour
{
    [SerializeField]
    private GameObject ArrowPrefab;

    private readonly List<GameObject> Pieces = new List<GameObject>();

    /// <summary>
    /// The path runs from the unit's own cell, which gets no piece.
    /// </summary>
    public void ShowPath(List<Unit.WalkableTile> path)
    {
        HidePath();
        for (int i = 1; i < path.Count; i++)
        {
            AddPiece(path[i].X, path[i].Y);
        }
    }

    public void ShowPathToTarget(Unit.AttackableTile target)
    {
        ShowPath(target.BestPosition.GetFullPath(false));
        AddPiece(target.X, target.Y);
    }

    public void HidePath()
    {
        foreach (GameObject piece in Pieces)
        {
            piece.Recycle();
        }
        Pieces.Clear();
    }

    private void AddPiece(int x, int y)
    {
        GameObject piece = ArrowPrefab.Spawn(transform);
        piece.transform.position = Singleton<GameManager>.Instance.MapManager.GetMapTile(x, y).transform.position;
        Pieces.Add(piece);
    }
}
