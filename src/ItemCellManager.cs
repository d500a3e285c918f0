/*
 * A shop cell that finds its first UISprite and the labels whose text is the placeholder "price"
 * or "count". It fills in the price from the metadata for itemType and shows "CHECK" while
 * selected.
 */
using UnityEngine;

public class ItemCellManager : MonoBehaviour {

	public EItemType itemType;
	UISprite sprite;
	UILabel labelPrice;
	UILabel labelCount;
	// Use this for initialization
	void Start () {
		sprite = GetComponentInChildren<UISprite>();

		// Labels are matched by placeholder text, so this must run before any other code changes
		// those texts. The true argument includes inactive children.
		UILabel[] labels = GetComponentsInChildren<UILabel>(true);
		foreach(UILabel label in labels) {
			if(label.text=="price") {
				labelPrice = label;
			}
			if(label.text=="count") {
				labelCount = label;
			}
		}

		ItemMetaData itemData = GameDataManager.Instance.getItemData(itemType);

		sprite.spriteName = string.Empty;
		labelPrice.text = itemData.price.ToString();
		labelCount.text = string.Empty;
	}

	public void itemClicked(bool _isChecked) {
		if (_isChecked) {
			labelCount.text = "CHECK";
		}
		else {
			labelCount.text = string.Empty;
		}
	}
}
