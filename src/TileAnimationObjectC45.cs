/*
 * Draws a rectangular frame of border sprites around the tiles a C45 blast covers, explodes those
 * tiles, then shrinks the frame away. setTime creates the frame's parent object,
 * playStartAnimation places it at the centre of the tiles' row and column extremes and adds one
 * sprite per border cell, and PlayEndAnimation scales the parent toward zero so the frame
 * collapses inward before it is destroyed.
 */
using UnityEngine;

public class TileAnimationObjectC45 : TileAnimationObject{
    GameObject square;
    StEdge edge;
    override protected void setTime(){
        base.setTime();
        waitingTime = 0.15f;
        startAnimationTime = 0.1f;
        // Every frame sprite is a child of this object, so scaling or destroying it acts on all of
        // them at once.
        square = new GameObject("C45_SQUARE");
        square.transform.parent = this.gameObject.transform;
        square.transform.localScale = new Vector3(1f,1f,1f);
        resetBombOnStart = false;
    }

    override protected void playStartAnimation(){
        base.playStartAnimation();
        makeEdgeNCenter();
        makeEffectSprites();
    }

    void makeEdgeNCenter(){
        edge = new StEdge();
        // The seeds 10 and -1 are replaced by the first tile if rows and columns lie within 0 to
        // 9. With an empty tileDic the edges stay inverted, and makeEffectSprites draws nothing.
        edge.leftRow = 10;
        edge.rightRow = -1;
        edge.botCol = 10;
        edge.topCol = -1;
        foreach(Tile t in tileDic.Values){
            int row = t.getRow();
            int col = t.getCol();
            if(row < edge.leftRow){
                edge.leftRow = row;
            }
            if(row > edge.rightRow){
                edge.rightRow = row;
            }
            if(col<edge.botCol){
                edge.botCol = col;
            }
            if(col > edge.topCol){
                edge.topCol = col;
            }
        }
        // The centre is the midpoint of the corner tiles' board positions.
        float xPos = (Utility.PositionWithRowNCol(edge.leftRow, edge.botCol).x + Utility.PositionWithRowNCol(edge.rightRow, edge.topCol).x)*0.5f;
        float yPos = (Utility.PositionWithRowNCol(edge.leftRow, edge.botCol).y + Utility.PositionWithRowNCol(edge.rightRow, edge.topCol).y)*0.5f;
        square.transform.localPosition = new Vector3(xPos, yPos, 0);
    }

    void makeEffectSprites(){
        for(int col=edge.botCol ; col<=edge.topCol ; col++){
            for(int row=edge.leftRow ; row<=edge.rightRow ; row++){
                makeOneEffectSprite(row ,col);
            }
        }
    }

    /// <summary>
    /// Only border cells get a sprite. Corners use c1 to c4, cells on botCol or topCol cycle h1 to
    /// h3 by row, cells on leftRow or rightRow cycle v1 to v3 by column, and interior cells return
    /// early. With leftRow 2, row 3 gives h1, row 5 gives h3 and row 6 wraps to h1.
    /// </summary>
    void makeOneEffectSprite(int _row, int _col){
        string spriteName = "coin";
        if(_col == edge.botCol){
            if(_row == edge.leftRow){
                spriteName = "m4_m5_c3";
            }
            else if(_row == edge.rightRow){
                spriteName = "m4_m5_c4";
            }
            else{
                int num = (_row-edge.leftRow-1)%3 +1;
                spriteName = "m4_m5_h"+num.ToString();
            }
        }
        else if(_col == edge.topCol){
            if(_row == edge.leftRow){
                spriteName = "m4_m5_c1";
            }
            else if(_row == edge.rightRow){
                spriteName = "m4_m5_c2";
            }
            else{
                int num = (_row-edge.leftRow-1)%3 +1;
                spriteName = "m4_m5_h"+num.ToString();
            }
        }
        else{
            if(_row == edge.leftRow || _row == edge.rightRow){
                int num = (_col-edge.botCol-1)%3 +1;
                spriteName = "m4_m5_v"+num.ToString();
            }
            else{
                return;
            }
        }
        UISprite effectSprite = NGUITools.AddSprite(square, atlas, spriteName);
        Vector3 size = GameManager.Instance.GetTileSize()*1.04f;
        effectSprite.width = (int)size.x;
        effectSprite.height = (int)size.y;
        Vector3 pos = Utility.PositionWithRowNCol(_row,_col);
        // The sprite is a child of the centred square, so its board position is made relative to
        // the square.
        pos -= square.transform.localPosition;
        effectSprite.transform.localPosition = pos;
        effectSprite.depth = 30;
    }

    override protected void playEachTileAnimation(){
        base.playEachTileAnimation();
        foreach(Tile t in tileDic.Values){
            // Only tiles that list this object as playable explode.
            if(t.playableAnimationObjectList.Contains(this)){
                playTileAnimation(t);
            }
        }
        sound.playSound(EGameSceneSound.ExplosiveShoot);
    }

    override protected void playTileAnimation(Tile t){
        base.playTileAnimation(t);
    }

    override protected void PlayEndAnimation(){
        base.PlayEndAnimation();
        // The shrink ends 0.08 s before endAnimationTime. NGUI then sends removeSquare to this
        // object, which destroys the square and its sprites.
        TweenScale ts = TweenScale.Begin(square, endAnimationTime-0.08f,new Vector3(0.01f, 0.01f, 1f));
        ts.method = UITweener.Method.EaseOut;
        ts.callWhenFinished = "removeSquare";
        ts.eventReceiver = gameObject;

    }

    override protected void attack(Tile t){
        base.attack(t);
        // Each hit also calls removeNearTile on the manager for that tile.
        tManager.removeNearTile(t);
    }

    void removeSquare(TweenScale _scale){
        GameObject.Destroy(square);
    }
}
