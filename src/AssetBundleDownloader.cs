/*
 * Downloads one asset bundle at start when AssetBundleManager.UseAssetBundle is set, then posts an
 * AssetsBundleLoaded notification. The coroutine waits for Unity's cache to be ready, waits for
 * AssetBundleManager's download coroutine to finish, and only then notifies, with this object as
 * sender.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleDownloader : MonoBehaviour {

    public string BundleURL;

    public string AssetName;

    public int version;

	// Use this for initialization
	void Start () {
        if(AssetBundleManager.UseAssetBundle)
        StartCoroutine(DownloadAssetBundle(AssetName,BundleURL, version));
	}
   
    public IEnumerator DownloadAssetBundle(string asset, string url, int version)
    {
        // Polls once per frame until the cache can be used.
        while (!Caching.ready)
        {
            yield return null;
        }

        Debug.Log("[DownloadAssetBundle] Start downloading assets.");

        yield return StartCoroutine(AssetBundleManager.downloadAssetBundle(url, version /* This value should be changed when bundle are updated.*/));
        Debug.Log("[DownloadAssetBundle] assets are downloaded");
        
        
        Notification notification = new Notification();
        notification.message = Message.AssetsBundleLoaded;

        notification.sender = gameObject;
        NotificationCenter.Instance.PostNotification(notification, 0.1f);

        Debug.Log("[DownloadAssetBundle] Notification is sent");
    }
}//public class AssetBundleDownloader : MonoBehaviour
