using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A string with per-platform overrides; Value falls back to Default.
/// </summary>
[Serializable]
public class PlatformString
{
    [Serializable]
    public class Override
    {
        public RuntimePlatform Platform;
        public string Value;
    }

    public string Default;
    public List<Override> Overrides = new List<Override>();

    public string Value
    {
        get
        {
            Override found = Overrides.Find(a => a.Platform == Application.platform);
            return found != null ? found.Value : Default;
        }
    }
}
