/*
 * Hint panel for a pressed tile. It shows the tile's sprite and any sub-tile layer, its name and
 * description with the defence percent. If a unit stands there, it also shows the unit's image,
 * description and move points, and highlights the tiles the unit can attack. Hide restores those
 * highlights. Without a unit, the panel shrinks and the tile section moves into the unit section's
 * place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HintInfo : TileAttachedPanel
{
    [SerializeField]
    [Space(10)]
    private Color AttackZoneColor = Color.red;

    [SerializeField]
    [Space(10)] 
    private Image SubTileImage;
    [SerializeField]
    private Image TileImage;
    [SerializeField]
    private Image UnitImage;

    [SerializeField]
    [Space(10)]
    private RectTransform UnitPanel;
    [SerializeField]
    private Text UnitName;
    [SerializeField]
    private Text UnitDescription;

    [SerializeField]
    [Space(10)]
    private RectTransform TilePanel;
    [SerializeField]
    private Text TileName;
    [SerializeField]
    private Text TileDecription;

    [SerializeField]
    private float PanelShrinkedHeight = 300;

    private MapManager MapManager;

    private Unit Unit;
    /// <summary>
    /// Kept from the last Show with a unit, so Hide restores exactly the tiles that were
    /// highlighted.
    /// </summary>
    private List<Unit.AttackableTile> AttackableTiles;

    /// <summary>
    /// These three values are read from the layout in Awake and serve as the with-unit layout.
    /// </summary>
    private float UnitPanelY;
    private float TilePanelY;
    private float PanelDefaultHeight;

    protected new void Awake()
    {
        base.Awake();

        MapManager = GameManager.MapManager;

        UnitPanelY = UnitPanel.anchoredPosition.y;
        TilePanelY = TilePanel.anchoredPosition.y;
        PanelDefaultHeight = RectTransform.sizeDelta.y;
    }

    public void Show(MapTile tile, Unit unit)
    {
        Unit = unit;
        Tile = tile;

        SetUnit(unit);
        SetTile(tile);
        // Sizes are set before positioning, because UpdatePanelPosition clamps using the panel's
        // current height.
        UpdatePanelSizes();
        UpdatePanelPosition();
    }

    public void Hide()
    {
        // Restores only while a unit is set, then clears it, so a second Hide does nothing.
        if (Unit != null)
        {
            if (AttackableTiles != null)
            {
                foreach (var tile in AttackableTiles)
                {
                    MapManager.GetMapTile(tile.X, tile.Y).RestoreHighlight();
                }
            }
            Unit = null;
        }
    }

    private void SetTile(MapTile tile)
    {
        // Reads the Tile field, which Show has just set to the same tile.
        MapTile subTile = MapManager.GetMapSubTile(Tile.X, Tile.Y);
        SubTileImage.sprite = subTile != null ? subTile.TileSpriteObject.Sprite : null;
        SubTileImage.gameObject.SetActive(SubTileImage.sprite != null);

        TileImage.sprite = Tile.TileSpriteObject.Sprite;
        TileName.text = Tile.Parameters.Name;
        TileDecription.text = string.Format("{0} Защитный фактор - {1}%", Tile.Parameters.Description, Tile.Parameters.DefencePercent);
    }

    private void SetUnit(Unit unit)
    {
        UnitImage.gameObject.SetActive(Unit != null);
        UnitPanel.gameObject.SetActive(Unit != null);

        if (unit != null)
        {
            UnitImage.sprite = Unit.Parameters.GetHighresSprite(Unit.TeamIndex);
            UnitName.text = Unit.Parameters.ID;
            UnitDescription.text = string.Format("{0} Запас хода: {1}.", Unit.Parameters.Description, Unit.Parameters.MovePoints);

            // Each attackable tile from the unit's possible moves is highlighted with
            // AttackZoneColor until Hide restores it.
            AttackableTiles = Unit.GetPossibleMoves(true).AttackableTiles;
            foreach (var tile in AttackableTiles)
            {
                MapManager.GetMapTile(tile.X, tile.Y).StartHighlight(AttackZoneColor, true);
            }
        }
    }

    private void UpdatePanelSizes()
    {
        bool noUnit = Unit == null;

        // Without a unit, the tile panel takes the unit panel's y and the height drops to
        // PanelShrinkedHeight, for example 300 instead of the design height.
        float tilePanelY = noUnit ? UnitPanelY : TilePanelY;
        TilePanel.anchoredPosition = new Vector2(TilePanel.anchoredPosition.x, tilePanelY);

        float size = noUnit ? PanelShrinkedHeight : PanelDefaultHeight;
        RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, size);
    }
}
