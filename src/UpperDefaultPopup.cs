/*
 * Drops a popup in from above with a bounce, and lifts it back out before closing. Awake records
 * the resting position, derives one point 700 units above and one 85 below, and starts the chain.
 * Each tween names the next method to call on this object when it finishes. Closing sends
 * messageName, which is "popupClosed" by default, to messageReceiver and destroys the popup, so a
 * receiver must be set by then.
 */
using UnityEngine;
	
public class UpperDefaultPopup : MonoBehaviour {
	
	private Vector3 originPosition;
	private Vector3 bounceLowerPosition;
	private Vector3 upperPosition;

	public void setMessageReceiver (GameObject _go) {
		messageReceiver = _go;
	}
	
	protected GameObject messageReceiver;
	protected string messageName;
	
	void Awake () {
		originPosition = gameObject.transform.localPosition;
		upperPosition = originPosition + new Vector3(0, 700, 0);
		bounceLowerPosition = originPosition - new Vector3(0, 85, 0);
		
		CGLog.Normal (originPosition + " / " + upperPosition + " / " + bounceLowerPosition);
		
		messageName = "popupClosed";
		
		appear();
	}
	
	// 나타나는 느낌
	private void appear () {
		// Entering takes 0.45 s to drop from above past rest to the low point, then 0.15 s to come
		// back up, then calls the showObjects hook. With rest at y 0, the path is 700, -85, 0.
		gameObject.transform.localPosition = upperPosition;
		TweenPosition tPos	= TweenPosition.Begin(gameObject, 0.45f, bounceLowerPosition);
		tPos.method = UITweener.Method.EaseInOut;
		tPos.callWhenFinished = "bounceBack";
		tPos.eventReceiver = gameObject;
	}
	
	private void bounceBack () {
		TweenPosition tPos	= TweenPosition.Begin(gameObject, 0.15f, originPosition);
		tPos.method = UITweener.Method.EaseOut;
		tPos.callWhenFinished = "showObjects";
		tPos.eventReceiver = gameObject;
	}
	
	protected virtual void showObjects () {
		
	}
	
	private void disappear () {
		// Leaving reverses the entry: 0.15 s down to the low point, then 0.45 s up, then
		// popupClosed.
		TweenPosition tPos	= TweenPosition.Begin(gameObject, 0.15f, bounceLowerPosition);
		tPos.method = UITweener.Method.EaseIn;
		tPos.callWhenFinished = "moveUp";
		tPos.eventReceiver = gameObject;
	}
	
	private void moveUp () {
		TweenPosition tPos	= TweenPosition.Begin(gameObject, 0.45f, upperPosition);
		tPos.method = UITweener.Method.EaseInOut;
		tPos.callWhenFinished = "popupClosed";
		tPos.eventReceiver = gameObject;				
	}
	
	protected void popupClosed () {
		messageReceiver.SendMessage (messageName);
		
		Destroy(gameObject);
	}
}
