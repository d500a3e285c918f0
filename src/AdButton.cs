/*
 * Shows a button whose label tells whether a video ad is ready for the reward tied to this
 * button's position, and opens an ad popup when it is clicked. Start subscribes to
 * availability-change notifications, loads the reward data for the position, then sets the label.
 * Each availability notification runs the label check again. A click spawns a popup only while the
 * ad is available, and hands the popup the same reward data.
 */
using UnityEngine;

public class AdButton : MonoBehaviour {
		
	public AdPopup adPopupSample;
	public UILabel labelButton;
	public UILabel labelReward;
	
	
	/// <summary>
	/// Left at Invalid, no reward data is loaded, so the labels keep their defaults and clicks do
	/// nothing.
	/// </summary>
	public EAdButtonPosition eAdButtonPosition = EAdButtonPosition.Invalid;
	/// <summary>
	/// Null until initAdRewardData finds an entry for this position; the status check and the click
	/// handler both return early while it is null.
	/// </summary>
	private AdRewardData adRewardData;
	
	public AdRewardData getAdRewardData()
	{
		return adRewardData;
	}
	
	void Start () {
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnADAvailableStautsChanged, Message.ADAvailableStautsChanged);
		// Must run before checkAdAvailableStatus, which returns at once while adRewardData is
		// still null.
		initAdRewardData();
		checkAdAvailableStatus();
	}
	
	void OnDestroy()
	{
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnADAvailableStautsChanged);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	protected void checkAdAvailableStatus()
	{
		if (adRewardData == null)
			return;
		
		if (SceneSingleton<ADManager>.Instance.IsVideoAdAvailable(adRewardData.type))
		{
			if (adRewardData.type == EAdRewardType.Money)
			{
				labelButton.text = Localization.Get("show_ad_coin");
			}
			else if (adRewardData.type == EAdRewardType.Heart)
			{
				labelButton.text = Localization.Get("show_ad_heart");
			}
			else
			{
				labelButton.text = "Show AD";
			}
		}
		else
		{
			labelButton.text = "No AD";
		}
	}

	void OnClick () {
		if (adRewardData == null)
			return;
		
		if (SceneSingleton<ADManager>.Instance.IsVideoAdAvailable(adRewardData.type))
		{
			ShowAdPopup();
		}
	}
	
	private void ShowAdPopup()
	{
		// Each available click instantiates a fresh copy of the sample popup under the shared UI
		// panel.
		GameObject popupObject = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, adPopupSample.gameObject);
		AdPopup popup = popupObject.GetComponent<AdPopup>();
		
		if (popup != null)
		{
			popup.setAdRewardData(adRewardData);
		}
	}
	
	private void initAdRewardData()
	{
		if (eAdButtonPosition == EAdButtonPosition.Invalid)
			return;
		
		// The position enum's integer value is the lookup key.
		adRewardData = GameDataManager.Instance.getAdRewardData((int)eAdButtonPosition);
		
		if (adRewardData == null)
			return ;
		
		if (labelReward != null)
		{
			if (adRewardData.type == EAdRewardType.Money)
			{
				// For example, a rewardValue of 50 shows "50 " followed by the localized coin
				// word.
				labelReward.text = adRewardData.rewardValue + " " + Localization.Get("coin");
			}
			else if (adRewardData.type == EAdRewardType.Heart)
			{
				labelReward.text = adRewardData.rewardValue + " heart(s)";
			}
		}
	}

	protected void OnADAvailableStautsChanged(Notification notification)
	{
		checkAdAvailableStatus();
	}
}
