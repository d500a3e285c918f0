/*
 * Animates coin gains as flying coin sprites and can credit the money as each coin lands. An
 * amount is split into coins worth 2000, 100 and 5, with a smaller last coin for any remainder.
 * Each coin bursts outward from the start point, then flies to a destination near the money UI.
 * There coinMoveEnded reads its value from the object name and credits it when the tween's
 * userData is "1". Shared counters detect the last landing so the money UI can slide back out. A
 * lazily found scene instance acts as the singleton and is cleared on destroy.
 */
using UnityEngine;

public class MoneyAniManager : MonoBehaviour 
{
	private static MoneyAniManager singletonInstance;
	
	public UISprite moneyUISprite;	//!< 보유 타일 수 스프라이트.
	private Vector3 moneyUIHidePosition;	//!< 보유 타일 수 숨기기 위치.
	private Vector3 moneyUIShowPosition;	//!< 보유 타일 수 보여주기 위치.
	
	private Vector3 effectDestPosition; //!< 움직이는 타일 수의 최종 목표 위치
	
	public GameObject actualMoneyUIObject; //!< 실제 로비에 위치한 타일의 UI Object
	
	/// <summary>
	/// The enum values are the coin amounts each coin size stands for.
	/// </summary>
	private enum EMoneyEffectUnit{
		
		Tiny = 5,
		Big = 100,
		Huge = 2000
	}
	
	private Vector3 animationDest;
	public UIAtlas atlasForCoin;		//!< 이펙트에 쓰일 동전의 Atlas
	public string coinSrc;				//!< 이펙트에 쓰일 동전의 Sprite 이름
	private int coinAniCount; 			//!< 동전 애니메이션이 끝난 갯수
	private int coinMaxAniCount;	//!< 끝나야 하는 동전 애니메이션의 수

	public static MoneyAniManager instance
	{
		get
		{
			if( singletonInstance == null )
			{
				// Found by scene search on first access; if none exists an error is logged and
				// null is returned.
				singletonInstance = FindObjectOfType( typeof(MoneyAniManager) ) as MoneyAniManager;
				if( singletonInstance == null )
				{
					Debug.LogError( "Attach MoneyAniManager ANYWHERE" );
				}
			}
			
			return singletonInstance;
		}
	}
	
	private GameObject effectLayer;
	
	void Awake()
	{
		// Reading instance here also caches this object as the singleton.
		CGLog.Normal(instance + " START");
		setMoneyUIPosition();
		
		// Coins are parented under EffectLayer when found, otherwise under this object.
		GameObject findEffectLayer = GameObject.Find("EffectLayer");
		effectLayer = findEffectLayer;
	}
	
	void setMoneyUIPosition()
	{
		if( moneyUISprite != null && moneyUISprite.gameObject.activeSelf )
		{
			Vector2 windowSize = Utility.WindowSize;
			Vector3 currentLocalPosition = moneyUISprite.transform.localPosition;
			
			// The hide position is at the right window edge, and the show position 95 units to its
			// left; coins aim at the midpoint. Example: width 1280 gives hide x 640, show x 545
			// and destination x 592.5.
			moneyUIHidePosition = new Vector3( windowSize.x * 0.5f, moneyUISprite.transform.localPosition.y, 0f );
			moneyUIShowPosition = moneyUIHidePosition - new Vector3( 95, 0f, 0f );
			
			effectDestPosition = (moneyUIHidePosition + moneyUIShowPosition) * 0.5f;
			
			moneyUISprite.transform.localPosition = moneyUIHidePosition;
			moneyUISprite.depth = 9999;
		}
		else if( actualMoneyUIObject != null )
		{
			// Without an active money sprite, coins fly to the lobby UI object's position. If
			// neither exists, the destination stays at its default zero vector.
			effectDestPosition = actualMoneyUIObject.transform.localPosition;
		}
	}
	
