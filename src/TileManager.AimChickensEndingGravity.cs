using System.Collections.Generic;
using UnityEngine;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UniLinq;
using System.Diagnostics;

using Debug = UnityEngine.Debug;


public partial class TileManager : MonoBehaviour, IGameManager, IUserDataManager
{
	#region Aim

	private bool setIsAimed(Tile _t, ETileType _type, bool _isCombo, bool _decayed, bool _isFirstTarget)
	{
		string key = makeHashKey(_t.getRow(), _t.getCol());
		if (!aimUpperSpriteDic.ContainsKey(key))
		{
			return false;
		}

		UISprite aimSprite = aimUpperSpriteDic[key];
		UISprite coverSprite = aimCoverSpriteDic[key];
		UISprite aimEffectSprite = !aimUpperEffectSpriteDic.ContainsKey(key) ? null : aimUpperEffectSpriteDic[key];
		UISprite aimUnderSprite = !aimUnderSpriteDic.ContainsKey(key) ? null : aimUnderSpriteDic[key];

		bool isAimTarget = ((int)_type >= 2 && _type <= ETileType.TNT)
			|| (_type >= ETileType.Vertical && _type <= ETileType.Magic);

		if (!isAimTarget)
		{
			// hide aim
			if (aimUnderSprite != null) aimUnderSprite.gameObject.SetActive(false);
			if (aimSprite != bombAimSprite)
			{
				aimSprite.gameObject.SetActive(false);
				coverSprite.gameObject.SetActive(false);
				if (aimEffectSprite != null) aimEffectSprite.gameObject.SetActive(false);
			}
			return false;
		}

		UISprite tSprite = _t.tSprite;
		UISprite oSprite = null;
		if ((int)_t.getTileType() > 100 && (int)_t.getTileType() < 201)
		{
			if (_t.getTileType() == ETileType.Wire)
			{
				tSprite = _t.tSprite;
				oSprite = _t.oSprite;
			}
			else
			{
				tSprite = _t.oSprite;
			}
		}
		else if (_t.getTileType() == ETileType.Bubble)
		{
			if ((int)_t.savedTileType > 100 && (int)_t.savedTileType < 201)
			{
				tSprite = _t.oSprite;
			}
			else
			{
				tSprite = _t.tSprite;
			}
			oSprite = _t.cSprite;
		}

		int shadows = mirrorManager.shadowCount(_t.getRow(), _t.getCol());

		if (aimUnderSprite != null && shadows > 0)
		{
			aimUnderSprite.gameObject.SetActive(true);
			aimUnderSprite.spriteName = "hit_" + (shadows - 1).ToString();
		}

		aimSprite.spriteName = tSprite.spriteName;
		aimSprite.width = tSprite.width;
		aimSprite.height = tSprite.height;
		aimSprite.gameObject.SetActive(true);

		if (oSprite != null)
		{
			coverSprite.spriteName = oSprite.spriteName;
			coverSprite.width = oSprite.width;
			coverSprite.height = oSprite.height;
			coverSprite.gameObject.SetActive(true);
		}
		else
		{
			coverSprite.gameObject.SetActive(false);
		}

		if (_decayed)
		{
			aimUnderSprite.spriteName = "boss_block_back";
			if (_t.decayed)
			{
				aimSprite.spriteName = "worm_0";

				if (!decayWarningSpriteDic.ContainsKey(key))
				{
					UISprite warningSpr = NGUITools.AddSprite(gameObject, atlas, "exclamation");
					warningSpr.MakePixelPerfect();
					warningSpr.transform.localPosition = aimSprite.transform.localPosition + new Vector3(35.0f, 50.0f, 0.0f);
					decayWarningSpriteDic.Add(key, warningSpr);

					warningBiggerStart(warningSpr);
				}
				if (!decayWormSpriteDic.ContainsKey(key))
				{
					UISprite wormSpr = NGUITools.AddSprite(gameObject, atlas, "exclamation_0");
					wormSpr.MakePixelPerfect();
					wormSpr.transform.localPosition = aimSprite.transform.localPosition + new Vector3(0.0f, 0.0f, 0.0f);
					wormSpr.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
					decayWormSpriteDic.Add(key, wormSpr);
				}
			}

			aimUnderSprite.gameObject.SetActive(true);

			GameObject aimEffect = effectMgr.objDecayAimed;
			effectMgr.makeEffectObj(aimEffect, aimSprite.transform.localPosition, effectMgr.gameObject, true);
		}
		else
		{
			ParticleSystem effectPS = _isCombo ? effectMgr.comboAim : effectMgr.normalAim;
			string aniName = _isCombo ? "bomb_aim_circle_combo" : "bomb_aim_circle";

			if (aimEffectSprite != null)
			{
				effectMgr.ShowEffect(effectPS, aimEffectSprite.transform.localPosition, 0);
				aimEffectSprite.gameObject.SetActive(true);
				aimEffectSprite.spriteName = aniName;
			}
		}

		return true;
	}


