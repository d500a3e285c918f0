/*
 * Makes an M4 blast that explodes all its tiles at once, with a centre effect on the target and a
 * separate effect on each other tile. SetDatas can first turn a plain target into an M4 bomb.
 */
using UnityEngine;

public class TileAnimationObjectM4 : TileAnimationObject{

    public override void SetDatas(Tile _aimingTile, Tile _targetTile, TileAnimationMaker _parent,
                                  TileManager _manager, Vector3 _targetPos, EScoreAddType _scoreType, GameSceneSound _sound){
        base.SetDatas(_aimingTile, _targetTile, _parent, _manager, _targetPos, _scoreType, _sound);
        // The conversion marks the target ignited, counts it toward the mission and requests a
        // bomb reset at start.
        if(_targetTile != _aimingTile && !_targetTile.isTileBombCanShoot(true) && _targetTile.getTileType () == ETileType.Normal){
            _targetTile.ignited = true;
            GameSceneTargetManager.Instance.getTarget (EGameSuccessType.AchieveMission,_targetTile,1);
            _targetTile.SetTileType(ETileType.Bomb_M4);
            resetBombOnStart = true;
        }
        else if(_aimingTile.isTileBombCanShoot (true)){
            GameSceneTargetManager.Instance.getTarget (EGameSuccessType.CollectSomething,_aimingTile,1);
        }
    }

    override protected void setTime(){
        base.setTime();
        // The 0.2 s timings apply only when the target's type is Normal at the moment setTime
        // runs.
        if(targetTile.getTileType() == ETileType.Normal){
            waitingTime = 0.2f;
            startAnimationTime = 0.2f;
        }
    }

    override protected void playEachTileAnimation(){
        base.playEachTileAnimation();
        foreach(Tile t in tileDic.Values){
            playTileAnimation(t);
        }
        sound.playSound(EGameSceneSound.M4Shoot);
    }

    override protected void playTileAnimation(Tile t){
        base.playTileAnimation(t);
        if(t == targetTile){
            effectManager.ShowEffect(effectManager.m4CenterEffect,t.transform.localPosition);
        }
        else{
            effectManager.makeEffectObj(effectManager.objM4Effect, t.transform.localPosition, effectManager.gameObject,true,false);
        }
    }
}
