/*
 * Restarts the attached position tween as a rise from y -220 to 262 at a random x, 89 to 157 units
 * left or right of center. Start must run before ReSetPos.
 */
using UnityEngine;

public class LightBugPosReset : MonoBehaviour {

	private TweenPosition tween;

	// Use this for initialization
	void Start () {
		tween = this.GetComponent<TweenPosition> ();
	}

	public void ReSetPos () {

		int LeftOrRight = Random.Range (0, 2);

		float xPos;

		if(LeftOrRight == 0){ // Left
			xPos = Random.Range (-157f, -89f);
		}else{ // right
			xPos = Random.Range (89f, 157f);
		}
		
		tween.from = new Vector2 (xPos, -220f);
		tween.to = new Vector2 (xPos, 262f);
		tween.ResetToBeginning ();
		tween.PlayForward ();
	}
	
}
