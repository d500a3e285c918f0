/*
 * Covers scene changes with a full-screen darkness sprite. Awake makes it opaque and after 0.06 s
 * starts fading it out. When that fade ends, the fading flag and the scene-change flag clear and
 * the static fadeOutEndEvent fires. moveScene finds an instance; if the instance accepts the
 * request, it fades the darkness in and the tween callback starts loading the named scene
 * asynchronously, and otherwise the scene loads directly. While a fade runs, further requests are
 * absorbed and effectAllowed reports false.
 */
using UnityEngine;
using System.Collections.Generic;

public class IntroSceneTransformManager : MonoBehaviour
{
	public UISprite 			darkness;
	public SceneLoadingObject	loadingObject;
	
	float 						fadeTime;
	float 						appearAlpha;
	string 						sceneName;
	
	bool						fading;

    public static event System.Action fadeOutEndEvent;

	public bool effectAllowed
	{
		get { return !fading; }
	}

	void Awake()
	{
		fadeTime = 0.4f;
		appearAlpha = 1f;
		darkness.alpha = appearAlpha;
		darkness.transform.localPosition = Vector3.zero;
		Invoke("fadeOutDark", 0.06f);
	}

	private void fadeOutDark()
	{
		fading = true;

		// This is half of fadeTime, so 0.2 s with the 0.4 set in Awake; the fade-in in _moveScene
		// uses the same duration.
		TweenAlpha tween = TweenAlpha.Begin(darkness.gameObject, fadeTime * 0.5f, 0f);
		tween.callWhenFinished = "fadeOutEnded";
		tween.eventReceiver = gameObject;
	}

	private void fadeOutEnded()
	{
		fading = false;
		ProcessSaveManager.sharedManager.sceneWillChange = false;
		
		if (fadeOutEndEvent != null)
		{
			fadeOutEndEvent();
		}
	}

	public static void moveScene(string _name)
	{

 
		bool isSuccess = true;
		IntroSceneTransformManager instance = FindObjectOfType(typeof(IntroSceneTransformManager)) as IntroSceneTransformManager;
		if (instance == null)
		{
			isSuccess = false;
		}
		else
		{
			isSuccess = instance._moveScene(_name);
		}

		if (!isSuccess)
		{
			Application.LoadLevel(_name);
		}
         
	}

	public bool _moveScene(string _name)
	{
		if (darkness == null)
		{
			return false;
		}

		// A screen that is still dark before any transition has begun means the intro fade has not
		// finished, so the request falls back to a direct load.
		if (darkness.alpha > 0f && sceneName == null)
		{
			return false;
		}

		// Returning true makes moveScene skip its direct-load fallback, so a second request during
		// a fade is dropped.
		if (fading)
		{
			return true;
		}

		fading = true;

		this.sceneName = _name;
		this.removeAllEffect();

		// The "log" scene leaves the loading object where it is; any other target moves it to the
		// center.
		if (loadingObject != null && !_name.Equals("log"))
		{
			loadingObject.transform.localPosition = Vector3.zero;
		}

		// This stays true until a later fadeOutEnded clears it.
		ProcessSaveManager.sharedManager.sceneWillChange = true;
		darkness.gameObject.SetActive(true);
		darkness.transform.localPosition = Vector3.zero;

		TweenAlpha tween = TweenAlpha.Begin(darkness.gameObject, fadeTime * 0.5f, appearAlpha);
		tween.callWhenFinished = "fadeInEnded";
		tween.eventReceiver = gameObject;

		return true;
	}

	void fadeInEnded()
	{
		StartCoroutine("loadSceneAsync");
	}

	void removeAllEffect()
	{
		SceneEffectManager sceneEffectManager = FindObjectOfType(typeof(SceneEffectManager)) as SceneEffectManager;
		if (sceneEffectManager != null)
		{
			sceneEffectManager.destroyAllEffects();
		}
	}

	

	System.Collections.IEnumerator loadSceneAsync()
	{
		AsyncOperation loadStart = Application.LoadLevelAsync(sceneName);
		yield return loadStart;
		
		while (true)
		{
			List<GameObject> list = new List<GameObject>();
			list.Add(null);
			
			yield return null;
		}
	}
}
