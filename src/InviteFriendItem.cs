/*
 * Shows one selectable friend and keeps its frame sprite in step with FBManager's shared list of
 * selected ids. initItem sets the name and photo, downloading the photo through the texture cache
 * when only a URL is given, and picks the frame from list membership. Clicking toggles the id in
 * the list and the sprite together. The FriendsItemSelected notification sets every active item to
 * selected or unselected at once.
 */
using UnityEngine;

public class InviteFriendItem : MonoBehaviour
{
	public UILabel 		labelName			= null;
	public UITexture	texturePhoto		= null;
    public UISprite     spriteSelectFrame   = null;

    private string id = null;

    void Start()
    {
        SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFriendsItemSelected, Message.FriendsItemSelected);
    }

    void Update()
    {
    }

    protected void OnDestroy()
    {
        if (SceneSingleton<NotificationCenter>.Instance != null)
        {
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFriendsItemSelected);
        }
    }

    public void initItem(Texture2D _photo_texture, string _photo_url, string _name, string _id)
    {
        id = _id;
        labelName.text = _name;
        // With neither texture nor URL, the photo keeps its current texture. When the texture is
        // null the URL must be non-null, because Equals is called on it.
        if (_photo_texture != null)
        {
            texturePhoto.mainTexture = _photo_texture;
        }
        else if (!_photo_url.Equals(string.Empty))
        {
            SceneSingleton<WebTextureCacheManager>.Instance.getTexture(_photo_url, onDownloadImage);
        }

        if (FBManager.sharedManager._listSelectedFbFriendId.Contains(_id))
        {
            spriteSelectFrame.spriteName = "popup_item_buy_check";
        }
        else
        {
            spriteSelectFrame.spriteName = "popup_item_cover";
        }
    }

	protected void onDownloadImage(Texture2D texture)
	{
		texturePhoto.mainTexture = texture;
	}

	public void OnClickItem()
	{
        if (FBManager.sharedManager._listSelectedFbFriendId.Contains(id))
        {
            FBManager.sharedManager._listSelectedFbFriendId.Remove(id);
            spriteSelectFrame.spriteName = "popup_item_cover";
        }
        else
        {
            FBManager.sharedManager._listSelectedFbFriendId.Add(id);
            spriteSelectFrame.spriteName = "popup_item_buy_check";
        }
    }

    protected void OnFriendsItemSelected(Notification notification)
    {
        // Items whose object is inactive are skipped, so they leave the selected list unchanged.
        if (!gameObject.activeSelf)
            return;
        
        bool result = (bool)notification.userInfo["selected"];

        if (result)
        {
            // The check avoids a duplicate when the popup has already added this id while building
            // the grid; Remove below does nothing for an absent id.
            if (!FBManager.sharedManager._listSelectedFbFriendId.Contains(id))
            {
                FBManager.sharedManager._listSelectedFbFriendId.Add(id);
            }
            spriteSelectFrame.spriteName = "popup_item_buy_check";
        }
        else
        {
            FBManager.sharedManager._listSelectedFbFriendId.Remove(id);
            spriteSelectFrame.spriteName = "popup_item_cover";
        }
    }
}
