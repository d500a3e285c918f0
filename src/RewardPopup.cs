/*
 * Fills a popup for a map reward. Stamina and money rewards get their own icon, while item and
 * other types keep the current sprite dimmed to 0.1 alpha. The value label reads "x N", and
 * messageName is set to rewardPopupClosed.
 */
using UnityEngine;

public class RewardPopup : UpperDefaultPopup
{
	public UILabel descLabel;
	public UILabel valueLabel;
	public UISprite rewardItemSprite;

	public void setRewardData(OnMapRewardData _data)
	{

		string spriteName = string.Empty;
		switch(_data.type)
		{
		case EOnMapRewardType.Stamina:
			spriteName = "reward_stemina";
			break;
		case EOnMapRewardType.Money:
			spriteName = "reward_coin";
			break;
		case EOnMapRewardType.Item_BeforeGame:
		case EOnMapRewardType.Item_InGame:
			rewardItemSprite.alpha = 0.1f;
			break;
		default:
			rewardItemSprite.alpha = 0.1f;
			break;
		}
		
		messageName = "rewardPopupClosed";
		if(spriteName.Equals(string.Empty) == false)
			rewardItemSprite.spriteName = spriteName;

		valueLabel.text = "x " + _data.rewardValue.ToString();
	}
}
