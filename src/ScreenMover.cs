using UnityEngine;

/// <summary>
/// Marks a screen or popup object; movers that share a ScreenName are shown and hidden together.
/// </summary>
public class ScreenMover : MonoBehaviour
{
    public string ScreenName;

    public ScreensManager.ScreenType ScreenType;

    [Tooltip("A prefab is listed in ScreensManager by hand; each show uses a new copy of it")]
    public bool IsPrefab;

    /// <summary>
    /// A prefab and its copies never register; the registered group keeps the prefab itself.
    /// </summary>
    void Awake()
    {
        if (!IsPrefab)
        {
            ScreensManager.Instance.AddScreen(this);
        }
    }
}
