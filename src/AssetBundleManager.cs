using UnityEngine;
using System.Collections;

/// <summary>
/// Asset bundles are off in this build: every asset comes with the game, so the intro does not wait
/// for a bundle. downloadAssetBundle fetches a bundle's file for the given version when they are on.
/// </summary>
public class AssetBundleManager
{
	public static bool UseAssetBundle = false;
	
	public static IEnumerator downloadAssetBundle(string _url, int _version) {
		CGLog.Normal("ASSET BUNDLE DOWNLOAD: " + _url + " / version " + _version);
		
		WWW www = new WWW(_url);
		yield return www;
		
		if(!string.IsNullOrEmpty(www.error)) {
			CGLog.Error("ASSET BUNDLE DOWNLOAD FAILED: " + _url + " / " + www.error);
		}
		else {
			CGLog.Normal("ASSET BUNDLE DOWNLOADED: " + _url + " / " + www.bytes.Length + " bytes");
		}
	}
}
