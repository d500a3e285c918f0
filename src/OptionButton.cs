using UnityEngine;

/// <summary>
/// Option button of the map: a click opens or closes its bundle of buttons and posts
/// OptionBundleShow or OptionBundleHide, so the other map buttons step aside while it is open.
/// </summary>
public class OptionButton : MonoBehaviour
{
	public GameObject buttonBundle;

	private bool isOpenButtonBundle = false;

	void Start()
	{
		if (buttonBundle != null)
		{
			buttonBundle.SetActive(isOpenButtonBundle);
		}
	}

	void OnClick()
	{
		isOpenButtonBundle = !isOpenButtonBundle;

		if (buttonBundle != null)
		{
			buttonBundle.SetActive(isOpenButtonBundle);
		}

		SceneSingleton<NotificationCenter>.Instance.PostNotification(isOpenButtonBundle ? Message.OptionBundleShow : Message.OptionBundleHide);
	}

	/// <summary>
	/// Whether the bundle was open at the last click.
	/// </summary>
	public bool IsOpenButtonBundleLastState()
	{
		return isOpenButtonBundle;
	}
}
