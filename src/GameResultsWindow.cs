/*
 * Shows the game result after a pause. It waits AppearPause seconds, plays the win or lose clip,
 * and shows the panel with the victory or defeat image for ShowTime seconds. Then it calls the
 * close action and hides. Show stops any earlier sequence first, so only one runs at a time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameResultsWindow : ModernBehaviour
{
    [SerializeField]
    private GameObject PanelWindow;

    [SerializeField]
    private Image GameFinishImage;
    [SerializeField]
    private Sprite VictorySprite;
    [SerializeField]
    private Sprite DefeatSprite;

    [SerializeField]
    private AudioClip WinAudio;
    [SerializeField]
    private AudioClip LoseAudio;

    [SerializeField]
    private bool StopBackgroundSound;

    [SerializeField]
    private float AppearPause = 0.7f;
    [SerializeField]
    private float ShowTime = 1.5f;

    private bool IsWin;
    
    public void Show(MissionProgress result, Action onCloseAction)
    {
        StopAllCoroutines();

        // The coroutine runs only up to its first wait here. StartAudio reads IsWin after that
        // wait, so the value set just below is in place in time.
        StartCoroutine(ShowWindow(onCloseAction));

        IsWin = result.Complete;
        GameFinishImage.sprite = IsWin ? VictorySprite : DefeatSprite;
    }

    public void Hide()
    {
        StopAllCoroutines();
        PanelWindow.SetActive(false);
    }

    IEnumerator ShowWindow(Action onCloseAction)
    {
        if (StopBackgroundSound)
        {
            // The fade uses AppearPause as its duration, so the background sound ends as the
            // window appears.
            SoundKit.Instance.BackgroundSound.fadeOutAndStop(AppearPause);
        }

        yield return new WaitForSeconds(AppearPause);

        StartAudio();
        PanelWindow.SetActive(true);

        yield return new WaitForSeconds(ShowTime);

        if (onCloseAction != null)
        {
            // The close action runs before Hide, while the panel is still active.
            onCloseAction();
        }
        Hide();
    }

    void StartAudio()
    {
        SoundKit.Instance.PlayOneShot(IsWin ? WinAudio : LoseAudio);
    }
}