	public void addCoinWithAnimation( Vector3 _start, int _coin, bool saveCoinAfterAnimation = true )
	{
		if( _coin <= 0 )
			return;		
		
		SoundManager.playCoinSound();

		// With false, the whole amount is credited at once and the coins are only visual. With
		// true, each landing coin adds its own value.
		if (saveCoinAfterAnimation == false) {
			UserDataManager.Instance.addMoney(_coin);
		}
		
		// Example 2317: one 2000 coin leaves 317, three 100 coins leave 17, and 17 needs ceil(17 /
		// 5) = 4 tiny coins. The last tiny coin is worth 17 % 5 = 2, so 2000 + 300 + 5 + 5 + 5 + 2
		// = 2317.
		int hugeCoinNum = _coin / (int)EMoneyEffectUnit.Huge;
		int leftCoin = _coin - ( hugeCoinNum * (int)EMoneyEffectUnit.Huge );
		int bigCoinNum = leftCoin / (int)EMoneyEffectUnit.Big;
		int leftCoin2 = leftCoin - ( bigCoinNum * (int)EMoneyEffectUnit.Big );
		
		int tinyCoinNum = (leftCoin2 % (int)EMoneyEffectUnit.Tiny) == 0 ? leftCoin2 / (int)EMoneyEffectUnit.Tiny : leftCoin2 / (int)EMoneyEffectUnit.Tiny + 1;
		
		// The counters are fields shared by every call; each call resets them for its own batch.
		coinAniCount = 0;
		coinMaxAniCount = hugeCoinNum + bigCoinNum + tinyCoinNum;
		
		for( int i=0; i < hugeCoinNum; i++ )
		{
			this.makeCoinAnimation(_start, EMoneyEffectUnit.Huge, i, hugeCoinNum, saveCoinAfterAnimation );
		}
		
		for( int i=0; i < bigCoinNum; i++ )
		{
			this.makeCoinAnimation(_start, EMoneyEffectUnit.Big, i+hugeCoinNum, bigCoinNum, saveCoinAfterAnimation );
		}
		
		for( int i=0; i < tinyCoinNum; i++ )
		{
			int tinyValue = (int)EMoneyEffectUnit.Tiny;
			if( i == tinyCoinNum-1 && (leftCoin2 % (int)EMoneyEffectUnit.Tiny) != 0 )
			{
				tinyValue = leftCoin2 % (int)EMoneyEffectUnit.Tiny;
			}
			
			this.makeCoinAnimation(_start, EMoneyEffectUnit.Tiny, tinyValue, i+bigCoinNum+hugeCoinNum, tinyCoinNum, saveCoinAfterAnimation );
		}

		// The money UI slides in to its show position while coins are flying.
		if( moneyUISprite != null && moneyUISprite.gameObject.activeSelf )
		{
			TweenPosition tween = TweenPosition.Begin( moneyUISprite.gameObject, 0.25f, moneyUIShowPosition );
			tween.steeperCurves = true;
			tween.method = UITweener.Method.EaseIn;
		}
	}