	private void warningBiggerStart(UISprite _sp)
	{
		TweenScale scale = TweenScale.Begin(_sp.gameObject, 0.2f, new Vector3(0.7f, 0.7f, 1.0f));
		scale.callWhenFinished = "warningBiggerAniEnded";
		scale.eventReceiver = gameObject;
	}


	private void warningBiggerAniEnded(TweenScale _scale)
	{
		TweenScale scale = TweenScale.Begin(_scale.cachedTransform.gameObject, 0.2f, Vector3.one);
		scale.callWhenFinished = "warningBiggerAgain";
		scale.eventReceiver = gameObject;
	}


	private void warningBiggerAgain(TweenScale _scale)
	{
		TweenScale scale = TweenScale.Begin(_scale.cachedTransform.gameObject, 0.2f, new Vector3(0.7f, 0.7f, 0.7f));
		scale.callWhenFinished = "warningBiggerAniEnded";
		scale.eventReceiver = gameObject;
	}


	private void resetIsAimed()
	{
		queuedAimDic.Clear();
		// turn off aimSprite
		foreach (var aimSprite in aimUpperSpriteDic.Values)
		{
			aimSprite.alpha = 1f;
			aimSprite.gameObject.SetActive(false);
		}
		// turn off coverSprite
		foreach (var coverSprite in aimCoverSpriteDic.Values)
		{
			coverSprite.alpha = 1f;
			coverSprite.gameObject.SetActive(false);
		}
		// turn off under sprites
		foreach (var aimSprite in aimUnderSpriteDic.Values)
		{
			aimSprite.alpha = 1f;
			aimSprite.gameObject.SetActive(false);
		}
		// turn off circle effect
		foreach (var aimEffectSprite in aimUpperEffectSpriteDic.Values)
		{
			aimEffectSprite.gameObject.SetActive(false);
		}
		// remove warning sprites
		foreach (UISprite warningSpr in decayWarningSpriteDic.Values)
		{
			Destroy(warningSpr.gameObject);
		}
		decayWarningSpriteDic.Clear();
		// remove worm sprites
		foreach (UISprite wormSpr in decayWormSpriteDic.Values)
		{
			Destroy(wormSpr.gameObject);
		}
		decayWormSpriteDic.Clear();
	}


	/////////////////////////////////////////////////////////////////////////////////
	// Bombed Effect

	private void showBombedArea()
	{

		for (int col = 0; col < maxCol; col++)
		{
			for (int row = 0; row < maxRow; row++)
			{
				if (tileStatus(row, col) > 0)
				{
					showBombedArea(row, col);
				}
			}
		}
	}


	private void showBombedArea(int _row, int _col)
	{
		string key = makeHashKey(_row, _col);
		if (!aimSpriteDic.ContainsKey(key))
		{
			return;
		}
		UISprite spr = aimSpriteDic[key];
		spr.gameObject.SetActive(true);
		spr.alpha = 1.0f;
		TweenAlpha alpha = TweenAlpha.Begin(spr.gameObject, scoringTime - 0.02f, 0.0f);
		alpha.method = UITweener.Method.EaseIn;
		alpha.steeperCurves = true;
		alpha.callWhenFinished = "spriteFadeEnded";
		alpha.eventReceiver = gameObject;
	}


