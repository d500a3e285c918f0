/*
 * On Awake, pins the object to a window corner with margins, or stretches its x scale. It uses
 * window coordinates centered on the origin.
 */
using UnityEngine;

public class UIAutoPositionMaker : MonoBehaviour {	
	
	public EAutoPositionType type;
	public float xMargin;
	public float yMargin;
	
	void Awake () {
		
		Vector3 scale = gameObject.transform.localScale;
		Vector3 pos = gameObject.transform.localPosition;
		Vector3 windowSize = Utility.WindowSize;
		
		// For a window 480 wide with xMargin 20, LeftUpperPos puts x at -240 + 20 = -220.
		// CenterXScale multiplies x scale by width/480, so a width of 960 doubles it. Any other
		// type leaves the transform unchanged.
		switch (type) {			
		case EAutoPositionType.LeftUpperPos:
			pos.x = windowSize.x * -0.5f + xMargin;
			pos.y = windowSize.y * 0.5f - yMargin;
			break;
			
		case EAutoPositionType.RightUpperPos:
			pos.x = windowSize.x * 0.5f - xMargin;
			pos.y = windowSize.y * 0.5f - yMargin;
			break;
			
		case EAutoPositionType.LeftLowerPos:
			pos.x = windowSize.x * -0.5f + xMargin;
			pos.y = windowSize.y * -0.5f + yMargin;
			break;

		case EAutoPositionType.CenterXScale:
			scale.x = scale.x * (windowSize.x / 480f);
			break;
		}
		
		gameObject.transform.localScale = scale;
		gameObject.transform.localPosition = pos;
	}
	
}
