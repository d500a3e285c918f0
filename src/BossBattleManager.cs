/*
 * Runs a boss that decays board tiles, and also releases dwarves from tiles. Awake decides whether
 * the map has a boss; without boss data, startWithDecaying and decayOneBlock return false and do
 * nothing. An attack runs as a chain. First, startWithDecaying or decayOneBlock starts
 * ArmAppearStart. When the arm tween finishes, it calls armAppearEnded, which launches one
 * projectile coroutine per target tile. The last projectile to land, in decayTileEnded, sets the
 * game status back to Stopped and hides the arm. currentCount, decayAniCount and stunCount are
 * shared across these calls, and decayTileRemoved lowers them again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BossBattleManager : MonoBehaviour {
	UIAtlas atlas;
	TileManager tManager;
	SwampManager sManager;
	GameSceneTargetManager targetManager;

	public GameObject bossObject;
	public UISprite armSprite;
	
	Vector3 armSpriteHiddenPosition;
	Vector3 armSpriteAppearPosition;
	Vector3 armSpriteReadyPosition;
	BossData targetBossData;
	/// <summary>
	/// Counts tiles decayed by the boss and is checked against BossData.maxCount in decayOneBlock.
	/// decayTileEnded raises it and decayTileRemoved can lower it.
	/// </summary>
	int currentCount = 0;
	bool initialAnimationPlayed = false;
	bool mDefeated = false;
	Tile decayTargetTile = null;
	int decayAniCount = 0;
	/// <summary>
	/// Counts decayOneBlock calls to skip after a decayed tile is removed; decayTileRemoved sets it
	/// to 1.
	/// </summary>
	int stunCount = 0;
	
	// for result
	public GameObject bossImageObject;
	public UISprite bossHaloImage;
	public GameObject normalImageObject;
	
	/// <summary>
	/// Write-only. Once it is set true, decayOneBlock stops attacking; Start resets it to false.
	/// </summary>
	public bool defeated {
		set {
			mDefeated = value;
		}
	}
	
	void Awake() {
		atlas = AtlasLoader.Loader.atlas;
		
		tManager = TileManager.Instance;
		sManager = SwampManager.Instance;
		targetManager = GameSceneTargetManager.Instance;

		// A negative boss ID means a map without a boss: the boss visuals are removed and
		// targetBossData stays null.
		int bossID = GameManager.mapData.bossID;
		if (bossID < 0) {
			bossHaloImage = null;
			Destroy(bossImageObject);
			Destroy(bossObject);
			return;
		}
		
		targetBossData = GameDataManager.Instance.getBossData(bossID);
		// An ID with no matching data removes the boss visuals the same way and also leaves
		// targetBossData null.
		if (targetBossData == null) {
			Destroy(bossImageObject);
			Destroy(bossObject);
			return;
		}
		
		Destroy(normalImageObject);
		// The arm attacks from its placed position. Hidden is that position moved left by 1.1
		// sprite widths, so a width of 200 gives x minus 220. Ready lies 180 scaled units to the
		// right of hidden.
		armSpriteAppearPosition = armSprite.transform.localPosition;
		armSpriteHiddenPosition = armSpriteAppearPosition;
		armSpriteHiddenPosition.x -= (armSprite.width * 1.1f);
		armSpriteReadyPosition = armSpriteHiddenPosition + new Vector3(180f * Utility.WindowScaleFactor, 0, 0);
	    armSprite.transform.localPosition = armSpriteHiddenPosition;
	}
	
	void Start () {
		if (targetBossData == null) {
			return;
		}

		mDefeated = false;
		currentCount = 0;
		decayAniCount = 0;
	}
	
	public bool moveDwarfAway(Tile _t) {
		// A DwarfID of zero or below means there is no dwarf or it was already released, so no hit
		// is consumed.
		if (_t.DwarfID <= 0) {
			return false;
		}
		
		// The removed count is added only when there is no target manager or getTarget reports
		// false.
		if (targetManager == null || targetManager.getTarget(EGameSuccessType.ShootDwarf, _t, 1, false) == false) {
            GameManager.Instance.addDwarfRemovedCount(1);
		}
		
		--_t.DwarfCount;
		if (_t.DwarfCount <= 0) {
			GameSceneSound.Instance.playSound(EGameSceneSound.BreakIce);
			dwarfGetAnimation(_t);
			// Negating the ID closes the crown (ClosedCrown) and makes later calls return false.
			_t.DwarfID *= -1;
		}
		return true;
	}
	
	void dwarfGetAnimation(Tile _t) {
		// effect
		string spriteName = _t.src + "_release";
		
		UISprite dwarfObj = NGUITools.AddSprite(this.gameObject, atlas, spriteName);
		dwarfObj.MakePixelPerfect();
		// Drawn 50 depth levels above the tile so the release sprite covers it.
		dwarfObj.depth = _t.tSprite.depth + 50;
		dwarfObj.transform.localPosition = _t.transform.localPosition;
		
		// The new sprite is handed to moveDwarfOut after 0.51 seconds.
		this.Invoke("moveDwarfOut", dwarfObj, 0.51f);

		GameSceneEffectManager effectManager = GameSceneEffectManager.Instance;
		if (effectManager != null)
		{
			effectManager.ShowEffect(effectManager.breakIce, _t.transform.localPosition);
		}
	}
	
	void moveDwarfOut(UISprite effect) {
		Vector3 windowSize = Utility.WindowSize;
		// The destination has a random x within 0.8 window widths either side of zero and a y of
		// -1.3 window heights.
		float randomPosX = UnityEngine.Random.Range(windowSize.x * (-0.8f), windowSize.x * 0.8f);
		Vector3 destPos = new Vector3(randomPosX, windowSize.y * (-1.3f), 0);
		
		// Duration grows with distance at 0.0021 seconds per unit, so 500 units take 1.05 seconds.
		float moveTime = Vector3.Distance(effect.transform.localPosition, destPos) * 0.0021f;
		
		TweenPosition tPos = TweenPosition.Begin(effect.gameObject, moveTime, destPos);
		tPos.method = UITweener.Method.EaseInOut;
		tPos.steeperCurves = true;
		tPos.eventReceiver = gameObject;
		// The tween calls its finish handler by name on eventReceiver; taking Method.Name from a
		// delegate keeps that string tied to dwarfMoveOutEnded.
		tPos.callWhenFinished = (new Action<TweenPosition>(dwarfMoveOutEnded)).Method.Name;
		Invoke("dwarfSound", 0.35f);
	}
	
	void dwarfSound() {
		GameSceneSound.Instance.playSound(EGameSceneSound.FreeDwarf);
	}
	
	void dwarfMoveOutEnded(TweenPosition _move) {
		Destroy(_move.cachedTransform.gameObject);
		
		AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_DWARF, 1);
	}
	
	public bool startWithDecaying() {
		// Runs at most once per battle. initialAnimationPlayed is set before the coroutine starts,
		// so every later call returns false.
		if (targetBossData == null || initialAnimationPlayed) {
			return false;
		}
		
		// With decayTargetTile still null, armAppearEnded takes the startCount branch and decays
		// that many random normal tiles.
		if (targetBossData.startCount > 0) {
			initialAnimationPlayed = true;
			StartCoroutine(ArmAppearStart());
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Picks a random tile from the colour with the most unspoiled normal tiles outside swamps. On
	/// a tie, the colour enumerated first wins. Returns null when no unspoiled normal tile lies
	/// outside a swamp.
	/// </summary>
	Tile findDecayTargetTile() {
		List<Tile> allTile = tManager.GetTiles(ETileType.Normal);
		
		Dictionary<ETileColor, List<Tile>> colorTiles = new Dictionary<ETileColor, List<Tile>>();
		foreach (Tile t in allTile) {
			if (t.decayed) {
				continue;
			}
			
			ETileColor tc = t.getTileColor();
			List<Tile> valueTileList = null;
			bool add = false;
			if (colorTiles.ContainsKey(tc) == false) {
				valueTileList = new List<Tile>();
				add = true;
			}
			else {
				valueTileList = colorTiles[tc];
			}
			
			if (valueTileList == null) {
				continue ;
			}

			// A tile under a swamp still creates its colour's list but is not added to it, so a
			// colour can have an empty list.
			if (sManager.isSwampExist(t.getRow(), t.getCol()) == false) {
				valueTileList.Add(t);
			}
			
			if (add == true) {
				colorTiles.Add(tc, valueTileList);
			}
		}

		List<Tile> maxTiles = null;
		foreach (List<Tile> value in colorTiles.Values) {
			if (maxTiles == null || maxTiles.Count < value.Count) {
				maxTiles = value;
			}
		}
		
		if (maxTiles == null || maxTiles.Count == 0) {
			return null;
		}

		// Random.Range with ints excludes the upper bound, so with 5 tiles the index is 0 to 4.
		int selectedIndex = UnityEngine.Random.Range(0, maxTiles.Count);

		Tile result = maxTiles[selectedIndex];

		foreach (List<Tile> value in colorTiles.Values) {
			value.Clear();
		}
		
		colorTiles.Clear();
		
		return result;
	}
	
	public bool decayOneBlock() {
		if (targetBossData == null) {
			return false;
		}
		
		if (mDefeated) {
			return false;
		}
		
		// A stunned boss spends this call recovering. A stunCount of 1 becomes 0, the arm moves to
		// the ready position, and the next call can attack.
		if (stunCount > 0) {
			--stunCount;
			if (stunCount == 0) {
				armSprite.transform.localPosition = armSpriteReadyPosition;
			}
			return false;
		}
		
		// Cleared before the cap and board checks, so a tile from an earlier attack is not kept
		// when either check stops this one.
		decayTargetTile = null;
		// At the cap no attack happens. For example, maxCount 3 with 3 decayed tiles returns false
		// until a removal lowers currentCount.
		if (currentCount >= targetBossData.maxCount) {
			return false;
		}
		
		decayTargetTile = findDecayTargetTile();
		if (decayTargetTile == null) {
			return false;
		}

		// True means an attack has started; the tile is only marked decayed when its projectile
		// lands.
		StartCoroutine(ArmAppearStart());
		return true;
	}
	
	IEnumerator ArmAppearStart() {
		// An attack already under way is not started a second time.
		if (GameManager.Instance.gameStatus == EGameStatus.Attacking) {
			yield break ;
		}
		// Waits one frame at a time until an item animation ends before taking over the game
		// status.
		while (GameManager.Instance.gameStatus == EGameStatus.ItemAnimating) {
			yield return null;
		}
		
		GameManager.Instance.gameStatus = EGameStatus.Attacking;
		SoundManager.playGameSceneSound(EGameSceneSound.BossHandAppear);
		TweenPosition armMove = TweenPosition.Begin(armSprite.gameObject, 1, armSpriteAppearPosition);
		armMove.steeperCurves = true;
		armMove.method = UITweener.Method.EaseOut;
		Action appearEnded = new Action(armAppearEnded);
		armMove.callWhenFinished = appearEnded.Method.Name;
		armMove.eventReceiver = gameObject;
		// Incremented as each projectile is launched and decremented in decayTileEnded. Zero marks the
		// end of the attack.
		decayAniCount = 0;
	}
	
	void armAppearEnded() {
		// A single target comes from decayOneBlock; otherwise this is the opening attack from
		// startWithDecaying.
		if (decayTargetTile != null) {
			decayTileStart(decayTargetTile);
		}
		else if (targetBossData != null && targetBossData.startCount > 0) {
			List<Tile> decayTiles = tManager.GetRandomTilesByType(targetBossData.startCount, ETileType.Normal);
			
			if (decayTiles == null || decayTiles.Count <= 0) {
				// No projectile will land to reset the status, so it is reset here.
				GameManager.Instance.gameStatus = EGameStatus.Stopped;
				return;
			}
			
			foreach (Tile t in decayTiles) {
                decayTileStart(t);
            }
		}
	}
	
	void decayTileStart(Tile _t) {
		StartCoroutine(DecayTileStart(_t));
	}
	
	IEnumerator DecayTileStart(object obj) {
		Tile dstTile = (Tile)obj;

		GameSceneSound.Instance.playSound(EGameSceneSound.BossMagic);

		// Projectiles start at the world position of the arm sprite's first child.
		Transform pinger = armSprite.transform.GetChild(0);
		Vector3 effectStartPos = pinger.position;
		
		GameSceneEffectManager effectMgr = GameSceneEffectManager.Instance;
		if (effectMgr == null) {
			// Returns before the counter is raised, so no decayTileEnded is expected for this
			// tile.
			yield break ;
		}
		++decayAniCount;

		ParticleSystem effect = effectMgr.ShowEffect(effectMgr.bossAttack, effectStartPos, false);
		effect.transform.position = effectStartPos;
		effect.Play();

		Vector3 deltaPos = (dstTile.transform.position - effect.transform.position);
        float curMag = deltaPos.magnitude;
        float lastMag = curMag;
        // Loops while the distance to the tile has not grown since the last frame, so it ends one
        // frame after the effect passes the tile. The tile is reread each frame, so a moving tile
        // is followed.
        while (lastMag - curMag >= 0)
		{
            lastMag = curMag;
            deltaPos = (dstTile.transform.position - effect.transform.position);
            curMag = deltaPos.magnitude;

			// Speed is 0.93 world units per second, so a tile 1.86 units away is reached in about
			// 2 seconds.
			effect.transform.position += (deltaPos.normalized * Time.deltaTime * 0.93f);

			yield return null;
		}

        effect.transform.position = dstTile.transform.position;

		yield return null;
		
		decayTileEnded(dstTile);

		Destroy((effect.gameObject));
	}
	
	void decayTileEnded(Tile _t) {
		GameSceneEffectManager effectMgr = GameSceneEffectManager.Instance;
		if (effectMgr != null)
		{
			effectMgr.ShowEffect(effectMgr.bossAttacked, _t.transform.localPosition);
		}

		_t.decayed = true;
		++currentCount;
		--decayAniCount;
		// Only the last projectile in flight ends the attack. Once the game has an ending status,
		// the tile manager's ending step is also called here.
		if (decayAniCount == 0) {
			GameManager.Instance.gameStatus = EGameStatus.Stopped;
			armHide();
			if (GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded) {
				tManager.endingWhenTileMoveEnded();
			}
		}
	}
	
	void armHide() {
		TweenPosition armMove = TweenPosition.Begin(armSprite.gameObject, 0.1f, armSpriteHiddenPosition);
		armMove.steeperCurves = true;
		armMove.method = UITweener.Method.EaseIn;
	}
	
	/// <summary>
	/// Finish handler for the effects tweened in bossEndingAnimation; it destroys the effect
	/// object.
	/// </summary>
	void moveEffectEnded(TweenPosition _pos) {
		if (_pos != null) {
			GameObject eff = _pos.cachedTransform.gameObject;
			if (eff != null) {
				Destroy(eff);
			}
		}
	}
	
	public void decayTileRemoved(Tile _tile) {
		if (_tile.decayed) {
			armSprite.transform.localPosition = armSpriteHiddenPosition;
			
			// Unless the tile can be shot by a bomb or is explosive, the boss skips one
			// decayOneBlock call and a slot under maxCount is freed.
			if (!_tile.isTileBombCanShoot(false) && !_tile.isTileExplosive) {
				stunCount = 1;
				--currentCount;
			}
			
			_tile.decayed = false;
			AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_DECAY, 1);
		}
		else {
			// Removing any of the four virus types also frees a slot under maxCount.
			switch (_tile.getTileType()) {
			case ETileType.Virus:
			case ETileType.WeakVirus:
			case ETileType.CrystalVirus:
			case ETileType.CrystalWeakVirus:
				{
					--currentCount;
				}
				break;
			default:
				break;
			}
		}
	}

	public void bossEndingAnimation() {
		// bossHaloImage is null on maps without a boss, so the fade is skipped there.
		if (bossHaloImage != null) {
			TweenAlpha ta = TweenAlpha.Begin(bossHaloImage.gameObject, 1.5f, 0);
			ta.method = UITweener.Method.EaseIn;
		}
		
		List<Tile> allTiles = tManager.getAllTile();
		Vector2 windowSize = Utility.WindowSize;
		
		foreach (Tile t in allTiles) {
			if (t.decayed) {
				GameSceneEffectManager effectMgr = GameSceneEffectManager.Instance;
				// Without an effect manager the loop ends, so no later decayed tile gets an effect
				// either.
				if (effectMgr == null) {
					return;
				}

				ParticleSystem effectObject = effectMgr.ShowEffect(effectMgr.bossAttack, t.transform.position, false);
				
				Debug.Log(transform.position + " - " + effectObject.transform.position);
				
				effectObject.Play();
				
				// Effects fly to the arm's height at x equal to -0.4 window widths. They take
				// 0.0028 seconds per unit, so 500 units take 1.4 seconds.
				Vector3 moveTo = armSprite.transform.localPosition;
				moveTo.x = windowSize.x * (-0.4f);
				
				float moveTime = Vector3.Distance(moveTo, t.transform.localPosition) * 0.0028f;
				
				TweenPosition pos = TweenPosition.Begin(effectObject.gameObject, moveTime, moveTo);
				pos.steeperCurves = true;
				pos.method = UITweener.Method.EaseOut;
				pos.eventReceiver = gameObject;
				pos.callWhenFinished = (new Action<TweenPosition>(moveEffectEnded)).Method.Name;
			}
		}
	}
}
