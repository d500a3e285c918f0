/*
 * Bobs targetObject up and down without end by chaining two tweens. bounceObject tweens it up by
 * bounceHeight, and its finish calls bounceUpEnd by name. bounceUpEnd tweens it back down, and its
 * finish calls bounceObject again. Start begins the loop, and OnDestroy ends it.
 */
using UnityEngine;

public class BounceAnimation : MonoBehaviour {
	public GameObject targetObject;
	public float duration = 0.15f;
	public float bounceHeight = 15f;
	
	// Use this for initialization
	void Start () {
		bounceObject();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnDestroy() {
		bounceStop();
	}
	
	public void bounceObject() {
		if (targetObject == null) {
			return ;
		}

		Vector3 offsetPosition = new Vector3(0, bounceHeight, 0);
		
		Vector3 destination = targetObject.transform.localPosition + offsetPosition;
		
		TweenPosition tposition = TweenPosition.Begin(targetObject, duration, destination);
		tposition.steeperCurves = true;
		tposition.method = UITweener.Method.EaseOut;
		tposition.callWhenFinished = "bounceUpEnd";
		tposition.eventReceiver = gameObject;
	}
	
	void bounceUpEnd() {
		// Measured from the current position, so after a full up leg the object returns to where
		// it started.
		Vector3 destination = targetObject.transform.localPosition - new Vector3(0, bounceHeight, 0);
		
		TweenPosition tposition = TweenPosition.Begin(targetObject, duration, destination);
		tposition.steeperCurves = true;
		tposition.method = UITweener.Method.EaseIn;
		tposition.callWhenFinished = "bounceObject";
		tposition.eventReceiver = gameObject;
	}
	
	public void bounceStop() {
		// Destroying the tween component means its finish callback never fires, which breaks the
		// chain.
		TweenPosition tposition = targetObject.GetComponent<TweenPosition>();
		if (tposition != null) {
			Destroy(tposition);
		}
	}
}
