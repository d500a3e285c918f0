using UnityEngine;
using System.Collections.Generic;

#if !UNITY_WP8
using Facebook.Unity;
#endif

public class MagicSwampEnchantPopup : PopupNormalBig
{
    public MagicSwampManager magicSwampManager;

    int _row;
    int _col;
    ETileType _srcBombType;

    public UISprite spriteSrcBomb;
    public UILabel labelCount;

    GemBuyPopup gemPopup;

    int totalCount = 0;
    int curCount = 0;

    int price = 500;

	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}

    void okButtonClicked()
    {
        if (Utility.IS_CANVAS_VERSION)
        {
            if (UserDataManager.Instance.canUseMoney(price))
            {
                LoadingPanel.Show();
                LoadingPanel.Status(Localization.Get("loading"));
                NetworkHandlerEx.Instance.buyItem(EItemKindType.Other, 10 , false, delegate(NetworkResult result) {
                    LoadingPanel.Hide();
                    if (NetworkHandlerCallback.onBuyItem(result))
                    {
                        SoundManager.playCoinSound();
                        MakeEnchantBomb();

                        Dictionary<string, object> eventParams = new Dictionary<string, object>();
                        eventParams.Add("place", "magic_swamp");
                        FB.LogAppEvent("coin_use", price, eventParams);
                    }
                });

            }
            else
            {
                Dictionary<string, object> eventParams = new Dictionary<string, object>();
                eventParams.Add("type", "magic_swamp");
                FB.LogAppEvent("coin_lack", 1, eventParams);

                gemPopup = GemBuyPopup.MakeGemPopup();
                if (gemPopup == null)
                    return;
            }

        }
        else
        {
            if (!UserDataManager.Instance.addMoney(-price))
            {
                Dictionary<string, object> eventParams = new Dictionary<string, object>();
                eventParams.Add("type", "magic_swamp");
                FB.LogAppEvent("coin_lack", 1, eventParams);

                gemPopup = GemBuyPopup.MakeGemPopup();
                if (gemPopup == null)
                    return;
            }
            else
            {
                Dictionary<string, object> eventParams = new Dictionary<string, object>();
                eventParams.Add("place", "magic_swamp");
                FB.LogAppEvent("coin_use", price, eventParams);

                SoundManager.playCoinSound();
                MakeEnchantBomb();
            }
        }
    }

    void MakeEnchantBomb()
    {
        if (magicSwampManager != null)
        {
            magicSwampManager.EnchantBomb(_row, _col);

            ETileType srcBombType = ETileType.Normal;
            StCoordData NextData = magicSwampManager.PopBomb(out srcBombType);

            if (NextData != null)
            {
                DisplayFirstEnchantData(NextData.row, NextData.col, srcBombType);
            }
            else
            {
                moveOut(true);
            }
        }
    }

	void closeButtonClicked()
    {
        if (magicSwampManager != null)
        {
		    magicSwampManager.RemoveBomb(_row, _col);
        }

        ETileType srcBombType = ETileType.Normal;
        StCoordData NextData = magicSwampManager.PopBomb(out srcBombType);
        if (NextData != null)
        {
            DisplayFirstEnchantData(NextData.row, NextData.col, srcBombType);
        }
        else
        {
            moveOut(true);
        }
	}

    public void SetData(int _count)
    {
        totalCount = _count;
        curCount = 1;

        if (totalCount == 1)
        {
            labelCount.gameObject.SetActive(false);
        }

        ETileType srcBombType = ETileType.Normal;
        StCoordData NextData = magicSwampManager.PopBomb(out srcBombType);

        if (NextData != null)
        {
            DisplayFirstEnchantData(NextData.row, NextData.col, srcBombType);
        }
    }

    void DisplayFirstEnchantData(int row, int col, ETileType bombType)
    {
        _row = row;
        _col = col;
        _srcBombType = bombType;

        string spriteName = TileSprite.GetTileSpriteName(_srcBombType);
        spriteSrcBomb.spriteName = spriteName;

        labelCount.text = curCount.ToString() + " of " + totalCount.ToString();
        curCount++;
    }
}
