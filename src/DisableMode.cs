public enum DisableMode
{
    Destroy,
    DestroyImmediate,
    Disable
}
