/*
 * Conversation panel shown above an NPC's tile. ShowInfo turns the active unit and the NPC to face
 * each other and starts at the first text. With SayAllSequence, the button steps through the NPC's
 * texts in order. Otherwise one random text is shown and counts as the last one at once. On the
 * last text, the button runs FinishDialog, which acts on the NPC's ActionOnEnd result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogInfo : TileAttachedPanel
{
    [SerializeField]
    private Text UnitName;
    [SerializeField]
    private Text DialogText;
    [SerializeField]
    private Text ButtonText;
    [SerializeField]
    private Image UnitImage;

    private Unit ActiveUnit;
    private Unit NPC;

    /// <summary>
    /// Index into NPC.Parameters.Texts. SetUnitParameters resets it to 0, and only sequence mode
    /// advances it.
    /// </summary>
    int CurrentTextIndex;

    private MapManager MapManager;
    private PlayerControl PlayerControl;

    protected new void Awake()
    {
        base.Awake();

        MapManager = GameManager.MapManager;
        PlayerControl = GameManager.PlayerControl;
    }

    public void ShowInfo(Unit activeUnit, Unit npc)
    {
        gameObject.SetActive(true);

        ActiveUnit = activeUnit;
        NPC = npc;
        Tile = MapManager.GetMapTile(NPC.X, NPC.Y);

        ActiveUnit.Visual.LookAt(NPC);
        NPC.Visual.LookAt(ActiveUnit);

        SetUnitParameters();
        UpdatePanelPosition();
    }

    public void HideInfo()
    {
        ActiveUnit = null;
        NPC = null;

        gameObject.SetActive(false);
    }

    public void ButtonPressed()
    {
        if (NPC.Parameters.SayAllSequence && !IsLastText())
        {
            // Pre-increment advances the index before showing the text. With 3 texts: index 0,
            // press gives 1, press gives 2 (now last), and the next press finishes the dialog.
            SetText(NPC.Parameters.Texts[++CurrentTextIndex]);
        }
        else
        {
            FinishDialog();
        }
    }

    private void FinishDialog()
    {
        switch (NPC.Parameters.ActionOnEnd)
        {
            case UnitType.DialogResult.None:
                PlayerControl.HideFightPrediction();
                break;
            case UnitType.DialogResult.WinGame:
                GameManager.WinGame();
                break;
            case UnitType.DialogResult.LoadMap:
                // The special-map flag is set before LoadMap is called.
                MissionsManager.Instance.IsSpecialMap = true;
                GameManager.MapLoader.LoadMap(NPC.Parameters.MapToLoad);
                break;
            default:
                Log.Error("Unsupported dialog result: " + NPC.Parameters.ActionOnEnd);
                break;
        }
    }

    private void SetUnitParameters()
    {
        CurrentTextIndex = 0;

        UnitType type = NPC.Parameters;
        UnitName.text = type.ID;

        // With no texts, an empty string is shown. In sequence mode IsLastText still holds,
        // because 0 >= -1, so the button offers the finishing action.
        if (type.Texts.Empty() == false)
        {
            SetText(type.SayAllSequence ? type.Texts[CurrentTextIndex] : type.Texts.Random());
        }
        else
        {
            SetText(string.Empty);
        }

        UnitImage.sprite = NPC.Parameters.GetHighresSprite(NPC.TeamIndex);
    }

    private void SetText(string text)
    {
        DialogText.text = text;
        string btnText = string.Empty;

        if (IsLastText())
        {
            switch (NPC.Parameters.ActionOnEnd)
            {
                case UnitType.DialogResult.None:
                    btnText = "Завершить";
                    break;
                case UnitType.DialogResult.WinGame:                
                case UnitType.DialogResult.LoadMap:
                    btnText = "Начать миссию";
                    break;
                // An unsupported result leaves the button label empty.
                default:
                    Log.Error("Unsupported dialog result: " + NPC.Parameters.ActionOnEnd);
                    break;
            }
        }
        else
        {
            btnText = "Дальше";
        }

        ButtonText.text = btnText;
    }

    private bool IsLastText()
    {
        // Outside sequence mode, the single shown text is always treated as the last.
        return NPC.Parameters.SayAllSequence ? (CurrentTextIndex >= NPC.Parameters.Texts.Count - 1) : true;
    }
}