	/// <summary>
	/// Same split and flight as addCoinWithAnimation, but every coin carries userData "0", so
	/// nothing is credited.
	/// </summary>
	public void showCoinAnimation( Vector3 _start, int _coin )
	{
		if( _coin <= 0 )
			return;
		
		SoundManager.playCoinSound();
		
		int hugeCoinNum = _coin / (int)EMoneyEffectUnit.Huge;
		int leftCoin = _coin - ( hugeCoinNum * (int)EMoneyEffectUnit.Huge );
		int bigCoinNum = leftCoin / (int)EMoneyEffectUnit.Big;
		int leftCoin2 = leftCoin - ( bigCoinNum * (int)EMoneyEffectUnit.Big );
		
		int tinyCoinNum = (leftCoin2 % (int)EMoneyEffectUnit.Tiny) == 0 ? leftCoin2 / (int)EMoneyEffectUnit.Tiny : leftCoin2 / (int)EMoneyEffectUnit.Tiny + 1;
		
		coinAniCount = 0;
		coinMaxAniCount = hugeCoinNum + bigCoinNum + tinyCoinNum;
		
		for( int i=0; i < hugeCoinNum; i++ )
		{
			this.makeCoinAnimation(_start, EMoneyEffectUnit.Huge, i, hugeCoinNum, false );
		}
		
		for( int i=0; i < bigCoinNum; i++ )
		{
			this.makeCoinAnimation(_start, EMoneyEffectUnit.Big, i+hugeCoinNum, bigCoinNum, false );
		}

		for( int i=0; i < tinyCoinNum; i++ )
		{
			int tinyValue = (int)EMoneyEffectUnit.Tiny;
			if( i == tinyCoinNum-1 && (leftCoin2 % (int)EMoneyEffectUnit.Tiny) != 0 )
			{
				tinyValue = leftCoin2 % (int)EMoneyEffectUnit.Tiny;
			}

			this.makeCoinAnimation(_start, EMoneyEffectUnit.Tiny, tinyValue, i+bigCoinNum+hugeCoinNum, tinyCoinNum, false );
		}
		
		if( moneyUISprite != null && moneyUISprite.gameObject.activeSelf )
		{
			TweenPosition tween = TweenPosition.Begin( moneyUISprite.gameObject, 0.25f, moneyUIShowPosition );
			tween.steeperCurves = true;
			tween.method = UITweener.Method.EaseIn;
		}
	}
	
	/// <summary>
	/// This overload uses the unit's own amount as the coin's value.
	/// </summary>
	private void makeCoinAnimation( Vector3 _start, EMoneyEffectUnit _unit, int _count, int _maxCount, bool saveCoinAfterAnimation )
	{
		makeCoinAnimation( _start, _unit, (int)_unit, _count, _maxCount, saveCoinAfterAnimation );
	}

	private void makeCoinAnimation( Vector3 _start, EMoneyEffectUnit _unit, int _value, int _count, int _maxCount, bool saveCoinAfterAnimation )
	{
		GameObject root = null;

		if( effectLayer == null )
		{
			root = this.gameObject;
		}
		else{
			root = effectLayer;
		}

		UISprite newCoin = NGUITools.AddSprite( root, atlasForCoin, coinSrc );
		newCoin.MakePixelPerfect();
		
		float scaleValue = 1;
		switch( _unit )
		{
		case EMoneyEffectUnit.Huge:
			scaleValue = 1.6f;
			break;
			
		case EMoneyEffectUnit.Big:
			scaleValue = 1f;
			break;
			
		case EMoneyEffectUnit.Tiny:
			scaleValue = 0.3f;
			break;
		}
		
		newCoin.width = (int)(newCoin.width * scaleValue);
		newCoin.height = (int)(newCoin.height * scaleValue);
		// The coin's value travels in the GameObject name and is parsed back in coinMoveEnded.
		newCoin.name = _value.ToString();
		
		// Scatter grows with the number of coins in the tier, capped at 12.
		float moveCount = _maxCount;
		if( moveCount > 12 ){
			moveCount = 12f;
		}
		
		newCoin.transform.localPosition = _start;
		newCoin.depth = 2500;
		
		Vector3 destPos = effectDestPosition - _start;
		
		float randomMove = UnityEngine.Random.Range( 0.1f, 0.5f );
		
		float movingX = UnityEngine.Random.Range( -6.0f, 6.0f ) * scaleValue * moveCount;
		float movingY = UnityEngine.Random.Range( -10.0f, 10.0f ) * scaleValue * moveCount;
		
		// The first leg covers a random 10–50% of the way to the destination, plus a random
		// scatter scaled by coin size and tier count.
		Vector3 finalPosition = _start + new Vector3( movingX + (destPos.x * randomMove), movingY + (destPos.y * randomMove), 0 );
		
		// Duration is 0.0025 s per unit of distance times 0.6–1.4, plus (scale - 0.6) * 0.25. That
		// adds 0.25 s for Huge and 0.1 s for Big, and takes 0.075 s off for Tiny. Example: 400
		// units at factor 1 for a Big coin gives 1.1 s.
		float animationDuration = Vector3.Distance( _start, finalPosition ) * 0.0025f * UnityEngine.Random.Range(0.6f, 1.4f);
		animationDuration += ((scaleValue - 0.6f) * 0.25f);
		
		TweenPosition tween = TweenPosition.Begin(newCoin.gameObject, animationDuration, finalPosition);
		tween.method = UITweener.Method.EaseOut;
		tween.steeperCurves = true;
		
		tween.callWhenFinished = "firstMoveEnded";
		tween.eventReceiver = gameObject;

		if (saveCoinAfterAnimation == false) {
			// The save flag reaches the tween callbacks as a string in userData; "1" means credit
			// on arrival.
			tween.userData = "0";
		}
		else {
			tween.userData = "1";
		}
		
		// The coin starts at 1×1 and grows to full size over the first leg.
		int endWidth = newCoin.width;
		newCoin.width = 1;
		
		int endHeight = newCoin.height;
		newCoin.height = 1;
		
		TweenSize tweenWidth = TweenSize.Begin( newCoin, animationDuration, endWidth, endHeight );
		tweenWidth.method = tween.method;
		tweenWidth.steeperCurves = true;
	}
	
