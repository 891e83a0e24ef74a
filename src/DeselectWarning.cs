/*
 * Yes/No confirmation panel placed at a map tile. ShowWarning stores a callback, a button click
 * invokes it with true or false, and HideWarning swaps it back to a no-op.
 */
using System;
using UnityEngine;

public class DeselectWarning : TileAttachedPanel
{
    /// <summary>
    /// No-op default, so a click before any ShowWarning has nothing to call.
    /// </summary>
    private System.Action<bool> OnWarningClosed = (a) => { };

    public void ShowWarning(int x, int y, Action<bool> onWarningClosed)
    {
        gameObject.SetActive(true);

        OnWarningClosed = onWarningClosed;

        Tile = GameManager.MapManager.GetMapTile(x, y);
        UpdatePanelPosition();
    }

    public void HideWarning()
    {
        OnWarningClosed = (a) => { };
        gameObject.SetActive(false);        
    }

    public void YesClicked()
    {
        OnWarningClosed(true);

        HideWarning();        
    }

    public void NoClicked()
    {
        OnWarningClosed(false);

        HideWarning();
    }
}
