/*
 * Shows one invite slot. A click forwards to the popup's inviteButtonClicked until
 * setInvitationInfo has run. That call stores the invited id, locks the slot, hides the add sprite
 * and requests the friend's picture through FBManager.RequestUserPicture. The picture callback
 * then puts the returned texture on texturePhoto.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookFriendInviteButton : MonoBehaviour
{
	public WickedStageGameStartPopup popup;
	public UISprite spAdd;
	public UITexture texturePhoto;
	
	bool sendInvition = false;
	string invitationId = string.Empty;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	public string getInvitationId()
	{
		return invitationId;	
	}
	
	public bool IsSendInvitation()
	{
		return sendInvition;
	}
	
	public void onClickInviteButton()
	{
		if (sendInvition == true)
		{
			return;	
		}
		
		popup.inviteButtonClicked();
	}
	
	public void setInvitationInfo(string uid)
	{
		invitationId = uid;
		sendInvition = true;
		
		spAdd.gameObject.SetActive(false);
		
		FBManager.sharedManager.RequestUserPicture(uid, CallbackUserPicture);
	}
	
	/// <summary>
	/// Errors and replies without a texture are only logged, leaving the photo empty.
	/// </summary>
	protected void CallbackUserPicture(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.Log("Error Response:\n" + result.Error);
		}
		else if (result.Texture != null)
		{
			texturePhoto.mainTexture = result.Texture;
		}
		else
		{
			Debug.Log("Empty Response\n");
		}
	}
}
