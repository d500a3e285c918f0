using UnityEngine;

/// <summary>
/// A Facebook friend's place on the map, beside the stage after the friend's furthest one: the
/// friend's photo and name.
/// </summary>
public class FriendPosObject : MonoBehaviour
{
	public UITexture texturePhoto;
	public UILabel labelName;

	private Buddy buddy;

	public void setBuddy(Buddy _buddy)
	{
		buddy = _buddy;
		if (buddy == null)
			return;

		if (labelName != null)
		{
			labelName.text = buddy.name;
		}

		if (buddy.photo_texture != null)
		{
			texturePhoto.mainTexture = buddy.photo_texture;
		}
		else if (!string.IsNullOrEmpty(buddy.photo_url))
		{
			SceneSingleton<WebTextureCacheManager>.Instance.getTexture(buddy.photo_url, new WebTextureCacheCallback(onDownloadImage));
		}
	}

	protected void onDownloadImage(Texture2D texture)
	{
		texturePhoto.mainTexture = texture;
	}
}
