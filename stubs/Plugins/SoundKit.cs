// Stand-in for the SoundKit audio plug-in: there is no audio device, so it keeps what plays and
// prints a line for each sound started or stopped.
using UnityEngine;

public class SoundKit : Singleton<SoundKit>
{
    SKSound Background;

    public SKSound BackgroundSound
    {
        get { return Background ?? (Background = new SKSound(this)); }
    }

    public void PlayBackgroundMusic(AudioClip clip, float volume, bool loop = true)
    {
        BackgroundSound.Play(clip, volume);
    }

    public void StopBackgroundMusic()
    {
        BackgroundSound.stop();
    }

    /// <summary>
    /// The placeholder clips have no length, so a one-shot starts and ends at once.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volume = 1f)
    {
        Debug.Log("SoundKit: play one-shot " + SKSound.ClipName(clip) + " volume " + volume);
    }
}
