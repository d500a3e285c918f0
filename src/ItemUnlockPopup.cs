/*
 * Shows an unlock popup for one item button. It sets the icon and, a moment later, the localized
 * name, places the darkness over the button, and loads an optional tutorial animation chosen by
 * item type. When the next button appears, the item button is marked unlocked. The OK or back key
 * grants the item before the base class closes the popup: in the canvas version this goes through
 * the server behind the loading panel, otherwise it happens locally.
 */
using UnityEngine;

public class ItemUnlockPopup : PopupSmallAppear
{
    public UILabel itemNameLabel;
    public UISprite itemImage;

    ItemButton button;

    public GameObject objectAnimationLayer;
    Animator itemTutorialAnimator;
    public GameObject objectPlayButton;

    public void setItemButton(ItemButton _button, GameObject _messageReceiver, Vector3 _adjustPosForDarkness)
    {
        itemTutorialAnimator = null;

        button = _button;
        messageReceiver = _messageReceiver;

        itemImage.spriteName = _button.iconSprite.spriteName;

        // The popup appears from the button's own local position, and the darkness is offset from
        // that same point.
        appear(_button.transform.localPosition);

        darkness.transform.localPosition = _button.transform.localPosition + _adjustPosForDarkness;
        // The name label is filled 0.08 s later by setNameLate.
        Invoke("setNameLate" , 0.08f);

        if (itemTutorialAnimator != null && itemTutorialAnimator.gameObject.activeSelf == true)
        {
            Destroy(itemTutorialAnimator.gameObject);
        }

        objectPlayButton.SetActive(true);

        string path;

        // Maps the item type to an animation prefab path. Types with no animation return here,
        // leaving the animator null, so PlayTutorialAnimation does nothing.
        if (button.itemData.itemType == EItemType.BGame_M4)
        {
            path = "Prefab/Animation/M4";
        }
        else if (button.itemData.itemType == EItemType.BGame_M5 || button.itemData.itemType == EItemType.InGame_M5)
        {
            path = "Prefab/Animation/M5";
        }
        else if (button.itemData.itemType == EItemType.BGame_M6 || button.itemData.itemType == EItemType.InGame_M6)
        {
            path = "Prefab/Animation/M6";
        }
        else if (button.itemData.itemType == EItemType.BGame_RemoveOneColorPermanant)
        {
            path = "Prefab/Animation/Magicbrush";
        }
        else if (button.itemData.itemType == EItemType.BGame_AddMoveCount)
        {
            path = "Prefab/Animation/MovePlus";
        }
        else if (button.itemData.itemType == EItemType.BGame_RandomBomb)
        {
            path = "Prefab/Animation/Randombomb";
        }
        else if (button.itemData.itemType == EItemType.BGame_7Combo || button.itemData.itemType == EItemType.InGame_8Combo)
        {
            path = "Prefab/Animation/Combo9";
        }
        else if (button.itemData.itemType == EItemType.InGame_Shuffle)
        {
            path = "Prefab/Animation/Shuffle";
        }
        else if (button.itemData.itemType == EItemType.InGame_BombShuffle)
        {
            path = "Prefab/Animation/SuperShuffle";
        }
        else if(button.itemData.itemType == EItemType.InGame_RemoveOneArea)
        {
            path = "Prefab/Animation/Pickaxe";
        }
        else
            return;
        

        GameObject prefabObject = Resources.Load(path) as GameObject;
        // The animation instance is parented under objectAnimationLayer.
        GameObject newObj = NGUITools.AddChild(objectAnimationLayer, prefabObject);

        itemTutorialAnimator = newObj.GetComponent<Animator>();
        AnimationEvent ae = newObj.GetComponent<AnimationEvent>();

        // When the clip finishes, the play button is shown again.
        ae.OnAnimationFinished = OnTutorialAnimationEnded;
    }

    void setNameLate()
    {
        itemNameLabel.text = Localization.Get(button.itemData.name);
    }



    protected override void movePopupEnded()
    {
        base.movePopupEnded();
    }

    protected override void nextButtonAppeared()
    {
        button.isUnlocked = true;
        base.nextButtonAppeared();
    }

    protected override void okButtonClicked()
    {

        if (Utility.IS_CANVAS_VERSION)
        {
            LoadingPanel.Show();
            LoadingPanel.Status(Localization.Get("loading"));
            // The popup closes through base.okButtonClicked only once the server call returns,
            // whatever the success flag. The loading panel is hidden after that.
            button.giveFreeItemWhenUnlockedWithServer(delegate(bool success) {
                Debug.Log("GIVE!");
                base.okButtonClicked();
                LoadingPanel.Hide();
            });
        }
        else
        {
            button.giveOneWhenUnlocked();

            base.okButtonClicked();
        }
    }

    public void backkeyClicked()
    {
        // The back key takes the same path as OK, so it also grants the item.
        okButtonClicked();
    }

    public void PlayTutorialAnimation()
    { 
        // Hides the play button while the "action" state plays. OnTutorialAnimationEnded brings it
        // back.
        if( itemTutorialAnimator != null )
        {
            itemTutorialAnimator.Play("action");
            objectPlayButton.SetActive(false);
        }
    }

    public void OnTutorialAnimationEnded()
    {
        objectPlayButton.SetActive(true);
    }
}
