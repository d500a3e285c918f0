/*
 * Creates, starts and retires the pooled animation objects that play bomb and explosive effects on
 * tiles. ReadyAnimation picks an animation type from the target and aiming tiles and takes an
 * object from the pool. AddTile then registers the tiles that object will hit, and StartAnimation
 * hands it its data and moves it to the playing list. Each object reports back through
 * ObjectAnimationEnded. When the last playing object ends, the shared tile lists are cleared, the
 * combo shade fades out and the tile manager is called after a scaled delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileAnimationMaker : MonoBehaviour {
    public GameObject m4Prefab;
    public GameObject m5Prefab;
    public GameObject m6Prefab;
    public GameObject c45Prefab;
    public GameObject c46Prefab;
    public GameObject checkPrefab;
    public GameObject bigBombPrefab;
    public GameObject decayPrefab;

    /// <summary>
    /// Holds the object readied by ReadyAnimation and not yet started; AddTile only works while
    /// this is set, and StartAnimation clears it.
    /// </summary>
    private TileAnimationObject createdObject;
    private Vector3 targetPosition;

    private GameSceneSound sound;

    private ETileType aimingType;
    private EScoreAddType scoreType;

    private Tile targetTile;
    private Tile aimingTile;

    /// <summary>
    /// Holds the objects that have started and not yet ended; when this list becomes empty, the
    /// tile manager is told.
    /// </summary>
    public List<TileAnimationObject> playingAnimationObjectList = new List<TileAnimationObject>();
    /// <summary>
    /// Holds every tile handed to any object since the last completion, so their per-tile object
    /// lists can be cleared together.
    /// </summary>
    public List<Tile> tileAnimationAddedList = new List<Tile>();

    public UISprite comboShadeSprite;
    /// <summary>
    /// Stores the alpha the shade sprite was given in the scene, so each showing fades back up to
    /// it.
    /// </summary>
    private float comboShadeAlpha = 0f;

    /// <summary>
    /// A running counter appended to object names to tell live instances apart.
    /// </summary>
    private int totalAnimationCount;
    void Awake() {
        // The alpha is read before hiding so the authored value survives the first fade-out.
        comboShadeAlpha = comboShadeSprite.alpha;
        comboShadeSprite.gameObject.SetActive(false);

        totalAnimationCount = 0;

        // Warms the pool with the listed count of each prefab before play; five animation types
        // share the c46 prefab.
        PoolGameObject(m4Prefab, 2);
        PoolGameObject(m5Prefab, 2);
        PoolGameObject(m6Prefab, 2);
        PoolGameObject(c46Prefab, 8);
        PoolGameObject(c45Prefab, 1);
        PoolGameObject(checkPrefab, 1);
        PoolGameObject(bigBombPrefab, 1);
        PoolGameObject(decayPrefab, 2);
    }

    void Start() {
        sound = GameSceneSound.Instance;
    }

    public void AddTile(Tile tile) {
        if(tile != null) {
            // A tile already in the readied object is skipped and logged, as is any tile when no
            // object is readied.
            if(createdObject != null && !createdObject.isTileContained(tile)) {
                // Links tile and object both ways; playTileAnimation checks the tile's list before
                // acting on it.
                tile.AddAnimationObjList(createdObject);

                if(!tileAnimationAddedList.Contains(tile)) {
                    tileAnimationAddedList.Add(tile);
                }

                createdObject.AddTile(tile);
            }
            else {
                CGLog.Normal("ALREADY INCLUEDED");
            }
        }
    }

    /// <summary>
    /// Only records the aiming tile's type; the position argument is not used.
    /// </summary>
    public void aimingStartAction(Vector3 _targetPosition, Tile _aiming) {
        aimingType = _aiming.getTileType();
    }

    public TileAnimationObject CreateNewObject(EAnimatingType _type) {
        TileAnimationObject animObject = null;

        switch(_type) {
            case EAnimatingType.Laser: {
                    animObject = GameObjectPool.Instantiate<TileAnimationObjectM4>(m4Prefab);
                    break;
                }
            case EAnimatingType.Rainbow: {
                    animObject = GameObjectPool.Instantiate<TileAnimationObjectM5>(m5Prefab);
                    break;
                }
            case EAnimatingType.Bomb_Ignite: {
                    animObject = GameObjectPool.Instantiate<TileAnimationObjectM6>(m6Prefab);
                    break;
                }
            case EAnimatingType.Horizontal:
            case EAnimatingType.Vertical:
            case EAnimatingType.Diagonal:
            case EAnimatingType.Cross: {
                    animObject = GameObjectPool.Instantiate<TileAnimationObjectC46>(c46Prefab);
                    break;
                }
            case EAnimatingType.BigCross: {
                    // BigCross reuses the c46 prefab with thickness set to 1.
                    TileAnimationObjectC46 c = GameObjectPool.Instantiate<TileAnimationObjectC46>(c46Prefab);
                    c.thickness = 1;
                    animObject = c;
                    break;
                }
            case EAnimatingType.Composition_M4_M5: {
                    animObject = GameObjectPool.Instantiate<TileAnimationObjectC45>(c45Prefab);
                    break;
                }
            // Composition_M5_M6 and the default case both use the M4 prefab, so NoAnimation also
            // yields an M4 object.
            case EAnimatingType.Composition_M5_M6: {
                    animObject = GameObjectPool.Instantiate<TileAnimationObjectM4>(m4Prefab);
                    break;
                }
            case EAnimatingType.Chess: {
                    animObject = GameObjectPool.Instantiate<TileAnimationObjectCheck>(checkPrefab);
                    break;
                }
            case EAnimatingType.BigBomb: {
                    animObject = GameObjectPool.Instantiate<TileAnimationBigBomb>(bigBombPrefab);
                    break;
                }
            case EAnimatingType.Decayed: {
                    animObject = GameObjectPool.Instantiate<TileAnimationObjectDecay>(decayPrefab);
                    break;
                }
            default: {
                    animObject = GameObjectPool.Instantiate<TileAnimationObjectM4>(m4Prefab);
                    break;
                }
        }

        if(animObject != null) {
            animObject.AnimatingType = _type;
        }

        // The object is parented under the maker with a reset transform so every object starts at
        // the maker's origin.
        animObject.transform.parent = this.gameObject.transform;
        animObject.transform.localScale = Vector3.one;
        animObject.transform.localPosition = Vector3.zero;

        // Appends the counter, e.g. a name X becomes X:3; ObjectAnimationEnded and flush split on
        // ':' to restore the plain name.
        animObject.name = animObject.name + ":" + (++totalAnimationCount);

        return animObject;
    }

    public void ReadyAnimation(Tile _target, Tile _aiming, bool _readyDecayAnimation) {
        targetTile = _target;
        aimingTile = _aiming;

        // A positive combine type means the two tiles form a combination.
        ETileType combineType = Utility.FindCombineType(targetTile, aimingTile);
        EAnimatingType animType = EAnimatingType.NoAnimation;

        DataLogType type = DataLogType.MapBug;

        aimingType = aimingTile.getTileType();

        // Decision order: a decay request wins, then a combination of the two tiles, then the
        // aiming tile's own type, and last an explosive target falls back to Rainbow.
        if(_readyDecayAnimation) {
            animType = EAnimatingType.Decayed;
            scoreType = EScoreAddType.Invalid;
        }
        else if(combineType > 0) {
            scoreType = EScoreAddType.Invalid;
            if(combineType == ETileType.Bomb_Edge) {
                animType = EAnimatingType.Composition_M4_M5;
                type = DataLogType.BombCompose45;
            }
            else if(combineType == ETileType.Bomb_Cross) {
                animType = EAnimatingType.Diagonal;
                type = DataLogType.BombCompose46;
            }
            else if(combineType == ETileType.Bomb_BigM6) {
                animType = EAnimatingType.Composition_M5_M6;
                type = DataLogType.BombCompose56;
            }

            // After a combination the target tile is reset, except when the aiming tile is
            // Bomb_BiggerM6.
            if(_aiming.getTileType() != ETileType.Bomb_BiggerM6) {
                _target.resetTile();
            }
        }
        else {
            if(aimingType == ETileType.Bomb_M4) {
                animType = EAnimatingType.Laser;
                type = DataLogType.BombShootM4;
                scoreType = EScoreAddType.ShootM4;
            }
            else if(aimingType == ETileType.Bomb_M5 || aimingType == ETileType.Bomb_Clear || aimingType == ETileType.Bomb_Explosive_Clear) {
                animType = EAnimatingType.Rainbow;
                type = DataLogType.BombShootM5;
                scoreType = EScoreAddType.ShootM5;
            }
            else if(aimingType == ETileType.Bomb_M6) {
                animType = EAnimatingType.Bomb_Ignite;
                if(aimingType == ETileType.Bomb_M6) {
                    type = DataLogType.BombShootM6;
                }
                scoreType = EScoreAddType.ShootM6;
            }
            else if(aimingType == ETileType.Explosive_Hor) {
                animType = EAnimatingType.Horizontal;
                scoreType = EScoreAddType.ExpLineShoot;
            }
            else if(aimingType == ETileType.Explosive_Ver) {
                animType = EAnimatingType.Vertical;
                scoreType = EScoreAddType.ExpLineShoot;
            }
            else if(aimingType == ETileType.Explosive_CrossDiagonal || aimingType == ETileType.Bomb_Explosive_CrossDiagonal) {
                animType = EAnimatingType.Diagonal;
                scoreType = EScoreAddType.ExpDiagShoot;
            }
            else if(aimingType == ETileType.Explosive_3COMBO || aimingType == ETileType.Bomb_Explosive_3COMBO) {
                animType = EAnimatingType.Cross;
                scoreType = EScoreAddType.ExpCrossShoot;
            }
            else if(aimingType == ETileType.Explosive_5COMBO || aimingType == ETileType.Bomb_Explosive_5COMBO) {
                animType = EAnimatingType.BigBomb;
                scoreType = EScoreAddType.ExpCrossShoot;
            }

            else if(aimingType == ETileType.Explosive_7COMBO || aimingType == ETileType.Bomb_Explosive_7COMBO) {
                animType = EAnimatingType.BigCross;
                scoreType = EScoreAddType.ExpCrossShoot;
            }
            else if(aimingType == ETileType.Explosive_Chess || aimingType == ETileType.Bomb_Explosive_Chess) {
                animType = EAnimatingType.Chess;
                scoreType = EScoreAddType.ExpCheckShoot;
            }
            else if(_target.isTileExplosive) {
                animType = EAnimatingType.Rainbow;
                type = DataLogType.BombShootM5;
                scoreType = EScoreAddType.ShootM5;

            }
        }
        // If no branch matched, animType stays NoAnimation, which CreateNewObject turns into an M4
        // object.
        createdObject = CreateNewObject(animType);
        createdObject.sourceTileType = aimingType;

        // The combo shade is shown only for explosive or Bomb_Clear aiming tiles, fading up over
        // 0.25 seconds.
        if(aimingTile.isTileExplosive || aimingTile.getTileType() == ETileType.Bomb_Clear) {
            comboShadeSprite.gameObject.SetActive(true);
            TweenAlpha.Begin(comboShadeSprite.gameObject, 0.25f, comboShadeAlpha);
        }
    }

    /// <summary>
    /// Must follow ReadyAnimation; without a readied object it logs an error and returns null.
    /// </summary>
    public TileAnimationObject StartAnimation(Vector3 _targetPosition) {
        CGLog.Normal("ANI START");
        if(createdObject == null) {
            CGLog.Error("READY OBJECT FIRST");
        }
        else {
            TileManager manager = TileManager.Instance;

            // SetDatas starts the object's own timed chain, so from here the object runs until it
            // reports back through ObjectAnimationEnded.
            createdObject.SetDatas(aimingTile, targetTile, this, manager, _targetPosition, scoreType, sound);

            playingAnimationObjectList.Add(createdObject);

            CGLog.Warning("ANIMATION START: " + playingAnimationObjectList.Count);
        }

        TileAnimationObject o = createdObject;
        // Cleared so a readied object is started only once and the next ReadyAnimation begins
        // fresh.
        createdObject = null;
        return o;
    }

    public void ObjectAnimationEnded(TileAnimationObject _obj) {
        playingAnimationObjectList.Remove(_obj);
        // Strips the ':N' suffix before the object goes back to the pool.
        _obj.name = _obj.name.Split(':')[0];

        GameObjectPool.Destroy(_obj.gameObject);

        TileManager manager = TileManager.Instance;

        // Without a tile manager the object is still pooled, but the completion step below is
        // skipped.
        if(manager == null) {
            return;
        }

        // Completion runs only when the last playing object ends, so overlapping animations finish
        // as one.
        if(playingAnimationObjectList.Count == 0) {
            CGLog.Warning("SEND MESSAGE TO TILENAMAGER");

            foreach(Tile t in tileAnimationAddedList) {
                t.playableAnimationObjectList.Clear();
            }

            tileAnimationAddedList.Clear();

            // The base delay of 0.45 seconds is scaled by afterBombTimeValue; e.g. a value of 2
            // gives 0.9 seconds.
            float waitTime = 0.45f;
            waitTime = waitTime * TimeManager.afterBombTimeValue;
            TweenAlpha ta = TweenAlpha.Begin(comboShadeSprite.gameObject, 0.15f, 0f);

            // When the fade ends, NGUI calls deactiveComboShadeSprite on this object, hiding the
            // shade.
            ta.callWhenFinished = "deactiveComboShadeSprite";
            ta.eventReceiver = this.gameObject;

            // The delegate's Method.Name gives the string Invoke needs while keeping the method
            // reference checked by the compiler.
            manager.Invoke(new System.Action(manager.tileAllAnimationEnded).Method.Name, waitTime);
        }
    }

    private void deactiveComboShadeSprite() {
        comboShadeSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns every playing object to the pool without telling the tile manager or clearing
    /// tileAnimationAddedList.
    /// </summary>
    public void flush() {
        foreach(TileAnimationObject obj in playingAnimationObjectList) {
            obj.name = obj.name.Split(':')[0];
            GameObjectPool.Destroy(obj.gameObject);
        }

        playingAnimationObjectList.Clear();
    }

    private void PoolGameObject(GameObject prefab, int count) {
        List<GameObject> gameObjects = new List<GameObject>();

        // All instances are created before any is released, so count separate instances exist at
        // once before they are handed to GameObjectPool.Destroy.
        for(int i = 0; i < count; ++i) {
            var obj = GameObjectPool.Instantiate(prefab);
            obj.transform.parent = this.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            gameObjects.Add(obj);
        }

        for(int i = 0; i < count; ++i) {
            GameObjectPool.Destroy(gameObjects[i]);
        }
        gameObjects.Clear();
    }
}
