// NGUI stand-in (UILocalize): puts Localization.Get(key) on the object's label (or sprite name).
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted = false;

	// Sets the text of the label on this object, or the name of its sprite.
	public string value
	{
		set
		{
			if (string.IsNullOrEmpty(value)) return;
			UIWidget w = GetComponent<UIWidget>();
			UILabel lbl = w as UILabel;
			UISprite sp = w as UISprite;
			if (lbl != null) lbl.text = value;
			else if (sp != null)
			{
				sp.spriteName = value;
				sp.MakePixelPerfect();
			}
		}
	}

	void OnEnable()
	{
		if (mStarted) OnLocalize();
	}

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	// Also sent by name by the game and by Localization when the language changes.
	void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel lbl = GetComponent<UILabel>();
			if (lbl != null) key = lbl.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}
}
