/*
 * Explodes tiles in square rings that spread outward from the target, one ring every 0.05 seconds.
 * playEachTileAnimation measures how far the affected tiles reach. playTileAnimationWithLayer then
 * re-invokes itself until the next ring would lie beyond that reach. The public thickness is reset
 * to 0 on enable and pushes the first ring outward.
 */
using UnityEngine;

public class TileAnimationObjectC46 : TileAnimationObject{
    public int thickness;

    int bombLayer;
    int xMaxCount;
    int yMaxCount;
    float nextLayerTime;

    public override void SetDatas(Tile _aimingTile, Tile _targetTile, TileAnimationMaker _parent,
                                  TileManager _manager, Vector3 _targetPos, EScoreAddType _scoreType, GameSceneSound _sound){
        base.SetDatas(_aimingTile, _targetTile, _parent, _manager, _targetPos, _scoreType, _sound);
        // A Normal target other than the aiming tile is ignited, becomes the aiming tile's bomb
        // type and counts toward the mission. Otherwise, a shootable aiming bomb counts as
        // collected.
        if(_targetTile != _aimingTile && !_targetTile.isTileBombCanShoot(true) && _targetTile.getTileType () == ETileType.Normal){
            _targetTile.ignited = true;
            GameSceneTargetManager.Instance.getTarget (EGameSuccessType.AchieveMission,_targetTile,1);
            _targetTile.SetTileType(_aimingTile.getTileType());
            resetBombOnStart = true;
        }
        else if(_aimingTile.isTileBombCanShoot (true)){
            GameSceneTargetManager.Instance.getTarget (EGameSuccessType.CollectSomething,_aimingTile,1);
        }
    }

    protected override void OnEnable(){
        base.OnEnable();
        thickness =0;
    }

    override protected void setTime(){
        base.setTime();
        startAnimationTime = 0.1f;
        endAnimationTime = 0.4f;
    }

    override protected void playStartAnimation(){
        base.playStartAnimation();
        effectManager.makeCrossEffect(targetTile.transform.localPosition, animatingType);
    }

    override protected void playEachTileAnimation(){
        base.playEachTileAnimation();
        xMaxCount = -1;
        yMaxCount = -1;
        foreach(Tile t in tileDic.Values){
            // xMaxCount is the largest row distance and yMaxCount the largest column distance from
            // the target. With no tiles, both stay -1.
            int xCount = Mathf.Abs(t.getRow() - targetTile.getRow());
            if(xCount > xMaxCount){
                xMaxCount = xCount;
            }
            int yCount = Mathf.Abs(t.getCol() - targetTile.getCol());
            if(yCount > yMaxCount){
                yMaxCount = yCount;
            }
        }
        bombLayer = 0;
        nextLayerTime = 0.05f;
        playTileAnimation(targetTile);
        playTileAnimationWithLayer();
    }

    int loopValue{get{return bombLayer + thickness;}}

    void playTileAnimationWithLayer(){
        if(bombLayer == 0){
            sound.playSound(EGameSceneSound.ExplosiveShoot);
        }
        // Visits only cells whose offset equals loopValue on some axis, which is the ring's
        // border. At loopValue 0 that cell is the target, which is skipped below. With tiles up to
        // 2 rows away and thickness 0, rings 0 to 2 play, and the calls stop once loopValue
        // reaches 3.
        for(int i=loopValue*-1; i<=loopValue ; i++){
            for(int k=loopValue*-1; k<=loopValue; k++){
                if(Mathf.Abs(i) != loopValue && Mathf.Abs(k) != loopValue){
                    continue;
                }
                int row = targetTile.getRow()+k;
                int col = targetTile.getCol()+i;
                Tile t = getTile(row, col);
                if(t != null && t != targetTile){
                    playTileAnimation(t);
                }
            }
        }
        bombLayer ++;
        if(loopValue <= xMaxCount || loopValue <= yMaxCount){
            Invoke("playTileAnimationWithLayer",nextLayerTime);
        }
    }

    override protected void playTileAnimation(Tile t){
        base.playTileAnimation(t);
    }

    override protected void PlayEndAnimation(){
        base.PlayEndAnimation();
    }
}