	private void spriteFadeEnded(TweenAlpha _alpha)
	{
		UISprite spr = _alpha.GetComponent<UISprite>();
		if (spr != null)
		{
			spr.gameObject.SetActive(false);
		}
	}

	#endregion


	#region Chicken Egg

	private void MakeEggAndReadyToMove(Tile _t)
	{
		if (null == chickenMoveTargetDic)
		{
			chickenMoveTargetDic = new Dictionary<GameObject, Tile>();
		}
		if (null == chickenMoveOriginDic)
		{
			chickenMoveOriginDic = new Dictionary<GameObject, Tile>();
		}

		if (_t.getTileType() != ETileType.Chicken) return;
		if (chickenMoveOriginDic.ContainsValue(_t)) return;

		_t.gameObject.SetActive(false);
		_t.SetTileType(ETileType.Egg);
		_t.isProtected = false;
		_t.ignited = false;

		PlayChickenLayEggAnimation(_t);


		SoundManager.playGameSceneSound(EGameSceneSound.ObstacleGoldBox);
	}


	private void ClearChickenMoveOriginDic()
	{
		foreach (var keyValuePair in chickenMoveOriginDic)
		{
			var chicken = keyValuePair.Key;
			var tile = keyValuePair.Value;

			if (chicken)
			{
				Destroy(chicken);
			}

			if (tile)
			{
				tile.gameObject.SetActive(true);
			}
		}
		chickenMoveOriginDic.Clear();
	}


	private bool MoveAllDamagedChickens()
	{
		if (null == chickenMoveOriginDic) return false;

		int chickenCount = chickenMoveOriginDic.Count;
		if (0 == chickenCount) return false;

		List<Tile> tileListToProtect = GetTiles(ETileType.Normal);

		if (null == tileListToProtect || tileListToProtect.Count <= 0)
		{
			ClearChickenMoveOriginDic();
			return false;
		}

		bool isAllTilesProtected = false;
		foreach (Tile tile in tileListToProtect)
		{
			if (false == tile.decayed)
			{
				isAllTilesProtected = true;
				break;
			}
		}

		if (!isAllTilesProtected)
		{
			ClearChickenMoveOriginDic();
			return false;
		}

		foreach (var keyValuePair in chickenMoveOriginDic)
		{
			var chicken = keyValuePair.Key;
			var originTile = keyValuePair.Value;

			Tile chickenMoveTargetTile = null;

			while (tileListToProtect.Count > 0)
			{
				int randomIndex = UnityEngine.Random.Range(0, tileListToProtect.Count);
				Tile tileToProtect = tileListToProtect[randomIndex];
				tileListToProtect.RemoveAt(randomIndex);

				if (chickenMoveTargetDic.ContainsValue(tileToProtect)) continue;
				if (chickenMoveOriginDic.ContainsValue(tileToProtect)) continue;
				if (tileToProtect.decayed) continue;

				chickenMoveTargetTile = tileToProtect;
				break;
			}

			if (null == chickenMoveTargetTile)
			{
				if (chicken) Destroy(chicken);
				if (originTile) originTile.gameObject.SetActive(true);
				continue;
			}

			float duration = 0.5f;
			float delayTime = 0.0f;

			var move = TweenPosition.Begin(chicken, duration, chickenMoveTargetTile.transform.localPosition);
			move.steeperCurves = true;
			move.method = UITweener.Method.EaseIn;
			move.callWhenFinished = "ChickenSpriteMoveEnded";
			move.eventReceiver = gameObject;
			move.delay = delayTime;

			chickenMoveTargetTile.isProtected = true;
			chickenMoveTargetDic.Add(chicken, chickenMoveTargetTile);
		}

		chickenMoveOriginDic.Clear();
		return true;
	}


	private void ChickenSpriteMoveEnded(TweenPosition _move)
	{
		GameObject chicken = _move.cachedTransform.gameObject;

		Tile tile = null;
		chickenMoveTargetDic.TryGetValue(chicken, out tile);

		if (null == tile)
		{
			Destroy(chicken);
			return;
		}

		tile.isProtected = false;
		tile.ignited = false;
		tile.SetTileType(ETileType.Chicken);

		chickenMoveTargetDic.Remove(chicken);
		Destroy(chicken);
	}


