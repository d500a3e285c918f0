/*
 * Plays a big-bomb sweep that visits its collected tiles one at a time in a zigzag. It starts in
 * the highest column and walks up or down that column, then moves to the next lower column and
 * reverses. A self-rescheduling timer advances one step every 0.05 seconds until the object is
 * disabled, since the base class's OnDisable cancels pending invokes.
 */
using UnityEngine;

public class TileAnimationBigBomb : TileAnimationObject {
    private float nextTileMoveTime = 0f;

    private int curRow = 0;
    private int curCol = 0;

    private int direction = 0;

    protected override void setTime() {
        base.setTime();
        endAnimationTime = 0.4f;

        nextTileMoveTime = 0.05f;
    }

    protected override void playStartAnimation() {
        base.playStartAnimation();
        effectManager.ShowBicBombEffect(targetTile.transform.localPosition);
    }

    protected override void playEachTileAnimation() {
        base.playEachTileAnimation();

        // Starts at the largest column index among the collected tiles, or -1 if there are none.
        curCol = -1;
        foreach(Tile t in tileDic.Values) {
            if(t.getCol() > curCol) {
                curCol = t.getCol();
            }
        }

        // Random.Range with ints excludes the upper bound, so this yields 0 or 1, mapped to -1 or
        // 1.
        direction = (Random.Range(0, 2) * 2) - 1;//-1 or 1
        curRow = findRow(curCol, direction);

        tileAnimationZigzag();
    }

    protected override void playTileAnimation(Tile t) {
        base.playTileAnimation(t);

        effectManager.ShowEffect(effectManager.m3Effect, t.transform.localPosition);
    }

    private int findRow(int _col, int _direction) {
        int original = 1000;
        // For direction 1 the smallest row is sought from the sentinel 1000; for -1 the largest,
        // from -1. An empty column returns -1 either way.
        int row = _direction == -1 ? -1 : original;

        foreach(Tile t in tileDic.Values) {
            if(t.getCol() == _col) {
                if(_direction == 1 && t.getRow() < row) {///direction이 위로
                    row = t.getRow();
                }

                if(_direction == -1 && t.getRow() > row) { ///direction이 아래로
                    row = t.getRow();
                }
            }
        }

        if(row == original) {
            row = -1;
        }

        return row;
    }

    private void tileAnimationZigzag() {
        Tile tile = getTile(curRow, curCol);

        if(tile != null) {
            playTileAnimation(tile);
            curRow += direction;
        }
        else {
            // The scan stops at row -1 when moving down through rows, and at the map's row count
            // when moving up.
            int ceiling = direction <= 0 ? -1 : GameManager.mapData.getRow();

            bool tileFound = false;

            for(int row = curRow; row != ceiling; row += direction) {
                Tile t = getTile(row, curCol);

                if(t != null) {
                    tileFound = true;
                    curRow = row;
                    break;
                }
            }

            // When the column is used up, the sweep steps left and flips direction until it finds
            // a column with tiles or curCol drops below -1.
            if(!tileFound) {
                while(true) {
                    curCol--;
                    direction *= -1;
                    curRow = findRow(curCol, direction);

                    if(curRow >= 0) {
                        break;
                    }
                    if(curCol < -1) {
                        break;
                    }
                }
            }
        }

        // This is rescheduled even after the tiles run out; those later calls find no tile and
        // only step columns.
        Invoke("tileAnimationZigzag", nextTileMoveTime);
    }

    protected override void PlayEndAnimation() {
        base.PlayEndAnimation();
    }
}
