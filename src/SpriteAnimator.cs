using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays its frames once each time it is enabled, then raises OnAnimationEnd.
/// </summary>
public class SpriteAnimator : ModernBehaviour
{
    [SerializeField]
    private Sprite[] Frames;
    [SerializeField]
    private float FrameTime = 0.1f;

    public Action OnAnimationEnd = () => { };

    private void OnEnable()
    {
        StartCoroutine(Animate());
    }

    private IEnumerator Animate()
    {
        WaitForSeconds frameWait = new WaitForSeconds(FrameTime);
        foreach (Sprite frame in Frames)
        {
            SpriteRenderer.sprite = frame;
            yield return frameWait;
        }
        OnAnimationEnd();
    }
}
