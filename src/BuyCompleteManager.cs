/*
 * Shows a purchase-complete popup with a given title for 0.8 seconds, then hides it and sends
 * buyCompleteManagerEnded to the given receiver once. The static instance is found lazily with
 * FindObjectOfType and cleared in OnDestroy.
 */
using UnityEngine;

public class BuyCompleteManager : MonoBehaviour
{
	public BuyCompletePopup	completePopup;
	
	static BuyCompleteManager singletonInstance;
	
	public static BuyCompleteManager instance {
		get {
			if (singletonInstance == null) {
				singletonInstance = FindObjectOfType (typeof(BuyCompleteManager)) as BuyCompleteManager;
				if (singletonInstance == null) {
				}
			}
			return singletonInstance;
		}
	}
	
	GameObject	messageReceiver;
	
	// Use this for initialization
	void Start () {
		completePopup.gameObject.SetActive(false);
	}
	
	public void showPopup(string _text, GameObject _messageReceiver) {
		completePopup.titleString = _text;
		completePopup.gameObject.SetActive(true);
		// A second call within 0.8 seconds replaces the receiver, so the first pending softMoveOut
		// notifies the newer one.
		messageReceiver = _messageReceiver;
		
		Invoke("softMoveOut", 0.8f);
	}
	
	void softMoveOut() {
		completePopup.gameObject.SetActive(false);
	
		if (messageReceiver != null) {
			messageReceiver.SendMessage("buyCompleteManagerEnded");
			messageReceiver = null;
		}
	}
	
	void OnDestroy() {
		singletonInstance = null;
	}
}
