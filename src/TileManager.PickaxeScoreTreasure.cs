/*
 * This part of TileManager runs the pickaxe and super pickaxe items, per-cell score totals, and
 * treasure tiles that turn a random normal tile into another type. The pickaxe runs
 * pickaxeAnimation, startRotatePickaxe, firstRotateEnded, rotatePickaxe, pickaxeRotateEnded and
 * then activatePickaxe, linked by Invoke delays and string-named tween callbacks. The super
 * pickaxe hits the 3x3 block around pickAxeRow and pickAxeCol. Both remove tiles through
 * removeOneTileByItem, whose bombIgnited flag decides whether moveTileDown runs. Treasure openers
 * wait in treasureOpenerDic until their sprite lands or setRestTilesWithTreasureDic applies them
 * early.
 */
using System.Collections.Generic;
using Extensions;
using System.Linq;
using UnityEngine;
using System;

using CGGameData;

public partial class TileManager : MonoBehaviour, IGameManager, IUserDataManager
{
	// hammer
	private void pickaxeAnimation()
	{
		// Status stays ItemAnimating through the whole sequence; cancelRemoveOneItem sets it back
		// to Stopped.
		GameManager.Instance.gameStatus = EGameStatus.ItemAnimating;
		pickaxeSprite.gameObject.SetActive( true );
		pickaxeSprite.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 0.0f, 20.0f ) );
		float scale = Utility.WindowScaleFactor;
		// The sprite starts beside the target cell, 0.7 of its width right and 16 scaled units up,
		// lifted to 20°. It is then tweened to 0° and swung to 60° for the strike.
		Vector3 pos = Utility.PositionWithRowNCol( pickAxeRow, pickAxeCol ) + new Vector3( pickaxeSprite.width * 0.7f, 16.0f * scale, 0.0f );
		pickaxeSprite.transform.localPosition = pos;
		Invoke( "startRotatePickaxe", 0.3f );
	}
	
	private void startRotatePickaxe()
	{
		Quaternion tRo = Quaternion.Euler( new Vector3( 0.0f, 0.0f, 0.0f ) );
		TweenRotation tr = TweenRotation.Begin( pickaxeSprite.gameObject, 0.25f, tRo );
		tr.method = UITweener.Method.EaseIn;
		tr.callWhenFinished = "firstRotateEnded";
		tr.eventReceiver = this.gameObject;
	}
	
	private void firstRotateEnded()
	{
		Invoke( "rotatePickaxe", 0.2f );
	}
	
	private void rotatePickaxe()
	{
		Quaternion tRo = Quaternion.Euler( new Vector3( 0.0f, 0.0f, 60.0f ) );
		TweenRotation tr = TweenRotation.Begin( pickaxeSprite.gameObject, 0.7f, tRo );
		tr.method = UITweener.Method.EaseIn;
		tr.steeperCurves = true;
		tr.callWhenFinished = "pickaxeRotateEnded";
		tr.eventReceiver = this.gameObject;
	}	
	
	private void pickaxeRotateEnded()
	{
		GameSceneEffectManager gsEffectManager = GameSceneEffectManager.Instance;
		if( gsEffectManager != null )
		{
			Vector3 tPos = Utility.PositionWithRowNCol( pickAxeRow, pickAxeCol );
			gsEffectManager.makeEffectObj( gsEffectManager.objPickaxeUse, tPos, gsEffectManager.gameObject );
			gsEffectManager.ShowEffect( gsEffectManager.rock, tPos );
		}
		
		ImageShaker.Shake( 6, 2.6f, 1.4f, 0f );
		
		// Tile removal follows 0.15 s after the strike effects and shake start.
		Invoke( "activatePickaxe", 0.15f );
		
		SoundManager.playGameSceneSound( EGameSceneSound.ItemPickAxe );
	}
	
	private void activatePickaxe()
	{
		// An empty cell or an unremovable tile refunds the item through cancelRemoveOneItem
		// instead.
		if( canRemoveOneTileByItem( pickAxeRow, pickAxeCol ) )
		{
			Tile t = tileTable[ makeHashKey( pickAxeRow, pickAxeCol ) ];
			
			// 1000 goes to mirrorManager.attack as the jelly count; the super pickaxe passes 1 per
			// tile.
			removeOneTileByItem( t, 1000 );
			
			popAllScore();
			
			afterItemUseAction( pickAxeType );
			
			// moveTileDown is skipped when a bomb was ignited during removal.
			if( !bombIgnited ) 
			{
				moveTileDown();
			}
		}
		else
		{
			cancelRemoveOneItem();
		}
		
		pickaxeSprite.gameObject.SetActive( false );
	}
	
	private bool canRemoveOneTileByItem( int _row, int _col )
	{
		string key = makeHashKey( _row, _col );
		
		if( !tileTable.ContainsKey( key ) )
			return false;
		
		Tile t = tileTable[ key ];
		
		if( !t.isTileCanBeRemoved ) 
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Returns false and does nothing when isTileRemoved returns false, unless the tile holds a
	/// dwarf, is a wire or bubble, or is a shootable or explosive bomb. Otherwise it may ignite a
	/// bomb and credits mission, collect and mirror targets. It then hits the mirror and time-bomb
	/// managers and either moves a dwarf away for HitDwarf score or plays the tile animation.
	/// </summary>
	private bool removeOneTileByItem( Tile _t, int _jellyCount )
	{
		if( _t == null )
			return false;
		
		ETileType tType = _t.getTileType();
		if( !isTileRemoved( _t, EMovingDirection.Neutral )
			&& _t.DwarfID == 0
			&& tType != ETileType.Wire
			&& tType != ETileType.Bubble
			&& !_t.isTileBombCanShoot( false )
			&& !_t.isTileExplosive )
			return false;
		
		if( igniteOneBomb( _t ) )
			bombIgnited = true;
		
		if( targetManager != null )
		{
			targetManager.getTarget( EGameSuccessType.AchieveMission, _t );
			targetManager.getTarget( EGameSuccessType.CollectSomething, _t );
			
			breakMirror( _t, true );
		}

		if( _t.decayed )
			bossManager.decayTileRemoved( _t );
		
		mirrorManager.attack( _t, _jellyCount );
		timeBombManager.attack( _t );
		
		if( bossManager.moveDwarfAway( _t ) )
		{
			int tScore = GameDataManager.scoreManager.score( EScoreAddType.HitDwarf );
			
			pushScore( _t, tScore );
		}
		else if( !bombIgnited )
		{
			_t.eachTileAnimation();
			
			if( tType == ETileType.Wire )
				removeTileAbsolutely( _t, EMovingDirection.Neutral );
		}
		
		return true;
	}
	
	/// <summary>
	/// The refund runs only while the pickaxe is in activatedItemList, so repeated calls restore it
	/// once. The status reset, panel refresh and hiding of aim sprite and notice run every time.
	/// </summary>
	public void cancelRemoveOneItem()
	{
		if( activatedItemList.Contains( pickAxeType ) )
		{
			activatedItemList.Remove( pickAxeType );
			
			UserDataManager.Instance.restoreItem( pickAxeType );
			
			GameManager.Instance.setItemTypeNStatus( pickAxeType, EItemStatus.Stocked );
		}
		
		GameManager.Instance.gameStatus = EGameStatus.Stopped;
		
		GameSceneItemUIManager gsiUIManager = ( GameSceneItemUIManager )FindObjectOfType( typeof( GameSceneItemUIManager ) );
		
		if( gsiUIManager != null )
		{
			gsiUIManager.refreshItem();
		}
		
		pickaxeAimSprite.alpha = 0.0f;
		pickaxeNoticeLabel.alpha = 0.0f;
	}
	
	#region superPickaxe
	private class TileAimParameter
	{
		public Tile tile;
		public ETileType aimType;
		public bool isComposed;
		public bool isDecayed;
		public bool isFirstTarget;
		
		public TileAimParameter( Tile _t, ETileType _type, bool _isComposed, bool _isDecayed, bool _isFirstTarget )
		{
			tile = _t;
			aimType = _type;
			isComposed = _isComposed;
			isDecayed = _isDecayed;
			isFirstTarget = _isFirstTarget;
		}
	}
	
	private void superPickaxeAnimation()
	{
		// The list is reused between uses and filled with up to nine tiles, fewer where getTile
		// returns null.
		if( superPickaxeTargetTiles == null )
		{
			superPickaxeTargetTiles = new List<Tile>();
		}
		else
		{
			superPickaxeTargetTiles.Clear();
		}
		
		for( int ic = -1; ic <= 1; ic++ )
		{
			for( int ir = -1; ir <= 1; ir++ )
			{
				Tile tile = getTile( pickAxeRow + ir, pickAxeCol + ic );
				if( tile != null )
				{
					superPickaxeTargetTiles.Add( tile );
				}
			}
		}
		
		if( superPickaxeTargetTiles.Count <= 0 )
		{
			cancelRemoveOneItem();
			return;
		}
		
		// The pickaxe art slides to aniShowPosition over 0.7 s, and superPickaxeAniEnded runs on
		// arrival.
		TweenPosition tp = TweenPosition.Begin( pickaxeAniSprite.gameObject, 0.7f, aniShowPosition );
		tp.steeperCurves = true;
		tp.method = UITweener.Method.EaseOut;
		tp.eventReceiver = this.gameObject;
		tp.callWhenFinished = "superPickaxeAniEnded";
	}
	
	private void superPickaxeAniEnded()
	{
		foreach( Tile tile in superPickaxeTargetTiles )
		{
			// Only plain tiles (no dwarf, not a shootable or explosive bomb) fly to a point 100
			// units below the art. Every target, flown or not, then goes through
			// removeOneTileByItem.
			if( tile.DwarfID == 0
				&& !tile.isTileBombCanShoot( false ) 
				&& !tile.isTileExplosive )
			{
				Vector3 target = pickaxeAniSprite.transform.localPosition + new Vector3( 0.0f, -100.0f, 0.0f );
				
				TweenPosition.Begin( tile.gameObject, 0.45f, target ).method = UITweener.Method.EaseIn;
			}
			
			removeOneTileByItem( tile, 1 );
			tile.restoreFromTileAnimation();
		}
		
		// Scores are popped, tiles dropped and the art hidden 0.9 s later, after the 0.45 s fly
		// tweens have ended.
		Invoke( "superPickaxeOutAnimation", 0.9f );
	}

	private void superPickaxeOutAnimation()
	{
		popAllScore();
		
		if( !bombIgnited )
		{
			moveTileDown();
		}
		
		TweenPosition tp = TweenPosition.Begin( pickaxeAniSprite.gameObject, 0.15f, aniHidePosition );
		tp.steeperCurves = true;
		tp.method = UITweener.Method.EaseIn;

		afterItemUseAction( pickAxeType );
	}
	#endregion
	
	#region score
	private class StScore
	{
		public int row;
		public int col;
		public ETileColor color;
		public int number;
		public EffectText scoreEffect;
	}
	
	private void readyScoreBoard()
	{
		scoreBoard = new Dictionary<string, StScore>();
	}
	
	/// <summary>
	/// Adds a positive score to the cell's entry and returns the cell's running total; zero or
	/// negative input returns 0 and changes nothing. E.g. pushing 50 then 30 on one cell returns
	/// 50, then 80. The effect and GameManager.addScore get only the new amount. addScore is
	/// skipped when getTarget for OverScore returns true.
	/// </summary>
	public int pushScore( Tile _t, int _score )
	{
		if( _score <= 0 )
			return 0;
		
		int tRow = _t.getRow();
		int tCol = _t.getCol();
		string key = makeHashKey( tRow, tCol );
		int tScore = _score;
		// Bombs, explosives and unmatchable tiles show grey; other tiles use their own colour.
		ETileColor tColor = ( ETileColor )( ( !_t.isTileBombCanShoot( false )
											 && !_t.isTileExplosive
												 && _t.IsTileCanBeMatched ) ? ( int )_t.getTileColor() : ( int )ETileColor.Grey );
		Vector3 vPos = Utility.PositionWithRowNCol( tRow, tCol );
		
		if( scoreBoard.ContainsKey( key ) )
		{
			StScore st = scoreBoard[ key ];
			
			st.color = tColor;
			st.number += _score;
			
			tScore = st.number;
		}
		else
		{
			StScore st = new StScore();
			
			st.row = tRow;
			st.col = tCol;
			st.color = tColor;
			st.number = _score;
			
			scoreBoard.Add( key, st );
		}
		
		EffectManager.Instance.playCachedScoreEffect( _score, tColor, tRow, tCol );
		
		bool tGetTarget = targetManager.getTarget( EGameSuccessType.OverScore, _t, _score );
		if( !tGetTarget )
		{
			GameManager.Instance.addScore( _score );
		}
		
		return tScore;
	}
	
	public void scoreEffectEnded( Effect _e )
	{
		EffectText tET = _e as EffectText;
		
		foreach( KeyValuePair< string, StScore > pair in scoreBoard )
		{
			if( pair.Value.scoreEffect == tET )
			{
				pair.Value.scoreEffect = null;
			}
		}
	}
	
	/// <summary>
	/// Zeroes every total but keeps the entries; the result says whether any entry exists, not
	/// whether any total was non-zero.
	/// </summary>
	public bool popAllScore()
	{
		bool result = ( scoreBoard.Values.Count <= 0 ) ? false : true;
		
		foreach( StScore st in scoreBoard.Values )
		{			
			st.number = 0;
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns and zeroes one cell's total, or 0 for a cell never scored.
	/// </summary>
	public int popScore( int _row, int _col )
	{
		string key = makeHashKey( _row, _col );
		
		if( !scoreBoard.ContainsKey( key ) )
			return 0;
		
		StScore st = scoreBoard[ key ];
		
		int result = st.number;
		
		st.number = 0;
		
		return result;
	}
	
	#endregion
	
	#region treasure
	private void readyTreasureTable()
	{
		treasureOpenerDic = new Dictionary<string, TileTreasureOpener>();
	}
	
	/// <summary>
	/// Acts only on treasure tiles. It picks a random non-decayed normal tile without a pending
	/// opener and draws a destination type from the map's treasure probability data. An open-box
	/// sprite grows and fades at the treasure, while a sprite of the destination type flies from
	/// there to the chosen tile.
	/// </summary>
	private void openTreasure( Tile _t )
	{
		if( _t.getTileType() != ETileType.Treasure )
			return;
		
		List<Tile> tNormalTiles = GetTiles( ETileType.Normal );
		
		if( tNormalTiles == null || tNormalTiles.Count <= 0 )
			return;
		
		bool hasTargetableTile = false;
		foreach( Tile t in tNormalTiles )
		{
			if( !t.decayed && !treasureOpenerDic.ContainsKey( makeHashKey( t.getRow(), t.getCol() ) ) )
			{
				hasTargetableTile = true;
				break;
			}
		}
		
		// Without this check the loop below would never end when every normal tile is decayed
		// or already has a pending opener.
		if( !hasTargetableTile )
			return;
		
		Tile dTile = null;
		string key = null;
		// The check above ensures at least one non-decayed normal tile has no pending opener.
		while( true )
		{
			// Random picks are retried until one qualifies; the check above guarantees
			// termination, though several draws may be needed.
			int i = UnityEngine.Random.Range( 0, tNormalTiles.Count );
			
			dTile = tNormalTiles[ i ];
			
			if( dTile.decayed )
				continue;
			
			key = makeHashKey( dTile.getRow(), dTile.getCol() );
			
			if( !treasureOpenerDic.ContainsKey( key ) )
				break;
		}
		
		TreasureProbData pData = GameDataManager.Instance.getProbData( GameManager.mapData.treasureID );
		
		// The opener is registered only after this, so a missing probability entry leaves nothing
		// pending.
		if( pData == null )
			return;
		
		ETileType tDestType = pData.randomTileType;
		
		string typeName = null;
		// Types 101 to 200 get their sprite from TileObsSprite, all others from TileSprite.
		if( ( int )tDestType > 100 && ( int )tDestType < 201 )
		{
			typeName = TileObsSprite.obsSrc( tDestType );
		}
		else
		{
			typeName = TileSprite.GetTileSpriteName( tDestType );
		}
		
		UISprite tOpenBox = NGUITools.AddSprite( tileBoard, atlas, "chest_box_open" );
		tOpenBox.MakePixelPerfect();
		
		float scaleFactor = Utility.WindowScaleFactor;
		
		// Box size is the pixel-perfect size times WindowScaleFactor. It grows to 1.5 times that,
		// and treasureOpenBiggerEnded shrinks it by 0.667, e.g. 80 grows to 120 and shrinks back
		// to 80.
		float tWidth = ( float )tOpenBox.width * scaleFactor;
		float tHeight = ( float )tOpenBox.height * scaleFactor;
		tOpenBox.width = ( int )tWidth;
		tOpenBox.height = ( int )tHeight;
		tOpenBox.transform.localPosition = _t.transform.localPosition;
		// Depth 26 draws the box above the flying sprite's 23.
		tOpenBox.depth = 26;
		TweenSize td = TweenSize.Begin( tOpenBox, 0.36f, ( int )( tWidth * 1.5f ), ( int )( tHeight * 1.5f ) );
		td.steeperCurves = true;
		td.method = UITweener.Method.EaseIn;
		td.callWhenFinished = "treasureOpenBiggerEnded";
		td.eventReceiver = this.gameObject;
		
		UISprite tOBJ = NGUITools.AddSprite( tileBoard, atlas, typeName );
		tOBJ.MakePixelPerfect();
		tOBJ.transform.localPosition = Utility.PositionWithRowNCol( _t.getRow(), _t.getCol() );
		tOBJ.depth = 23;
		tOBJ.spriteName = typeName;
		
		TileTreasureOpener tto = tOBJ.gameObject.AddComponent<TileTreasureOpener>();
		tto.row = dTile.getRow();
		tto.col = dTile.getCol();
		tto.destType = tDestType;
		tto.status = ETreasureOpenerStatus.Made;
		
		// Keyed by the destination cell, which blocks a second opener there until this one is
		// applied.
		treasureOpenerDic.Add( key, tto );
		
		this.Invoke( "treasureSpriteMoveStart", tOBJ, 0.25f );
		
		SoundManager.playGameSceneSound( EGameSceneSound.ObstacleGoldBox );
	}
	
	/// <summary>
	/// Receives the finished grow tween and shrinks the same widget while fading it to 0 over 0.36
	/// s; treasureOpenSmallerEnded then destroys it.
	/// </summary>
	private void treasureOpenBiggerEnded( TweenSize _bigger )
	{
		UIWidget tWidg = _bigger.cachedWidget;
		
		if( tWidg != null )
		{
			int tWidth = ( int )( tWidg.width * 0.667f );
			int tHeight = ( int )( tWidg.height * 0.667f );
			TweenSize td = TweenSize.Begin( tWidg, 0.36f, tWidth, tHeight );
			td.steeperCurves = true;
			td.method = UITweener.Method.EaseOut;
			td.callWhenFinished = "treasureOpenSmallerEnded";
			td.eventReceiver = this.gameObject;
			
			TweenAlpha ta = TweenAlpha.Begin( tWidg.gameObject, 0.36f, 0.0f );
			ta.method = UITweener.Method.EaseIn;
			ta.steeperCurves = true;
		}
	}
	
	private void treasureOpenSmallerEnded( TweenSize _smaller )
	{
		UIWidget tWidg = _smaller.cachedWidget;
		
		GameObject go = tWidg.gameObject;
		
		if( go != null )
		{
			GameObject.Destroy( go );
		}
	}
	
	private void treasureSpriteMoveStart( UISprite _sp )
	{
		TileTreasureOpener tto = _sp.gameObject.GetComponent<TileTreasureOpener>();
		
		if( tto == null )
			return;
		
		// Switching Made to Moving is what lets setRestTilesWithTreasureDic apply this opener
		// early.
		tto.status = ETreasureOpenerStatus.Moving;
		
		Vector3 tVec = Utility.PositionWithRowNCol( tto.row, tto.col );
		TweenPosition tp = TweenPosition.Begin( _sp.gameObject, 0.52f, tVec );
		tp.steeperCurves = true;
		tp.method = UITweener.Method.EaseIn;
		tp.callWhenFinished = "treasureSpriteMoveEnded";
		tp.eventReceiver = this.gameObject;
	}
	
	private void treasureSpriteMoveEnded( TweenPosition _move )
	{
		GameObject go = _move.cachedTransform.gameObject;
		
		TileTreasureOpener tto = go.GetComponent<TileTreasureOpener>();
		
		if( tto != null )
		{
			tto.status = ETreasureOpenerStatus.Complete;
			// The type is applied before the sprite is destroyed; setTreasureOpenedWithOpener also
			// drops the dictionary entry.
			setTreasureOpenedWithOpener( tto, go );
		}
		
		GameObject.Destroy( go );
	}
	
	/// <summary>
	/// Converts the tile only if it is still Normal, first force-saving Normal as its saved type.
	/// Shootable or explosive results are marked protected. The entry is removed even when the tile
	/// is gone or has changed.
	/// </summary>
	private void setTreasureOpenedWithOpener( TileTreasureOpener _opener, GameObject _movedObject )
	{
		if( _opener == null )
			return;
		
		string key = makeHashKey( _opener.row, _opener.col );
		
		if( tileTable.ContainsKey( key ) )
		{
			Tile t = tileTable[ key ];
			
			if( t.getTileType() == ETileType.Normal )
			{
				t.saveTileTypeForce( ETileType.Normal );
				t.SetTileType( _opener.destType );
				
				if( t.isTileBombCanShoot( false ) || t.isTileExplosive )
				{
					t.isProtected = true;
				}
				
				t.restoreFromTileAnimation();
				
				restoreAbsolutelyRemovedTile( t );
			}
		}
		
		if( treasureOpenerDic.ContainsKey( key ) )
		{
			treasureOpenerDic.Remove( key );
		}
	}
	
	/// <summary>
	/// Settles pending openers at once. Each key with a tile has its type saved, and Moving openers
	/// set the destination type and are removed with their sprites; Made openers stay. Returns
	/// false for a null or empty dictionary or when any key has no tile.
	/// </summary>
	private bool setRestTilesWithTreasureDic()
	{
		if( treasureOpenerDic == null || treasureOpenerDic.Keys.Count <= 0 )
			return false;
		
		
		// Keys are copied because entries are removed inside the loop, and removing while
		// enumerating the dictionary itself would throw.
		List< string > tKeyList = treasureOpenerDic.Keys.ToList();
		bool tSuccess = true;
		
		foreach( string key in tKeyList )
		{
			if( tileTable.ContainsKey( key ) )
			{
				Tile t = tileTable[ key ];
				t.saveTileType();
				
				TileTreasureOpener tTO = treasureOpenerDic[ key ];
				
				if( tTO.status == ETreasureOpenerStatus.Moving )
				{
					t.SetTileType( tTO.destType );
					
					if( t.isTileBombCanShoot( false ) || t.isTileExplosive )
					{
						t.isProtected = true;
					}
					
					treasureOpenerDic.Remove( key );
					
					GameObject.Destroy( tTO.gameObject );
				}
			}
			else
			{
				tSuccess = false;
			}
		}
		
		return tSuccess;
	}
	
	/// <summary>
	/// Destroys every opener sprite and empties the dictionary, leaving the target tiles' types as
	/// they are.
	/// </summary>
	private void clearTreasureDic()
	{
		foreach( TileTreasureOpener tto in treasureOpenerDic.Values )
		{
			GameObject.Destroy( tto.gameObject );
		}
		
		treasureOpenerDic.Clear();
	}
	#endregion
}
