using System;
using System.Collections.Generic;

/// <summary>
/// Lists the missions as buttons named after their SaveCode; a press reports the mission.
/// </summary>
public class MissionListView : ListView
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
}
