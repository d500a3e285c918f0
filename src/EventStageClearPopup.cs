/*
 * Popup shown after an event map is cleared. It shows the reward chosen by the manager's
 * REWARD_INDEX and, on the Get button, grants it once, records it and closes. Awake wires the
 * button and fills the reward slot, so REWARD_INDEX must already be set when the popup is
 * instantiated.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventStageClearPopup : PopupSmallAppear {

	private UIButton getBtn;
	public EventRewardObject rewardObj;
	private DailyBonusData dbData;
	/// <summary>
	/// Set on the first claim so that later clicks grant nothing.
	/// </summary>
	private bool rewardTaken;
	public UILabel getLabel;
	public UILabel congratulationLabel;

	void Awake(){
		Transform tf = this.gameObject.transform.Find("PopupObject/GetBtn");
		if(tf == null) {
			Debug.LogError("GetButton is Not Founded");
			return;
		}
		getBtn = tf.GetComponent<UIButton>();
		EventDelegate.Add(getBtn.onClick, new EventDelegate(this, "GetReward"));

		// Uses the index that EventWorldMapPopup.SetStageButton stored on the manager.
		dbData = GameDataManager.Instance.GetEventRewardData(Singleton<EventStageManager>.Instance.REWARD_INDEX);

		rewardObj.setDailyBonusData(dbData, this.gameObject);

		string strText = Localization.Get("get");
		getLabel.text = strText;

		strText = Localization.Get("congratuation");
		congratulationLabel.text = strText;
	}

	void GetReward()
	{
		DailyBonusData bonusData = rewardObj.dailyBonusData;

		// A second tap while the popup closes pays nothing more.
		if (bonusData != null && !rewardTaken) {
			rewardTaken = true;

			// Any reward with a valid item type grants one item here, before the type-specific
			// branch runs. For item rewards, the loop below then adds rewardItemCount more.
			if (bonusData.rewardItemType != EItemType.Invalid) {
				UserDataManager.Instance.buyItem (bonusData.rewardItemType, true);
			}

			if (bonusData.type == EDailyBonusType.Coin) {
				SoundManager.playCoinSound();
				MoneyAniManager.instance.addCoinWithAnimation(rewardObj.transform.localPosition, bonusData.rewardCoin, true);

			} else if (bonusData.type == EDailyBonusType.BGameItem || bonusData.type == EDailyBonusType.InGameItem) {
				SoundManager.playCoinSound();

				for (int i = 0; i < bonusData.rewardItemCount; i++) {
					UserDataManager.Instance.buyItem (bonusData.rewardItemType, true);
				}
			} else if (bonusData.type == EDailyBonusType.UnlimitedHeart) {
				SoundManager.playCoinSound();

				UserDataManager.Instance.refillHeart ();

				System.DateTime now = System.DateTime.Now;
				// rewardItemCount counts minutes here. For example, 30 sets the expiry 30 minutes
				// from now, which matches the "Min" label.
				System.TimeSpan timeSpan = new System.TimeSpan(0, 0, bonusData.rewardItemCount, 0);
				System.DateTime expiredDate = now.Add (timeSpan);

				UserDataManager.Instance.unlimitedLifeExpiredAt = expiredDate;
				UserDataManager.Instance.useUnlimitedLife = true;
			}

			UserDataManager.Instance.getDailyBonus ();

			AchievementExManager.sharedManager.addValue (AchievementExManager.ACHIV_CATEGORY_LOGIN, 1);

			Dictionary<string, object> eventValues = new Dictionary<string, object>();
			eventValues.Add("chapter", Singleton<EventStageManager>.Instance.CLEAR_COUNT.ToString());

			Facebook.Unity.FB.LogAppEvent("eventstage_reward", 1f, eventValues);

			// Closes through the base popup only after every grant and log has been made.
			okButtonClicked ();
		}
	}
}
