/*
 * The base class for popups. On Awake it runs initPopup, which records the dim overlay's target
 * alpha, clears the overlay, and registers the popup with PopupManager, either as a queued popup
 * or as a sub-popup of popupMain. Start then scales the popup to the screen. moveIn fades the
 * overlay in, and moveOut fades it out and then either destroys the object or only reports that it
 * moved out. Each stage is forwarded to messageReceiver by SendMessage.
 */
using UnityEngine;

public class PopupBase : MonoBehaviour {
	public bool playAppearSound = true;

	public UISprite darkness;
	public float darknessAlphaEditor;
	private float mDarknessAlpha;
	/// <summary>
	/// Values above 1 are read as 0-255 and scaled down: 128 becomes about 0.502. The setter writes
	/// to the sprite at once.
	/// </summary>
	public float darknessAlpha { get {return mDarknessAlpha;} set {
			mDarknessAlpha = value;
			if(mDarknessAlpha > 1.0f) mDarknessAlpha /= 255.0f;
			darkness.alpha = mDarknessAlpha;
		} }
	public GameObject popupObject;
	protected PopupManager manager;
	protected float moveTime;
	protected bool insertPopupManager = true;
	public GameObject messageReceiver;
	
	protected bool willBeDestroyed;
	
	public PopupBase popupMain;
	/// <summary>
	/// initPopup runs from Awake, so subclass overrides also run during instantiation, before any
	/// later setup by the caller.
	/// </summary>
	void Awake () {
		willBeDestroyed = false;

		initPopup();
	}
	/// <summary>
	/// Loads a prefab from Resources and adds a copy under the given parent, which defaults to the
	/// main UI panel. It returns default(T) if the path does not load.
	/// </summary>
	public static T MakePopupStatic< T >( string _src ) where T : Component
	{
		return MakePopupStatic< T >( _src, UIPanelFinder.Panel.gameObject );
	}
	public static T MakePopupStatic< T >( string _src, GameObject _parent ) where T : Component
	{
		GameObject temp = Resources.Load( _src ) as GameObject;
		if( temp == null ) return default( T );
		GameObject popup = NGUITools.AddChild( _parent, temp );
		return popup.GetComponent< T >();
	}
	protected virtual void initPopup() {
		// The target alpha comes from the editor value when it is positive, and otherwise from the
		// sprite's own alpha. The overlay is then set to 0 so moveIn can fade it up to that
		// target.
		if(darknessAlphaEditor > 0.0f)
			darknessAlpha = darknessAlphaEditor;
		else
			darknessAlpha = darkness.alpha;
		darkness.alpha = 0.0f;
		

		moveTime=0.55f;
		
		if( popupMain == null ) {
			manager = PopupManager.sharedManager;
			
			if(manager == null) { CGLog.Error("ADD PopupManager ANYWHERE"); return; }
			
			manager.addPopupInQueue(this);
		} else {
			manager = PopupManager.sharedManager;
			
			if(manager == null) { CGLog.Error("ADD PopupManager ANYWHERE"); return; }
			
			manager.addSubPopup(this, popupMain);
		}
		
		SceneSingleton<NotificationCenter>.Instance.PostNotification( Message.PopupWindowCreated );
	}
	
	//for popup size
	public void Start ()
	{
		//linearly change popup size
		float parentGameObjectScale = this.gameObject.transform.parent.gameObject.transform.localScale.x;
		// The window scale is divided by the parent's scale, so the final world size follows the
		// window and not the parent.
		float oldFactor = Utility.WindowScaleFactor / parentGameObjectScale;
		float updatingPopupFactor = oldFactor;
		

		//PAD-case extra reducing portion in basic scale.
		if ( updatingPopupFactor > 1.4f ) {
			// The scale is capped at 1.4, reduced by 7% when above 1, and by another 10% on
			// tablets. A factor of 2.0 becomes 1.4, then 1.302, then 1.1718 on a tablet.
			updatingPopupFactor = 1.4f;
	    }

		//IPAD-case extra reducing portion in basic scale.
		if ( updatingPopupFactor > 1.0f ) {
			updatingPopupFactor *= 0.93f;
		}

		if ( Utility.isTablet ) {
			updatingPopupFactor *= 0.9f;
		}
	    
	    this.gameObject.transform.localScale = new Vector3(updatingPopupFactor, updatingPopupFactor, updatingPopupFactor);

		// Shifts the popup by 150*(1-factor) on y: at 1.302 that is about -45 units, down, and at
		// 0.8 it is 30 units, up.
		Vector3 popupPositionGap = new Vector3(0.0f, 150.0f * (1 - updatingPopupFactor), 0.0f);
		Vector3 oldPopupPosition = this.gameObject.transform.localPosition;
		Vector3 resizedTotalPopupPosition = oldPopupPosition + popupPositionGap;
		this.gameObject.transform.localPosition = resizedTotalPopupPosition;
	}
	
	public virtual void moveIn() {
		/*co-op with darkness*/
		CGLog.Normal(gameObject+" moveIn");
		// The overlay fades over half of moveTime. Its finish triggers popupAppeared.
		TweenAlpha temp = TweenAlpha.Begin(darkness.gameObject, moveTime*0.5f, darknessAlpha);
		temp.callWhenFinished = "popupAppeared";
		temp.eventReceiver = gameObject;
		
		if( playAppearSound == true )
			SoundManager.playPopupDownSound();
	}
	
	protected virtual void popupAppeared() {
		if(messageReceiver != null)
			messageReceiver.SendMessage("popupAppeared",this);
	}
	
	/// <summary>
	/// Lets a caller close the popup without knowing whether it should be destroyed, using the flag
	/// a subclass set.
	/// </summary>
	public void moveOutAuto() {
		moveOut( willBeDestroyed );
	}
	
	public virtual void moveOut(bool _destroy) {
		SceneSingleton<NotificationCenter>.Instance.PostNotification( Message.PopupWindowClosed );

		CGLog.Normal(gameObject+" moveOut");
		TweenAlpha temp = TweenAlpha.Begin(darkness.gameObject, moveTime*0.5f, 0);
		// Picks the private handler the fade calls on completion: destroyPopup removes the object,
		// and popupMovedOut keeps it for reuse.
		string standardFunc = _destroy ? "destroyPopup" : "popupMovedOut";
		temp.callWhenFinished = standardFunc;
		temp.eventReceiver = gameObject;
		
		if(messageReceiver != null)
			if(_destroy)
				messageReceiver.SendMessage("popupCalledMoveOutForDestroy", this);
	}
	
	private void destroyPopup() {
		CGLog.Normal(gameObject+" destroyed");
		
		if(messageReceiver != null)
			messageReceiver.SendMessage("popupDestroyed", this);
		
		Destroy(gameObject);
	}
	
	private void popupMovedOut() {
		CGLog.Normal(gameObject+" moved out");
		
		if(messageReceiver != null)
			messageReceiver.SendMessage("popupMovedOut", this);
	}
}
