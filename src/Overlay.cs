/*
 * Shows hover feedback for the map: it listens for the GameManager's tile hover events, records
 * the hovered tile and unit, and drives a highlight and a path arrow. While a unit is selected,
 * the arrow points to the hovered tile if it can be walked to, or else to an attackable unit on
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Overlay : ModernBehaviour {
    [SerializeField] HoverTile HoverTile;
    [SerializeField] ArrowPath ArrowPath;

    public MapTile HoveredTile { get; private set; }
    public Unit HoveredUnit { get; private set; }

    GameManager GM;
    PlayerControl Player;

    void Awake() {
        GM = Singleton<GameManager>.Instance;
        Player = GM.PlayerControl;
        // Hides the highlight until the first hover event arrives.
        HoverTile.StopHover();
    }

    void OnEnable() {
        // GM is assigned in Awake, which Unity runs before OnEnable, so it is set here.
        GM.OnTileHoverStart += TileHoverStart;
        GM.OnTileHoverStop += TileHoverStop;
    }

    void OnDisable() {
        GM.OnTileHoverStart -= TileHoverStart;
        GM.OnTileHoverStop -= TileHoverStop;
    }

    public void CallArrowCreation() {
        // The old arrow is always cleared first, so a failed lookup leaves no arrow at all.
        ArrowPath.HidePath();
        if (Player.SelectedUnit != null) {
            Unit.WalkableTile walkableTile = Player.GetMoveTo(HoveredTile);
            if (walkableTile != null) {
                ArrowPath.ShowPath(walkableTile.GetFullPath(false));
            } else {
                // Only reached when the tile cannot be walked to, so a move path takes priority
                // over an attack arrow.
                Unit.AttackableUnit attackableUnit = Player.GetAttackableUnit(HoveredTile);
                if (attackableUnit != null) {
                    ArrowPath.ShowPathToTarget(attackableUnit.Tile);
                }
            }
        }
    }

    void TileHoverStart(MapTile tile, Unit unit) {
        this.HoveredTile = tile;
        this.HoveredUnit = unit;
        HoverTile.StartHover(tile, unit);
        CallArrowCreation();
    }

    void TileHoverStop(MapTile tile, Unit unit) {
        // Nulled so that a later CallArrowCreation finds no hovered tile.
        this.HoveredTile = null;
        this.HoveredUnit = null;
        HoverTile.StopHover();
        ArrowPath.HidePath();
    }
}
