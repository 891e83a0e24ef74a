using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the menu lists: one button a list entry.
/// </summary>
public class ListView : MonoBehaviour
{
    /// <summary>
    /// The Text child shares the button's name, so the screen shows which button it labels.
    /// </summary>
    protected Button CreateButton(string name, string text)
    {
        var buttonObject = new GameObject(name);
        buttonObject.transform.SetParent(transform);
        var textObject = new GameObject(name);
        textObject.transform.SetParent(buttonObject.transform);
        textObject.AddComponent<Text>().text = text;
        var button = buttonObject.AddComponent<Button>();
        buttonObject.AddComponent<ButtonSound>();
        return button;
    }
}
