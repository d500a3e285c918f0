/*
 * Shows one chapter in the mini map. initItem fills in star counts, the chapter number, image and
 * stage range, and switches between locked and unlocked looks. Clicking an unlocked row sets the
 * current chapter, loads the map scene and closes the owning popup.
 */
using UnityEngine;

public class MiniMapItemCell : MonoBehaviour
{
	public GameObject popup;
	public UIGrid grid;
	
	// Episode星星
	public GameObject episodeScoreObject;
	public GameObject lockedObject;
	public UILabel labelChapterIndex;
	public UILabel labelCurrentStarCount;
	public UILabel labelTotalStarCount;
	public UISprite spriteEpisodeImage;
	public UISprite spriteEpisodeNumberBg;
	
	// miniMap 增加關卡Function
	public UILabel 	labelStageRange;

	public UIButton buttonChapter;
	
	public UILabel 	labelUnlockState;
	
	
	private int chapter_index;
	
	// miniMap 增加關卡Function
	private int stage_min;

	/// <summary>
	/// Overwritten by initItem; while it is false, OnClick ignores clicks as well as the button
	/// being disabled.
	/// </summary>
	private bool unlock = true;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void initItem( int _chapter, string _episode_name, int _cur_star_count, int _total_star_count, bool _unlock, int stageMin, int stageMax )
	{
		chapter_index     = _chapter;
		unlock            = _unlock;
		
		stage_min = stageMin;
		
		labelCurrentStarCount.text = _cur_star_count.ToString();
		labelTotalStarCount.text   = _total_star_count.ToString();
		
		labelChapterIndex.text     = (_chapter+1).ToString();
		
		// Chapters 0 to 9 use image chapter+1. Later chapters cycle: 10 gives 2, 17 gives 9, and
		// 18, with a remainder of 0, gives 10, so images 2 to 10 repeat.
		int image_chapter = 0;
		if( _chapter <= 9 )
		{
			image_chapter = _chapter + 1;
		}
		else 
		{
			if( _chapter%9 == 0 )
			{
				image_chapter = 10;
			}
			else
			{
				image_chapter = _chapter%9 + 1;
			}
			
		}
		
		if( !_unlock )
		{
			buttonChapter.enabled = false;
			
			spriteEpisodeNumberBg.spriteName = "icon_minimap_locked";
			
			labelChapterIndex.gameObject.SetActive(false);
			labelUnlockState.gameObject.SetActive(false);
			
			spriteEpisodeImage.spriteName = "minimap_locked";
			
			episodeScoreObject.SetActive(false);
			
			lockedObject.SetActive(true);
		}
		else
		{
			buttonChapter.enabled = true;

			spriteEpisodeNumberBg.spriteName = "icon_minimap";
			
			labelChapterIndex.gameObject.SetActive(true);
			labelUnlockState.gameObject.SetActive(true);
			
			spriteEpisodeImage.spriteName = "minimap_" + image_chapter;
			
			episodeScoreObject.SetActive(true);
			
			lockedObject.SetActive(false);
		}
				
		
		// stagerange
		labelStageRange.text = Localization.Get( "stage" ).Replace("##", (stageMin+1).ToString()) + " - " + (stageMax+1).ToString();
	}
	
	public void OnClick()
	{
		if( !unlock ){
			return;
		}
		
		// chapter_index counts from zero (chapter 0 is labelled 1), so the user data receives
		// chapter_index + 1.
		Debug.Log( "====> Move to Chapter ::::: " + chapter_index );
		
		SoundManager.playMapSceneSound( EMapSceneSound.PopupAppear );
		
		// 指定移動到此章節
		UserDataManager.Instance.CurrentChapterNumber = chapter_index + 1;
		
		GameManager.Instance.clearedStatus = EGameClearedStatus.NotCleared;
		
		SceneTransformManager.moveScene("map new");
		
		if( popup != null )
		{
			MiniMapPopup miniMapPopup = popup.GetComponent<MiniMapPopup>();
			if( miniMapPopup != null )
			{
				miniMapPopup.closeButtonClicked();
			}
		}
	}
}
