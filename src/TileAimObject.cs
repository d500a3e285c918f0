/*
 * Shows a 5x5 grid of aim sprites centered on a board tile. Awake sizes the grid to the tile and
 * layers it, aimStart moves it and hides every cell, setVisible shows single cells by board
 * coordinate, and aimEnd fades all cells out. aimStart must run before setVisible, since it sets
 * the origin that setVisible subtracts.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileAimObject : MonoBehaviour {
    public List<UISprite> aimSpriteList;

    private float prevAlpha = 0f;

    private int originRow = 0;
    private int originCol = 0;

    void Awake() {
        // Index 12 is the middle of the 25 cells, matching index = y * 5 + x with x = y = 2.
        int centerIndex = 12;
        UISprite target = aimSpriteList[centerIndex];
        // The center sprite's alpha is kept as the shown alpha that setVisible restores.
        prevAlpha = target.alpha;
        if(target == null) {
            CGLog.Error("CHECK SPRITE LIST");
        }
        else {
            Vector3 size = GameManager.Instance.GetTileSize();
            float scaleX = size.x / target.width;
            float scaleY = size.y / target.height;

            // Averages the two axis ratios and adds 2 percent; e.g. a sprite 40 wide and tall on
            // an 80 by 80 tile gives 2 per axis, so the object scales by 2.04.
            float zoomValue = (scaleX + scaleY) * 0.5f * 1.02f;
            Vector3 scale = this.gameObject.transform.localScale * zoomValue;

            this.gameObject.transform.localScale = scale;
        }

        foreach(UISprite sp in aimSpriteList) {
            if(sp != null) {
                sp.depth = 301;
            }
        }
    }

    public void aimStart(int _row, int _col) {
        this.gameObject.transform.localPosition = Utility.PositionWithRowNCol(_row, _col);

        // The origin is the grid's corner cell, two rows and two columns before the aimed tile.
        originRow = _row - 2;
        originCol = _col - 2;

        foreach(UISprite sp in aimSpriteList) {
            if(sp != null) {
                sp.alpha = 0f;
            }
        }
    }

    public void setVisible(int _row, int _col, bool _value) {
        int x = _row - originRow;
        int y = _col - originCol;

        if(Mathf.Abs(x) >= 5 || Mathf.Abs(y) >= 5) {
            return;
        }

        // The row offset picks the place within a block of five and the column offset picks the
        // block; e.g. offsets x=3, y=1 give index 8.
        int index = y * 5 + x;

        if(index < 0 || index >= 25) {
            return;
        }

        UISprite sp = aimSpriteList[index];
        if(sp != null) {
            float alpha = _value ? prevAlpha : 0f;
            sp.alpha = alpha;
        }
    }

    public void aimEnd() {
        foreach(UISprite sp in aimSpriteList) {
            if(sp != null) {
                TweenAlpha ta = TweenAlpha.Begin(sp.gameObject, 0.11f, 0f);
                ta.method = UITweener.Method.EaseIn;
                ta.steeperCurves = true;
            }
        }
    }
}
