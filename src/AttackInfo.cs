/*
 * Panel placed at an enemy unit's tile that shows the predicted fight between the player's
 * selected unit and that unit. ShowInfo activates it, finds the unit's tile, fills the texts and
 * positions it. AttackPressed passes the shown unit to PlayerControl.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttackInfo : TileAttachedPanel
{
    [SerializeField]
    private Text UnitName;
    [SerializeField]
    private Text Defence;
    [SerializeField]
    private Text Damage;
    [SerializeField]
    private Image UnitImage;
    [SerializeField]
    private Image HealthImage;

    private Unit Unit;

    private MapManager MapManager;
    private PlayerControl PlayerControl;
    private FightManager FightManager;

    /// <summary>
    /// base.Awake must run first, because it fills GameManager, which the lines below read.
    /// </summary>
    protected new void Awake()
    {
        base.Awake();

        MapManager = GameManager.MapManager;
        PlayerControl = GameManager.PlayerControl;
        FightManager = GameManager.FightManager;
    }

    public void ShowInfo(Unit unit)
    {
        gameObject.SetActive(true);

        Unit = unit;
        Tile = MapManager.GetMapTile(Unit.X, Unit.Y);

        SetUnitParameters();
        UpdatePanelPosition();
    }

    public void HideInfo()
    {
        Unit = null;
        gameObject.SetActive(false);
    }

    public void AttackPressed()
    {
        PlayerControl.AttackClicked(Unit);
    }

    private void SetUnitParameters()
    {
        // The selected unit is the attacker. The expected-damage text shows info.AttackerDamage,
        // rounded through the target's RoundDamage.
        var info = FightManager.CalculateFight(PlayerControl.SelectedUnit, Unit);

        UnitName.text = Unit.Parameters.ID;
        Defence.text = "Защита местности: " + Tile.Parameters.DefencePercent + "%";
        Damage.text = "Ожидаемый урон: " + Unit.RoundDamage(info.AttackerDamage);
        UnitImage.sprite = Unit.Parameters.GetHighresSprite(Unit.TeamIndex);
        HealthImage.sprite = Unit.UnitHealth.GetSprite();
        // The health icon is hidden whenever the health state supplies no sprite.
        HealthImage.gameObject.SetActive(HealthImage.sprite != null);
    }
}
