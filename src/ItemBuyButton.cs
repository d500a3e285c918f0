/*
 * A buy or confirm button that counts the checked items and switches its label and sprite between
 * "buy" and "close" looks. On click it readies and consumes every Stocked item when at least one
 * is checked.
 */
using System.Collections.Generic;

using UnityEngine;

public class ItemBuyButton : MonoBehaviour 
{
	public UISprite sprite;
	public UILabel statusLabel;

	private int checkedCount = 0;

	/// <summary>
	/// Visuals change only on the step from 0 to 1. reduceCheckCount changes them only on the step
	/// from 1 to 0. The count is not clamped, and the sprite treats any value of 0 or less as none.
	/// </summary>
	public int addCheckCount()
	{
		checkedCount++;

		if (checkedCount == 1) {
			setIsChecked(true);
		}
		
		return checkedCount;
	}

	public int reduceCheckCount()
	{
		checkedCount--;

		if (checkedCount == 0) {
			setIsChecked(false);
		}
		
		return checkedCount;
	}

	/// <summary>
	/// The label and sprite follow checkedCount rather than the argument.
	/// </summary>
	private void setIsChecked(bool _value)
	{
		CGLog.Normal("CHECKED : " + checkedCount);
		if (statusLabel != null) {
			if (checkedCount > 0) {
				statusLabel.text = Localization.Get("buy_item");
			} else {
				statusLabel.text = "Close";
			}
		}

		if (sprite == null) {
			return;
		}

		string spriteName = (checkedCount <= 0) ? "back" : "use";
		sprite.spriteName = spriteName;
	}

	void OnClick() {
		List<EItemType> itemTypes = GameManager.Instance.getItemsByStatus(EItemStatus.Stocked);
		foreach(EItemType itemType in itemTypes) {
			if(checkedCount > 0) {
				GameManager.Instance.readyItem(itemType);
				UserDataManager.Instance.useItem(itemType);
			}
		}
		if (statusLabel != null) {
			statusLabel.text = "Close";
		}
	}
}
