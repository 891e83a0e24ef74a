// Stand-in for the SoundKit audio plug-in's sound: it keeps its clip, volume and state and prints
// when it starts or stops.
using System.Collections;
using UnityEngine;

public class SKSound
{
    readonly SoundKit Kit;
    Coroutine Fade;

    AudioClip Clip;
    public float Volume { get; private set; }
    public bool IsPlaying { get; private set; }

    public SKSound(SoundKit kit)
    {
        Kit = kit;
    }

    public void Play(AudioClip clip, float volume)
    {
        stop();
        Clip = clip;
        Volume = volume;
        IsPlaying = true;
        Debug.Log("SoundKit: play music " + ClipName(clip) + " volume " + volume);
    }

    public void stop()
    {
        if (!IsPlaying)
        {
            return;
        }
        if (Fade != null)
        {
            Kit.StopCoroutine(Fade);
            Fade = null;
        }
        IsPlaying = false;
        Debug.Log("SoundKit: stop music " + ClipName(Clip));
    }

    /// <summary>
    /// Lowers the volume to zero over duration seconds, then stops.
    /// </summary>
    public void fadeOutAndStop(float duration)
    {
        if (IsPlaying && Fade == null)
        {
            Fade = Kit.StartCoroutine(FadeOut(duration));
        }
    }

    IEnumerator FadeOut(float duration)
    {
        var start = Volume;
        for (float passed = 0; passed < duration; passed += Time.deltaTime)
        {
            Volume = start * (1 - passed / duration);
            yield return null;
        }
        Volume = 0;
        Fade = null;
        stop();
    }

    public static string ClipName(AudioClip clip)
    {
        return clip != null ? clip.name : "none";
    }
}
