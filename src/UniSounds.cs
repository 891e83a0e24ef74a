using UnityEngine;

/// <summary>
/// Default sounds shared by the UI.
/// </summary>
public class UniSounds : Singleton<UniSounds>
{
    public AudioClip ButtonClick;
}
