/*
 * Drives a connect/disconnect button for Facebook. A click toggles login or logout through
 * FBManager and shows a loading object in place of the label while waiting. The label or the
 * button's visibility follows the login state, checked at start, again 3 seconds later, and
 * whenever a FacebookConnected or FacebookDisconnected notification arrives. It subscribes to
 * those notifications in Awake and unsubscribes in OnDestroy. With _isChangeLabel false, the
 * button hides while logged in instead of switching labels.
 */
using UnityEngine;

public class FacebookButton : MonoBehaviour 
{
	
	public enum E_FACEBOOK_BTN_POS
	{
		UNKNOWN = 0,
		INTRO_SCENE = 1,
		POPUP_OPTION = 2,
		MAP_SCENE = 3,
		POPUP_LEADERBOARD = 4,
		POPUP_STAGE_RANKING = 5
	}
	[SerializeField]
	public E_FACEBOOK_BTN_POS ePosition;

	public GameObject alertPopupSample;
	public GameObject reachabilityPopupSample;
	public bool _isChangeLabel = true;
	public bool _isConnectionNotify;
	public UILabel labelButton;		//facebook_connect->facebook_disconnect
	public LoadingObject loadingObject;
	
	// Use this for initialization
	void Start () 
	{
		checkFacebookStatus();
		// The second check after 3 seconds catches a profile fetch that finishes after Start,
		// since IsLogin needs the stored id.
		Invoke("checkFacebookStatus", 3.0f);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Not logged in shows the connect label. Logged in either hides the whole object when
	/// _isChangeLabel is false or shows the disconnect label.
	/// </summary>
	private void checkFacebookStatus()
	{
		if (!FBManager.sharedManager.IsLogin())
		{
			if (labelButton != null)
			{
				labelButton.text = Localization.Get("facebook_connect");
			}
		}
		else if (_isChangeLabel == false)
		{
			gameObject.SetActive(false);
		}
		else
		{
			if (labelButton != null)
			{
				labelButton.text = Localization.Get("facebook_disconnect");
			}
		}
	}

	void Awake()
	{
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookConnected, Message.FacebookConnected);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookDisconnected , Message.FacebookDisconnected);
	}

	void OnDestroy() 
	{
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFacebookConnected);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFacebookDisconnected);
		}
	}
	
	void OnClick()
	{
		// A click while offline only adds the reachability popup and leaves the login state alone.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (reachabilityPopupSample != null)
			{
				NGUITools.AddChild(UIPanelFinder.Panel.gameObject, reachabilityPopupSample);
			}
			return;
		}
		
		// The loading object replaces the label until a connect or disconnect notification
		// restores it.
		if (loadingObject != null)
		{
			loadingObject.gameObject.SetActive(true);
			if (labelButton != null)
			{
				labelButton.gameObject.SetActive(false);
			}
		}

		if (!FBManager.sharedManager.IsLogin())
		{
			FBManager.sharedManager.Login();
		}
		else
		{
			//페이스북으로부터 연결해제
			FBManager.sharedManager.Logout();
		}
	}
	
	private void ShowConnectionSuccessPopup()
	{
		if (alertPopupSample != null)
		{
			GameObject alertPopupObj = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, alertPopupSample);
			GameAlertPopup popup = alertPopupObj.GetComponent<GameAlertPopup>();
			if (popup != null)
			{
				popup.setTitle(Localization.Get("success"));
				popup.setMessage(Localization.Get("facebook_connection_success"));
			}
		}
	}
	
	protected void OnFacebookConnected(Notification notification)
	{
		// Every AuthCallback path sets result, so the cast holds. The loading object is hidden on
		// failure too, but the label is left unchanged.
		bool result = (bool)notification.userInfo[ "result" ];
		if (loadingObject != null)
		{
			loadingObject.gameObject.SetActive(false);
			if (labelButton != null)
			{
				labelButton.gameObject.SetActive(true);
			}
		}
		if (result)
		{
			if (alertPopupSample != null && _isConnectionNotify == true)
			{
				Invoke("ShowConnectionSuccessPopup", 0.1f);
			}
			
			if (_isChangeLabel == true)
			{
				// IsLogin also needs the id stored by the profile request that AuthCallback
				// started, so the label shown here depends on whether that reply has arrived yet.
				if (!FBManager.sharedManager.IsLogin())
				{
					if (labelButton != null)
					{
						labelButton.text = Localization.Get("facebook_connect");
					}
				}
				else
				{
					if (labelButton != null)
					{
						labelButton.text = Localization.Get("facebook_disconnect");
					}
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	protected void OnFacebookDisconnected(Notification notification)
	{
		Debug.Log("FacebookButton::OnFacebookDisconnected");
		if (_isChangeLabel == true)
		{
			Debug.Log("FacebookButton::OnFacebookDisconnected _isChangeLabel is true");
			if (loadingObject != null)
			{
				loadingObject.gameObject.SetActive(false);
				if (labelButton != null)
				{
					labelButton.gameObject.SetActive(true);
				}
				Debug.Log("FacebookButton::OnFacebookDisconnected - step 1");
			}
			
			if (labelButton != null)
			{
				labelButton.text = Localization.Get("facebook_connect");
			}
		}
		else
		{
			Debug.Log("FacebookButton::OnFacebookDisconnected _isChangeLabel is f");
			// Brings back a button that was hidden while logged in.
			gameObject.SetActive(true);
		}
	}
}
