/*
 * Slide-in confirm panel for the pickaxe. Awake takes the scene position as the shown spot, parks
 * the panel 100 units lower and caches TileManager. isShowing tweens between the two spots and
 * drops requests while one runs. OK uses the pickaxe and Cancel refunds it. Both re-show the
 * GameSceneItemUIManager panel (refreshing its items on cancel) and hide this one.
 */
using UnityEngine;

public class GameSceneItemUsingUIManager : MonoBehaviour
{
	private Vector3 appearPosition;
	private Vector3 disappearPosition;
	private bool animating = false;
	
	private TileManager tManager;
	
	private EItemType mItemType;
	
	void Awake()
	{
		appearPosition = gameObject.transform.localPosition;
		
		disappearPosition = appearPosition;
		disappearPosition.y -= 100.0f;
		
		gameObject.transform.localPosition = disappearPosition;
		
		tManager = TileManager.Instance;
	}
	
	public bool isShowing
	{
		set
		{
			if( !animating )
			{
				animating = true;
				
				Vector3 position = ( value )? appearPosition : disappearPosition;
				
				// Already at target: unlock immediately, since no tween would call moveEnded.
				if( gameObject.transform.localPosition == position )
				{
					moveEnded();
				}
				else
				{
					TweenPosition tp = TweenPosition.Begin( gameObject, 0.3f, position );
					tp.callWhenFinished = "moveEnded";
					tp.eventReceiver = this.gameObject;
					tp.method = ( value )? UITweener.Method.EaseOut : UITweener.Method.EaseIn;
					tp.steeperCurves = true;
				}
			}
		}
	}
	
	private void moveEnded()
	{
		animating = false;
	}
	
	public EItemType itemType
	{
		set
		{
			mItemType = value;
		}
	}
	
	private void okButtonClicked()
	{
		tManager.usePickaxe();
		
		GameSceneItemUIManager gsiUIManager = ( GameSceneItemUIManager )FindObjectOfType( typeof( GameSceneItemUIManager ) );
		
		if( gsiUIManager != null )
		{
			gsiUIManager.isShowing = true;
		}
		
		isShowing = false;
	}
	
	private void cancelButtonClicked()
	{
		tManager.cancelRemoveOneItem();
		
		GameSceneItemUIManager gsiUIManager = ( GameSceneItemUIManager )FindObjectOfType( typeof( GameSceneItemUIManager ) );
		
		if( gsiUIManager != null )
		{
			gsiUIManager.isShowing = true;
			
			gsiUIManager.refreshItem();
		}
		
		isShowing = false;
	}
}
