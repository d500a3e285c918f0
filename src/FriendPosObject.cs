using UnityEngine;

/// <summary>
/// A Facebook friend's place on the map, beside the stage after the friend's furthest one: the
/// friend's photo and name.
/// </summary>
public class FriendPosObject : MonoBehaviour
{
	public UITexture texturePhoto;
	public UILabel labelName;

	public void setBuddy(Buddy _buddy)
	{
		if (_buddy == null)
			return;

		if (labelName != null)
		{
			labelName.text = _buddy.name;
		}

		if (_buddy.photo_texture != null)
		{
			texturePhoto.mainTexture = _buddy.photo_texture;
		}
		else if (!string.IsNullOrEmpty(_buddy.photo_url))
		{
			SceneSingleton<WebTextureCacheManager>.Instance.getTexture(_buddy.photo_url, new WebTextureCacheCallback(onDownloadImage));
		}
	}

	protected void onDownloadImage(Texture2D texture)
	{
		texturePhoto.mainTexture = texture;
	}
}
