/*
 * Supplies text for the share feature: localized popup and post strings for each share type, fixed
 * link and hashtag strings, and the rule for when a share popup may be offered. Types without a
 * matching branch get an empty string.
 */
using UnityEngine;

public class ShareData {

	public EShareDataType mType;
	public int value;
	public string imageName;
	
	public static string GetPopupString( EShareDataType type ){
		if(type == EShareDataType.SAVE_DWARF){
			return Localization.Get("share_popup_save_dwarf");
		}else if(type == EShareDataType.COLLECT_APPLE){
			return Localization.Get("share_popup_collect_apple");
		}else if(type == EShareDataType.REMOVE_MIRROR){
			return Localization.Get("share_popup_remove_mirror");
		}else if(type == EShareDataType.ACHIEVE_SCORE){
			return Localization.Get("share_popup_achieve_score");
		}else if(type == EShareDataType.CLEAR_EPISODE){
			return Localization.Get("share_popup_clear_episode");
		}else if(type == EShareDataType.REACH_THE_TOP){
			return Localization.Get("share_popup_reach_the_top");
		}
		return string.Empty;
	}

	/// <summary>
	/// Uses the share_ keys without the popup prefix, for the same six types.
	/// </summary>
	public static string GetSharedString( EShareDataType type ){
		if(type == EShareDataType.SAVE_DWARF){
			return Localization.Get("share_save_dwarf");
		}else if(type == EShareDataType.COLLECT_APPLE){
			return Localization.Get("share_collect_apple");
		}else if(type == EShareDataType.REMOVE_MIRROR){
			return Localization.Get("share_remove_mirror");
		}else if(type == EShareDataType.ACHIEVE_SCORE){
			return Localization.Get("share_achieve_score");
		}else if(type == EShareDataType.CLEAR_EPISODE){
			return Localization.Get("share_clear_episode");
		}else if(type == EShareDataType.REACH_THE_TOP){
			return Localization.Get("share_reach_the_top");
		}
		return string.Empty;
	}
	
	public static string GetShortUrl()
	{
		return "http://link.example/puzzlegame";
	}
	
	public static string GetSHashTag()
	{
		return "#パズル #スノーホアイト";
	}

	/// <summary>
	/// 스테이지 번호와 공유 타입으로 공유 팝업을 띄울수 있는 상황인지 조건 체크.
	/// </summary>
	/// <returns><c>true</c>, if share condition was ised, <c>false</c> otherwise.</returns>
	/// <param name="stageIndex">check할 스테이지.</param>
	/// <param name="shareType">공유 타입.</param>
	public static bool IsShareCondition( int stageIndex, EShareDataType shareType )
	{
		// Sharing is offered only when the device language is Japanese, whatever the stage or
		// type.
		if( UnityEngine.Application.systemLanguage != UnityEngine.SystemLanguage.Japanese )
		{
			return false;
		}
		
		// Episode clears and reaching the top qualify with no further checks.
		if( shareType == EShareDataType.CLEAR_EPISODE || shareType == EShareDataType.REACH_THE_TOP )
		{
			return true;
		}
		
		Debug.Log("[STEP] ::IsShareCondition :: Check Game Over Count");
		
		// Any game over qualifies; this count comes from GameManager and does not depend on
		// stageIndex.
		if( GameManager.Instance.gameOverCount > 0 )
		{
			Debug.Log("[STEP] ::IsShareCondition :: Check Game Over Count is over 0");
			
			return true;
		}
		
		var stageTrackingData = SceneSingleton<DataTracker>.Instance.GetStageTrackingData(stageIndex);
		if(stageTrackingData != null)
		{
			// Requires at least 16 failures before the success; exactly 15 does not qualify.
			if(stageTrackingData.cur_fail_cnt_before_success > 15)
			{
				return true;
			}
		}
		else
		{
			Debug.Log("[STEP] ::IsShareCondition :: tracking data is null");
		}
		
		return false;
	}
}
