/*
 * Plays a timed story sequence over a darkened screen. The event image fades in, a dark overlay
 * rises, and the event's story lines fade in one at a time. A pulsing next button then appears,
 * and clicking it fades everything out and deactivates the panel. Each step starts the next
 * through Invoke or a tween's callWhenFinished, and both name the next method as a string sent to
 * this object, so renaming a step method breaks the chain. labelIndex and targetStageEventData
 * carry the state from step to step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MirrorStoryPanel : MonoBehaviour
{
	/// <summary>
	/// Only half of this is used when the darkness fades out, which is 0.2 s at the default.
	/// </summary>
	private float fadeTime;
	private float appearAlpha;
	private bool fading;

	public UISprite darkness;
	public GameObject mirrorObject;
	public UI2DSprite mirrorSprite;
	public UI2DSprite mirrorDarkSprite;
	public List<UILabel> labels;
	public UIButton nextButton;
	public UILabel nextButtonLabel;

	private int labelIndex;

	private StageEventData targetStageEventData;

	void Awake(){
		if( mirrorObject != null ){
			mirrorObject.SetActive(false);
		}
		fadeTime = 0.4f;
		appearAlpha = 1.0f;

		if( Localization.language == "Japanese" ) {
			foreach( UILabel label in labels){
				label.fontSize = 22;
			}
		} else if( Localization.language == "Korean" ) {
			foreach( UILabel label in labels){
				label.fontSize = 22;
			}
		}
	}

	/// <summary>
	/// A null event does nothing; otherwise the darkness goes fully opaque and the image step
	/// starts 0.1 s later.
	/// </summary>
	public void ShowMirrorStory(StageEventData stageEventData){
		targetStageEventData = stageEventData;
		if( targetStageEventData != null ){
			darkness.alpha = appearAlpha;
			Invoke("showStageEventAnimation", 0.1f);
		}
	}

	private void showStageEventAnimation(){
		mirrorObject.SetActive(true);
		nextButton.gameObject.SetActive(false);

		mirrorSprite.alpha = 0;
		mirrorDarkSprite.alpha = 0.0f;
		foreach (UILabel label in labels) {
			UILocalize localize = label.gameObject.GetComponent<UILocalize>();
			if (localize == null) {
				label.gameObject.AddComponent<UILocalize>();
			}

			label.alpha = 0;
		}

		var eventSpriteIndex = targetStageEventData.imageIndex;
		// An imageIndex past the end of the shared sprite list keeps whatever sprite was already
		// set.
		if( eventSpriteIndex < SceneSingleton<SceneTransformManager>.Instance.eventSpriteList.Count) {
			mirrorSprite.sprite2D = SceneSingleton<SceneTransformManager>.Instance.eventSpriteList[eventSpriteIndex];
		}

		TweenAlpha.Begin(mirrorSprite.gameObject, 0.1f, 1.0f);
		Invoke("showMirrorDarkness", 0.9f);

	}

	void showMirrorDarkness(){
		// Starting at -1 lets the first showMirrorCharacter call play the appear sound and then
		// advance to label 0.
		labelIndex = -1;
		TweenAlpha tweenAlpha = TweenAlpha.Begin(mirrorDarkSprite.gameObject, 0.4f, 0.4f);
		tweenAlpha.callWhenFinished = "showMirrorCharacter";
		tweenAlpha.eventReceiver = gameObject;
	}

	void showMirrorCharacter(){
		if( targetStageEventData == null ) {
			showButtonDelay();
			return;
		}

		if (labelIndex == -1) {
			SoundManager.playMapSceneSound(EMapSceneSound.MirrorAppear);
		}
		labelIndex ++;
		List<string> storys = null;
		
		storys = targetStageEventData.storys;

		if( storys.Count <= labelIndex) {
			showButtonDelay();
		} else {
			var text = storys[labelIndex];
			var label = labels[labelIndex];

			label.text = text;
			TweenAlpha tweenAlpha = TweenAlpha.Begin(label.gameObject, 0.5f, 1);
			tweenAlpha.method = UITweener.Method.EaseOut;
			bool bSlow = labelIndex%2 == 0;
			float delay = bSlow ? 0.5f : 1.8f;
			Invoke("showMirrorCharacter", delay);
		}
	}

	void showButtonDelay(){
		Invoke("showButton", 1.4f);
	}
	
	void showButton(){
		nextButton.gameObject.SetActive(true);

		TweenAlpha tweenAlpha = TweenAlpha.Begin(nextButtonLabel.gameObject, 0.5f, 1);
		tweenAlpha.method = UITweener.Method.EaseOut;
		shakeNextButton();
	}

	/// <summary>
	/// This method and smallerNextButtonAnimation start each other when they finish, scaling the
	/// button between 1.3 and 1 for as long as the tweens run.
	/// </summary>
	void shakeNextButton () {

		TweenScale tween = TweenScale.Begin(nextButton.gameObject, 0.4f, new Vector3(1.3f, 1.3f, 1f));
		tween.method = UITweener.Method.EaseOut;
		tween.callWhenFinished = "smallerNextButtonAnimation";
		tween.eventReceiver = this.gameObject;
	}

	void smallerNextButtonAnimation() {
		TweenScale tween = TweenScale.Begin(nextButton.gameObject, 0.4f, Vector3.one);
		tween.method = UITweener.Method.EaseIn;
		tween.callWhenFinished = "shakeNextButton";
		tween.eventReceiver = this.gameObject;
	}

	public void nextButtonClicked(){
		Invoke("fadeOutAllMirror", 0.2f);
	}

	void fadeOutAllMirror(){
		float delay = 0.4f;
		// Only this tween carries a callback, so the darkness starts fading once the 0.4 s sprite
		// fade ends.
		TweenAlpha tweenAlpha = TweenAlpha.Begin(mirrorSprite.gameObject, delay, 0);
		tweenAlpha.eventReceiver = gameObject;
		tweenAlpha.callWhenFinished = "fadeOutDark";
		foreach (UILabel label in labels) {
			TweenAlpha.Begin(label.gameObject, delay, 0);
		}
		TweenAlpha.Begin(nextButtonLabel.gameObject, delay, 0);
		TweenAlpha.Begin(mirrorDarkSprite.gameObject, delay, 0);
	}

	void fadeOutDark(){
		fading = true;
		TweenAlpha tweenAlpha = TweenAlpha.Begin(darkness.gameObject, fadeTime * 0.5f, 0);
		tweenAlpha.callWhenFinished = "fadeOutEnded";
		tweenAlpha.eventReceiver = gameObject;
	}

	void fadeOutEnded(){
		fading = false;
		if (mirrorObject != null && mirrorObject.activeSelf) {
			mirrorObject.SetActive(false);
		}
		gameObject.SetActive(false);
	}
}
