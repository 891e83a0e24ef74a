// Stand-in for the LeanTween tweening plug-in: the eases the game uses (linear is the default).
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeShake,
}
