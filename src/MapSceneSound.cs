/*
 * Map-scene sound player found by scene search through Play; Start seeds storedBGM with the
 * default track.
 */
using UnityEngine;

public class MapSceneSound : SoundManager {
    public static MapSceneSound Play { get { return GameObject.FindObjectOfType(typeof(MapSceneSound)) as MapSceneSound; } }

    public AudioClip defaultBGM;
    public AudioClip[] sfxList;

    void Start() {
        storedBGM = defaultBGM;
    }

    public void playBGM() {
        playBGM(defaultBGM);
    }

    public void playSound(EMapSceneSound _sound) {
        if (!OptionManager.sharedManager.sfx) return;

        // The enum value is the index into sfxList, so the inspector list order must match
        // EMapSceneSound.
        int soundIndex = (int)_sound;
        AudioClip playingSound = sfxList [soundIndex];

        soundCanPlay(playingSound, false);
    }
}
