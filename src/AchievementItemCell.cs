/*
 * Shows one achievement step as a row. initItem fills in the texts, reward icon, progress label
 * and gauge, and chooses the in-progress, claim or completed view from the cleared and accepted
 * flags passed in. onRewardButtonClicked handles a claim: in canvas builds it first waits for the
 * server's collectAchievement reply. It then lights the step marker, plays an effect, calls
 * AchievementExManager.acceptReward and moves the row on to the category's next step through
 * SetNextAchievement.
 */
using UnityEngine;

public class AchievementItemCell : MonoBehaviour {
	/// <summary>
	/// The step now shown; SetNextAchievement replaces it.
	/// </summary>
	protected AchievementExData _achievement;
	
	/// <summary>
	/// One marker per step. The array length also counts as the final step in SetNextAchievement.
	/// </summary>
	public UISprite[] spStep;
	public UILabel labelName;
	public UILabel labelDescription;
	public UISprite spriteRewardIcon;
	public UISprite spriteGoalRewardIcon;
	public UILabel labelGoalReward;
	public UILabel labelGoalStatus;
	public UISprite spriteGauge;
	public GameObject objectReward;
	public GameObject objectStatus;
	public GameObject objectRewardButton;
	public GameObject objectCompleted;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void initItem(AchievementExData achievement, int currentValue, bool isCleardAchievement, bool isAcceptedReward) {
		_achievement = achievement;
		
		// The accepted flag decides whether this step's own marker is lit.
		setStep(achievement.step, isAcceptedReward);
		
		string name = Localization.Get(achievement.name);
		// "##" in the name becomes the step number, and in the description the target value, for
		// example step 2 with target 30.
		name = name.Replace("##", achievement.step.ToString());
		labelName.text = name;
		
		string description = Localization.Get(achievement.desc);
		description = description.Replace("##", achievement.value.ToString());
		labelDescription.text = description;
		
		if(achievement.rewardType != EAchievementRewardType.Invalid) {
			if(achievement.rewardType == EAchievementRewardType.Coin) {
				spriteRewardIcon.spriteName = "coin_ui";
				spriteGoalRewardIcon.spriteName = "coin_ui";
				labelGoalReward.text = achievement.rewardValue.ToString();
			}
			else if(achievement.rewardType == EAchievementRewardType.Live) {
				spriteRewardIcon.spriteName = "lives_ui";
				spriteGoalRewardIcon.spriteName = "lives_ui";
				labelGoalReward.text = achievement.rewardValue.ToString();
			}
			else {
				string itemSrc = ItemButton.itemIconSrc(achievement.itemType);
				spriteRewardIcon.spriteName = itemSrc;
				spriteGoalRewardIcon.spriteName = itemSrc;
				// Item rewards always show a count of one.
				labelGoalReward.text = "x1";
			}
		}
		
		labelGoalStatus.text = currentValue.ToString() + "/" + achievement.value.ToString();
		
		// For example, 12 of 30 fills 0.4 of the gauge.
		float progress = (float)currentValue / achievement.value;
		spriteGauge.fillAmount = progress;
		
		// Not cleared shows status and reward. Cleared but not accepted shows reward and claim
		// button. Accepted shows only the completed view.
		if(isCleardAchievement) {
			if(isAcceptedReward) {
				objectStatus.SetActive(false);
				objectRewardButton.SetActive(false);
				objectReward.SetActive(false);
				objectCompleted.SetActive(true);
			}
			else {
				objectReward.SetActive(true);
				objectStatus.SetActive(false);
				objectRewardButton.SetActive(true);
				objectCompleted.SetActive(false);
			}
		}
		else {
			objectReward.SetActive(true);
			objectStatus.SetActive(true);
			objectRewardButton.SetActive(false);
			objectCompleted.SetActive(false);
		}
	}
	
	/// <summary>
	/// Markers before the step are on, markers after it are off, and the step's own marker follows
	/// isCleared. For example, step 3 with false lights markers 0 and 1 only.
	/// </summary>
	private void setStep(int step, bool isCleared) {
		for(int i = 0; i < this.spStep.GetLength(0); i++) {
			if(i < step) {
				if(i == step - 1) {
					if(isCleared) {
						this.spStep[i].gameObject.SetActive(true);	
					} else {
						this.spStep[i].gameObject.SetActive(false);	
					}
				} else {
					this.spStep[i].gameObject.SetActive(true);
				}
			}
			else {
				this.spStep[i].gameObject.SetActive(false);
			}
		}
	}
	
	public void onRewardButtonClicked() {
		if( Utility.IS_CANVAS_VERSION )
		{
			LoadingPanel.Show();
			LoadingPanel.Status(Localization.Get("loading"));				
			// The reward is granted only after the server reply, and the loading panel is hidden
			// before the reply is checked.
			SceneSingleton<NetworkHandlerEx>.Instance.collectAchievement(this._achievement.category, this._achievement.step, (t) =>
			                                                             {
				LoadingPanel.Hide();
				if( NetworkHandlerCallback.onCollectAchievement(t) )
				{
					this.setStep(_achievement.step, true);
					
					// Steps start at 1, so step - 1 indexes the marker, and the bound check keeps
					// it inside the array.
					if(_achievement.step <= spStep.Length) {
						MapSceneEffectManager mapSceneEffect = MapSceneEffectManager.Instance;
						if(mapSceneEffect != null) {
							mapSceneEffect.ShowEffect(mapSceneEffect.starGetEffect, spStep[_achievement.step - 1].transform.position, 1);	
						}
					}				
					
					AchievementExManager.sharedManager.acceptReward(_achievement.index, this.objectRewardButton.transform.position);			
					this.SetNextAchievement();
				}
			});	
		}
		else
		{
			this.setStep(_achievement.step, true);
			
			if(_achievement.step <= spStep.Length) {
				MapSceneEffectManager mapSceneEffect = MapSceneEffectManager.Instance;
				if(mapSceneEffect != null) {
					mapSceneEffect.ShowEffect(mapSceneEffect.starGetEffect, spStep[_achievement.step - 1].transform.position, 1);	
				}
			}				
			
			AchievementExManager.sharedManager.acceptReward(_achievement.index, this.objectRewardButton.transform.position);			
			this.SetNextAchievement();
		}
	}
	
	private void SetNextAchievement()
	{
		// The last step goes straight to completed without looking up a next definition.
		if(_achievement.step == spStep.GetLength(0)) {
			objectStatus.SetActive(false);
			objectRewardButton.SetActive(false);
			objectReward.SetActive(false);
			objectCompleted.SetActive(true);
		} else {
			AchievementExData nextAchievement = GameDataManager.Instance.getAchievementExData(_achievement.category, _achievement.step + 1);
			if(nextAchievement != null) {
				// Uses that step's live counter and flags, so a step that is already cleared shows
				// its claim button at once.
				initItem(nextAchievement, AchievementExManager.sharedManager.getValue(nextAchievement.category),
				         AchievementExManager.sharedManager.isClearAchievement(nextAchievement.index),
				         AchievementExManager.sharedManager.isAcceptRewardAchievement(nextAchievement.index));	
			} else {
				// If no next step exists, the current step is redrawn with its current state.
				initItem(_achievement, AchievementExManager.sharedManager.getValue(_achievement.category),
				         AchievementExManager.sharedManager.isClearAchievement(_achievement.index),
				         AchievementExManager.sharedManager.isAcceptRewardAchievement(_achievement.index));	
			}
		}		
	}
}
