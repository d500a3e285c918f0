using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// State kept while the app runs, and the progress that outlives it. Session flags: the first
/// pass through the start scenes, and a scene change under way. Ticket unlocks are kept as the
/// highest unlocked ticket index (tickets open in order), item unlocks as the list of items whose
/// introduction was shown; both are saved through Utility. Buttons of newly met items wait in a
/// queue for their unlock popups.
/// </summary>
public class ProcessSaveManager
{
	private static ProcessSaveManager singletonInstance;
	public static ProcessSaveManager sharedManager {
		get {
			if(singletonInstance == null) {
				singletonInstance = new ProcessSaveManager();
			}
			return singletonInstance;
		}
	}
	
	private const string lastUnlockedTicketPath = "lastUnlockedTicketIndex";
	private const string unlockedItemPath = "unlockedItemList";
	
	public bool isGameJustStarted = true;
	public bool sceneWillChange = false;
	
	private int lastUnlockedTicketIndex;
	private List<EItemType> unlockedItemList;
	private Queue<ItemButton> unlockedItemButtonQueue = new Queue<ItemButton>();
	private Dictionary<EItemType, int> itemAppearMapIndexDic = new Dictionary<EItemType, int>();
	
	public ProcessSaveManager() {
		if(Utility.isValueStored(lastUnlockedTicketPath)) {
			lastUnlockedTicketIndex = Utility.loadValue<int>(lastUnlockedTicketPath);
		}
		else {
			lastUnlockedTicketIndex = -1;
		}
		unlockedItemList = Utility.loadList<EItemType>(unlockedItemPath);
	}
	
	#region Ticket
	/// <summary>
	/// A missing ticket (no ticket after the last chapter) counts as locked.
	/// </summary>
	public bool isTicketUnlocked(TicketData _ticketData) {
		if(_ticketData == null) {
			return false;
		}
		return _ticketData.index <= lastUnlockedTicketIndex;
	}
	
	/// <summary>
	/// Unlocking a ticket also unlocks the ones before it; an index at or below the last unlocked one
	/// changes nothing.
	/// </summary>
	public void setTicketUnlocked(int _ticketIndex) {
		if(_ticketIndex <= lastUnlockedTicketIndex) {
			return;
		}
		lastUnlockedTicketIndex = _ticketIndex;
		Utility.saveValue<int>(lastUnlockedTicketPath, lastUnlockedTicketIndex);
		CGLog.Normal("TICKET UNLOCKED UNTIL " + lastUnlockedTicketIndex);
	}
	
	public void resetTicketUnlocked() {
		lastUnlockedTicketIndex = -1;
		Utility.resetSavedData(lastUnlockedTicketPath);
	}
	
	/// <summary>
	/// -1 when no ticket is unlocked.
	/// </summary>
	public int getLastUnlockedTicketIndex() {
		return lastUnlockedTicketIndex;
	}
	
	/// <summary>
	/// True when a locked ticket stands at or before the map index, i.e. the stage lies behind it.
	/// A ticket's map id is the first stage after it.
	/// </summary>
	public bool isLockedTicketRemained(int _mapIndex) {
		foreach(TicketData ticket in GameDataManager.Instance.getAllTicketDatas()) {
			if(ticket.mapID <= _mapIndex && !isTicketUnlocked(ticket)) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The server's chapter is the count of unlocked tickets (chapter 3 means tickets 0 to 2, as
	/// unlockChapter sends it), and a ticket the player has already played past (its map id at or
	/// below the cleared stage) is unlocked as well. Replaces the local state.
	/// </summary>
	public void setCurrentTicketFromServer(int _chapter, int _clearStage) {
		int lastIndex = _chapter - 1;
		foreach(TicketData ticket in GameDataManager.Instance.getAllTicketDatas()) {
			if(ticket.mapID <= _clearStage && ticket.index > lastIndex) {
				lastIndex = ticket.index;
			}
		}
		
		lastUnlockedTicketIndex = lastIndex;
		if(lastUnlockedTicketIndex < 0) {
			lastUnlockedTicketIndex = -1;
			Utility.resetSavedData(lastUnlockedTicketPath);
		}
		else {
			Utility.saveValue<int>(lastUnlockedTicketPath, lastUnlockedTicketIndex);
		}
		CGLog.Normal("TICKET FROM SERVER: chapter " + _chapter + " / clear stage " + _clearStage + " -> " + lastUnlockedTicketIndex);
	}
	#endregion
	
	#region Item unlock
	/// <summary>
	/// Queues the button when its item has not been introduced yet and marks the item introduced,
	/// so the unlock popup shows once. Returns true when queued; the caller keeps the button locked
	/// until its popup has shown. The map index is recorded as a stage where the item appears.
	/// </summary>
	public bool addItemButtonToQueue(ItemButton _button, int _mapIndex) {
		if(_button == null || _button.itemData == null) {
			return false;
		}
		
		EItemType type = _button.itemData.itemType;
		AddItemAppearMapIndex(type, _mapIndex);
		if(IsUnlockedItem(type)) {
			return false;
		}
		
		addUnlockItem(type);
		unlockedItemButtonQueue.Enqueue(_button);
		return true;
	}
	
	/// <summary>
	/// Next queued button, or null when none is left. Buttons destroyed meanwhile are skipped.
	/// </summary>
	public ItemButton popUnlockedItemButton() {
		while(unlockedItemButtonQueue.Count > 0) {
			ItemButton button = unlockedItemButtonQueue.Dequeue();
			if(button != null) {
				return button;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Keeps the lowest map index the item was seen on.
	/// </summary>
	public void AddItemAppearMapIndex(EItemType _type, int _mapIndex) {
		int index;
		if(itemAppearMapIndexDic.TryGetValue(_type, out index) && index <= _mapIndex) {
			return;
		}
		itemAppearMapIndexDic[_type] = _mapIndex;
	}
	
	/// <summary>
	/// -1 when the item has not been seen on any stage.
	/// </summary>
	public int GetItemAppearMapIndex(EItemType _type) {
		int index;
		if(itemAppearMapIndexDic.TryGetValue(_type, out index)) {
			return index;
		}
		return -1;
	}
	
	public bool IsUnlockedItem(EItemType _type) {
		return unlockedItemList.Contains(_type);
	}
	
	public void clearUnlockItemList() {
		unlockedItemList.Clear();
		Utility.saveList<EItemType>(unlockedItemPath, unlockedItemList);
	}
	
	public void addUnlockItem(EItemType _type) {
		if(unlockedItemList.Contains(_type)) {
			return;
		}
		unlockedItemList.Add(_type);
		Utility.saveList<EItemType>(unlockedItemPath, unlockedItemList);
	}
	#endregion
	
	/// <summary>
	/// Next tile whose bomb tip waits to be shown. Nothing in the game queues a further tip, so
	/// there is none.
	/// </summary>
	public Tile popTipShowQueue() {
		return null;
	}
}
