/*
 * Fires an M5 flyer from the aiming tile to each affected tile, and explodes each tile when its
 * flyer lands. Launches are delayed by distance. One second after the farthest launch, a coroutine
 * explodes the aiming tile, marks every tile played and ends the effect, whether or not every
 * flyer has landed. shootingEffectList tracks tiles still waiting, and effectArrivedTileList
 * tracks tiles already reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TileAnimationObjectM5 : TileAnimationObject{
    public List<Tile> effectLaunchList = new List<Tile>();
    public List<Tile> shootingEffectList = new List<Tile>();
    public List<Tile> effectArrivedTileList =new List<Tile>();
    bool shoot;
    float time;
    float maxTime;
    float minTime = 0.5f;
    protected override void OnEnable(){
        base.OnEnable();
        shootingEffectList.Clear();
        effectArrivedTileList.Clear();
    }
    override protected void setTime(){
        base.setTime();
        waitingTime = 0.1f;
        startAnimationTime = 0.04f;
        afterTileWaitingTime=0.6f;
        resetBombOnStart = false;
    }

    override protected void playEachTileAnimation(){
        base.playEachTileAnimation();
        // If every tile has already played, no flyers are launched and the effect ends at once.
        if(playedTileCount >= tileDic.Count){
            playBeforeEndingAnimation();
            return;
        }
        time = 0;
        maxTime = 0;
        minTime = 0.5f;
        foreach(Tile t in tileDic.Values){
            if(t.playableAnimationObjectList.Contains(this) && t != aimingTile){
                // The delay is 0.0044 s per unit, so a tile 300 units away launches after 1.32 s.
                time = Vector3.Distance(t.transform.localPosition,aimingTile.transform.localPosition)*0.0044f;
                maxTime = Mathf.Max(time,maxTime);
                minTime = Mathf.Min(time, minTime);
                System.Action<Tile> playParticle = EffectStart;
                this.Invoke(playParticle.Method.Name, t, time);
                shootingEffectList.Add(t);
            }
        }
        // The aiming tile is added only when some flyer was launched. It is exploded by
        // ForceDestroyTimer.
        if(shootingEffectList.Count > 0){
            shootingEffectList.Add(aimingTile);
        }
        StartCoroutine(ForceDestroyTimer());
    }
    IEnumerator ForceDestroyTimer(){
        yield return new WaitForSeconds(maxTime + 1f);
        MakeArriveEffect(aimingTile);
        playedTileCount = tileDic.Count;
        playBeforeEndingAnimation();
    }

    /// <summary>
    /// The parameter hides the targetTile field, so the flyer goes to the tile passed in. Flight
    /// takes 0.031 s times the square root of distance, so 400 units takes 0.62 s.
    /// </summary>
    void EffectStart(Tile targetTile){
        Vector3 start = aimingTile.transform.localPosition;
        Vector3 end = targetTile.transform.localPosition;
        float time = Mathf.Sqrt(Vector3.Distance(start, end))*0.031f;
        TweenPosition tween = effectManager.MakeFlyingEffect(effectManager.objM5FlyerEffect, start, end, time, FlyingEffectEnded);
        tween.method = UITweener.Method.EaseIn;
    }

    void FlyingEffectEnded(TweenPosition _pos){
        GameObject effectObj = _pos.cachedTransform.gameObject;
        Vector3 pos = effectObj.transform.localPosition;
        Vector2 vec = Utility.RowNCol(pos);
        // The landed tile is found from the flyer's position. A null result is ignored by
        // MakeArriveEffect.
        Tile t = getTile((int)vec.x,(int)vec.y);
        GameObjectPool.Destroy(effectObj);
        MakeArriveEffect(t);
    }

    override protected void playTileAnimation(Tile t){
        base.playTileAnimation(t);
        effectManager.ShowEffect(effectManager.m5Effect, t.transform.localPosition);
    }

    override protected void playBeforeEndingAnimation(){
        base.playBeforeEndingAnimation();
        // Any TilePurchased component on the aiming tile is removed when the effect ends.
        TilePurchased pur = aimingTile.gameObject.GetComponent<TilePurchased>();
        if(pur != null){
            Destroy(pur);
        }
    }

    void MakeArriveEffect(Tile tile){
        if(tile != null){
            playTileAnimation(tile);
            sound.playSound(EGameSceneSound.M5Shoot);
            if(shootingEffectList.Contains (tile)){
                shootingEffectList.Remove (tile);
            }
            effectArrivedTileList.Add (tile);
        }
    }

    /// <summary>
    /// Orders tiles by their launch delay from the aiming tile, nearer first, in the form List.Sort
    /// expects.
    /// </summary>
    int Compare(Tile a , Tile b){
        float aTime= Vector3.Distance(a.transform.localPosition, aimingTile.transform.localPosition)*0.0044f;
        float bTime= Vector3.Distance(b.transform.localPosition, aimingTile.transform.localPosition)*0.0044f;
        if(aTime > bTime)
            return 1;
        if(aTime == bTime)
            return 0;
        return -1;
    }
}
