/*
 * On wake, hides its sprite and records the resting position, a point 50 units higher, and a
 * 0.2-second bounce time.
 */
using UnityEngine;

public class SceneTransformObject : MonoBehaviour {
	public UISprite aniSprite;

	private Vector3 upPosition;
	private Vector3 downPosition;
	private float bounceTime;
	private bool playing;

	void Awake(){
		aniSprite.alpha = 0;
		downPosition = aniSprite.transform.localPosition;
		upPosition = downPosition;
		upPosition.y += 50;
		bounceTime = 0.2f;
	}
	
	public void aniStart(){
	}
	
	public void aniStop(){
	}
}
