using UnityEngine;

/// <summary>
/// Marker over the tile under the pointer.
/// </summary>
public class HoverTile : ModernBehaviour
{
    public void StartHover(MapTile tile, Unit unit)
    {
        transform.position = tile.transform.position;
        gameObject.SetActive(true);
    }

    public void StopHover()
    {
        gameObject.SetActive(false);
    }
}
