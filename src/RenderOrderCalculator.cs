using UnityEngine;

/// <summary>
/// Sorting order of units by cell: lower rows are drawn in front, and within a row the right cell
/// in front. Cells take even orders, so the odd order between two cells keeps a walking unit in
/// front of both.
/// </summary>
public class RenderOrderCalculator
{
    private readonly int MapWidth;

    public int Order { get; private set; }

    public RenderOrderCalculator(int mapWidth)
    {
        MapWidth = mapWidth;
    }

    public void Update(int fromX, int fromY, int toX, int toY)
    {
        Order = Mathf.Max(GetOrder(fromX, fromY, MapWidth), GetOrder(toX, toY, MapWidth)) + 1;
    }

    public static int GetOrder(int x, int y, int mapWidth)
    {
        return 2 * (x - y * mapWidth);
    }
}
