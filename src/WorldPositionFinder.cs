/*
 * Computes the world-space center and top-edge midpoint of this RectTransform on demand.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldPositionFinder : GuiBehaviour
{
    public Vector3 WorldPosition { get; private set; }

    public Vector3 TopPosition { get; private set; }

    Vector3[] WorldRect = new Vector3[4];

    public void UpdateWorldPosition()
    {
        RectTransform.GetWorldCorners(WorldRect);
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0 and 2
        // average to the center and corners 1 and 2 to the top midpoint.
        WorldPosition = (WorldRect[0] + WorldRect[2]) / 2f;
        TopPosition = (WorldRect[1] + WorldRect[2]) / 2f;
    }
}