	public void PlayChickenLayEggAnimation(Tile orginTile)
	{
		GameObject prefab = Resources.Load<GameObject>("Prefab/Animation/ChickenBlock");

		GameObject chickenBlock = GameObjectPool.Instantiate(prefab);
		chickenMoveOriginDic.Add(chickenBlock, orginTile);

		chickenBlock.transform.parent = this.gameObject.transform;
		chickenBlock.transform.localPosition = orginTile.transform.localPosition;
		chickenBlock.transform.localScale = Vector3.one * 0.7f;

		Animator ator = chickenBlock.GetComponent<Animator>();
		ator.Play("Lay");

		this.Invoke("OnLayEggAnimationEnded", orginTile, 0.7f);
	}

	public void OnLayEggAnimationEnded(Tile originTile)
	{
		if (null == originTile)
		{
			Debug.Log("OnLayEggAnimationEnded originTile is not exist");
			return;
		}

		originTile.gameObject.SetActive(true);
		Debug.Log("Tile (" + originTile.col + "," + originTile.row + ") -> OnLayEggAnimationEnded");
	}



	#endregion


	/////////////////////////////////////////////////////////////////////////////////
	// Combo & Ending Animation

	private void comboAnimation(int _addedCount, int _currentCount, ETileType _explosiveType)
	{
		if (_currentCount == 1 && currentExplosiveType != ETileType.Normal)
		{
			comboExpObj.comboEnd();
			currentExplosiveType = ETileType.Normal;
			return;
		}
		else if (_explosiveType < ETileType.Vertical || _explosiveType > ETileType.Magic)
		{
			return;
		}
		else if (currentExplosiveType != _explosiveType)
		{
			currentExplosiveType = _explosiveType;
		}
		else
		{
			return;
		}

		isComboPlaying = true;
		comboAniObj.animationStart(currentExplosiveType, _currentCount);
	}


	private void comboAnimationEnd()
	{
		comboAniObj.animationEnd();

		if (currentExplosiveType != ETileType.Normal && !comboExpObj.HasComboExplosive)
		{
			moveNewExplosive();
		}

		isComboPlaying = false;
	}


	private void comboAnimationMoveDownEnded()
	{
	}


	private void moveNewExplosive()
	{
		string spriteName = TileSprite.GetTileSpriteName(currentExplosiveType);

		UISprite expSprite = NGUITools.AddSprite(gameObject, atlas, spriteName);
		expSprite.MakePixelPerfect();
		expSprite.transform.localPosition = comboAniObj.explosivePosition;

		comboExpObj.flyExplosiveAnimation(currentExplosiveType, expSprite);
	}


	private void comboAnimationEnded()
	{
	}


	/////////////////////////////////////////////////////////////////////////////////
	// Ending Animation

	private void endingEffectReady()
	{
		transformedTiles = new List<Tile>();

		effectManager = GameSceneEffectManager.Instance;

		uiEffectStartPos = new Vector3(-193.0f, 346.0f, 0.0f);
	}


	private bool igniteEndingExplosive()
	{
		Tile explosive = null;

		// PRIORITY 1 : BOMB
		foreach (Tile t in tileTable.Values)
		{
			// BOMBS
			if (t.isTileBombCanShoot(true))
			{
				if (t.getTileType() == ETileType.Bomb_Clear) { }
				else
				{
					if (t.getRow() > GameManager.mapData.getRow() || t.getCol() > GameManager.mapData.getCol()) { continue; }
					explosive = t;
					igniteBombWithEffect(t);
				}
			}
		}

		// PRIORITY 2 : BOMB_CLEAR
		if (explosive == null)
		{
			foreach (Tile t in tileTable.Values)
			{
				// COMBO EXPS
				if (t.isTileExplosive || t.getTileType() == ETileType.Bomb_Clear)
				{
					if (t.getRow() > GameManager.mapData.getRow() || t.getCol() > GameManager.mapData.getCol() || t.getRow() < 0 || t.getCol() < 0) { continue; }
					explosive = t;
					igniteBombWithEffect(t);
					break;
				}
			}
		}

		// PRIORITY 3 : None. Ending game.
		if (explosive == null)
		{
			return false;
		}

		return true;
	}


