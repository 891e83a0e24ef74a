/*
 * Keeps a set of unlock names in PlayerPrefs as one '|'-separated string, loaded on Awake and
 * rewritten whenever a new name is added. OnUnlockOpened fires only for names not held before.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Unlocks : Singleton<Unlocks>
{
    public Action<string> OnUnlockOpened = (a) => { };
    private static readonly string UnlocksTag = "SB_UNLOCKS";
    private List<string> UnlocksList = new List<string>();

    private void Awake()
    {
        LoadUnlocks();
    }

    private void LoadUnlocks()
    {
        string value = PlayerPrefs.GetString(UnlocksTag, string.Empty);
        // Empty pieces are dropped, and a name containing '|' would load back as several names.
        string[] unlocks = value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

        UnlocksList.Clear();
        foreach (string unlock in unlocks)
        {
            UnlocksList.Add(unlock);
        }
    }

    private void SaveUnlocks()
    {
        string unlocksStr = string.Join("|", UnlocksList.ToArray());
        PlayerPrefs.SetString(UnlocksTag, unlocksStr);
        PlayerPrefs.Save();
    }

    public bool HaveUnlock(string unlock)
    {
        return UnlocksList.Contains(unlock);
    }

    public void AddUnlock(string unlock)
    {
        if (!HaveUnlock(unlock))
        {
            UnlocksList.Add(unlock);
            SaveUnlocks();
            OnUnlockOpened(unlock);
        }
    }
}
