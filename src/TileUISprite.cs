/*
 * Shows an aim sprite sized to one board tile for bomb types Bomb1 through Bomb4, with a combo
 * sprite for composed bombs, and hides it otherwise.
 */
using UnityEngine;

// UISprite 활용 ( 타깃 표시용 )
public class TileUISprite : MonoBehaviour {

	// 타겟 스프라이트
	public UISprite aimSprite;
	
	private bool blink = false;
	public void setTileUITexture(ETileColor _color, ETileType _type, bool _isTarget, bool _composed){
		blink = false;
		// 폭탄이 아니면 무시한다.
		if (_type < ETileType.Bomb1 || _type > ETileType.Bomb4){
			aimSprite.alpha = 0.0f;
			return;
		}
		aimSprite.width = GameManager.Instance.tileWidth;
		aimSprite.height = GameManager.Instance.tileHeight;
		aimSprite.alpha = 1.0f;
		 		

		string str = "bomb_block_aim";
		if (_composed){	// 컴포스티드 폭탄
			str += "_combo";
		}
		aimSprite.spriteName = str;
		aimSprite.depth = 7;
	}
       
	// 폭탄 대상 깜빡거림
	public void setBlinkTexture(ETileColor _color){
	}
	
	/// <summary>
	/// blinkOff and blinkOn reschedule each other, 0.2 s hidden and 0.25 s shown, while blink is
	/// true; once false, CancelInvoke drops all pending calls.
	/// </summary>
	private void blinkOff(){
		if (!blink){
			CancelInvoke();
			return;
		}
		aimSprite.alpha = 0.0f;
		Invoke ("blinkOn", 0.2f);
	}
	
	private void blinkOn(){
		if (!blink){
			CancelInvoke();
			return;
		}
		aimSprite.alpha = 1.0f;
		Invoke ("blinkOff", 0.25f);
	}

}
