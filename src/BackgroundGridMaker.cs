/*
 * Builds and maintains the NGUI background behind the tile board: a checkerboard sprite under
 * every cell that holds a tile, and border sprites in and around the empty cells, whose name and
 * flip depend on which of the eight neighbours hold tiles. Start builds the grid once, and
 * ResetGrid rebuilds it in place, reusing the sprites stored in allSpriteDic and fading in those
 * that appear or change. Each empty cell can own two sprites: a main one keyed with NoDir and an
 * extra corner piece keyed with BottomLeft. As a GameManager listener it spawns looping effects on
 * border cells when certain goals succeed, and gameEnd moves them outward and destroys them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class BackgroundGridMaker : MonoBehaviour, IGameManager
{
	static private BackgroundGridMaker __instance = null;
	/// <summary>
	/// On first access, finds a BackgroundGridMaker in the scene and caches it. It stays null if
	/// the scene has none, and later calls search again.
	/// </summary>
	static public BackgroundGridMaker Instance
	{
		get{  
			if(__instance == null)
			{
				__instance = FindObjectOfType(typeof(BackgroundGridMaker)) as BackgroundGridMaker;
			}
			return __instance;
		}	
	}
	
	/// <summary>
	/// The value of a neighbour is (column offset + 1) * 3 + (row offset + 1). A column offset of
	/// -1 gives 0–2, 0 gives 3–5 and +1 gives 6–8, and the row offset picks within each group. The
	/// even values other than 4 are diagonals and the odd values are sides. NoDir (4) is the cell
	/// itself and is also the key suffix for main sprites.
	/// </summary>
	enum EEdgeDirection
	{
		BottomLeft = 0,	Bottom, BottomRight,
		Left = 3,		NoDir,	Right,
		TopLeft = 6,	Top,	TopRight,
	}
	
	private int maxRow;
	private int maxCol;
	
	private Vector3 tileSize;
	
	private Vector3 spriteSize;
	
	private UIAtlas atlas;
	
	/// <summary>
	/// Keyed by key() and holds both the main and the corner sprites. Hidden sprites keep their
	/// entries so a later reuse pass can find them again.
	/// </summary>
	private Dictionary<string, UISprite> allSpriteDic;
	
	private List<UISprite> blinkSprites;

	public GameObject tileBoard;

	/// <summary>
	/// For example, key(2, -1, NoDir) gives "2,-1/NoDir". A minus sign never clashes with the ','
	/// or '/' separators, so findValueInKey can split the key back apart.
	/// </summary>
	private string key(int _row, int _col, EEdgeDirection _dir)
	{
		return _row.ToString() + "," + _col.ToString() + "/" + _dir.ToString();
	}
	
	/// <summary>
	/// Reverses key(). int.Parse and Enum.Parse throw if a key is not in that format.
	/// </summary>
	private void findValueInKey(string _key, out int _row, out int _col, out EEdgeDirection _dir)
	{
		string[] sub = _key.Split('/');
		string[] rc = sub[0].Split(',');
		_dir = (EEdgeDirection)System.Enum.Parse(typeof(EEdgeDirection), sub[1]);
		_row = int.Parse(rc[0]);
		_col = int.Parse(rc[1]);
	}
	
	/// <summary>
	/// The collections are created here because Start's makeGrid and the later listener callbacks
	/// use them.
	/// </summary>
	void Awake()
	{
		allSpriteDic = new Dictionary<string, UISprite>();
		blinkSprites = new List<UISprite>();
		
		effectMgr = GameSceneEffectManager.Instance;
		
		successEffectObjList = new List<GameObject>();
		
		GameManager.Instance.addGameManagerListener(this);
	}
	
	/// <summary>
	/// The first build uses reuse false. The dictionary is still empty, so the destroy loop in
	/// makeGrid has nothing to remove.
	/// </summary>
	void Start()
	{
		makeGrid();	
	}
	
	void OnDestroy()
	{
		GameManager.Instance.removeGameManagerListener(this);
	}
	
	public void ResetGrid()
	{
		// Rebuilds in reuse mode, so existing sprites are updated and faded in rather than
		// destroyed and recreated.
		SoundManager.playGameSceneSound(EGameSceneSound.AmoebaTileChange);
		makeGrid(true);
	}
	
	private void makeGrid(bool reuse = false)
	{
		// A full build destroys and forgets every sprite. Without this, makeSprite's
		// Dictionary.Add would throw on the keys that already exist.
		if(false == reuse)
		{
			foreach(UISprite _spr in allSpriteDic.Values)
			{
				Destroy(_spr.gameObject);
			}
			allSpriteDic.Clear();
		}
		
		maxRow = GameManager.mapData.getRow();
		maxCol = GameManager.mapData.getCol();
		
		tileSize = GameManager.Instance.GetTileSize();
		
		spriteSize = tileSize;
		
		atlas = AtlasLoader.Loader.atlas;
		
		// With a margin of 1, both loops run from -1 up to and including maxCol or maxRow. For
		// example, maxRow 9 gives rows -1 to 9, so border sprites also surround tiles on the
		// outermost rows and columns.
		const int marginSize = 1;
			

		string spriteName;
		
		for(int _col = -marginSize; _col < maxCol + marginSize; _col++)
		{
			for(int _row = -marginSize; _row < maxRow + marginSize; _row++)
			{
				if( Utility.IsTileExist(_row, _col, true) )
				{
					// Cells whose row and column have the same parity get grid_bg_2 and the others
					// get grid_bg, which forms the checkerboard.
					if(_row % 2 == 0)
					{
						if(_col % 2 == 1)
						{
							makeSprite(_row, _col, "grid_bg", EEdgeDirection.NoDir, 0, reuse);
						}
						else
						{
							makeSprite(_row, _col, "grid_bg_2", EEdgeDirection.NoDir, 0, reuse);
						}
					}
					else
					{
						if(_col % 2 == 1)
						{
							makeSprite(_row, _col, "grid_bg_2", EEdgeDirection.NoDir, 0, reuse);
						}
						else
						{
							makeSprite(_row, _col, "grid_bg", EEdgeDirection.NoDir, 0, reuse);
						}
					}
					// A cell that now holds a tile may still own a corner piece from an earlier
					// build; it is hidden here. Its main sprite is reused under the NoDir key.
					hideCornerSprite(_row, _col);
					continue;
				}

				UIBasicSprite.Flip flip = UIBasicSprite.Flip.Nothing;
				UIBasicSprite.Flip cornerFlip = UIBasicSprite.Flip.Nothing;
				bool addCornerSprite = false;
				string cornerSpriteName = string.Empty;

				// For this empty cell, decides the main sprite name and flip, and whether an extra
				// corner piece with its own name and flip is needed.
				spriteName = findEdgeSrcEx(_row, _col, out cornerSpriteName, out flip, out cornerFlip, out addCornerSprite);

				if(string.IsNullOrEmpty(spriteName) == false)
				{
					UISprite _sprEdge = makeSprite(_row, _col, spriteName, EEdgeDirection.NoDir, 0, reuse);
					_sprEdge.flip = flip;
				}
				else
				{
					// A cell with no border sprite still gets a NoDir entry, so later reuse passes
					// find it. On reuse, makeSprite returns early for an empty name, which leaves
					// hiding the sprite to this line.
					UISprite _sprEdge = makeSprite(_row, _col, string.Empty, EEdgeDirection.NoDir, 0, reuse);
					_sprEdge.gameObject.SetActive(false);
				}
				
				if(addCornerSprite == true)
				{
					// The corner piece is always stored under the BottomLeft key, whichever
					// diagonal it covers. Its orientation comes from cornerFlip.
					UISprite _sprCornerEdge = makeSprite(_row, _col, cornerSpriteName, EEdgeDirection.BottomLeft, 0, reuse);
					_sprCornerEdge.flip = cornerFlip;
				}
				else
				{
					hideCornerSprite(_row, _col);
				}
			}
		}
	}

	/// <summary>
	/// Only deactivates the sprite and leaves it in the dictionary. A reuse pass that later gives
	/// it a name fades it back in.
	/// </summary>
	private void hideCornerSprite(int _row, int _col)
	{
		UISprite _spr;
		if(allSpriteDic.TryGetValue(key(_row, _col, EEdgeDirection.BottomLeft), out _spr))
		{
			_spr.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Splits the tile neighbours into sides and diagonals and picks a sprite from the number of
	/// sides. Diagonals matter only when there are no sides, or when a diagonal opposite the sides
	/// needs an extra corner piece; that diagonal is recorded in _rotation.
	/// </summary>
	private string findEdgeSrcEx(int _row, int _col, out string _cornerSprite, out UIBasicSprite.Flip _flip,
	                             out UIBasicSprite.Flip _cornerFlip, out bool _addCornerSprite)
	{
		_cornerSprite = string.Empty;
		List<EEdgeDirection> _edgeDirs = new List<EEdgeDirection>();
		List<EEdgeDirection> _cornerDirs = new List<EEdgeDirection>();

		for(int _colD = -1; _colD <= 1; _colD++)
		{
			for(int _rowD = -1; _rowD <= 1; _rowD++)
			{
				if(_colD == 0 && _rowD == 0)
					continue;
				
				int _checkRow = _row + _rowD;
				int _checkCol = _col + _colD;
				// Neighbours outside [0, maxRow) × [0, maxCol) are ignored, so margin cells only
				// see neighbours inside the map.
				if(_checkRow < 0 || _checkCol < 0 ||
				   _checkRow >= maxRow || _checkCol >= maxCol)
					continue;
				
				if( Utility.IsTileExist(_checkRow, _checkCol, true) == false)
					continue;
				
				// For example, column offset +1 and row offset -1 give 6 (TopLeft), which is even
				// and so goes into the diagonal list. Column offset -1 and row offset 0 give 1
				// (Bottom), which is odd and so goes into the side list.
				int _num = (_colD + 1) * 3 + (_rowD + 1); 
				EEdgeDirection _neighbourDir = (EEdgeDirection)_num;
				if(_num % 2 == 0)
				{
					_cornerDirs.Add(_neighbourDir);
				}
				else
				{
					_edgeDirs.Add(_neighbourDir);
				}
			}
		}
		
		_cornerFlip = UIBasicSprite.Flip.Nothing;
		_addCornerSprite = false;

		EEdgeDirection _rotation = EEdgeDirection.NoDir;
		EEdgeDirection _edgeRotation = EEdgeDirection.NoDir;
		string _spriteName = string.Empty;
		UIBasicSprite.Flip _tempFlip = UIBasicSprite.Flip.Nothing;
		int _cnt = _edgeDirs.Count;
		// With four sides, the early return below skips the diagonals entirely.
		if(_cnt == 4)
		{
			_spriteName = "grid_innerbg";
		}
		else if(_cnt == 3)
		{
			// With three sides, the missing side picks between grid_u and grid_u_2 and the flip.
			if(!_edgeDirs.Contains(EEdgeDirection.Bottom))
			{
				_tempFlip = UIBasicSprite.Flip.Vertically;
				_spriteName = "grid_u";
			}
			else if(!_edgeDirs.Contains(EEdgeDirection.Left))
			{
				_spriteName = "grid_u_2";
			}
			else if(!_edgeDirs.Contains(EEdgeDirection.Right))
			{
				_tempFlip = UIBasicSprite.Flip.Horizontally;
				_spriteName = "grid_u_2";
			}
			else
			{
				_spriteName = "grid_u";
			}
		}
		else if(_cnt == 2)
		{
			// Adjacent side pairs use grid_corner flipped into place. If the diagonal opposite
			// both sides is also a tile, _rotation records it so that a corner piece is added.
			// Opposite side pairs replace the name with a straight side sprite.
			_spriteName = "grid_corner";
			if(_edgeDirs.Contains(EEdgeDirection.Bottom) && _edgeDirs.Contains(EEdgeDirection.Left))
			{
				if(_cornerDirs.Contains(EEdgeDirection.TopRight))
				{
					_rotation = EEdgeDirection.TopRight;
				}
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Bottom) && _edgeDirs.Contains(EEdgeDirection.Right))
			{
				if(_cornerDirs.Contains(EEdgeDirection.TopLeft))
				{
					_rotation = EEdgeDirection.TopLeft;
				}
				_tempFlip = UIBasicSprite.Flip.Horizontally;
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Bottom) && _edgeDirs.Contains(EEdgeDirection.Top))
			{
				_spriteName = "grid_side_horizontal";
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Left) && _edgeDirs.Contains(EEdgeDirection.Right))
			{
				_spriteName = "grid_side_vertical";
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Left) && _edgeDirs.Contains(EEdgeDirection.Top))
			{
				if(_cornerDirs.Contains(EEdgeDirection.BottomRight))
				{
					_rotation = EEdgeDirection.BottomRight;
				}
				_tempFlip = UIBasicSprite.Flip.Vertically;
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Right) && _edgeDirs.Contains(EEdgeDirection.Top))
			{
				if(_cornerDirs.Contains(EEdgeDirection.BottomLeft))
				{
					_rotation = EEdgeDirection.BottomLeft;
				}
				_tempFlip = UIBasicSprite.Flip.Both;
			}
		}
		else if(_cnt == 1)
		{
			// With one side, a straight piece is flipped toward it. The two diagonals on the far
			// side are also checked: the first one found becomes _rotation, and if both are tiles
			// the second goes into _edgeRotation.
			if(_edgeDirs.Contains(EEdgeDirection.Bottom))
			{
				_spriteName = "grid_horizontal";
				if(_cornerDirs.Contains(EEdgeDirection.TopLeft))
				{
					_rotation = EEdgeDirection.TopLeft;
					if(_cornerDirs.Contains(EEdgeDirection.TopRight))
					{
						_edgeRotation = EEdgeDirection.TopRight;
					}
				}
				else if(_cornerDirs.Contains(EEdgeDirection.TopRight))
				{
					_rotation = EEdgeDirection.TopRight;	
				}
			}				
			else if(_edgeDirs.Contains(EEdgeDirection.Left))
			{
				_spriteName = "grid_vertical";
				if(_cornerDirs.Contains(EEdgeDirection.BottomRight))
				{
					_rotation = EEdgeDirection.BottomRight;
					if(_cornerDirs.Contains(EEdgeDirection.TopRight))
					{
						_edgeRotation = EEdgeDirection.TopRight;
					}
				}
				else if(_cornerDirs.Contains(EEdgeDirection.TopRight))
				{
					_rotation = EEdgeDirection.TopRight;	
				}
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Right))
			{
				_spriteName = "grid_vertical";
				_tempFlip = UIBasicSprite.Flip.Horizontally;
				if(_cornerDirs.Contains(EEdgeDirection.BottomLeft))
				{
					_rotation = EEdgeDirection.BottomLeft;
					if(_cornerDirs.Contains(EEdgeDirection.TopLeft))
					{
						_edgeRotation = EEdgeDirection.TopLeft;
					}
				}
				else if(_cornerDirs.Contains(EEdgeDirection.TopLeft))
				{
					_rotation = EEdgeDirection.TopLeft;
				}
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Top))
			{
				_spriteName = "grid_horizontal";
				_tempFlip = UIBasicSprite.Flip.Vertically;
				if(_cornerDirs.Contains(EEdgeDirection.BottomLeft))
				{
					_rotation = EEdgeDirection.BottomLeft;
					if(_cornerDirs.Contains(EEdgeDirection.BottomRight))
					{
						_edgeRotation = EEdgeDirection.BottomRight;
					}
				}
				else if(_cornerDirs.Contains(EEdgeDirection.BottomRight))
				{
					_rotation = EEdgeDirection.BottomRight;
				}
			}
		}
		_flip = _tempFlip;
		
		// Returns early when there are sides but no extra corner piece. _cornerSprite then stays
		// empty and _addCornerSprite stays false.
		if(_cnt > 0 &&
		   _rotation == EEdgeDirection.NoDir)
		{
			return _spriteName;
		}
		
		// From here on, either no side holds a tile or a rotation corner is set. _rotation is only
		// ever set for a diagonal that is present, so an empty result means the cell has no tile
		// neighbours at all.
		_cnt = _cornerDirs.Count;
		if(_cnt == 0)
		{
			_spriteName = string.Empty;
		}
		else if(_cnt == 1 ||
		        _rotation != EEdgeDirection.NoDir)
		{
			if(_cornerDirs.Contains(EEdgeDirection.BottomLeft))
			{
				if(_rotation == EEdgeDirection.BottomLeft ||
				   _rotation == EEdgeDirection.NoDir)
				{
					_tempFlip = UIBasicSprite.Flip.Nothing;
					// _edgeRotation chooses a piece that covers two diagonals. For example, Right
					// as the only side with BottomLeft and TopLeft diagonals gives _rotation
					// BottomLeft and _edgeRotation TopLeft, so the corner is grid_edge_v with no
					// flip, next to a horizontally flipped grid_vertical.
					if(_edgeRotation == EEdgeDirection.NoDir)
					{
						_cornerSprite = "grid_edge";
					}
					else if(_edgeRotation == EEdgeDirection.TopLeft)
					{
						_cornerSprite = "grid_edge_v";
					}
					else if(_edgeRotation == EEdgeDirection.BottomRight)
					{
						_cornerSprite = "grid_edge_h";
					}
				}
			}
			if(_cornerDirs.Contains(EEdgeDirection.BottomRight))
			{
				if(_rotation == EEdgeDirection.BottomRight ||
				   _rotation == EEdgeDirection.NoDir)
				{
					_tempFlip = UIBasicSprite.Flip.Horizontally;
					if(_edgeRotation == EEdgeDirection.NoDir)
					{
						_cornerSprite = "grid_edge";
					}
					else if(_edgeRotation == EEdgeDirection.TopRight)
					{
						_cornerSprite = "grid_edge_v";
					}
				}
			}
			if(_cornerDirs.Contains(EEdgeDirection.TopLeft))
			{
				if(_rotation == EEdgeDirection.TopLeft ||
				   _rotation == EEdgeDirection.NoDir)
				{
					_tempFlip = UIBasicSprite.Flip.Vertically;
					_cornerSprite = "grid_edge";
				}
			}
			if(_cornerDirs.Contains(EEdgeDirection.TopRight))
			{
				if(_rotation == EEdgeDirection.TopRight ||
				   _rotation == EEdgeDirection.NoDir)
				{
					_tempFlip = UIBasicSprite.Flip.Both;
					_cornerSprite = "grid_edge";
				}
			}
			// Without a rotation, the lone diagonal becomes the main sprite grid_edge. Otherwise
			// the main sprite keeps the side sprite, and the corner flip and flag are returned to
			// the caller.
			if(_rotation == EEdgeDirection.NoDir)
			{
				_spriteName = "grid_edge";
			}
			else
			{
				_cornerFlip = _tempFlip;
				_addCornerSprite = true;
			}
		}
		else if(_cnt == 4)
		{
			_spriteName = "grid_edge_4";
		}
		else if(_cnt == 3)
		{
			_spriteName = "grid_edge_3";
			if(!_cornerDirs.Contains(EEdgeDirection.BottomLeft))
			{
				_tempFlip = UIBasicSprite.Flip.Horizontally;
			}
			else if(_cornerDirs.Contains(EEdgeDirection.BottomRight))
			{
				if(!_cornerDirs.Contains(EEdgeDirection.TopLeft))
				{
					_tempFlip = UIBasicSprite.Flip.Both;	
				}
				else if(!_cornerDirs.Contains(EEdgeDirection.TopRight))
				{
					_tempFlip = UIBasicSprite.Flip.Vertically;	
				}
			}	
		}		
		else if(_cnt == 2)
		{
			if(_cornerDirs.Contains(EEdgeDirection.BottomLeft) &&
			   _cornerDirs.Contains(EEdgeDirection.BottomRight))
			{
				_spriteName = "grid_edge_h";
			}
			else if(_cornerDirs.Contains(EEdgeDirection.BottomLeft) &&
			        _cornerDirs.Contains(EEdgeDirection.TopLeft))
			{
				_spriteName = "grid_edge_v";
			}
			else if(_cornerDirs.Contains(EEdgeDirection.BottomLeft) &&
			        _cornerDirs.Contains(EEdgeDirection.TopRight))
			{
				_spriteName = "grid_edge_d";
			}
			else if(_cornerDirs.Contains(EEdgeDirection.BottomRight) &&
			        _cornerDirs.Contains(EEdgeDirection.TopLeft))
			{
				_spriteName = "grid_edge_d";
				_tempFlip = UIBasicSprite.Flip.Horizontally;
			}						
			else if(_cornerDirs.Contains(EEdgeDirection.BottomRight) &&
			        _cornerDirs.Contains(EEdgeDirection.TopRight))
			{
				_spriteName = "grid_edge_v";
				_tempFlip = UIBasicSprite.Flip.Horizontally;
			}						
			else if(_cornerDirs.Contains(EEdgeDirection.TopLeft) &&
			        _cornerDirs.Contains(EEdgeDirection.TopRight))
			{
				_spriteName = "grid_edge_h";
				_tempFlip = UIBasicSprite.Flip.Vertically;
			}						
		}
		// When a corner piece was added, _flip keeps the side flip set earlier, because _tempFlip
		// has already gone into _cornerFlip.
		if(_rotation == EEdgeDirection.NoDir)
		{
			_flip = _tempFlip;	
		}

		return _spriteName;
	}
	
	/// <summary>
	/// Uses the same neighbour classification and sprite choice as findEdgeSrcEx, with two
	/// differences. A cell with one side never checks diagonals, so it always returns early. It
	/// also returns no corner sprite name, only the corner flip and the flag.
	/// </summary>
	private string findEdgeSrc(int _row, int _col, out UIBasicSprite.Flip _flip,
	                           out UIBasicSprite.Flip _cornerFlip, out bool _addCornerSprite)
	{
		List<EEdgeDirection> _edgeDirs = new List<EEdgeDirection>();
		List<EEdgeDirection> _cornerDirs = new List<EEdgeDirection>();
		
		for(int _colD = -1; _colD <= 1; _colD++)
		{
			for(int _rowD = -1; _rowD <= 1; _rowD++)
			{
				if(_colD == 0 && _rowD == 0)
					continue;
				
				int _checkRow = _row + _rowD;
				int _checkCol = _col + _colD;
				if(_checkRow < 0 || _checkCol < 0 ||
				   _checkRow >= maxRow || _checkCol >= maxCol)
					continue;
				
				if( Utility.IsTileExist(_checkRow, _checkCol, true) == false)
					continue;
				
				int _num = (_colD + 1) * 3 + (_rowD + 1); 
				EEdgeDirection _neighbourDir = (EEdgeDirection)_num;
				if(_num % 2 == 0)
				{
					_cornerDirs.Add(_neighbourDir);
				}
				else
				{
					_edgeDirs.Add(_neighbourDir);
				}
			}
		}
		
		_cornerFlip = UIBasicSprite.Flip.Nothing;
		_addCornerSprite = false;

		EEdgeDirection _rotation = EEdgeDirection.NoDir;
		string _spriteName = string.Empty;
		UIBasicSprite.Flip _tempFlip = UIBasicSprite.Flip.Nothing;
		int _cnt = _edgeDirs.Count;
		if(_cnt == 4)
		{
			_spriteName = "grid_innerbg";
		}
		else if(_cnt == 3)
		{
			if(!_edgeDirs.Contains(EEdgeDirection.Bottom))
			{
				_tempFlip = UIBasicSprite.Flip.Vertically;
				_spriteName = "grid_u";
			}
			else if(!_edgeDirs.Contains(EEdgeDirection.Left))
			{
				_spriteName = "grid_u_2";
			}
			else if(!_edgeDirs.Contains(EEdgeDirection.Right))
			{
				_tempFlip = UIBasicSprite.Flip.Horizontally;
				_spriteName = "grid_u_2";
			}
			else
			{
				_spriteName = "grid_u";
			}
		}
		else if(_cnt == 2)
		{
			_spriteName = "grid_corner";
			if(_edgeDirs.Contains(EEdgeDirection.Bottom) && _edgeDirs.Contains(EEdgeDirection.Left))
			{
				if(_cornerDirs.Contains(EEdgeDirection.TopRight))
				{
					_rotation = EEdgeDirection.TopRight;
				}
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Bottom) && _edgeDirs.Contains(EEdgeDirection.Right))
			{
				if(_cornerDirs.Contains(EEdgeDirection.TopLeft))
				{
					_rotation = EEdgeDirection.TopLeft;
				}
				_tempFlip = UIBasicSprite.Flip.Horizontally;
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Bottom) && _edgeDirs.Contains(EEdgeDirection.Top))
			{
				_spriteName = "grid_side_horizontal";
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Left) && _edgeDirs.Contains(EEdgeDirection.Right))
			{
				_spriteName = "grid_side_vertical";
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Left) && _edgeDirs.Contains(EEdgeDirection.Top))
			{
				if(_cornerDirs.Contains(EEdgeDirection.BottomRight))
				{
					_rotation = EEdgeDirection.BottomRight;
				}
				_tempFlip = UIBasicSprite.Flip.Vertically;
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Right) && _edgeDirs.Contains(EEdgeDirection.Top))
			{
				if(_cornerDirs.Contains(EEdgeDirection.BottomLeft))
				{
					_rotation = EEdgeDirection.BottomLeft;
				}
				_tempFlip = UIBasicSprite.Flip.Both;
			}
		}
		else if(_cnt == 1)
		{
			if(_edgeDirs.Contains(EEdgeDirection.Bottom))
			{
				_spriteName = "grid_horizontal";
			}				
			else if(_edgeDirs.Contains(EEdgeDirection.Left))
			{
				_spriteName = "grid_vertical";
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Right))
			{
				_spriteName = "grid_vertical";
				_tempFlip = UIBasicSprite.Flip.Horizontally;
			}
			else if(_edgeDirs.Contains(EEdgeDirection.Top))
			{
				_spriteName = "grid_horizontal";
				_tempFlip = UIBasicSprite.Flip.Vertically;
			}
		}
		_flip = _tempFlip;
		
		if(_cnt > 0 &&
		   _rotation == EEdgeDirection.NoDir)
		{
			return _spriteName;
		}
		
		_cnt = _cornerDirs.Count;
		if(_cnt == 0)
		{
			_spriteName = string.Empty;
		}
		else if(_cnt == 1 ||
		        _rotation != EEdgeDirection.NoDir)
		{
			if(_cornerDirs.Contains(EEdgeDirection.BottomLeft))
			{
				if(_rotation == EEdgeDirection.BottomLeft ||
				   _rotation == EEdgeDirection.NoDir)
				{
					_tempFlip = UIBasicSprite.Flip.Nothing;
				}
			}
			if(_cornerDirs.Contains(EEdgeDirection.BottomRight))
			{
				if(_rotation == EEdgeDirection.BottomRight ||
				   _rotation == EEdgeDirection.NoDir)
				{
					_tempFlip = UIBasicSprite.Flip.Horizontally;
				}
			}
			if(_cornerDirs.Contains(EEdgeDirection.TopLeft))
			{
				if(_rotation == EEdgeDirection.TopLeft ||
				   _rotation == EEdgeDirection.NoDir)
				{
					_tempFlip = UIBasicSprite.Flip.Vertically;
				}
			}
			if(_cornerDirs.Contains(EEdgeDirection.TopRight))
			{
				if(_rotation == EEdgeDirection.TopRight ||
				   _rotation == EEdgeDirection.NoDir)
				{
					_tempFlip = UIBasicSprite.Flip.Both;
				}
			}
			if(_rotation == EEdgeDirection.NoDir)
			{
				_spriteName = "grid_edge";
			}
			else
			{
				_cornerFlip = _tempFlip;
				_addCornerSprite = true;
			}
		}
		else if(_cnt == 4)
		{
			_spriteName = "grid_edge_4";
		}
		else if(_cnt == 3)
		{
			_spriteName = "grid_edge_3";
			if(!_cornerDirs.Contains(EEdgeDirection.BottomLeft))
			{
				_tempFlip = UIBasicSprite.Flip.Horizontally;
			}
			else if(_cornerDirs.Contains(EEdgeDirection.BottomRight))
			{
				if(!_cornerDirs.Contains(EEdgeDirection.TopLeft))
				{
					_tempFlip = UIBasicSprite.Flip.Both;	
				}
				else if(!_cornerDirs.Contains(EEdgeDirection.TopRight))
				{
					_tempFlip = UIBasicSprite.Flip.Vertically;	
				}
			}					
		}		
		else if(_cnt == 2)
		{
			if(_cornerDirs.Contains(EEdgeDirection.BottomLeft) &&
			   _cornerDirs.Contains(EEdgeDirection.BottomRight))
			{
				_spriteName = "grid_edge_h";
			}
			else if(_cornerDirs.Contains(EEdgeDirection.BottomLeft) &&
			        _cornerDirs.Contains(EEdgeDirection.TopLeft))
			{
				_spriteName = "grid_edge_v";
			}
			else if(_cornerDirs.Contains(EEdgeDirection.BottomLeft) &&
			        _cornerDirs.Contains(EEdgeDirection.TopRight))
			{
				_spriteName = "grid_edge_d";
			}
			else if(_cornerDirs.Contains(EEdgeDirection.BottomRight) &&
			        _cornerDirs.Contains(EEdgeDirection.TopLeft))
			{
				_spriteName = "grid_edge_d";
				_tempFlip = UIBasicSprite.Flip.Horizontally;
			}						
			else if(_cornerDirs.Contains(EEdgeDirection.BottomRight) &&
			        _cornerDirs.Contains(EEdgeDirection.TopRight))
			{
				_spriteName = "grid_edge_v";
				_tempFlip = UIBasicSprite.Flip.Horizontally;
			}						
			else if(_cornerDirs.Contains(EEdgeDirection.TopLeft) &&
			        _cornerDirs.Contains(EEdgeDirection.TopRight))
			{
				_spriteName = "grid_edge_h";
				_tempFlip = UIBasicSprite.Flip.Vertically;
			}						
		}
		if(_rotation == EEdgeDirection.NoDir)
		{
			_flip = _tempFlip;	
		}
		
		return _spriteName;
	}
	
	private UISprite makeSprite(int _row, int _col, string _name, EEdgeDirection _dir, int _depth, bool reuse)
	{
		Vector3 _sprSize = spriteSize;
		float alpha = 1.0f;
		
		UISprite _spr = null;
		// In reuse mode, an existing entry is updated in place and a missing one is created. A
		// missing entry occurs, for example, when the map has grown since the last build.
		if(reuse)
		{
			if(allSpriteDic.ContainsKey( key(_row, _col, _dir) ))
			{
				_spr = allSpriteDic[ key(_row, _col, _dir) ];
				var isSpriteNamechanged = false;
				if(_spr.spriteName.Equals(_name) == false)
				{
					isSpriteNamechanged = true;
				}
				_spr.spriteName = _name;
				_spr.alpha = alpha;

				// Returns before positioning, so the sprite keeps its old position and active
				// state.
				if(string.IsNullOrEmpty(_name))
					return _spr;

				// Fades in any sprite that was hidden or has changed its name, rather than making
				// it appear at once.
				if(!_spr.gameObject.activeSelf || isSpriteNamechanged)
				{
					_spr.alpha = 0;
					_spr.gameObject.SetActive(true);
					TweenAlpha _tween = TweenAlpha.Begin(_spr.gameObject, 0.1f, 1);
					_tween.eventReceiver = gameObject;
					_tween.steeperCurves = true;
					_tween.method = UITweener.Method.EaseIn;
					// The integer Random.Range excludes its upper bound and returns 0 to 4, so the
					// delay is 0 to 0.04 seconds, which staggers neighbouring cells.
					_tween.delay = 0.01f * UnityEngine.Random.Range(0, 5);
					
					// Hides the tile on this cell while its background fades in. The tile and a
					// 0.2 second delay are passed to Invoke so that OnBackgroundAppearEnded can
					// show the tile again.
					var tile = TileManager.Instance.getTile(_row, _col);
					if(tile != null)
					{
						tile.gameObject.SetActive(false);
						this.Invoke("OnBackgroundAppearEnded", tile, 0.2f);
					}
				}
			}
			else
			{
				_spr = NGUITools.AddSprite(tileBoard, atlas, _name);
				allSpriteDic.Add(key(_row, _col, _dir), _spr);
				// The tile size is cut to an integer and then 1 is added. For example, 78.6
				// becomes 79.
				_spr.width = (int)_sprSize.x + 1;
				_spr.height = (int)_sprSize.y + 1;
				_spr.alpha = alpha;
			}
		}
		else
		{
			_spr = NGUITools.AddSprite(tileBoard, atlas, _name);
			allSpriteDic.Add(key(_row, _col, _dir), _spr);
			_spr.width = (int)_sprSize.x + 1;
			_spr.height = (int)_sprSize.y + 1;
			_spr.alpha = alpha;
		}
		
		// Every path except an empty-name reuse repositions the sprite and sets depth 0 and the
		// Sliced type. A main sprite and a corner piece on the same cell share one object name.
		Vector3 _pos = Utility.PositionWithRowNCol(_row, _col);
		
		_spr.transform.localPosition = _pos;
		_spr.depth = _depth;
		_spr.type = UIBasicSprite.Type.Sliced;
		
		_spr.gameObject.name = "GRID_" + _row.ToString() + "," + _col.ToString();

		return _spr;
	}

	private void OnBackgroundAppearEnded(object obj)
	{
		Tile tile = (Tile)obj;
		// This check also catches a Tile destroyed during the wait, because Unity's null
		// comparison treats destroyed objects as null.
		if(tile != null)
		{
			tile.gameObject.SetActive(true);
		}
	}

	public void setIsAimed(int _row, int _col, Vector3 _origin, bool _value)
	{
		// The indexer throws KeyNotFoundException for a cell with no NoDir entry. A selected cell
		// gets alpha 1 and any other gets 0.4.
		UISprite _spr = allSpriteDic[key(_row, _col, EEdgeDirection.NoDir)];
		if(_spr != null)
		{
			if(_value)
			{
				_spr.alpha = 1.0f;
			}
			else
			{
				_spr.alpha = 0.4f;
			}
		}
		
	}
	
	public void resetAimed()
	{
		// Covers hidden sprites too. Only alpha changes; active states stay as they are.
		foreach(UISprite _spr in allSpriteDic.Values)
		{
			_spr.alpha = 1.0f;
		}
	}
	
	/// <summary>
	/// Holds the effects spawned by gameSucceeded until gameEnd sends them away.
	/// </summary>
	private List<GameObject> successEffectObjList;
	
	private GameSceneEffectManager effectMgr;
	
	/// <summary>
	/// Spawns a looping ending effect for each stored sprite that sits on a cell without a tile and
	/// has a non-empty name. A cell with both a main sprite and a corner piece gets two effects.
	/// </summary>
	public void gameSucceeded()
	{
		foreach(string _key in allSpriteDic.Keys)
		{
			// -5 is the starting value, and any parsed row or column of -5 or lower is skipped.
			int _r = -5;
			int _c = -5;
			EEdgeDirection _d = EEdgeDirection.NoDir;
			findValueInKey(_key, out _r, out _c, out _d);
			if(_r <= -5 ||
			   _c <= -5)
				continue;
			
			// 타일이 아닌 테두리 스프라이트중에 그려지지 않은 것들에 대한 이펙트를 만듬.
			if(!Utility.IsTileExist(_r, _c, true) &&
			   !string.IsNullOrEmpty(allSpriteDic[_key].spriteName))
			{
				Vector3 _pos = Utility.PositionWithRowNCol(_r, _c);
				// Each effect is offset randomly by up to ±15 horizontally and ±18 vertically
				// around the cell position.
				_pos.x += UnityEngine.Random.Range(-15f,15f);
				_pos.y += UnityEngine.Random.Range(-18f,18f);
				GameObject _effect = effectMgr.makeEffectObj(effectMgr.objGameEnding, _pos,
				                                          effectMgr.gameObject, false, false);
				SceneEffectManager.setObjectLoop(_effect, true);
				successEffectObjList.Add(_effect);
			}
		}
	}
	
	public void gameEnd()
	{
		if(successEffectObjList.Count <= 0)
			return;
		
		// Each effect's end point scales its position away from the origin until both coordinates
		// reach at least this limit. For example, (100, 50) with a limit of (1000, 800) gives
		// scales 10 and 16; the larger one gives (1600, 800).
		Vector2 endPosLimit = Utility.WindowSize + new Vector2(50,50) * Utility.WindowScaleFactor;
		Vector3 _endPos;
		foreach(var _obj in successEffectObjList)
		{
			_endPos = _obj.transform.localPosition;
			// A zero coordinate gives a scale of 0, so the other axis's scale is used. If both
			// coordinates are zero, the effect goes to endPosLimit itself.
			float _targetScale1 = _endPos.x == 0f ? 0f : endPosLimit.x / Mathf.Abs(_endPos.x);
			float _targetScale2 = _endPos.y == 0f ? 0f : endPosLimit.y / Mathf.Abs(_endPos.y);
			if(_targetScale1 > _targetScale2)
			{
				_endPos *= _targetScale1;
			}
			else if(_targetScale1 <= _targetScale2)
			{
				if(_targetScale2 != 0f)
				{
					_endPos *= _targetScale2;
				}
				else
				{
					_endPos = endPosLimit;
				}
			}
			TweenPosition _tween = TweenPosition.Begin(_obj, 0.5f, _endPos);
			_tween.method = UITweener.Method.EaseIn;
			_tween.steeperCurves = true;
			// callWhenFinished takes a method name. Taking it from a delegate keeps it in step
			// with bgMakerEndingEffectMoveEnded, which this gameObject receives and which destroys
			// the effect.
			_tween.callWhenFinished = (new Action<TweenPosition>(bgMakerEndingEffectMoveEnded)).Method.Name;
			_tween.eventReceiver = gameObject;
		}
		
		// The list is cleared at once while the tweens keep running and each effect destroys
		// itself. A second call therefore returns early.
		successEffectObjList.Clear();
	}
	
	void bgMakerEndingEffectMoveEnded(TweenPosition _move)
	{
		Destroy(_move.gameObject);
	}
	
	#region IGameManager member

	/// <summary>
	/// Empty callback. Of the listener callbacks here, only goalSucceeded does any work.
	/// </summary>
	public void timeTicked(int _second)
	{	
	}
	
	public void addScore(int _addedScore, int _currentScore)
	{
	}
	
	public void addCount(int _addedCount, int _currentCount)
	{
	}
	
	public void phaseCountAdded(int _addedPhaseCount, int _currentPhaseCount, ETileType _explosiveType)
	{
	}
	
	public void treasureCountChanged(int _treasureCount)
	{
	}
	
	public void bombShootCountChanged(int _delta, int _bombCount)
	{
	}
	
	public void marbleCountChanged(int _delta, int _marbleCount, int _marbleID)
	{
	}
	
	public void shadowCountChanged(int _delta, int _alienCount)
	{
	}
	
	public void blockCountChanged(int _delta, int _blockCount)
	{
	}
	
	public void dwarfCountChanged(int _delta, int _dwarfCount, int _reqDwarfCount)
	{
	}
	
	public void blockThrown(int _delta, int _thrownBlockCount)
	{
	}
	
	public void stockMoneyChanged(int _delta, int _stockMoney)
	{
	}
	
	public void endGame(int _finalScore, int _finalMoveCount, bool _isSuccess)
	{
	}
	
	public void goalSucceeded(EGameSuccessType _successType)
	{
		// Only these two goal types spawn the success effects on the border.
		if(_successType == EGameSuccessType.CollectSomething ||
		   _successType == EGameSuccessType.MakeExplosiveBomb)
		{
			gameSucceeded();	
		}
	}
	
	public void tileMoveEnded()
	{
	}
	
	public void itemAction(EItemType _type, EItemStatus _status)
	{
	}

	public void endMoveAction()
	{
	}

	public void addTimbombCountdown(int _addedCount)
	{
	}

	public void missionCountChanged(int _curTotalMissionCount, int _maxTotalMissionCount, GameMissionChecker _checker)
	{
	}

	public void mirrorCountChanged(int _currentMirrorCount, int _maxMirrorCount)
	{
	}

	public void eachTileMoveEnded(bool isSwitch)
	{		
	}

	#endregion
}
