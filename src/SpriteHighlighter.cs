/*
 * Tints registered SpriteRenderers and UI Images by setting the "_Highlight" color on their
 * materials, either once or as a looping pulse. Awake gives each listed renderer its own material
 * copy, so the color stays on this object rather than on every object sharing the material.
 * StartHighlight replaces any running pulse. StopHighlight ends it and resets the color to
 * transparent black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteHighlighter : ModernBehaviour
{
    private static readonly string Property = "_Highlight";
    private static readonly Color ZeroColor = new Color(0, 0, 0, 0);

    IEnumerator HighlightRoutine;

    public List<SpriteRenderer> Sprites = new List<SpriteRenderer>();
    public List<Image> Images = new List<Image>();

    void Awake()
    {
        foreach (var sprite in Sprites)
        {
            // Only entries present at Awake get a copied material; renderers added later through
            // the Add methods keep their existing material.
            sprite.material = new Material(sprite.material);
        }

        foreach (var image in Images)
        {
            image.material = new Material(image.material);
        }
    }

    public void StartHighlight(Color color, float period)
    {
        StopHighlight();

        HighlightRoutine = Highlight(color, period);
        StartCoroutine(HighlightRoutine);
    }

    public void StopHighlight()
    {
        if (HighlightRoutine != null)
        {
            StopCoroutine(HighlightRoutine);
            HighlightRoutine = null;
        }

        SetHighlight(ZeroColor);
    }

    public void SetHighlight(Color color)
    {
        for (var i = 0; i < Sprites.Count; i++)
        {
            Sprites[i].material.SetColor(Property, color);
        }

        for (var i = 0; i < Images.Count; i++)
        {
            // Each Image is set inside its own try block, so one failure logs a warning and the
            // remaining Images still update.
            try
            {
                Images[i].material.SetColor(Property, color);
            }
            catch (System.Exception ex)
            {
                Log.Warning(ex.ToString());
            }
        }
    }

    IEnumerator Highlight(Color color, float period)
    {
        // Each cycle spends half the period rising from zero to the color and half falling back,
        // e.g. period 2 gives 1 second up and 1 second down. With period 0 both ramps are skipped
        // and the color flips between full and zero every frame.
        var duration = period / 2f;
        while (true)
        {
            var elapsed = 0f;
            while (elapsed < duration)
            {
                // MoveTowards caps elapsed at duration, so the last frame of each ramp lands
                // exactly on full or zero intensity.
                elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
                // Multiplying a Color scales alpha too, so halfway through, (1,0,0,1) becomes
                // (0.5,0,0,0.5).
                var current = color * (elapsed / duration);

                SetHighlight(current);
                yield return null;
            }

            SetHighlight(color);
            yield return null;

            elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
                var current = color * ((duration - elapsed) / duration);
                
                SetHighlight(current);
                yield return null;
            }

            SetHighlight(ZeroColor);
            yield return null;
        }
    }

    #region ADDITIONAL

    public void AddImageCurrent()
    {
        AddImage(GetComponent<Image>());
    }

    public void AddImagesChildren()
    {
        var children = GetComponentsInChildren<Image>();
        foreach (var child in children)
        {
            AddImage(child);
        }
    }

    public void AddImage(Image image)
    {
        // Null and already listed images are ignored, so calling AddImagesChildren twice adds
        // nothing new.
        if (image != null && !Images.Contains(image))
        {
            Images.Add(image);
        }
    }

    public void AddSpriteCurrent()
    {
        AddSprite(GetComponent<SpriteRenderer>());
    }

    public void AddSpritesChildren()
    {
        var children = GetComponentsInChildren<SpriteRenderer>();
        foreach (var child in children)
        {
            AddSprite(child);
        }
    }

    public void AddSprite(SpriteRenderer sprite)
    {
        if (sprite != null && !Sprites.Contains(sprite))
        {
            Sprites.Add(sprite);
        }
    }

    #endregion
}
