/*
 * Loads a key-to-text table for one language at a time from binary TextAssets under
 * Resources/Localizations and serves strings by tag. Awake picks the system language, or
 * DefaultLanguage when forced. SetLocalization can fall back to DefaultLanguage when asked. Each
 * successful switch replaces the table, unloads the asset and raises OnLocalizationChange so text
 * and font listeners refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : Singleton<Localization>
{
    public Action OnLocalizationChange;

    [SerializeField]
    private bool ForceDefaultLanguage;

    [SerializeField]
    private string DefaultLanguage = "english";

    public List<string> Languages = new List<string>();

    //might be not 'english' (e.g. setup from 'russian')
    public string CurrentLanguage { get; private set; }

    private Dictionary<string, string> Current;

    [Tooltip("Document key, that you can get after file->publish google docs spreadsheet")]
    public string SpreadsheetKey;

    [Tooltip("Worksheet key, starting with 'od*', you can find it in 'https://spreadsheets.google.com/feeds/worksheets/%SREADSHEET_KEY%/private/full'")]
    public string WorksheetKey = "default";

    private void Awake()
    {
        LoadDefaultLanguage();
    }

    public void LoadDefaultLanguage()
    {
        if (ForceDefaultLanguage)
        {
            SetLocalization(DefaultLanguage, true);
        }
        else
        {
            // The Unity SystemLanguage enum name is lowercased, e.g. English gives "english",
            // which must match an asset name.
            var language = Application.systemLanguage.ToString().ToLower();
            SetLocalization(language, true);
        }
    }

    public bool SetLocalization(string language, bool loadDefault = false)
    {
        // Asking for the language already current returns true without reloading or raising the
        // event. CurrentLanguage starts null, so the first call always loads.
        if (CurrentLanguage != language)
        {
            var file = LoadAsset(language);
            // After this fallback, CurrentLanguage below still takes the requested name, so
            // FontsManager then searches fonts by that name rather than DefaultLanguage.
            if (file == null && loadDefault)
            {
                Log.Error("Couldn't find localization for " + language + " language, loading default");
                file = LoadAsset(DefaultLanguage);
                if (file == null)
                {
                    Log.Error("Couldn't find localization for default " + DefaultLanguage + " language!");
                    return false;
                }
            }

            if (file == null)
            {
                Log.Error("Couldn't find localization for " + language + " language");
                return false;
            }

            CurrentLanguage = language;

            // The whole table is replaced, and Deserialize reads it completely before UnloadAsset
            // releases the asset.
            Current = LocalizationSerializer.Deserialize(new System.IO.MemoryStream(file.bytes));
            UnloadAsset(file);

            if (OnLocalizationChange != null)
            {
                OnLocalizationChange();
            }
        }

        return true;
    }

    public string Get(string tag)
    {
        // An empty tag maps to an empty string without any lookup or logged error.
        if (tag == string.Empty)
        {
            return string.Empty;
        }

        string result;
        if (Current != null && Current.TryGetValue(tag, out result))
        {
            return result;
        }
        else
        {
            Log.Error("Localization: can't find tag: " + tag);
            // A missing tag, or any lookup before a table has loaded, returns a visible marker
            // such as "ERR_play" instead of throwing.
            return "ERR_" + tag;
        }
    }

    public bool ContainsTag(string tag)
    {
        if (Current != null && Current.ContainsKey(tag))
        {
            return true;
        }
        else
        {
            // A miss is logged as an error here too, just as in Get.
            Log.Error("Localization: can't find tag: " + tag);
            return false;
        }
    }

    private TextAsset LoadAsset(string language)
    {
        return Resources.Load<TextAsset>("Localizations/" + language);
    }

    private void UnloadAsset(TextAsset asset)
    {
        Resources.UnloadAsset(asset);
    }
}
