using System;
using System.Collections.Generic;

/// <summary>
/// Lists the save slots as buttons "Slot1", "Slot2"...; a press reports the slot number and its
/// progress, null for an empty slot.
/// </summary>
public class SaveSlotListView : ListView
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
}
