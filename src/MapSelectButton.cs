/*
 * Draws one stage button on the map from a MapData record and forwards clicks on unlocked stages.
 * setDatas picks the icon sprite name, stage number, star count, gift marker and timer from the
 * record plus saved progress. Along the way it records the stage on which each listed item
 * appears. The int overloads fetch the record from GameDataManager first. On click the plate zooms
 * to this button and MapSceneManager receives the stage, which builds the start popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapSelectButton : MapButtonWithoutUIButton 
{
	[SerializeField]
	MapData mData;
    public UILabel nLabel;
    public UISprite bgImage;
    public UISprite[] stars;
    public UISprite grayStarImage;

    public int chapter;
    public int level;

    public UISprite giftImage;

    public UISprite timeSprite;

    bool isUnlocked;

    protected override void initButtonAndSetAreaSprite() {
        base.initButtonAndSetAreaSprite();
        this.areaSprite = bgImage;
    }

    /// <summary>
    /// Logs a deprecation warning and ignores _isLocked; lock state comes from the fetched MapData.
    /// </summary>
    public void setDatas(int _chapter, int _level, bool _isLocked) {
        CGLog.Warning("DEPRECATED METHOD");
        mData = GameDataManager.Instance.getMapData(_chapter, _level);
        setDatas(mData);
    }
    public void setDataWithPrevData() {
        setDatas(mData);
    }
	
	public void setDatas(MapData _m)
	{
		mData = _m; 
		
		// A null record only resets the label to "0"; sprites, stars and markers keep whatever
		// they showed before.
		if (mData == null)
		{
			nLabel.text = "0";
			return;	
		}

        // While the save reports a locked ticket remaining for this index, the number, icon and
        // gift are made invisible; the test-version flag bypasses this.
        if (ProcessSaveManager.sharedManager.isLockedTicketRemained(mData.GetIndex()) && !UserDataManager.Instance.isTestVersion)
        {
            nLabel.alpha = 0f;
            bgImage.alpha = 0f;
            giftImage.alpha = 0f;
        }
        else
        {
            nLabel.alpha = 1f;
            bgImage.alpha = 1f;
            giftImage.alpha = 1f;
        }
		
		string imageName = string.Empty;
		
        isUnlocked = mData.isUnlocked;
        EGameSuccessType type = mData.firstSuccessType;

        // get spacial theme
        StageEventData eventData = GameDataManager.Instance.getStageEventData(_m.GetIndex() + 1);
        if (eventData != null
            && eventData.eventType == EStageEventType.Theme)
        {
            imageName = "map_icon_mirror";
        }
        else
        {
            // Locked stages get "map_icon_lock"; unlocked ones append a suffix, e.g. a boss stage
            // becomes "map_icon_boss", and a success type with no case leaves just "map_icon_".
            imageName = (!isUnlocked)? "map_icon_lock" : "map_icon_";

            if (isUnlocked)
            {
                if (mData.bossID >= 0)
                {
                    imageName += "boss";
                }
                else
                {
                    switch (type)
                    {
                        case EGameSuccessType.GatherMarble:
                            imageName += "mirror";
                            break;
                        case EGameSuccessType.RemoveShadow:
                            imageName += "cloud";
                            break;
                        case EGameSuccessType.ShootDwarf:
                            imageName += "dwarf";
                            break;
                        case EGameSuccessType.OverScore:
                            imageName += "score";
                            break;
                        case EGameSuccessType.AchieveMission:
                        case EGameSuccessType.BreakMirror:
                            imageName += "mission";
                            break;
                        case EGameSuccessType.CollectSomething:
                            imageName += "collect";
                            break;
                        case EGameSuccessType.MakeExplosiveBomb:
                            imageName += "pot";
                            break;
                    }
                }
            }
        }

		bgImage.spriteName = imageName;
        
		// GetIndex is zero-based, so index 0 shows "1"; locked stages show no number and hide the
		// gray star backing.
		int stageIndex = mData.GetIndex() + 1;
        if (isUnlocked) {
            
            nLabel.text = stageIndex.ToString();
            grayStarImage.alpha = 1f;
        }
        else {
		    nLabel.text = string.Empty;
            grayStarImage.alpha = 0f;
        }
        nLabel.depth = 5;
		
        int maxScore = UserDataManager.Instance.maxScore(mData.GetIndex());
        int starCount = mData.starCount(maxScore);
		
		// All three stars are hidden first, so a count outside 1 to 3 shows none; e.g. a count of
		// 2 lights stars[0] and stars[1].
		for  (int i = 0; i < 3; i++)
		{
            stars[i].alpha = 0f;
		}

        switch (starCount)
        {
            case 1:
                stars[0].alpha = 1f;
                break;
            case 2:
                stars[0].alpha = 1f;
                stars[1].alpha = 1f;
                break;
            case 3:
                stars[0].alpha = 1f;
                stars[1].alpha = 1f;
                stars[2].alpha = 1f;
                break;
        }

        // get item data
        List<EItemType> itemList = new List<EItemType>();
        if (_m.itemBeforeGameList != null)
        {
            foreach (EItemType item in _m.itemBeforeGameList)
            {
                itemList.Add(item);
                // Recording happens before the gift check below, which reads back the appear index
                // for each item.
                ProcessSaveManager.sharedManager.AddItemAppearMapIndex(item, _m.GetIndex());
            }
        }

        if (_m.itemInGameList != null)
        {
            foreach (EItemType item in _m.itemInGameList)
            {
                itemList.Add(item);
                ProcessSaveManager.sharedManager.AddItemAppearMapIndex(item, _m.GetIndex());
            }
        }

        bool hasNewItem = false;
        foreach (EItemType item in itemList)
        {
            // The gift shows only if some listed item is still locked, was recorded as appearing
            // on this stage, and the player has not passed it; e.g. MaxReachedStageNumber 5
            // qualifies index 5 but not index 4.
            if (!ProcessSaveManager.sharedManager.IsUnlockedItem(item)
                && ProcessSaveManager.sharedManager.GetItemAppearMapIndex(item) == _m.GetIndex()
                && GameDataManager.Instance.MaxReachedStageNumber <= _m.GetIndex()
                )
            {
                hasNewItem = true;
                break;
            }
        }

        if (hasNewItem)
        {
            this.giftImage.gameObject.SetActive(true);
        }
        else
        {
            this.giftImage.gameObject.SetActive(false);
        }


        // The timer is hidden when there is no time limit or the stage is locked, and shown again
        // when a redraw finds it timed and open.
        if (mData.getTimeLimit() <= 0 || !isUnlocked) 
        {
            timeSprite.alpha = 0f;
        }
        else
        {
            timeSprite.alpha = 1f;
        }
	}
	
	
	public void setDatas(int _chapter, int _level)
	{
		mData = GameDataManager.Instance.getMapData(_chapter, _level);
		setDatas(mData);
	}
	
	// event of buttons
	protected override void OnClick() 
	{		
        // Locked stages ignore clicks; the plate zoom is set before the manager builds its popups.
        if (mData.isUnlocked)
        {
		    MapPlateDraggable p = GameObject.FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
            p.setZoom(true, this);
		
		    // send message to manager
		    MapSceneManager m = GameObject.FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
		    m.mapSceneSelected(mData);
        }
	}
	
    public MapData mapData {
        get {
            return this.mData;
        }
    }
}
