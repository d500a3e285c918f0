/*
 * Explodes every tile on the map one after another in snake order, 0.05 seconds apart, after a
 * check effect on the target. SetDatas can first turn a plain target into the aiming tile's bomb
 * type.
 */
using UnityEngine;

public class TileAnimationObjectCheck : TileAnimationObject{

    public override void SetDatas(Tile _aimingTile, Tile _targetTile, TileAnimationMaker _parent,
                                  TileManager _manager, Vector3 _targetPos, EScoreAddType _scoreType, GameSceneSound _sound){
        base.SetDatas(_aimingTile, _targetTile, _parent, _manager, _targetPos, _scoreType, _sound);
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

    override protected void setTime(){
        base.setTime();
        waitingTime = 0.3f;
        startAnimationTime = 0.62f;
    }

    override protected void playStartAnimation(){
        base.playStartAnimation();
        effectManager.ShowEffect (effectManager.checkEffect,
                                  targetTile.transform.localPosition);
    }

    override protected void playEachTileAnimation(){
        base.playEachTileAnimation();
        int col = GameManager.mapData.getCol ();
        int row = GameManager.mapData.getRow ();
        int count=0;
        // Columns run from the last down to 0. Odd columns walk rows downward from row-1 and even
        // columns walk upward from 0, so the path turns at each column end.
        for(int i=col-1 ; i>=0 ; i--){
            bool odd = (i%2!=0);
            int start = (odd ? row-1 : 0);
            int end = (odd ? -1 : row);
            int move = (odd ? -1 : 1);
            for(int k=start; k!=end ; k += move){
                Tile t = getTile(k,i);
                if(t != null){
                    float baseTime = 0.05f;
                    // count rises only for existing tiles, so gaps add no delay: the first tile
                    // plays at 0.05 s and the tenth at 0.5 s.
                    float time = baseTime*(++count);
                    this.Invoke("playTileAnimation",t,time);
                }
            }
        }
        // The sound plays at once, not when the delayed tiles start.
        sound.playSound(EGameSceneSound.ExplosiveShoot);
    }

    override protected void playTileAnimation(Tile t){
        base.playTileAnimation(t);
    }
}
