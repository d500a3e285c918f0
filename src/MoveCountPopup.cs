/*
 * A two-button popup: OK and cancel both destroy it and, if a receiver was set, send it
 * "popupClosed" with false. Awake routes both buttons' callbacks to this object.
 */
using UnityEngine;

public class MoveCountPopup : MonoBehaviour
{
	public FunctionCallButton okButton; //!< 확인 버튼 컨트롤
	public FunctionCallButton cancelButton; //!< 취소 버튼 컨트롤
	
	private GameObject popupReceiver; //!< 팝업 기능을 위임받을 컨트롤 객체
	
	void Awake()
	{
		okButton.setReceiver(gameObject);
		cancelButton.setReceiver(gameObject);
	}
	
	public void setPopupReceiver( GameObject _g )
	{
		popupReceiver = _g;
	}
	
	void okButtonClicked()
	{
		endPopup(false);
	}
	
	void cancelButtonClicked()
	{
		endPopup(false);
	}
	
	void endPopup(bool _itemBought)
	{
		// Unity destroys the object at the end of the frame, so the SendMessage below still runs.
		Destroy(gameObject);
		
		if ( popupReceiver != null) {
			popupReceiver.SendMessage("popupClosed", _itemBought);
		}
	}
}
