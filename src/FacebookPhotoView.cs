using UnityEngine;

/// <summary>
/// Shows a Facebook user's photo from its address, e.g. a ticket sender on TicketBuyPopup.
/// </summary>
public class FacebookPhotoView : MonoBehaviour
{
	public UITexture texturePhoto;

	public void SetPhoto(string _photoUrl)
	{
		if (string.IsNullOrEmpty(_photoUrl))
			return;

		SceneSingleton<WebTextureCacheManager>.Instance.getTexture(_photoUrl, new WebTextureCacheCallback(onDownloadImage));
	}

	protected void onDownloadImage(Texture2D texture)
	{
		texturePhoto.mainTexture = texture;
	}
}
