/*
 * Item metadata for after-game items. It reads an etc-item type and a bonus code from the item's
 * XML node. The bonus code is mapped to the tile type of the bomb it grants.
 */
using System.Xml;
using UnityEngine;

public class ItemEtcData : ItemMetaData
{
	enum EBonusBombTileType
	{
		Invalid = -1,
		Normal,
		M4,
		M5,
		M6,
		Cross,
		Diamond,
		BigCross,
	}

	public ItemEtcData(XmlNode _n) : base(_n, EItemKindType.AfterGame)
	{
		//load type
		int type = Utility.XmlParseInt (_n, "type");
		mEtcItemType = (EEtcItemType) type;
		int bonus = Utility.XmlParseInt (_n, "bonus");
		EBonusBombTileType bonusBombTileType = (EBonusBombTileType) bonus;
		mBonusBombTileType = ETileType.Invalid;
		// For example, a bonus of 4 is Cross and gives Explosive_3COMBO. Codes outside the listed
		// cases, including -1, leave the tile type Invalid.
		switch (bonusBombTileType) {
		case EBonusBombTileType.Normal:
			mBonusBombTileType = ETileType.Normal;
			break;
		case EBonusBombTileType.M4:
			mBonusBombTileType = ETileType.Bomb_M4;
			break;
		case EBonusBombTileType.M5:
			mBonusBombTileType = ETileType.Bomb_M5;
			break;
		case EBonusBombTileType.M6:
			mBonusBombTileType = ETileType.Bomb_M6;
			break;
		case EBonusBombTileType.Cross:
			mBonusBombTileType = ETileType.Explosive_3COMBO;
			break;
		case EBonusBombTileType.Diamond:
			mBonusBombTileType = ETileType.Explosive_5COMBO;
			break;
		case EBonusBombTileType.BigCross:
			mBonusBombTileType = ETileType.Explosive_7COMBO;
			break;
		}

	}

	private EEtcItemType mEtcItemType;
	public EEtcItemType etcItemType {
		get { return mEtcItemType; }
	}

	private ETileType mBonusBombTileType;
	public ETileType bonusBombTileType {
		get { return mBonusBombTileType; }
	}

}
