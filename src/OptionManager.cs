/*
 * Holds the sound-effect, music and push-notification switches as a lazily created singleton,
 * writing each change to storage through Utility.saveValue. Music changes go to whatever
 * SoundManager was last registered. Turning push off cancels all scheduled local notifications.
 */
using UnityEngine;

public class OptionManager {
	private bool mSfx; public bool sfx { get {return mSfx;} set{ mSfx=value; Utility.saveValue<bool>(sfxFileName, mSfx);} }
	private bool mBgm; public bool bgm { get{return mBgm;} set {mBgm=value; Utility.saveValue<bool>(bgmFileName, mBgm);
			// With music off the BGM is paused, and with it on it resumes. If no SoundManager is
			// registered, only a log line is written.
			if(currentSoundManager!=null) currentSoundManager.pauseBGM(!value);
			else CGLog.Normal("CANNOT FIND SOUND MANAGER");
		}}
	private bool mPush; public bool push { get{return mPush;} set{ mPush=value; Utility.saveValue<bool>(pushFileName, mPush);
			if(!mPush) SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();
			} }
	
	private string sfxFileName; private string bgmFileName; private string pushFileName;
	
	private static OptionManager singletonInstance = null;
	public static OptionManager sharedManager {
		get {
			if (singletonInstance == null)
			{
				singletonInstance = new OptionManager();
				if (singletonInstance == null)
				{
					CGLog.Normal( "OptionManager make FAIL." );
				}
			}
			
			return singletonInstance;
		}
	}
	/// <summary>
	/// On first run each switch is set through its property, so the default true is also saved.
	/// Stored values go straight into the backing fields, which skips the setter side effects such
	/// as pausing music.
	/// </summary>
	OptionManager() {
		sfxFileName = "sfx_on_off"; bgmFileName = "bgm_on_off"; pushFileName = "push_on_off";
		
		if(!Utility.isValueStored( sfxFileName ))
			sfx = true;
		else mSfx = Utility.loadValue<bool>( sfxFileName );
		if(!Utility.isValueStored( bgmFileName ))
			bgm = true;
		else mBgm = Utility.loadValue<bool>( bgmFileName );
		if(!Utility.isValueStored( pushFileName ))
			push = true;
		else mPush = Utility.loadValue<bool>( pushFileName );
	}
	
	private SoundManager currentSoundManager = null;
	/// <summary>
	/// Register the scene's SoundManager here, and call disableSoundManager when it goes away, so
	/// the bgm setter has a live target.
	/// </summary>
	public SoundManager soundManager {
		set {currentSoundManager = value;}
	}
	public void disableSoundManager() {
		currentSoundManager = null;
	}
}
