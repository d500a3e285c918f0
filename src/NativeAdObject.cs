/*
 * Shows a native ad inside an NGUI widget that stays transparent until the ad's cover image has
 * downloaded. Each time the object is enabled, a new NativeAd is built with the Android unit id,
 * its callbacks are wired, and it is loaded; disabling the object disposes it. When loading
 * succeeds, the title and call-to-action text are filled in and the icon and cover are fetched
 * through the web texture cache. The cover download is what fades the widget in.
 */
using UnityEngine;


using AudienceNetwork;
using AudienceNetwork.Utility;

public class NativeAdObject : MonoBehaviour
{
	public GameObject nativeAdObject;

	private NativeAd nativeAd;
	public UIButton nativeAdCallToAction;
	public UITexture nativeAdIconTexture;
	public UITexture nativeAdCoverImageTexture;
	public UILabel nativeAdCallToActionText;
	public UILabel nativeAdTitleLabel;
	public UILabel nativeAdSponsoredLabel;

	public string AdUnitIdIos;
	public string AdUnitIdAndroid;
	void Awake(){
	}
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	void OnEnable(){
 		// The widget is hidden until a cover image arrives, so nothing shows while the ad loads or
 		// after it fails.
 		UIWidget widget = nativeAdObject.GetComponent<UIWidget>();
			if(widget != null ){
				widget.alpha = 0.0f;
			}
		ConfigureNativeAd();
		this.nativeAd.LoadAd();
	}
	void OnDisable() {
        this.nativeAd.Dispose();
	}

	public void ConfigureNativeAd() {
		var nativeAd = new NativeAd(AdUnitIdAndroid);

		this.nativeAd = nativeAd;

		var camera= GameObject.FindObjectOfType<Camera>();
		
		// Impressions and clicks are tied to this object and the call-to-action button, using the
		// first Camera found in the scene.
		nativeAd.RegisterGameObjectWithUIButtonForImpression(this.gameObject, new UIButton[]{nativeAdCallToAction}, camera);

		nativeAd.NativeAdDidLoad = delegate() {

			Debug.Log("Native ad loaded.");
			Debug.Log("Loading images...");

			// Download and set icon and cover images.
			SetNativeAdIcon(nativeAd.IconImageURL);
			SetNativeAdCoverImage(nativeAd.CoverImageURL);

			// Set other native ad information.
			nativeAdTitleLabel.text = nativeAd.Title;
			nativeAdCallToActionText.text = nativeAd.CallToAction;

		};

		nativeAd.NativeAdDidFailWithError = delegate(string error) {
			Debug.Log("Native ad failed to load with error: " + error);

			UIWidget widget = nativeAdObject.GetComponent<UIWidget>();
			if(widget != null ){
				widget.alpha = 0.0f;
			}
		};

		nativeAd.NativeAdWillLogImpression = delegate() {
			Debug.Log("Native ad logged impression.");
		};

		nativeAd.NativeAdDidClick = delegate() {
			Debug.Log("Native ad clicked.");
		};
	}

	public void SetNativeAdIcon(string uri) {
		if (!string.IsNullOrEmpty(uri))
		{
			SceneSingleton<WebTextureCacheManager>.Instance.getTexture(uri, new WebTextureCacheCallback(OnDownloadNativeAdIcon));
		}
	}

	public void SetNativeAdCoverImage(string uri) {
		if (!string.IsNullOrEmpty(uri))
		{
			SceneSingleton<WebTextureCacheManager>.Instance.getTexture(uri, new WebTextureCacheCallback(OnDownloadNativeAdCeoverImage));
		}
	}
	protected void OnDownloadNativeAdIcon(Texture2D texture) {
		this.nativeAdIconTexture.mainTexture = texture;
	}
	/// <summary>
	/// Because the fade-in happens only here, an ad without a cover URL never becomes visible.
	/// </summary>
	protected void OnDownloadNativeAdCeoverImage(Texture2D texture) {
		this.nativeAdCoverImageTexture.mainTexture = texture;

		TweenAlpha.Begin(nativeAdObject, 0.3f, 1);
	}

	public void OnNativeAdClickAdChoice(){
 		  string url = "https://m.facebook.com/ads/ad_choices";
  
        Application.OpenURL(url);
	}
}
