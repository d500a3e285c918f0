/*
 * Runs several board mechanics on the tile grid kept in tileTable and tileStatusTable. Bombs next
 * to a cauldron are fed into it with NGUI tweens, and the cauldron becomes the type that
 * cauldronManager.combine returns. Gears rotate their eight neighbours after a short coroutine
 * delay. Amoeba cells appear or vanish by map script or at random, mirrors cycle or are shuffled
 * as break targets, and the pickaxe item aims at a removable cell. Most steps write to the live
 * tile table, the status table and GameManager.mapData's tile list together, so those three must
 * stay in step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class TileManager : MonoBehaviour , IGameManager , IUserDataManager {

	/// <summary>
	/// Feeds bomb tile _t into cauldron _tCauldron and returns true only when _t can shoot or is
	/// explosive and _tCauldron really is a Cauldron. Temporary sprites copy both tiles for the
	/// merge animation, combine picks the result type, and either the cauldron becomes that bomb
	/// with _t re-registered as a cauldron, or _t turns into a shuffled Normal tile.
	/// </summary>
	bool inputCharmBombToCauldron(Tile _t , Tile _tCauldron) {
		bool rt = false;
		if (_t.isTileBombCanShoot(false) || _t.isTileExplosive)
		{
			if (_tCauldron.getTileType() == ETileType.Cauldron) {
				// Scale Area!!
				{
					// Spawns the area effect under tileBoard, scaled so its centre sprite matches
					// one tile.
					GameObject goBaseEffectSource = NGUITools.AddChild(tileBoard , cauldronEffectAreaObjectSample.gameObject);
					TileEffectAreaObject tileEffectObject = goBaseEffectSource.GetComponent<TileEffectAreaObject>();
					if (tileEffectObject != null)
					{
						Vector3 size = GameManager.Instance.GetTileSize();
						
						float ratioWidth = size.x / tileEffectObject.centerSprite.width;
						float ratioHeight = size.y / tileEffectObject.centerSprite.height;
						
						// Averages the width and height ratios and enlarges the result by 2
						// percent. For example, an 80x80 tile over a 100x100 centre sprite gives
						// (0.8 + 0.8) / 2 * 1.02 = 0.816.
						float expectScaleRatio = ((ratioWidth + ratioHeight) * 0.5f) * 1.02f;
						
						Vector3 tobeScale = tileEffectObject.transform.localScale * expectScaleRatio;
						
						tileEffectObject.transform.localScale = tobeScale;
						tileEffectObject.aimStart(_tCauldron.getRow() , _tCauldron.getCol());
						
						// The tween goes to the scale already set, so it only holds for 1 second
						// and then sends scaleAniEnded to this object.
						TweenScale scaleAni = TweenScale.Begin(goBaseEffectSource,1.0f , goBaseEffectSource.transform.localScale);
						scaleAni.steeperCurves = true;
						scaleAni.method = UITweener.Method.EaseIn;
						// callWhenFinished takes a method name, so the name is read from a
						// delegate to keep it tied to the real method.
						scaleAni.callWhenFinished = (new Action<TweenScale>(scaleAniEnded)).Method.Name;
						scaleAni.eventReceiver = gameObject;
					}
				}
				
				Vector3 baseSize = GameManager.Instance.GetTileSize();
				
				// 물약병 밑에 재료타일 붙이기
				UISprite toBeCauldronMaterialSprite = NGUITools.AddSprite(tileBoard , atlas , _t.src);
				Vector3 tempSize = baseSize * 1.3f;
				toBeCauldronMaterialSprite.width = (int)(tempSize.x);
				toBeCauldronMaterialSprite.height = (int)(tempSize.y);
				toBeCauldronMaterialSprite.depth = 10;
				toBeCauldronMaterialSprite.transform.localPosition = _t.transform.localPosition;
								
				// material 타일 붙이기
				UISprite material = NGUITools.AddSprite(tileBoard , atlas , _tCauldron.src);
				Vector3 materialTileSize = baseSize * 1.5f;
				material.width = (int)(materialTileSize.x);
				material.height = (int)(materialTileSize.y);
				material.depth = 9;
				material.transform.localPosition = _tCauldron.transform.localPosition;
				
				TweenScale materialScaleAni = TweenScale.Begin(material.gameObject , 1.5f , new Vector3(1,1,1));
				materialScaleAni.steeperCurves = true;
				materialScaleAni.method = UITweener.Method.EaseIn;
				materialScaleAni.callWhenFinished = (new Action<TweenScale>(scaleAniEnded)).Method.Name;
				materialScaleAni.eventReceiver = gameObject;
				
				// _t 제거 -- material 타일로 합쳐질때까지만
				_t.tSprite.alpha = 0;
				
				float scale_animation_time = 1.5f;
				float material_delay_time = 0.2f;
				
				// 물약통에서 자라나는 재료타일
				TweenScale materialBottleScaleAni = TweenScale.Begin(toBeCauldronMaterialSprite.gameObject , scale_animation_time , new Vector3(0.5f,0.5f,1.0f));
				materialBottleScaleAni.steeperCurves = true;
				materialBottleScaleAni.method = UITweener.Method.EaseIn;
				materialBottleScaleAni.callWhenFinished = (new Action<TweenScale>(scaleAniEnded)).Method.Name;
				materialBottleScaleAni.eventReceiver = gameObject;
				
				// 359 rather than 360 degrees, because Euler 360 is the same rotation as 0 and the
				// tween would not turn.
				Quaternion endRotation = Quaternion.Euler(new Vector3(0 , 0 , 360 - 1));
				TweenRotation materialBottleRotateAni = TweenRotation.Begin(toBeCauldronMaterialSprite.gameObject , scale_animation_time , endRotation);
				materialBottleRotateAni.steeperCurves = true;
				materialBottleRotateAni.method = UITweener.Method.EaseIn;
				
				TweenAlpha materialBottleAlphaAni = TweenAlpha.Begin(toBeCauldronMaterialSprite.gameObject , scale_animation_time , 0f);
				materialBottleAlphaAni.steeperCurves = true;
				materialBottleAlphaAni.method = UITweener.Method.EaseIn;
				
				TweenPosition materialBottlePositionAni = TweenPosition.Begin(toBeCauldronMaterialSprite.gameObject , scale_animation_time , _tCauldron.transform.localPosition);
				materialBottlePositionAni.steeperCurves = true;
				materialBottlePositionAni.method = UITweener.Method.EaseIn;
				
				// 냠냠냠~
				effectMgr.ShowEffect(effectMgr.swampEatBomb , _tCauldron.transform.localPosition , 0);
				
				// cauldron 형체 변화
				ETileType newType = cauldronManager.combine(_tCauldron, _t);
				// Accepts result types whose integer value is 8 to 13, or Bomb_Clear. Every other
				// result turns the bomb tile back into a Normal tile.
				if ((int)newType > 7 && (int)newType < 14 || newType == ETileType.Bomb_Clear)
				{
					// 홀리 봄부터 미미 봄까지
					
					// _tCauldron 의 재료타일 생성
					// 스케일
					_tCauldron.tSprite.transform.localScale = new Vector3(0.5f,0.5f,1.0f);
					TweenScale cauldronMaterialScaleAni = TweenScale.Begin(_tCauldron.tSprite.gameObject , scale_animation_time , new Vector3(1,1,1));
					cauldronMaterialScaleAni.steeperCurves = true;
					cauldronMaterialScaleAni.method = UITweener.Method.EaseIn;
					cauldronMaterialScaleAni.delay = material_delay_time;
					// 알파
					_tCauldron.tSprite.alpha = 0;
					TweenAlpha cauldronAlphaAni = TweenAlpha.Begin(_tCauldron.tSprite.gameObject , scale_animation_time , 1); 
					cauldronAlphaAni.steeperCurves = true;
					cauldronAlphaAni.method = UITweener.Method.EaseIn;
					cauldronAlphaAni.delay = material_delay_time;
					// 타입변경
					cauldronManager.remove(_tCauldron);
					_tCauldron.SetTileType(newType);
					// The new bomb is protected and unignited, and it counts toward the
					// MakeExplosiveBomb target and the cauldron achievement.
					_tCauldron.isProtected = true;
					_tCauldron.ignited = false;
					GameSceneTargetManager.Instance.getTarget(EGameSuccessType.MakeExplosiveBomb , _tCauldron , 1 , false);				
								
					AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_CAULDRON, 1);
					// _t 를 새로운 Cauldron 으로 만든다
					_t.isProtected = false;
					_t.ignited = false;
					// _t takes the manager's current cauldronIndex as its ID and is added to
					// cauldronManager in place of the consumed cauldron.
					_t.CauldronID = cauldronManager.cauldronIndex;
					cauldronManager.add(_t);
					
					_t.tSprite.alpha = 0.0f;
					// _t stays invisible until the 1.5 second merge finishes, then fades in over
					// 0.1 seconds.
					TweenAlpha createAlphAni = TweenAlpha.Begin(_t.tSprite.gameObject , 0.1f , 1);
					createAlphAni.method = UITweener.Method.Linear;					
					createAlphAni.delay = scale_animation_time;
				}
				else
				{
					// normal 로 변경.. isProtected = false 한다
					_t.SetTileType(ETileType.Normal);
					_t.ShuffleTile();
					_t.isProtected = false;
					_t.ignited = false;
					
					_t.tSprite.alpha = 0.0f;
					TweenAlpha createAlphAni = TweenAlpha.Begin(_t.tSprite.gameObject , 0.1f , 1);
					createAlphAni.method = UITweener.Method.Linear;					
					createAlphAni.delay = scale_animation_time;
				}
				
				// Removes any TilePurchased component from _t, because the tile no longer holds
				// what it held before.
				TilePurchased thisTile = _t.gameObject.GetComponent<TilePurchased>();
				
				if(thisTile != null)
					Destroy(thisTile);
				
				rt = true;
			}
		}
		return rt;
	}
	
	/// <summary>
	/// Scans every tile for a shootable bomb, outside the type range that the cauldron produces,
	/// that sits next to a cauldron, and feeds each such bomb in. Bombs that a cauldron already
	/// made are excluded here, so they are not fed back in. The return value comes from the feed
	/// calls.
	/// </summary>
	bool removeBombOnCauldron() {
		bool rt = false;
		// For All Tile 붙어있는 타일 검사 , 폭탄이 들어있는 약물통 검사
		
		Dictionary<string , Tile>.ValueCollection allTileValueList = tileTable.Values;
		foreach (Tile _t in allTileValueList)
		{
			int row = _t.getRow();
			int col = _t.getCol();
			
			if (_t.isTileBombCanShoot(false) )
			{
				if (((int)_t.getTileType() <= 7 || (int)_t.getTileType() >= 14) && _t.getTileType() != ETileType.Bomb_Clear)
				{
					// 주변의 솥을 검사한다
					Tile tCauldron = cauldronManager.GetNearCaldron(row , col);
					{
						if (tCauldron != null)
						{
							rt = inputCharmBombToCauldron(_t , tCauldron);
						}
					}
				}
			}
		}
		return rt;
	}
	/// <summary>
	/// For each gear in gearTileList, collects the neighbour cells from nearTileVectors. A gear
	/// turns only when all 8 neighbours are Normal status and each is empty or holds a tile that
	/// can move on a gear. Returns false when there are no gears, and otherwise true if at least
	/// one gear started rotating.
	/// </summary>
	bool moveNearGearTiles() {
		// 인접 기어를 회전시킨다
		bool anyGearExist = false;
		bool anyCanMove = false;
		for ( int i = 0; i < gearTileList.Count; ++i )
		{
			var gearTile = gearTileList[i];
			
			ETileType eGearType = gearTile.getTileType();
			anyGearExist = true;
			
			List<Vector2> nearEmptyTileCoords = new List<Vector2>();
			for ( int j = 0; j < nearTileVectors.Length; ++j )
			{
				var coord = nearTileVectors[j];
				
				int r = gearTile.row + (int)coord.x;
				int c = gearTile.col + (int)coord.y;
				
				var tileTemp = getTile(r, c);
				
				// Neighbours whose status is not Normal are skipped without stopping the scan, but
				// they then count toward nothing, so the total cannot reach 8.
				ETileStatus tileStatus = tileStatusTable[r, c];
                if (tileStatus == ETileStatus.Normal)
                {
                    if (tileTemp == null)
                    {
                        nearEmptyTileCoords.Add(new Vector2(r, c));
                    }
                    else if (tileTemp != null && tileTemp.isTileCanBeMoveOnGear)
                    {
                        nearEmptyTileCoords.Add(new Vector2(r, c));
                    }
                    else
                    {
                        //하나라도 비어있는(타일이 없는) 칸이 없으면 그냥 패스
                        break;
                    }
                }
			}
			
			// 이동가능한 타일이 8개라면 기어를 회전시킨다
			if ( nearEmptyTileCoords.Count == 8 )
			{
				var gearAnimation = gearTile.GetComponentInChildren<Animator>();
				gearAnimation.Play("rotate");
				
				if ( eGearType == ETileType.GearL ) 
				{
					// StartCoroutine by name passes a single object argument, which is why the
					// delay coroutines take object and cast back to List<Vector2>.
					StartCoroutine((new Func<object, IEnumerator>(DelayRotateLeft)).Method.Name, nearEmptyTileCoords);
					anyCanMove = true;
				}
				else if ( eGearType == ETileType.GearR ) 
				{
					StartCoroutine((new Func<object, IEnumerator>(DelayRotateRight)).Method.Name, nearEmptyTileCoords);
					anyCanMove = true;
				}
			}
		}
		
		if(!anyGearExist) return false;
		
		return anyCanMove; 
	}
	
	#region TILECOUNT
	/// <summary>
	/// Counts the tiles of tileType on the board, including Bubble tiles whose savedTileType
	/// matches, so tiles covered by a bubble still count.
	/// </summary>
	public int getTileCount(ETileType tileType)
	{
		int result = 0;
		
		List<Tile> allTileValueList = getAllTile();
		
		foreach (Tile t in allTileValueList)
		{
			if(t == null) continue;
			
			if(t.getTileType() == tileType)
			{
				result++;
				continue;
			}
			
			if(t.getTileType() == ETileType.Bubble)
			{
				if(t.savedTileType == tileType) result++;
			}
			
		}
		
		return result;
	}
	#endregion
	
	#region GEAR
	// 기어의 존재에 따라 게임 진행시 변하는 것을 위해 gear 를 찾아둔다
	void FindGearTiles()
	{
		// Rebuilds the list from scratch, so it matches the current tileTable whenever this is
		// called.
		gearTileList.Clear();
		
		Dictionary<string , Tile>.ValueCollection allTileValueList = tileTable.Values;
		
		foreach (Tile gearTile in allTileValueList)
		{
			ETileType type = gearTile.getTileType();
			if (type == ETileType.GearL || type == ETileType.GearR)
			{
				gearTileList.Add(gearTile);
			}
		}
	}
	
	// 기어의 발동 조건이 충족되면 발동됨. 기어의 주변에 있는 타일들과 테이블 상태에 없는 칸들을 찾아낸 후 그걸 회전시킴.
	void RotateTiles(List<Vector2> nearTileCoords , Vector2[] gearRotateVectors )
	{
		// 달라고 한 놈 배열에 집어넣고 , 본체 지움. 상대좌표는 아직 옛날 좌표.
		Tile[] tiles = new Tile[8];

		for ( int i = 0; i < nearTileCoords.Count; ++i )
		{
			int r = (int)nearTileCoords[i].x;
			int c = (int)nearTileCoords[i].y;
			
			var t = getTile(r, c);
			
			if ( t != null )
			{
				tiles[i] = t;  // RC가 할당되어 있지만 어차피 아래에서 바꾸니.
				// All tiles are taken out of tileTable before any of them is moved, so a move
				// never finds a neighbour's old entry still in place.
				tileTable.Remove(makeHashKey(r, c));
			}
		}

		// 가져온 놈들을 가지고 이동 테이블에 따라 이동
		for ( int i = 0; i < tiles.Length; ++i )
		{
			var t = tiles[i];
			if (t != null) {
				MoveTileOnGear(t , (int)gearRotateVectors[i].x , (int)gearRotateVectors[i].y);
			}
		}
	}
	
	/// <summary>
	/// Waits about 0.3 seconds of frame time before rotating anticlockwise by the left vector
	/// table. gameStatus is forced to Animating every frame and again afterwards, so the board
	/// stays locked while the tiles move.
	/// </summary>
	private IEnumerator DelayRotateLeft( object obj ) 
	{
		List<Vector2> nearTileCoords = (List<Vector2>) obj;
		
		float accumTime = 0;
		float maxTime = 0.3f;
		
		while( accumTime < maxTime ) 
		{
			accumTime += Time.deltaTime;
			GameManager.Instance.gameStatus = EGameStatus.Animating;
			
			yield return null;
		}
		
		RotateTiles(nearTileCoords , gearRotateVectorsL);
		GameManager.Instance.gameStatus = EGameStatus.Animating;
	}
	
	/// <summary>
	/// Same as DelayRotateLeft, but it applies gearRotateVectorsR.
	/// </summary>
	private IEnumerator DelayRotateRight( object obj ) 
	{
		List<Vector2> nearTileCoords = (List<Vector2>) obj;
		
		float accumTime = 0;
		float maxTime = 0.3f;
		
		while( accumTime < maxTime ) 
		{
			accumTime += Time.deltaTime;
			GameManager.Instance.gameStatus = EGameStatus.Animating;
			
			yield return null;
		}
		
		RotateTiles(nearTileCoords , gearRotateVectorsR);
		GameManager.Instance.gameStatus = EGameStatus.Animating;
	}
	#endregion
	
	#region AMOEBA
	// 제거하는 방식의 스테이지에서는 amobeaTileMap 을 parsing 했을 때 부터 데이터가 들어가 있으므로 나타나는 아메바 타일은 아무것도 없거나 파편 타일 밖에 없다.
	EAmoebaChangeResult CheckAmoebaTileChange() {
		int count = CheckDisappearAmoebaTileChange();
		if (count < 0)
		{
			int countappear = CheckAppearAmoebaTileChange();
			if (countappear < 0 ) {
				return EAmoebaChangeResult.NotExistAmoebaTiles;
			}
			return EAmoebaChangeResult.AmoebaTileChanged;
		}
		else if (count == 0) 
			return EAmoebaChangeResult.WaitingDisappearCondition;
		else if (count > 0) 
		{
			CheckAppearAmoebaTileChange();
			return EAmoebaChangeResult.AmoebaTileChanged;
		}
		
		return EAmoebaChangeResult.Invalid;
	}
	
	/// <summary>
	/// Returns -1 when nothing applies. In random mode it returns 1 once one removable non-tile
	/// cell from the final map has been cleared. In scripted mode the step's list either all
	/// disappears, returning the count, or none of it does, returning 0.
	/// </summary>
	int CheckDisappearAmoebaTileChange() {
		int rt = -1;
		
		
		if ( GameManager.mapData.IsRandomTileDisappear())
		{
			List<ETileType> _finalTileData = GameManager.mapData.getFinalMapTileDataList();
			// amoeba 가 아닌 것들 중 타일이 존재하는 것을 넣어놓고 그 것 중에 하나를 하나 없앤다
			// final 을 찾아보고 ETileStatus.Amoeba 라면 true 로 하여 가지고 있는 타일을 모두 지운다.
			List<int> candidateList = new List<int>();
			
			for (int i = 0 ; i < _finalTileData.Count ; ++i)
			{
				// The list is column-major: with maxRow 9, index 20 gives row 20 % 9 = 2 and
				// column 20 / 9 = 2.
				int _row = i % maxRow;
				int _col = i / maxRow;
				
				// Candidates are cells whose final map type is negative, meaning not a tile, and
				// that still pass CanDisappearAmoebaTile.
				if ((int)_finalTileData[i] < 0 && CanDisappearAmoebaTile(_row , _col))
				{
					candidateList.Add(i);					
				}
			}
			
			if (candidateList.Count > 0)
			{
				int idx = UnityEngine.Random.Range(0 , candidateList.Count);
				int oneIndex = candidateList[idx];
				int _row = oneIndex % maxRow;
				int _col = oneIndex / maxRow;
                if (DisappearAmoebaTile(_row, _col))
				{
					rt = 1;
				}
			}
			
			candidateList.Clear();
			candidateList = null;
		}
		else
		{
			List<StCoordData> list = GameManager.mapData.GetDisappearTileListWithIndex(GameManager.Instance.amoebaMapChangeIndex);
			
			if (list != null)
			{
				// An existing list starts at 0, so a blocked step reports 0 (waiting) rather than
				// -1.
				rt = 0;
				// 갈려나가야 할 타일이 있는지를 검사
				for (int i = 0 ; i < list.Count ; ++i) {
					StCoordData cd = list[i];
					
					// All cells are checked before any is removed, so a step never runs halfway.
					if (!CanDisappearAmoebaTile(cd.row , cd.col))
					{
						// 하나라도 Disappear 에 등록된 타일 중에 Disappear 될 수 없는 것이 있으면 Disappear 를 진행시키지 않는다.
						return rt;
					}
				}

				for (int i = 0 ; i < list.Count ; ++i) {
					StCoordData cd = list[i];

					if (DisappearAmoebaTile(cd.row , cd.col))
					{
						rt++;
					}
				}
			}
		}
		
		return rt;
	} 
	
	/// <summary>
	/// Works like the disappear check in reverse. Random mode adds one cell whose final map holds a
	/// tile but whose status is still negative. Scripted mode adds a tile on each listed cell that
	/// is currently empty and counts how many were made.
	/// </summary>
	int CheckAppearAmoebaTileChange() {
		int rt = -1;
		
		if ( GameManager.mapData.IsRandomTileAppear())
		{
			List<ETileType> _finalTileData = GameManager.mapData.getFinalMapTileDataList();
			// amoeba 가 아닌 것들 중 타일이 존재하는 것을 넣어놓고 그 것 중에 하나를 하나 없앤다
			// final 을 찾아보고 ETileStatus.Amoeba 라면 true 로 하여 가지고 있는 타일을 모두 지운다.
			
			List<int> candidateList = new List<int>();
			for (int i = 0 ; i < _finalTileData.Count ; ++i)
			{
				int _row = i % maxRow;
				int _col = i / maxRow;
				
				if ((int)_finalTileData[i] >= 0 && (int)tileStatusTable[_row , _col] < 0)
				{
					candidateList.Add(i);
                }              
			}

            Debug.Log("[AMOEBA RANDOME CANDIDATE COUNT =" + candidateList.Count);
			if (candidateList.Count > 0)
			{
				int idx = UnityEngine.Random.Range(0 , candidateList.Count);
				int oneIndex = candidateList[idx];
				int _row = oneIndex % maxRow;
				int _col = oneIndex / maxRow;
                Debug.Log("[AMOEBA RANDOME APPEAR : ROW : " + _row + " COL " + _col);
                
				if(AppearAmoebaTile(_row , _col) != null)
				{
					rt = 1;
				}
			}
			
			candidateList.Clear();
			candidateList = null;
		}
		else
		{
			// 파편으로 판단된 타일들을 다시 출력한다 -- 파편으로 판단된 타일들은 다시 출력하고,
			// 만약 출시 칸에 아무것도 없지 않다면 (제거에 따른 별도의 예외 처리는 존재하므로) 출력을 하지 않는다.
			List<StCoordData> list = GameManager.mapData.GetAppearTileListWithIndex(GameManager.Instance.amoebaMapChangeIndex);

			if (list != null) 
			{				
				rt = 0;
				// 등장하는 것이 진행될 수 있는지를 검사
				for (int i = 0 ; i < list.Count ; ++i) {
					StCoordData cd = list[i];
					// Occupied cells are skipped, because removal handles those separately.
					if (getTile(cd.row , cd.col) == null)
					{
						if (AppearAmoebaTile(cd.row , cd.col) != null)
						{
							rt++;
						}
					}
				}
			}
		}
		
		return rt;
	} 
	
	/// <summary>
	/// Creates a tile at the cell and makes its type match the final map, or Normal when the final
	/// map has no tile type there. It then updates the map data and status and restores any mirror
	/// shadow, dwarf, time bomb and tile count that the cell carries. Returns null if makeOneTile
	/// made nothing.
	/// </summary>
	Tile AppearAmoebaTile(int _row , int _col)
	{
		Tile rt = null;
		// 타일을 생성
		rt = makeOneTile(_row , _col , true , false);
		// 출력 가능 타일인지를 검사
		if (rt != null)
		{
			List<ETileType> _data = GameManager.mapData.getTileDataList();
			List<ETileType> _finalData = GameManager.mapData.getFinalMapTileDataList();
			// Uses the same column-major index as the candidate scans.
			int _index = _col * GameManager.mapData.getRow() + _row;
			
			// 맵 정보 교체
			if ((int)_finalData[_index] >= 0) {
				// 생성되어야할 타일이 실제로 타일인 경우만
				_data[_index] = _finalData[_index];
				rt.SetTileType(_finalData[_index]);
			}
			else
			{
				// 생성되어야할 타일이 타일이 아닌경우에는 일반 타일로 생성한다
				_data[_index] = ETileType.Normal;
				rt.SetTileType(ETileType.Normal);
			}

			rt.ShuffleTile();
			
			// 상태도 바꿔준다.
			tileStatusTable[_row , _col] = ETileStatus.Normal;
			
			// mirror shadow 를 다달아준다 -- 타일을 가려놓았을 경우를 감안
			if (mirrorManager.GetShadowCount(rt) > 0) {
				mirrorManager.showShadow(_row , _col);
			}

			// Dwarf
			int dwarfCount = dwarfHere(_row, _col);
			// A dwarf count of 0 or more means a dwarf belongs here, and it is stored as at least
			// 1.
			if (dwarfCount >= 0)
			{
				int colorNum = GameManager.mapData.getColorCount();
				int basicIndex = UnityEngine.Random.Range(0,colorNum);
				rt.DwarfID = ++mDwarfIndex;
				rt.DwarfCount = (dwarfCount > 1) ? dwarfCount : 1;
				
				// DwarfID 순번에 의존하여 색상 배분
				int colorIndex = (mDwarfIndex + basicIndex) % colorNum;
				ETileColor randomColor = (ETileColor)colorIndex;
				while ( GameManager.Instance.isColorBanned( randomColor ) )
				{
					colorIndex = (colorIndex + 1) % colorNum;
					randomColor = (ETileColor)colorIndex;
				}
				rt.SetTileColor( randomColor );
			}

			int toBeCountdown = timebombHere(_row, _col);
			if (toBeCountdown >= 0)
			{
				int colorNum = GameManager.mapData.getColorCount();
				
				int BasicIndex = UnityEngine.Random.Range(0,colorNum);
				// The tile takes the manager's current timeBombIndex before timeBombManager.add
				// registers it.
				rt.TimeBombID = timeBombManager.timeBombIndex;
				rt.TimeBombCountdown = toBeCountdown;
				
				// TimeBombID 순번에 의존하여 색상 배분
				int colorIndex = (rt.TimeBombID + BasicIndex) % colorNum;
				ETileColor randomColor = (ETileColor)colorIndex;
				while ( GameManager.Instance.isColorBanned( randomColor ) )
				{
					colorIndex = (colorIndex + 1) % colorNum;
					randomColor = (ETileColor)colorIndex;
				}
				rt.SetTileColor( randomColor );
				
				timeBombManager.add(rt);
			}
			
			if (rt.getTileType() == ETileType.Wire) {
				// A Wire tile records Normal as its saved type.
				rt.saveTileTypeForce(ETileType.Normal);
			}

			// A DwarfID of 0 means no dwarf was placed above, so the cell's count comes from the
			// map's tileCountList.
			if (rt.DwarfID == 0) {
				// 방해 타일이 없는 경우에는 타일 카운트를 갱신해준다.
				List<int> _tileCountList = GameManager.mapData.tileCountList;
				rt.tileCount = _tileCountList[_index];
			}
		}
		
		return rt;
	}
	
	/// <summary>
	/// A cell may vanish only if its status is not negative. If it holds a tile, that tile must
	/// have no mirror shadow and no dwarf, and in CollectSomething stages its type must not be one
	/// a mission checker collects. An empty cell always passes.
	/// </summary>
	bool CanDisappearAmoebaTile(int _row , int _col)
	{
		
		string key = makeHashKey(_row , _col);
		if ((int)tileStatusTable[_row ,_col] < 0) {
			return false;
		}
		
		// 상태는 Amoeba 인데 , TileTable 에는 타일이 존재하는 경우


		if (tileTable.ContainsKey(key))
		{
			Tile tile = tileTable[key];
			
            if (mirrorManager.GetShadowCount(tile) > 0)
            {
                return false;
            }
			// 상태는 아메바인데 , TileTable 에는 방해타일이 존재하는 경우
			if (tile.DwarfCount > 0 ) {
				return false;
			}		
			
			// firstSuccessType 이 하나라도 Disappear 될 수 없다 판단되면 Disappear 는 진행할 수 없다 // 아이템 수집의 경우에는 
			if (GameManager.mapData.firstSuccessType == EGameSuccessType.CollectSomething )
			{
				List<GameMissionChecker> checkerList = GameManager.Instance.getGameMissionCheckerList();
				foreach (GameMissionChecker checker in checkerList) {
					if (checker.checkTileType == tile.getTileType()) {
						return false;
					}
				}
			}
		}
		
		
		return true;
	}
	
	/// <summary>
	/// Clears one cell from all four places it lives: the status table, the tile's type, tileTable
	/// and the map data list. It also destroys the GameObject. An empty cell returns true with
	/// nothing changed.
	/// </summary>
	bool DisappearAmoebaTile(int _row , int _col)
	{

		int x = _row;
		int y = _col;
		string key = makeHashKey(_row , _col);
		if (!tileTable.ContainsKey(key))
		{
			return true;
		}
		
		Tile tile = tileTable[key];
		
		// 상태는 차단한다 -- 검사완료되었으므로.
		tileStatusTable[_row ,_col] = ETileStatus.Empty;
		
		// 타일에서도 차단한다 -- 검사완료되었으므로.
		tile.SetTileType(ETileType.Empty);
		tileTable.Remove(key);
		
		// 실제의 타일도 없앤다
		DestroyObject(tile.gameObject);
		
		// 맵 정보도 바꾼다
		List<ETileType> _data = GameManager.mapData.getTileDataList();
		int index = y * GameManager.mapData.getRow() + x;

		_data[index] = ETileType.Empty;
		
		return true;
	}
	
	void DisappearForceTouchAlert(UISprite alertSprite)
	{
		if (alertSprite != null)
		{
			Destroy(alertSprite.gameObject);
		}
	}
	#endregion
	#region Mirrors

	/// <summary>
	/// Sets currentMirrorIndex to -1 so that the first resetMirrors moves it to 0, the first mirror
	/// ID.
	/// </summary>
	private void makeMirrors()
	{
		mirrorPosList = GameManager.mapData.mirrorPositionList;
		
		if(mirrorPosList != null && mirrorPosList.Count > 0) {
			currentMirrorIndex = -1;
			findMaxMirrorIndexAndMakeSprite();
			resetMirrors();
		}
	}

	/// <summary>
	/// Makes one hidden sprite per mirror position, keyed by that position, and records the highest
	/// mirror ID as the top of the cycle.
	/// </summary>
	private void findMaxMirrorIndexAndMakeSprite()
	{
		if(mirrorPosList == null || mirrorPosList.Count <= 0) return;

		mirrorSpriteDic = new Dictionary<StCoordData, UISprite>();
		maxMirrorIndex = -1;
		foreach(var mirrorPos in mirrorPosList) {
			if (mirrorPos.id > maxMirrorIndex)
				maxMirrorIndex = mirrorPos.id;

			UISprite mirror = makeMirrorSprite(mirrorPos.row , mirrorPos.col);
			mirror.alpha = 0;
			mirrorSpriteDic.Add(mirrorPos , mirror);
		}
		
	}
	
	UISprite makeMirrorSprite(int _row , int _col)
	{
		UISprite mirror = NGUITools.AddSprite(tileBoard , atlas , "mirror_char");
		mirror.MakePixelPerfect();
		
		// Scales the pixel-perfect size to 70 percent of the window scale factor and draws it at
		// depth 13.
		float ratio = Utility.WindowScaleFactor * 0.7f;
		float expectWidth = mirror.width * ratio;
		float expectHeight = mirror.height * ratio;
		mirror.width = (int)expectWidth;
		mirror.height = (int)expectHeight;
		mirror.transform.localPosition = Utility.PositionWithRowNCol(_row , _col);
		mirror.depth = 13;
		
		return mirror;
	}
	
	/// <summary>
	/// Acts only on a Mirror_Target tile. It records a count of 1, or 1 and then 2 when a bomb
	/// broke it, and moves the mirrors on to their next layout. Returns whether the BreakMirror
	/// target accepted the hit.
	/// </summary>
	public bool breakMirror(Tile _t , bool _withBomb) {
		if(_t == null) return false;
		if (_t.getTileType() != ETileType.Mirror_Target) return false;
		
		GameManager.Instance.storeMirrorCount(1);
		
		if (_withBomb) {
			GameSceneEffectManager effectManager = GameSceneEffectManager.Instance;
			if(effectManager != null) {
				effectManager.ShowEffect(effectManager.m4CenterEffect,_t.transform.localPosition, 0);
			}

			GameManager.Instance.storeMirrorCount(2);
		}
		resetMirrors();
		return targetManager.getTarget(EGameSuccessType.BreakMirror , _t , 1 ,false);
	}
	
	/// <summary>
	/// Does nothing once the game has ended or when there are no mirrors. With randomMirrorCount at
	/// 0, only mirrors whose ID equals the cycling currentMirrorIndex become targets. Otherwise,
	/// that many distinct random positions are chosen and shown. Positions without a tile keep
	/// their old state.
	/// </summary>
	private void resetMirrors()
	{
		if (GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded ) {
			return;
		}
		
		if (mirrorPosList == null || mirrorPosList.Count <= 0) return;
		
		currentMirrorIndex++;
		// Wraps around: with IDs 0 to 2, the index runs 0, 1, 2, 0.
		if (currentMirrorIndex > maxMirrorIndex) {
			currentMirrorIndex = 0;
		}
		
		//////////////////////////////////////////
		// 방해타일때문에 사라질 거울 고려 
		int randomMirField = GameManager.mapData.randomMirrorCount;
		List<int> excludedList = null;
		
		if(randomMirField > 0)
		{
			excludedList = new List<int>();
			
			while (excludedList.Count < randomMirField)
			{
				int index = UnityEngine.Random.Range(0 , mirrorPosList.Count);
				var pos = mirrorPosList[index];
				
				UISprite mirror = mirrorSpriteDic.ContainsKey(pos) ? mirrorSpriteDic[pos] : null;
				
				// 숨겨져 있는 거울이거나, 랜덤 후보가 거울 수의 절반보다 많은 경우에는  
				if( mirror != null ) 
				{
					// A mirror that is now hidden is preferred, so a different set shows next
					// time. If more than half of the mirrors must show (for example 4 of 6, since
					// 8 > 6), any mirror may be picked.
					if (mirror.alpha == 0 || (randomMirField * 2 > mirrorPosList.Count)){
						if (!excludedList.Contains(index)) {
							excludedList.Add( index );
						}
					}
				}
			}
		}
		//////////////////////////////////////////

		foreach(var mirrorPos in mirrorPosList) {
			Tile tile = getTile(mirrorPos.row , mirrorPos.col);
			if(tile == null) continue;
			
			// 타일 생성시 mirrorSpriteList 를 만들고 해야함. 여기서는 알파값 수정
			UISprite mirror = mirrorSpriteDic.ContainsKey(mirrorPos) ? mirrorSpriteDic[mirrorPos] : null;
			
			// The random choices are list indexes, so each position is compared by its index in
			// the list.
			int mirPosIndex = mirrorPosList.IndexOf(mirrorPos);
			
			if (randomMirField == 0 && mirrorPos.id == currentMirrorIndex)
			{
				tile.SetTileType(ETileType.Mirror_Target);
				if( mirror != null) mirror.alpha = 1;
			}
			else if (randomMirField > 0 && excludedList != null && excludedList.Contains(mirPosIndex))
			{
				// 숨겨지지 않을 거울임
				tile.SetTileType(ETileType.Mirror_Target);
				if( mirror != null) mirror.alpha = 1;
			}
			else
			{
				tile.SetTileType(ETileType.Mirror_Disabled);
				if( mirror != null) mirror.alpha = 0;
			}
			
		}
	}
	
	/// <summary>
	/// Tween time grows with distance, at 0.0014 seconds per unit: 500 units takes 0.7 seconds. The
	/// finish callback is sent by name to this object.
	/// </summary>
	private void moveMirrorSprite(Vector3 _dest , string _callWhenFinished)
	{
		float distance = Vector3.Distance(_dest , mirrorSprite.transform.localPosition);
		
		
		TweenPosition move = TweenPosition.Begin(mirrorSprite.gameObject , distance * 0.0014f , _dest);
		move.steeperCurves = true;
		move.method = UITweener.Method.EaseInOut;
		move.callWhenFinished = _callWhenFinished;
		move.eventReceiver = gameObject;
	}
	
	/// <summary>
	/// Turns the tile under the sprite's final position into a Mirror_Target.
	/// </summary>
	private void mirrorSpriteMoveEnded(TweenPosition _move)
	{
		GameObject targetGO = _move.cachedTransform.gameObject;
		if (targetGO == null) targetGO = mirrorSprite.gameObject;
		
		Vector2 _TileArr = Utility.RowNCol(targetGO.transform.localPosition);
		Tile _t = getTile((int)_TileArr.x , (int)_TileArr.y);
		if (_t != null) {
			_t.SetTileType(ETileType.Mirror_Target);
		}
	}
	
	private void mirrorModeEnded(TweenPosition _move)
	{
		UISprite sprite = _move.cachedTransform.gameObject.GetComponent<UISprite>();
		if(sprite == null) {
			sprite = mirrorSprite;
		}
		sprite.alpha = 0;
	}
	
	#endregion

	#region Pickaxe
	/// <summary>
	/// Picks random cells until one holds a removable tile and uses it as the starting aim. It then
	/// scales the pickaxe sprite by the window factor times 1.15 (100 wide at factor 2 gives 230)
	/// and hides it.
	/// </summary>
	private void pickaxeGameStart()
	{
		while(true)
		{
			pickAxeRow = UnityEngine.Random.Range(0 , maxRow);
			pickAxeCol = UnityEngine.Random.Range(0 , maxCol);
			
			string key = makeHashKey(pickAxeRow , pickAxeCol);
			
			if (tileTable.ContainsKey(key) && tileTable[key].isTileCanBeRemoved) {
				break;
			}
		}
		
		float ratio = Utility.WindowScaleFactor;
		float wRatio = 1.15f;
		int width = (int)(pickaxeSprite.width * ratio * wRatio);
		int height = (int)(pickaxeSprite.height * ratio * wRatio);
		pickaxeSprite.width = width;
		pickaxeSprite.height = height;
		
		pickaxeSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Switches the game into item-touch mode and shows the aim and the notice at the current
	/// pickaxe cell. The sprite name depends on the item type, but the aim is always sized to one
	/// tile.
	/// </summary>
	private void pickaxeReady(EItemType _type)
	{
		bombIgnited = false;
		
		GameManager.Instance.gameStatus = EGameStatus.TouchItemUsing;
		
		pickAxeType = _type;
		pickaxeAimSprite.alpha = 1;
		pickaxeAimSprite.transform.localPosition = Utility.PositionWithRowNCol(pickAxeRow , pickAxeCol);
		pickaxeNoticeLabel.alpha = 1;

		string spriteName = string.Empty;
		int width = 1 , height = 1;
		
		Vector3 tileSize;
		
		switch (_type) 
		{
		case EItemType.InGame_RemoveOneArea:
			spriteName = "item_use_pickaxe_aim";
			width = 75;
			height = 80;
			break;
		case EItemType.InGame_RemoveAreas:
			spriteName = "item_use_super_pickaxe";
			width = 178;
			height = 191;
			break;
		default:
			break;
		}
		tileSize = GameManager.Instance.GetTileSize();
		width = (int)(tileSize.x);
		height = (int)(tileSize.y);
		
		pickaxeAimSprite.spriteName = spriteName;
		pickaxeAimSprite.width = width;
		pickaxeAimSprite.height = height;
		
		// A zero vector means the positions are not captured yet. The show position is 450 units
		// below the hide position.
		if(aniHidePosition == Vector3.zero || aniShowPosition == Vector3.zero) {
			aniHidePosition = pickaxeAniSprite.transform.localPosition;
			aniShowPosition = aniHidePosition;
			aniShowPosition.y -= 450f;
		}
	}
	
	/// <summary>
	/// Moves the aim only when the touch enters a new cell and that cell allows removal. Touches on
	/// blocked cells leave the aim and the previous cell unchanged.
	/// </summary>
	private void pickaxeTouchBegan(Vector2 _touchedPos)
	{
		int touchRow , touchCol;
		findTouchRowNCol(_touchedPos , out touchRow , out touchCol);
		
		if (touchRow != prevPickAxeRow || touchCol != prevPickAxeCol)
		{	
			// 터치 제한
			if (!canRemoveOneTileByItem(touchRow , touchCol))
			{
				// 못한다면 리턴
				return;
			}
			
			pickAxeRow = touchRow;
			pickAxeCol = touchCol;
			Vector3 pos = Utility.PositionWithRowNCol(pickAxeRow , pickAxeCol);
			pickaxeAimSprite.transform.localPosition = pos;
			
			prevPickAxeRow = pickAxeRow;
			prevPickAxeCol = pickAxeCol;
		}
	}
	
	/// <summary>
	/// Move and end touches behave exactly like a begin touch, so the aim follows the finger.
	/// </summary>
	private void pickaxeTouchMoved(Vector2 _touchedPos)
	{
		pickaxeTouchBegan(_touchedPos);
	}
	
	private void pickaxeTouchEnded(Vector2 _touchedPos)
	{
		pickaxeTouchBegan(_touchedPos);
	}
	
	private void findTouchRowNCol(Vector2 _touchedPos, out int _row , out int _col)
	{
		Vector3 pos = new Vector3(_touchedPos.x , _touchedPos.y , 0);
		Vector2 RC = Utility.RowNCol(pos);
		// Casting to int truncates any fractional row or column.
		_row = (int)RC.x;
		_col = (int)RC.y;
	}
	
	/// <summary>
	/// Stops the game and fires the chosen pickaxe. The single-cell pickaxe checks its cell again
	/// and cancels if removal is no longer allowed. The aim and the notice are hidden in every
	/// case.
	/// </summary>
	public void usePickaxe()
	{
		CGLog.Normal("USING AT "+pickAxeRow+", "+pickAxeCol);
		GameManager.Instance.gameStatus = EGameStatus.Stopped;
		
		if(pickAxeType == EItemType.InGame_RemoveOneArea)
		{
			// 터치 제한 , 혹시몰라서 다시 체크
			if (!canRemoveOneTileByItem(pickAxeRow , pickAxeCol))
			{
				cancelRemoveOneItem();
			}
			else
			{ 
				pickaxeAnimation();
			}
			
			
		}
		else if(pickAxeType ==  EItemType.InGame_RemoveAreas)
		{
			superPickaxeAnimation();
		}
		pickaxeAimSprite.alpha = 0;
		pickaxeNoticeLabel.alpha = 0;
	}
	#endregion
}
