/*
 * Fills one reward slot from a DailyBonusData. It picks the label text and sprite by reward type,
 * then resizes the sprite to a fixed height. The data is kept so EventStageClearPopup can read it
 * back through dailyBonusData when the reward is claimed.
 */
using UnityEngine;

public class EventRewardObject : MonoBehaviour {

	// reward data
	private DailyBonusData dbData;

	public UISprite itemSprite;
	public UILabel nameLabel;

	/// <summary>
	/// Target sprite height; the width is derived from it so the sprite keeps its native aspect
	/// ratio.
	/// </summary>
	public int goalHeight;

	private GameObject parentObject;

	//! @property	dailyBonusData
	//! @brief		보상 데이터
	public DailyBonusData dailyBonusData {
		get { return dbData; }
	}

	//! @fn		setDailyBonusData
	//! @brief	보상 데이터를 이용하여 출력
	//! @param1	보상 데이터
	//! @param2	부모 오브젝트
	//! @return	void
	public void setDailyBonusData(DailyBonusData _data, GameObject _parentObject, bool isClearReward = false)
	{
		dbData = _data;

		// Coin text replaces the "##" placeholder with the amount. Item and unlimited-heart text
		// is on one line when isClearReward is set, and has the count on a second line otherwise.
		if (dbData.type == EDailyBonusType.Coin) {

			string strText = Localization.Get ("event_coin");
			string strNumPlace = strText.Replace ("##", dbData.rewardCoin.ToString ());
			nameLabel.text = strNumPlace;

			itemSprite.spriteName = "coin_daily";

		} else if (dbData.type == EDailyBonusType.BGameItem || dbData.type == EDailyBonusType.InGameItem) {
			ItemMetaData itemData = GameDataManager.Instance.getItemData (dbData.rewardItemType);

			if (itemData != null) {
				if (isClearReward) {
					nameLabel.text = string.Format ("{0} x{1}", Localization.Get (itemData.name), dbData.rewardItemCount);
				} else {
					nameLabel.text = string.Format ("{0}\nx{1}", Localization.Get (itemData.name), dbData.rewardItemCount);
				}
				itemSprite.spriteName = ItemButton.itemIconSrc (dbData.rewardItemType);
			} else {
				nameLabel.text = "ERROR";
			}
		} else if (dbData.type == EDailyBonusType.UnlimitedHeart) {
			if (isClearReward) {
				nameLabel.text = string.Format ("{0} {1} Min", Localization.Get ("stamina_unlimited"), dbData.rewardItemCount);
			} else {
				nameLabel.text = string.Format ("{0}\n{1} Min", Localization.Get ("stamina_unlimited"), dbData.rewardItemCount);
			}
			itemSprite.spriteName = "stamina_3";
		}

		// Restores the native size first, so the resize below starts from the source image and not
		// from an earlier resize.
		itemSprite.MakePixelPerfect ();
		int nWidth = itemSprite.width;
		int nHeight = itemSprite.height;

		// Multiply before divide in integers: a 120x80 native sprite with goalHeight 60 gives
		// 60*120/80 = 90 wide. A native height of zero would throw here.
		int nGoalWidth = goalHeight * nWidth / nHeight;
		itemSprite.width = nGoalWidth;
		itemSprite.height = goalHeight;

		parentObject = _parentObject;
	}

}
