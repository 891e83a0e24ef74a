using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One cell of the map: its sprite and tile type, its highlight, and the pointer events that reach
/// it.
/// </summary>
public class MapTile : ModernBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
    IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private float HighlightPeriod = 1f;

    public int X { get; private set; }
    public int Y { get; private set; }
    public TileSpriteObject TileSpriteObject { get; private set; }
    public TileType Parameters { get { return TileSpriteObject.Parameters; } }

    private SpriteHighlighter Highlighter;
    private Color? LastingHighlight;
    private bool Dragged;

    private GameManager GM;

    private void Awake()
    {
        GM = Singleton<GameManager>.Instance;
        Highlighter = GetComponent<SpriteHighlighter>();
    }

    public void SetTile(TileSpriteObject tileSprite, int x, int y)
    {
        TileSpriteObject = tileSprite;
        X = x;
        Y = y;
        SpriteRenderer.sprite = tileSprite.Sprite;
        // A pooled tile may come back with the highlight of its last use.
        StopHighlight();
    }

    /// <summary>
    /// A temporary highlight is undone by RestoreHighlight; a lasting one is what it restores.
    /// </summary>
    public void StartHighlight(Color color, bool temporary)
    {
        if (!temporary)
        {
            LastingHighlight = color;
        }
        Highlighter.StartHighlight(color, HighlightPeriod);
    }

    public void RestoreHighlight()
    {
        if (LastingHighlight.HasValue)
        {
            Highlighter.StartHighlight(LastingHighlight.Value, HighlightPeriod);
        }
        else
        {
            Highlighter.StopHighlight();
        }
    }

    public void StopHighlight()
    {
        LastingHighlight = null;
        Highlighter.StopHighlight();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        GM.TileHoverStart(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        GM.TileHoverStop(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Dragged = false;
        GM.TileDown(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GM.TileUp(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A press that became a drag scrolled the camera and is not a click.
        if (!Dragged)
        {
            GM.TileClicked(this);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Dragged = true;
        GM.InputManager.DragBegin(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        GM.InputManager.Drag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GM.InputManager.DragEnd(eventData);
    }

    public override string ToString()
    {
        return string.Format("{0} [{1}, {2}], defence: {3}%", Parameters.Name, X, Y, Parameters.DefencePercent);
    }
}
