using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the missions as buttons named after their SaveCode; a press reports the mission.
/// </summary>
public class MissionListView : MonoBehaviour
{
    public Action<Mission> OnMissionSelected;

    public void Init(List<Mission> missions)
    {
        foreach (var mission in missions)
        {
            var button = CreateButton(mission.SaveCode, mission.SaveCode);
            button.onClick.AddListener(() =>
            {
                if (OnMissionSelected != null)
                {
                    OnMissionSelected(mission);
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