	private void igniteBombWithEffect(Tile _t)
	{
		igniteOneBomb(_t);
		effectManager.ShowEffect(effectManager.m4CenterEffect, _t.transform.localPosition, 0);
	}


	private bool replaceNormalBlockToExplosiveWithRestCount()
	{
		GameManager.Instance.endingStatus = EGameEndingStatus.Succeeded_Replace;
		int restMoveCount = GameManager.Instance.getMoveCountLimit() - GameManager.Instance.getMoveCount();
		GameManager.Instance.mRestMoveCount = restMoveCount;
		if (GameManager.mapData.getTimeLimit() > 0.0f)
		{
			restMoveCount = (int)(GameManager.Instance.getTimer() + 1.0f);
			GameManager.Instance.mRestMoveCount = 0;
		}

		if (restMoveCount <= 0)
		{
			if (!igniteEndingExplosive())
			{
				Invoke("moveToResult", 0.6f);
				return false;
			}
			else
			{
				GameManager.Instance.endingStatus = EGameEndingStatus.Succeeded_Explosive;
			}
		}

		// calculate effect count and magic count
		int magicMaxCount = 5;
		int magicCount = restMoveCount / magicMaxCount;

		// residue is 0 or (1~magicMaxCount)
		if (magicCount > 0)
			magicCount--;
		int residue = restMoveCount - magicCount * magicMaxCount;
		endingEffectCount = magicCount + residue;

		// effect start
		List<Tile> normalTiles = GetTiles(ETileType.Normal);
		List<Tile> fxTileList = new List<Tile>();

		// set tiles for applying effect (no swamp)
		for (int nExp = 0; nExp < endingEffectCount && normalTiles.Count > 0; nExp++)
		{
			while (normalTiles.Count > 0)
			{
				int randomIndex = UnityEngine.Random.Range(0, normalTiles.Count);

				Tile randomTile = normalTiles[randomIndex];
				normalTiles.Remove(randomTile);
				if (!swampManager.isSwampExist(randomTile.getRow(), randomTile.getCol()))
				{
					fxTileList.Add(randomTile);
					break;
				}
			}
		}

		if (fxTileList.Count == 0)
			GameManager.Instance.endingStatus = EGameEndingStatus.Succeeded_Explosive;

		float interval = 0.35f / Mathf.Sqrt(fxTileList.Count);
		int magicEffectCount = 0;// magic is large effect.
		currentEffectCount = 0;
		maxEffectCount = fxTileList.Count;

		foreach (Tile t in fxTileList)
		{
			string effectFuncName = (magicEffectCount < magicCount) ? "bigLaserEffectStart" : "smallLaserEffectStart";
			this.Invoke(effectFuncName, t, interval * magicEffectCount++);
		}

		endingEffectCount -= fxTileList.Count;
		return true;
	}


	private void bigLaserEffectStart(Tile _t)
	{
		laserEffectStart(_t, 5);
	}


	private void smallLaserEffectStart(Tile _t)
	{
		laserEffectStart(_t, 1);
	}


	private void laserEffectStart(Tile _t, int _reduceCount)
	{
		if (GameManager.Instance.getMoveCountLimit() > 0)
		{
			GameManager.Instance.addMoveCount(_reduceCount);
		}
		else if (GameManager.mapData.getTimeLimit() > 0.0f)
		{
			GameManager.Instance.addTime(_reduceCount * -5);
		}

		effectManager.ShowEffect(effectManager.endingUITwinkle, uiEffectStartPos, 0);
		ParticleSystem ps = effectManager.ShowEffect(effectManager.endingFlyToBlock, uiEffectStartPos, false, true);
		ps.Play();

		float speed = 0.0041f;
		float duration = Vector3.Distance(uiEffectStartPos, _t.transform.localPosition) * speed;
		if (_reduceCount > 1)
		{
			duration *= 0.6f;
		}
		TweenPosition fly = TweenPosition.Begin(ps.gameObject, duration, _t.transform.localPosition);
		fly.steeperCurves = true;
		fly.method = UITweener.Method.EaseIn;
		fly.callWhenFinished = "removeEffect";
		fly.eventReceiver = gameObject;

		_t.nextTileType = (_reduceCount == 1) ? ETileType.Striped_Horizontal : ETileType.Wrapped;

		this.Invoke("makeStorkImage", _t, duration);
	}


