/*
 * Models one board cell: its kind, color and grid position, three stacked UISprites (tile,
 * obstacle, cover), optional add-on components for crowns, time bombs, cauldrons and gravity
 * arrows, and the tweens that move, bounce, pulse or fade it. Most setters change state and then
 * call ResetSprites, which redraws all three layers from type, savedType, color, mTileCount and
 * the components. SetTileType is the central way to change kind: it removes components that don't
 * fit the new kind and plays the old kind's removal effect. A move starts in readyToMove, runs
 * either as a linear tween or as a stepped, accelerating move in Update with an optional bounce,
 * and always finishes in endMove, which reports back to GameManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Tile : MonoBehaviour {

	/// <summary>
	/// Current kind. Its integer value is also tested in ranges: 101 to 200 decides which sprite
	/// carries alpha, 3 to 14 marks shootable bombs, and 24 to 30 marks explosive tiles, so the
	/// enum order matters.
	/// </summary>
	[SerializeField]
	private ETileType type;
	/// <summary>
	/// Kind held in reserve for setTileSavedType. While type is Bubble, ResetSprites and tileAlpha
	/// use it as the kind drawn under the bubble. Invalid means nothing is saved.
	/// </summary>
	[SerializeField]
	private ETileType savedType;
	[SerializeField]
	private ETileColor color;
	
	public int row;
	public int col;
	
	public ETileType nextTileType { get; set; }
	public ETileColor nextTileColor { get; set; }

	/// <summary>
	/// Grid cell stored by saveTilePrevPosition and used as the target of moveTileBack.
	/// </summary>
	private int prevRow;
	private int prevCol;
	private float fadeOutTime;
	
	/// <summary>
	/// True from readyToMove until endMove. It blocks a second readyToMove and lets Update step the
	/// tile.
	/// </summary>
	public bool mIsMoving;
	private bool mDecayed;
	public bool dropped;
	
	/// <summary>
	/// The tile, obstacle and cover layers get base depths 8, 11 and 12 in MakeTileSprites, and
	/// addDepth never lets them drop below those values.
	/// </summary>
	public UISprite tSprite;
	public TileSprite tSpriteComp;
	
	public UISprite oSprite;
	public TileObsSprite oSpriteComp;
	
	public UISprite cSprite;
	public TileCoverSprite cSpriteComp;

	[SerializeField]
	private ParticleSystem tileEffect;
	
	private EMovingDirection directionForBomb;
	public bool mIgnited;
	/// <summary>
	/// Scales the size-pulse tweens. Awake sets it to 1, which leaves the pulse ratios and
	/// durations at their base values.
	/// </summary>
	private int mBombPower;
	private bool mIsBombSquare;
	private float bombScaleValue;
	private float bombScaleTime;
	
	/// <summary>
	/// Unit direction (-1, 0 or 1) per axis for the stepped move. When both are zero, Update does
	/// nothing.
	/// </summary>
	private float xDirection;
	private float yDirection;
	/// <summary>
	/// Computed in bounceMoveUp and read again by bounceMoveBack to time the return tween.
	/// </summary>
	private float bounceValue;
	
	private bool isLinearMove;
	
	private float currentVelocity;
	private float minVelocity;
	private float maxVelocity;
	private float acceleration;

	/// <summary>
	/// Grid-snapped start position and target position of the current move. endMove always puts the
	/// tile exactly on movingEndPosition.
	/// </summary>
	private Vector3 movingStartPosition;
	private Vector3 movingEndPosition;
	
	public bool mIsProtected;

	/// <summary>
	/// Filled only through AddAnimationObjList, which limits how many objects each kind of tile
	/// accepts.
	/// </summary>
	public List<TileAnimationObject> playableAnimationObjectList = new List<TileAnimationObject>();
	GravityChangeTile gravityTileComp = null;
	
	/// <summary>
	/// While true, biggerAnimation keeps rescheduling its scale pulse. isAimed reports this flag.
	/// </summary>
	bool growingBigger = false;
	/// <summary>
	/// -1 means no marble block. SetTileType refuses BLOCK while this is negative.
	/// </summary>
	int mBlockID;
	public bool animationActivated = false;

	/// <summary>
	/// Reads mirrorManager, which is only looked up at the end of Awake.
	/// </summary>
	public int ShadowCount	{
		get {
			return mirrorManager.GetShadowCount(this);
		}
	}
	EBossMapStatus bombOwner = EBossMapStatus.Neutral;

	[SerializeField]
	private TileDwarfComponent dwarfComponent;
	[SerializeField]
	private TileTimeBombComponent timeBombComponent;
	[SerializeField]
	private TileCauldronComponent cauldronComponent;
	[SerializeField]
	private BombIgniteAnimation bombIgniteAnimationComponent;

	/// <summary>
	/// For example, row 3 and col 5 give "(3, 5)".
	/// </summary>
	public string CoordString	{
		get {
			return string.Format("({0}, {1})", row, col);
		}
	}
	/// <summary>
	/// Sets up a tile before use. The sprites are sized first because resetTile writes their
	/// colors. After resetTile, row and col are set to -1, so the tile holds no grid cell until
	/// SetTilePosition or SetRowNCol runs.
	/// </summary>
	private void Awake()
	{			
		MakeTileSprites();
		
		effectMgr = GameSceneEffectManager.Instance;
	
		mBombPower = 1;
		
		fadeOutTime = 0.35f;
		
		
		bombScaleValue = 1.35f;
		bombScaleTime = 0.59f;
		
		scaleFactor = Utility.WindowScaleFactor;
		
		// Speeds are in local units per second and scale with the window. At scaleFactor 1 the
		// stepped move starts at 105, gains 95 each frame, and reaches the 1900 cap after 19
		// frames ((1900 - 105) / 95 ≈ 18.9).
		minVelocity = 105.0f * scaleFactor;
		maxVelocity = 1900.0f * scaleFactor;
		acceleration = 95.0f * scaleFactor;
		
		resetTile();
		row = col = -1;
		prevRow = prevCol = -1;

		mirrorManager = GameObject.FindObjectOfType<MirrorManager> ();
	}

	/// <summary>
	/// Puts a tile back into a plain Normal state with a random color. It removes every add-on
	/// component, the attached effect and any leftover scale or position tweens, and restores white
	/// color, scale 1 and full alpha.
	/// </summary>
	public void resetTile() {
		if(dwarfComponent != null) {
			Destroy(dwarfComponent);
			dwarfComponent = null;
		}
		if(timeBombComponent != null) {
			Destroy(timeBombComponent);
			timeBombComponent = null;
		}
		if(cauldronComponent != null) {
			Destroy(cauldronComponent);
			cauldronComponent = null;
		}
		if(bombIgniteAnimationComponent != null) {
			Destroy(bombIgniteAnimationComponent);
			bombIgniteAnimationComponent = null;
		}

		// Goes through the ignited setter, which also clears animationActivated, so the looping
		// size tweens stop rescheduling.
		ignited = false;
		mDecayed = false;
		dropped = false;
		growingBigger = false;
		tSprite.color = UnityEngine.Color.white;
		oSprite.color = Color.white;
		cSprite.color = Color.white;
		if(tileEffect != null) {
			Destroy(tileEffect.gameObject);
			tileEffect = null;
		}
		mBlockID = -1;
		bombOwner = EBossMapStatus.Neutral;
		// The gravityDirection setter removes any GravityChangeTile component.
		gravityDirection = EGravityDirection.Invalid;
		savedType = ETileType.Invalid;
		// Assigned directly rather than through SetTileType, so no removal effect or sound plays
		// for the old kind.
		type = ETileType.Normal;
		if(dwarfComponent != null) {
			Destroy(dwarfComponent);
		}
		// Redraws all layers through SetTileColor and ResetSprites now that type is Normal.
		ShuffleTile();
		
		// Removing leftover tweens stops their finish callbacks, such as endMove or
		// biggerAnimation, from running on the reset tile.
		TweenScale scaleValue = gameObject.GetComponent<TweenScale>();
		if(scaleValue != null) {
			Destroy(scaleValue);
		}
		TweenPosition posValue = gameObject.GetComponent<TweenPosition>();
		if(posValue != null) {
			Destroy(posValue);
		}
		gameObject.transform.localScale = Vector3.one;
		// Goes through the tileAlpha setter, which now writes the tile sprite because type is
		// Normal.
		tileAlpha = 1;
		alreadyCountedCollectionMode = false;
		IsDestoryedByMatchForEgg = false;
	}

	public void ShuffleTile() {
		SetTileColor(GameManager.Instance.MakeRandomColor());
	}

	/// <summary>
	/// Picks the base sprite in priority order: a crown with count above 0, then a time bomb with
	/// countdown above 0, then a cauldron, then a marble id, then the plain colored tile. A Bubble
	/// shows its saved kind underneath. Every redraw also removes a TilePurchased component if one
	/// is present.
	/// </summary>
	private void ResetSprites() {
		if(dwarfComponent != null && dwarfComponent.dwarfCount > 0) {
			tSpriteComp.SetDwarfSprite(color, dwarfComponent.dwarfID, dwarfComponent.dwarfCount);
		}else if(timeBombComponent != null && timeBombComponent.countdown > 0){
			tSpriteComp.SetTimeBombSprite(color, timeBombComponent.timeBombID, timeBombComponent.countdown);
		}else if(cauldronComponent != null) {
			tSpriteComp.SetCauldronSprite(cauldronComponent.GetCombineBomb());
		}else if(mBlockID >= 0) {
			tSpriteComp.SetMarbleTileSprite(mBlockID);
		}else {
			if(type == ETileType.Bubble) {
				tSpriteComp.SetTileSprite(color, savedType, false, mDecayed);
			}else {
				tSpriteComp.SetTileSprite(color, type, false, mDecayed);
			}			
		}
		if(type == ETileType.Bubble) {
			oSpriteComp.setTileObsTexture(savedType, mTileCount);
		}else {
			oSpriteComp.setTileObsTexture(type, mTileCount);
		}
		
		// The cover layer always follows the current type, so a Bubble's cover is drawn here while
		// the obstacle layer above shows the kind it covers.
		cSpriteComp.setTileCoverTexture(type, mTileCount);
		
		TilePurchased purchase = GetComponent<TilePurchased>();
		if(purchase != null) {
			Destroy (purchase);
		}
	}
	
	/// <summary>
	/// Sizes all three layers to one grid cell and sets their base stacking depths.
	/// </summary>
	private void MakeTileSprites() {
		int tileWidth = GameManager.Instance.tileWidth;
		int tileHeight = GameManager.Instance.tileHeight;
		
		tSprite.depth = 8;
		oSprite.depth = 11;
		cSprite.depth = 12;
		
		tSprite.width = tileWidth;
		tSprite.height = tileHeight;
		
		oSprite.width = tileWidth;
		oSprite.height = tileHeight;
		
		cSprite.width = tileWidth;
		cSprite.height = tileHeight;
	}
	
	/// <summary>
	/// Changes the kind of the tile. Monster is rejected. BLOCK needs a marble id first (use
	/// BlockID), and DWARF needs a crown component first (use DwarfID). Normal_SameColor becomes
	/// Normal. After that it tears down components that don't belong to the new kind, plays the
	/// removal effect of the old kind, stores the new kind, redraws and starts the kind's effects.
	/// </summary>
	public void SetTileType(ETileType _type) {

		if(_type == ETileType.Monster) {
			CGLog.Error("DO NOT SET MONSTER TILE");
			return;
		}
		
		if(_type == ETileType.BLOCK && mBlockID < 0) {
			CGLog.Error("SET MARBLE ID INSTEAD");
			return;
		}
		
		if(_type == ETileType.DWARF && dwarfComponent == null) {
			CGLog.Error("SET CROWN ID INSTEAD");
			return;
		}
		
		if(_type == ETileType.Normal_SameColor) {
			SetTileType(ETileType.Normal);
			return;
		}
		
		// The crown component survives for DWARF, ClosedCrown and any kind with value 100 or
		// higher.
		if(_type != ETileType.DWARF && _type != ETileType.ClosedCrown) {
			if((int)_type < 100) {
				if(dwarfComponent != null) {
					Destroy (dwarfComponent);
					dwarfComponent = null;
				}
			}
		}

		if(_type != ETileType.TimeBomb) {
			if(timeBombComponent != null) {
				// Wrapping a time bomb in a bubble keeps its component, so TimeBombCountdown and
				// the bomb sprite under the bubble still work.
				if(_type == ETileType.Bubble && savedType == ETileType.TimeBomb) {

				}else {
					Destroy (timeBombComponent);
					timeBombComponent = null;
				}
			}
		}

		// type still holds the old kind here, so the effect shown is the old kind's removal.
		// Changing into TimeBomb or Bubble shows no removal effect.
		switch(_type) {
		case ETileType.TimeBomb:
		case ETileType.Bubble:
			break;
		default:ShowTileDestroyAnimation(_type);break;
		}
		
		if(type == ETileType.DWARF) {
			CGLog.Warning("ATTEMPT TO SETTING CROWN TO / " + _type);
		}
		if(_type != ETileType.Cauldron) {
			if(cauldronComponent != null) {
				Destroy(cauldronComponent);
				cauldronComponent = null;
			}
		}
		// The ignite animation is always removed. tileSettingAnimation adds a new one if mIgnited
		// is still set.
		if(bombIgniteAnimationComponent != null) {
			Destroy(bombIgniteAnimationComponent);
			bombIgniteAnimationComponent = null;
		}

		if(_type == ETileType.Egg) {
			color = ETileColor.Egg;
		}else if(_type == ETileType.EggLizard) {
			color = ETileColor.EggLizard;
		}

		alreadyCountedCollectionMode = false;
		type = _type;
		// Must run after type is assigned, because ResetSprites and the setting animation read it.
		ResetSprites();
		tileSettingAnimation(_type);
	}

	public EBossMapStatus currentBombOwner	{
		get {
			return bombOwner;
		}
		// Logs every change from outside and then redraws the layers.
		set {
			CGLog.Warning("bombOwner setting outside " + value);
			bombOwner = value;
			ResetSprites();
		}
	}

	/// <summary>
	/// Plays the visual effect and sound for the current (outgoing) kind at the tile's position.
	/// _afterType matters only for eggs: an egg not broken by a match always plays the breaking
	/// animation, and an egg broken by a match plays it only when it turns into Lizard.
	/// </summary>
	void ShowTileDestroyAnimation(ETileType _afterType) {

		if(type == ETileType.Wire) {
			effectMgr.ShowEffect(effectMgr.removeWire, gameObject.transform.localPosition, 0);
			SoundManager.playGameSceneSound(EGameSceneSound.ObstacleWeb);
		}

		if(type == ETileType.Bubble) {
			effectMgr.ShowEffect(effectMgr.removeSpiderWeb, gameObject.transform.localPosition, 0);
			SoundManager.playGameSceneSound(EGameSceneSound.ObstacleWeb);
		}

		if(type == ETileType.Virus) {
			effectMgr.ShowEffect(effectMgr.breakVirus, gameObject.transform.localPosition, 0);
			SoundManager.playGameSceneSound(EGameSceneSound.ObstacleFlower);
		}

		if(type == ETileType.WeakVirus) {
			effectMgr.ShowEffect(effectMgr.breakWeakVirus, gameObject.transform.localPosition, 0);
			SoundManager.playGameSceneSound(EGameSceneSound.ObstacleFlower);

			// Reads the count at call time. The tileCount setter calls this before it stores the
			// new value, so going from 1 to 0 sees 1 and records nothing. The achievement is
			// recorded when a count-0 obstacle is replaced through SetTileType.
			if(tileCount == 0) {
				AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_VIRUS, 1);
			}
		}

		if(type == ETileType.Rock) {
			effectMgr.ShowEffect(effectMgr.rock, gameObject.transform.localPosition, 0);
			SoundManager.playGameSceneSound(EGameSceneSound.ObstacleStone);
			if(tileCount == 0) {
				AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_ROCK, 1);
			}
		}
		
		if(type == ETileType.TimeBomb) {
			effectMgr.ShowEffect(effectMgr.objTimeBombRemoveEffect, gameObject.transform.localPosition, 0);
			SoundManager.playGameSceneSound(EGameSceneSound.ItemBomb);
		}
		if(type == ETileType.Stone) {
			effectMgr.ShowEffect(effectMgr.removeWire, gameObject.transform.localPosition, 0);
			SoundManager.playGameSceneSound(EGameSceneSound.ObstacleWeb);
		}
		if( type == ETileType.Egg || type == ETileType.EggLizard) {
			if(!IsDestoryedByMatchForEgg) {
				effectMgr.eggDestoryAnimation(gameObject.transform.localPosition, true);
				SoundManager.playGameSceneSound(EGameSceneSound.ObstacleStone);
			}else if(_afterType == ETileType.Lizard) {
				effectMgr.eggDestoryAnimation(gameObject.transform.localPosition, false);
				SoundManager.playGameSceneSound(EGameSceneSound.ObstacleStone);
			}
		}

	}

	/// <summary>
	/// Passes Normal as the next kind, so an egg already broken by a match shows no extra animation
	/// here.
	/// </summary>
	public void OnTileDestroy() {
		ShowTileDestroyAnimation(ETileType.Normal);
	}

	void playObsEffect(string _src) {
		EffectManager.Instance.playManualEffect(gameObject.transform.localPosition, _src);
	}
	
	/// <summary>
	/// Attaches the looping effect that fits the new kind and sets animationActivated, which lets
	/// the size-tween loops run. Explosive kinds get the combo effect once. A time bomb at
	/// countdown 3 or less gets a warning effect and starts the bounce loop, drops the effect at 0,
	/// and returns early.
	/// </summary>
	void tileSettingAnimation(ETileType _type) {
		
		animationActivated = true;
		if(isTileExplosive && tileEffect == null) {
			tileEffect = effectMgr.ShowEffect(effectMgr.comboOnEffect, Vector3.zero, true, true, gameObject, 0);
		}else {
			if(_type == ETileType.TimeBomb && TimeBombCountdown <= 3) {
				
				if(tileEffect == null) {
					tileEffect = effectMgr.ShowEffect(effectMgr.objTimeBombMovecount3Effect, Vector3.zero, true, true, gameObject, 0);
					tileBounceAnimationStart();
				}
				
				// At countdown 3, 2 and 1 the warning effect stays. At 0 it is removed, even if it
				// was created just above.
				if(TimeBombCountdown == 0) {
					Destroy(tileEffect.gameObject);
					tileEffect = null;
				}
				return;
			}
			
			if(_type == ETileType.Cauldron) {
				tileEffect = effectMgr.ShowEffect(effectMgr.cauldronBubbleEffect, Vector3.zero, true, true, gameObject, 0);
			}else {
				// Any kind other than these drops a running effect.
				if(tileEffect != null) {
					Destroy(tileEffect.gameObject);
				}
			}
		}
		
		// Ending here with animationActivated false makes the next pass of any size-tween loop
		// stop at base size.
		if(mIgnited) {
			tileIgniteAnimation();
		}else {
			animationActivated = false;
		}
	}

	/// <summary>
	/// Self-repeating pulse. Each pass resets the sprite to one cell at depth 13 and, while
	/// animationActivated, grows it to 1.36 × power over 0.28 × √power seconds. With a 100-wide
	/// cell and power 1, it grows to 136 in 0.28s.
	/// </summary>
	void tileBiggerAnimation()	{

		int tileWidth = GameManager.Instance.tileWidth;
		int tileHeight = GameManager.Instance.tileHeight;

		tSprite.width = tileWidth;
		tSprite.height = tileHeight;
		tSprite.depth = 13;

		if(!animationActivated) {
			return;
		}

		float power = mBombPower;
		float finalRatio = 1.36f * power;
		float t = 0.28f * Mathf.Sqrt(power);
		
		float width = tileWidth * finalRatio;
		float height = tileHeight * finalRatio;
		
		
		TweenSize tSize = TweenSize.Begin(tSprite, t, (int)width, (int)height);
		tSize.method = UITweener.Method.EaseIn;
		// The tween calls the method with this name on eventReceiver when it finishes, which
		// starts the next pass.
		tSize.callWhenFinished = new Action(tileBiggerAnimation).Method.Name;
		tSize.eventReceiver = gameObject;
		
	}
	
	/// <summary>
	/// First half of the time-bomb bounce. The sprite returns to one cell first, so stopping leaves
	/// normal size. While active it snaps to 1.32 × the tile size and tweens up by 1.03. With a
	/// 100-wide tile at power 1 it snaps to 132 and grows to 135 over 0.25s.
	/// </summary>
	void tileBounceAnimationStart() {
		int tileWidth = GameManager.Instance.tileWidth;
		int tileHeight = GameManager.Instance.tileHeight;
		
		tSprite.width = tileWidth;
		tSprite.height = tileHeight;
		
		if(!animationActivated) {
			return;
		}
		
		Vector3 tileSize = GameManager.Instance.GetTileSize();
		tileSize *= 1.32f;
		
		tileWidth = (int)tileSize.x;
		tileHeight = (int)tileSize.y;
		
		tSprite.width = tileWidth;
		tSprite.height = tileHeight;
		
		float power = mBombPower;
		float finalRatio = 1.03f * power;
		float t = 0.25f * Mathf.Sqrt(power);
		
		float width = tileWidth * finalRatio;
		float height = tileHeight * finalRatio;
		
		
		TweenSize tSize = TweenSize.Begin(tSprite, t, (int)width, (int)height);
		tSize.method = UITweener.Method.EaseIn;
		tSize.callWhenFinished = new Action(tileBounceAnimationBack).Method.Name;
		tSize.eventReceiver = gameObject;	
	}
	
	/// <summary>
	/// Second half of the bounce. It snaps to 1.32 × 1.03 of the tile size and shrinks by 1.03,
	/// then hands back to tileBounceAnimationStart. With a 100-wide tile that means 135 shrinking
	/// to 131.
	/// </summary>
	void tileBounceAnimationBack() {
		
		int tileWidth = GameManager.Instance.tileWidth;
		int tileHeight = GameManager.Instance.tileHeight;
		
		tSprite.width = tileWidth;
		tSprite.height = tileHeight;
		
		if(!animationActivated) {
			return;
		}
		
		
		Vector3 tileSize = GameManager.Instance.GetTileSize();
		tileSize *= 1.32f * 1.03f;
		tileWidth = (int)tileSize.x;
		tileHeight = (int)tileSize.y;
		
		tSprite.width = tileWidth;
		tSprite.height = tileHeight;
		
		float power = mBombPower;
		float finalRatio = power / 1.03f;
		float t = 0.25f * Mathf.Sqrt(power);
		
		float width = tileWidth * finalRatio;
		float height = tileHeight * finalRatio;
		
		
		TweenSize tSize = TweenSize.Begin(tSprite, t, (int)width, (int)height);
		tSize.method = UITweener.Method.EaseIn;
		tSize.callWhenFinished = new Action(tileBounceAnimationStart).Method.Name;
		tSize.eventReceiver = gameObject;
	}
	
	/// <summary>
	/// Layer count of multi-hit obstacles. Negative values are ignored. A decrease plays the
	/// current kind's removal effect before the new value is stored, and every accepted value
	/// redraws the layers.
	/// </summary>
	int mTileCount;
	public int tileCount {
		get {
			return mTileCount;
		}
		set {
			if(value >= 0) {
				if(mTileCount > value) {
					ShowTileDestroyAnimation(type);
				}
				mTileCount = value;
				ResetSprites();
			}
		}
	}

	/// <summary>
	/// Restores the saved kind through SetTileType, so the current kind's removal effect plays
	/// unless the saved kind is TimeBomb or Bubble. Then it clears the saved kind so a second call
	/// does nothing.
	/// </summary>
	public void setTileSavedType() {
		if(savedType == ETileType.Invalid) {
			return;
		}
		
		SetTileType(savedType);
		savedType = ETileType.Invalid;
	}
	
	public void saveTileType() {
		savedType = type;
	}
	
	public void saveTileTypeForce(ETileType _type) {
		savedType = _type;
	}
	
	public ETileType savedTileType {
		get {
			return savedType;
		}
	}
	public int bombPower {
		get {
			return mBombPower;
		}
		set {
			mBombPower = value;
		}
	}
	public bool isBombSquare {
		get {
			return mIsBombSquare;
		}
		set {
			mIsBombSquare = value;
		}
	}

	/// <summary>
	/// Reports -1 unless the tile is BLOCK. The setter must store the id before calling
	/// SetTileType, which rejects BLOCK while mBlockID is negative.
	/// </summary>
	public int BlockID	{
		get {
			if(type != ETileType.BLOCK) {
				return -1;
			}

			return mBlockID;
		}

		set {
			if(value >= 0) {
				CGLog.Normal("SET BLOCK ID : " + value);
				mBlockID = value;
				SetTileType(ETileType.BLOCK);
			}else {
				CGLog.Error("Check Value Again : " + value);
			}
		}
	}

	/// <summary>
	/// Reports 0 when there is no crown component.
	/// </summary>
	public int DwarfID	{
		get {
			if(dwarfComponent == null) {
				return 0;
			}

			return dwarfComponent.dwarfID;
		}

		set {
			// An ID of 0 removes the component and turns the tile back to Normal; a negative ID marks
			// the crown cleared (ClosedCrown) until removeClearedDwarf takes it off.
			if(value == 0) {
				Destroy (dwarfComponent);
				SetTileType(ETileType.Normal);
			}else if(value > 0 && dwarfComponent == null) {
				dwarfComponent = gameObject.AddComponent<TileDwarfComponent>();
				dwarfComponent.dwarfCount = 1;
				dwarfComponent.dwarfID = value;
				// A new crown starts as DWARF with a count of 1.
				ETileType targetType =  value > 0 ? ETileType.DWARF : ETileType.ClosedCrown;
				SetTileType(targetType);
			}else if(value < 0 && dwarfComponent != null) {
				dwarfComponent.dwarfID = value;
				SetTileType(ETileType.ClosedCrown);
			}
		}
	}

	/// <summary>
	/// Reports 0 for any kind other than DWARF, including ClosedCrown. The crown sprite is drawn
	/// only while the count is above 0.
	/// </summary>
	public int DwarfCount	{
		get {
			if(type != ETileType.DWARF) {
				return 0;
			}

			return dwarfComponent.dwarfCount;
		} 
		
		set {
			if(dwarfComponent != null) {
				dwarfComponent.dwarfCount = value;
				ResetSprites();
			}else {
				CGLog.Warning("CANNOT FIND DWARF COMPONENT");
			}
		}
	}
	
	/// <summary>
	/// Setting true adds a new ignite animation and raises the tile sprite to depth 13. Setting
	/// false only clears animationActivated, so the size loops stop at their next pass.
	/// </summary>
	public bool ignited {
		get {
			return mIgnited;
		}
		set {
			CGLog.Normal("IGNITE SETTING " + value);
			mIgnited = value;
			if(mIgnited) {
				tileIgniteAnimation();
			}else {
				animationActivated = false;
			}
		}
	}
	
	/// <summary>
	/// Only the color changes. type stays the same and the layers are redrawn.
	/// </summary>
	public void SetTileColor(ETileColor _color) {
		color = _color;
		ResetSprites();
	}
	
	public bool isProtected {
		get {
			return mIsProtected;
		}
		set {
			mIsProtected = value;
		}
	}
	
	public void SetTilePosition(int _row, int _col) {
		SetTilePosition(_row, _col, true);
	}
	
	/// <summary>
	/// With _actual false only row and col change, leaving the transform where it is, for example
	/// so a move tween can carry it.
	/// </summary>
	public void SetTilePosition(int _row, int _col, bool _actual) {
		if(_actual) {
			gameObject.transform.localPosition = Utility.PositionWithRowNCol(_row, _col);
		}
		SetRowNCol(_row, _col);
	}
	
	public void SetRowNCol(int _row, int _col) {
		row = _row;
		col = _col;
	}
	
	/// <summary>
	/// Shifts the grid indices by the given offsets. Inside a hold area they wrap around the map
	/// edges with one add or subtract, so wrapping holds for offsets within one map span. With 8
	/// rows, row 7 + 1 becomes 0 and row 0 - 1 becomes 7. Then it renames the GameObject to
	/// "row,col", for example "3,5".
	/// </summary>
	public void moveTile(int _xValue, int _yValue, bool _isHoldArea) {
		
		row += _xValue;
		col += _yValue;
		
		if(_isHoldArea) {
			int horMax = GameManager.mapData.getRow();
			int verMax = GameManager.mapData.getCol();
			
			if(row < 0) {
				row += horMax;
			}else if(row >= horMax) {
				row -= horMax;
			}
			
			if(col < 0) {
				col += verMax;
			}else if(col >= verMax) {
				col -= verMax;
			}
		}
		
		this.name = row.ToString() + "," + col.ToString();
	}
	
	/// <summary>
	/// Treats the tile sprite as a grey level. The getter averages R, G and B. The setter writes
	/// the same value to all three and keeps the alpha, so 0.5 gives (0.5, 0.5, 0.5, alpha).
	/// </summary>
	public float black {
		get {
			Color c = tSprite.color;
			return (c.r + c.g + c.b) / 3;
		}
		set {
			Color c = new Color(value, value, value, tSprite.alpha);
			tSprite.color = c;
		}
	}
	
	/// <summary>
	/// Starts a move by a cell offset from the tile's current row and col. It snaps to that cell,
	/// registers with GameManager, then either tweens linearly or sets up the accelerating step
	/// that Update runs. A 2-second endMove is always scheduled as a fallback, and endMove cancels
	/// it.
	/// </summary>
	public void readyToMove(int _horValue, int _verValue, bool _isSwitch, bool _isLinear, int _depthFromBottom) {
		if(mIsMoving) {
			return;
		}
		GameManager.Instance.addMovingTileCount(this);
		
		isLinearMove = _isLinear;
		isSwitch = _isSwitch;
		
		gameObject.transform.localPosition = Utility.PositionWithRowNCol(row, col);
		movingStartPosition = gameObject.transform.localPosition;
		
		Vector3 tileSize = GameManager.Instance.GetTileSize();
		Vector3 movingOffset = new Vector3(_horValue * tileSize.x, _verValue * tileSize.y, 0);
		
		movingEndPosition = gameObject.transform.localPosition + movingOffset;
		
		
		if(isLinearMove) {
			float moveTime = 0.14f;
			
			// A diagonal move (both offsets nonzero) keeps 0.14s. A straight move uses the shared
			// drag time.
			if(_horValue == 0 || _verValue == 0) {
				moveTime = TimeManager.sharedManager.dragTime;
			}
			
			TweenPosition movingTween = TweenPosition.Begin(gameObject, moveTime, movingEndPosition);
			movingTween.method = UITweener.Method.Linear;
			movingTween.callWhenFinished = new Action(endMove).Method.Name;
			movingTween.eventReceiver = gameObject;
			xDirection = yDirection = 0;
		}else {
			// An int divided by a float gives a float, so -3 becomes -1 and 2 becomes 1.
			xDirection = (_horValue != 0 ? _horValue / Mathf.Abs(_horValue) : 0);
			yDirection = (_verValue != 0 ? _verValue / Mathf.Abs(_verValue) : 0);
			
			if(xDirection == 0 && yDirection == 0) {
				endMove();
			}else {
				currentVelocity = minVelocity;
			}
		}
		
		mIsMoving = true;
		Invoke("endMove", 2.0f);
	}
	
	/// <summary>
	/// Runs only the non-linear move. Each frame it advances by velocity × deltaTime along the unit
	/// direction and clamps at the target. On arrival it either starts a bounce, zeroing the
	/// directions so stepping stops while the tweens finish, or ends the move.
	/// </summary>
	void Update () {
		if(mIsMoving) {
			if((xDirection + yDirection) != 0) {
				if(!isLinearMove) {
					// Reaching the target relies on the clamping below, which sets each moving
					// axis exactly to the target. An axis with direction 0 never changes from the
					// start position.
					if(gameObject.transform.localPosition == movingEndPosition) {
						if(bounceMoveUp()) {
							xDirection = yDirection = 0;
						}else {
							endMove();
						}
					}else {
						float deltaTime = Time.deltaTime;
						Vector3 moveOffset = new Vector3(
							currentVelocity * deltaTime * xDirection, 
							currentVelocity * deltaTime * yDirection, 
							0);	
						Vector3 finalPosition = gameObject.transform.localPosition + moveOffset;
						
						// Multiplying by the direction makes one test work for both signs. Moving
						// left toward -200, a step to -210 gives 210 > 200 and is clamped to -200.
						if(finalPosition.x * xDirection > movingEndPosition.x * xDirection) {
							finalPosition.x = movingEndPosition.x;
						}
						if(finalPosition.y * yDirection > movingEndPosition.y * yDirection) {
							finalPosition.y = movingEndPosition.y;
						}	
						gameObject.transform.localPosition = finalPosition;
						
						// Acceleration is added once per frame, not scaled by deltaTime.
						if(currentVelocity < maxVelocity) {
							currentVelocity += acceleration;
							if(currentVelocity > maxVelocity) {
								currentVelocity = maxVelocity;
							}						
						}
					}
				}
				
			}
		}
	}
	
	public void eachTileAnimation() {
		eachTileAnimation(false, true);
	}
	
	
	/// <summary>
	/// Shrinks the tile to almost zero over eachTileAniTime and then sets its alpha to 0. With
	/// _playRemoveAnimation set, the removal effect plays at the same time.
	/// </summary>
	public void eachTileAnimation(bool _decayed, bool _playRemoveAnimation) {
		
		TweenScale tScale = TweenScale.Begin(gameObject, eachTileAniTime, new Vector3(0.005f, 0.005f, 1.0f));
		tScale.method = UITweener.Method.EaseInOut;
		tScale.steeperCurves = true;
		tScale.callWhenFinished = new Action(eachTileAnimationEnded).Method.Name;
		tScale.eventReceiver = gameObject;
		
		if(_playRemoveAnimation) {
			OnTileDestroy();
		}
	}
	
	void eachTileAnimationEnded() {
		tileAlpha = 0;
	}

	public static float eachTileAniTime {
		get {
			return 0.29f;
		}
	}
	
	/// <summary>
	/// Stops the shrink and restores scale 1. Alpha is not restored, so if the shrink already
	/// finished, tileAlpha is still 0.
	/// </summary>
	public void restoreFromTileAnimation() {

		TweenScale tScale = gameObject.GetComponent<TweenScale>();
		if(tScale != null) {
			Destroy(tScale);
		}
		gameObject.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Plays the removal effect, sets full alpha through the kind-aware setter, then fades the tile
	/// sprite to 0 over fadeOutTime. The obstacle and cover layers fade only if they are visible.
	/// </summary>
	public void fadeOut() {

		OnTileDestroy();
		
		tileAlpha = 1;
		TweenAlpha.Begin (tSprite.gameObject, fadeOutTime, 0);

		if(oSprite.alpha > 0) {
			TweenAlpha.Begin (oSprite.gameObject, fadeOutTime, 0);
		}
		
		if(cSprite.alpha > 0) {
			TweenAlpha.Begin (cSprite.gameObject, fadeOutTime, 0);
		}
	}
	
	/// <summary>
	/// The layer that stands for the tile's visibility depends on its kind. Kinds 101 to 200 use
	/// the obstacle sprite and hide the tile sprite, except Wire, which shows both. Bubble uses the
	/// cover plus the layer of its saved kind. All others use the tile sprite. A crown overlay
	/// always follows the value.
	/// </summary>
	public float tileAlpha {
		get {
			
			if((int)type > 100 && (int)type < 201) {
				return oSprite.alpha;
			}else if(type == ETileType.Bubble) {
				return cSprite.alpha;
			}
			return tSprite.alpha;
		}
		set {
			if(dwarfComponent != null) {
				dwarfComponent.alpha = value;
			}
			if((int)type > 100 && (int)type < 201) {
				oSprite.alpha = value;
				if(type != ETileType.Wire) {
					tSprite.alpha = 0;
				}else {
					tSprite.alpha = value;
				}
			}else if(type == ETileType.Bubble) {
				cSprite.alpha = value;
				if((int)savedType > 100 && (int)savedType < 201) {
					oSprite.alpha = value;
				}else {
					tSprite.alpha = value;
				}
			}else {
				tSprite.alpha = value;
			}
		}
	}
	
	public void saveTilePrevPosition() {
		prevRow = row;
		prevCol = col;
	}
	
	/// <summary>
	/// If the saved cell is (2,3) and the tile is at (2,4), the offset is (0,-1).
	/// </summary>
	public void moveTileBack() {
		// Moves back by the difference to the saved position as a linear switch move, then
		// restores row, column and name.
		int xValue = prevRow - row;
		int yValue = prevCol - col;
		
		readyToMove(xValue, yValue, true, true, 0);
		moveTile(xValue, yValue, false);
	}
	
	/// <summary>
	/// true starts the scale pulse loop. false tweens back to scale 1 over bombScaleTime, and the
	/// loop ends at its next callback because the flag is cleared.
	/// </summary>
	public void setGrowingBigger(bool _value) {
		
		growingBigger = _value;
		
		if(_value) {
			biggerAnimation();
		}else {
			TweenScale.Begin(gameObject, bombScaleTime, Vector3.one);
		}
	}
	
	/// <summary>
	/// Each pass snaps to scale 1 and tweens up to 1.35 over 0.59s, then calls itself again while
	/// growingBigger holds.
	/// </summary>
	void biggerAnimation() {
		
		gameObject.transform.localScale = Vector3.one;
		
		if(!growingBigger) {
			return;
		}
		
		Vector3 goalScale = new Vector3(bombScaleValue, bombScaleValue, 1);
		TweenScale tScale = TweenScale.Begin(gameObject, bombScaleTime, goalScale);
		tScale.callWhenFinished = new Action(biggerAnimation).Method.Name;
		tScale.eventReceiver = gameObject;
	}
	
	/// <summary>
	/// Decides whether a stepped move ends with a recoil. bounceValue = v × 0.00011 - 0.12 is
	/// positive only above about 1091 units/s. At the 1900 cap it is 0.089 × 2.9 ≈ 0.258, so the
	/// tile moves back against its direction by about 26% of a cell over about 0.085s and returns
	/// over about 0.052s.
	/// </summary>
	public bool bounceMoveUp() {
		Vector3 tileSize = GameManager.Instance.GetTileSize();
		
		bounceValue = currentVelocity * 0.00011f - 0.12f;
		
		if(bounceValue <= 0) {
			return false;
		}
		
		bounceValue *= 2.9f;
		
		float xValue = tileSize.x * bounceValue * xDirection * -1;
		float yValue = tileSize.y * bounceValue * yDirection * -1;
		
		Vector3 firstMoveGoalPos = movingEndPosition + new Vector3(xValue, yValue, 0);
		float timeVal = 0.33f * bounceValue;
		TweenPosition movingTween = TweenPosition.Begin(gameObject, timeVal, firstMoveGoalPos);
		movingTween.eventReceiver = gameObject;
		movingTween.callWhenFinished = new Action(bounceMoveBack).Method.Name;
		movingTween.method = UITweener.Method.EaseOut;
		movingTween.steeperCurves = true;
		
		return true;
	}
	
	/// <summary>
	/// Returns to the exact target and then finishes the move through endMove.
	/// </summary>
	void bounceMoveBack() {
		Vector3 goalPos = movingEndPosition;
		float timeVal = 0.2f * bounceValue;
		TweenPosition movingTween = TweenPosition.Begin(gameObject, timeVal, goalPos);
		movingTween.eventReceiver = gameObject;
		movingTween.callWhenFinished = new Action(endMove).Method.Name;
		movingTween.method = UITweener.Method.EaseIn;
		movingTween.steeperCurves = true;
	}
	
	/// <summary>
	/// Every move path ends here. It cancels the 2-second fallback, clears the velocity and
	/// directions, puts the tile exactly on the target (also when the fallback fires mid-move), and
	/// reports to GameManager to match the registration made in readyToMove.
	/// </summary>
	void endMove() {
		CancelInvoke("endMove");
		mIsMoving = false;
		currentVelocity = minVelocity;
		xDirection = yDirection = 0;
		gameObject.transform.localPosition = movingEndPosition;

		GameManager.Instance.endTileMoving(this);
	}

	private float scaleFactor;
	private GameSceneEffectManager effectMgr;

	public bool isAimed {
		get {
			return growingBigger;
		}
	}
	

	public bool isSwitch = false;
	public bool IsDestoryedByMatchForEgg;

	MirrorManager mirrorManager = null;

	public bool alreadyCountedCollectionMode;

	/// <summary>
	/// Anything other than Horizontal or Vertical is replaced by a random value. Random.Range with
	/// int bounds excludes the maximum, so it yields 1 or 2, which is cast to EMovingDirection.
	/// </summary>
	public void setDirectionForBomb(EMovingDirection _d)
	{			
		directionForBomb = _d;

		if(_d != EMovingDirection.Horizontal && _d != EMovingDirection.Vertical) {
			int random = UnityEngine.Random.Range(1, 3);
			directionForBomb = (EMovingDirection)random;
		}


	}

	public ETileType setTileTreasureOpen(bool _endingGame) {
		CGLog.Warning("DISABLED METHOD");
		return ETileType.Normal;
	}
	
	/// <summary>
	/// Returns the current kind without changing the tile.
	/// </summary>
	public ETileType obtainBonus() {
		return getTileType();
	}

	/// <summary>
	/// Accepts an animation object only once. The tile the object aims at accepts any number. A
	/// mirrored tile accepts up to its shadow count, a crown accepts up to DwarfCount + 1 (so count
	/// 2 allows 3), and any other tile accepts just one. Needs mirrorManager from Awake.
	/// </summary>
	public bool AddAnimationObjList(TileAnimationObject obj) {
		if(playableAnimationObjectList.Contains(obj)) {
			return false;
		}

		int shadow = mirrorManager.GetShadowCount(this);
		if(this == obj.aimingTile) {
			playableAnimationObjectList.Add(obj);
			return true;
		}else if(shadow > 0) {
			if(playableAnimationObjectList.Count < shadow) {
				playableAnimationObjectList.Add(obj);
				return true;
			}
		}else if(type == ETileType.DWARF) {
			if(playableAnimationObjectList.Count < DwarfCount + 1) {
				playableAnimationObjectList.Add(obj);
				return true;
			}
		}else if(playableAnimationObjectList.Count == 0) {
			playableAnimationObjectList.Add(obj);
			return true;
		}

		return false;
	}
	
	public string src {
		get {
			return tSprite.spriteName;
		}
	}
	public bool decayed {
		get {
			return mDecayed;
		}

		// true adds a TileDecayAnimation, or reuses an existing one, and starts it with the
		// current color. false removes it. The redraw then uses the new flag.
		set {
			TileDecayAnimation decAni = gameObject.GetComponent<TileDecayAnimation>();
			if(value) {
				if(decAni == null) {
					decAni = gameObject.AddComponent<TileDecayAnimation>();
				}
				decAni.startAnimation(color);
				
			}else if(decAni != null) {
				Destroy (decAni);
			}
			mDecayed = value;
			ResetSprites();
		}
	}
	
	/// <summary>
	/// Gravity is present exactly when a GravityChangeTile component exists. Setting Invalid
	/// removes it, and any other direction adds or updates it. While a direction is set,
	/// IsTileCanBeMatched is false.
	/// </summary>
	public EGravityDirection gravityDirection {
		get	{
			if(gravityTileComp == null) {
				return EGravityDirection.Invalid;
			}
			
			return gravityTileComp.direction;
		}
		
		set	{
			if(value != EGravityDirection.Invalid) {
				if(gravityTileComp == null) {
					gravityTileComp = gameObject.AddComponent<GravityChangeTile>();
				}
				gravityTileComp.setDirection(value);
			}else {
				if(gravityTileComp != null) {
					Destroy(gravityTileComp);
				}
			}
		}
	}
	
	/// <summary>
	/// Reports -1 without a gravity component. The setter only works after gravityDirection has
	/// created one.
	/// </summary>
	public int gravityCount {
		get	{
			if(gravityTileComp == null) {
				return -1;
			}
			
			return gravityTileComp.restCount;
		}
		
		set	{
			if(gravityTileComp == null) {
				CGLog.Warning("gravityDirection first");
				return;
			}
			
			gravityTileComp.restCount = value;
		}
	}

	/// <summary>
	/// Destroys the three sprite GameObjects together with the tile.
	/// </summary>
	void OnDestroy()	{
		Destroy(tSprite.gameObject);
		Destroy(oSprite.gameObject);
		Destroy(cSprite.gameObject);
	}
	
	/// <summary>
	/// Shifts every layer by the same amount but keeps each at or above its base depth. Shifting by
	/// -5 takes the tile sprite from 8 to 3, which is raised back to 8. A crown overlay is shifted
	/// as well.
	/// </summary>
	public void addDepth(int _depth) {
		tSprite.depth += _depth;
		if(tSprite.depth < 8) {
			tSprite.depth = 8;
		}
		
		oSprite.depth += _depth;
		if(oSprite.depth < 11) {
			oSprite.depth = 11;
		}
		
		cSprite.depth += _depth;
		if(cSprite.depth < 12) {
			cSprite.depth = 12;
		}
		
		if(dwarfComponent != null) {
			dwarfComponent.addDepth(_depth);
		}
	}
	
	public ETileType getTileType() {
		return type;
	}
	
	public ETileColor getTileColor() {
		return color;
	}
	
	public int getRow() {
		return row;
	}
	public int getCol() {
		return col;
	}
	
	public bool isMoving {
		get {
			return mIsMoving;
		}
	}
	
	public EMovingDirection getDirectionForBomb() {
		return directionForBomb;
	}
	
	/// <summary>
	/// Reports 0 without a component. Zero or less removes the component and turns the tile Normal.
	/// A positive id creates a bomb with countdown 5 only when none exists, so a second positive id
	/// changes nothing.
	/// </summary>
	public int TimeBombID {
		get {
			if(timeBombComponent == null) {
				return 0;
			}
			return timeBombComponent.timeBombID;
		}
		
		set {
			if(value <= 0) {
				Destroy (timeBombComponent);
				SetTileType(ETileType.Normal);
			}else if(value > 0 && timeBombComponent == null) {
				timeBombComponent = gameObject.AddComponent<TileTimeBombComponent>();
				timeBombComponent.countdown = 5;
				timeBombComponent.timeBombID = value;
				SetTileType(ETileType.TimeBomb);
			}
		}
	}
	/// <summary>
	/// Reports -999 for tiles that aren't time bombs. A bomb wrapped in a bubble still reports its
	/// countdown. The setter redraws and reruns the setting animation, which adds the warning
	/// effect at 3 and removes it at 0.
	/// </summary>
	public int TimeBombCountdown {
		get {
			if(type != ETileType.TimeBomb) {
				if(type == ETileType.Bubble && savedType == ETileType.TimeBomb) {
					return timeBombComponent.countdown;
				}
				return -999;
			}
			return timeBombComponent.countdown;
		}
		set {
			if(timeBombComponent != null) {
				timeBombComponent.countdown = value;
				ResetSprites();
				tileSettingAnimation(ETileType.TimeBomb);
			}
		}
	}
	public int CauldronID {
		get {
			if(cauldronComponent == null) {
				return 0;
			}
			return cauldronComponent.cauldronID;
		}
		
		// Zero or less removes the cauldron and turns the tile Normal. A positive id creates the
		// component only if none exists.
		set {
			if(value <= 0) {
				Destroy (cauldronComponent);
				SetTileType(ETileType.Normal);
			}else if(value > 0 && cauldronComponent == null) {
				cauldronComponent = gameObject.AddComponent<TileCauldronComponent>();
				cauldronComponent.cauldronID = value;
				SetTileType(ETileType.Cauldron);
			}
		}
	}
	/// <summary>
	/// Returns Invalid unless this tile is a cauldron with its component. Otherwise it adds the
	/// other tile's kind, redraws, and returns the resulting combined bomb kind.
	/// </summary>
	public ETileType CombineToCauldron(Tile _tBomb) {
		if(type != ETileType.Cauldron) {
			return ETileType.Invalid;
		}
		if(cauldronComponent == null) {
			return ETileType.Invalid;
		}
		
		cauldronComponent.AddBomb(_tBomb.getTileType());
		ResetSprites();
		return cauldronComponent.GetCombineBomb();
	}
	
	/// <summary>
	/// Adds a new BombIgniteAnimation on each call. SetTileType removes the previous one before it
	/// can run again.
	/// </summary>
	void tileIgniteAnimation() {
		
		tSprite.depth = 13;
		
		bombIgniteAnimationComponent = gameObject.AddComponent<BombIgniteAnimation>();
		bombIgniteAnimationComponent.tSprite = tSprite;
		bombIgniteAnimationComponent.StartAnimation();
		
	}
	
	/// <summary>
	/// BlockID is non-negative only for BLOCK tiles, so the first and BLOCK checks cover the same
	/// case. Among mirrors only Mirror_Target can be removed.
	/// </summary>
	public bool isTileCanBeRemoved {
		get {
			if(BlockID >= 0) {
				return false;
			}
			if(type == ETileType.Metal) {
				return false;
			}
			if(type == ETileType.Torch) {
				return false;
			}

			if(type == ETileType.BLOCK) {
				return false;
			}

			if(IsTileMirror && type != ETileType.Mirror_Target) {
				return false;
			}

			if(type == ETileType.GearL || type == ETileType.GearR) {
				return false;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Fixed kinds and obstacles that stay in place when tiles fall.
	/// </summary>
	public bool isTileCanBeMoveDown {
		get {
			if(type == ETileType.Metal) {
				return false;
			}
			if(type == ETileType.Rock) {
				return false;
			}
			if(type == ETileType.Wire) {
				return false;
			}
			if(type == ETileType.Bubble) {
				return false;
			}
			if(type == ETileType.Virus) {
				return false;
			}
			if(type == ETileType.WeakVirus) {
				return false;
			}			
			if(type == ETileType.DWARF ||type == ETileType.ClosedCrown) {
				return false;
			}
			if(type == ETileType.Treasure) {
				return false;
			}
			if(type == ETileType.Cauldron) {
				return false;
			}
			if(type == ETileType.GearL || type == ETileType.GearR) {
				return false;
			}

			if(IsTileMirror) {
				return false;
			}

			if(type == ETileType.Chicken) {
				return false;
			}
			return true;
		}
	}
	
	
	/// <summary>
	/// Gravity tiles are never matchable. Among fixed kinds only Wire and Bubble pass, because they
	/// hold a matchable tile. Shootable bombs (3 to 14), explosive kinds (24 to 30), crystals,
	/// mirrors, chickens and the other listed kinds are excluded.
	/// </summary>
	public bool IsTileCanBeMatched {
		get {
			if(gravityDirection != EGravityDirection.Invalid) {
				return false;
			}
			
			if(!isTileCanBeMoveDown) {
				if(type != ETileType.Wire && type != ETileType.Bubble) {
					return false;
				}
			}
			
			if(type == ETileType.BLOCK) {
				return false;
			}
			if(type == ETileType.Garbage) {
				return false;
			}
			if(type == ETileType.Torch) {
				return false;
			}
			if(type == ETileType.Treasure) {
				return false;
			}
			if(type == ETileType.Cauldron) {
				return false;
			}
			
			if(type == ETileType.Stone) {
				return false;
			}

			if((int)type > 2 && (int)type < 15) {
				return false;
			}

			if(type == ETileType.GearL || type == ETileType.GearR) {
				return false;
			}
			if(crystalOpenType != ETileType.Invalid) {
				return false;
			}
			if(isTileExplosive) {
				return false;
			}

			if(IsTileMirror) {
				return false;
			}

			if(type == ETileType.Chicken) {
				return false;
			}

			return true;
		}
	}

	public bool IsTileMirror {
		get {
			if(type == ETileType.Mirror_Target) {
				return true;
			}

			if(type == ETileType.Mirror_Disabled) {
				return true;
			}

			return false;
		}
	}
	
	/// <summary>
	/// Maps each crystal kind to the obstacle it holds. Invalid means the tile is not a crystal.
	/// </summary>
	public ETileType crystalOpenType {
		get {
			if(type == ETileType.Crystal) {
				return ETileType.Wire;
			}
			if(type == ETileType.CrystalVirus) {
				return ETileType.Virus;
			}
			if(type == ETileType.CrystalWeakVirus) {
				return ETileType.WeakVirus;
			}
			return ETileType.Invalid;
		}
	}
	
	/// <summary>
	/// Kinds that break when a match happens next to them.
	/// </summary>
	public bool isTileCanBeNearBroken {
		get {
			if(type == ETileType.Rock) {
				return true;
			}
			if(type == ETileType.Virus) {
				return true;
			}
			if(type == ETileType.WeakVirus) {
				return true;
			}
			if(type == ETileType.Mirror_Target) {
				return true;
			}
			if(type == ETileType.Stone) {
				return true;
			}
			
			return false;
		}
	}

	/// <summary>
	/// Compared with isTileCanBeMoveDown, crowns, treasures, cauldrons and chickens are allowed to
	/// move here.
	/// </summary>
	public bool isTileCanBeMoveOnGear {
		get {
			if(type == ETileType.Metal) {
				return false;
			}
			if(type == ETileType.Rock) {
				return false;
			}
			if(type == ETileType.Wire) {
				return false;
			}
			if(type == ETileType.Bubble) {
				return false;
			}
			if(type == ETileType.Virus) {
				return false;
			}
			if(type == ETileType.WeakVirus) {
				return false;
			}

			if(type == ETileType.GearL || type == ETileType.GearR) {
				return false;
			}

			if(IsTileMirror) {
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Returns true only for kind values 3 through 14.
	/// </summary>
	public bool isTileBombCanShoot(bool _hasOwnerShip) {
		if((int)type <= 2) {
			return false;
		}
		if((int)type >= 15) {
			return false;
		}

		if(_hasOwnerShip) {
			return true;
		}else {
			return true;
		}
	}

	public bool isOthersBomb {
		get {
			if(isTileBombCanShoot(false) && !isTileBombCanShoot(true)) {
				return true;
			}
			
			return false;
		}
	}

	/// <summary>
	/// Kind values 24 through 30. These get the combo effect in tileSettingAnimation and cannot be
	/// matched.
	/// </summary>
	public bool isTileExplosive {
		get {
			if((int)type > 23 && (int)type < 31) {
				return true;
			}
			return false;
		}
	}
}
