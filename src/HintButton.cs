/*
 * Opens a hint popup by its screen name through ScreensManager and closes it by passing the popup
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintButton : ModernBehaviour {
	
    [SerializeField]
    private ScreenMover Hint;

    public void OpenHint()
    {
        ScreensManager.ShowPopup(Hint.ScreenName);
    }

    public void CloseHint()
    {
        ScreensManager.HidePopup(Hint);
    }
}
