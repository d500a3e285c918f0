/*
 * Plays game-scene effects and music by using enum values as indices into the inspector-filled
 * sfxList and bgmList, so each enum's order has to line up with its array. Effect playback is
 * gated by the sfx option and, when the filter flag is set, by an approved list built in
 * initSoundManager. sfxCount rises for each effect the base class accepts and falls in sfxEnded.
 * Block-match sounds pick one of the consecutive clips starting at BlockMatched, chosen by combo
 * phase.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSceneSound : SoundManager
{
	#region SINGLETON
	private static GameSceneSound __instance;
	public static GameSceneSound Instance 
	{
		get {
			if (__instance == null)
			{
				__instance = FindObjectOfType<GameSceneSound>(); 
			}
			return __instance;
		}
	}
	#endregion

	#region Data
	public AudioClip[] sfxList;
	public AudioClip[] bgmList;

	/// <summary>
	/// Effects currently playing: incremented only when soundCanPlay accepts a clip and decremented
	/// in sfxEnded.
	/// </summary>
	int sfxCount;

	/// <summary>
	/// Approved set used when onlyObrivikSoundPlay is on; any sound not listed is skipped.
	/// </summary>
	List<EGameSceneSound> obrivikMadeSoundList;
	public bool onlyObrivikSoundPlay;
	#endregion

	#region LogicPart
	protected override void initSoundManager() {
		// Base initialization runs first, then the approved list is rebuilt from scratch;
		// obrivikAllowed reads this list whenever the filter flag is on.
		base.initSoundManager();

		obrivikMadeSoundList = new List<EGameSceneSound>();
		obrivikMadeSoundList.Add(EGameSceneSound.BlockTouch);
		obrivikMadeSoundList.Add(EGameSceneSound.BlockMatched);
		obrivikMadeSoundList.Add(EGameSceneSound.GetStar);
		obrivikMadeSoundList.Add(EGameSceneSound.ResultStarAppear);
		obrivikMadeSoundList.Add(EGameSceneSound.BossMagic);
		obrivikMadeSoundList.Add(EGameSceneSound.AimNormal);
		obrivikMadeSoundList.Add(EGameSceneSound.AimCombo);
		obrivikMadeSoundList.Add(EGameSceneSound.PopupAppear);
		obrivikMadeSoundList.Add(EGameSceneSound.M4Shoot);
		obrivikMadeSoundList.Add(EGameSceneSound.M5Shoot);
		obrivikMadeSoundList.Add(EGameSceneSound.M6Shoot_1st);
		obrivikMadeSoundList.Add(EGameSceneSound.M6Shoot_2nd);
		obrivikMadeSoundList.Add(EGameSceneSound.CreateM4);
		obrivikMadeSoundList.Add(EGameSceneSound.CreateM5);
		obrivikMadeSoundList.Add(EGameSceneSound.CreateM6);
		obrivikMadeSoundList.Add(EGameSceneSound.BlockDrop);
		obrivikMadeSoundList.Add(EGameSceneSound.TutorialPopupAppear);
		obrivikMadeSoundList.Add(EGameSceneSound.CoinCollection);
		obrivikMadeSoundList.Add(EGameSceneSound.HelpDwarf);
		obrivikMadeSoundList.Add(EGameSceneSound.FreeDwarf);
		obrivikMadeSoundList.Add(EGameSceneSound.CommonButtonClick);
		obrivikMadeSoundList.Add(EGameSceneSound.SettingButtonClick);
		obrivikMadeSoundList.Add(EGameSceneSound.ResultFail);
		obrivikMadeSoundList.Add(EGameSceneSound.ResultSuccess);
		obrivikMadeSoundList.Add(EGameSceneSound.GoalComplete);
		obrivikMadeSoundList.Add(EGameSceneSound.ExplosiveAppear);
		obrivikMadeSoundList.Add(EGameSceneSound.ExplosiveShoot);
		obrivikMadeSoundList.Add(EGameSceneSound.Shuffle);
		obrivikMadeSoundList.Add(EGameSceneSound.BossHandAppear);
		obrivikMadeSoundList.Add(EGameSceneSound.DecayEffect);
		obrivikMadeSoundList.Add(EGameSceneSound.PartyTime);
		obrivikMadeSoundList.Add(EGameSceneSound.BarAppear);
	}

	/// <summary>
	/// Always true while the filter is off, so the list is only consulted when onlyObrivikSoundPlay
	/// is set.
	/// </summary>
	bool obrivikAllowed(EGameSceneSound _s) {
		if (!onlyObrivikSoundPlay) {
			return true;
		}

		return (obrivikMadeSoundList.Contains(_s));
	}

	bool multipleSFXAllowed(EGameSceneSound _s) {
		return (sfxCount < 2 || true);
	}

	float volume(EGameSceneSound _s) {
		return 1f;
	}
	#endregion

	public void playSound(EGameSceneSound _s) {
		// Checks run in order (sfx option, concurrency, filter), and a sound rejected by any of
		// them leaves sfxCount unchanged.
		if (!OptionManager.sharedManager.sfx) {
			return;
		}

		if (!multipleSFXAllowed(_s)) {
			return;
		}

		if (!obrivikAllowed(_s)) {
			return;
		}

		// The enum's integer value is the array index, so an enum value of 5 plays sfxList[5] and
		// a value past the array's end throws.
		int index = (int)_s;
		AudioClip clip = sfxList[index];
		bool loop = false;

		// Counting only accepted clips keeps sfxCount balanced against the sfxEnded calls.
		if (soundCanPlay(clip, volume(_s), loop)) {
			sfxCount ++;
		}
	}

	public void stopSound(EGameSceneSound _s) {
		// Stopping checks only the sfx option; the approved-list filter is not applied here.
		if (!OptionManager.sharedManager.sfx) {
			return;
		}

		int index = (int)_s;
		AudioClip clip = sfxList[index];
		stopLoopSFX(clip);
	}

	protected override void sfxEnded() {
		sfxCount --;
	}

	public void playBlockMatchSound(int _phaseCount) {
		if (!OptionManager.sharedManager.sfx) {
			return;
		}

		// The filter is checked against BlockMatched alone, whichever phase clip is chosen.
		if (!obrivikAllowed(EGameSceneSound.BlockMatched)) {
			return;
		}

		// Phase n plays the nth clip from BlockMatched, with phases above 8 clamped to 8: phase 3
		// gives BlockMatched + 2 and phase 12 gives BlockMatched + 7, so eight block-match clips
		// sit consecutively in sfxList.
		int sndIndex = 0;
		int maxPhase = 8;
		if (_phaseCount > maxPhase) {
			_phaseCount = maxPhase;
		}
		sndIndex = _phaseCount - 1;
		
		int index = (int)EGameSceneSound.BlockMatched + sndIndex;
		AudioClip clip = sfxList[index];
		if (soundCanPlay(clip, volume(EGameSceneSound.BlockMatched), false)) {
			sfxCount ++;
		}
	}

	public void setDefaultBGM(EGameSceneBGM _b) {
		// Only records the clip; nothing plays until playDefaultBGM is called.
		storedBGM = bgmList[(int)_b];
	}

	public void playDefaultBGM() {
		playBGM(storedBGM);
	}

	public void playBGM(EGameSceneBGM _b) {
		int index = (int)_b;
		// Resolves the enum to a clip and hands it to the clip-based overload.
		AudioClip clip = bgmList[index];
		playBGM(clip);
	}
}
