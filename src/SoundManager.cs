/*
 * Central audio component. On Awake it registers with OptionManager, then it queues one-shot and
 * looping effects and plays a single looping background track. soundCanPlay enqueues a clip and
 * schedules sfxPlay, which plays the head of the queue and later calls the overridable sfxEnded.
 * Subclasses fill in initSoundManager and sfxEnded. The static helpers route a sound to whichever
 * of MapSceneSound or GameSceneSound exists, trying the map scene first.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {

    public struct SFXClip
    {
        public SFXClip (AudioClip audio, float volume, bool loop)
        {
            _audio = audio;
            _volume = volume;
            _loop = loop;
        }
        public AudioClip _audio;
        public float _volume;
        public bool _loop;
    }

    /// <summary>
    /// Only one background track plays at a time; playBGM stops the previous source first.
    /// </summary>
    protected AudioSource currentBGM = null;
    /// <summary>
    /// pauseBGM(false) replays this clip only when it is non-null.
    /// </summary>
    protected AudioClip storedBGM = null;
    
    /// <summary>
    /// Maps each looping clip to the source playing it so stopLoopSFX can find and stop it; a clip
    /// can hold only one entry.
    /// </summary>
    protected Dictionary<AudioClip, AudioSource> currentLoopSFXdic;

    /// <summary>
    /// Clips waiting to play, in arrival order; each sfxPlay call consumes the first.
    /// </summary>
    protected List<SFXClip> listSFX;

    /// <summary>
    /// Searches the scene on every access and returns null when no SoundManager exists.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            return FindObjectOfType(typeof(SoundManager)) as SoundManager;
        }
    }

    void Awake()
    {
        OptionManager.sharedManager.soundManager = this;
        currentLoopSFXdic = new Dictionary<AudioClip, AudioSource>();
        listSFX = new List<SFXClip>();

        // Called last so overrides can already use the collections created above.
        initSoundManager();
    }

    protected virtual void initSoundManager() {
        
    }

    protected bool soundCanPlay(AudioClip _audio, bool _loop)
    {
        return soundCanPlay(_audio, 1.0f, _loop);
    }

    /// <summary>
    /// Returns false only when effects are disabled or the clip is null. Otherwise it returns true,
    /// whether it queued the clip or skipped it as a duplicate.
    /// </summary>
    protected bool soundCanPlay(AudioClip _audio, float _volume, bool _loop)
    {
        if(!OptionManager.sharedManager.sfx)
            return false;

        
        if(_audio==null)
            return false;

        // A clip already waiting in the queue is not queued again. Also, when the new clip is one
        // of sfxList entries 1 to 8 and any waiting clip is entry 49, 50, 52, 53 or 54, the new
        // clip is dropped.
        foreach(SFXClip sfx in listSFX)
        {
            if(sfx._audio.Equals(_audio))
            {
                return true;
            }
            else
            {
                if(GameSceneSound.Instance != null)
                {
                    for(int i=1; i<9; i++)
                    {
                        if(_audio.Equals(GameSceneSound.Instance.sfxList[i]))
                        {
                            if(sfx._audio.Equals(GameSceneSound.Instance.sfxList[53]) || 
                                sfx._audio.Equals(GameSceneSound.Instance.sfxList[52])||
                                sfx._audio.Equals(GameSceneSound.Instance.sfxList[50])||
                                sfx._audio.Equals(GameSceneSound.Instance.sfxList[54])||
                                sfx._audio.Equals(GameSceneSound.Instance.sfxList[49]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }

        SoundManager.SFXClip sc = new SoundManager.SFXClip(_audio, _volume, _loop);
        listSFX.Add(sc);

        // One delayed sfxPlay is scheduled per queued clip, and each call plays exactly one clip,
        // so the queue drains one entry per call.
        Invoke("sfxPlay", 0.1f);

        return true;
    }

    /// <summary>
    /// Does nothing for a clip that is not currently looping.
    /// </summary>
    protected void stopLoopSFX(AudioClip _clip)
    {
        if(currentLoopSFXdic.ContainsKey(_clip))
        {
            AudioSource aud = currentLoopSFXdic[_clip];
            aud.Stop();
            currentLoopSFXdic.Remove(_clip);
        }
    }

    protected void sfxPlay()
    {
        int count = listSFX.Count;
        if(count>0)
        {
            SoundManager.SFXClip sc = listSFX[0];
            AudioSource aud = NGUITools.PlaySound(sc._audio, sc._volume, 1f, sc._loop);
            if(sc._loop)
            {
                // Recorded so stopLoopSFX can stop this source later.
                currentLoopSFXdic.Add(sc._audio, aud);    
            }
            
            // sc is a copy of element 0, and struct value equality matches that element first, so
            // this removes the head.
            listSFX.Remove(sc);
        
            // Fires sfxEnded after 70% of the clip, e.g. 0.7 s into a 1 s clip, before the sound
            // has finished.
            Invoke("sfxEnded", sc._audio.length*0.7f);
        }
    }

    protected virtual void sfxEnded()
    {
        
    }

    protected void playBGM(AudioClip _audio)
    {
        if(!OptionManager.sharedManager.bgm)
            return;

        CGLog.Normal("Play BGM "+_audio);
        stopBGM();
        // Volume is fixed at 0.02 with looping on; the returned source is kept so stopBGM can stop
        // it.
        currentBGM = NGUITools.PlaySound(_audio, 0.02f, 1.0f, true);
    }

    public void stopBGM()
    {
        if(currentBGM != null)
        {
            currentBGM.Stop();
            currentBGM = null;
        }
    }

    /// <summary>
    /// true stops the track; false restarts storedBGM from the start through playBGM, which also
    /// checks the BGM option.
    /// </summary>
    public void pauseBGM(bool _value)
    {
        CGLog.Normal("PAUSE "+_value);
        if(_value)
        {
            stopBGM();
        }
        else
        {
            if(storedBGM != null)
            {
                playBGM(storedBGM);
            }
        }
        
    }

    void OnDestroy()
    {
        // Unregisters from OptionManager, pairing with the registration in Awake.
        OptionManager.sharedManager.disableSoundManager();
    }

    // default sfx
    public static void playCoinSound()
    {
        // Each default helper tries the map scene first and falls back to the game scene; with
        // neither present the call is silently ignored.
        MapSceneSound mapSound = FindObjectOfType(typeof(MapSceneSound)) as MapSceneSound;
        if(mapSound != null) {
            mapSound.playSound(EMapSceneSound.CoinUse);
        } else {
            GameSceneSound gameSound = GameSceneSound.Instance;
            if(gameSound != null) {
                gameSound.playSound(EGameSceneSound.CoinCollection);
            }
        }
    }

    public static void playPopupDownSound()
    {
        MapSceneSound mapSound = FindObjectOfType(typeof(MapSceneSound)) as MapSceneSound;
        if(mapSound != null) {
            mapSound.playSound(EMapSceneSound.PopupAppear);
        } else {
            GameSceneSound gameSound = GameSceneSound.Instance;
            if(gameSound != null) {
                gameSound.playSound(EGameSceneSound.PopupAppear);
            }
        }
    }

    public static void playOptionButtonSound()
    {
        MapSceneSound mapSound = FindObjectOfType(typeof(MapSceneSound)) as MapSceneSound;
        if(mapSound != null) {
            mapSound.playSound(EMapSceneSound.SettingButtonClick);
        } else {
            GameSceneSound gameSound = GameSceneSound.Instance;
            if(gameSound != null) {
                gameSound.playSound(EGameSceneSound.SettingButtonClick);
            }
        }
    }

    // game scene
    public static void playGameSceneSound(EGameSceneSound sound)
    {
        GameSceneSound gameSound = GameSceneSound.Instance;
        if(gameSound != null) {
            gameSound.playSound(sound);
        }
    }

    // map scene
    public static void playMapSceneSound(EMapSceneSound sound)
    {
        MapSceneSound mapSound = FindObjectOfType(typeof(MapSceneSound)) as MapSceneSound;
        if(mapSound != null) {
            mapSound.playSound(sound);
        }
    }

    // item select sound
    public static void playItemSelectSound()
    {
        /* item button click */
        MapSceneSound mapSound = FindObjectOfType(typeof(MapSceneSound)) as MapSceneSound;
        if(mapSound != null) {
            mapSound.playSound(EMapSceneSound.ItemButtonClick);
        } else {
            GameSceneSound gameSound = GameSceneSound.Instance;
            if(gameSound != null) {
                gameSound.playSound(EGameSceneSound.ItemButtonClick);
            }
        }
    }
}
