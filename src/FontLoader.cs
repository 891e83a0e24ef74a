/*
 * Keeps a UI Text's font and material in step with FontsManager. It subscribes in Awake, swaps in
 * the bitmap font on each OnFontChanged, and unsubscribes on destroy if the manager still exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FontLoader : ModernBehaviour
{
    Text Text;

    void Awake()
    {
        Text = GetComponent<Text>();
        FontsManager.Instance.OnFontChanged += FontChanged;
    }

    void OnDestroy()
    {
        if (FontsManager.Exists())
        {
            FontsManager.Instance.OnFontChanged -= FontChanged;
        }
    }

    void FontChanged(LanguageFont font)
    {
        Text.font = font.BitmapFont.Font;
        Text.material = font.BitmapFont.Material;
    }
}
