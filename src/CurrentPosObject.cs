using UnityEngine;

/// <summary>
/// Marker of the player's place on the map; with Facebook signed in it shows the player's photo.
/// </summary>
public class CurrentPosObject : MonoBehaviour
{
	public UITexture texturePhoto;

	public void setBuddy(Buddy _buddy)
	{
		if (_buddy == null)
			return;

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