	private void removeEffect(TweenPosition _move)
	{
		Destroy(_move.cachedTransform.gameObject);
	}


	private void makeStorkImage(Tile _t)
	{
		int normalBlockNum = (_t.getRow() + _t.getCol()) % 2;
		ETileType nextTileType = _t.nextTileType;

		_t.isProtected = true;
		_t.SetTileType(nextTileType);
		transformedTiles.Add(_t);

		int scoreValue = GameDataManager.scoreManager.score(EScoreAddType.Ending_Star_Normal);
		pushScore(_t, scoreValue);
		popScore(_t.getRow(), _t.getCol());

		currentEffectCount++;

		if (currentEffectCount == maxEffectCount)
		{
			currentEffectCount++;
			GameManager.Instance.endingStatus = EGameEndingStatus.Succeeded_Explosive;
			igniteEndingExplosive();
		}

	}




	/////////////////////////////////////////////////////////////////////////////////

	public static TileManager Instance
	{
		get
		{
			if (__instance == null)
			{
				__instance = (TileManager)FindObjectOfType(typeof(TileManager));
			}
			return __instance;
		}
	}


	void Awake()
	{
		mDwarfIndex = 0;

		usePrintTileStatus = CGLog._singleton.logging;

		maxRow = GameManager.mapData.getRow();
		maxCol = GameManager.mapData.getCol();

		tileTable = new Dictionary<string, Tile>(maxRow * maxCol);
		tileMatchMakerList = new List<TileMatchMaker>();
		newbieTileList = new List<Tile>();
		activatedItemList = new List<EItemType>();

		thrownSpriteDic = new Dictionary<string, UISprite>();
		gravityArrowDic = new Dictionary<string, GravityArrow>();
		sameColorAtStartTileList = new List<Tile>();

		removedTileList = new List<Tile>();
		aniBombQueue = new List<Tile>();
		animationTileDic = new Dictionary<Tile, int>();

		atlas = AtlasLoader.Loader.atlas;

		// scoring time
		timer = 0.0f;
		normalScoringTime = 0.34f * TimeManager.scoringTimeValue;
		bombMakeScoringTime = 0.72f * TimeManager.scoringTimeValue;
		scoringTime = normalScoringTime;

		tileAnimationMaker = FindObjectOfType(typeof(TileAnimationMaker)) as TileAnimationMaker;
		gManager = FindObjectOfType(typeof(GravityManager)) as GravityManager;
		mirrorManager = FindObjectOfType(typeof(MirrorManager)) as MirrorManager;
		bossManager = FindObjectOfType(typeof(BossBattleManager)) as BossBattleManager;
		uiManager = FindObjectOfType(typeof(GameSceneUIManager)) as GameSceneUIManager;
		tutorialManager = FindObjectOfType(typeof(TileTutorialManager)) as TileTutorialManager;
		timeBombManager = FindObjectOfType(typeof(TimeBombManager)) as TimeBombManager;
		cauldronManager = FindObjectOfType(typeof(CauldronManager)) as CauldronManager;
		gameEndingManager = FindObjectOfType(typeof(GameEndingManager)) as GameEndingManager;
		targetManager = GameSceneTargetManager.Instance;

		bGridManager = BackgroundGridMaker.Instance;

		swampManager = SwampManager.Instance;
		magicSwampManager = MagicSwampManager.Instance;

		sound = GameSceneSound.Instance;

		tileStatusTable = new ETileStatus[maxRow, maxCol];

		portalTable = new int[maxRow, maxCol];

		basketSpriteDic = new Dictionary<string, UISprite>();

		aimObject.aimEnd();

		GravityData gData = GameDataManager.Instance.getGravityData(GameManager.mapData.gravityDataindex);

		EGravityDirection initialDirection = (gData == null) ? EGravityDirection.Down : gData.initialDirection;
		setGravityValue(initialDirection);

		effectMgr = GameSceneEffectManager.Instance;

		int frameRate = 60;
		Application.targetFrameRate = frameRate;
	}

