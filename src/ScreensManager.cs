/*
 * Shows one full screen at a time and a stack of popups over it, each looked up by name in the
 * serialized Screens and Popups lists of GameScreen groups. The static ShowScreen, ShowPopup and
 * HidePopup forward to the singleton. Groups with prefabs yield a new GameScreen on each open, so
 * such popups can stack; other groups are single instances. Escape goes to the topmost popup, or
 * to the current screen when no popup is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class ScreensManager : Singleton<ScreensManager>
{
    public Transform PopupsCanvas;

    [Tooltip("Z-position of first opening popup")]
    [SerializeField]
    float PopupsZ = 0f;

    [SerializeField]
    List<GameScreen> Screens = new List<GameScreen>();

    [SerializeField]
    List<GameScreen> Popups = new List<GameScreen>();

    [SerializeField]
    string InitialScreen = string.Empty;

    public static Action<string> OnScreenOpen;
    public static Action<string> OnPopupOpen;
    public static Action<string> OnPopupClose;

    /// <summary>
    /// Popups are kept in opening order; the last entry is the topmost and receives Escape.
    /// </summary>
    private List<GameScreen> CurrentPopups = new List<GameScreen>();
    public GameScreen CurrentScreen { get; private set; }

    void Start()
    {
        BackButtonListener.Instance.OnEscapePressed += EscapePressed;

        // Every screen and popup is hidden with Hide(true) before the initial screen is shown.
        foreach (var screen in Screens)
        {
            screen.Hide(true);
        }

        foreach (var popup in Popups)
        {
            popup.Hide(true);
        }

        if (!string.IsNullOrEmpty(InitialScreen))
        {
            ShowScreen(InitialScreen);
        }
    }

    public static void ShowScreen(string name, object data = null)
    {
        Instance.OpenScreen(name, data);
    }

    public static void ShowPopup(string name, object data = null)
    {
        Instance.OpenPopup(name, data);
    }

    public static void HidePopup(string name)
    {
        Instance.ClosePopup(name);
    }

    public static void HidePopup(ScreenMover screenMover)
    {
        Instance.ClosePopup(screenMover);
    }

    public void AddScreen(ScreenMover screen)
    {
        // Outside play mode the mover is first dropped from every screen and popup group, so a
        // renamed or retyped mover leaves its old group.
        if (!Application.isPlaying)
        {
            RemoveScreen(screen);
        }

        List<GameScreen> screens = null;
        switch (screen.ScreenType)
        {
            case ScreenType.Screen:
                screens = Screens;
                break;
            case ScreenType.Popup:
                screens = Popups;
                break;
            default:
                Log.Error("Can't serach for screens of type '" + screen.ScreenType + "'");
                break;
        }

        if (screens != null)
        {
            // Movers sharing a ScreenName collect in one GameScreen, which is created on first
            // use.
            var gameScreen = FindScreen(screens, screen.ScreenName);
            if (gameScreen == null)
            {
                gameScreen = new GameScreen(screen.ScreenName);
                screens.Add(gameScreen);
            }
            gameScreen.AddScreen(screen);
        }
    }

    public void RemoveScreen(ScreenMover screen)
    {
        RemoveScreen(screen, Screens);
        RemoveScreen(screen, Popups);
    }

    public void RemoveScreen(ScreenMover screen, List<GameScreen> screens)
    {
        foreach (var screenToCheck in screens)
        {
            RemoveScreen(screen, screenToCheck);
        }
    }

    public void RemoveScreen(ScreenMover screen, GameScreen gameScreen)
    {
        gameScreen.Screens.Remove(screen);
    }

    void OpenScreen(string name, object data = null)
    {
        Log.Write("Opening screen: " + name);

        // Reopening the current screen by name does nothing: the new data is not passed and
        // OnScreenOpen is not raised.
        if (CurrentScreen == null || name != CurrentScreen.Name)
        {
            var screen = GetScreen(name);
            if (screen == null)
            {
                Log.Error("Can't find screen '" + name + "'");
                return;
            }

            // The old screen is hidden before the new one is shown. A failed lookup above leaves
            // the current screen untouched.
            HideCurrentScreen();
            screen.Show(data);
            CurrentScreen = screen;

            if (OnScreenOpen != null)
            {
                OnScreenOpen(name);
            }
        }
    }

    void HideCurrentScreen()
    {
        if (CurrentScreen != null)
        {
            CurrentScreen.Hide();
        }
    }

    void OpenPopup(string popupName, object data = null)
    {
        Log.Write("Opening popup: " + popupName);

        var popup = GetPopup(popupName);
        if (popup == null)
        {
            Log.Error("Can't find popup '" + popupName + "'");
            return;
        }

        // A non-prefab popup already in CurrentPopups is refused. Prefab popups get a new
        // GameScreen per open and can be open several times.
        if (!popup.HasPrefabs() && GetOpenedPopup(popup.Name) != null)
        {
            Log.Error("Popup '" + popupName + "' alrady opened (it is not a prefab), can't open another one");
            return;
        }

        CurrentPopups.Add(popup);
        popup.SetCanvasScreensZ(PopupsZ - CurrentPopups.Count);
        popup.Show(data);

        if (OnPopupOpen != null)
        {
            OnPopupOpen(popupName);
        }
    }

    void ClosePopup(string popupName)
    {
        var popup = GetOpenedPopup(popupName);
        // Name lookup closes the first matching open popup, which for stacked prefab copies is the
        // oldest, not the topmost.
        ClosePopup(popup, popupName);
    }

    void ClosePopup(ScreenMover screenMover)
    {
        var popup = GetOpenedPopup(screenMover);
        // This finds the open popup whose Screens list contains this exact mover.
        ClosePopup(popup, screenMover.ScreenName);
    }

    void ClosePopup(GameScreen popup, string popupName)
    {
        // A missing popup only logs a warning, and OnPopupClose is not raised.
        if (popup == null)
        {
            Log.Warning("Can't close popup '" + popupName + "' as it doesn't exist");
            return;
        }

        popup.Hide();
        CurrentPopups.Remove(popup);

        if (OnPopupClose != null)
        {
            OnPopupClose(popupName);
        }
    }

    GameScreen GetScreen(string name, bool createIfNeeded = true)
    {
        var result = FindScreen(Screens, name);

        // With createIfNeeded, a group holding prefabs returns a new GameScreen built from it
        // rather than the list entry itself.
        if (result != null && result.HasPrefabs() && createIfNeeded)
        {
            result = InstantiateGameScreen(result);
        }

        return result;
    }

    GameScreen GetPopup(string name, bool createIfNeeded = true)
    {
        var result = FindScreen(Popups, name);

        if (result != null && result.HasPrefabs() && createIfNeeded)
        {
            result = InstantiateGameScreen(result);
        }

        return result;
    }

    GameScreen GetOpenedPopup(string name)
    {
        return FindScreen(CurrentPopups, name);
    }

    GameScreen GetOpenedPopup(ScreenMover screenMover)
    {
        return FindScreen(CurrentPopups, screenMover);
    }

    GameScreen FindScreen(List<GameScreen> screens, string name)
    {
        return screens.Find(a => a.Name == name);
    }

    GameScreen FindScreen(List<GameScreen> screens, ScreenMover screenMover)
    {
        return screens.Find(a => a.Screens.Contains(screenMover));
    }

    GameScreen InstantiateGameScreen(GameScreen screen)
    {
        return new GameScreen(screen);
    }

    void EscapePressed()
    {
        if (CurrentPopups.Empty())
        {
            if (CurrentScreen != null)
            {
                CurrentScreen.EscapePressed();
            }
        }
        else
        {
            CurrentPopups.Last().EscapePressed();
        }
    }

    public enum ScreenType
    {
        Screen,
        Popup,
    }
}
