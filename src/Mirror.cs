/*
 * A single board obstacle with a hit count, drawn with a sprite picked from that count.
 * setCoordData places it on the tile grid and uses the coordinate's id as both current and
 * original count. attack subtracts hits and swaps the sprite. When the count reaches zero it plays
 * a falling fade-out and sets the count to -1, after which attacks do nothing.
 */
using UnityEngine;

public class Mirror : MonoBehaviour
{
	public UISprite shadowSprite;	//!< 그림자 객체 스프라이트.
	public int count;		//!< 현재 그림자 체력.
	private int maxCount;	//!< 원래 그림자 체력.
	
	private int mXDropValue;	//!< 중력 x변화량.
	private int mYDropValue;	//!< 중력 y변화량.
	
	void Awake()
	{
		shadowSprite = gameObject.GetComponent<UISprite>();
		shadowSprite.depth = 2;
	}
	
	public static string shadowSrc(int _count)
	{
		// Sprite names are zero-based against the count: count 3 uses "hit_2".
		string src = "hit_" + (_count - 1);
		return src;
	}
	
	public void setCoordData( StCoordData _coord)
	{
		gameObject.transform.localPosition = Utility.PositionWithRowNCol( _coord.row, _coord.col );
		count = _coord.id;
		maxCount = _coord.id;
		resetSprite();
		
		// The sprite is sized 7% larger than a tile.
		Vector3 bound = GameManager.Instance.GetTileSize() * 1.07f;
		shadowSprite.width = (int)bound.x;
		shadowSprite.height = (int)bound.y;
	}
	
	private void resetSprite()
	{
		shadowSprite.spriteName = shadowSrc(count);
	}
	
	public int xDropValue
	{
		set{ mXDropValue = value; }
	}
	
	public int yDropValue
	{
		set{ mYDropValue = value; }
	}
	
	public int attack( int _count )
	{
		// ignore attack under 0
		if(count < 0 )
			return 0;
		
		SoundManager.playGameSceneSound(EGameSceneSound.ObstacleMirror);
		
		// The return is the number of hits actually absorbed. Example: count 2 hit for 5 clamps to
		// 0 and returns 2.
		int pastCount = count;
		count -= _count;
		
		if( count < 0 ) {
			count = 0;
		}
		
		int subCount = pastCount - count;
		
		if( count > 0 )
		{
			resetSprite();
		}
		else
		{
			dead ();
		}
		return subCount;
		
	}
	
	private void dead()
	{
		// -1 makes later attack calls return 0 with no sound, while isDead stays true.
		count = -1;
		float duration = 0.6f;
		
		Vector3 currentTileSize = gameObject.transform.localPosition;
		Vector3 windowSize = Utility.WindowSize;
		// Over 0.6 s the mirror drifts sideways by up to 7.5% of window width, falls 20% of window
		// height, and fades to alpha 0.7. fadeEnded then sets alpha to 0.
		float xMoveValue = Random.Range( windowSize.x * -0.075f, windowSize.x * 0.075f );
		float yMoveValue = windowSize.y * -0.2f;
		Vector3 movePosition = currentTileSize + new Vector3( xMoveValue, yMoveValue, 0f );
		
		TweenPosition tweenPosition = TweenPosition.Begin(gameObject, duration, movePosition);
		tweenPosition.steeperCurves = true;
		tweenPosition.method = UITweener.Method.EaseIn;
		
		TweenAlpha alpha = TweenAlpha.Begin(shadowSprite.gameObject, duration, 0.7f);
		alpha.method = UITweener.Method.EaseIn;
		
		alpha.callWhenFinished = "fadeEnded";
		alpha.eventReceiver = gameObject;
	}
	
	private void fadeEnded()
	{
		shadowSprite.alpha = 0;
	}
	
	public bool isDead{ get{ return count <= 0? true : false; } }
	
}