	private void firstMoveEnded( TweenPosition _move )
	{
		UISprite coinSprite = _move.cachedTransform.gameObject.GetComponent<UISprite>();
		
		if( coinSprite != null )
		{
			// The second leg takes 0.0015 s per unit times 0.8–1.1. userData is copied so the save
			// flag survives into coinMoveEnded.
			float animationDuration = Vector3.Distance( coinSprite.transform.localPosition, effectDestPosition ) * 0.0015f * UnityEngine.Random.Range(0.8f, 1.1f);
			
			TweenPosition tween = TweenPosition.Begin(coinSprite.gameObject, animationDuration, effectDestPosition);
			tween.method = UITweener.Method.EaseIn;
			tween.steeperCurves = true;
			
			tween.callWhenFinished = "coinMoveEnded";
			tween.eventReceiver = gameObject;
			tween.userData = _move.userData;
		}
		
	}
	
	private void coinMoveEnded(TweenPosition _move)
	{
		UISprite coinSprite = _move.cachedTransform.gameObject.GetComponent<UISprite>();
		
		if( coinSprite != null )
		{
			bool addCoin = true;
			if (_move.userData != null && _move.userData.Equals("1")) {
				addCoin = true;
			}
			else {
				addCoin = false;
			}

			if( addCoin ) {
			int addedCoin = 0;
			if( int.TryParse(coinSprite.gameObject.name, out addedCoin ) )
				{
					if( addedCoin > 0 ) {
						UserDataManager.Instance.addMoney(addedCoin);
					}
				}
			}
			
			Destroy(coinSprite.gameObject);
		}
		
		// Counts every finished coin, including one whose sprite was not found.
		coinAniCount += 1;
		
		if( coinAniCount == coinMaxAniCount )
		{
			// Going one past the total means the equality cannot match again for this batch.
			coinAniCount += 1;
			this.coinAnimationEnded();
		}
	}
	
	private void coinAnimationEnded()
	{
		if( moneyUISprite != null && moneyUISprite.gameObject.activeSelf )
		{
			TweenPosition tween = TweenPosition.Begin( moneyUISprite.gameObject, 0.25f, moneyUIHidePosition );
			tween.steeperCurves = true;
			tween.method = UITweener.Method.EaseOut;
		}
	}
	
	void OnDestroy()
	{
		singletonInstance = null;
	}
}
