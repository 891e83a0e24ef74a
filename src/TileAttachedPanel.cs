/*
 * Base for panels placed next to a map tile, in canvas pixels. Awake sets the shared GameManager
 * and CameraScroll references that subclasses read after calling base.Awake. Subclasses set Tile
 * and call UpdatePanelPosition. While enabled, the panel also repositions whenever the camera
 * moves.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileAttachedPanel : GuiBehaviour
{
    [SerializeField]
    private RectTransform Canvas;
    [SerializeField]
    private Camera Camera;

    protected GameManager GameManager;
    protected CameraScroll CameraScroll;

    protected MapTile Tile;    

    [SerializeField]
    private float PaddingY = 50;
    [SerializeField]
    private float ScreenPadding = 10;

    protected new void Awake()
    {
        if (Camera == null)
        {
            Camera = Camera.main;
        }

        GameManager = Singleton<GameManager>.Instance;
        CameraScroll = GameManager.CameraScroll;
    }

    /// <summary>
    /// Unity runs Awake before OnEnable on the same object, so CameraScroll is already set here.
    /// </summary>
    void OnEnable()
    {
        CameraScroll.OnCameraMoved += UpdatePanelPosition;
    }

    void OnDisable()
    {
        CameraScroll.OnCameraMoved -= UpdatePanelPosition;
    }

    protected void UpdatePanelPosition()
    {
        if (Tile == null)
        {
            return;
        }

        // TransformPoint(Unit.UnitCenter) gives the centre of the tile in world space.
        Vector3 tilePosition = Tile.transform.TransformPoint(Unit.UnitCenter);
        Vector3 screenPosition = Camera.WorldToViewportPoint(tilePosition);
        Vector2 screenSize = Canvas.sizeDelta;
        Vector2 value = Vector2.Scale(screenSize, screenPosition);

        Vector2 panelSize = RectTransform.sizeDelta;
        // Prefers a spot above the tile and flips below if the top would cross the padded screen
        // edge. Screen height 600, panel 200, PaddingY 50, ScreenPadding 10, tile y 450: above
        // gives 600, and 600 - 10 - 600 = -10 < 100, so it moves below to 300.
        float panelPositionY = value.y + panelSize.y / 2 + PaddingY;
        if (screenSize.y - ScreenPadding - panelPositionY < panelSize.y / 2)
        {
            panelPositionY = value.y - panelSize.y / 2 - PaddingY;
        }

        // Both clamps keep the whole panel at least ScreenPadding pixels inside the canvas.
        panelPositionY = Mathf.Clamp(panelPositionY, panelSize.y / 2 + ScreenPadding, screenSize.y - panelSize.y / 2 - ScreenPadding);

        float panelPositionX = Mathf.Clamp(value.x, panelSize.x / 2 + ScreenPadding, screenSize.x - panelSize.x / 2 - ScreenPadding);
        
        RectTransform.anchoredPosition = new Vector2(panelPositionX, panelPositionY);
    }
}
