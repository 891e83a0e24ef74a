/// <summary>
/// Two play modes; a default value of the enum is Production.
/// </summary>
public enum PlayMode
{
    Production,
    Sandbox
}
