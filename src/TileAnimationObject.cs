/*
 * Base class for one pooled tile-hit animation: it collects the tiles it will hit, then runs a
 * timed chain from playStartAnimation through playEachTileAnimation, per-tile playTileAnimation,
 * playBeforeEndingAnimation and PlayEndAnimation to EndAnimation. Each step is invoked after a
 * delay, or called at once when the delay is short. Subclasses such as TileAnimationBigBomb
 * override the timing and per-tile steps and call playTileAnimation for each tile. Once every tile
 * counts as played, the ending steps run and the object reports to its TileAnimationMaker. Because
 * instances are reused, OnEnable resets per-use state and OnDisable cancels pending timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileAnimationObject : MonoBehaviour {
    protected UIAtlas atlas;


    protected EScoreAddType scoreType;

    [SerializeField]
    protected EAnimatingType animatingType;

    protected TileAnimationMaker parentManager;
    protected TileManager tManager;
    protected GameSceneEffectManager effectManager;
    protected MirrorManager mirrorManager;
    protected TimeBombManager timeBombManager;
    protected BossBattleManager bossManager;
    protected GameSceneTargetManager targetManager;

    private Vector3 targetPosition;

    protected float waitingTime;
    protected float startAnimationTime;
    protected float afterTileWaitingTime;
    protected float endAnimationTime;

    [SerializeField]
    protected int playedTileCount;

    public Tile aimingTile;
    public Tile targetTile;

    public Dictionary<string, Tile> tileDic;
    public List<Tile> showingListForDebug;

    public ETileType sourceTileType;

    protected GameSceneSound sound;

    protected bool resetBombOnStart;

    protected int mDamage;

    protected bool isEnded;

    public bool decayed { get; set; }

    // Use this for initialization
    private void Awake() {
        // Scene managers are looked up once in Awake, not on every reuse.
        atlas = AtlasLoader.Loader.atlas;

        tileDic = new Dictionary<string, Tile>();
        showingListForDebug = new List<Tile>();
        mirrorManager = FindObjectOfType(typeof(MirrorManager)) as MirrorManager;
        timeBombManager = FindObjectOfType(typeof(TimeBombManager)) as TimeBombManager;
        bossManager = FindObjectOfType(typeof(BossBattleManager)) as BossBattleManager;
        effectManager = FindObjectOfType(typeof(GameSceneEffectManager)) as GameSceneEffectManager;
        targetManager = GameSceneTargetManager.Instance;

        mDamage = 1;
        isEnded = false;
        resetBombOnStart = true;
    }

    protected virtual void OnEnable() {
        // Awake runs before the first OnEnable, so tileDic already exists here; clearing it drops
        // the tiles from the previous use.
        tileDic.Clear();
        showingListForDebug.Clear();

        mDamage = 1;
        isEnded = false;

        resetBombOnStart = true;

        playedTileCount = 0;
        aimingTile = null;
        targetTile = null;
    }

    protected virtual void OnDisable() {
        // Stops timers and coroutines left from an earlier run so a pooled object does not act
        // after it is retired.
        CancelInvoke();
        StopAllCoroutines();
    }

    public EAnimatingType AnimatingType {
        set { animatingType = value; }
    }

    public virtual void SetDatas(Tile _aimingTile, Tile _targetTile,
        TileAnimationMaker _parent, TileManager _manager, Vector3 _targetPos, EScoreAddType _scoreType, GameSceneSound _sound) {
        aimingTile = _aimingTile;
        targetTile = _targetTile;
        scoreType = _scoreType;
        sound = _sound;

        targetPosition = _targetPos;

        parentManager = _parent;
        tManager = _manager;

        // M4, M6 and decay objects add the aiming tile only when it is also the target; the other
        // types always include it.
        if(this is TileAnimationObjectM4 || this is TileAnimationObjectM6 || this is TileAnimationObjectDecay) {
            if(_aimingTile == _targetTile) {
                aimingTile.AddAnimationObjList(this);
                AddTile(aimingTile);
            }
        }
        else {
            aimingTile.AddAnimationObjList(this);
            AddTile(aimingTile);
        }

        setTime();

        // Delays of at least 0.1 seconds are invoked; shorter ones run at once.
        if(this.waitingTime >= 0.1f)
            Invoke(new Action(playStartAnimation).Method.Name, waitingTime);
        else
            playStartAnimation();
    }

    public void AddTile(Tile tile) {
        ETileType type = tile.getTileType();
        string key = tileKey(tile.getRow(), tile.getCol());

        // Tiles are keyed by position, so a second tile at the same row and column is ignored.
        if(!tileDic.ContainsKey(key)) {
            // A tile that does not list this object will never be played, so it counts as played
            // now; e.g. with 5 tiles of which 1 is unlisted, the count starts at 1 and 4 plays
            // bring it to 5.
            if(!tile.playableAnimationObjectList.Contains(this)) {
                playedTileCount++;
            }

            tileDic.Add(key, tile);
            showingListForDebug.Add(tile);
        }
    }

    public bool isTileContained(Tile _t) {
        return tileDic.ContainsValue(_t);
    }

    protected virtual void setTime() {
        waitingTime = 0.1f;
        startAnimationTime = 0.3f;
        afterTileWaitingTime = 0.08f;
        endAnimationTime = 0.15f;
        decayed = false;
        // When the bomb fires on itself, its tile is not turned to Normal at the start;
        // EndAnimation hides its sprite instead.
        if(aimingTile == targetTile) {
            resetBombOnStart = false;
        }
    }

    protected virtual void playStartAnimation() {
        CGLog.Normal("playStartAnimation");
        // Turns the aiming tile into a normal tile unless it is already ignited.
        if(resetBombOnStart) {
            setTileToNormal();
        }
        // An unignited aiming tile loses protection, which lets playDefaultTileAnimation animate
        // it.
        if(!aimingTile.ignited) {
            aimingTile.isProtected = false;
        }

        if(startAnimationTime > 0.1f)
            Invoke(new Action(playEachTileAnimation).Method.Name, startAnimationTime);
        else
            playEachTileAnimation();
    }

    private void setTileToNormal() {
        if(!aimingTile.ignited) {
            // The TilePurchased component is removed before the type change.
            var purchaseComp = aimingTile.gameObject.GetComponent<TilePurchased>();
            if(purchaseComp != null) {
                Destroy(purchaseComp);
            }
            aimingTile.SetTileType(ETileType.Normal);
        }
    }

    protected virtual void playEachTileAnimation() {
        // The base step only adds the sweep score at the target tile, and only when neither this
        // object nor the target is decayed and the score is positive.
        if(!decayed && !targetTile.decayed) {
            int score = GameDataManager.scoreManager.score(scoreType);

            if(score > 0) {
                ETileColor color = ETileColor.CountOf_ETileColor;

                switch(animatingType) {
                    case EAnimatingType.Laser: {
                            color = ETileColor.Green;
                            break;
                        }
                    case EAnimatingType.Rainbow:
                    case EAnimatingType.Composition_M4_M5: {
                            color = ETileColor.Red;
                            break;
                        }
                    case EAnimatingType.Bomb_Ignite:
                    case EAnimatingType.Diagonal: {
                            color = ETileColor.Blue;
                            break;
                        }
                }

                tManager.pushScore(targetTile, score);
            }
        }
    }

    protected virtual void playTileAnimation(Tile tile) {
        // A null tile still counts as played so the completion check can be reached.
        if(tile == null) {
            playedTileCount++;
            return;
        }
        if(tile.playableAnimationObjectList.Contains(this)) {
            playedTileCount++;
            // These tile types drop this object from their list after one hit, so later calls for
            // the same tile skip it.
            if(tile.getTileType() == ETileType.DWARF || tile.getTileType() == ETileType.Wire || tile.getTileType() == ETileType.Bubble
                || tile.getTileType() == ETileType.Virus || tile.getTileType() == ETileType.WeakVirus || tile.getTileType() == ETileType.Crystal
                || tile.getTileType() == ETileType.CrystalVirus || tile.getTileType() == ETileType.CrystalWeakVirus || tile.IsTileMirror) {
                tile.playableAnimationObjectList.Remove(this);
            }
            // Decayed objects skip the hit animation, scoring, attack and mission targets, but the
            // ignite and tile-processing steps below still run.
            if(!decayed) {
                playDefaultTileAnimation(tile);

                EScoreAddType hitScoreType = GameDataManager.scoreManager.bombHitType(scoreType);
                int typeScore = GameDataManager.scoreManager.score(hitScoreType);

                tManager.pushScore(tile, typeScore);

                attack(tile);

                if(targetManager != null) {
                    targetManager.getTarget(EGameSuccessType.AchieveMission, tile);

                    if(!tile.isProtected && tile.crystalOpenType == ETileType.Invalid) {
                        targetManager.getTarget(EGameSuccessType.CollectSomething, tile);
                    }
                }
            }

            if(tile.isTileBombCanShoot(true) || tile.isTileExplosive) {
                // A protected bomb that is not yet ignited is ignited by this hit, passing on the
                // decayed state.
                if(!tile.ignited && tile.isProtected) {
                    tManager.igniteOneBomb(tile, decayed);
                }
            }

            // Tiles are processed normally unless a decayed hit lands on a dwarf tile or the tile
            // is a mirror; those are restored instead.
            if((!decayed || tile.DwarfID == 0) && !tile.IsTileMirror) {
                tManager.eachTileAction(tile);
            }
            else {
                tile.restoreFromTileAnimation();
            }

            effectManager.makeComboEffect(tile.transform.localPosition);
        }

        // Once every tile counts as played and the game is still animating, the ending steps
        // start; later calls can pass this test again, and the isEnded flag in EndAnimation keeps
        // the end from running twice.
        if(playedTileCount >= tileDic.Count &&
            GameManager.Instance.gameStatus == EGameStatus.Animating) {
            playBeforeEndingAnimation();
            playedTileCount++;
        }
    }

    protected virtual void playDefaultTileAnimation(Tile tile) {
        if(!tile.isProtected && tile.DwarfID == 0) {
            tile.eachTileAnimation(decayed, true);
        }
    }

    protected virtual void attack(Tile _t) {
        // Mirror damage of 1 is skipped for types from RainbowBox to TreasureBox in enum order,
        // and for bubbles.
        if(_t.getTileType() < ETileType.RainbowBox || _t.getTileType() > ETileType.TreasureBox) {
            if(_t.getTileType() != ETileType.Bubble) {
                mirrorManager.attack(_t, 1);
            }
        }

        if(_t.TimeBombID > 0 && _t.getTileType() != ETileType.Bubble) {
            timeBombManager.attack(_t);

            int typeScore = GameDataManager.scoreManager.score(EScoreAddType.TimeBomb);
            tManager.pushScore(_t, typeScore);
        }

        if(_t.DwarfID > 0) {
            bossManager.moveDwarfAway(_t);

            int typeScore = GameDataManager.scoreManager.score(EScoreAddType.HitDwarf);
            tManager.pushScore(_t, typeScore);
        }

        // Breaking a mirror adds a fixed score of 7777.
        if(tManager.breakMirror(_t, true)) {
            tManager.pushScore(_t, 7777);
        }

        ImageShaker.Shake(4, 2.4f, 1.2f, 0.08f);
    }

    protected virtual void playBeforeEndingAnimation() {
        // Scales the stored delay in place, and setTime restores it on the next use; e.g. 0.08 * 2
        // = 0.16 is invoked, while 0.08 * 1 runs at once.
        afterTileWaitingTime = afterTileWaitingTime * TimeManager.afterBombTimeValue;
        if(afterTileWaitingTime > 0.1f) {
            Invoke(new Action(PlayEndAnimation).Method.Name, afterTileWaitingTime);
        }
        else {
            PlayEndAnimation();
        }
    }

    protected virtual void PlayEndAnimation() {
        endAnimationTime = endAnimationTime * TimeManager.afterBombTimeValue;
        if(endAnimationTime > 0.1f)
            Invoke(new Action(EndAnimation).Method.Name, endAnimationTime);
        else
            EndAnimation();
    }

    private void EndAnimation() {
        // Guards against a second end, which would make the parent pool the object twice.
        if(isEnded) {
            return;
        }
        isEnded = true;

        // A self-fired bomb was not reset to Normal, so its sprite is hidden here.
        if(!resetBombOnStart) {
            aimingTile.tSprite.alpha = 0f;
        }
        CGLog.Normal("Animation in object End : " + animatingType);

        // The parent removes this object from its playing list and returns it to the pool.
        parentManager.ObjectAnimationEnded(this);
    }

    protected virtual void scaleEffectSpriteEnded(TweenScale _smaller) {
        // Destroys the whole GameObject the scale tween ran on.
        Destroy(_smaller.cachedTransform.gameObject);
    }


    protected string tileKey(int _row, int _col) {
        // The key has the form row,col; e.g. row 3, col 4 gives "3,4".
        return _row.ToString() + "," + _col.ToString();
    }

    protected Tile getTile(int _row, int _col) {
        string index = tileKey(_row, _col);

        // A missing position gives null, which the BigBomb zigzag treats as a gap to scan past.
        if(!tileDic.ContainsKey(index)) {
            return null;
        }

        return tileDic[index];
    }

    public int damagePerTile {
        // Write-only; stores the per-hit damage in mDamage, which OnEnable resets to 1.
        set {
            mDamage = value;
            CGLog.Normal("DEFAULT DAMAGE SET " + mDamage);
        }
    }
}
