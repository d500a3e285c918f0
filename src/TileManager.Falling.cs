/*
 * Runs gravity refill for the tile board. moveTilesDown scans every cell, starting from the end
 * that gravity pushes toward. Each existing tile drops straight, or slides diagonally when the
 * cells above cannot refill. Tiles can also be pulled through a portal pair, or new tiles are
 * spawned just off the board (reusing pooled tiles first) and chained down behind the moved ones.
 * Position state lives in tileTable, keyed by makeHashKey. xGravityValue/yGravityValue give the
 * step direction, and min/max row and column lists bound each line. moveTile rewrites tileTable as
 * soon as a tile moves, so later lookups in the same scan see the new layout. The rest spawns
 * marbles, writes debug dumps and picks matchable tiles.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class TileManager : MonoBehaviour, IGameManager, IUserDataManager {
	/// <summary>
	/// Visits maxRow*maxCol cells, starting at the corner gravity moves toward, and returns true if
	/// any tile was moved or spawned. Each visited cell first lets a tile that can fall start its
	/// chain. If the cell is still empty, it is fed either from off-board or through a portal.
	/// </summary>
	private bool moveTilesDown () {
		int startRow = (xGravityValue <= 0) ? 0 : maxRow - 1;
		int startCol = (yGravityValue <= 0) ? 0 : maxCol - 1;

		int totalCount = maxRow * maxCol;
		bool wasMoved = false;

		for (int i = 0; i < totalCount; ++i) {
			Tile t = tileCanMoveDown (startRow, startCol);

			if (t != null && !t.isMoving) {
				if (moveTileDownRecursive (t, false)) {
					wasMoved = true;
				}
			}

			// The one-argument isEmpty treats Empty-status cells as not empty, so only real holes
			// on playable cells are refilled here.
			if (isEmpty (startRow, startCol)) {
				if (!lineFilled (startRow, startCol, gravityMovingDirection, false)) {
					int keyValue = portalIDThere (startRow, startCol);
					// Spawn from the edge only when no portal feeds this cell and nothing upstream
					// could fall into it; otherwise try the portal path.
					if (keyValue <= 0 && tileCanMoveDownInUpperArea (startRow, startCol, gravityMovingDirection) == null) {
						if (moveTileWithMaking (startRow, startCol)) {
							wasMoved = true;
						}
					} else if (portalObjectDic != null && portalObjectDic.Count > 0) {
						Tile temp = findInPortalTile (startRow, startCol);
						Tile upper = null;

						if (temp != null) {
							CGLog.Normal ("I'LL MOVE OUT " + temp.getRow () + ", " + temp.getCol ());
							upper = findUpperTile (temp.getRow (), temp.getCol (), xGravityValue, yGravityValue);
							string tempHashKey = makeHashKey (temp.getRow (), temp.getCol ());
							// The portal tile's old key is dropped first. It is then placed one
							// step upstream of the target cell, so that moveTile's single gravity
							// step lands it exactly on the cell. isSwitch is true because that
							// intermediate key was never in tileTable.
							tileTable.Remove (tempHashKey);

							temp.SetTilePosition (startRow - xGravityValue, startCol - yGravityValue, false);
							moveTile (temp, xGravityValue, yGravityValue, true, true);
							PortalObject tempPo = portalObjectDic [makeHashKey (startRow, startCol)];
							if (tempPo != null) {
								tempPo.playPortalAnimation ();
							}
						}

						printTileStatus ("PORTAL JUMP : " + startRow.ToString () + ", " + startCol.ToString ());

						// The tile that stood behind the portal exit now falls into the hole it
						// left, continuing the chain on the exit side.
						if (upper != null) {
							if (!upper.isMoving) {
								if (moveTileDownRecursive (upper, false)) {
									wasMoved = true;
								}
							}
						}

						printTileStatus ("RECURSIVE PORTAL DOWN");
					}
				}
			}

			// Steps to the next cell, wrapping one line against gravity. Example with
			// xGravityValue 1, yGravityValue 0 and a 9x9 board: (8,0),(8,1)…(8,8), then the column
			// wraps to 0 and the row goes to 7, so rows are processed from 8 back to 0.
			startRow += Mathf.Abs (yGravityValue);
			if (startRow >= maxRow) {
				startRow -= maxRow;
				startCol -= yGravityValue;
			}
			startCol += Mathf.Abs (xGravityValue);
			if (startCol >= maxCol) {
				startRow -= xGravityValue;
				startCol -= maxCol;
			}
		}

		printTileStatus ("moveTilesDown : " + wasMoved.ToString () + " / " + tileTable.Values.Count.ToString ());

		return wasMoved;
	}

	/// <summary>
	/// Moves _t one target at a time, then hands off to the tile that should follow into the
	/// vacated cell, or to a freshly spawned tile. It stops after 20 steps, when the current tile
	/// is already animating, or when no follower exists. Returns true if at least one move was
	/// issued.
	/// </summary>
	private bool moveTileDownRecursive (Tile _t, bool _isNewTile) {
		bool isMoved = false;
		Tile current = _t;

		int offsetTileCount = 2;
		// New tiles start two cells further off-board, and every tile spawned inside the chain
		// adds two more. This keeps successive spawns from sharing a position.
		int offsetCnt = _isNewTile ? offsetTileCount : 0;
		// -100 means "not set yet". On the first move it becomes that move's destination
		// coordinate along gravity, and every later tile's animation distance is measured against
		// it.
		int topValue = -100;

		for (int limit = 0; limit < 20; ++limit) {
			if (current.isMoving) {
				isMoved = true;
				break;
			}

			int row = current.getRow ();
			int col = current.getCol ();
			Vector2 rowNcol = findNextMoveRowNcol (current);
			int nextRow = (int)rowNcol.x;
			int nextCol = (int)rowNcol.y;

			// findNextMoveRowNcol returns (-1000,-1000) when there is no valid target.
			if (nextRow < maxRow * -1 && nextCol < maxCol * -1) {
				break;
			}

			int xDelta = nextRow - row;
			int yDelta = nextCol - col;

			// A diagonal slide is abandoned when some tile upstream of the target can still fall
			// straight into it.
			if (hasBlockCanDownInThere (nextRow, nextCol)) {
				if (xDelta * yDelta != 0) {
					break;
				}
			}

			if (topValue == -100) {
				topValue = (gravityMovingDirection != EMovingDirection.Vertical) ? nextRow : nextCol;
			}

			bool useLinearMove = ((xDelta * yDelta == 0) ? false : true);

			moveTile (current, xDelta, yDelta, false, useLinearMove, topValue);
			isMoved = true;

			// When the move is a single step, the start and end of the scanned range coincide and
			// this returns true. So the chain only continues past this point after a multi-cell
			// move across at least one cell whose status is not Empty.
			if (isOnlyPassedArea (row, col, nextRow, nextCol)) {
				break;
			}

			// Prefer a tile next to or above the vacated cell, and fall back to the nearest tile
			// further upstream in the same line.
			Tile upperTile = findUpperTile (row, col, xDelta, yDelta);
			if (upperTile == null) {
				upperTile = findEmptyUpperTile (row, col);
			}

			printTileStatus (row.ToString () + "," + col.ToString () + " moved to " + nextRow.ToString () + "," + nextCol.ToString ());

			if (upperTile != null) {
				current = upperTile;
			} else {
				// With no follower, stop when the destination already sits on the last line on the
				// side tiles come from.
				if (nextCol >= maxCol - 1 && yGravityValue < 0) {
					break;
				}
				if (nextCol <= 0 && yGravityValue > 0) {
					break;
				}
				if (nextRow >= maxRow - 1 && xGravityValue < 0) {
					break;
				}
				if (nextRow <= 0 && xGravityValue > 0) {
					break;
				}
				bool makingNew = false;
				int nextGravityRow = (xGravityValue >= 0) ? -1 : maxRow;
				int nextGravityCol = (yGravityValue >= 0) ? -1 : maxCol;

				// Spawning is considered only when the vacated line is not full; cells that hold
				// no tile because their status is not Default are ignored by this check.
				if (!lineFilled (row, col, gravityMovingDirection, true)) {
					makingNew = true;
				}

				int tempDirection = (gravityMovingDirection != EMovingDirection.Vertical) ? row : col;
				int tempValue = tempDirection;

				if (makingNew) {
					// Walks from the vacated cell toward the spawn edge. Any cell that cannot take
					// a new tile cancels spawning. Leaving the board or the line's playable span
					// stops the walk but keeps makingNew as it is.
					while (makingNew) {
						int tempRow = (gravityMovingDirection != EMovingDirection.Horizontal) ? row : tempValue;
						int tempCol = (gravityMovingDirection != EMovingDirection.Vertical) ? col : tempValue;

						if (tempRow > maxRow || tempRow < -1) {
							break;
						}
						if (tempCol > maxCol || tempCol < -1) {
							break;
						}

						if (tempRow >= 0 && tempRow < maxRow && tempCol >= 0 && tempCol < maxCol) {
							if (tempRow > maxRowList [tempCol] + 1 || tempRow < minRowList [tempCol] - 1) {
								break;
							}
							if (tempCol > maxColList [tempRow] + 1 || tempCol < minColList [tempRow] - 1) {
								break;
							}
						} else {
							break;
						}

						if (!canMakeNewTileUpper (tempRow, tempCol)) {
							makingNew = false;
						}

						tempValue -= xGravityValue + yGravityValue;
					}
				}

				// Off-board spawn coordinate. For example, with xGravityValue 1 and offsetCnt 0, x
				// = -1; the next spawn in the same chain uses offsetCnt 2, giving x = -3.
				if (makingNew) {
					int x = row;
					if (xGravityValue < 0) {
						x = nextGravityRow + offsetCnt;
					}
					if (xGravityValue > 0) {
						x = offsetCnt * -1 + nextGravityRow;
					}

					int y = col;
					if (yGravityValue < 0) {
						y = nextGravityCol + offsetCnt;
					}
					if (yGravityValue > 0) {
						y = offsetCnt * -1 + nextGravityRow;
					}

					printTileStatus ("MAKE TILE RECURSIVE AT " + x.ToString () + ", " + y.ToString ());
					Tile newbie = makeNewTileWhileMoving (x, y, true);
					// A null from makeNewTileWhileMoving (target blocked or key taken) ends the
					// chain.
					if (newbie == null) {
						break;
					}
					current = newbie;
					offsetCnt += offsetTileCount;
				}
			}
		}

		return isMoved;
	}

	/// <summary>
	/// Returns the cell _t should move to, or (-1000,-1000). Lateral offsets are tried in the order
	/// 0, +1, -1. The straight case slides as far as possible; a diagonal is taken only when the
	/// column above the diagonal cell cannot be refilled from the edge.
	/// </summary>
	private Vector2 findNextMoveRowNcol (Tile _t) {
		Vector2 returnValue = new Vector2 (-1000, -1000);

		if (_t == null) {
			return returnValue;
		}

		for (int i = 0; i < 3; ++i) {
			int value = (i <= 1) ? i : -1;
			int row = _t.getRow ();
			int col = _t.getCol ();
			int tempRow = (gravityMovingDirection != EMovingDirection.Horizontal) ? row + value : row + xGravityValue;
			int tempCol = (gravityMovingDirection != EMovingDirection.Vertical) ? col + value : col + yGravityValue;

			int keyValue = portalIDThere (tempRow, tempCol);
			// A portal on any candidate ends the search with the sentinel, so tiles never move
			// onto a portal cell here.
			if (keyValue > 0) {
				break;
			}

			if (isEmpty (tempRow, tempCol, false)) {
				if (value == 0) {
					// Keeps stepping with gravity while the next cell is free and not a portal. A
					// BLOCK-type tile also stops on a cell that has a basket sprite.
					for (int limit = 0; limit < 20; ++limit) {
						int nextRow = tempRow + xGravityValue;
						int nextCol = tempCol + yGravityValue;

						if (!isEmpty (nextRow, nextCol, false)) {
							break;
						}
						if (portalIDThere (nextRow, nextCol) > 0) {
							break;
						}

						string nextTileKey = makeHashKey (tempRow, tempCol);
						if (_t.getTileType () == ETileType.BLOCK && basketSpriteDic.ContainsKey (nextTileKey)) {
							break;
						}
						tempRow += xGravityValue;
						tempCol += yGravityValue;
					}

					// Backs off Empty-status cells so the tile ends on a cell that can hold it.
					for (int limit = 0; limit < 20; ++limit) {
						if (tileStatus (tempRow, tempCol) == ETileStatus.Empty) {
							tempRow -= xGravityValue;
							tempCol -= yGravityValue;
						} else {
							break;
						}
					}

					// Landing on the tile's own line position means no progress, so the target
					// becomes the sentinel.
					if (_t.getRow () == tempRow && gravityMovingDirection == EMovingDirection.Horizontal
					    || _t.getCol () == tempCol && gravityMovingDirection == EMovingDirection.Vertical) {
						tempRow = -1000;
						tempCol = -1000;
					}

				} else {
					int upperRow = tempRow - xGravityValue;
					int upperCol = tempCol - yGravityValue;

					// A tile directly upstream of the diagonal cell will fill it, so the diagonal
					// is skipped.
					if (tileCanMoveDown (upperRow, upperCol) != null) {
						continue;
					} else {
						bool ableToFill = true;
						int temp = -1;
						if (xGravityValue < 0) {
							temp = maxRow;
						}
						if (yGravityValue < 0) {
							temp = maxCol;
						}

						int varDirection = (gravityMovingDirection != EMovingDirection.Vertical) ? upperRow : upperCol;
						int varTileTypeValue = varDirection;

						// Looks for a Blocked (or lower-ordered) status upstream. If none is
						// found, the column can be fed from the edge and the diagonal is skipped.
						while (varTileTypeValue != temp) {
							if (varDirection * (xGravityValue + yGravityValue) <= temp * (xGravityValue + yGravityValue)) {
								break;
							}

							int searchRow = (gravityMovingDirection != EMovingDirection.Horizontal) ? upperRow : varTileTypeValue;
							int searchCol = (gravityMovingDirection != EMovingDirection.Vertical) ? upperCol : varTileTypeValue;

							if (tileStatus (searchRow, searchCol) <= ETileStatus.Blocked) {
								ableToFill = false;
								break;
							}
							varTileTypeValue -= xGravityValue + yGravityValue;
						}

						if (ableToFill) {
							continue;
						}
					}
				}

				// Only Default-status cells that differ from the tile's current cell are accepted.
				if (tileStatus (tempRow, tempCol) == ETileStatus.Default) {
					if (tempRow != _t.getRow () || tempCol != _t.getCol ()) {
						returnValue.x = tempRow;
						returnValue.y = tempCol;
						break;
					}
				}
			}
		}

		return returnValue;
	}

	/// <summary>
	/// True only for in-bounds cells whose status is Empty; tiles may pass through them but not
	/// stop there.
	/// </summary>
	private bool isPassedArea (int _row, int _col) {
		if (_row < 0 || _row >= maxRow || _col < 0 || _col >= maxCol) {
			return false;
		}

		if (tileStatus (_row, _col) == ETileStatus.Empty) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns 0 on non-portal stages, off-board, or on negative statuses; otherwise the raw
	/// portalTable value, where a positive id marks a cell fed by a portal.
	/// </summary>
	private int portalIDThere (int _row, int _col) {
		if (GameManager.mapData.isPortalStage == false) {
			return 0;
		}
		if (_row < 0) {
			return 0;
		}
		if (_row >= maxRow) {
			return 0;
		}
		if (_col < 0) {
			return 0;
		}
		if (_col >= maxCol) {
			return 0;
		}
		if ((int)tileStatus (_row, _col) < 0) {
			return 0;
		}
		return portalTable [_row, _col];
	}

	/// <summary>
	/// Finds a non-moving tile one step upstream of the vacated cell that can follow into it.
	/// Offsets are tried in wrapped order; with xGravity set and yDelta 0 the order is 0, 1, -1,
	/// and with yDelta -1 it is 1, -1, 0.
	/// </summary>
	private Tile findUpperTile (int _row, int _col, int _xDelta, int _yDelta) {
		int startValue = 0;
		if (xGravityValue != 0 && _yDelta != 0) {
			startValue = _yDelta * -1;
		}
		if (yGravityValue != 0 && _xDelta != 0) {
			startValue = _xDelta * -1;
		}

		Tile upper = null;
		for (int i = startValue; i < startValue + 3; ++i) {
			int diff = i;
			if (diff > 1) {
				diff -= 3;
			}

			int findRow = (yGravityValue == 0) ? _row - xGravityValue : _row + diff;
			int findCol = (xGravityValue == 0) ? _col - yGravityValue : _col + diff;

			upper = tileCanMoveDown (findRow, findCol);
			if (upper != null) {
				int xD = (yGravityValue == 0) ? findRow - diff : findRow;
				int yD = (xGravityValue == 0) ? findCol - diff : findCol;

				// The straight candidate is always accepted. Diagonal candidates also need
				// nextMoveTileExists to report an occupied, non-falling cell.
				bool next = nextMoveTileExists (xD, yD, diff);

				if (next && !upper.isMoving) {
					break;
				}
				upper = null;
			}
		}

		return upper;
	}

	/// <summary>
	/// Walks upstream from the vacated cell to the spawn edge. It returns the first tracked tile on
	/// a Default cell, or null at a Blocked cell or when none is found.
	/// </summary>
	private Tile findEmptyUpperTile (int _row, int _col) {
		int varValueInDirection = (gravityMovingDirection != EMovingDirection.Horizontal) ? _col - yGravityValue : _row - xGravityValue;
		int topValue = -1;
		if (xGravityValue < 0) {
			topValue = maxRow;
		}
		if (yGravityValue < 0) {
			topValue = maxCol;
		}

		if (varValueInDirection * (xGravityValue + yGravityValue) < topValue * (xGravityValue + yGravityValue)) {
			return null;
		}

		int looper = varValueInDirection;
		while (looper != topValue) {
			int searchRow = (gravityMovingDirection != EMovingDirection.Horizontal) ? _row : looper;
			int searchCol = (gravityMovingDirection != EMovingDirection.Vertical) ? _col : looper;
			ETileStatus status = tileStatus (searchRow, searchCol);

			if (status == ETileStatus.Blocked) {
				return null;
			}
			if (status == ETileStatus.Default) {
				string hashKey = makeHashKey (searchRow, searchCol);
				if (tileTable.ContainsKey (hashKey)) {
					return tileTable [hashKey];
				}
			}
			looper -= xGravityValue + yGravityValue;
		}

		return null;
	}

	/// <summary>
	/// True for a straight offset. Otherwise true only if the cell neither holds a tile that can
	/// fall nor is empty.
	/// </summary>
	private bool nextMoveTileExists (int _row, int _col, int _upperValue) {
		if (_upperValue == 0) {
			return true;
		} else {
			if (tileCanMoveDown (_row, _col) != null) {
				return false;
			} else {
				if (isEmpty (_row, _col)) {
					return false;
				} else {
					return true;
				}
			}
		}
	}

	/// <summary>
	/// Resolves which tile a portal cell should receive. It looks at the exit cell (the one holding
	/// the negated id). A movable tile there is returned directly. If the exit holds an immovable
	/// tile on an Empty-status cell, the search continues upstream from the exit until a Blocked
	/// cell (null) or a movable tile on a Default cell.
	/// </summary>
	private Tile findInPortalTile (int _row, int _col) {
		if (_row >= maxRow || _col >= maxCol || _row < 0 || _col < 0) {
			return null;
		}

		int portalID = portalTable [_row, _col];
		if (portalID > 0) {
			int tr = -100;
			int tc = -100;
			findTargetPortalIn (portalID, out tr, out tc);

			string targetKey = makeHashKey (tr, tc);
			if (tileTable.ContainsKey (targetKey)) {
				Tile target = tileTable [targetKey];

				if (target.isTileCanBeMoveDown == false) {
					ETileStatus status = tileStatus (tr, tc);
					if (status == ETileStatus.Empty) {
						int topValue = -1;
						if (xGravityValue < 0) {
							topValue = maxRow;
						}
						if (yGravityValue < 0) {
							topValue = maxCol;
						}

						int varDirection = (gravityMovingDirection != EMovingDirection.Vertical) ? tr : tc;

						for (int i = varDirection; i != topValue; i -= (xGravityValue + yGravityValue)) {
							int searchRow = (gravityMovingDirection != EMovingDirection.Horizontal) ? tr : i;
							int searchCol = (gravityMovingDirection != EMovingDirection.Vertical) ? tc : i;

							if (tileStatus (searchRow, searchCol) == ETileStatus.Blocked) {
								return null;
							}

							string tempKey = makeHashKey (searchRow, searchCol);
							if (!tileTable.ContainsKey (tempKey)) {
								continue;
							}

							Tile temp = tileTable [tempKey];
							if (tileStatus (searchRow, searchCol) == ETileStatus.Default && temp.isTileCanBeMoveDown == true) {
								return temp;
							}
						}
						return null;
					}
					return null;
				}
				return target;
			}
		}
		return null;
	}

	/// <summary>
	/// Places a tile at (_row,_col), taking the first tile from removedTileList when available and
	/// making a new one otherwise. It returns null when the cell one gravity step ahead holds a
	/// movable tile while this cell's status is Empty, or when the key is already in tileTable.
	/// </summary>
	private Tile makeNewTileWhileMoving (int _row, int _col, bool _addToDic) {
		Tile returnValue = null;

		ETileStatus tileStatusInThere = tileStatus (_row, _col);

		int upperRow = _row + xGravityValue; 
		int upperCol = _col + yGravityValue;

		Tile upp = getTile (upperRow, upperCol);
		if (upp != null) {
			if (upp.isTileCanBeMoveDown == true && tileStatusInThere == ETileStatus.Empty) {
				return null;
			}
		}

		if (removedTileList != null && removedTileList.Count > 0) {
			Tile tempTile = removedTileList [0];
			removedTileList.Remove (tempTile);

			if (_addToDic) {
				string hashKey = makeHashKey (_row, _col);
				// The pooled tile is taken off the list before this check, so on a taken key it is
				// neither placed nor returned to the pool.
				if (!tileTable.ContainsKey (hashKey)) {
					tempTile.SetTilePosition (_row, _col);
					tileTable.Add (hashKey, tempTile);
					newbieTileList.Add (tempTile);
				} else {
					return null;
				}
			} else {
				tempTile.SetTilePosition (_row, _col);
			}
			returnValue = tempTile;
		} else {
			returnValue = makeOneTile (_row, _col, _addToDic, true);
		}

		return returnValue;
	}

	// IF IT WAS STATUS "EMPTY", RETURN FALSE REGARDLESS EXISTS OR NOT IN DICT
	private bool isEmpty (int _row, int _col) {
		return isEmpty (_row, _col, true);
	}

	/// <summary>
	/// Off-board positions count as empty only on the spawn side. With xGravityValue 1, row -1
	/// gives -1 &lt; 0 (empty) and row maxRow gives a positive product (not empty). On the board, a
	/// Default cell without a tile is empty.
	/// </summary>
	private bool isEmpty (int _row, int _col, bool _returnFalseWhenStatusEmpty) {
		if (_row < 0 || _row >= maxRow) {
			if (_row * xGravityValue < 0) {
				return true;
			} else {
				return false;
			}
		}
		if (_col < 0 || _col >= maxCol) {
			if (_col * yGravityValue < 0) {
				return true;
			} else {
				return false;
			}
		}
		
		string hashKey = makeHashKey (_row, _col);
		ETileStatus status = tileStatus (_row, _col);
		
		if (!tileTable.ContainsKey (hashKey) && status == ETileStatus.Default) {
			return true;
		}
		// With the flag false, Empty-status cells also count as empty unless they lie past the
		// playable span on the side gravity moves toward.
		if (status == ETileStatus.Empty && !_returnFalseWhenStatusEmpty) {
			if (xGravityValue < 0 && _row < minRowList [_col]) {
				return false;
			}
			if (xGravityValue > 0 && _row > maxRowList [_col]) {
				return false;
			}
			if (yGravityValue < 0 && _col < minColList [_row]) {
				return false;
			}
			if (yGravityValue > 0 && _col > maxColList [_row]) {
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reports whether something upstream of this cell can still fall into it. A cell at or past
	/// the spawn-side edge of its line counts as fed, so it returns true. Otherwise the walk skips
	/// empty cells and the first occupied cell decides.
	/// </summary>
	private bool hasBlockCanDownInThere (int _row, int _col) {
		int varDirection = (gravityMovingDirection != EMovingDirection.Vertical) ? _row : _col;
		int topValue = 0;
		if (xGravityValue > 0) {
			topValue = minRowList [_col] - 1;
		}
		if (xGravityValue < 0) {
			topValue = maxRowList [_col] + 1;
		}
		if (yGravityValue > 0) {
			topValue = minColList [_row] - 1;
		}
		if (yGravityValue < 0) {
			topValue = maxColList [_row] + 1;
		}

		int seq = xGravityValue + yGravityValue;

		if (varDirection * seq <= topValue * seq) {
			return true;
		}

		for (int i = varDirection; i != topValue; i -= seq) {
			int tr = (gravityMovingDirection != EMovingDirection.Horizontal) ? _row : i;
			int tc = (gravityMovingDirection != EMovingDirection.Vertical) ? _col : i;

			if (isEmpty (tr, tc, false)) {
				continue;
			} else {
				if (tileCanMoveDown (tr, tc) != null) {
					return true;
				} else {
					break;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// True when every cell from one step past the start up to, but excluding, the destination has
	/// Empty status. For a one-step move the range is empty and the result is true.
	/// </summary>
	private bool isOnlyPassedArea (int _beforeRow, int _beforeCol, int _afterRow, int _afterCol) {
		int startValue = (gravityMovingDirection != EMovingDirection.Vertical) ? _beforeRow + xGravityValue : _beforeCol + yGravityValue;
		int endValue = (gravityMovingDirection != EMovingDirection.Vertical) ? _afterRow : _afterCol;

		for (int i = startValue; i != endValue; i += (xGravityValue + yGravityValue)) {
			int tempRow = (gravityMovingDirection != EMovingDirection.Horizontal) ? _beforeRow : i;
			int tempCol = (gravityMovingDirection != EMovingDirection.Vertical) ? _beforeCol : i;
			if (!isPassedArea (tempRow, tempCol)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Spawns a tile just outside the board at the spawn end of this cell's line and chains it
	/// down. Spawning happens only if every cell from here to the edge can take a new tile and the
	/// line, checked with obstacles, is not already filled. Returns true once spawned, even if the
	/// chain moved nothing.
	/// </summary>
	private bool moveTileWithMaking (int _row, int _col) {
		int varDirection = (gravityMovingDirection != EMovingDirection.Vertical) ? _row : _col;
		int topValue = -1;
		if (xGravityValue < 0) {
			topValue = maxRow;
		}
		if (yGravityValue < 0) {
			topValue = maxCol;
		}
		int nextGravityRow = (xGravityValue >= 0) ? -1 : maxRow;
		int nextGravityCol = (yGravityValue >= 0) ? -1 : maxCol;

		int looper = varDirection;
		while (looper != topValue) {
			int tempRow = (gravityMovingDirection != EMovingDirection.Horizontal) ? _row : looper;
			int tempCol = (gravityMovingDirection != EMovingDirection.Vertical) ? _col : looper;

			if (canMakeNewTileUpper (tempRow, tempCol) == false || lineFilled (_row, _col, gravityMovingDirection, true, true)) {
				return false;
			}
			looper -= xGravityValue + yGravityValue;
		}

		int calculatedRow = (gravityMovingDirection != EMovingDirection.Horizontal) ? _row : nextGravityRow;
		int calculatedCol = (gravityMovingDirection != EMovingDirection.Vertical) ? _col : nextGravityCol;

		Tile temp = makeNewTileWhileMoving (calculatedRow, calculatedCol, true);
		if (temp == null) {
			return false;
		}
		moveTileDownRecursive (temp, true);

		return true;
	}

	private bool lineFilled (int _row, int _col, EMovingDirection _dir, bool _statusCheck) {
		return lineFilled (_row, _col, _dir, _statusCheck, false);
	}

	/// <summary>
	/// True when every playable cell of the line has a tile. Off-board line indices count as
	/// filled. With _statusCheck, missing tiles on non-Default cells are tolerated. With
	/// _checkObstacle, a Blocked cell upstream of (_row,_col) makes the line count as filled.
	/// </summary>
	private bool lineFilled (int _row, int _col, EMovingDirection _dir, bool _statusCheck, bool _checkObstacle) {
		if (_dir == EMovingDirection.Horizontal) {
			if (_col < 0 || _col >= maxCol)	{
				return true;
			}
		}
		if (_dir == EMovingDirection.Vertical) {
			if (_row < 0 || _row >= maxRow) {
				return true;
			}
		}

		int startValue = (_dir != EMovingDirection.Horizontal) ? minColList [_row] : minRowList [_col];
		int endValue = (_dir != EMovingDirection.Horizontal) ? maxColList [_row] : maxRowList [_col];
		bool result = true;

		bool isTherePortal = false;

		// Looks upstream for a portal cell. If one is found, the first missing tile ends the scan
		// with result still true, because the portal is what feeds this line.
		if (portalObjectDic != null && portalObjectDic.Values.Count > 0) {
			int varDir = (_dir != EMovingDirection.Horizontal) ? _col : _row;
			int topValue = 0;

			if (xGravityValue < 0) {
				topValue = maxRowList [_col] + 1;
			}
			if (xGravityValue > 0) {
				topValue = minRowList [_col] - 1;
			}
			if (yGravityValue < 0) {
				topValue = maxColList [_row] + 1;
			}
			if (yGravityValue > 0) {
				topValue = minColList [_row] - 1;
			}

			int looper = varDir;
			while (looper != topValue) {
				if (varDir * (xGravityValue + yGravityValue) < topValue * (xGravityValue + yGravityValue)) {
					break;
				}

				int searchRow = (_dir != EMovingDirection.Horizontal) ? _row : looper;
				int searchCol = (_dir != EMovingDirection.Horizontal) ? looper : _col;

				if (portalTable [searchRow, searchCol] > 0) {
					if (xGravityValue != 0 && (_row * xGravityValue > searchRow * xGravityValue)
					    || (yGravityValue != 0 && (_col * yGravityValue > searchCol * yGravityValue))) {
						isTherePortal = true;
						break;
					}
				}
				looper -= xGravityValue + yGravityValue;
			}
		}

		CGLog.Normal ("lineFilled: from " + startValue + " to " + endValue + " / " + _row + ", " + _col);

		for (int i = startValue; i <= endValue; ++i) {
			int searchRow = (_dir != EMovingDirection.Horizontal) ? _row : i;
			int searchCol = (_dir != EMovingDirection.Horizontal) ? i : _col;

			string hashKey = makeHashKey (searchRow, searchCol);

			if (_checkObstacle && tileStatus (searchRow, searchCol) == ETileStatus.Blocked) {
				if (xGravityValue != 0 && (searchRow * xGravityValue < _row * xGravityValue)
				    || (yGravityValue != 0 && (searchCol * yGravityValue < _col * yGravityValue))) {
					result = true;
					break;
				}
			}

			// Without _statusCheck, any missing tile marks the line unfilled.
			if (!tileTable.ContainsKey (hashKey)) {
				if (isTherePortal == true) {
					break;
				}

				ETileStatus status = tileStatus (searchRow, searchCol);

				if (!_statusCheck || status == ETileStatus.Default) {
					result = false;
				}

				if (result == false) {
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// A new tile can be placed on a free or Empty-status cell that is not a portal cell.
	/// </summary>
	private bool canMakeNewTileUpper (int _row, int _col) {
		if (!isEmpty (_row, _col, false) && !isPassedArea (_row, _col)) {
			return false;
		}
		int keyValue = portalIDThere (_row, _col);
		if (keyValue > 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// For each map marble that is still on the map, not cleared and has a pending removal count,
	/// spawns that many marbles and reports each one to GameManager.
	/// </summary>
	private void makeNewMarble () {
		List<int> indexList = GameManager.mapData.allMarbleIndex;
		if (indexList == null || indexList.Count <= 0) {
			return;
		}

		foreach (int i in indexList) {
			MarbleData m = GameDataManager.Instance.getMarbleData (i);

			if (m == null) {
				continue;
			}
			if (m.onMapCount <= 0) {
				continue;
			}
			int valueRemove = GameManager.Instance.readyRemoveCount (m.marbleID);

			if (valueRemove <= 0) {
				continue;
			}
			if (GameManager.Instance.isMarbleCleared (m.marbleID)) {
				continue;
			}

			for (int k = 0; k < valueRemove; ++k) {
				makeOneMarble (m);
				GameManager.Instance.marbleMake (m.marbleID, 1);
			}
		}
	}
	
	/// <summary>
	/// Tries up to 20 random picks for a tile with no BlockID and no basket, then assigns the
	/// marble id to it. Without a drop map it picks anywhere on the board and also requires a BLOCK
	/// tile or a type strictly between INGREDIENT1 and INGREDIENT4. A drop map with a single entry
	/// gets only one try.
	/// </summary>
	private void makeOneMarble (MarbleData _data) {
		List<StCoordData> regenMap = _data.newMarbleDropMap;
		Tile t = null;

		if (regenMap == null || regenMap.Count <= 0) {
			CGLog.Warning ("JUST RANDOM");
			for (int i = 0; i < 20; ++i) {
				int sRow = Random.Range (0, maxRow);
				int sCol = Random.Range (0, maxCol);
				string hKey = makeHashKey (sRow, sCol);
				if (tileTable.ContainsKey (hKey)) {
					if (tileTable [hKey].BlockID >= 0) {
						continue;
					}
					if (basketSpriteDic.ContainsKey (hKey)) {
						continue;
					}
					t = tileTable [hKey];
					if (t.getTileType () == ETileType.BLOCK || (ETileType.INGREDIENT1 < t.getTileType () && t.getTileType () < ETileType.INGREDIENT4)) {
						t.BlockID = _data.marbleID;
						break;
					}
					t = null;
				}
			}
		} else {
			string tempName = "IN THERE: ";
			foreach (StCoordData st in regenMap) {
				tempName += st.row.ToString () + "," + st.col.ToString () + "/ ";
			}
			CGLog.Warning (tempName);
			
			for (int i = 0; i < 20; ++i) {
				int randomIndex = Random.Range (0, regenMap.Count);
				StCoordData tc = regenMap [randomIndex];
				string hKey = makeHashKey (tc.row, tc.col);
				if (tileTable.ContainsKey (hKey)) {
					if (tileTable [hKey].BlockID >= 0) {
						continue;
					}
					if (basketSpriteDic.ContainsKey (hKey)) {
						continue;
					}
					t = tileTable [hKey];
					tileTable [hKey].BlockID = _data.marbleID;
					break;
				}
				if (regenMap.Count < 2) {
					break;
				}
			}
		}

		if (t != null) {
			string spriteName = "ingredient_" + (_data.marbleID + 1).ToString ();
			UISprite marble = NGUITools.AddSprite (tileBoard, atlas, spriteName); 
			marble.MakePixelPerfect ();
			marble.transform.localPosition = new Vector3 (0f, 380f, 0f);
			
			Vector3 targetPosition = t.transform.localPosition;
			float distance = Vector3.Distance (targetPosition, marble.transform.localPosition);
			// Flight time scales with distance; for example, 500 units gives 0.4 seconds. The
			// sprite is destroyed by marbleAnimationEnded when the tween finishes.
			TweenPosition tp = TweenPosition.Begin (marble.gameObject, distance * 0.0008f, targetPosition);
			tp.method = UITweener.Method.EaseOut;
			tp.eventReceiver = this.gameObject;
			tp.callWhenFinished = "marbleAnimationEnded";
		}
	}

	void marbleAnimationEnded (TweenPosition _move) {
		Destroy (_move.transform.gameObject);
	}

	/// <summary>
	/// Debug dump, active only when usePrintTileStatus is set. It prints 2*maxCol lines from the
	/// highest column index down. Symbols: C dwarf, c closed crown, B time bomb, the color number
	/// for other tiles, X Blocked, - Empty, _ missing or off-board. The column index is printed
	/// modulo 10.
	/// </summary>
	private void printTileStatus (string _start) {
		if (usePrintTileStatus == false) {
			return;
		}
		string temp = _start + "\n---------------------------------------------\n";
		for (int vertical = 0; vertical < maxCol * 2; ++vertical) {
			temp = temp + (maxCol * 2 - vertical - 1).ToString () + "\t\t";
			for (int horizontal = 0; horizontal < maxRow; ++horizontal) {
				int r = horizontal;
				int c = maxCol * 2 - vertical - 1;

				string hashKey = makeHashKey (r, c);
				Tile t = null;
				if (tileTable.ContainsKey (hashKey)) {
					t = tileTable [hashKey];
				}

				string pick = string.Empty;
				if (t != null) {
					if (t.DwarfID > 0 && t.getTileType () == ETileType.DWARF) {
						pick = "C";
					} else if (t.DwarfID < 0 && t.getTileType () == ETileType.ClosedCrown) {
						pick = "c";
					} else if (t.TimeBombID > 0 && t.getTileType () == ETileType.TimeBomb) {
						pick = "B";
					} else {
						pick = ((int)t.getTileColor ()).ToString ();
					}
				} else if (r >= maxRow || c >= maxCol) {
					pick = "_";
				} else if (tileStatus (r, c) == ETileStatus.Blocked) {
					pick = "X";
				} else if (tileStatus (r, c) == ETileStatus.Empty) {
					pick = "-";
				} else if (!tileTable.ContainsKey (hashKey)) {
					pick = "_";
				} else {
					pick = "~";
				}
				temp = temp + pick + " / " + r.ToString() + "," + (c % 10).ToString () + " | ";
			}
			temp += "\n";
		}
		temp += "---------------------------------------------\n";
		
		CGLog.Normal (temp);
	}

	/// <summary>
	/// Prints the status grid with the last column on top and negative statuses as x.
	/// </summary>
	private void printList (string _start) {
		string temp = _start + "\n";
		for (int i = 0; i < maxRow; ++i) {
			temp += "-";
		}
		temp += "\n";
		for (int j = 0; j < maxCol; ++j) {
			for (int i = 0; i < maxRow; ++i) {
				ETileStatus status = tileStatus (i, maxCol - j - 1);
				if ((int)status < 0) {
					temp += "x";
				} else {
					temp += ((int)status).ToString ();
				}
			}
			temp += "\n";
		}
		for (int i = 0; i < maxRow; ++i) {
			temp += "-";
		}
		temp += "\n";

		CGLog.Normal (temp);
	}

	/// <summary>
	/// Finds the exit cell, which holds the negated id; returns -100,-100 if none matches. The
	/// break leaves only the inner loop, so a later match in column order overrides an earlier one.
	/// </summary>
	private void findTargetPortalIn (int _targetID, out int _row, out int _col) {
		_row = -100;
		_col = -100;

		if (_targetID <= 0) {
			return;
		}

		for (int j = 0; j < maxCol; ++j) {
			for (int i = 0; i < maxRow; ++i) {
				if (portalTable [i, j] == _targetID * -1) {
					_row = i;
					_col = j;
					break;
				}
			}
		}
	}

	private void moveTile (Tile _t, int _xValue, int _yValue, bool _isSwitch, bool _isLinearMove) {
		moveTile (_t, _xValue, _yValue, _isSwitch, _isLinearMove, 0);
	}

	/// <summary>
	/// Starts the tile's move animation and re-keys it in tileTable from its pre-move cell. For
	/// non-linear moves, distance is measured from _topValue; for example, row 3 against topValue 7
	/// gives 4. With _isSwitch the old key is kept for the caller to overwrite.
	/// </summary>
	private void moveTile (Tile _t, int _xValue, int _yValue, bool _isSwitch, bool _isLinearMove, int _topValue) {
		int row = _t.getRow ();
		int col = _t.getCol ();
		int distance = 0;
		if (!_isLinearMove) {
			distance = (gravityMovingDirection != EMovingDirection.Vertical) ? Mathf.Abs (_topValue - row) : Mathf.Abs (_topValue - col);
		}

		_t.readyToMove (_xValue, _yValue, _isSwitch, _isLinearMove, distance);
		_t.moveTile (_xValue, _yValue, false);

		string newHashKey = makeHashKey (row + _xValue, col + _yValue);
		tileTable [newHashKey] = _t;
		if (!_isSwitch) {
			tileTable.Remove (makeHashKey (row, col));
		}
	}

	/// <summary>
	/// Gear moves are linear and write the new key without removing the old one.
	/// </summary>
	private void MoveTileOnGear (Tile _t, int _xValue, int _yValue) {
		int row = _t.getRow ();
		int col = _t.getCol ();
		
		_t.readyToMove (_xValue, _yValue, false, true, 0);
		
		string newHashKey = makeHashKey (row + _xValue, col + _yValue);
		tileTable [newHashKey] = _t;
		_t.moveTile (_xValue, _yValue, false);
	}

	/// <summary>
	/// Any bomb that can shoot short-circuits the search: it is returned alone when bombs are
	/// included and skipped otherwise. Otherwise one line direction at a time is scanned from a
	/// random start index, wrapping around, until setTilesCanBeMatchedInOneLine reports success.
	/// The second direction is tried only if the first left the list empty.
	/// </summary>
	public List<Tile> tilesCanBeMatched (bool _bombIncluded) {
		List<Tile> returnValue = new List<Tile> ();

		foreach (Tile tempBomb in tileTable.Values) {
			ETileType tempType = tempBomb.getTileType ();
			if (tempBomb.isTileBombCanShoot (true)) {
				if (_bombIncluded) {
					returnValue.Add (tempBomb);
					return returnValue;
				} else {
					continue;
				}
			}
		}

		int loopCount = 0;

		for (int i = 1; i <= 2; ++i) {
			loopCount = 0;
			if (i == 1) {
				loopCount = GameManager.mapData.getCol ();
			} else if (i == 2) {
				loopCount = GameManager.mapData.getRow ();
			} else {
				return null;
			}

			int startIndex = Random.Range (0, loopCount);
			for (int t = startIndex; t < startIndex + loopCount; ++t) {
				int varDirect = t % loopCount;
				if (setTilesCanBeMatchedInOneLine (returnValue, (EMovingDirection)i, varDirect)) {
					break;
				}
			}

			if (returnValue.Count > 0) {
				break;
			}
		}

		return returnValue;
	}
}
