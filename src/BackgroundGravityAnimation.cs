/*
 * Moves a background sprite across the tile area in a loop: makeSprite places it at a random point
 * along one side, tweens it to the mirrored position, and registers itself as the tween's finish
 * callback to start the next pass.
 */
using UnityEngine;

public class BackgroundGravityAnimation : MonoBehaviour
{
	int xGravityValue;
	int yGravityValue;

	UIAtlas atlas;
		
	bool spriteMade;

	void makeSprite(TweenPosition _tween) {
		UISprite sprite = null;
		// With no tween a new sprite is created; afterwards the tween's own sprite is reused.
		if (_tween == null)
		{			
			sprite = NGUITools.AddSprite(gameObject, atlas, "m4_m6_center");
			sprite.width = 56;
			sprite.height = 56;		
			sprite.depth = -1;
			
		}else{
			sprite = _tween.cachedTransform.gameObject.GetComponent<UISprite>();
		}

		Vector3 pos = GameManager.Instance.getTileAreaPosition();
		float xPos = pos.x;
		float yPos = pos.y;        
		
		Vector3 areaSize = GameManager.Instance.getTileAreaSize();
				
		if( xGravityValue != 0)  
		{
			yPos += Random.Range(0f,areaSize.y);

			if( xGravityValue<0){
				// Flips to the opposite side; e.g. x 100 with negative gravity starts at -100 and
				// ends at 100 after the end mirror below.
				xPos*=-1f;
			}
		}
		
		if( yGravityValue != 0)
		{
			xPos += Random.Range(0f,areaSize.x);
			
		   if( yGravityValue<0){
				yPos*=-1f;	
			}
		}
		pos.x = xPos;
		pos.y = yPos;
		//make sprite
		sprite.transform.localPosition = pos;
		
		//tweenpos
		Vector3 endPos = pos;
		
		if( xGravityValue != 0){
			endPos.x = endPos.x *-1f;
		}
		
		if( yGravityValue != 0){
			endPos.y = endPos.y *-1f;
		}
		
		// Random duration from 5.7 to 9.2 so passes vary in speed.
		float time = Random.Range (5.7f, 9.2f);
		TweenPosition tweenPos = TweenPosition.Begin(sprite.gameObject, time, endPos);
		tweenPos.callWhenFinished = "makeSprite";
		tweenPos.eventReceiver = gameObject;
	}
}
