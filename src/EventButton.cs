/*
 * Drives the event button on the world map. Start registers it with EventStageManager, loads the
 * event popup prefab, subscribes to notifications that hide the button while a popup or the option
 * bundle is open and bring it back afterwards, and sets sprite and label from the lock and clear
 * state. A pointer tween stays visible until the first click is saved. A click logs an app event
 * through the Facebook SDK, starts the event timer when it is not running, and opens the popup;
 * SetClock and SetButtonSprite let other code update the label and sprite.
 */
using UnityEngine;
using System.Collections.Generic;


public class EventButton : MonoBehaviour
{
    public GameObject popupSample = null;

    public OptionButton optionButton = null;
	public UISprite sprite=null;
    TweenPosition tweenPointer;
    UILabel label;
    void Start()
    {
        string prefabPath = "Prefab/Event/EventWorldMap";
        Singleton<EventStageManager>.Instance.eventButtonInit( this );
        popupSample = Resources.Load(prefabPath) as GameObject;
        SceneSingleton<NotificationCenter>.Instance.AddObserver(new NotificationCenter.Observer(OnUpdateStoryBookNotificationAlert),
            Message.UpdateStoryBookNotificationAlert, null);
     
        SceneSingleton<NotificationCenter>.Instance.AddObserver(new NotificationCenter.Observer(OnPopupCreated),
              Message.PopupWindowCreated, null);
        SceneSingleton<NotificationCenter>.Instance.AddObserver(new NotificationCenter.Observer(OnPopupClosed),
              Message.PopupWindowClosed, null);

        SceneSingleton<NotificationCenter>.Instance.AddObserver( new NotificationCenter.Observer( OnOptionBundleShow ),
            Message.OptionBundleShow, null);
        SceneSingleton<NotificationCenter>.Instance.AddObserver(new NotificationCenter.Observer(OnOptionBundleHide),
            Message.OptionBundleHide, null);

        tweenPointer = GetComponentInChildren<TweenPosition>();
        // The pointer is hidden once a click has been saved, or while no event ticket is unlocked
        // (index -1).
        if( Utility.loadValue<bool>(EEventSaveFilePath.IsEventButtonClick.ToString()) ==true || ProcessSaveManager.sharedManager.getLastUnlockedTicketIndex() == -1)
            tweenPointer.gameObject.SetActive(false);

       label = GetComponentInChildren<UILabel>();
		// The all-clear case changes only the sprite and leaves the label text as it is.
		if(Singleton<EventStageManager>.Instance.IS_ALL_STAGE_CLEAR)
			sprite.spriteName = "wsw_icon_wait";
		else
		{
	      	if( ProcessSaveManager.sharedManager.getLastUnlockedTicketIndex() >= 0)
	        {
	            sprite.spriteName = "wsw_icon_normal";
				label.text = Localization.Get("event_title");
	        }
	        else
	        {
	               sprite.spriteName = "wsw_icon_lock";
					label.text = Localization.Get("event_button_unlock");
	        }
		}
    }
    /// <summary>
    /// Removal goes through new delegates for the same handlers, guarded by the center still
    /// existing.
    /// </summary>
    void OnDestroy()
    {
        if (SceneSingleton<NotificationCenter>.Instance != null)
        {
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(new NotificationCenter.Observer(OnUpdateStoryBookNotificationAlert));

            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(new NotificationCenter.Observer(OnPopupCreated));
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(new NotificationCenter.Observer(OnPopupClosed));
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(new NotificationCenter.Observer(OnOptionBundleShow));
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(new NotificationCenter.Observer(OnOptionBundleHide));
        }
    }
    void OnClick()
    {
        if (ProcessSaveManager.sharedManager.getLastUnlockedTicketIndex() == -1) // 해제된 이벤트 없음
        {
            var param = new Dictionary<string, object>();
            param.Add("status", "locked");
            Facebook.Unity.FB.LogAppEvent("eventbutton", 1, param);

            return;
        }
        // Both branches only choose the logged status; unlike the locked case, the click goes on
        // to open the popup.
        if (Singleton<EventStageManager>.Instance.IS_ALL_STAGE_CLEAR)
        {
            var param = new Dictionary<string, object>();
            param.Add("status", "closed");
            Facebook.Unity.FB.LogAppEvent("eventbutton", 1, param);
        }
        else
        {
            var param = new Dictionary<string, object>();
            param.Add("status", "open");
            Facebook.Unity.FB.LogAppEvent("eventbutton", 1, param);
        }

        // The flag is written once, so the pointer is hidden on the first click only.
        if ( Utility.isValueStored(EEventSaveFilePath.IsEventButtonClick.ToString()) == false)
        {
            Utility.saveValue(EEventSaveFilePath.IsEventButtonClick.ToString(), true);
            tweenPointer.gameObject.SetActive(false);
        }
        // The timer is reset and started only when it has not started yet and stages remain.
        if (Singleton<EventStageManager>.Instance.IS_FULLTIME_START == false && Singleton<EventStageManager>.Instance.IS_ALL_STAGE_CLEAR == false)
        {
            Singleton<EventStageManager>.Instance.ResetFullTimer();
            Singleton<EventStageManager>.Instance.StartClock();
        }
        NGUITools.AddChild(UIPanelFinder.Panel.gameObject, popupSample.gameObject);
    }

    void OnUpdateStoryBookNotificationAlert(Notification notification)
    {
    }
    protected void OnPopupCreated(Notification notification)
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reappears unless the option bundle was left open; with no optionButton set it comes back
    /// every time.
    /// </summary>
    protected void OnPopupClosed(Notification notification)
    {
        if (optionButton != null)
        {
            if (optionButton.IsOpenButtonBundleLastState() == false)
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            gameObject.SetActive(true);
        }
        
    }

    protected void OnOptionBundleShow( Notification notification )
    {
        gameObject.SetActive(false);
    }

    protected void OnOptionBundleHide( Notification notification )
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Destroys only this component, not its GameObject; OnDestroy then drops the subscriptions.
    /// </summary>
    public void EventOver()
    {
        Destroy(this);
    }
    /// <summary>
    /// Example: "01", "05", "30" shows as "01 : 05 : 30".
    /// </summary>
    public void SetClock(string hour, string minute, string second)
    {
		label.text = hour + " : "+minute + " : " + second;
    }
    /// <summary>
    /// Normal restores the title and icon; Wait changes only the icon; other states leave both
    /// unchanged.
    /// </summary>
    public void SetButtonSprite(eEventButtonState state)
    {
        switch (state) 
		{
			case eEventButtonState.Normal:
				label.text = Localization.Get("event_title");
				sprite.spriteName= "wsw_icon_normal";
				break;
			case eEventButtonState.Wait:
				sprite.spriteName= "wsw_icon_wait";
				break;
			default:
				break;
        }
    }
}
