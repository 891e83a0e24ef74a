/*
 * Links game events to the in-game panels. OnEnable hides every panel, then subscribes to tile,
 * turn, camera, map-load and player-control events. OnDisable removes the same handlers, so
 * re-enabling does not stack duplicates. Target changes open either the dialog or the attack
 * panel. A tile press starts a delayed hint, which a release or camera move cancels or hides. Turn
 * and action-count changes update the turn label and the next-turn button. Loading a map hides the
 * results window and, in the tavern, the turn and restart buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : ModernBehaviour
{
    /// <summary>
    /// Reset on every tile press and set only when the delayed hint actually appears.
    /// </summary>
    public bool HintWasShown { get; private set; }


    [SerializeField]
    private Text UnitInfo;
    [SerializeField]
    private Text TileInfo;
    [SerializeField]    
    private Text TurnInfo;

    [SerializeField]
    private Button NextTurnButton;
    [SerializeField]
    private Button RestartButton;


    [SerializeField]
    [Space(10)]
    private AttackInfo AttackInfo;
    [SerializeField]
    private DialogInfo DialogInfo;

    [SerializeField]
    [Space(10)]
    private HintInfo Hint;
    [SerializeField]
    [Space(10)]
    private DeselectWarning DeselectWarning;

    [Space(10)]
    [SerializeField]
    private GameResultsWindow GameResults;

    private MapTile CurrentTile;

    private Coroutine HintCoroutine;

    private GameManager GM;
    private PlayerControl PlayerControl;
    private MapLoader MapLoader;

    [SerializeField]
    private float HintPause = 0.2f;
    
    /// <summary>
    /// References are cached here because OnEnable subscribes through them.
    /// </summary>
    private void Awake()
    {
        HintWasShown = false;

        GM = Singleton<GameManager>.Instance;
        PlayerControl = GM.PlayerControl;
        MapLoader = GM.MapLoader;
    }

    void OnEnable()
    {
        HideTarget();
        HideHint();
        HideDeselectWarning();
        HideGameResults();

        GM.OnTileHoverStart += TileHoverStart;
        GM.OnTileHoverStop += TileHoverStop;
        GM.OnTileDown += TileDown;
        GM.OnTileUp += TileUp;
        GM.TurnManager.OnNextTurn += NextTurnStarted;
        GM.CameraScroll.OnCameraMoved += CameraMoved;
        MapLoader.OnMapLoaded += MapLoaded;

        PlayerControl.OnAttackTargetChanged += TargetChanged;
        PlayerControl.OnActionsWaitingChanged += ActionsWaitingChanged;
    }

    void OnDisable()
    {
        if (GM != null)
        {
            GM.OnTileHoverStart -= TileHoverStart;
            GM.OnTileHoverStop -= TileHoverStop;
            GM.OnTileDown -= TileDown;
            GM.OnTileUp -= TileUp;
            GM.TurnManager.OnNextTurn -= NextTurnStarted;
            GM.CameraScroll.OnCameraMoved -= CameraMoved;
        }

        if (PlayerControl != null)
        {
            PlayerControl.OnAttackTargetChanged -= TargetChanged;
            PlayerControl.OnActionsWaitingChanged -= ActionsWaitingChanged;
        }

        if (MapLoader != null)
        {
            MapLoader.OnMapLoaded -= MapLoaded;
        }
    }

    private void TargetChanged(Unit.AttackableUnit targetedUnit)
    {
        if (targetedUnit != null)
        {
            ShowTarget(targetedUnit.Unit);
        }
        else
        {
            HideTarget();
        }
    }

    void ShowTarget(Unit unit)
    {
        // Both panels are hidden first, so at most one is open. NPC-controlled teams get the
        // dialog, and every other control type gets the attack panel.
        HideTarget();

        switch (unit.Team.Control)
        {
            case MapObject.TeamParameters.ControlType.NPC:
                DialogInfo.ShowInfo(PlayerControl.SelectedUnit, unit);
                break;
            default:
                AttackInfo.ShowInfo(unit);
                break;
        }
    }

    void HideTarget()
    {
        AttackInfo.HideInfo();
        DialogInfo.HideInfo();
    }

    void TileHoverStart(MapTile tile, Unit unit)
    {
        // The texts are refreshed only when the hover moves to a different tile.
        if (CurrentTile != tile)
        {
            CurrentTile = tile;
            TileInfo.text = tile.ToString();
            UnitInfo.text = unit == null ? "No unit" : unit.ToString();
        }
    }

    void TileHoverStop(MapTile tile, Unit unit)
    {
        // Clears only if the tile being left is still the current one, so a late stop for an old
        // tile does not wipe the new tile's info.
        if (CurrentTile == tile)
        {
            CurrentTile = null;
            TileInfo.text = "No tile";
            UnitInfo.text = "No unit";
        }
    }

    void TileDown(MapTile tile, Unit unit)
    {
        HintWasShown = false;

        // Each press restarts the hint timer. A release within HintPause seconds (0.2 by default)
        // stops it, so no hint shows and HintWasShown stays false.
        if (HintCoroutine != null)
        {
            StopCoroutine(HintCoroutine);
        }

        if (GM.Map.EnableHints)
        {
            HintCoroutine = StartCoroutine(ShowHint(tile, unit));
        }
    }

    void TileUp(MapTile tile, Unit unit)
    {
        HideHint();
    }

    IEnumerator ShowHint(MapTile tile, Unit unit)
    {
        yield return new WaitForSeconds(HintPause);

        HintWasShown = true;

        Hint.gameObject.SetActive(true);
        Hint.Show(tile, unit);
        // The handle is cleared after the coroutine finishes, so HideHint does not stop a finished
        // coroutine.
        HintCoroutine = null;
    }

    private void HideHint()
    {
        if (HintCoroutine != null)
        {
            StopCoroutine(HintCoroutine);
            HintCoroutine = null;
        }

        // Hint.Hide runs even when no hint appeared, so any highlights it set are restored.
        Hint.Hide();
        Hint.gameObject.SetActive(false);
    }

    public void ShowDeselectWarning(int x, int y, Action<bool> onWarningClosed)
    {
        DeselectWarning.ShowWarning(x, y, onWarningClosed);
    }

    public void HideDeselectWarning()
    {
        DeselectWarning.HideWarning();
    }

    public void RestartClicked()
    {
        MapLoader.LoadMap(GM.Map);
    }

    public void NextTurnClicked()
    {
        GM.TurnManager.NextTurn();
    }

    private void NextTurnStarted(int turn, MapObject.TeamParameters team)
    {
        TurnInfo.text = "Turn: " + turn;

        UpdateTurnButton();
    }

    private void ActionsWaitingChanged(int actionsToFinish)
    {
        UpdateTurnButton();
    }

    private void UpdateTurnButton()
    {
        // Enabled only on the player-controlled team's turn with no pending actions. For example,
        // ActionsToFinish = 2 disables it.
        NextTurnButton.interactable = GM.TurnManager.CurrentTeam.Control == MapObject.TeamParameters.ControlType.Player && PlayerControl.ActionsToFinish == 0;
    }


    void CameraMoved()
    {
        HideHint();
    }
    

    public void ShowGameResults(MissionProgress result, Action onResultsClosed)
    {
        // When the map does not show victory, the callback runs immediately, so the caller
        // continues either way.
        if (GM.Map.ShowVictory)
        {
            GameResults.Show(result, onResultsClosed);
        }
        else if(onResultsClosed != null)
        {
            onResultsClosed();
        }
    }

    void HideGameResults()
    {
        GameResults.Hide();
    }

    void MapLoaded()
    {
        HideGameResults();

        // The tavern map hides both the next-turn and restart buttons.
        bool hideTavernGUI = MissionsManager.Instance.IsTavern;

        NextTurnButton.gameObject.SetActive(!hideTavernGUI);
        RestartButton.gameObject.SetActive(!hideTavernGUI);
    }
}
