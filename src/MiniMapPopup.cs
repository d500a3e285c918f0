/*
 * Builds the chapter list shown in a scrollable mini-map popup. InitItem is scheduled from
 * initPopup. It first folds every map into one summary per chapter: earned and possible stars,
 * lowest and highest stage index, and an unlock flag. It then walks the tickets from highest index
 * to lowest and creates one cell for each ticket whose index matches a chapter key. After the grid
 * is repositioned, SetScrollContent scrolls toward the user's current chapter. Both buttons only
 * move the popup out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiniMapPopup : PopupDrawMove 
{
	public UIScrollView scrollview;
	public UIGrid grid;
	public GameObject miniMapItemSample;

	// Use this for initialization
	protected override void initPopup()
	{
		base.initPopup ();

		Invoke("InitItem",0.1f);

	}

	void OnDestroy()
	{
	}

	public void okButtonClicked()
	{
		moveOut(true);
	}

	public void closeButtonClicked()
	{
		moveOut (true);
	}


	// initialize and positioning
	void InitItem()
	{
		if (grid == null) {
			CGLog.Warning("grid object is not assign.");
			return;
		}


		List<MapData> mapDataList = GameDataManager.Instance.getAllMapData ();
		if (mapDataList == null) 
			return;

		int count = mapDataList.Count;
		Dictionary<int,MiniMapItem> MiniMapDic = new Dictionary<int,MiniMapItem>();

		// collect data
		for (int i = 0; i < count; i++) {
			MapData currentMapData = mapDataList [i];
			// Chapter numbers are one-based, but the key is zero-based so it matches ticket
			// indexes in the draw loop. Chapter 1 pairs with ticket 0.
			int chap_key = currentMapData.GetChapterNumber () - 1;

			int userStageStarCount = UserDataManager.Instance.stageStarCount (currentMapData.GetIndex ());

			MiniMapItem item = null;
			if (!MiniMapDic.ContainsKey (chap_key)) {
				item = new MiniMapItem(chap_key,string.Empty,0,0,false,-1,-1);
				MiniMapDic.Add(chap_key,item);
			} else {
				item = MiniMapDic[chap_key];
			}

			// maxReachedStage == 0 인 경우 처리
			int maxReachedStage = GameDataManager.Instance.MaxReachedStageNumber - 1;
			if( maxReachedStage < 0 )
				maxReachedStage = 0;

			// Earned stars count only stages at or below the reached index. The +3 below counts
			// every stage, so a chapter of 10 stages always totals 30 possible stars.
			if( currentMapData.GetIndex() <= maxReachedStage)
			{
				item.current_star_count += userStageStarCount;
				item.unlock = true;
			}					

			// testVersion lock해제
			if( UserDataManager.Instance.isTestVersion ) {
				item.unlock = true;
			}


			item.total_star_count += 3;

			// 최소 스테이지
			if( item.min_stage == -1 || currentMapData.GetIndex() < item.min_stage ) {
				item.min_stage = currentMapData.GetIndex();
			}

			// 최대 스테이지
			if( item.max_stage == -1 || currentMapData.GetIndex() > item.max_stage ) {
				item.max_stage = currentMapData.GetIndex();
			}

		}


		// draw
		List<TicketData> ticketDataList = GameDataManager.Instance.getAllTicketDatas ();
		if (ticketDataList == null) 
			return;

		// sort
		ticketDataList.Sort (new Sort_TicketData_Index ());

		for (int i=0; i < ticketDataList.Count; i++)
		{
			TicketData ticketData = ticketDataList[i];

			if( ! MiniMapDic.ContainsKey(ticketData.index) )
				continue;
			
			MiniMapItem minimap = MiniMapDic[ticketData.index];

			GameObject miniMapItem = Instantiate(miniMapItemSample, new Vector3(0,0,1), Quaternion.identity) as GameObject;
			miniMapItem.transform.parent = grid.transform;
			miniMapItem.transform.position = new Vector3(0,0,0);
			miniMapItem.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f );

			MiniMapItemCell miniMapItemCell = miniMapItem.GetComponent<MiniMapItemCell>();

			bool unlock = false;
			// The cell's lock state comes from the ticket chain, not from item.unlock above.
			// Ticket 0 is always open. Any other ticket opens only if the previous ticket exists
			// and ProcessSaveManager reports it unlocked.
			if (ticketData.index == 0) {
				unlock = true;
			} else {
				TicketData prevTicketData = GameDataManager.Instance.GetTicketDataWithTicketIndex(ticketData.index-1);
				if(prevTicketData != null) {
					if(ProcessSaveManager.sharedManager.isTicketUnlocked(prevTicketData) == true) {
						unlock = true;
					}
				}
			}

			// testVersion lock해제
			if(UserDataManager.Instance.isTestVersion) {
				unlock = true;
			}


			miniMapItemCell.popup = this.gameObject;
			miniMapItemCell.grid = this.grid;
			miniMapItemCell.initItem (minimap.chapter, ticketData.quote, minimap.current_star_count, minimap.total_star_count, unlock, minimap.min_stage, minimap.max_stage );
		}



		grid.Reposition ();
		// CurrentChapterNumber is one-based; subtracting 1 gives the zero-based index
		// SetScrollContent expects.
		SetScrollContent (UserDataManager.Instance.CurrentChapterNumber-1);
        
	}

	/// <summary>
	/// The scroll range is content height minus view height, and each chapter index takes 95 units
	/// off it. Example: content 1000 and view 600 give a range of 400. Index 2 moves 400 - 190 =
	/// 210. Index 5 would give -75, which is clamped to 0. MoveRelative applies the move as an
	/// offset from the current scroll position.
	/// </summary>
	void SetScrollContent(int chapter_index) {
		float itemHeight = 95f; 

		UIPanel panel = this.scrollview.GetComponent<UIPanel>();
		float viewHeight = panel.GetViewSize().y;
		float totalHeight = scrollview.bounds.size.y;
		float gage = totalHeight - viewHeight; //전체 스크롤 높이 - 스크롤이 보여지는 뷰 높이

		float move = gage - (chapter_index * itemHeight);
		if (move < 0)
			move = 0f;

		scrollview.MoveRelative (new Vector3(0f,move,0f));
	}

}


/// <summary>
/// Returns -1 when x has the larger index, so List.Sort puts higher indexes first.
/// </summary>
public class Sort_TicketData_Index : IComparer<TicketData>
{
	public int Compare(TicketData x, TicketData y)
	{
		if( x.index > y.index )
			return -1;
		else if( x.index < y.index )
			return 1;
		else 
			return 0;
	}
}
