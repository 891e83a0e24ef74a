/*
 * Relays localization changes to font listeners. On each Localization change it picks the
 * serialized LanguageFont for the current language and raises OnFontChanged with it. If no entry
 * matches, it logs an error and raises nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FontsManager : Singleton<FontsManager>
{
    public Action<LanguageFont> OnFontChanged;

    [SerializeField]
    List<LanguageFont> Fonts;

    void Start()
    {
        Localization.Instance.OnLocalizationChange += LocalizationChanged;
    }

    void OnDestroy()
    {
        base.OnDestroy();

        if (Localization.Exists())
        {
            Localization.Instance.OnLocalizationChange -= LocalizationChanged;
        }
    }

    void LocalizationChanged()
    {
        // Find returns the first match, so duplicate languages in Fonts resolve to the earliest
        // entry.
        var font = Fonts.Find(a => a.Language == Localization.Instance.CurrentLanguage);
        if (font == null)
        {
            Log.Error("Can't find font for " + Localization.Instance.CurrentLanguage);
            return;
        }

        if (OnFontChanged != null)
        {
            OnFontChanged(font);
        }
    }
}
