/*
 * Popup that lists one achievement row per category and is filled 0.1 seconds after opening. For
 * each category it sorts the definitions by step and shows the first one that is not cleared, or
 * cleared but not claimed, or the last step once all are claimed. It then scales itself to the
 * window and shows accepted over total counts. That count is refreshed whenever
 * AchievementAcceptReward is posted, and the observer is removed on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementPopup : PopupNormalBig {
	public UIGrid grid;
	public GameObject achievementItem;
	public UISprite spriteGameCenter;
	public GameObject objectGameCenter;
	public UILabel labelClearStatus;
	
	// Use this for initialization
	protected override void initPopup () {
		// Registered before base setup, so claims made from the rows always update the label.
		SceneSingleton<NotificationCenter>.Instance.AddObserver(this.OnAchievementAcceptReward, Message.AchievementAcceptReward);

		base.initPopup ();
		
		if(Utility.ANDROID_GOOGLE_PLAY) {
			this.spriteGameCenter.spriteName = "icon_google";
		}
		else if(Utility.ANDROID_AMAZON) {
			this.spriteGameCenter.spriteName = "amazon_game_circle";
		}
		
		// Called by name, so the string must match the private method below.
		Invoke("initItem", 0.1f);		
	}

	private void OnDestroy() {
		if (SceneSingleton<NotificationCenter>.Instance != null) {
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(this.OnAchievementAcceptReward);
		}
	}
	
	public void closeButtonClicked() {
		moveOut(true);
	}
	
	private void initItem() {
		if(grid == null) {
			CGLog.Warning("grid object is not assign.");
			return;
		}
		
		List<string> categoryList = GameDataManager.Instance.getAchievementExCategoryList();

		foreach(string category in categoryList) {
			List<AchievementExData> achievementList = GameDataManager.Instance.getAchievementExDataList(category);

			achievementList.Sort(new IAchievementSort.Sort_Achievement_Step());
			
			AchievementExData target = null;
			
			foreach(AchievementExData achievement in achievementList) {				
				if(!AchievementExManager.sharedManager.isClearAchievement(achievement.index)) {
					target = achievement;
					break;
				}
				else {
					if(!AchievementExManager.sharedManager.isAcceptRewardAchievement(achievement.index)) {
						target = achievement;
						break;
					}
					else {
						// Assumes steps are numbered 1 to Count. A category with no matching step
						// gets no row.
						if(achievement.step == achievementList.Count) {
							target = achievement;
							break;
						}
					}
				}
			}
			
			if(target != null) {
				// Placed under the grid with position and scale reset, so grid.Reposition controls
				// the layout.
				GameObject itemObject = Instantiate(achievementItem, new Vector3(0f, 0f, 1f), Quaternion.identity) as GameObject;
				itemObject.transform.parent = grid.transform;
				itemObject.transform.position = new Vector3(0f, 0f, 0f);
				itemObject.transform.localScale = new Vector3(1f, 1f, 1f);
				
				AchievementItemCell cell = itemObject.GetComponent<AchievementItemCell>();
				cell.initItem(target, AchievementExManager.sharedManager.getValue(target.category),
				            AchievementExManager.sharedManager.isClearAchievement(target.index),
				            AchievementExManager.sharedManager.isAcceptRewardAchievement(target.index));	
			}
		}
		
		grid.Reposition();
		
		float windowScale = Utility.WindowScaleFactor;
		
		// For example, a factor of 1.6 is capped at 1.4 and becomes 1.302, or about 1.237 on
		// tablets. Factors of 1 or less are left as they are on phones.
		if(windowScale > 1.4f) {
			windowScale = 1.4f;
		}
		
		if(windowScale > 1f) {
			windowScale *= 0.93f;
		}
		
		if(Utility.isTablet) {
			windowScale *= 0.95f;
		}
		
		this.gameObject.transform.localScale = new Vector3(windowScale, windowScale, windowScale);
		
		this.updateAchievementStatus();
	}	

	protected void OnAchievementAcceptReward(Notification notification) {
		this.updateAchievementStatus();
	}
	
	protected void updateAchievementStatus() {
		// Accepted rewards against all defined achievements.
		int totalCount = GameDataManager.Instance.getAchievementExCount();
		int clearCount = AchievementExManager.sharedManager.getClearCount();
		this.labelClearStatus.text = clearCount.ToString() + "/" + totalCount.ToString();
	}
	
	public void onGameCenterButtonClicked() {
		AchievementExManager.sharedManager.showAchievementsUI();
	}
}
