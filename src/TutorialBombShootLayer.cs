/*
 * Guides a drag from a held tile to a target tile. setTutorialData takes the start and destination
 * cells from etcData, or picks them itself, then startAnimation places the arrow, drag and drop
 * sprites and lifts both tiles above the shade. For BombMake it also lifts same-colored normal
 * tiles lined up at the destination. The finger loop runs setInitial, moveFinger, showDrop and
 * Invoke back to setInitial, gated by isPlaying. OnDestroy subtracts the same shade depth from
 * every lifted tile.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialBombShootLayer : TutorialLayer {

	// 이미지들 모음
	public UISprite arrow;
	public UISprite finger;
	public UISprite dragSprite;
	public UISprite dropSprite;
	public UISprite bombHereSprite;
	public UISprite bombDestAreaSprite;
	public UISprite dragAreaSprite;
	
	// 이동 시키려는 타일과 대상 타일.
	private Tile mHoldedTile;
	/// <summary>
	/// Set by startAnimation, so it is null until setTutorialData reaches that call.
	/// </summary>
	public Tile holdedTile {
		get { return mHoldedTile; }
	}
	
	private Tile mTargetTile;
	public Tile targetTile {
		get { return mTargetTile; }
	}
	
	// 타일 매니저.
	private TileManager tManager;
	
	// 대기화살 효과가 적용될 타일 리스트.
	private Dictionary<int, Tile> horShowTileDic;
	/// <summary>
	/// Both dictionaries are keyed by signed offset from the destination: -2, -1, 1 or 2.
	/// </summary>
	private Dictionary<int, Tile> verShowTileDic;
	
	// dragSprite, dropSprite, guideSprite 등 시작,도착 위치.
	private Vector3 startPos;
	private Vector3 destPos;
	
	// 실제 오브젝트에 반영되는 여부
	private bool isPlaying;
	
	// 튜토리얼 대화창.
	private TutorialDialogueLayer mDialogueLayer;
	
	public TutorialDialogueLayer dialogueLayer
	{
		set 
		{
			mDialogueLayer = value;
			// 튜토리얼 Ok 버튼 없앰.
			mDialogueLayer.setOkButtonVisible(false);
		}
	}
	
	// 파괴.
	public void DestoryDialogueLayer()
	{
		if (mDialogueLayer != null)
		{
			Destroy(mDialogueLayer.gameObject);
		}
	}

	protected override void initLayer()
	{
		base.initLayer();
		
		horShowTileDic = new Dictionary<int, Tile>();
		verShowTileDic = new Dictionary<int, Tile>();
		
		tManager = TileManager.Instance;
	}
	
	/**
	 * @brief	튜토리얼 정보대로 화염탄알 생성.
	 */
	public override void setTutorialData(TutorialData _data)
	{
		base.setTutorialData(_data);
		
		int startRow = -1;
		int startCol = -1;
		int destRow = -1;
		int destCol = -1;
		
		// Without a tile manager no cells can be resolved, so the tutorial ends at once.
		if (tManager == null)
		{
			tutorialEnd();
			return;
		}
		
		if (_data.dataType == ETutorialDataType.BombMake)
		{
			dragSprite.gameObject.SetActive(false);
			dropSprite.gameObject.SetActive(false);
		}
		
		// 위치.
		try {
			// Expects "row,col-row,col"; for example "3,4-3,5" gives start (3,4) and destination
			// (3,5). A missing or malformed part throws and lands in the fallback below.
			string[] splitStr = _data.etcData.Split('-');
			string[] srcSplitStr = splitStr[0].Split(',');
			startRow = System.Int32.Parse(srcSplitStr[0]);
			startCol = System.Int32.Parse(srcSplitStr[1]);
			string[] destSplitStr = splitStr[1].Split(',');
			destRow = System.Int32.Parse(destSplitStr[0]);
			destCol = System.Int32.Parse(destSplitStr[1]);
		}
		catch (System.Exception) {
			
			if (_data.dataType == ETutorialDataType.BombMake)
			{
				// 인식불능. 매칭되는 두 타일과 가장 가까운 타일로 선택하도록.
				List<Tile> resultTiles = tManager.tilesCanBeMatched(false);
				// Of the matchable tiles returned, the second is the start and the first is the
				// destination.
				startRow = resultTiles[1].getRow();
				startCol = resultTiles[1].getCol();
				destRow = resultTiles[0].getRow();
				destCol = resultTiles[0].getCol();
			}
			else if (_data.dataType == ETutorialDataType.BombShoot)
			{
				// 2거리의 아무 땅타일.
				Tile source = null;
				// Prefers a tile of type __Explosive_Start__, falls back to a random Normal tile,
				// and ends the tutorial when neither exists.
				List<Tile> sourceList = tManager.GetTiles(ETileType.__Explosive_Start__);
				if (sourceList == null || sourceList.Count <= 0)
				{
					// 폭탄 타입이 없음... 아무 타일..
					List<Tile> nomalTiles = tManager.GetTiles(ETileType.Normal);
					if (nomalTiles == null || nomalTiles.Count <= 0)
					{
						tutorialEnd();		// layer 에서 exception 을 remove 밖으로 던질 수 없으니까, 그냥 이렇게..
						return;
					}
					else
					{
						// choice normal tile.
						source = nomalTiles[Random.Range(0, nomalTiles.Count)];
					}
				}
				else
				{
					source = sourceList[Random.Range(0, sourceList.Count)];
				}
				
				while(true)
				{
					// random.
					int intX = Random.Range(-2, 3);
					int intY = Random.Range(-2, 3);
					
					if (((Mathf.Abs(intX) + Mathf.Abs(intY)) <= 3) && (Mathf.Abs(intX) + Mathf.Abs(intY) >= 2))
					{
						// ok.
						Tile destTile = tManager.getTile(source.getRow() + intX, source.getCol() + intY);
						if (destTile != null)
						{
							// 탄알.
							destTile.SetTileType(ETileType.Bomb_M4);
							// 설정.
							startRow = destTile.getRow();
							startCol = destTile.getCol();
							break;
						}
					}
				}
				// The destination is the source tile itself, so the new bomb is dragged onto it.
				destRow = source.getRow();
				destCol = source.getCol();
			}
		}
		
		// start.
		int dataStartRow = startRow;
		int dataStartCol = startCol;
		int dataDestRow = destRow;
		int dataDestCol = destCol;
		
		// startAnimation assigns mHoldedTile and mTargetTile, so it must run before their depths
		// are raised below.
		startAnimation(startRow, startCol, destRow, destCol);

		// set depth.
		mHoldedTile.addDepth(currentShade.depth);
		mTargetTile.addDepth(currentShade.depth);
		

		if (_data.dataType == ETutorialDataType.BombMake)
		{
			findShowTile(false, dataStartRow, dataStartCol, dataDestRow, dataDestCol);
			findShowTile(true, dataStartRow, dataStartCol, dataDestRow, dataDestCol);
	
			
			// Resizes the drag area so its height equals the tile height, keeping its aspect. For
			// example, tile height 80 and sprite 100x200 give rate 0.4 and a size of 40x80.
			float rateWithPupup = GameManager.Instance.tileHeight / (float)dragAreaSprite.height;
			float areaW = dragAreaSprite.width*rateWithPupup;
			float areaH = dragAreaSprite.height*rateWithPupup;
			dragAreaSprite.width = (int)areaW;
			dragAreaSprite.height = (int)areaH;
	
			// location.
			Vector3 guideBoxSpritePosition = (mHoldedTile.transform.localPosition + mTargetTile.transform.localPosition) * 0.5f;
	
			dragAreaSprite.transform.localPosition = guideBoxSpritePosition;
			// Tiles in the same column are stacked vertically and need no rotation; otherwise the
			// box turns 90 degrees.
			float rotEulerZ = (mHoldedTile.getCol() - mTargetTile.getCol()) == 0 ? 0 : 90.0f;
			dragAreaSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rotEulerZ));
		}
		else
		{
			dragAreaSprite.gameObject.SetActive(false);
		}
	}
	
	// 해당 타일 기준으로 가로, 세로 방향으로 있는지.
	private void findShowTile(bool _horizontal, int _startRow, int _startCol, int _destRow, int _destCol)
	{
		// With _horizontal true it steps the row index away from the destination, otherwise the
		// column, comparing colors against the start tile.
		Tile source = tManager.getTile(_startRow, _startCol);
		
		Dictionary<int, Tile> showTileDic = _horizontal ? horShowTileDic : verShowTileDic;
		
		for (int i = 1; i <= 2; i++)
		{
			// j takes 1 and then -1, so offsets are visited in the order 1, -1, 2, -2 and each
			// inner cell is checked before the outer one on its side.
			for (int j = 1; j >= -1; j -= 2)
			{
				int intX = i * j;
				int destTileRow = _horizontal ? (_destRow + intX) : _destRow;
				int destTileCol = _horizontal ? _destCol : (_destCol + intX);
				Tile destTile = tManager.getTile(destTileRow, destTileCol);
				// Only Normal tiles of the start tile's color qualify, leaving out the two tiles
				// already lifted.
				if (destTile == null || destTile.getTileType() != ETileType.Normal) continue;
				if (destTile.getTileColor() != source.getTileColor()) continue;
				if (destTile == mTargetTile || destTile == mHoldedTile) continue;
				
				// 바깥쪽 타일은 안쪽 타일이 등록된 경우에만 추가한다.
				if (intX != j && showTileDic.ContainsKey(j) == false) continue;
				
				// An outer tile at ±2 is kept only if the ±1 tile on the same side was kept, so
				// each side forms an unbroken run from the destination.
				destTile.addDepth(currentShade.depth);
				showTileDic.Add(intX, destTile);
			}
		}
	}
	
	// 실제 타일로 동작하지 않고 화살과 손가락 이미지로 동작하도록.
	private void startAnimation(int _startRow, int _startCol, int _destRow, int _destCol)
	{
		// isPlaying must be true before setInitial, which returns early otherwise.
		isPlaying = true;
		
		// 시작, 끝 위치.
		startPos = Utility.PositionWithRowNCol(_startRow, _startCol);
		destPos = Utility.PositionWithRowNCol(_destRow, _destCol);
		
		// 영역 숨기기.
		bombDestAreaSprite.alpha = 0.0f;
		
		// 폭탄만큼...크기 좀 키우기
		float rate = Utility.WindowScaleFactor;
		float bombHereW = bombHereSprite.width * rate;
		float bombHereH = bombHereSprite.height * rate;

		bombHereSprite.transform.localPosition = startPos;
		bombHereSprite.width = (int)bombHereW;
		bombHereSprite.height = (int)bombHereH;
		bombHereSprite.alpha = 0.0f;
		
		// dragSprite, dropSprite.
		Vector3 instPosition = new Vector3(0, 30, 0) * rate;

		// Drag and drop markers sit 30 scaled units above their cells.
		dragSprite.transform.localPosition = startPos + instPosition;
		dropSprite.transform.localPosition = destPos + instPosition;
		
		// arrow.
		// Y축 반시계방향 회전.
		float angleZ = Mathf.Atan2(destPos.y - startPos.y
								  ,destPos.x - startPos.x) * 180.0f / Mathf.PI - 90.0f;
		
		// 길이
		float distance = Vector3.Distance(startPos, destPos);
		arrow.height = (int)distance;
		
		// Atan2 gives the start-to-destination angle from +x; subtracting 90 turns an up-pointing
		// sprite toward the target. A destination straight to the right gives -90.
		arrow.transform.localPosition = startPos;
		arrow.transform.localRotation = Quaternion.Euler(0, 0, angleZ);
		
		arrow.alpha = 0.0f;
		
		// This local shadows the field but refers to the same singleton.
		TileManager tManager = TileManager.Instance;
		mHoldedTile = tManager.getTile(_startRow, _startCol);
		mTargetTile = tManager.getTile(_destRow, _destCol);

		setInitial();		// 화살표 모양 세팅		
	}
	
	// 손가락 가이드 초기 상태.
	private void setInitial()
	{
		if (isPlaying == false) return;
		
		finger.transform.localPosition = startPos;
		finger.alpha = 1.0f;
		dragSprite.alpha = 1.0f;
		dropSprite.alpha = 0.0f;
		
		// The shade is restored on every cycle because stopping the animation zeroes it.
		currentShade.alpha = shadeAlpha;
		
		moveFinger();
	}
	
	private void moveFinger()
	{
		if (isPlaying == false) return;
		
		// 손가락 이동.
		float moveTime = Vector3.Distance(startPos, destPos) * 0.01f;
		
		// ok.
		TweenPosition tp = TweenPosition.Begin(finger.gameObject, moveTime, destPos);
		// Duration is distance times 0.01, so 100 units take one second.
		tp.eventReceiver = gameObject;
		tp.callWhenFinished = "showDrop";
	}
	
	private void showDrop()
	{
		if (isPlaying == false) return;
		
		// drag, drop animation.
		dragSprite.alpha = 0.0f;
		// Swaps the drag marker for the drop marker, then restarts the cycle 1.1 seconds later.
		dropSprite.alpha = 1.0f;
		
		// set.
		Invoke("setInitial", 1.1f);
	}
	
	
	/// <summary>
	/// Setting false hides the guide sprites; pending callbacks still fire but return at once
	/// because isPlaying is false.
	/// </summary>
	public bool isPlayingAnimation { // set
		set {
			isPlaying = value;
			
			if (value == true)
			{
				// 시작.
				setInitial();
			}
			else
			{
				// 종료.
				dragSprite.alpha = 0;
				dropSprite.alpha = 0;
				dragAreaSprite.alpha = 0;
				currentShade.alpha = 0;
				finger.alpha = 0;
			}
		}
	}

	private void OnDestroy()
	{
		// The negated shade depth undoes each addDepth made in setTutorialData and findShowTile.
		int depth = currentShade.depth * -1;
		
		foreach (Tile tile in horShowTileDic.Values)
		{
			tile.addDepth(depth);
		}

		foreach (Tile tile in verShowTileDic.Values)
		{
			tile.addDepth(depth);
		}
		
		horShowTileDic.Clear();
		verShowTileDic.Clear();
		
		mHoldedTile.addDepth(depth);
		mTargetTile.addDepth(depth);
		
		// Stops any pending setInitial from firing after destruction.
		CancelInvoke();
	}
}
