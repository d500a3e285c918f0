using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads pictures from the web (profile photos, ad images) and keeps each by its URL for the rest
/// of the run, across scene loads. A URL asked for while it is still loading is loaded once and
/// every caller is answered. A failed load answers nobody and is tried again on the next request.
/// </summary>
public class WebTextureCacheManager : SceneSingleton<WebTextureCacheManager>
{
	private Dictionary<string, Texture2D> textureCache = new Dictionary<string, Texture2D>();
	private Dictionary<string, List<WebTextureCacheCallback>> loadingCallbacks = new Dictionary<string, List<WebTextureCacheCallback>>();
	
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	
	public void getTexture(string _url, WebTextureCacheCallback _callback) {
		Texture2D cached;
		if(textureCache.TryGetValue(_url, out cached) && cached != null) {
			_callback(cached);
			return;
		}
		
		List<WebTextureCacheCallback> callbacks;
		if(loadingCallbacks.TryGetValue(_url, out callbacks)) {
			callbacks.Add(_callback);
			return;
		}
		
		callbacks = new List<WebTextureCacheCallback>();
		callbacks.Add(_callback);
		loadingCallbacks.Add(_url, callbacks);
		StartCoroutine(loadTexture(_url));
	}
	
	private IEnumerator loadTexture(string _url) {
		WWW www = new WWW(_url);
		yield return www;
		
		List<WebTextureCacheCallback> callbacks = loadingCallbacks[_url];
		loadingCallbacks.Remove(_url);
		
		if(!string.IsNullOrEmpty(www.error) || www.texture == null) {
			CGLog.Warning("WebTextureCacheManager: cannot load " + _url + " / " + www.error);
			yield break;
		}
		
		Texture2D texture = www.texture;
		textureCache[_url] = texture;
		
		// Callers destroyed while the picture was loading (a closed popup's cells) are skipped.
		foreach(WebTextureCacheCallback callback in callbacks) {
			if(callback.Target is Object && (Object)callback.Target == null) {
				continue;
			}
			callback(texture);
		}
	}
}
