using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the save slots as buttons "Slot1", "Slot2"...; a press reports the slot number and its
/// progress, null for an empty slot.
/// </summary>
public class SaveSlotListView : MonoBehaviour
{
    public Action<int, GameProgress> OnSlotSelected;

    public void Init(List<GameProgress> slots)
    {
        for (var i = 0; i < slots.Count; i++)
        {
            var slotNumber = i + 1;
            var slot = slots[i];
            var text = "Slot " + slotNumber + ": " + (slot == null ? "empty" : slot.SaveTime.ToString("yyyy-MM-dd HH:mm"));
            var button = CreateButton("Slot" + slotNumber, text);
            button.onClick.AddListener(() =>
            {
                if (OnSlotSelected != null)
                {
                    OnSlotSelected(slotNumber, slot);
                }
            });
        }
    }

    /// <summary>
    /// The Text child shares the button's name, so the screen shows which button it labels.
    /// </summary>
    Button CreateButton(string name, string text)
    {
        var buttonObject = new GameObject(name);
        buttonObject.transform.SetParent(transform);
        var textObject = new GameObject(name);
        textObject.transform.SetParent(buttonObject.transform);
        textObject.AddComponent<Text>().text = text;
        return buttonObject.AddComponent<Button>();
    }
}
