/*
 * Drives the in-game item side panel and the continue offer shown when a level fails. Awake picks
 * the extra-chance item type from the move or time limit, loads that type's item list, builds the
 * side UI, and records shown and hidden positions. It also subscribes to option-UI notifications,
 * which OnDestroy removes. gameOver opens a BuyMoreChancePopup. gameContinued applies the item
 * matching purchasedItemEtcSkuKey, counts the continue and resumes the tile manager, while
 * gameFailed reports failure. isShowing slides the side panel and ignores requests while a slide
 * is running.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSceneItemUIManager : MonoBehaviour
{
	public ItemSideUIManager sideUIManager;
	
	public GameSceneItemUsingUIManager itemUsingUIObject;
	
	public BuyMoreChancePopup moreChancePopupSample;
	
	private BuyMoreChancePopup moreChancePopup;
	/// <summary>
	/// When neither a move limit nor a time limit is set, Awake leaves this at the enum default;
	/// resetEtcItemData falls back to AddMoreMoveWhenFail instead.
	/// </summary>
	private EEtcItemType itemType;
	
	private List<ItemEtcData> itemDataList;

	private TileManager tManager;
	
	private Vector3 itemHidePosition;
	private Vector3 itemShowPosition;
	
	/// <summary>
	/// Set while a slide tween runs and cleared by showingMoveEnded; isShowing requests that arrive
	/// meanwhile are dropped, not queued.
	/// </summary>
	private bool sideUIAnimating = false;
	
	/// <summary>
	/// Makes gameFailed notify the tile manager at most once.
	/// </summary>
	private bool alreadyFailed = false;
	
	/// <summary>
	/// Continues used so far; it indexes currentItemData and is mirrored to
	/// GameManager.gameOverCount.
	/// </summary>
	private int gameOverCount;	

	
	/// <summary>
	/// SKU of the bought continue item, matched against itemDataList by gameContinued;
	/// resetEtcItemData clears it whenever a new popup is built.
	/// </summary>
	public string purchasedItemEtcSkuKey;
	
	void Awake()
	{
		// A move limit takes precedence when both a move and a time limit are set.
		if( GameManager.Instance.getMoveCountLimit() > 0 )
		{
			itemType = EEtcItemType.AddMoreMoveWhenFail;
		}
		else if( GameManager.mapData.getTimeLimit() > 0.0f )
		{
			itemType = EEtcItemType.AddMoreTimeWhenFail;
		}

		itemDataList = GameDataManager.Instance.getAllEtcItemDatas( itemType );
		
		if( itemDataList == null || itemDataList.Count <= 0 )
		{
			CGLog.Error( "CANNOT FIND ETC ITEM DATA" );
		}
		
		tManager = TileManager.Instance;

		sideUIManager.makingUIType = EItemSideUIType.GameItem;
		sideUIManager.resetItemWithMapData( GameManager.mapData );
		
		// The panel's scene position counts as shown; hidden is 120 units lower.
		itemShowPosition = sideUIManager.gameObject.transform.localPosition;
		itemHidePosition = itemShowPosition;
		itemHidePosition.y -= 120.0f;
		
		gameOverCount = 0;
		GameManager.Instance.gameOverCount = gameOverCount;

		// message
		SceneSingleton<NotificationCenter>.Instance.AddObserver( OnHideOptionUI, Message.HideOptionUI );
		SceneSingleton<NotificationCenter>.Instance.AddObserver( OnShowOptionUI, Message.ShowOptionUI );
	}
	
	public bool isShowing
	{
		set
		{
			if( !sideUIAnimating )
			{
				sideUIAnimating = true;

				Vector3 position = ( value )? itemShowPosition : itemHidePosition;
				
				// If the panel already sits at the target, no tween would fire the callback, so
				// the guard is released at once.
				if( sideUIManager.gameObject.transform.localPosition == position )
				{
					showingMoveEnded();
				}
				else
				{
					TweenPosition tp = TweenPosition.Begin( sideUIManager.gameObject, 0.3f, position );
					tp.steeperCurves = true;
					tp.method = ( value )? UITweener.Method.EaseOut : UITweener.Method.EaseIn;
					// The callback is named by string, so renaming showingMoveEnded would leave
					// sideUIAnimating stuck and every later isShowing request ignored.
					tp.callWhenFinished = "showingMoveEnded";
					tp.eventReceiver = this.gameObject;
				}
			}
		}
	}
	
	private void showingMoveEnded()
	{
		sideUIAnimating = false;
	}
	
	/// <summary>
	/// Index is gameOverCount clamped to 0..Count-2, which keeps the last entry out of the regular
	/// offers; e.g. with 4 items, counts 0,1,2,3 give 0,1,2,2, and with 1 item Count-2 is -1 and
	/// clamps to 0.
	/// </summary>
	private ItemEtcData currentItemData
	{
		get
		{
			if( itemDataList == null || itemDataList.Count <= 0 )
				return null;
			
			int tIndex = gameOverCount;
			
			if( tIndex > itemDataList.Count - 2 )
			{
				tIndex = itemDataList.Count - 2;
			}

			if( tIndex < 0 )
			{
				tIndex = 0;
			}

			return itemDataList[ tIndex ];
		}
	}
	
	private void resetEtcItemData()
	{
		// A time-bomb failure wins over the move and time limits; with none of them, moves are
		// offered.
		if( GameManager.Instance.getGameFailType() == EGameFailType.TimeBombCountdownEnded )
		{
			itemType = EEtcItemType.AddMoreCountdownWhenFailTimeBomb;
		}
		else if( GameManager.Instance.getMoveCountLimit() > 0 )
		{
			itemType = EEtcItemType.AddMoreMoveWhenFail;
		}
		else if( GameManager.mapData.getTimeLimit() > 0.0f )
		{
			itemType = EEtcItemType.AddMoreTimeWhenFail;
		}
		else
		{
			itemType = EEtcItemType.AddMoreMoveWhenFail;
		}
		
		itemDataList = GameDataManager.Instance.getAllEtcItemDatas( itemType );
		
		if( itemDataList == null || itemDataList.Count <= 0 )
		{
			CGLog.Error( "CANNOT FIND ETC ITEM DATA" );
		}
		
		// Clears any earlier purchase so it is not applied again after this popup.
		purchasedItemEtcSkuKey = null;
	}
	
	/// <summary>
	/// Returns true when a popup is shown or one already exists. Returns false when no offer
	/// applies: no item data, a map index below 5, or a sample lacking BuyMoreChancePopup. The
	/// existing item list is checked before resetEtcItemData reloads it for the current failure
	/// type.
	/// </summary>
	public bool gameOver()
	{
		if( currentItemData == null )
		{
			return false;
		}
		
		if( GameManager.mapData.GetIndex() < 5 )
		{
			return false;
		}
		
		if( moreChancePopup != null )
		{
			return true;
		}
		
		resetEtcItemData();
		
		GameObject go = NGUITools.AddChild( UIPanelFinder.Panel.gameObject, moreChancePopupSample.gameObject );
		
		moreChancePopup = go.GetComponent<BuyMoreChancePopup>();
		
		if( moreChancePopup == null )
		{
			return false;
		}
		
		ItemEtcData bonusItem = null;
		
		// The last list entry is offered as an extra bonus only on the first failure.
		if( gameOverCount == 0 )
		{
			bonusItem = itemDataList[itemDataList.Count - 1];
		}

		moreChancePopup.setEtcData( currentItemData, bonusItem );
		
		moreChancePopup.gameOverCount = gameOverCount;

		GameSceneSound.Instance.stopBGM();


		return true;
	}
	
	/// <summary>
	/// Increments the count first, so both GameManager and the next currentItemData see it. The
	/// purchased item's value then goes to moves, time or time-bomb countdown by itemType. With no
	/// SKU match nothing is added, and the tile manager gets ETileType.Normal as the bonus tile.
	/// </summary>
	private void gameContinued()
	{
		gameOverCount ++;


		ItemEtcData bonusItem = null;
		foreach( ItemEtcData e in itemDataList)
		{
			if(e.inAppPurchaseSKUID == purchasedItemEtcSkuKey)
			{
				bonusItem = e;
				break;
			}
		}
		
		if( bonusItem != null )
		{
			if( itemType == EEtcItemType.AddMoreMoveWhenFail )
			{
				GameManager.Instance.addMoveCountLimit( bonusItem.itemValue );
			}
			else if( itemType == EEtcItemType.AddMoreTimeWhenFail )
			{
				GameManager.Instance.addTime( bonusItem.itemValue );
			}
			else if( itemType == EEtcItemType.AddMoreCountdownWhenFailTimeBomb )
			{
				GameManager.Instance.addTimebombCountdown( bonusItem.itemValue );
			}
		}
		
		GameManager.Instance.gameOverCount = gameOverCount;
		
		GameManager.Instance.continueGame();
		
		tManager.continuePopupClosed( true, bonusItem != null ? bonusItem.bonusBombTileType : ETileType.Normal );
	}
	
	private void gameFailed()
	{
		if( alreadyFailed )
		{
			return;
		}

		alreadyFailed = true;
		
		CGLog.Normal( "gameFailed sent" );
		
		tManager.continuePopupClosed( false );
	}
	
	public void refreshItem()
	{
		// Exact type comparison, so a subclass of ItemSideUIUsingItem is not refreshed.
		if( sideUIManager.component.GetType() == typeof( ItemSideUIUsingItem ) )
		{
			ItemSideUIUsingItem usingSide = ( ItemSideUIUsingItem )( sideUIManager.component );
			
			usingSide.refreshButtons();
		}
	}
	
	/// <summary>
	/// Swaps this panel for the confirm panel; its OK and Cancel handlers bring this one back.
	/// </summary>
	public void pickaxeReady()
	{
		isShowing = false;
		itemUsingUIObject.isShowing = true;
	}

	// message callbacks
	protected void OnHideOptionUI( Notification notification )
	{
		if( sideUIManager != null )
		{
			sideUIManager.gameObject.SetActive( false );
		}
	}

	protected void OnShowOptionUI( Notification notification )
	{
		if( sideUIManager != null )
		{
			sideUIManager.gameObject.SetActive( true );
		}
	}

	void OnDestroy()
	{
		// Unsubscribing is skipped when the scene's notification centre instance is null.
		if( SceneSingleton<NotificationCenter>.Instance != null )
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver( OnHideOptionUI );
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver( OnShowOptionUI );
		}
	}
}
