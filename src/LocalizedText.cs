/*
 * Fills a UI Text with the localized string for TextTag, formatted with optional arguments through
 * string.Format. SetTag, SetTagForce and UpdateParams refresh it at once. The last arguments are
 * remembered so a language change re-renders the same text. Start renders only if nothing updated
 * it earlier, and skips while no language is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : ModernBehaviour
{
    [SerializeField]
    string TextTag;

    public Text Text { get; private set; }

    object[] LastArguments;

    bool WasUpdated;

    public void SetTag(string tag, params object[] args)
    {
        // An unchanged tag is ignored even when the arguments differ; SetTagForce or UpdateParams
        // apply new arguments.
        if (tag != TextTag)
        {
            TextTag = tag;
            UpdateText(false, args);
        }
    }

    public void SetTagForce(string tag, params object[] args)
    {
        TextTag = tag;
        UpdateText(false, args);
    }

    public void UpdateParams(params object[] args)
    {
        UpdateText(false, args);
    }

    void Awake()
    {
        Localization.Instance.OnLocalizationChange += LocalizationChanged;
    }

    void OnDestroy()
    {
        if (Localization.Exists())
        {
            Localization.Instance.OnLocalizationChange -= LocalizationChanged;
        }
    }

    void Start()
    {
        if (!WasUpdated)
        {
            UpdateText(true);
        }
    }

    void LocalizationChanged()
    {
        UpdateText(false, LastArguments);
    }

    void UpdateText(bool checkLocalization, params object[] args)
    {
        if (Text == null)
        {
            Text = GetComponent<Text>();
        }

        WasUpdated = true;

        if (checkLocalization && string.IsNullOrEmpty(Localization.Instance.CurrentLanguage))
        {
            return;
        }

        LastArguments = args;
        var loc = Localization.Instance.Get(TextTag);
        Text.text = LastArguments == null ? string.Format(loc) : string.Format(loc, LastArguments);
    }
}
