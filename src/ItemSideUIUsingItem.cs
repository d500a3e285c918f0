/*
 * Builds the four-slot toy bar of item buttons, either the pre-game map bar or the in-game bar,
 * from one map's item list, and then chains unlock popups. setMapData picks the list by sceneType
 * and clones four buttons from buttonSample. It fills each slot and registers every real item with
 * ProcessSaveManager's unlock queue. On the map scene it then calls showUnlockPopup, which clears
 * the current popup and, after a short delay, takes the next queued button. Each ItemUnlockPopup
 * receives this object as its message receiver.
 */
using UnityEngine;
using System.Collections.Generic;


public class ItemSideUIUsingItem : ItemSideUIComponent
{
    //this component shows item buttons using both in BGame toy bar and InGame toy bar
    public EItemSideUISceneType sceneType;

    public ItemButton buttonSample;
    public ItemUnlockPopup unlockPopupSample;

    ItemUnlockPopup currentUnlockPopup;

    /// <summary>
    /// Holds only the buttons that got a real item, so refreshButtons never touches empty slots.
    /// </summary>
    List<ItemButton> buttons;

    protected override void initComponent()
    {

        // The list is created here, so initComponent must run before setMapData adds to it.
        base.initComponent();

        // set buttons
        buttons = new List<ItemButton>();
    }

    public void setMapData(MapData _m)
    {
        if (_m == null)
        {
            CGLog.Warning("WHAT");
            return;
        }


        List<EItemType> usedItems = new List<EItemType>();

        List<EItemType> items = null;

        // Any sceneType other than Map or Game leaves items null, and the method returns before
        // any button is made.
        switch (sceneType)
        {
            case EItemSideUISceneType.Map:
                items = _m.itemBeforeGameList;
                break;
            case EItemSideUISceneType.Game:
                items = _m.itemInGameList;
                break;
        }

        if (items == null)
        {
            return;
        }

        foreach (EItemType item in items)
        {
            usedItems.Add(item);
        }

        UIAtlas atlas = AtlasLoader.Loader.commonAtlas;

        float buttonGapHorizontal = 0f;
        float hozPos = 0f;
        float yPos = 0f;


        // The buttons sit at x = hozPos + i * gap. In game that gives 179, 88, -3, -94, running
        // right to left. In the lobby it gives -129.7, -39.9, 49.9, 139.7, running left to right.
        if (sceneType == EItemSideUISceneType.Game)
        {
            // In game toy bar
            buttonGapHorizontal = -91f;
            hozPos = 179f; // when button count is 4
            yPos = -113f;

            gameObject.transform.localScale = new Vector3(0.87f, 0.87f, 0.87f);
        }
        else
        {
            // Lobby toy bar
            buttonGapHorizontal = 89.8f;
            hozPos = -129.7f; // when button count is 4
            yPos = -97.5f;
        }

        // make buttons
        for (int i = 0; i < 4; i++)
        {
            // There are always exactly four slots. Items past the fourth are ignored, and slots
            // beyond the list show as empty. A clone lacking ItemButton is skipped but stays in
            // the hierarchy.
            GameObject o = NGUITools.AddChild(this.gameObject, buttonSample.gameObject);
            ItemButton thisButton = o.GetComponent<ItemButton>();
            if (thisButton == null)
                continue;
            float posX = 0f;
            float posY = 0f;

            if (sceneType == EItemSideUISceneType.Game)
            {
                posX = hozPos + i * buttonGapHorizontal;
                posY = yPos;
            }
            else
            {
                posX = hozPos + i * buttonGapHorizontal;
                posY = yPos;
            }

            Vector3 pos = new Vector3(posX, posY, 0f);
            thisButton.transform.localPosition = pos;
            thisButton.buyComponent = buyComponent;
            thisButton.plateUIType = sceneType == EItemSideUISceneType.Game ? EItemSideUIType.GameItem : EItemSideUIType.StageItem;
            // A bossID of 0 or more marks the stage as a boss stage.
            thisButton.isBossStage = (_m.bossID >= 0);
            if (i < usedItems.Count)
            {
                EItemType type = usedItems[i];
                // An Invalid entry shows as an empty slot and is not added to buttons.
                if (type == EItemType.Invalid)
                {
                    thisButton.setEmptyItem();
                }
                else
                {
                    thisButton.setIndex(i);
                    thisButton.setItemType(type);
                    buttons.Add(thisButton);
                    //check unlock
                    bool isInserted = ProcessSaveManager.sharedManager.addItemButtonToQueue(thisButton, _m.GetIndex());
                    // A true result means the button was queued for an unlock popup, so it starts
                    // locked. ItemUnlockPopup sets it unlocked once the popup's next button
                    // appears.
                    if (isInserted)
                    {
                        thisButton.isUnlocked = false;
                    }
                    else
                    {
                        thisButton.isUnlocked = true;
                    }


                }
            }
            else
            {
                thisButton.setEmptyItem();
            }
        }


        // Unlock popups start automatically only on the map scene. The game scene must call
        // showUnlockPopup itself.
        if (sceneType == EItemSideUISceneType.Map)
        {
            showUnlockPopup();
        }
    }

    public void showUnlockPopup()
    {
        smallPopupClosed();
    }

    /// <summary>
    /// Destroys any open popup, then schedules makeNewUnlockPopup 0.32 s later. Each call shows at
    /// most one popup.
    /// </summary>
    void smallPopupClosed()
    {
        if (currentUnlockPopup != null)
        {
            Destroy(currentUnlockPopup.gameObject);
            currentUnlockPopup = null;
        }

        Invoke("makeNewUnlockPopup", 0.32f);
    }

    void makeNewUnlockPopup()
    {
        // Returns null when the unlock queue is empty, and then no popup is made.
        ItemButton button = ProcessSaveManager.sharedManager.popUnlockedItemButton();
        if (button != null)
        {
            GameObject popupObject = NGUITools.AddChild(gameObject, unlockPopupSample.gameObject);
            currentUnlockPopup = popupObject.GetComponent<ItemUnlockPopup>();
            if (currentUnlockPopup == null)
                return;

            if (sceneType == EItemSideUISceneType.Game)
            {
                currentUnlockPopup.transform.localPosition = new Vector3(0f, 150f, 0f);
            }

            // Negating this bar's local position and adding a per-scene offset lines the popup's
            // darkness up with the button.
            Vector3 adjustForDarkness = sceneType == EItemSideUISceneType.Map ? new Vector3(-9f, 35f, 0f) : new Vector3(-6f, 1f, 0f);

            currentUnlockPopup.setItemButton(button, gameObject, gameObject.transform.localPosition * -1 + adjustForDarkness);
        }
    }

    public void refreshButtons()
    {
        foreach (ItemButton button in buttons)
        {
            button.refreshButton();
        }
    }

    /// <summary>
    /// Refunds the price of every stocked item and then clears the item dictionary. For example,
    /// stocked items priced 100 and 300 give back 400.
    /// </summary>
    public override void cancelItem()
    {
        List<EItemType> readyedItems = GameManager.Instance.getItemsByStatus(EItemStatus.Stocked);

        foreach (EItemType item in readyedItems)
        {
            ItemMetaData itemdata = GameDataManager.Instance.getItemData(item);

            UserDataManager.Instance.addMoney(itemdata.price);
        }

        GameManager.Instance.clearItemDic();
    }

    /// <summary>
    /// Items are applied elsewhere, so there is nothing to do here.
    /// </summary>
    public override void useItem()
    {
        //do nothing in this component
    }
}
