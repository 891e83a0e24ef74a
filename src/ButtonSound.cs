/*
 * Plays a one-shot click sound whenever the sibling Button is clicked. At Start, if no clip is
 * assigned and SetDefaultSound is on, it falls back to the UniSounds button-click clip when
 * UniSounds exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonSound : ModernBehaviour
{
    public AudioClip Sound;

    [SerializeField]
    [Tooltip("Set default sound from UniSounds if AudioClip is null")]
    public bool SetDefaultSound = true;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(ButtonClicked);

        if (SetDefaultSound)
        {
            if (Sound == null && UniSounds.Exists())
            {
                Sound = UniSounds.Instance.ButtonClick;
            }
        }
    }

    void ButtonClicked()
    {
        if (Sound != null)
        {
            SoundKit.Instance.PlayOneShot(Sound, 1f);
        }
    }
}
