/*
 * Builds the board when the scene starts and provides the cell lookups the rest of TileManager
 * relies on. Start runs setup in a fixed order: it fills the status table from map data first,
 * because portal placement and edge arrows query tileStatus, and it ends with gameStart, which
 * creates Tile objects in tileTable from the same column-major map list. gameStart then layers
 * same-colour groups, marbles, gravity bombs, mirrors and torch darkness on top. Cells are keyed
 * by makeHashKey(row, col) in tileTable, thrownSpriteDic, gravityArrowDic, basketSpriteDic and
 * portalObjectDic, while tileStatusTable and portalTable are indexed [row, col]. Colour passes
 * then recolour tiles to break up starting lines of three where the colour count allows it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class TileManager : MonoBehaviour, IGameManager, IUserDataManager {

	/// <summary>
	/// Places blinking gravity arrows along one board edge. The direction is fixed to Vertical with
	/// yValue -1, so the loop runs maxRow times, reads t from maxColList[i] and targets row i,
	/// column t+1 (t - yValue). Off-board cells always get an arrow, and on-board cells get one
	/// only when tileStatus reports Empty. Example: maxColList[2] = 4 puts an arrow at row 2,
	/// column 5 if that cell is Empty.
	/// </summary>
	void resetEdgeBlink() {

		// Cleared first so arrows from an earlier layout don't stay next to the new ones.
		removeAllGravityArrow();

		EMovingDirection dir = EMovingDirection.Vertical;
		int xValue = 0;
		int yValue = -1;

		int loopCount = maxCol;
		if(dir == EMovingDirection.Vertical) {
			loopCount = maxRow;
		}

		for(int i=0; i<loopCount; i++) {
			int t = -100;

			if(xValue < 0) {
				t = maxRowList[i];
			} else if(xValue > 0) {
				t = minRowList[i];
			} else if(yValue < 0) {
				t = maxColList[i];
			} else if(yValue > 0) {
				t = minColList[i];
			}

			int r = dir == EMovingDirection.Horizontal ? t - xValue : i;
			int c = dir == EMovingDirection.Vertical ? t - yValue : i;

			if(r >= 0 && r < maxRow && c >= 0 && c < maxCol) {
				ETileStatus s = tileStatus(r, c);
				if(s == ETileStatus.Empty) {
					makeGravityArrowSprite(r, c, xValue, yValue);
				}
			} else {
				// MAX 인 경우
				makeGravityArrowSprite(r, c, xValue, yValue);
			}
		}
	}

	/// <summary>
	/// Keeps one arrow per cell key. An arrow already in gravityArrowDic is reused and only moved
	/// and restarted; otherwise a sprite is created at 70% of its pixel-perfect size, scaled by
	/// Utility.WindowScaleFactor.
	/// </summary>
	void makeGravityArrowSprite(int _row, int _col, int _xValue, int _yValue) {
		string hk = makeHashKey(_row, _col);
		GravityArrow arrow = null;
		if(gravityArrowDic.ContainsKey(hk)) {
			arrow = gravityArrowDic[hk];
		} else {
			UISprite sp = NGUITools.AddSprite(tileBoard, atlas, "gravity_arrow");
			sp.MakePixelPerfect();
			sp.name = "GravityArrowSprite";
			arrow = sp.gameObject.AddComponent<GravityArrow>();

			float w = sp.width * Utility.WindowScaleFactor * 0.7f;
			float h = sp.height * Utility.WindowScaleFactor * 0.7f;

			arrow.SetSize(w, h);
			gravityArrowDic.Add(hk, arrow);
		}

		// The arrow points along the board's gravity fields, not along _xValue/_yValue, which only
		// shift its position.
		Vector3 sTmp = new Vector3(xGravityValue, yGravityValue, 0f);
		arrow.SetDirection(sTmp);

		Vector3 p = Utility.PositionWithRowNCol(_row, _col);
		Vector3 s = GameManager.Instance.GetTileSize();
		// Shifts the arrow by 21% of a tile toward the side given by the arguments. With _yValue
		// -1 and a tile height of 100, the arrow sits 21 units below the cell centre.
		p.x += s.x * _xValue * 0.21f;
		p.y += s.y * _yValue * 0.21f;
		arrow.transform.localPosition = p;
		// Depth 11 keeps arrows above the dirt sprites (depth 10) and baskets (depth 6) created in
		// this code.
		arrow.sprite.depth = 11;

		fadeGravitySprite(arrow.sprite);
	}

	/// <summary>
	/// Runs a ping-pong alpha tween from 1 down to 0.25 over 0.84 s. NGUI looks up the finish
	/// callback by method name on eventReceiver, so the name is taken from the delegate and the
	/// receiver is this GameObject, where fadeGravityAgain is defined.
	/// </summary>
	void fadeGravitySprite(UISprite _sp) {
		_sp.alpha = 1f;
		TweenAlpha tAlpha = TweenAlpha.Begin(_sp.gameObject, 0.84f, 0.25f);
		tAlpha.style = UITweener.Style.PingPong;
		tAlpha.steeperCurves = true;
		tAlpha.method = UITweener.Method.EaseIn;
		tAlpha.callWhenFinished = new Action<TweenAlpha>(fadeGravityAgain).Method.Name;
		tAlpha.eventReceiver = gameObject;
	}

	/// <summary>
	/// Finish callback of the arrow tween: it restarts the same fade on the tweened sprite, and
	/// does nothing if that object has no UISprite.
	/// </summary>
	void fadeGravityAgain(TweenAlpha _alpha) {
		UISprite sp = _alpha.GetComponent<UISprite>();
		if(sp != null) {
			fadeGravitySprite(sp);
		}
	}

	// Use this for initialization
	void Start () {

		// Order matters here. makeTileStatusTable must run before makePortal and resetEdgeBlink
		// because both query tileStatus. No tiles exist until gameStart, so at that point
		// tileStatus answers from the status table alone.
		readyScoreBoard();
		makeCrosshair();
		makeMaxRows();

		makeTileStatusTable();

		readyAimUI();

		// 포탈 생성
		makePortal();

        readyTreasureTable();
        
		resetEdgeBlink();

		initItem();
		// 모든 이벤트를 tileboard 로 보낸다.
		UICamera.fallThrough = gameObject;

		// DWARF START
		if(GameManager.mapData.getIsBlind()) {
			// The torch list exists only on blind maps. makeTiles adds torches, and gameStart
			// computes darkness, only when the list is non-null, so it has to be created before
			// gameStart.
			torchTileList = new List<Tile>();
		}
		// DWARF END

		if(gameEndingManager != null) {
			// Unity's Invoke delays the call by 0.08 s, so the opening sequence starts after this
			// Start has built the board.
			gameEndingManager.Invoke("openingStart", 0.08f);
		}

		gameStart();

		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on.
		Screen.sleepTimeout = -1;

		pickaxeGameStart();
	}

	/// <summary>
	/// Passes every item type from _BGame_Start_ up to, but not including, _BGame_End_ to
	/// dropItemIfPossible, in enum order.
	/// </summary>
	void useBeforeGameItem() {

		for(EItemType t = EItemType._BGame_Start_;
			t < EItemType._BGame_End_; t++) {
			dropItemIfPossible(t);
		}
	}

	/// <summary>
	/// The build steps depend on earlier ones: same-colour groups, marbles, gravity bombs and
	/// mirrors all act on tiles made by makeTiles, and darkness needs the torch list that makeTiles
	/// fills.
	/// </summary>
	void gameStart() {

		GameManager.Instance.addGameManagerListener(this);
		UserDataManager.Instance.addMessageReceiver(this);

		AGAchievementManager.sharedManager.resetValue(EAchievementType.ShuffleInOnePhase);

		makeTiles();
		makeTileSameColor();
		makeBasketNMarble();
		makeGravityBomb();
		makeMirrors();
		if(torchTileList != null) resetBlackDensity();

		// DWARF START
		// 튜토리얼에서 Block 이 생기지 않도록..
		newbieTileList.Clear();

		
		FindGearTiles();
		
		// DWARF END

		if(!GameManager.mapData.getIsDropBlock()) {
			// Drop-block maps skip this pass; their tiles arrive through moveTileDown in
			// openingFlagMoveEnded.
			remakeTileCannotBeMatched();
			if(!willBeShuffled()) {
				GameManager.Instance.gameStatus = EGameStatus.Stopped;
			}
		}

		GameSceneSound gSound = GameSceneSound.Instance;
		// ALIEN boss game BGM, normal BGM
		if(GameManager.mapData.bossID >= 0) {
			gSound.setDefaultBGM(EGameSceneBGM.BossGame);
			gSound.playBGM(EGameSceneBGM.BossGame);
		} else {
			gSound.setDefaultBGM(EGameSceneBGM.NormalGame);
			gSound.playBGM(EGameSceneBGM.NormalGame);
		}

		if(GameManager.mapData.firstSuccessType == EGameSuccessType.CollectSomething ||
			GameManager.mapData.firstSuccessType == EGameSuccessType.MakeExplosiveBomb ) {

			List<GameMissionChecker> list = GameManager.Instance.getGameMissionCheckerList();
			foreach(GameMissionChecker m in list) {
				// For collect-all missions, the target is the number of tiles of that type that
				// getTileCount finds on the built board, not a value read from the map.
				if(m.allCollectionMission) {
					int tileCount = getTileCount(m.checkTileType);

					m.maxCount = tileCount;
				}
			}

			// MakeTiles 이전에는 Ghost 타일이 없다.
			GameManager.Instance.refreshCollectionMissionCount(tileTable);
		}
	}

	/// <summary>
	/// On drop-block maps the board is filled by moveTileDown. On other maps the tutorial starts,
	/// the status becomes Stopped, and then pre-game items, the magic brush and boss decay are
	/// applied in that order.
	/// </summary>
	public void openingFlagMoveEnded() {

		if(GameManager.mapData.getIsDropBlock()) {

			printTileStatus("DROP IT");

			moveTileDown();

		} else {			//dwarf game 에서는 여기로 온다

			tutorialManager.tutorialStart();
			GameManager.Instance.gameStatus = EGameStatus.Stopped;

			//아이템 사용
			useBeforeGameItem();

			// ▷ 마법의 붓 - 게임판 위의 블록 모두를 원하는 색으로 바꾼다. {400-11}
			useMagicBrush();

			// 보스 디버프 : 붕괴 진행
			bossManager.startWithDecaying();

		}
	}

	void makeCrosshair() {

		// If the clone has no Crosshair component, cHair stays null and nothing else is set.
		// Otherwise the crosshair sends its messages here and starts Disabled.
		GameObject go = NGUITools.AddChild(gameObject, crosshairSample.gameObject);
		cHair = go.GetComponent<Crosshair>();
		if(cHair == null) {
			return ;
		}

		cHair.messageReceiver = gameObject;
		cHair.setCrosshairType(ECrosshairType.Disabled);
	}

	/// <summary>
	/// Returns null for any key missing from tileTable, including off-board coordinates.
	/// </summary>
	public Tile getTile(int _row, int _col) {
		string k = makeHashKey(_row, _col);
		if(tileTable.ContainsKey(k)) {
			Tile t = tileTable[k];
			return t;
		}

		return null;
	}

	/// <summary>
	/// Takes the tile out of tileTable before marking the cell, so the caller receives a detached
	/// Tile. Returns null when the cell had no tile or when setTileStatusThrown declines.
	/// </summary>
	public Tile throwTile(int _row, int _col) {
		string k = makeHashKey(_row, _col);

		if(!tileTable.ContainsKey(k)) {
			return null;
		}

		Tile t = tileTable[k];
		tileTable.Remove(k);
		

		if(!setTileStatusThrown(_row, _col)) {
			return null;
		}

		return t;
	}

	/// <summary>
	/// Covers the cell with a tile-sized dirt sprite at depth 10. It returns false without changes
	/// if the cell already has a dirt sprite or its status is Thrown. The status is set to Empty,
	/// not Thrown, so the thrownSpriteDic entry is what blocks a second cover on the same cell.
	/// </summary>
	bool setTileStatusThrown(int _row, int _col) {
		string hk = makeHashKey(_row, _col);
		if(thrownSpriteDic.ContainsKey(hk)) {
			return false;
		}

		if(tileStatus(_row, _col) == ETileStatus.Thrown) {
			return false;
		}

		// make dirt sprite
		UISprite sp = NGUITools.AddSprite(tileBoard, atlas, "obs_106");
		sp.width = GameManager.Instance.tileWidth;
		sp.height = GameManager.Instance.tileHeight;
		sp.transform.localPosition = Utility.PositionWithRowNCol(_row, _col);
		sp.depth = 10;

		thrownSpriteDic.Add(hk, sp);

		tileStatusTable[_row, _col] = ETileStatus.Empty;

		return true;
	}

	/// <summary>
	/// Restores one randomly chosen covered cell per call, and does nothing when no cell is
	/// covered.
	/// </summary>
	public void restoreThrownArea() {
		if(thrownSpriteDic == null) {
			return;
		}

		if(thrownSpriteDic.Keys.Count <= 0) {
			return;
		}

		// random access
		int c = UnityEngine.Random.Range(0, thrownSpriteDic.Keys.Count);

		int k = 0;

		string s = null;

		foreach(string h in thrownSpriteDic.Keys) {
			if(k++ == c) {
				s = h;
				break;
			}
		}

		if(s != null) {
			restoreThrownAreaInThere(s);
		}
	}

	/// <summary>
	/// The entry leaves thrownSpriteDic and the cell becomes Normal at once. Only the sprite
	/// remains, for the 0.43 s scale tween, and the tween's finish callback thrownSpriteRemove
	/// destroys it.
	/// </summary>
	void restoreThrownAreaInThere(string _key) {

		var sprite = thrownSpriteDic[_key];
		thrownSpriteDic.Remove(_key);

		TweenScale ts = TweenScale.Begin(sprite.gameObject, 0.43f, new Vector3(1f, 1f, 1f));
		ts.method = UITweener.Method.EaseIn;
		ts.callWhenFinished = new Action<TweenScale>(thrownSpriteRemove).Method.Name;
		ts.eventReceiver = gameObject;

		// tileStatus
		StCoordData d = coordDataFromKey(_key);

		tileStatusTable[d.row, d.col] = ETileStatus.Normal;
	}

	void thrownSpriteRemove(TweenScale _animation) {

		Destroy(_animation.cachedTransform.gameObject);
	}


	public List<Tile> getAllTile() {

		// ToList returns a new list, so callers may change tileTable while iterating the result.
		return tileTable.Values.ToList<Tile>();
	}

	// gManager 등에서 쓰인다.
	public ETileStatus tileStatus(int _row, int _col) {
		// Off-board coordinates report Empty, and a non-Normal entry in tileStatusTable is
		// returned as is. For Normal cells the tile decides: dwarf, closed crown, treasure,
		// cauldron, gear, mirror and chicken tiles count as Empty, tiles that cannot move down
		// count as Blocked, and anything else, including a cell with no tile, is Normal.
		if(_row < 0 || _row >= maxRow || _col < 0 || _col >= maxCol) {
			return ETileStatus.Empty;
		}

		ETileStatus status = tileStatusTable[_row, _col];
		if(status != ETileStatus.Normal) {
			return status;
		}

		string k = makeHashKey(_row, _col);
		if(tileTable.ContainsKey(k)) {
			Tile t = tileTable[k];
			
			if(t.getTileType() == ETileType.DWARF) {
				return ETileStatus.Empty;
			}

			if(t.getTileType() == ETileType.ClosedCrown) {
				return ETileStatus.Empty;
			}

			if(t.getTileType() == ETileType.Treasure) {
				return ETileStatus.Empty;
			}

			if(t.getTileType() == ETileType.Cauldron) {
				return ETileStatus.Empty;
			}

			if(t.getTileType() == ETileType.GearL || t.getTileType() == ETileType.GearR) {
				return ETileStatus.Empty;
			}

			if(t.IsTileMirror) {
				return ETileStatus.Empty;
			}

			if(t.getTileType() == ETileType.Chicken) {
				return ETileStatus.Empty;
			}

            // boss game
			if(!t.isTileCanBeMoveDown) { //Shape_FLOWERBUTTON 일때 떨어지는 기능이 꺼짐
				return ETileStatus.Blocked;
			}
		}

		return ETileStatus.Normal;
	}
	
	void makeTileStatusTable() {

		// Map data is column-major: each item advances r, and when r reaches maxRow it wraps to 0
		// and c increases. With maxRow 9, index 10 lands at row 1, column 1, and items past the
		// last column are ignored. Closed becomes Blocked, Empty stays Empty, and every other
		// type, EmptyOnStart included, becomes Normal.
		List<ETileType> sList = GameManager.mapData.getTileDataList();
		int r = 0;
		int c = 0;
		foreach(ETileType t in sList) {

			if(r >= maxRow || c >= maxCol) {
				break;
			}

			ETileStatus s = ETileStatus.Normal;

			if(t == ETileType.Closed) {
				s = ETileStatus.Blocked;
			} else if(t == ETileType.Empty) {
				s = ETileStatus.Empty;
			} else if(t == ETileType.EmptyOnStart) {
				// 처음에만 비어 있을 수 있다고 표시하고
				// 게임 중간에 블록이 피어나면 Empty 로 바뀐다.
				s = ETileStatus.Normal;
			}
			tileStatusTable[r, c] = s;

			r++;
			if(r >= maxRow) {
				r -= maxRow;
				c++;
			}
		}
	}

	/// <summary>
	/// Creates tiles for map entries with a non-negative type, walking in the same column-major
	/// order as makeTileStatusTable. The value index = c * maxRow + r addresses the parallel
	/// colour, count and obstacle lists.
	/// </summary>
	void makeTiles() {

		// map 정보를 순회하면서 일방적으로 Tile 을 만든다.
		List<ETileType> sList = GameManager.mapData.getTileDataList();
		int r = 0;
		int c = 0;
		
		List<ETileType> obstacleList = GameManager.mapData.obstacleLayerDataList;
		List<int> tileCountList = GameManager.mapData.tileCountList;
		List<ETileColor> colorList = GameManager.mapData.tileColorList;

		// Reset so dwarf IDs start at 1 on each build.
		mDwarfIndex = 0;

		// 시작하자 마자 열리는 보스 타일때문에 처리
		int maxColorCount = GameManager.mapData.getColorCount();
		// The random offsets vary the first dwarf and time-bomb colours per game, while
		// consecutive IDs still get consecutive colours.
		int bossDwarfStartColorOffset = UnityEngine.Random.Range(0, maxColorCount);
		int timeBombStartColorOffset = UnityEngine.Random.Range(0, maxColorCount);

		foreach(ETileType t in sList) {

			if(r >= maxRow || c >= maxCol) {
				break;
			}

			if(t >= 0) {
				int index = c * maxRow + r;

				Tile tile = makeOneTile(r, c);
				if(tile == null) {
					continue;
				}

				// color
				if(t == ETileType.Normal) {
					ETileColor tmpColor = colorList[index];
					if(tmpColor != ETileColor.Invalid) {
						tile.SetTileColor(colorList[index]);
					} else {
						tile.ShuffleTile();
					}
				} else {
					tile.ShuffleTile();
				}

				// DWARF
				int dwarfIndex = dwarfHere(r, c);
				int timebombIndex = timebombHere(r, c);

				if(dwarfIndex >= 0) {

					tile.DwarfID = ++mDwarfIndex;
					// A position id of 0 or 1 gives a count of 1; a larger id is used as the count
					// itself.
					tile.DwarfCount = dwarfIndex > 1 ? dwarfIndex : 1;

					// ALIEN random color
					// DWARF color start
					// 반드시 wrapping 이 필요함
					int sIndex = (mDwarfIndex + bossDwarfStartColorOffset) % maxColorCount;

					// Wraps with modulo and steps past banned colours. Example: with 5 colours,
					// offset 3 and dwarf ID 1 the index is 4; if colour 4 is banned it moves on to
					// 0.
					ETileColor startColor = (ETileColor)sIndex;
					while(GameManager.Instance.isColorBanned(startColor)) {
						sIndex = (sIndex + 1) % maxColorCount;
						startColor = (ETileColor)sIndex;
					}

					tile.SetTileColor(startColor);
					// DWARF color end

				} else if(timebombIndex >= 0) {

					// Takes the ID from the manager's current index and the countdown from the
					// position id; the colour is derived the same way as for dwarfs.
					tile.TimeBombID = timeBombManager.timeBombIndex;
					tile.TimeBombCountdown = timebombIndex;

					// ALIEN random color
					// DWARF color start

					// 반드시 wrapping 이 필요함
					int sIndex = (tile.TimeBombID + timeBombStartColorOffset) % maxColorCount;

					ETileColor startColor = (ETileColor)sIndex;
					while(GameManager.Instance.isColorBanned(startColor)) {
						sIndex = (sIndex + 1) % maxColorCount;
						startColor = (ETileColor)sIndex;
					}

					tile.SetTileColor(startColor);
					// DWARF color end

					timeBombManager.add(tile);
					
				} else if(t == ETileType.Cauldron) {
					tile.CauldronID = cauldronManager.cauldronIndex;
					
					// Cauldron Mgr 에 등록
					cauldronManager.add(tile);
					
				} else {
					// Dwarf, time-bomb and cauldron tiles never receive SetTileType(t) in this
					// method.
					tile.SetTileType(t);
				}

				// 특수한 것은 막을 수 있다고 표시한다.
				// 일반 것이 이렇게 밀려 떨어진 다음 특수 기능을 수행하면 예측 실패
				if(tile.isTileBombCanShoot(false) || tile.isTileExplosive) {
					tile.isProtected = true;
				}

				if(t == ETileType.Wire) {
					tile.saveTileTypeForce(ETileType.Normal);
				}

				if(t == ETileType.Torch && torchTileList != null) {
					torchTileList.Add(tile);
				}

				// DWARF START. 블록 회수 튜토리얼을 위해서...
				// Tile Count 가 의미 있는 경우만 처리하도록
				if(tile.DwarfID == 0) 
				{
					// Dwarf tiles keep their DwarfCount and don't take the map's tile count.
					tile.tileCount = tileCountList[index];
				}
				// DWARF END

				// bubble start
				if(obstacleList.Count > 1 && (index < (maxRow * maxCol))) {
					if(obstacleList[index] != ETileType.Normal) {
						// 기존의 타일 타입 백업
						tile.saveTileType();
						
						if(t != ETileType.Normal && (obstacleList[index] == ETileType.Bubble)) {
							// bubble 은 타일의 색을 없앤다.
							tile.SetTileColor(ETileColor.Invalid);
						}
						
						tile.SetTileType(obstacleList[index]);
					}
				}
				// bubble end		
				// boss game start
				if(t == ETileType.Normal_SameColor) {
					// Collected here and recoloured together by makeTileSameColor once every tile
					// exists.
					sameColorAtStartTileList.Add(tile);
				}

				if(t == ETileType.Egg) {
					// Eggs get their own colours, which replace any colour set above.
					tile.SetTileColor(ETileColor.Egg);
				} else if(t == ETileType.EggLizard) {
					tile.SetTileColor(ETileColor.EggLizard);
				}

				// boss game end
			}

			r++;
			if(r >= maxRow) {
				r -= maxRow;
				c++;
			}

		}

		printTileStatus("MakeTile");
	}

	Tile makeOneTile(int _row, int _col) {
		return makeOneTile(_row, _col, true);
	}

	/// <summary>
	/// With _addToDic true an occupied cell is refused: the method returns null, or the existing
	/// tile when returnAlreadyExistTile is set. With _addToDic false a new tile is cloned and
	/// positioned even over an occupied cell, but it is not added to tileTable.
	/// </summary>
	Tile makeOneTile(int _row, int _col, bool _addToDic, bool returnAlreadyExistTile = false) {
		int r = _row;
		int c = _col;

		string hk = makeHashKey(r, c);
		if(tileTable.ContainsKey(hk)) {
			// ALIEN 이런 경우에 발생하면 종종 오작동을 한다.
			if(_addToDic) {
				CGLog.Normal(r + ", " + c + " already have tile.");
				if(returnAlreadyExistTile) {
					return tileTable[hk];
				} else {
					return null;
				}
			}
		}
		// 인스턴스 복제

		GameObject go = NGUITools.AddChild(tileBoard, tileSample.gameObject);
		Tile t = go.GetComponent<Tile>();
		if(t == null) {
			return null;
		}

		// make tile at (_row, _col)
		t.SetTilePosition(r, c);
		t.name = makeHashKey(_row, _col);

		// 어레이 추가
		if(_addToDic) {
			tileTable.Add(hk, t);
		}

		return t;
	}

	// boss game start
	void makeTileSameColor() {
		
		if(sameColorAtStartTileList.Count <= 0) {
			return; 
		}

		makeTileListSameColor(sameColorAtStartTileList);
		sameColorAtStartTileList.Clear();
	}

	void makeTileListSameColor(List<Tile> _tileList) {
		makeTileListSameColor(_tileList, ETileColor.Invalid);
	}

	/// <summary>
	/// Sets each listed tile to Normal with one shared colour (random when Invalid), marks it in
	/// checkedMap, and recolours its unmarked neighbours to other colours. A listed tile recoloured
	/// as a neighbour gets the shared colour back when its own turn comes. Initial matches are then
	/// removed.
	/// </summary>
	void makeTileListSameColor(List<Tile> _tileList, ETileColor _color) {

		bool[,] checkedMap = new bool[maxRow, maxCol];

		ETileColor newColor = _color;
		if(newColor == ETileColor.Invalid) {
			newColor = GameManager.Instance.MakeRandomColor();
		}

		foreach(Tile t in _tileList) {
			t.SetTileType(ETileType.Normal);
			t.SetTileColor(newColor);
			
			checkedMap[t.getRow(), t.getCol()] = true;

			resetNearBlocks(t, newColor, checkedMap);
		}

		printTileStatus("MAKE SAME COLOR : " + newColor); // debug
		remakeTileCannotBeMatched();
	}

	void resetNearBlocks(Tile _centerTile, ETileColor _checkedColor, bool[,] _checkedMap) {
		for(int i = -1; i <= 1; i++) {
			for(int j = -1; j <= 1; j++) {

				// This test drops only the (-1,-1) and (1,1) offsets. Besides the four orthogonal
				// neighbours, it therefore also visits row+1/col-1 and row-1/col+1. The centre is
				// skipped because it is already marked.
				if(Mathf.Abs(i + j) > 1) {
					continue;
				}

				int r = _centerTile.getRow() + j;
				int c = _centerTile.getCol() + i;

				if(r < 0 || c < 0 || r >= maxRow || c >= maxCol) {
					continue;
				}

				if(_checkedMap[r, c]) {
					continue;
				}
				string hk = makeHashKey(r, c);
				if(!tileTable.ContainsKey(hk)) {
					continue;
				}

				ETileColor rndColor = _checkedColor;
				while(true) {
					rndColor = GameManager.Instance.MakeRandomColor();
					if(rndColor != _checkedColor) {
						break;
					}
				}

				Tile t = tileTable[hk];
				if(rndColor != _checkedColor) {
					t.SetTileColor(rndColor);
				}
			}
		}
	}
	// boss game end

	int dwarfHere(int _row, int _col) {
		// Returns the id of the first dwarf entry at this cell, or -1. An id of 0 still counts as
		// a dwarf, because makeTiles tests for >= 0.
		List<StCoordData> sList = GameManager.mapData.dwarfPositionList;

		if(sList != null && sList.Count > 0) {
			foreach(StCoordData c in sList) {
				if(c.row == _row && c.col == _col) {
					return c.id;
				}
			}
		}
		return -1;
	}

	int timebombHere(int _row, int _col) {
		// Same lookup over time-bomb positions; makeTiles uses the returned id as the countdown.
		List<StCoordData> sList = GameManager.mapData.timebombPositionList;

		if(sList != null && sList.Count > 0) {
			foreach(StCoordData c in sList) {
				if(c.row == _row && c.col == _col) {
					return c.id;
				}
			}
		}
		return -1;
	}

	void makePortal() {
		List<StCoordData> sList = GameManager.mapData.getAllPortalData();

		// Returns without creating portalObjectDic when the map has no portals; reversePortal also
		// handles a null dictionary.
		if(sList == null || sList.Count <= 0) {
			return ;
		}
		portalObjectDic = new Dictionary<string, PortalObject>();

		// 구조체 이터레이터를 이용
		foreach(StCoordData s in sList) {
			// 포탈 생성
			GameObject go = NGUITools.AddChild(tileBoard, portalObjectSample.gameObject);
			PortalObject p = go.GetComponent<PortalObject>();
			if(p == null) {
				continue;
			}

			p.transform.localPosition = Utility.PositionWithRowNCol(s.row, s.col);

			// 현재 하강 방향의 앞뒤에 Normal 이 아닌 곳이 있는지 확인
			bool isOut = false;
			// Checks the cell before (j = 0) and after (j = 1) the portal along the gravity axis:
			// a row offset when gravity is Horizontal, a column offset when Vertical. The first
			// non-Normal neighbour decides: the one before gives isOut false, the one after gives
			// true, and two Normal neighbours leave it false.
			for(int j = 0; j < 2; j++) {
				int m = gravityMovingDirection != EMovingDirection.Horizontal ? 0 : -1 + j * 2;
				int n = gravityMovingDirection != EMovingDirection.Vertical ? 0 : -1 + j * 2;

				if(tileStatus(s.row + m, s.col + n) != ETileStatus.Normal) {
					if(j == 0) {
						isOut = false;
					} else {
						isOut = true;
					}
					break;
				}
			}
			p.setGravityDirection(gravityMovingDirection, isOut);

			// IN, OUT
			p.setIsOut(s.id);

			// 어레이 추가
			portalTable[s.row, s.col] = s.id;
			// portalTable stores each portal's id, with 0 meaning no portal, and the object is
			// keyed by cell so reversePortal can update both.
			portalObjectDic.Add(makeHashKey(s.row, s.col), p);
		}
	}

	/// <summary>
	/// Negates every non-zero id and passes it to the matching object, so two calls restore the
	/// original ids.
	/// </summary>
	void reversePortal() {

		if(portalObjectDic == null || portalObjectDic.Values.Count <= 0) {
			return;
		}

		for(int i = 0; i < maxCol; i++) {
			for(int j = 0; j < maxRow; j++) {
				int p =  portalTable[j, i];

				if(p == 0) {
					continue;
				}

				p *= -1;
				portalTable[j, i] = p;

				string hk = makeHashKey(j,i);
				if(portalObjectDic.ContainsKey(hk)) {
					var po = portalObjectDic[hk];
					po.setIsOut(p);
				}
			}
		}
	}

	void makeBasketNMarble() {

		// Baskets are created only when the map lists both baskets and marbles. Basket sprites sit
		// at depth 6 and are keyed by cell for marble placement.
		List<StCoordData> bList = GameManager.mapData.allBasketPosition;
		if(bList == null || bList.Count <= 0) {
			return; 
		}

		List<int> mList = GameManager.mapData.allMarbleIndex;
		if(mList == null || mList.Count <= 0) {
			return; 
		}

		// sprite
		foreach(StCoordData c in bList) {
			UISprite sp = NGUITools.AddSprite(tileBoard, atlas, "basket");
			sp.transform.localPosition = Utility.PositionWithRowNCol(c.row, c.col);
			sp.width = GameManager.Instance.tileWidth;
			sp.height = GameManager.Instance.tileHeight;
			sp.depth = 6;

			string k = makeHashKey(c.row, c.col);
			basketSpriteDic.Add(k, sp);
		}

		// 초기 마블
		foreach(int i in mList) {
			MarbleData md = GameDataManager.Instance.getMarbleData(i);
			if(md != null) {
				makeInitialMarble(md);
			}
		}
	}

	/// <summary>
	/// Fills the cells in startMap first, on any existing tile. It then retries random picks until
	/// it hits a basket cell with a tile whose BlockID is below 0. The loop ends when marbleMake's
	/// return value, held in i, reaches startCount, or when hasFreeBasketCell finds no free basket.
	/// </summary>
	void makeInitialMarble(MarbleData _md) {

		if(!GameManager.Instance.isMarbleMustBeHere(_md.marbleID)) {
			return;
		}

		// 1. 처음에 할당된 장소가 있으면 거기에는 무조건 marble 생성
		if(_md.startMap != null && _md.startMap.Count > 0) {

			foreach(StCoordData c in _md.startMap) {
				string hk = makeHashKey(c.row, c.col);
				if(tileTable.ContainsKey(hk)) {
					Tile t = tileTable[hk];
					t.BlockID = _md.marbleID;

					GameManager.Instance.marbleMake(_md.marbleID);
				}
			}
		}

		// 2. 나머지 랜덤 생성
		if(GameManager.Instance.marbleCount(_md.marbleID) < _md.startCount) {
			int maxCount = _md.startCount;
			int i = 0;
			while(i < maxCount) {
				if(!hasFreeBasketCell()) {
					break;
				}
				int row = UnityEngine.Random.Range(0, maxRow);
				int col = UnityEngine.Random.Range(0, maxCol);
				string hk = makeHashKey(row, col);

				if(!tileTable.ContainsKey(hk)) {
					continue;
				}

				// 바스켓이 있어야 한다.
				if(!basketSpriteDic.ContainsKey(hk)) {
					continue;
				}

				var t = tileTable[hk];
				if(t.BlockID >= 0) {
					continue;
				}

				t.BlockID = _md.marbleID;

				i = GameManager.Instance.marbleMake(_md.marbleID);
			}
		}
	}

	/// <summary>
	/// True when any basket cell holds a tile whose BlockID is below 0.
	/// </summary>
	bool hasFreeBasketCell() {
		foreach(string k in basketSpriteDic.Keys) {
			if(tileTable.ContainsKey(k) && tileTable[k].BlockID < 0) {
				return true;
			}
		}
		return false;
	}

	void makeGravityBomb() {

		GravityData mData = GameDataManager.Instance.getGravityData(GameManager.mapData.gravityDataindex);
		// The count is 0 when no gravity data is found. gManager may decline any of the chosen
		// Normal tiles.
		int gCount = mData == null ? 0 : mData.gravityBlockCountOnBoard;

		if(gCount <= 0) {
			return;
		}

		List<Tile> sList = GetRandomTilesByType(gCount, ETileType.Normal);
		foreach(Tile t in sList) {
			gManager.makeGravityBombIfPossible(t);
		}
	}

	void dropItemIfPossible(EItemType _type) {

		// The add-move item shows its effect once, when flagged, and then clears the flag. Neither
		// it nor the permanent colour removal reaches useItem; every other type becomes a bomb
		// only if useItem succeeds.
		if(_type == EItemType.BGame_AddMoveCount) {
			// 서버에서 이미 한개 감소 시킨 상황
			
			if(GameManager.Instance.addMoveItemUsed){
				effectMgr.ShowEffect(effectMgr.moveupItemEffect, uiManager.limitLabel.transform.position  , 1 );
				GameManager.Instance.addMoveItemUsed = false;
			}
			return;
		}

		if(_type == EItemType.BGame_RemoveOneColorPermanant) {
			return;
		}
		
		if(GameManager.Instance.useItem(_type)) {
			UnityEngine.Debug.Log("true");
			makeBomb(_type);
		}
	}

	ETileType randomBombType {
		get {
			// Picks explosive or not with even odds, then an integer from 3 to 14 or from 24 to 30
			// (Range excludes the end), and casts it to ETileType.
			bool isExplosive = UnityEngine.Random.Range(0, 2) == 0 ? true : false;
			int start = !isExplosive ? 3 : 24;
			int end = !isExplosive ? 15 : 31;
			int rnd = UnityEngine.Random.Range(start, end);
			ETileType bType = (ETileType)rnd;

			return bType;
		}
	}

	void resetBlackDensity() {
		foreach(Tile t in tileTable.Values) {
			t.black = getBlackDensity(t);
		}
	}

	/// <summary>
	/// Returns 1 when there are no torches or when the tile sits on a torch. Otherwise n = 0.24 ×
	/// tile diagonal ÷ nearest torch distance, set to 0 below 0.29 and capped at 1. Example: a
	/// diagonal of 100 at distance 50 gives 0.48, while distance 100 gives 0.24, which drops to 0.
	/// </summary>
	float getBlackDensity(Tile _t) {
		if(torchTileList == null || torchTileList.Count < 1) {
			return 1f;
		}

		// 횃불이 하나라도 있으면
		float minimum = 1000;
		foreach(Tile t in torchTileList) {
			float m = Vector3.Distance(_t.transform.localPosition, t.transform.localPosition);

			if(m < minimum) {
				minimum = m;
			}
		}

		float blockSize = GameManager.Instance.GetTileSize().magnitude;

		if(minimum <= 0f) {
			return 1f;
		}

		float n = (blockSize / minimum) * 0.24f;

		// 대각선 방향의 끝에서 토치가 밝히는 정도 .. 32px 정도
		if(n < 0.29f) {
			n = 0f;
		}
		if(n > 1f) {
			n = 1f;
		}

		// result 값은 1 ~ 0 이다. 
		return n;
	}

	/// <summary>
	/// Walks the cells column-major (r = i % maxRow, c = i / maxRow) and recolours any tile that
	/// forms a same-colour three with both neighbours on an axis. A tile can be recoloured twice,
	/// once per axis.
	/// </summary>
	void remakeTileCannotBeMatched() {
		for(int i = 0; i < maxRow * maxCol; i++) {
			int r = i % maxRow;
			int c = i / maxRow;
			string hk = makeHashKey(r, c);
			if(tileTable.ContainsKey(hk)) {
				Tile t = tileTable[hk];
				if(nearTileMatched(t, EMovingDirection.Horizontal)) {
					setTileColorWillNotBeMatched(t, EMovingDirection.Horizontal);
				}
				if(nearTileMatched(t, EMovingDirection.Vertical)) {
					setTileColorWillNotBeMatched(t, EMovingDirection.Vertical);
				}
			}
		}

		printTileStatus("REMAKE_CANNOT_BE_MATCHED");
	}

	/// <summary>
	/// Horizontal compares the tiles at row-1 and row+1, and Vertical compares col-1 and col+1.
	/// Returns true only when all three tiles exist, can be matched, and share a colour that is
	/// valid and below CountOf_ETileColor.
	/// </summary>
	bool nearTileMatched(Tile _t, EMovingDirection _d) {
		if(_t == null) {
			return false;
		}
		if(!_t.IsTileCanBeMatched) {
			return false;
		}

		ETileColor c = _t.getTileColor();

		if(c >= ETileColor.CountOf_ETileColor || c == ETileColor.Invalid) {
			return false;
		}

		int x = 0;
		if(_d == EMovingDirection.Horizontal) {
			x++;
		}
		int y = 0;
		if(_d == EMovingDirection.Vertical) {
			y++;
		}

		string hk = makeHashKey(_t.getRow() - x, _t.getCol() - y);
		if(!tileTable.ContainsKey(hk)) {
			return false;
		}

		string hk2 = makeHashKey(_t.getRow() + x, _t.getCol() + y);
		if(!tileTable.ContainsKey(hk2)) {
			return false;
		}

		Tile t1 = tileTable[hk];
		Tile t2 = tileTable[hk2];
		if(!t1.IsTileCanBeMatched || !t2.IsTileCanBeMatched) {
			return false;
		}

		if(t1.getTileColor() == c && t2.getTileColor() == c) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// The axes are swapped relative to nearTileMatched, so t1 and t2 are the neighbours on the
	/// other axis. Any new colour differs from the current one, which breaks the line found there,
	/// and it also avoids t1's and t2's colours. Nothing changes with fewer than four colours, and
	/// after 20 rejected draws the last drawn colour is applied anyway.
	/// </summary>
	void setTileColorWillNotBeMatched(Tile _t, EMovingDirection _d) {

		int x = 0;
		if(_d == EMovingDirection.Vertical) {
			x++;
		}
		int y = 0;
		if(_d == EMovingDirection.Horizontal) {
			y++;
		}

		Tile t1 = null;
		Tile t2 = null;

		string hk = makeHashKey(_t.getRow() - x, _t.getCol() - y);
		if(tileTable.ContainsKey(hk)) {
			t1 = tileTable[hk];
		}
		string hk2 = makeHashKey(_t.getRow() + x, _t.getCol() + y);
		if(tileTable.ContainsKey(hk2)) {
			t2 = tileTable[hk2];
		}

		// 만약 4색 이하이면 매치가 발생하지 않게 할 수 없다.
		int cCount = GameManager.mapData.getColorCount();
		if(cCount < 4) {
			return;
		}

		ETileColor c = ETileColor.CountOf_ETileColor;
		for(int i = 0; i < 20; i++) {
			c = GameManager.Instance.MakeRandomColor();

			if(c == _t.getTileColor()) {
				continue;
			}

			if(t1 != null && c == t1.getTileColor()) {
				continue;
			}

			if(t2 != null && c == t2.getTileColor()) {
				continue;
			}

			break;
		}

		_t.SetTileColor(c);
	}
}
