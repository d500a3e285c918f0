/*
 * Drives a UISprite's fillAmount, either set at once or eased toward a target in Update.
 */
using UnityEngine;

public class GaugeSpriteFilled : MonoBehaviour {
	private UISprite filledSprite;
	
	private float aniTime;
	private float acceleration;
	private float velocity;
	private float destPercent;
	private float direction;
	private bool animating;
	
	
	void Awake(){
		aniTime = 0.5f;
		filledSprite = gameObject.GetComponent<UISprite>();
	}
	
	void Update(){
		if(animating){
			if(percent < 1f){
				float deltaTime = Time.deltaTime;
				
				float distance = velocity * deltaTime * direction;
	
				percent = percent + distance;
	
				if(filledSprite.fillAmount * direction > destPercent * direction){
					percent = destPercent;
					animating = false;
				} else {
					velocity = velocity + acceleration*deltaTime;
				}
			}
		}
	}
	
	public float percent {
		get{
			return filledSprite.fillAmount;
		}
		set{
			filledSprite.fillAmount = value;
		}
	}
	
	public void setPercent(float _percent, bool _animated){
		if(_animated == false){
			percent = _percent;
		} else {
			float distance = _percent - percent;
			// A zero distance is set directly, which avoids dividing by zero for direction.
			if(distance == 0f){
				setPercent(_percent, false);
				return;
			} else {
				if(animating){
					setPercent(_percent, false);
				}
				direction = distance/Mathf.Abs(distance);
				
				// Speed falls to zero after aniTime. From 0.2 to 0.6 it starts at 1.608/s, slows
				// by 3.216/s² and covers 0.402, just past the target, which is then snapped to.
				velocity = distance * 2.01f / aniTime;
				
				acceleration = velocity/aniTime*(-1);
				
				destPercent = _percent;
				
				animating = true;
			}
		}
	}
}
