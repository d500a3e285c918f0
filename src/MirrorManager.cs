/*
 * Creates and tracks the mirror obstacles of the current map, keyed by row and column. Start
 * builds one Mirror per shadow coordinate under tileBoard and hides those on negative tile types
 * other than EmptyOnStart; showShadow can reveal them later. attack passes hits to the mirror on a
 * tile and reports the removed amount to the scene target manager, or to GameManager if there is
 * none. It also pushes score and drops dead mirrors from the dictionary. Lookups return -1 or null
 * where no mirror is stored, and gameEnd destroys them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class MirrorManager : MonoBehaviour
{
	public GameObject tileBoard;	//!< 타일 프레임 노드.
	
	public Mirror mirrorPrefab;	//!< 그림자 프리팹.
	
	private Dictionary<int, Mirror> shadowDic;	//!< 그림자 관리자.
	private int maxRow;	//!< 맵 최대 row.
	
	private int xGravityValue;	//!< 맵의 x 중력
	private int yGravityValue;	//!< 맵의 y 중력
	
	// initailization
	void Awake ()
	{
		// shadowKey depends on maxRow, so it is read in Awake, before makeShadow runs in Start.
		maxRow = GameManager.mapData.getRow();
	}
	
	void Start()
	{
		makeShadow();
	}
	
	// postion and count
	private void makeShadow()
	{
		
		List<StCoordData> shadowCoordDataList = GameManager.mapData.shadowCoordDataList;
		
		var tileDataList = GameManager.mapData.getTileDataList();
		
		if( shadowCoordDataList != null && shadowCoordDataList.Count > 0 )
		{
			
			// The dictionary exists only when the map has shadow coordinates. Otherwise it stays
			// null and every public method exits early.
			shadowDic = new Dictionary<int, Mirror>();
			
			foreach( StCoordData _coord in shadowCoordDataList )
			{
				GameObject shadowObj = NGUITools.AddChild(tileBoard, mirrorPrefab.gameObject);
				Mirror _mirror = shadowObj.GetComponent<Mirror>();
				
				if( _mirror == null )
				{
					continue;
				}
				
				_mirror.setCoordData(_coord);
				
				// Column-major key: with 9 rows, row 2 and column 3 give 3 * 9 + 2 = 29. A
				// repeated coordinate would make Add throw.
				shadowDic.Add( shadowKey( _coord.row, _coord.col ), _mirror );
				
				// The tile list is indexed with the same column-major formula as the key.
				int index = _coord.col * GameManager.mapData.getRow() + _coord.row;
				if( ((int)tileDataList[index] < 0) 
				   && ( tileDataList[index] != ETileType.EmptyOnStart )) {

					shadowObj.SetActive (false);
				}
				else{
					shadowObj.SetActive (true);
				}
				
			}
		}
		
	}
	
	public void showShadow( int _row, int _col )
	{
		if( shadowDic == null )
			return;
			
		int key = shadowKey( _row, _col );

		if( !shadowDic.ContainsKey(key) )
		{
			return;
		}
		
		Mirror mirror = shadowDic[key];
		
		mirror.gameObject.SetActive(true);
		
	}
	
	
	// make shadow key
	private int shadowKey( int _row, int _col )
	{
		return _col * maxRow + _row;
	}

	
	public void setGravityValue( int _xValue, int _yValue )
	{
		xGravityValue = _xValue;	
		yGravityValue = _yValue;
	}
	
	
	// attack
	public bool attack( Tile _t, int _count )
	{
		if( shadowDic == null )
		{
			return false;
		}
		
		int key = shadowKey(_t.getRow(), _t.getCol());
		
		if( !shadowDic.ContainsKey(key) )
		{
			return false;
		}
		
		Mirror mirror = shadowDic[key];
		
		if( mirror == null )
		{
			return false;
		}
		
		mirror.xDropValue = xGravityValue;
		mirror.yDropValue = yGravityValue;
		
		// subCount is zero for a mirror already dead (count -1), which makes this method return
		// false.
		int subCount = mirror.attack(_count);
		
		if( subCount > 0 )
		{
			GameSceneTargetManager sceneTargetManager = GameSceneTargetManager.Instance;
			
			if( sceneTargetManager != null )
				sceneTargetManager.getTarget(EGameSuccessType.RemoveShadow, _t, subCount, false);
			else
				GameManager.Instance.setShadowRemoved(subCount);
			
			TileManager tileManager = TileManager.Instance;
			
			if( tileManager != null )
			{
				// Score is the per-hit MonsterAttack score times the hits removed.
				int addScore = GameDataManager.scoreManager.score( EScoreAddType.MonsterAttack ) * subCount;
				tileManager.pushScore(_t, addScore);
			}
			
			if( mirror.isDead )
			{
				// Removing only dead mirrors keeps live ones queryable; after removal, lookups for
				// that tile return -1 or null.
				shadowDic.Remove(key);
			}
		}
		else {
			return false;
		}


		return true;

	}
	
	// shadow count
	public int shadowCount( int _row, int _col )
	{
		if( shadowDic == null ){
			return -1;
		}
		
		int key = shadowKey(_row, _col);
		
		if( !shadowDic.ContainsKey(key) ){
			return -1;
		}
		
		Mirror mirror = shadowDic[key];
		return mirror.count;
	}
	
	/// <summary>
	/// Same lookup as shadowCount, but reads the tile's row and col fields instead of its getters.
	/// </summary>
	public int GetShadowCount(Tile tile)
	{
		if( shadowDic == null ){
			return -1;
		}
		
		int key = shadowKey(tile.row, tile.col);
		
		if( !shadowDic.ContainsKey(key) ){
			return -1;
		}
		
		Mirror mirror = shadowDic[key];
		return mirror.count;
	}
	
	// shadow sprite
	public UISprite shadowSprite( int _row, int _col )
	{
		if( shadowDic == null ){
			return null;
		}
		
		int key = shadowKey(_row,_col);
		
		if( !shadowDic.ContainsKey(key) ){
			return null;
		}
		
		Mirror mirror = shadowDic[key];
		return mirror.shadowSprite;
	}
	
	// clear
	public void gameEnd()
	{
		if( shadowDic != null )
		{
			foreach( Mirror _mirror in shadowDic.Values )
			{
				Destroy(_mirror.gameObject);
			}
			
			shadowDic.Clear();
		}
	}
}
