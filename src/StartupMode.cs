/// <summary>
/// When a service initializes: in Awake, in Start, or only when called.
/// </summary>
public enum StartupMode
{
    Awake,
    Start,
    Manual
}
