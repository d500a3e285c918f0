/*
 * Opens the story book popup and hides or shows itself in step with other UI through
 * NotificationCenter messages. Start loads the popup prefab from Resources and subscribes five
 * handlers, which OnDestroy removes if the center still exists. A story-book update message lights
 * the new icon, and opening the popup clears it.
 */
using UnityEngine;

using Facebook.Unity;

public class StoryBookButton : MonoBehaviour
{
	public GameObject popupSample;
	public GameObject notiNewIconObject;
	public OptionButton optionButton;
	void Awake(){
	}
	void Start()
	{
		var path = "Prefab/Common/StoryBookPopup";
        popupSample = Resources.Load(path) as GameObject;

		SceneSingleton<NotificationCenter>.Instance.AddObserver(this.OnUpdateStoryBookNotificationAlert, Message.UpdateStoryBookNotificationAlert);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(this.OnPopupCreated, Message.PopupWindowCreated);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(this.OnPopupClosed, Message.PopupWindowClosed);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(this.OnOptionBundleShow, Message.OptionBundleShow);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(this.OnOptionBundleHide, Message.OptionBundleHide);
		notiNewIconObject.SetActive(false);
	}

	void OnDestroy(){
		if(SceneSingleton<NotificationCenter>.Instance != null ){
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(this.OnUpdateStoryBookNotificationAlert);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(this.OnPopupCreated);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(this.OnPopupClosed);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(this.OnOptionBundleShow);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(this.OnOptionBundleHide);
		}	
	}

	void OnClick(){

		NGUITools.AddChild (UIPanelFinder.Panel.gameObject, popupSample.gameObject);

		if( notiNewIconObject != null ){
			notiNewIconObject.SetActive(false);
		}
	}

	private void OnUpdateStoryBookNotificationAlert(Notification notification){
		if(notiNewIconObject != null ){
			notiNewIconObject.SetActive(true);
		}
	}

	protected void OnPopupCreated(Notification notification){
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// After a popup closes, the button returns only if optionButton is absent or its bundle was
	/// not last left open. An open bundle keeps the button hidden until OnOptionBundleHide.
	/// </summary>
	protected void OnPopupClosed(Notification notification){
		if( optionButton != null) {
			if( !optionButton.IsOpenButtonBundleLastState() ){
				this.gameObject.SetActive(true);
			}
		} else {
			this.gameObject.SetActive(true);
		}
	}


	/// <summary>
	/// Showing the option bundle hides the button and hiding the bundle shows it, whatever the
	/// popup state.
	/// </summary>
	protected void OnOptionBundleShow(Notification notification){
		this.gameObject.SetActive(false);
	}
	protected void OnOptionBundleHide(Notification notification){
		this.gameObject.SetActive(true);
	}
}
