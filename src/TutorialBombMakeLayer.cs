/*
 * Shows how to build a bomb. setType places a guide picture near a board cell, picks the picture
 * by tile type and starts a finger sprite that slides upward by just over one tile height.
 * moveFinger and moveFingerEnd call each other through the tween callback and Invoke, so the
 * motion repeats while the object lives.
 */
using UnityEngine;

public class TutorialBombMakeLayer : TutorialLayer {

	public UISprite sprite;
	public UITexture texture;
	/// <summary>
	/// Indexed 0 to 3 for Bomb_M4, Bomb_M5, Bomb_M6 and Normal, so it needs at least four entries.
	/// </summary>
	public Texture[] textureList;
	public UISprite fingerSprite;
	
	private Vector3 fingerStartPosition;
	private Vector3 fingerDestPosition;
	
	// 튜토리얼 대화창.
	private TutorialDialogueLayer mDialogueLayer;
	
	/// <summary>
	/// The value is used at once, so it must not be null.
	/// </summary>
	public TutorialDialogueLayer dialogueLayer
	{
		set 
		{
			mDialogueLayer = value;
			
			// 튜토리얼 대화창 접근 위치 설정.
			mDialogueLayer.dialogueObject.transform.localPosition = new Vector3(0, 250, 0);
			// 튜토리얼 Ok 버튼 없앰.
			mDialogueLayer.setOkButtonVisible(false);
		}
	}

	public void setType(ETileType _type, int _row, int _col)
	{
		texture.transform.localPosition = guidePosition(_type, _row, _col);
		
		fingerStartPosition = Utility.PositionWithRowNCol(_row, _col);
		fingerDestPosition = fingerStartPosition;
		Vector3 tileSize = GameManager.Instance.GetTileSize();
		// For example, a tile height of 80 puts the destination 88 units above the start cell.
		fingerDestPosition.y += tileSize.y * 1.1f;
		
		// define.
		int pictureType = 0;
		string resourcePath = string.Empty;
		// Any other type keeps pictureType 0 and shows the Bomb_M4 picture.
		switch (_type)
		{
		case ETileType.Bomb_M4:
			resourcePath = "tutorial_m4_make";
			pictureType = 0;
			break;
		case ETileType.Bomb_M5:
			resourcePath = "tutorial_m5_make";
			pictureType = 1;
			break;
		case ETileType.Bomb_M6:
			resourcePath = "tutorial_m6_make";
			pictureType = 2;
			break;
		case ETileType.Normal:
			resourcePath = "tutorial_match_3";
			pictureType = 3;
			break;
		}
		
		// set.
		texture.mainTexture = textureList[pictureType];
		
		moveFinger();
	}
	
	private Vector3 guidePosition(ETileType _type, int _row, int _col)
	{
		Vector3 pos = Utility.PositionWithRowNCol(_row, _col);
		pos.z = -1.0f;
		
		Vector3 ofs = Vector3.zero;

		switch (_type)
		{
		case ETileType.Bomb_M4:
			ofs.x += 58 ;
			ofs.y += 113 ;
			break;
		case ETileType.Bomb_M5:
			ofs.x += 91 ;
			ofs.y += 46 ;
			break;
		case ETileType.Bomb_M6:
			ofs.x += 30 ;
			ofs.y += 15 ;
			break;
		case ETileType.Normal:
			ofs.x += 60 ;
			ofs.y += 111 ;
			break;
		}
	
		// The offsets are given at base scale; with a factor of 1.5, Bomb_M4's (58, 113) becomes
		// (87, 169.5).
		ofs = ofs * Utility.WindowScaleFactor;
		
		return pos + ofs;
	}
	
	private Vector3 guideScale(ETileType _type)
	{
		Vector3 retScale = Vector3.one;
		
		Vector3 window = Utility.WindowSize;
		// Scales against a 480-wide reference, so a 720-wide window gives 1.5; Bomb_M5 also flips
		// y to reverse the arrow.
		retScale = retScale * (window.x / 480f);		// 전체 크기 조정 (가로 기준)
		
		if (_type == ETileType.Bomb_M5)
		{
			retScale.y *= -1.0f;				// 화살표 방향.
		}
		
		return retScale;
	}
	
	private void moveFinger()
	{
		// Without a finger sprite no tween starts, so the loop never begins.
		if (fingerSprite == null) return;
		
		fingerSprite.transform.localPosition = fingerStartPosition;
		
		TweenPosition tp = TweenPosition.Begin(fingerSprite.gameObject, 1.8f, fingerDestPosition);
		tp.callWhenFinished = "moveFingerEnd";
		tp.eventReceiver = gameObject;
	}
	
	private void moveFingerEnd()
	{
		// A 1.8 second slide plus a 1.6 second pause gives a 3.4 second cycle; each restart snaps
		// the finger back to the start.
		Invoke("moveFinger", 1.6f);
	}
}
