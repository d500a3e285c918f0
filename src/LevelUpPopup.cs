/*
 * Level-up popup that shows the current level on init and logs an AchieveLevel event with the
 * level and the highest stage reached. It also refills hearts and plays the level-up effect when a
 * map effect manager exists.
 */
using UnityEngine;

public class LevelUpPopup : PopupNormalBig
{

    public UILabel levelLabel;

    protected override void initPopup()
    {
        base.initPopup();

        int lv = UserDataManager.Instance.currentLevel;
        levelLabel.text = lv.ToString();

        int maxHeart = UserDataManager.Instance.maxHeart;


        int reachedStage = GameDataManager.Instance.MaxReachedStageNumber;

        // Analytics
        EventLogManager.sharedManager.saveEvent("AchieveLevel", lv.ToString(), reachedStage.ToString());

        UserDataManager.Instance.refillHeart();

        MapSceneEffectManager mapEffectManager = MapSceneEffectManager.Instance;
        if (mapEffectManager != null)
            mapEffectManager.ShowEffect(mapEffectManager.levelUp, Vector3.zero, 0);
    }


    void levelUpPopupClose()
    {
        // Closes the popup when the level-up close action fires.
        moveOut(true);
    }
}
