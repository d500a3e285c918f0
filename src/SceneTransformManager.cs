/*
 * Covers scene changes with a full-screen darkness sprite. A departing scene fades the darkness in
 * and then loads the next level asynchronously, and the arriving scene's Awake sees
 * ProcessSaveManager's sceneWillChange flag and fades it back out. On arrival after clearing a
 * stage, or on the very first start, a story event can play first, on either a mirror panel or a
 * full-screen panel; its lines fade in one by one before a pulsing button lets the player
 * continue. The static MoveSceneWithAnimation and moveScene find the instance in the scene, and
 * fall back to a synchronous Application.LoadLevel when there is no instance or it returns false.
 * Steps are chained by Invoke and by NGUI tween callbacks that name methods as strings, so
 * renaming any of those methods breaks the chain without a compile error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

public class SceneTransformManager : MonoBehaviour {
	public UISprite darkness;
	public GameObject objectLoadingBg;
	public SceneLoadingObject loadingObject;
	
	/// <summary>
	/// Every darkness tween runs for half of this value, so with 0.4 each fade in or out lasts 0.2
	/// seconds.
	/// </summary>
	private float fadeTime;
	/// <summary>
	/// Alpha the darkness reaches when it covers the screen; Awake sets it to fully opaque.
	/// </summary>
	private float appearAlpha;

	/// <summary>
	/// Scene to load once the cover is opaque. It stays null until _moveScene or
	/// _moveSceneWithEndAnimation starts a transition, and the alpha check in _moveScene relies on
	/// that.
	/// </summary>
	private string sceneName;

	/// <summary>
	/// Set when a darkness fade starts and cleared only when a fade-out finishes. After a departing
	/// fade-in it therefore stays set, and every later move request in this scene is ignored;
	/// effectAllowed reports its inverse.
	/// </summary>
	private bool fading;
	
	public MapPlateDraggable plateForMapScene;
	public GameObject mirrorObject;
	public UI2DSprite mirrorSprite; // 거울 캐릭터
	public UI2DSprite mirrorDarkSprite; // 거울 검은배경
	public List<UILabel> labels;
	public UIButton nextButton; // 계속하기 버튼
	public UILabel nextButtonLabel;
	// 스테이지 이벤트 출력 관련
	// 이벤트 이미지를 넣을 리스트
	public List<Sprite> eventSpriteList;
	// 이벤트 출력 단계. -1일때는 이벤트 이미지만 출력됨. 0이면 첫번째 label 출력, 1이면 두번째 label 출력 ...
	private int labelIndex;
	// 맵 진입 시 읽을 TicketData
	private TicketData targetTicketData;
	// 맵 진입 시 읽을 StageEventData
	private StageEventData targetStageEventData;
	
	// for fullscreen animation
	public GameObject fullscreenObject;
	public UI2DSprite fullscreenSprite; // 거울 캐릭터
	public UI2DSprite fullscreenDarkSprite; // 거울 검은배경
	public List<UILabel> fullscreenLabels;
	public UIButton continueButton; // 계속하기 버튼
	public UILabel continueButtonLabel;
	
	/// <summary>
	/// Raised when the arrival fade-out ends, on both the mirror route and the full-screen route.
	/// </summary>
	public static event System.Action fadeOutEndEvent;
	public bool effectAllowed {
        get { return !fading; }
    }

	/// <summary>
	/// The darkness starts opaque and centered so the new scene is hidden from its first frame. The
	/// arrival path then decides which event, if any, plays before the darkness fades.
	/// </summary>
	void Awake(){
		if (mirrorObject != null) {
			mirrorObject.SetActive(false);
		}
		
		fadeTime = 0.4f;
		appearAlpha = 1.0f;
		
		darkness.alpha = appearAlpha;
		darkness.transform.localPosition = Vector3.zero;

		// Japanese and Korean both set the mirror labels to font size 22; the full-screen labels
		// are left untouched.
		if (Localization.language == "Japanese") {
			foreach(UILabel label in labels)
			{
				label.fontSize =22;
			}
		} else if (Localization.language == "Korean") {
			foreach(UILabel label in labels)
			{
				label.fontSize =22;
			}
		}
		
		// The departing scene's transition sets this flag, so this branch only runs when the scene
		// was reached through this manager; otherwise the darkness is simply switched off.
		if(ProcessSaveManager.sharedManager.sceneWillChange)
		{
			// Example: LastPlayedStageNumber 5 gives index 4 for the map data, and the stage event
			// looked up is index 5, the next stage.
			int targetEventIndex = GameDataManager.Instance.LastPlayedStageNumber - 1;

			MapData targetMapData = GameDataManager.Instance.getMapData( targetEventIndex );
			if(targetMapData != null &&
			   (GameManager.Instance.clearedStatus == EGameClearedStatus.ClearedNormal ||
			 GameManager.Instance.clearedStatus == EGameClearedStatus.ClearedBoss) &&
			   plateForMapScene != null && mirrorObject != null)
			{
                targetStageEventData = GameDataManager.Instance.getStageEventData(targetEventIndex + 1); // + 1을 한 이유는 클리어한 스테이지에서 다음 스테이지 정보를 가져오기 위해.				
                if (targetStageEventData != null && targetStageEventData.eventType == EStageEventType.EventReview)
                {
                    // Only a review event shows the mirror; any other event type, or no event,
                    // goes straight to the fade-out.
                    Invoke("showStageEventAnimation", 0.1f);
                } else
                {
                    Debug.Log("EStageEventType.EventReview -> fadeOutDark");
                    Invoke("fadeOutDark", 0.06f);
                    return;
                }
			}
			else if(GameDataManager.Instance.MaxReachedStageNumber == 0 && targetEventIndex == -1) // 시작시
			{				
				// 동일하게 Ticket이 아닌 Stage EventData를 찾아서 정의된 이미지와 대사를 출력해줌.
				targetStageEventData = GameDataManager.Instance.getStageEventData(targetEventIndex + 1);
                if (targetStageEventData != null && targetStageEventData.eventType == EStageEventType.EventAnimationStageStart)
				{
					Invoke("showStageEventFullScreenAnimation", 0.1f);
				} else
                {
                    Debug.Log("EStageEventType.EventReview -> fadeOutDark");
                    Invoke("fadeOutDark", 0.06f);
                }
			} else
			{		
				Invoke("fadeOutDark", 0.06f); // ticket정보가 없으면 아무 그림없이 fade 나옴
			}
		} 
		else
		{
			darkness.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Starts the mirror story. It readies the map plate, shows the mirror with every label and
	/// sprite transparent, and makes sure each label has a UILocalize component.
	/// targetStageEventData must be set, since imageIndex and storyKey are read from it.
	/// </summary>
	private void showStageEventAnimation()
	{
		// 당장 window 활성화
		plateForMapScene.gameReady();
		
		if(objectLoadingBg != null)
		{
			objectLoadingBg.SetActive(false);
		}
		
		// 거울 캐릭터 활성화
		mirrorObject.SetActive(true);
		
		// button은 기다렸다가 나온다.
		nextButton.gameObject.SetActive(false);
		
		// label, 캐릭터, 배경 fadein을 시킨다
		mirrorSprite.alpha = 0.0f;
		mirrorDarkSprite.alpha = 0.0f;
		foreach(UILabel label in labels)
		{
			var localize = label.gameObject.GetComponent<UILocalize>();
			if(localize == null)
			{
				label.gameObject.AddComponent<UILocalize>();
			}
			label.alpha = 0.0f;
		}
		
		// stage event data에 index가 후보 이미지 사이즈 이하일때 해당 index에 이미지를 출력
		int eventSpriteIndex = targetStageEventData.imageIndex;
		// An imageIndex at or beyond the list's count keeps whatever sprite the mirror already
		// has.
		if(eventSpriteIndex < eventSpriteList.Count)
		{
			mirrorSprite.sprite2D = eventSpriteList[eventSpriteIndex];
		}
		
		// fadein 시키고 마지막 이미지가 false가 되도록 Fadein이 끝나면 showMirrorDark를 호출
		TweenAlpha.Begin(mirrorSprite.gameObject, 0.1f, 1.0f);
		// The darkness step is scheduled by time rather than by the end of the 0.1-second tween,
		// so it starts 0.9 seconds after this call.
		Invoke("showMirrorDarkness", 0.9f);

		string moment = targetStageEventData.storyKey;
		Dictionary<string, object> sendDataAnimation = new Dictionary<string, object>();
		sendDataAnimation["story"] = moment;
		// Records which story was shown as a "story" app event with value 1, carrying the event's
		// storyKey.
		FB.LogAppEvent("story", 1.0f, sendDataAnimation);
	}

	private void showMirrorDarkness()
	{
		// Reset to -1 so the first showMirrorCharacter call plays the appear sound and then shows
		// label 0.
		labelIndex = -1;
		// Dims the backdrop to 0.4 alpha over 0.4 seconds; the tween's finish callback starts the
		// line loop.
		TweenAlpha mirrorDarkSpriteTW = TweenAlpha.Begin(mirrorDarkSprite.gameObject, 0.4f, 0.4f);
		mirrorDarkSpriteTW.callWhenFinished = "showMirrorCharacter";
		mirrorDarkSpriteTW.eventReceiver = this.gameObject;
	}

	/// <summary>
	/// Shows one story line per call and reschedules itself until the lines run out, then schedules
	/// the button. Lines come from targetTicketData when it is set, otherwise from
	/// targetStageEventData. The labels list must hold at least as many entries as there are lines.
	/// </summary>
	private void showMirrorCharacter()
	{
		if(targetTicketData == null && targetStageEventData == null)
		{
			showButtonDelay();
			return;	
		}
		
		if(labelIndex == -1)
		{
			SoundManager.playMapSceneSound(EMapSceneSound.MirrorAppear);
		}
		labelIndex++;
			
		List<string> stringList = null;
		if(targetTicketData != null)
		{
			stringList = targetTicketData.storys;
		} else if (targetStageEventData != null)
		{
			stringList = targetStageEventData.storys;
		}
			
		// Example with three lines: indexes 0, 1 and 2 are shown, and the fourth call (index 3)
		// hands over to the button.
		if(stringList.Count <= labelIndex)
		{
			showButtonDelay();
		}
		else
		{
			string labelString = stringList[labelIndex];
			
			UILabel label = labels[labelIndex];
			label.text = labelString;
			
			TweenAlpha labelTW = TweenAlpha.Begin(label.gameObject, 0.5f, 1.0f);
			labelTW.method = UITweener.Method.EaseOut;
			
			float delayTime = (labelIndex%2 == 0)? 0.5f : 1.8f;
			Invoke("showMirrorCharacter", delayTime);
		}
	}
	
	/// <summary>
	/// The button appears 1.4 seconds after the last line.
	/// </summary>
	private void showButtonDelay()
	{
		Invoke("showButton", 1.4f);
	}
	
	private void showButton()
	{
		nextButton.gameObject.SetActive(true);
		shakeNextButton();
	}
	
	/// <summary>
	/// Grows the button to scale 1.3 over 0.4 seconds. Each tween's callback starts the other one
	/// in smallerNextButtonAnimation, so the two form an endless 0.8-second pulse.
	/// </summary>
	private void shakeNextButton()
	{

		TweenScale scaleEffect = TweenScale.Begin(nextButton.gameObject, 0.4f, new Vector3(1.3f,1.3f,1f));
		scaleEffect.method = UITweener.Method.EaseOut;
		scaleEffect.callWhenFinished = "smallerNextButtonAnimation";
		scaleEffect.eventReceiver = this.gameObject;
	}
	
	private void smallerNextButtonAnimation()
	{
		TweenScale scaleEffect = TweenScale.Begin(nextButton.gameObject, 0.4f, new Vector3(1f,1f,1f));
		scaleEffect.method = UITweener.Method.EaseIn;
		scaleEffect.callWhenFinished = "shakeNextButton";
		scaleEffect.eventReceiver = this.gameObject;
	}

	/// <summary>
	/// Bound to the next button; all mirror parts begin fading out 0.2 seconds after the click.
	/// </summary>
	public void nextButtonClicked()
	{
		Invoke("fadeOutAllMirror", 0.2f);
	}
	
	/// <summary>
	/// Fades the sprite, labels, button label and backdrop together over 0.4 seconds. Only the
	/// sprite's tween carries the callback, and that callback lifts the darkness.
	/// </summary>
	private void fadeOutAllMirror()
	{
		float duration = 0.4f;
		TweenAlpha mirrorSpriteTW = TweenAlpha.Begin(mirrorSprite.gameObject, duration, 0.0f);
		mirrorSpriteTW.eventReceiver = this.gameObject;
		mirrorSpriteTW.callWhenFinished = "fadeOutDark";
		
		foreach(UILabel label in labels)
		{
			TweenAlpha.Begin(label.gameObject, duration, 0.0f);
		}
		
		TweenAlpha.Begin(nextButtonLabel.gameObject, duration, 0.0f);
		
		TweenAlpha.Begin(mirrorDarkSprite.gameObject, duration, 0.0f);
	}
	
	/// <summary>
	/// Lifts the cover over 0.2 seconds. Awake calls this directly when there is no event, and the
	/// mirror route calls it after its parts have faded.
	/// </summary>
	private void fadeOutDark()
	{
		fading = true;
		
		TweenAlpha darknessTW = TweenAlpha.Begin(darkness.gameObject, fadeTime*0.5f, 0);
		darknessTW.callWhenFinished = "fadeOutEnded";
		darknessTW.eventReceiver = this.gameObject;
	}
	
	/// <summary>
	/// Closes the arrival: clears fading and sceneWillChange and notifies listeners. If the mirror
	/// was shown, it also hides the mirror and calls the plate's movingToNextStart.
	/// </summary>
	private void fadeOutEnded()
	{
		fading = false;
		
		ProcessSaveManager.sharedManager.sceneWillChange = false;
		
		if (SceneTransformManager.fadeOutEndEvent != null) {
			SceneTransformManager.fadeOutEndEvent();
		}
		
		if(mirrorObject != null && mirrorObject.activeSelf)
		{
			mirrorObject.SetActive(false);
            plateForMapScene.movingToNextStart();
        }
	}

	/// <summary>
	/// Tries the instance found in the scene; with no instance, or when the instance returns false,
	/// the level loads at once without any fade. A true result means the instance has taken over,
	/// including when it ignored the call because a fade was already running.
	/// </summary>
	static public void MoveSceneWithAnimation(string _name, int _stageIndex)
	{
		bool result = true;
		
		SceneTransformManager manager = FindObjectOfType(typeof(SceneTransformManager)) as SceneTransformManager;

		if (manager == null) {
			result = false;
		} else
			result = manager._moveSceneWithAnimation(_name, _stageIndex);
		
		if (!result) {
			Application.LoadLevel (_name);
		}
	}
	
	/// <summary>
	/// Same fallback as MoveSceneWithAnimation, but without looking for a stage event.
	/// </summary>
	static public void moveScene(string _name)
	{
		bool result = true;
		
		SceneTransformManager manager = FindObjectOfType(typeof(SceneTransformManager)) as SceneTransformManager;
		
		if (manager == null) {
			result = false;
		} else
			result = manager._moveScene(_name);
		
		if (!result) {
			Application.LoadLevel (_name);
		}
	}

	/// <summary>
	/// Returns true when it has started, or already owns, a transition, and false when the caller
	/// should load directly. On success it fades the darkness up to appearAlpha, and the tween's
	/// callback then starts the asynchronous load of _name.
	/// </summary>
	public bool _moveScene(string _name) {
		if (darkness == null)
			return false;
		
		// A cover still visible before any transition has begun means the arrival fade has not
		// finished, so the caller loads synchronously instead.
		if (darkness.alpha > 0 && sceneName == null)
			return false;
		
		// A transition already under way swallows the request but still reports true, so the
		// static callers do not load a second time.
		if (fading)
			return true;
		
		fading = true;
		
		sceneName = _name;
		
		removeAllEffect();
		
		// The loading object is moved on screen for every scene except the literal "log".
		if (loadingObject != null)
		if (!_name.Equals("log"))
			loadingObject.transform.localPosition = Vector3.zero;
		
		// Tells the next scene's Awake to run its arrival sequence.
		ProcessSaveManager.sharedManager.sceneWillChange = true;
		
		darkness.transform.localPosition = Vector3.zero;
		
		TweenAlpha darknessTW = TweenAlpha.Begin(darkness.gameObject, fadeTime*0.5f, appearAlpha);
		darknessTW.callWhenFinished = "fadeInEnded";
		darknessTW.eventReceiver = this.gameObject;
		
		return true;
	}

	/// <summary>
	/// Same as _moveScene without the check for a visible cover with no scene name. This lets the
	/// continue button leave while the cover raised for the full-screen event is still opaque and
	/// no scene name has been set.
	/// </summary>
	public bool _moveSceneWithEndAnimation(string _name) {
		if (darkness == null)
			return false;

		if (fading)
			return true;
		
		fading = true;
		
		sceneName = _name;
		
		removeAllEffect();
		
		if (loadingObject != null)
			if (!_name.Equals("log"))
				loadingObject.transform.localPosition = Vector3.zero;
		
		ProcessSaveManager.sharedManager.sceneWillChange = true;
		
		darkness.transform.localPosition = Vector3.zero;
		
		TweenAlpha darknessTW = TweenAlpha.Begin(darkness.gameObject, fadeTime*0.5f, appearAlpha);
		darknessTW.callWhenFinished = "fadeInEnded";
		darknessTW.eventReceiver = this.gameObject;
		
		return true;
	}

	/// <summary>
	/// When the stage has a stage-start event, this plays the full-screen event in the current
	/// scene, raises the darkness without a load callback, and returns true. The load happens later
	/// from continueButtonClicked, into the "game" scene rather than _name. Any other event type,
	/// or no event, becomes a plain _moveScene.
	/// </summary>
	public bool _moveSceneWithAnimation(string _name, int _stageIndex) {
		
		targetStageEventData = GameDataManager.Instance.getStageEventData( _stageIndex );
		if (targetStageEventData != null) {
			if (EStageEventType.EventAnimationStageStart == targetStageEventData.eventType)
			{
				Invoke("showStageEventFullScreenAnimation", 0.1f);

				darkness.transform.localPosition = Vector3.zero;
				TweenAlpha.Begin(darkness.gameObject, fadeTime*0.5f, appearAlpha);
			} else
			{
				return _moveScene(_name);
			}
		} else {
			return _moveScene(_name);
		}
		
		return true;
	}

	/// <summary>
	/// Runs only once the darkness is fully opaque, so the load never starts while the scene is
	/// visible.
	/// </summary>
	private void fadeInEnded()
	{
		StartCoroutine("loadSceneAsync");
	}
	
	/// <summary>
	/// Clears the effects held by any SceneEffectManager before the cover comes up.
	/// </summary>
	private void removeAllEffect()
	{
		SceneEffectManager manager = FindObjectOfType(typeof(SceneEffectManager)) as SceneEffectManager;
		
		if (manager != null) {
			manager.destroyAllEffects();
		}
	}
	
	/// <summary>
	/// Loads sceneName in the background; the static callers never wait on it.
	/// </summary>
	IEnumerator loadSceneAsync() {
		AsyncOperation loadStart = Application.LoadLevelAsync(sceneName);
		yield return loadStart;
		
		while(true)
		{
			List<GameObject> targetObjects = new List<GameObject>();
			targetObjects.Add( null );
			yield return null;
		}
	}
	
	
	// StageEventData를 이용해서 풀스크린 스테이지 이벤트 출력
	private void showStageEventFullScreenAnimation()
	{
		// 당장 window 활성화
		plateForMapScene.gameReady();
		
		if(objectLoadingBg != null)
		{
			objectLoadingBg.SetActive(false);
		}
		
		// 거울 캐릭터 비활성화
		mirrorObject.SetActive(false);
		// The full-screen panel replaces the mirror, which is hidden. Its sprite and labels start
		// transparent, as on the mirror route.
		fullscreenObject.SetActive(true);
		
		// button은 기다렸다가 나온다.
		continueButton.gameObject.SetActive(false);
		
		// label, 캐릭터, 배경 fadein을 시킨다
		fullscreenSprite.alpha = 0.0f;
		fullscreenDarkSprite.alpha = 0.0f;
		foreach(UILabel label in fullscreenLabels)
		{
			var localize = label.gameObject.GetComponent<UILocalize>();
			if(localize == null)
			{
				label.gameObject.AddComponent<UILocalize>();
			}
			label.alpha = 0.0f;
		}
		
		// stage event data에 index가 후보 이미지 사이즈 이하일때 해당 index에 이미지를 출력
		int eventSpriteIndex = targetStageEventData.imageIndex;
		if(eventSpriteIndex < eventSpriteList.Count)
		{
			fullscreenSprite.sprite2D = eventSpriteList[eventSpriteIndex];
		}
		
		// fadein 시키고 Fadein이 끝나면 showFullscreenDarkness를 호출
		TweenAlpha.Begin(fullscreenObject.gameObject, 0.5f, 1.0f);
		Invoke("showFullscreenDarkness", 0.9f);

		string moment = targetStageEventData.storyKey;
		Dictionary<string, object> sendData = new Dictionary<string, object>();
		sendData["story"] = moment;
		FB.LogAppEvent("story", 1.0f, sendData);
	}


	// 풀스크린 검은 배경 페이드
	private void showFullscreenDarkness()
	{
		labelIndex = -1;
		TweenAlpha fullscreenDarkSpriteTW = TweenAlpha.Begin(fullscreenDarkSprite.gameObject, 0.4f, 0.4f);
		fullscreenDarkSpriteTW.callWhenFinished = "showFullscreenCharacter";
		fullscreenDarkSpriteTW.eventReceiver = this.gameObject;
	}
	

	// 검은배경 페이드 후 딜레이
	private void showFullscreenCharacter()
	{
		// Same line-by-line loop as showMirrorCharacter, but it reads only targetStageEventData
		// and writes into fullscreenLabels, which needs one entry per line.
		if(targetStageEventData == null)
		{
			showContinueButtonDelay();
			return;	
		}
		
		if(labelIndex == -1)
		{
			SoundManager.playMapSceneSound(EMapSceneSound.MirrorAppear);
		}
		labelIndex++;
			
		List<string> stringList = null;
		if(targetStageEventData != null)
		{
			stringList = targetStageEventData.storys;
		}
			
		if(stringList.Count <= labelIndex)
		{
			showContinueButtonDelay();
		}
		else
		{
			string labelString = stringList[labelIndex];
			
			UILabel label = fullscreenLabels[labelIndex];
			label.text = labelString;
			
			TweenAlpha labelTW = TweenAlpha.Begin(label.gameObject, 0.5f, 1.0f);
			labelTW.method = UITweener.Method.EaseOut;
			
			float delayTime = (labelIndex%2 == 0)? 0.5f : 1.8f;
			Invoke("showFullscreenCharacter", delayTime);
		}
	}
	
	private void showContinueButtonDelay()
	{
		// The continue button waits 1.0 second, compared with 1.4 seconds for the mirror's button.
		Invoke("showContinueButton", 1.0f);
	}
	
	private void showContinueButton()
	{
		continueButton.gameObject.SetActive(true);
		shakeContinueButton();
	}
	
	private void shakeContinueButton()
	{		
		// Pulses the button between scale 1.3 and 1 every 0.8 seconds, alternating with
		// smallerContinueButtonAnimation.
		TweenScale scaleEffect = TweenScale.Begin(continueButton.gameObject, 0.4f, new Vector3(1.3f,1.3f,1f));
		scaleEffect.method = UITweener.Method.EaseOut;
		scaleEffect.callWhenFinished = "smallerContinueButtonAnimation";
		scaleEffect.eventReceiver = this.gameObject;
	}
	
	private void smallerContinueButtonAnimation()
	{
		TweenScale scaleEffect = TweenScale.Begin(continueButton.gameObject, 0.4f, new Vector3(1f,1f,1f));
		scaleEffect.method = UITweener.Method.EaseIn;
		scaleEffect.callWhenFinished = "shakeContinueButton";
		scaleEffect.eventReceiver = this.gameObject;
	}

	public void continueButtonClicked()
	{
		SoundManager.playPopupDownSound();
		// A stage-start event leaves for the "game" scene unless this is the first start, where
		// the panel fades out in place. Every other case also fades out in place.
		if(targetStageEventData != null)
		{
			if( targetStageEventData.eventType == EStageEventType.EventAnimationStageStart)
			{
				// Example: LastPlayedStageNumber 0 gives -1, which is the first-start case that
				// Awake also handles.
				int targetEventIndex = GameDataManager.Instance.LastPlayedStageNumber - 1;

				if( targetEventIndex == -1 )
					Invoke("fadeOutAllFullscreen", 0.1f);
				else
					_moveSceneWithEndAnimation("game");
			}
			else
			{
				Invoke("fadeOutAllFullscreen", 0.1f);
			}
		} else
			Invoke("fadeOutAllFullscreen", 0.1f);
	}
	
	private void fadeOutAllFullscreen()
	{
		float duration = 0.4f;
		// Only the panel's tween carries the callback that lifts the darkness; the button label
		// fades alongside it.
		TweenAlpha fullscreenSpriteTW = TweenAlpha.Begin(fullscreenObject.gameObject, duration, 0.0f);
		fullscreenSpriteTW.eventReceiver = this.gameObject;
		fullscreenSpriteTW.callWhenFinished = "fadeOutFullscreenDark";
		
		foreach(UILabel label in fullscreenLabels)
		{
			TweenAlpha.Begin(label.gameObject, duration, 0.0f);
		}
		
		TweenAlpha.Begin(continueButtonLabel.gameObject, duration, 0.0f);
	}
	
	private void fadeOutFullscreenDark()
	{
		fading = true;
		
		// Lifts the cover over 0.2 seconds, like fadeOutDark, but finishes in
		// EndFadeOutFullScreen.
		TweenAlpha darknessTW = TweenAlpha.Begin(darkness.gameObject, fadeTime*0.5f, 0);
		darknessTW.callWhenFinished = "EndFadeOutFullScreen";
		darknessTW.eventReceiver = this.gameObject;
	}
	
	private void EndFadeOutFullScreen()
	{
		fading = false;
		
		ProcessSaveManager.sharedManager.sceneWillChange = false;
		
		if (SceneTransformManager.fadeOutEndEvent != null) {
			SceneTransformManager.fadeOutEndEvent();
		}
		
		// Unlike the mirror route, the plate resumes through gameResume instead of
		// movingToNextStart.
		if(fullscreenObject != null && fullscreenObject.activeSelf)
		{
			fullscreenObject.SetActive(false);
			plateForMapScene.gameResume();
		}
	}
}
