using System.Collections.Generic;
using UnityEngine;
using UniAnalytics;

/// <summary>
/// The game's analytics events, sent through AnalyticsManager.
/// </summary>
public class SBAnalytics : MonoBehaviour
{
    public void LinkPressed(string name)
    {
        Singleton<AnalyticsManager>.Instance.SendEvent("LinkPressed", new Dictionary<string, object> { { "Link", name } });
    }
}
