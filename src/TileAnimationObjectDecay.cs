/*
 * Sends a dark flyer from the target to each affected tile, turns the tiles it reaches into decay
 * sprites, then drops them off the board. Launches are delayed by distance, and the target is
 * handled last. playingList records launches and endList records finished tiles. Once the two
 * counts match, CheckDecayAnimationEnd calls PlayEndAnimation, and playBeforeEndingAnimation
 * follows one second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TileAnimationObjectDecay : TileAnimationObject {
    Vector3 effectStartPos;

    /// <summary>
    /// playingList and endList gain one entry per tile, and the end check waits for their counts to
    /// match.
    /// </summary>
    public List<Tile> playingList = new List<Tile>();
    public List<Tile> endList = new List<Tile>();
    public List<Tile> dropList = new List<Tile>();

    protected override void OnEnable(){
        base.OnEnable();
        playingList.Clear();
        endList.Clear();
        dropList.Clear();
    }

    protected override void OnDisable(){
        base.OnDisable();
        dropList.Clear();
    }

    override protected void setTime(){
        base.setTime();
        decayed = true;
        waitingTime = 0;
        startAnimationTime = 0;
        afterTileWaitingTime = 0.5f;
        endAnimationTime = 0.3f;
        effectStartPos = targetTile.transform.localPosition;
        if(sourceTileType == ETileType.Bomb_M5){
            resetBombOnStart = false;
        }
    }

    override protected void playEachTileAnimation(){
        base.playEachTileAnimation();
        float maxTime = 0;
        System.Action<Tile> playFlyingEffect = FlyEffectStart;
        //加上
        if(sourceTileType != ETileType.Bomb_M4  &&  sourceTileType != ETileType.Bomb_M6){
            aimingTile.AddAnimationObjList(this);
            AddTile(aimingTile);
        }
        foreach(Tile t in tileDic.Values){
            // Dropped tiles are skipped, so a tile already falling is not decayed again.
            if(!t.playableAnimationObjectList.Contains(this) || t == targetTile || t.dropped){
                continue;
            }
            // The delay is 0.0024 s per unit of distance, so a tile 500 units away launches after
            // 1.2 s. The target follows 0.3 s after the farthest tile.
            float distance =Vector3.Distance(t.transform.localPosition, effectStartPos) * 0.0024f;
            maxTime = Mathf.Max(distance, maxTime);
            this.Invoke(playFlyingEffect.Method.Name, t, distance);
        }
        this.Invoke(playFlyingEffect.Method.Name, targetTile, maxTime+0.3f);
        StartCoroutine(CheckDecayAnimationEnd());
    }

    /// <summary>
    /// Waits until the target's turn (the last launch) starts, then until every started tile has
    /// ended, so the end check does not fire while launches are still pending.
    /// </summary>
    IEnumerator CheckDecayAnimationEnd(){
        while (!playingList.Contains(targetTile)) 
            yield return null;

        while (true) {
            if (playingList.Count == endList.Count) {
                    yield return new WaitForSeconds (0.5f);
                    PlayEndAnimation ();
                    yield break;
            }
            yield return null;
        }
    }

    void FlyEffectStart(Tile _tile){
        Vector3 start = effectStartPos;
        Vector3 end = _tile.transform.localPosition;
        // Flight time grows with the square root of distance: 400 units takes 20 × 0.07 = 1.4 s.
        // The target gets no flight, since the effect starts at its position.
        float time = Mathf.Sqrt(Vector3.Distance(start, end))*0.07f;
        playingList.Add(_tile);
        if(_tile != targetTile){
            TweenPosition tween = effectManager.MakeFlyingEffect(effectManager.decayBlackFlyer.gameObject, start, end, time, FlyingEffectEnded);
            tween.method = UITweener.Method.EaseIn;
        }
        else{
            playDecayTileAnimation(_tile);
        }
    }

    void FlyingEffectEnded(TweenPosition _pos){
        GameObject effectObj = _pos.cachedTransform.gameObject;
        Vector3 pos = effectObj.transform.localPosition;
        // The tile is found from where the flyer landed. A null result is still added to endList
        // by playDecayTileAnimation.
        Vector2 vec = Utility.RowNCol(pos);
        Tile t = getTile((int)vec.x,(int)vec.y);
        playDecayTileAnimation(t);
        GameObjectPool.Destroy(effectObj);
    }

    void playDecayTileAnimation(Tile _tile){
        if(_tile != null){
            SoundManager.playGameSceneSound(EGameSceneSound.DecayEffect);
            // Normal tiles get the decay sprite and the drop. So does the aiming tile when it is
            // also the untriggered target, or when the source is M5.
            if(_tile.getTileType() == ETileType.Normal){
                ShowAnimation(_tile);
            }
            else if(_tile == aimingTile && aimingTile == targetTile && !_tile.animationActivated){
                ShowAnimation(_tile);
            }
            else if(sourceTileType == ETileType.Bomb_M5 && aimingTile == _tile){
                ShowAnimation(_tile);
            }
            playTileAnimation(_tile);
        }
        endList.Add(_tile);
    }

    void ShowAnimation(Tile _tile){
        if(_tile.decayed){
            effectManager.ShowEffect(effectManager.decayArea, _tile.transform.localPosition);
        }
        StartCoroutine(DecayAnimation(_tile));
        // dropList holds each tile once. Setting dropped makes later launches skip the tile.
        if(!dropList.Contains(_tile)){
            dropList.Add(_tile);
            _tile.dropped = true;
        }
    }

    IEnumerator DecayAnimation(Tile _tile){
        // The sprite name becomes the colour's normal name plus _decay, then gains _1 after 0.3 s.
        string src = TileSprite.GetTileSpriteName(_tile.getTileColor(), ETileType.Normal, false);
        src += "_decay";
        _tile.tSprite.spriteName = src;
        yield return new WaitForSeconds(0.3f);
        src += "_1";
        _tile.tSprite.spriteName = src;
    }

    override protected void PlayEndAnimation(){
        foreach(Tile t in dropList){
            fallDownTile(t);
        }
        base.PlayEndAnimation();
        System.Action method = playBeforeEndingAnimation;
        Invoke(method.Method.Name, 1f);
    }

    float fallDownTile(Tile _t){
        // Tiles with a nonzero DwarfID, or that are ignited, stay in place.
        if(_t.DwarfID != 0 || _t.ignited){
            return 0;
        }
        Vector3 MapCenterFloorPos = _t.transform.localPosition;
        MapCenterFloorPos.y = -450f;
        // Each tile falls straight down to y = -450 at 0.0016 s per unit. From y = 150 that is 600
        // units, or 0.96 s.
        float dropTime = Vector3.Distance((_t.transform.localPosition),(MapCenterFloorPos))*0.0016f;
        TweenPosition tw = TweenPosition.Begin(_t.gameObject, dropTime, MapCenterFloorPos);
        tw.method = UITweener.Method.EaseIn;
        return dropTime;
    }
}
