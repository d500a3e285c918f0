using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Daily login bonus: shows the rewards of the current phase, one a day, and grants today's one
/// when its button is pressed. MapPlateDraggable opens it, and MapScenePopupManager hands over
/// to the next start popup when it is destroyed.
/// </summary>
public class DailyBonusPopup : PopupNormalBig {
	// one reward object a day of the phase, in day order
	public EventRewardObject[] dayRewardObjects;
	// marks the days already received and today's
	public UISprite[] dayCheckSprites;

	private DailyBonusData todayBonusData;
	private bool rewardReceived;

	/// <summary>
	/// _count is the number of days already received in _phase, so it is today's index. A count
	/// outside the phase throws, and MapPlateDraggable drops the popup.
	/// </summary>
	public void setPhaseNCount(int _phase, int _count) {
		List<DailyBonusData> bonusDatas = GameDataManager.Instance.getAllDailyBonusData(_phase);
		todayBonusData = bonusDatas[_count];

		for (int i = 0; i < dayRewardObjects.Length && i < bonusDatas.Count; i++) {
			dayRewardObjects[i].setDailyBonusData(bonusDatas[i], gameObject);
		}

		for (int i = 0; i < dayCheckSprites.Length; i++) {
			dayCheckSprites[i].alpha = (i <= _count) ? 1.0f : 0.0f;
		}
	}

	private void getButtonClicked() {
		// A second press while the popup moves out grants nothing more.
		if (rewardReceived || todayBonusData == null) {
			return;
		}
		rewardReceived = true;

		giveReward(todayBonusData);

		UserDataManager.Instance.getDailyBonus();

		AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_LOGIN, 1);

		moveOut(true);
	}

	private void giveReward(DailyBonusData _data) {
		SoundManager.playCoinSound();

		if (_data.type == EDailyBonusType.Coin) {
			UserDataManager.Instance.addMoney(_data.rewardCoin);
		} else if (_data.type == EDailyBonusType.BGameItem || _data.type == EDailyBonusType.InGameItem) {
			for (int i = 0; i < _data.rewardItemCount; i++) {
				UserDataManager.Instance.buyItem(_data.rewardItemType, true);
			}
		} else if (_data.type == EDailyBonusType.UnlimitedHeart) {
			UserDataManager.Instance.refillHeart();

			// rewardItemCount is minutes of unlimited hearts from now.
			System.DateTime expiredDate = System.DateTime.Now.Add(new System.TimeSpan(0, 0, _data.rewardItemCount, 0));
			UserDataManager.Instance.unlimitedLifeExpiredAt = expiredDate;
			UserDataManager.Instance.useUnlimitedLife = true;
		}

		CGLog.Normal("daily bonus received : " + _data.type + " / " + _data.index);
	}
}
