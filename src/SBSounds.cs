/*
 * Swaps the background music each time the GameManager's map loader reports a loaded map, using
 * the inspector volume.
 */
using System;
using UnityEngine;

public class SBSounds : ModernBehaviour {
    GameManager GM;

    [SerializeField, Range(0, 1)] float BackgroundVolume = 1;

    void OnEnable() {
        GM = Singleton<GameManager>.Instance;
        GM.MapLoader.OnMapLoaded += MapLoaded;
    }

    void OnDisable() {
        // GM is only set in OnEnable, so this check guards against its being unset.
        if (GM != null) {
            GM.MapLoader.OnMapLoaded -= MapLoaded;
        }
    }


    void MapLoaded() {
        // Stops the current track first, so a map without music ends up silent.
        Singleton<SoundKit>.Instance.StopBackgroundMusic();
        if (GM.Map.BackgroundMusic != null) {
            Singleton<SoundKit>.Instance.PlayBackgroundMusic(GM.Map.BackgroundMusic, BackgroundVolume, true);
        }
    }
}
