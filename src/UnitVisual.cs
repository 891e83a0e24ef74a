/*
 * Sets a unit's SpriteRenderer from game state: its facing, its opacity (from whether the Unit
 * still has a move or an attack) and its sorting order (from its map cell). It also shows or hides
 * an exclamation mark and runs timed select and death animations. Awake caches the sibling Unit
 * and SpriteHighlighter that the other methods use. Reset stops any running animation and restores
 * the highlight and the opacity.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// How a unit looks: its sprite, facing, opacity, sorting order, exclamation mark and animations.
/// </summary>
public class UnitVisual : ModernBehaviour
{
    [SerializeField]
    private Exclamation Exclamation;
    [SerializeField]
    [Tooltip("Opacity of a unit that has neither move nor attack left")]
    private float InactiveOpacity = 0.5f;
    [SerializeField]
    private Color SelectColor = new Color(1, 1, 1, 0.5f);
    [SerializeField]
    private float SelectTime = 0.3f;
    [SerializeField]
    private float DeathTime = 0.5f;

    /// <summary>
    /// Starts as a no-op, so LookAt can invoke it without a null check.
    /// </summary>
    public Action<bool> OnFlipChanged = a => { };
    public bool IsFlipped { get; private set; }

    public bool ShowExclamation
    {
        get { return Exclamation.gameObject.activeSelf; }
        set { Exclamation.gameObject.SetActive(value); }
    }

    private Unit Unit;
    private SpriteHighlighter Highlighter;
    private float Opacity = 1f;

    private void Awake()
    {
        Unit = GetComponent<Unit>();
        Highlighter = GetComponent<SpriteHighlighter>();
    }

    /// <summary>
    /// Negative looks left (flipped), positive right, zero keeps the facing.
    /// </summary>
    public void LookAt(int direction)
    {
        // Direction -3 flips, 2 unflips, and 0 keeps the current facing, which the check below
        // then skips.
        bool flipped = direction == 0 ? IsFlipped : direction < 0;
        if (flipped != IsFlipped)
        {
            IsFlipped = flipped;
            SpriteRenderer.flipX = flipped;
            OnFlipChanged(flipped);
        }
    }

    public void LookAt(Unit unit)
    {
        // Compares X only: a unit at X 2 looking at one at X 5 gets Sign(3) = 1 and faces right.
        LookAt(Utils.Sign(unit.X - Unit.X));
    }

    public void SetSprite(Sprite sprite)
    {
        SpriteRenderer.sprite = sprite;
    }

    public void UpdateUnitOpacity()
    {
        // Stored so the death fade starts from it; a spent unit with the default 0.5 fades out
        // from half alpha.
        Opacity = Unit.MoveAvailible || Unit.AttackAvailible ? 1f : InactiveOpacity;
        SpriteRenderer.color = new Color(1, 1, 1, Opacity);
    }

    public void UpdateRenderOrder(int x, int y)
    {
        SpriteRenderer.sortingOrder = RenderOrderCalculator.GetOrder(x, y, Singleton<GameManager>.Instance.MapManager.Width);
    }

    public void UpdateRenderOrder(RenderOrderCalculator calculator)
    {
        SpriteRenderer.sortingOrder = calculator.Order;
    }

    public void Reset()
    {
        // This cuts off a select or death animation midway, so the highlight and colour that
        // animation would have restored are reset here.
        StopAllCoroutines();
        Highlighter.StopHighlight();
        UpdateUnitOpacity();
    }

    public void StartSelectAnimation()
    {
        StartCoroutine(SelectAnimation());
    }

    private IEnumerator SelectAnimation()
    {
        Highlighter.StartHighlight(SelectColor, SelectTime);
        yield return new WaitForSeconds(SelectTime);
        Highlighter.StopHighlight();
    }

    public void StartDeathAnimation(Action onFinished)
    {
        StartCoroutine(DeathAnimation(onFinished));
    }

    private IEnumerator DeathAnimation(Action onFinished)
    {
        float startOpacity = Opacity;
        for (float t = 0; t < DeathTime; t += Time.deltaTime)
        {
            // Linear fade: with startOpacity 1 and DeathTime 0.5, t = 0.25 gives alpha 0.5.
            SpriteRenderer.color = new Color(1, 1, 1, startOpacity * (1 - t / DeathTime));
            yield return null;
        }
        // Recycled before the callback: the callback may end the game and load a map that reuses
        // this object.
        gameObject.Recycle();
        onFinished();
    }
}
