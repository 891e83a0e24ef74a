/*
 * Shows a unit's health as a sprite picked from a frame array, stepping one frame at a time over
 * HealthChangeTime once a first frame has been shown, and shifts horizontally when the unit's
 * visual flips. OnEnable subscribes to the unit's events and calls Reset, which shows the current
 * frame at once; OnDisable stops animation and unsubscribes.
 */
using UnityEngine;
using System.Collections;

public class UnitHealth : ModernBehaviour {
    [SerializeField]
    private Unit Unit;

    [SerializeField]
    private Sprite[] HealthSprites;

    [SerializeField]
    private int FramesPerPoint = 1;
    [SerializeField]
    private float HealthChangeTime = 0.5f;

    private float SpriteSize;
    /// <summary>
    /// -1 means nothing shown yet, so the next health change sets the frame directly; otherwise it
    /// holds the latest target frame index.
    /// </summary>
    private int CurrentHealthIndex;
    private Coroutine HealtRoutine;

    private void Awake() {
        foreach (var sprite in HealthSprites) {
            if (sprite != null) {
                // Width of the first non-null sprite, used for the flipped offset; stays 0 if none
                // exists.
                SpriteSize = sprite.bounds.size.x;
                break;
            }
        }
    }

    private void OnEnable() {
        this.Unit.Visual.OnFlipChanged += FlipChanged;
        this.Unit.OnHealthChanged += HealthChanged;
        Reset();
    }

    private void OnDisable() {
        StopAllCoroutines();
        this.Unit.Visual.OnFlipChanged -= FlipChanged;
        this.Unit.OnHealthChanged -= HealthChanged;
    }

    public void Reset() {
        StopAllCoroutines();
        CurrentHealthIndex = -1;
        HealthChanged(Unit.Health);
        FlipChanged(Unit.Visual.IsFlipped);
    }

    public Sprite GetSprite() {
        return SpriteRenderer.sprite;
    }

    public Sprite GetSprite(int health) {
        // For example, health 3 with FramesPerPoint 2 gives frame 6; an out-of-range index gives
        // null.
        return GetSpriteInternal(health * FramesPerPoint);
    }

    private Sprite GetSpriteInternal(int index) {
        return 0 <= index && index < HealthSprites.Length ? HealthSprites[index] : null;
    }

    private void FlipChanged(bool flip) {
        // For example, with SpriteSize 0.3, flipped gives 0.2 and unflipped gives -0.5.
        transform.SetLocalPositionX(flip ? 0.5f - SpriteSize : -0.5f);
    }

    private void HealthChanged(int health) {
        health *= FramesPerPoint;
        if (CurrentHealthIndex == -1) {
            SetSprite(health);
        } else {
            // An interrupted animation restarts from the previous target, not from the frame on
            // screen.
            if (HealtRoutine != null) StopCoroutine(HealtRoutine);
            HealtRoutine = StartCoroutine(ChangeHealthCoroutine(health));
        }
        // Set after StartCoroutine, whose first step has already read the old index as its start.
        CurrentHealthIndex = health;
    }

    private IEnumerator ChangeHealthCoroutine(int newHealth) {
        int current = CurrentHealthIndex;
        int healthDelta = newHealth - current;
        int sign = Utils.Sign(healthDelta);
        // For example, going from frame 2 to 6 over 0.5 seconds pauses 0.125 seconds per frame.
        WaitForSeconds pause = new WaitForSeconds(HealthChangeTime / Mathf.Abs(healthDelta));
        do {
            current += sign;
            SetSprite(current);
            yield return pause;
        } while (current != newHealth);
        HealtRoutine = null;
    }

    private void SetSprite(int index) {
        SpriteRenderer.sprite = GetSpriteInternal(index);
    }
}
