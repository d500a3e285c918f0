/*
 * Slides the scene's ParentObject sideways by moveValue, and tweens a background sprite between a
 * hidden position at the screen edge and a spot 50 units inward. moveIn and moveOut start both
 * tweens. A busy flag rejects a new move until the current one finishes. When the parent's tween
 * ends, the finish message named by the caller goes to the receiver. Only a move that actually
 * starts tells the map's MapPlateDraggable to get ready or to resume.
 */
using UnityEngine;

public class ParentObjectMover : MonoBehaviour {
	#region INIT
	private ParentObject pObject;
	public bool left;
	public UISprite bgSprite;
	
	public float moveValue;
	
	private Vector3 initialPosition;
	private Vector3 destPosition;
	
	private Vector3 bgHidePosition;
	private Vector3 bgShowPosition;
	
	// Use this for initialization
	void Awake () {
		pObject = ParentObject.Find; if(pObject==null) { CGLog.Error("CANNOT FIND ParentObject"); }
		else resetPosition();
		
		mIsMoving = false;
	}
	
	/// <summary>
	/// Takes the parent's current position as home and home plus moveValue on x as the target.
	/// Calling this while a move is running would take a mid-tween position as home.
	/// </summary>
	public void resetPosition() {
		if( pObject == null ) { CGLog.Error("CANNOT FIND ParentObject so cannot reset position"); }
		else {
			initialPosition = pObject.transform.localPosition;
			destPosition = initialPosition; destPosition.x += moveValue;
		}
		
		if( bgSprite == null ) { CGLog.Error("LINK BGSprite"); }
		else {
			// The hidden background sits half a window width to one side: a window 1280 wide puts
			// it at x=-640 when left is set, and 640 otherwise. The shown position is 50 units
			// toward the center, so -590 or 590.
			bgHidePosition = Utility.WindowSize;
			float standardNumber = left ? -0.5f : 0.5f;
			bgHidePosition.x *= standardNumber;
			bgHidePosition.y = bgHidePosition.z = 0;
			
			bgSprite.transform.localPosition = bgHidePosition;
			
			bgShowPosition = bgHidePosition;
			float popupOffset = left ? 50.0f : -50.0f;
			bgShowPosition.x += popupOffset;
		}
	}
	
	private bool mIsMoving; public bool isMoving { get {return mIsMoving;} }
	private GameObject eventReceiver;
	private string callWhenFinished;
	public void moveIn(GameObject _eventReceiver) {
		// moveBG has to run before move, because move sets mIsMoving and moveBG refuses to start
		// while it is set.
		moveBG( true );
		if( move(destPosition, _eventReceiver, "parentObjectMoveInEnded") ) {
			MapPlateDraggable draggable = FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
			if( draggable != null ) {
				draggable.gameReady();
			}
		}
	}
	
	public void moveOut(GameObject _eventReceiver) {
		moveBG( false );
		if( move(initialPosition, _eventReceiver, "parentObjectMoveOutEnded") ) {
			MapPlateDraggable draggable = FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;
			if( draggable != null ) {
				draggable.gameResume();
			}
		}
	}
	
	/// <summary>
	/// Returns false, and changes nothing, while a move is running. Otherwise it stores the
	/// receiver and message name and starts a 0.6 second tween whose finish calls sendMessage on
	/// this object.
	/// </summary>
	private bool move(Vector3 _dest, GameObject _eventReceiver, string _callWhenFinished) {
		if(mIsMoving) return false;
		
		mIsMoving = true;
		
		eventReceiver = _eventReceiver;
		callWhenFinished = _callWhenFinished;
		
		TweenPosition temp = TweenPosition.Begin(pObject.gameObject, 0.6f, _dest);
		temp.steeperCurves = true;
		temp.method = UITweener.Method.EaseInOut;
		
		temp.callWhenFinished = "sendMessage";
		temp.eventReceiver = gameObject;

		return true;
	}
	
	/// <summary>
	/// Returns false without tweening while a move runs or when no sprite is linked. The
	/// background's 0.4 second tween has no finish callback, so it never touches the busy flag.
	/// </summary>
	private bool moveBG( bool _moveIn ) {
		if( mIsMoving == true ) return false;
		
		if( bgSprite == null ) return false;
		
		Vector3 nextPosition = ( _moveIn == true ) ? bgShowPosition : bgHidePosition;
		TweenPosition temp = TweenPosition.Begin(bgSprite.gameObject, 0.4f, nextPosition);
		temp.steeperCurves = true;
		temp.method = ( _moveIn == true ) ? UITweener.Method.EaseOut : UITweener.Method.EaseIn;

		return true;
	}
	
	/// <summary>
	/// Clears the busy flag before forwarding, so the receiver can start the next move from inside
	/// its handler.
	/// </summary>
	private void sendMessage() {
		mIsMoving = false;
		
		if(eventReceiver != null)
			eventReceiver.SendMessage(callWhenFinished);
	}
	#endregion
}
