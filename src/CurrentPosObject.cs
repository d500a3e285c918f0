using UnityEngine;

/// <summary>
/// Marker of the player's place on the map; with Facebook signed in it shows the player's photo.
/// </summary>
public class CurrentPosObject : MonoBehaviour
{
	public UITexture texturePhoto;

	private Buddy buddy;

	public void setBuddy(Buddy _buddy)
	{
		buddy = _buddy;
		if (buddy == null)
			return;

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
