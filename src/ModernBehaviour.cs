/*
 * Gets the SpriteRenderer with GetComponent on first read and caches it. Subclasses read the
 * property instead of looking it up each time.
 */
using UnityEngine;

public class ModernBehaviour : MonoBehaviour
{
    private SpriteRenderer _SpriteRenderer;
    public SpriteRenderer SpriteRenderer
    {
        get
        {
            if (_SpriteRenderer == null)
            {
                _SpriteRenderer = GetComponent<SpriteRenderer>();
            }
            return _SpriteRenderer;
        }
    }
}