	#region Gravity

	void setGravityValue(EGravityDirection _direction)
	{
		gravityDireciton = _direction;
		gravityMovingDirection = EMovingDirection.Vertical;
		Utility.setGravityValue(_direction, out xGravityValue, out yGravityValue);

		if (_direction == EGravityDirection.Left || _direction == EGravityDirection.Right)
		{
			gravityMovingDirection = EMovingDirection.Horizontal;
		}
		else if (_direction == EGravityDirection.Up || _direction == EGravityDirection.Down)
		{
			gravityMovingDirection = EMovingDirection.Vertical;
		}
		else
		{
			gravityMovingDirection = EMovingDirection.Neutral;
		}

		CGLog.Normal("TILEMANAGER GRAVITY CHANGED TO " + gravityMovingDirection + " / X:" + xGravityValue + " Y:" + yGravityValue);

	}


	public void setGravityDirType(EGravityDirection _direction)
	{
		setGravityValue(_direction);
		mirrorManager.setGravityValue(xGravityValue, yGravityValue);

		// reverse portal
		reversePortal();

		resetEdgeBlink();
	}


	private int getAniStartValue(Tile _t)
	{
		int result = 0;
		if (xGravityValue < 0)
		{
			result = maxRow - 1;
		}
		if (yGravityValue < 0)
		{
			result = maxCol - 1;
		}

		if (gravityMovingDirection == EMovingDirection.Horizontal)
		{
			return Mathf.Abs(result - _t.getRow());
		}
		else if (gravityMovingDirection == EMovingDirection.Vertical)
		{
			return Mathf.Abs(result - _t.getCol());
		}
		else { return 0; }
	}


	private float distanceFromCenter(Tile _t)
	{
		float center = (gravityMovingDirection == EMovingDirection.Vertical) ? maxRow : maxCol;
		center = center * 0.5f;
		float targetValue = (gravityMovingDirection == EMovingDirection.Vertical) ? _t.getRow() : _t.getCol();

		return Mathf.Abs(center - targetValue);
	}


	private void tileGravityChangeAction(Tile _t)
	{
		int aniStartValue = getAniStartValue(_t);
		float delay = 0.04f + aniStartValue * 0.056f;

		shuffleCount++;

		this.Invoke("gravityChangeStart", _t, delay);
	}


	private void gravityChangeStart(Tile _t)
	{
		int aniStartValue = getAniStartValue(_t);
		float targetDist = distanceFromCenter(_t);
		float duration = 0.04f + aniStartValue * 0.031f + targetDist * 0.025f;
		float pushTileValue = 0.11f + aniStartValue * 0.03f;

		Vector3 tileSize = GameManager.Instance.GetTileSize();
		tileSize.x = tileSize.x * (pushTileValue * xGravityValue);
		tileSize.y = tileSize.y * (pushTileValue * yGravityValue);

		TweenPosition move = TweenPosition.Begin(_t.gameObject, duration, _t.transform.localPosition + tileSize);
		move.method = UITweener.Method.EaseOut;
		move.callWhenFinished = "gravityChangeBounceBack";
		move.eventReceiver = gameObject;
	}


	private void gravityChangeBounceBack(TweenPosition _move)
	{
		Tile t = _move.cachedTransform.gameObject.GetComponent<Tile>();
		if (t != null)
		{
			int aniStartValue = getAniStartValue(t);
			float bouncingValue = 0.02f + aniStartValue * 0.014f;
			Vector3 originalValue = Utility.PositionWithRowNCol(t.getRow(), t.getCol());
			TweenPosition move = TweenPosition.Begin(t.gameObject, bouncingValue, originalValue);
			move.method = UITweener.Method.EaseIn;
		}

		if (shuffleCount > 0)
		{
			shuffleCount--;
			if (shuffleCount <= 0)
			{
				shuffleEnded(_move);
			}
		}
	}


	private void removeAllGravityArrow()
	{
		foreach (GravityArrow arrow in gravityArrowDic.Values)
		{
			Destroy(arrow.gameObject);
		}
		gravityArrowDic.Clear();
	}

	#endregion
}
