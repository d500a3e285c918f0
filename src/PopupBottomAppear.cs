/*
 * A popup that slides in sideways to a bottom-aligned spot and slides out the other way. It
 * shortens the base move time, scales its content to the screen, and moves its content object
 * along with the base class's overlay fade.
 */
using UnityEngine;

public class PopupBottomAppear : PopupBase {
	private Vector3 popupAppearPos;
	private Vector3 popupDisappearPos;
	
	/// <summary>
	/// The content height used to align the popup to the bottom edge.
	/// </summary>
	protected float popupHeight = 192.0f;	// this is fixed value

	protected override void initPopup() {
		base.initPopup();
		
		moveTime = 0.35f;
	}
	
	private void Start() {
		// The same 1.4 cap and 7% cut as PopupBase are used, but tablets get 0.8. The scale here
		// is not divided by the parent's scale.
		float popupScale = Utility.WindowScaleFactor;
		
		// IPAD-case extra reducing portion in basic scale.
		if ( popupScale > 1.4f ) {
			popupScale = 1.4f;
		}

		if(popupScale > 1.0f) {
			popupScale *= 0.93f;
		}

		
		if( Utility.isTablet == true )
		{
			popupScale *= 0.8f;
		}
		
		popupObject.transform.localScale = new Vector3(popupScale, popupScale, popupScale);
		
		popupAppearPos = popupObject.transform.localPosition;
		
		Vector2 winSize = Utility.WindowSize;
		// Rests the content so its scaled height sits on the bottom edge: a window 720 high at
		// scale 1 gives y = -(720-192)/2 = -264.
		popupAppearPos = new Vector3( popupObject.transform.localPosition.x, - ( winSize.y - ( popupHeight * popupScale ) )/2, popupObject.transform.localPosition.z );
		popupDisappearPos = popupAppearPos;
			popupDisappearPos.x -= 620.0f;
		
		Vector3 startPosition = popupDisappearPos;
		// It enters from the mirrored side: with a resting x of 0 it starts at +620, stops at 0,
		// and leaves toward -620.
		startPosition.x *= -1;
		
		popupObject.transform.localPosition = startPosition;
	}
	
	public override void moveIn() {
		base.moveIn();
		// The slide starts 0.05 seconds after the overlay fade.
		Invoke("moveDown", 0.05f);
	}
	
	private void moveDown() {
		// Lasts moveTime minus 0.01, 0.34 seconds, and ends at the resting position found in
		// Start.
		TweenPosition temp = TweenPosition.Begin(popupObject, moveTime-0.01f, popupAppearPos);
		temp.steeperCurves = true;
		temp.method = UITweener.Method.EaseOut;
	}
	
	public override void moveOut( bool _destroy ) {
		base.moveOut( _destroy );
		TweenPosition temp = TweenPosition.Begin(popupObject, moveTime-0.01f, popupDisappearPos);
		temp.steeperCurves = true;
		temp.method = UITweener.Method.EaseIn;
	}
}
