using UnityEngine;

/// <summary>
/// Puts the player in one of GroupsCount groups, drawn on first use and kept in PlayerPrefs.
/// </summary>
public class ABTesting : Singleton<ABTesting>
{
    [SerializeField]
    private int GroupsCount = 2;

    private PrefsVariable<int> Group;

    public int Value
    {
        get
        {
            if (Group == null)
            {
                // -1 marks a group not drawn yet.
                Group = new PrefsVariable<int>("AB_GROUP", -1, saveImmediately: true);
                if (Group.Value < 0)
                {
                    Group.Value = Random.Range(0, GroupsCount);
                }
            }
            return Group.Value;
        }
    }
}
