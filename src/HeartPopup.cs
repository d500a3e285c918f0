/*
 * Slides its object in from one side: moveIn starts a full window width left or right of centre
 * and eases to the origin in 0.21 seconds; Awake uses the left.
 */
using UnityEngine;

public class HeartPopup : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		moveIn(true);
	}

	public void moveIn(bool _isLeft)
	{
		float x = Utility.WindowSize.x;
		if (_isLeft)	x *= -1;
		
		gameObject.transform.localPosition = new Vector3 (x, 0, 0);
		TweenPosition twpos = TweenPosition.Begin (gameObject, 0.21f, Vector3.zero);
		twpos.method = UITweener.Method.EaseOut;
	}
}
