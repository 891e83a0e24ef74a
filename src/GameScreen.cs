using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// A named group of screen movers shown and hidden together; shown screens are active, hidden ones
/// inactive.
/// </summary>
[Serializable]
public class GameScreen
{
    public string Name;

    public List<ScreenMover> Screens = new List<ScreenMover>();

    /// <summary>
    /// Set on a copy made from prefabs, whose instances are destroyed when it hides.
    /// </summary>
    [NonSerialized]
    bool IsCopy;

    public GameScreen(string name)
    {
        Name = name;
    }

    /// <summary>
    /// The copy shares the scene movers and holds a new instance of each prefab mover, placed under
    /// the popups canvas.
    /// </summary>
    public GameScreen(GameScreen screen)
    {
        Name = screen.Name;
        IsCopy = true;
        foreach (var mover in screen.Screens)
        {
            Screens.Add(mover.IsPrefab
                ? Object.Instantiate(mover.gameObject, ScreensManager.Instance.PopupsCanvas).GetComponent<ScreenMover>()
                : mover);
        }
    }

    public void AddScreen(ScreenMover screen)
    {
        Screens.Add(screen);
    }

    /// <summary>
    /// No screen reads show data yet, so it is accepted and unused.
    /// </summary>
    public void Show(object data)
    {
        foreach (var screen in Screens)
        {
            screen.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Screens have no hide animation, so an immediate hide is the same as any other.
    /// </summary>
    public void Hide(bool immediate = false)
    {
        foreach (var screen in Screens)
        {
            if (IsCopy && screen.IsPrefab)
            {
                Object.Destroy(screen.gameObject);
            }
            else
            {
                screen.gameObject.SetActive(false);
            }
        }
    }

    public bool HasPrefabs()
    {
        return Screens.Exists(a => a.IsPrefab);
    }

    public void SetCanvasScreensZ(float z)
    {
        foreach (var screen in Screens)
        {
            var position = screen.transform.localPosition;
            position.z = z;
            screen.transform.localPosition = position;
        }
    }

    /// <summary>
    /// A popup closes itself; a screen ignores Escape.
    /// </summary>
    public void EscapePressed()
    {
        if (Screens.Count > 0 && Screens[0].ScreenType == ScreensManager.ScreenType.Popup)
        {
            ScreensManager.HidePopup(Screens[0]);
        }
    }
}
