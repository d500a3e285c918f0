/*
 * Runs in-game item effects on the tile board and builds the per-cell aim sprite grid; the
 * constructor fills the neighbour and gear-rotation offset tables and the work collections before
 * any Unity callback runs. Each animated item is a chain of NGUI tween or Invoke callbacks, found
 * by method name on this gameObject, so each stage starts the next. Purchased bombs go from
 * makeBombWithAnimation through infoQueue to the BoughtBombAnimation coroutine, which waits for
 * EGameStatus.Stopped, holds ItemAnimating during its chain, and returns to Stopped at the end.
 * activatedItemList blocks a second activation of the same item type until afterItemUseAction
 * clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TileManager : MonoBehaviour, IGameManager, IUserDataManager
{
    private static TileManager __instance;

    public TileManager()
    {
        gearTileList = new List<Tile>();
        // The eight cells around a centre cell, listed in order around the ring from (-1,1) to
        // (-1,0); (0,0) itself is not included.
        nearTileVectors = new Vector2[] {
			new Vector2(-1, 1), new Vector2(0, 1), new Vector2(1, 1),
			new Vector2(1, 0),                    new Vector2(1, -1),
			new Vector2(0 ,-1), new Vector2(-1, -1), new Vector2(-1, 0),
		};

        // Entry i added to nearTileVectors[i] gives the next ring entry, wrapping from 7 to 0; for
        // example (-1,1)+(1,0)=(0,1) and (-1,0)+(0,1)=(-1,1). This moves each neighbour one step
        // forward around the ring.
        gearRotateVectorsL = new Vector2[]
        {
            new Vector2(1, 0),  new Vector2(1, 0),
            new Vector2(0, -1), new Vector2(0, -1),
            new Vector2(-1, 0), new Vector2(-1, 0),
            new Vector2(0, 1), new Vector2(0, 1),
        };
        // Entry i added to nearTileVectors[i] gives the previous ring entry, wrapping from 0 to 7;
        // for example (-1,1)+(0,-1)=(-1,0) and (0,1)+(-1,0)=(-1,1). This is the reverse step of
        // gearRotateVectorsL.
        gearRotateVectorsR = new Vector2[]
        {
            new Vector2(0, -1), new Vector2(-1, 0),
            new Vector2(-1, 0), new Vector2(0, 1),
            new Vector2(0, 1), new Vector2(1, 0),
            new Vector2(1, 0), new Vector2(0, -1),
        };
        // Pending purchased bombs, each a dictionary with a "type" key (ETileType) and a "target"
        // key (Tile). makeBombWithAnimation adds one entry per call and BoughtBombAnimation takes
        // one off per run.
        infoQueue = new Queue<Dictionary<string, object>>();
    }

    public GameObject tileBoard;
    public Tile tileSample;
    public BackgroundGravityAnimation gravityShower;
    public TileAimObject aimObject;

    private SwampManager swampManager;
    private MagicSwampManager magicSwampManager;
    private TileAnimationMaker tileAnimationMaker;
    private BackgroundGridMaker bGridManager;
    private GravityManager gManager;
    private MirrorManager mirrorManager;
    private BossBattleManager bossManager;
    private GameSceneUIManager uiManager;
    private GameSceneTargetManager targetManager;
    private TileTutorialManager tutorialManager;

    private GameSceneEffectManager effectMgr;
    private TimeBombManager timeBombManager;
    private CauldronManager cauldronManager;
    private GameEndingManager gameEndingManager;

    private Vector2 positionStarted;

    //crosshair object
    public Crosshair crosshairSample;
    private Crosshair cHair;

    private Vector2 touchedPos;

    private Tile touchedTile;

    private Tile willSwitchedTile;

    private int[] maxColList;
    private int[] minColList;
    private int[] maxRowList;
    private int[] minRowList;

    private ETileStatus[,] tileStatusTable;

    public PortalObject portalObjectSample;
    private Dictionary<string, PortalObject> portalObjectDic;
    private int[,] portalTable;

    private Dictionary<string, UISprite> basketSpriteDic;
    private Dictionary<string, UISprite> thrownSpriteDic;

    private UISprite bombAimSprite;

    private Tile aiFirstTile;
    private Tile aiSecondTile;
    private Tile igniteAimedTile;

    private int maxRow;
    private int maxCol;

    private int xMovedValue;
    private int yMovedValue;
    private int xDirection;
    private int yDirection;

    private int xGravityValue;
    private int yGravityValue;
    private EGravityDirection gravityDireciton;
    private EMovingDirection gravityMovingDirection;

    private int aimRow;
    private int aimCol;

    private float timer;
    private float scoringTime;
    private float normalScoringTime;
    private float bombMakeScoringTime;

    private GameSceneSound sound;

    //cutting tile list.
    public List<Tile> removedTileList;
    /// <summary>
    /// Item types whose effect has started; itemUseAction rejects any type already here, and
    /// afterItemUseAction removes it.
    /// </summary>
    private List<EItemType> activatedItemList;

    private int shuffleCount;

    private bool gearMoved;
    public List<Tile> gearTileList;

    private bool virusInfested;
    private int virusDeactivateCount;
    private Tile randomTileForM5Match;
    private bool weakVirusAttacked;

    private bool gravityChanged;
    private UIAtlas atlas;

    public UISprite itemShade;
    public UISprite brushSprite;
    public UISprite brushEffectSprite;
    /// <summary>
    /// Number of brush circle tweens that have finished. brushColorChanged compares it with
    /// maxBrushEffectCount to trigger moveTileDown once.
    /// </summary>
    private int brushEffectCount;
    private int maxBrushEffectCount;

    private Dictionary<string, GravityArrow> gravityArrowDic;
    public ShuffleAniObject shuffleAnimationObject;

    /// <summary>
    /// The button that started an item. flyBoughtBomb launches the bomb sprite from its position,
    /// and afterItemUseAction sets it back to null.
    /// </summary>
    public ItemButton clickedButton { private get; set; }
    /// <summary>
    /// Type and target tile of the purchased bomb whose animation is running. The Stopped-status
    /// gate in BoughtBombAnimation lets only one chain use them at a time.
    /// </summary>
    private ETileType boughtBombType;
    private Tile boughtBombTargetTile;
    private Queue<Dictionary<string, object>> infoQueue;

    /// <summary>
    /// Sprite grids keyed by makeHashKey(row, col), one sprite per cell in each, created by
    /// readyAimUI.
    /// </summary>
    private Dictionary<string, UISprite> aimSpriteDic;
    private Dictionary<string, UISprite> aimUpperSpriteDic;
    private Dictionary<string, UISprite> aimCoverSpriteDic;
    private Dictionary<string, UISprite> aimUpperEffectSpriteDic;
    private Dictionary<string, UISprite> aimUnderSpriteDic;

    private Dictionary<string, UISprite> decayWarningSpriteDic;
    private Dictionary<string, UISprite> decayWormSpriteDic;

    /// <summary>
    /// Delayed aim requests mapped to their delay. An entry must still be present when the timer
    /// fires for the aim to be applied.
    /// </summary>
    private Dictionary<TileAimParameter, float> queuedAimDic;

    private Dictionary<GameObject, Tile> chickenMoveOriginDic;
    private Dictionary<GameObject, Tile> chickenMoveTargetDic;

    public ComboAnimationObject comboAniObj;
    public ComboExplosiveObject comboExpObj;
    private bool isComboPlaying;
    public ETileType currentExplosiveType;

    private int endingEffectCount;
    private Vector3 uiEffectStartPos;
    private int maxEffectCount;
    private int currentEffectCount;
    private float popEffectTime;

    private bool endingActivated;

    public UnityEngine.GameObject cauldronEffectAreaObjectSample;
    private GameSceneEffectManager effectManager;

    private List<Tile> transformedTiles;
    private int transformCount = 0;

    private bool usePrintTileStatus;

	private int mDwarfIndex;
    public UISprite pickaxeAimSprite;
    public UILabel pickaxeNoticeLabel;
    public UISprite pickaxeAniSprite;
    public UISprite pickaxeSprite;
	private EItemType pickAxeType;
    private int pickAxeRow, pickAxeCol;
    private int prevPickAxeRow, prevPickAxeCol;
    private Vector3 aniHidePosition;
    private Vector3 aniShowPosition;
    private List<Tile> superPickaxeTargetTiles;
    private bool bombIgnited;

    private Dictionary<string, StScore> scoreBoard;

    private Dictionary<string, TileTreasureOpener> treasureOpenerDic = null;

    private Vector2[] nearTileVectors;
    private Vector2[] gearRotateVectorsL;
    private Vector2[] gearRotateVectorsR;

    private List<StCoordData> mirrorPosList;
    private Dictionary<StCoordData, UISprite> mirrorSpriteDic;
    private int currentMirrorIndex;
    private int maxMirrorIndex;
    private UISprite mirrorSprite;


    private List<Tile> aniBombQueue;

	private int bombAnimationPhase;

    private bool endingEffectPlayed;

    private int continiousShuffleCountTemp;

    private bool decayTileRemoving;

    public List<Tile> newbieTileList;
    private Dictionary<Tile, int> animationTileDic;
    public List<Tile> sameColorAtStartTileList;
    private List<TileMatchMaker> tileMatchMakerList;
    private List<Tile> torchTileList;

    public ColorRemoveItemObject itemShowingObject;

    private Dictionary<string, Tile> tileTable;

    /// <summary>
    /// Hides the brush, brush effect and shade sprites; the item animations turn them on only while
    /// they run.
    /// </summary>
    private void initItem()
    {
        brushSprite.gameObject.SetActive(false);
        brushEffectSprite.gameObject.SetActive(false);
        itemShade.gameObject.SetActive(false);
    }

    private void useMagicBrush()
    {
        // Nothing happens unless GameManager.useItem accepts the item.
        if (GameManager.Instance.useItem(EItemType.BGame_RemoveOneColorPermanant))
        {
            GameManager.Instance.gameStatus = EGameStatus.ItemAnimating;
            Vector2 windowSize = Utility.WindowSize;
            // The brush starts at 1.1 window widths to the right and 320 up. With a width of 720
            // it starts at (792,320).
            Vector3 startPosition = new Vector3(windowSize.x * 1.1f, 320f, 0f);
            brushSprite.gameObject.SetActive(true);
            brushSprite.transform.localPosition = startPosition;
            // Negating the vector mirrors it through the origin, so the brush ends low-left. In
            // the example it ends at (-792,-320).
            Vector3 endPosition = startPosition * -1f;
            TweenPosition brushTween = TweenPosition.Begin(brushSprite.gameObject, 2.1f, endPosition);
            brushTween.method = UITweener.Method.EaseInOut;
            brushTween.steeperCurves = true;
            // Tween callbacks are looked up by name; taking the name from a delegate keeps the
            // string the same as the method name.
            brushTween.callWhenFinished = new System.Action(delayedMagicBrushUsed).Method.Name;
            brushTween.eventReceiver = gameObject;

            brushEffectSprite.gameObject.SetActive(true);
            brushEffectSprite.alpha = 0f;
            // The effect fades in for 1.05 s, then out for 1.05 s in brushEffectFadeInEnded, which
            // matches the brush's 2.1 s travel.
            TweenAlpha fadeIn = TweenAlpha.Begin(brushEffectSprite.gameObject, 1.05f, 1f);
            fadeIn.callWhenFinished = new System.Action(brushEffectFadeInEnded).Method.Name;
            fadeIn.eventReceiver = gameObject;

            SoundManager.playGameSceneSound(EGameSceneSound.ItemMagicBrushAction);
        }
    }

    private void brushEffectFadeInEnded()
    {
        TweenAlpha fadeOut = TweenAlpha.Begin(brushEffectSprite.gameObject, 1.05f, 0f);
        fadeOut.callWhenFinished = new System.Action(disableBrushEffect).Method.Name;
        fadeOut.eventReceiver = gameObject;
    }

    private void disableBrushEffect()
    {
        brushEffectSprite.gameObject.SetActive(false);
    }

    private void delayedMagicBrushUsed()
    {
        // Recolouring starts 0.4 s after the brush reaches the end of its path.
        Invoke("magicBrushUsed", 0.4f);
    }

    private void magicBrushUsed()
    {
        brushSprite.gameObject.SetActive(false);

        Dictionary<ETileColor, int> colorCounts = new Dictionary<ETileColor, int>();
        foreach (Tile tile in tileTable.Values)
        {
            // Only matchable tiles count, and only those that checkCanAchieveMission rejects, so
            // mission tiles do not affect which colour is chosen.
            if (tile.IsTileCanBeMatched && !GameManager.Instance.checkCanAchieveMission(tile, false, false))
            {
                ETileColor color = tile.getTileColor();
                if (!colorCounts.ContainsKey(color))
                {
                    colorCounts.Add(color, 1);
                }
                else
                {
                    colorCounts[color] = colorCounts[color] + 1;
                }
            }
        }

        // Gold marks "nothing counted". The strict > means that on a tie, the colour met first in
        // the dictionary enumeration wins.
        ETileColor mostColor = ETileColor.Gold;
        int mostCount = 0;
        foreach (KeyValuePair<ETileColor, int> pair in colorCounts)
        {
            if (pair.Value > mostCount)
            {
                mostCount = pair.Value;
                mostColor = pair.Key;
            }
        }

        // The loop below recolours every tile of the chosen colour, which can be more tiles than
        // were counted here. brushColorChanged calls moveTileDown once, when this many circle
        // tweens have finished.
        maxBrushEffectCount = mostCount;
        brushEffectCount = 0;

        // A Gold colour is never banned, but tiles of a counted Gold colour are still recoloured
        // below.
        if (mostColor != ETileColor.Gold)
        {
            GameManager.Instance.addBannedColor(mostColor);
        }
        // With no counted tiles, no circles are spawned, so nothing would ever reach the count;
        // moveTileDown is called directly instead.
        if (mostCount == 0)
        {
            moveTileDown();
            return;
        }

        // One colour, drawn once after the ban is added, is given to every recoloured tile.
        ETileColor newColor = GameManager.Instance.MakeRandomColor();
        foreach (Tile tile in tileTable.Values)
        {
            if (tile.getTileColor() == mostColor)
            {
                tile.nextTileColor = newColor;
                changeTileColorWithBrush(tile);
            }
        }

        SoundManager.playGameSceneSound(EGameSceneSound.ItemMagicBrushEffect);
    }

    private void changeTileColorWithBrush(Tile _t)
    {
        // A circle sprite is placed on the tile and scaled by the window scale factor.
        UISprite circleSprite = NGUITools.AddSprite(tileBoard, atlas, "item_magic_brush_circle_effect");
        circleSprite.MakePixelPerfect();
        float scaleFactor = Utility.WindowScaleFactor;
        int width = (int)(circleSprite.width * scaleFactor);
        int height = (int)(circleSprite.height * scaleFactor);
        circleSprite.width = width;
        circleSprite.height = height;
        circleSprite.transform.localPosition = _t.transform.localPosition;

        // The TileCarrier attaches the tile to the circle so brushColorChanged can pop it when the
        // fade ends.
        TileCarrier carrier = circleSprite.gameObject.AddComponent<TileCarrier>();
        carrier.push(_t);

        TweenRotation rotationTween = TweenRotation.Begin(circleSprite.gameObject, 1.28f, Quaternion.Euler(new Vector3(0f, 0f, 600f)));
        rotationTween.method = UITweener.Method.EaseInOut;
        rotationTween.steeperCurves = true;

        // The fade lasts 1.3 s, slightly longer than the 1.28 s spin, so its callback comes after
        // the rotation has finished.
        TweenAlpha alphaTween = TweenAlpha.Begin(circleSprite.gameObject, 1.3f, 0f);
        alphaTween.method = UITweener.Method.EaseOut;
        alphaTween.steeperCurves = true;
        alphaTween.callWhenFinished = new System.Action<TweenAlpha>(brushColorChanged).Method.Name;
        alphaTween.eventReceiver = gameObject;

        // The colour changes at once; the circle only decorates the change.
        _t.SetTileColor(_t.nextTileColor);
    }

    private void brushColorChanged(TweenAlpha _alpha)
    {
        TileCarrier carrier = _alpha.gameObject.GetComponent<TileCarrier>();
        // Only circles that have a carrier count toward maxBrushEffectCount.
        if (carrier != null)
        {
            carrier.pop();
            brushEffectCount++;
            if (brushEffectCount == maxBrushEffectCount)
            {
                moveTileDown();
                // The extra increment moves the counter past the maximum, so later circles never
                // equal it and moveTileDown is not called twice.
                brushEffectCount++;
            }
        }
        // The circle is destroyed whether or not it had a carrier.
        Destroy(_alpha.gameObject);
    }

    private void itemUseAction(EItemType _type)
    {
        Debug.Log("TileManager.itemUseAction()");
        // The achievement counter goes up before the duplicate check, so a rejected repeat still
        // counts.
        AGAchievementManager.sharedManager.addValue(EAchievementType.UseItemInLevel, 1);

        if (activatedItemList.Contains(_type))
        {
            CGLog.Warning(_type + " : ALREADY ACTIVATED");
            return;
        }
        activatedItemList.Add(_type);

        // Gravity freeze, virus freeze, damage boost and pickaxe do not call afterItemUseAction
        // here. Their types stay in activatedItemList, blocking re-activation, until
        // afterItemUseAction is called for them.
        if (_type == EItemType.InGame_FreezeGravity)
        {
            ItemMetaData itemData = GameDataManager.Instance.getItemData(_type);
            gManager.disableGravity(itemData.itemValue);
        }
        else if (_type == EItemType.InGame_Shuffle)
        {
            shuffleAllTile(false, true);
            afterItemUseAction(_type);
        }
        else if (_type == EItemType.InGame_BombShuffle)
        {
            shuffleAllTile(true, true);
            afterItemUseAction(_type);
        }
        else if (_type == EItemType.InGame_Sheild)
        {
            makeSheild();
            afterItemUseAction(_type);
        }
        else if (_type == EItemType.InGame_DeactivateVirus)
        {
            freezeVirus();
        }
        else if (_type == EItemType.InGame_EnhancePower)
        {
            multiplyDamage();
        }
        else if (_type == EItemType.InGame_RemoveOneArea || _type == EItemType.InGame_RemoveAreas)
        {
            pickaxeReady(_type);
            GameSceneItemUIManager itemUIManager = FindObjectOfType(typeof(GameSceneItemUIManager)) as GameSceneItemUIManager;
            itemUIManager.pickaxeReady();
        }
        else if (_type == EItemType.InGame_IgniteAllExplosive)
        {
            igniteAllRestBomb(false, true);
            afterItemUseAction(_type);
        }
        else if (_type == EItemType.InGame_M5 || _type == EItemType.InGame_M6 || _type == EItemType.InGame_8Combo)
        {
            makeBomb(_type);
            afterItemUseAction(_type);
        }
    }

    private void stealBomb()
    {
    }

    private void removeBomb(bool _removeOthersBomb)
    {
        List<Tile> bombTiles = allBombTiles(false);
        foreach (Tile tile in bombTiles)
        {
            // Only bombs whose isOthersBomb equals the argument are removed. isProtected is
            // cleared first; purchased bombs have it set in itemShadeFadeOutEnded.
            if (tile.isOthersBomb == _removeOthersBomb)
            {
                tile.isProtected = false;
                removeTileAbsolutely(tile, EMovingDirection.Neutral);
            }
        }
        // The board drops only once, after all removals.
        moveTileDown();
    }

    private void makeSheild()
    {
        List<Tile> bombTiles = allBombTiles(true);
        foreach (Tile tile in bombTiles)
        {
            tile.gameObject.AddComponent<TileBombSheild>();
        }
    }

    private void removeAllSheild()
    {
        List<Tile> bombTiles = allBombTiles(true);
        foreach (Tile tile in bombTiles)
        {
            // GetComponent returns the first shield on the tile, and that is the one removed.
            TileBombSheild sheild = tile.gameObject.GetComponent<TileBombSheild>();
            if (sheild != null)
            {
                sheild.removeSheild();
            }
        }
    }

    public void afterItemUseAction(EItemType _type)
    {
        // clickedButton is cleared even when the item was not active.
        clickedButton = null;
        if (!activatedItemList.Contains(_type))
        {
            return;
        }
        // The item is marked NotThere and removed from the list, so it can be activated again.
        GameManager.Instance.setItemTypeNStatus(_type, EItemStatus.NotThere);
        activatedItemList.Remove(_type);
    }

    private void freezeVirus()
    {
        ItemMetaData itemData = GameDataManager.Instance.getItemData(EItemType.InGame_DeactivateVirus);
        // If no item data is found, virusDeactivateCount keeps its previous value.
        if (itemData != null)
        {
            virusDeactivateCount = itemData.itemValue;
        }
    }

    private void multiplyDamage()
    {
    }

    private void multiplyDamageEnded()
    {
    }

    private void makeBomb(EItemType _type)
    {
        Debug.Log("makeBomb() type : " + _type);
        ETileType bombType = ETileType.Invalid;
        // Maps item types to bomb tile types; InGame_8Combo and BGame_7Combo both map to
        // Explosive_7COMBO. Any other type stays Invalid.
        switch (_type)
        {
            case EItemType.InGame_M5:
                bombType = ETileType.Bomb_M5;
                break;
            case EItemType.InGame_M6:
                bombType = ETileType.Bomb_M6;
                break;
            case EItemType.InGame_8Combo:
                bombType = ETileType.Explosive_7COMBO;
                break;
            case EItemType.BGame_7Combo:
                bombType = ETileType.Explosive_7COMBO;
                break;
            case EItemType.BGame_M6:
                bombType = ETileType.Bomb_M6;
                break;
            case EItemType.BGame_M5:
                bombType = ETileType.Bomb_M5;
                break;
            case EItemType.BGame_M4:
                bombType = ETileType.Bomb_M4;
                break;
            case EItemType.BGame_RandomBomb:
                // The integer Random.Range excludes its upper bound, so it returns 0 to 10, an
                // even pick among the eleven types below.
                switch (Random.Range(0, 11))
                {
                    case 0:
                        bombType = ETileType.Bomb_M4;
                        break;
                    case 1:
                        bombType = ETileType.Bomb_M5;
                        break;
                    case 2:
                        bombType = ETileType.Bomb_M6;
                        break;
                    case 3:
                        bombType = ETileType.Bomb_Clear;
                        break;
                    case 4:
                        bombType = ETileType.Explosive_Ver;
                        break;
                    case 5:
                        bombType = ETileType.Explosive_Hor;
                        break;
                    case 6:
                        bombType = ETileType.Explosive_CrossDiagonal;
                        break;
                    case 7:
                        bombType = ETileType.Explosive_Chess;
                        break;
                    case 8:
                        bombType = ETileType.Explosive_3COMBO;
                        break;
                    case 9:
                        bombType = ETileType.Explosive_5COMBO;
                        break;
                    case 10:
                        bombType = ETileType.Explosive_7COMBO;
                        break;
                }
                break;
        }

        // -1 means no tile could take the bomb, and buyItem is then called with the item type and
        // true. An Invalid type returns 0 and calls nothing.
        if (makeBombWithAnimation(bombType) == -1)
        {
            UserDataManager.Instance.buyItem(_type, true);
        }
    }

    /// <summary>
    /// Returns 0 for Invalid or Normal types and -1 when no tile qualifies. It returns 1 after
    /// queuing the animation.
    /// </summary>
    private int makeBombWithAnimation(ETileType _type)
    {
        if (_type == ETileType.Invalid || _type == ETileType.Normal)
        {
            return 0;
        }

        List<Tile> normalTiles = GetTiles(ETileType.Normal);
        if (normalTiles.Count == 0)
        {
            return -1;
        }

        List<Tile> candidates = new List<Tile>();
        foreach (Tile tile in normalTiles)
        {
            // Tiles under a swamp and decayed tiles are excluded.
            if (!swampManager.isSwampExist(tile.getRow(), tile.getCol()) && !tile.decayed)
            {
                candidates.Add(tile);
            }
        }
        if (candidates.Count == 0)
        {
            return -1;
        }

        // The integer Random.Range always gives a valid index into candidates.
        Tile target = candidates[Random.Range(0, candidates.Count)];

        Dictionary<string, object> info = new Dictionary<string, object>();
        info.Add("type", _type);
        info.Add("target", target);
        infoQueue.Enqueue(info);

        // One coroutine starts per queued entry. Several purchases each start a coroutine, and
        // these run one after another through the Stopped gate.
        StartCoroutine(new System.Func<IEnumerator>(BoughtBombAnimation).Method.Name);
        return 1;
    }

    private IEnumerator BoughtBombAnimation()
    {
        if (infoQueue.Count == 0)
        {
            yield break;
        }

        Debug.Log(GameManager.Instance.gameStatus);
        // Waits each frame until the game is Stopped. Coroutines resume one at a time, so the
        // first to see Stopped sets ItemAnimating before any other checks, and the others keep
        // waiting.
        while (GameManager.Instance.gameStatus != EGameStatus.Stopped)
        {
            yield return null;
        }

        GameManager.Instance.gameStatus = EGameStatus.ItemAnimating;
        Dictionary<string, object> infoDict = infoQueue.Dequeue();
        boughtBombType = (ETileType)infoDict["type"];
        boughtBombTargetTile = (Tile)infoDict["target"];
        Debug.Log(boughtBombType);

        itemShade.gameObject.SetActive(true);
        itemShade.alpha = 0f;
        // The shade fades to 0.7 over 0.25 s. Then bombBuyShadeFadeInEnded waits 0.5 s before the
        // bomb flies.
        TweenAlpha fadeIn = TweenAlpha.Begin(itemShade.gameObject, 0.25f, 0.7f);
        fadeIn.callWhenFinished = new System.Action(bombBuyShadeFadeInEnded).Method.Name;
        fadeIn.eventReceiver = gameObject;
    }

    private void bombBuyShadeFadeInEnded()
    {
        Invoke("flyBoughtBomb", 0.5f);
    }

    private void flyBoughtBomb()
    {
        SoundManager.playGameSceneSound(EGameSceneSound.ItemBomb);
        string spriteName = TileSprite.GetTileSpriteName(boughtBombType);
        UISprite bombSprite = NGUITools.AddSprite(tileBoard, atlas, spriteName);
        bombSprite.MakePixelPerfect();

        Vector2 windowSize = Utility.WindowSize;
        float scaleFactor = Utility.WindowScaleFactor;
        // Without a clicked button the bomb starts at (0.4 w + 60 s, 0.5 h + 40 s). For example,
        // 720×1280 at scale 1 gives (348,680).
        bombSprite.transform.localPosition = clickedButton != null
            ? clickedButton.transform.localPosition
            : new Vector3(windowSize.x * 0.4f + 60f * scaleFactor, windowSize.y * 0.5f + 40f * scaleFactor, 0f);
        // Drawn one layer above the shade so it stays visible.
        bombSprite.depth = itemShade.depth + 1;

        // Flight time grows with distance: 0.0016 s per unit, so 500 units take 0.8 s.
        float duration = Vector3.Distance(bombSprite.transform.localPosition, boughtBombTargetTile.transform.localPosition) * 0.0016f;
        TweenPosition positionTween = TweenPosition.Begin(bombSprite.gameObject, duration, boughtBombTargetTile.transform.localPosition);
        positionTween.steeperCurves = true;
        positionTween.method = UITweener.Method.EaseOut;
        positionTween.callWhenFinished = new System.Action<TweenPosition>(bombFlyAnimationEnded).Method.Name;
        positionTween.eventReceiver = gameObject;

        // The sprite grows or shrinks to the target tile's sprite size in the same time as the
        // flight, so it lands at tile size.
        TweenSize sizeTween = TweenSize.Begin(bombSprite, duration, boughtBombTargetTile.tSprite.width, boughtBombTargetTile.tSprite.height);
        sizeTween.steeperCurves = positionTween.steeperCurves;
        sizeTween.method = positionTween.method;
    }

    private void bombFlyAnimationEnded(TweenPosition _pos)
    {
        ImageShaker.Shake(6, 2.6f, 1.4f, 0f);
        UISprite bombSprite = _pos.cachedTransform.gameObject.GetComponent<UISprite>();
        if (bombSprite != null)
        {
            // The flying sprite goes back through GameObjectPool once it lands, before the shade
            // fades out.
            GameObjectPool.Destroy(bombSprite.gameObject);
        }

        TweenAlpha fadeOut = TweenAlpha.Begin(itemShade.gameObject, 0.25f, 0f);
        fadeOut.callWhenFinished = new System.Action(itemShadeFadeOutEnded).Method.Name;
        fadeOut.eventReceiver = gameObject;
    }

    private void itemShadeFadeOutEnded()
    {
        itemShade.gameObject.SetActive(false);
        // The tile becomes the bought bomb, is protected, and is marked with a TilePurchased
        // component. The effect plays only if an effect manager exists.
        boughtBombTargetTile.isProtected = true;
        boughtBombTargetTile.SetTileType(boughtBombType);
        boughtBombTargetTile.gameObject.AddComponent<TilePurchased>();

        GameSceneEffectManager sceneEffectManager = GameSceneEffectManager.Instance;
        if (sceneEffectManager != null)
        {
            sceneEffectManager.ShowEffect(sceneEffectManager.endingBlockDisappear, boughtBombTargetTile.transform.localPosition, 0);
        }

        // Scales up to 1.3 in 0.15 s; biggerBombAnimationEnded then scales it back.
        TweenScale scaleTween = TweenScale.Begin(boughtBombTargetTile.gameObject, 0.15f, new Vector3(1.3f, 1.3f, 1f));
        scaleTween.method = UITweener.Method.EaseOut;
        scaleTween.steeperCurves = true;
        scaleTween.callWhenFinished = new System.Action(biggerBombAnimationEnded).Method.Name;
        scaleTween.eventReceiver = gameObject;
    }

    private void biggerBombAnimationEnded()
    {
        TweenScale scaleTween = TweenScale.Begin(boughtBombTargetTile.gameObject, 0.15f, Vector3.one);
        scaleTween.method = UITweener.Method.EaseIn;
        scaleTween.steeperCurves = true;
        // Status returns to Stopped as the shrink starts, not when it ends. This releases the next
        // waiting BoughtBombAnimation.
        GameManager.Instance.gameStatus = EGameStatus.Stopped;
    }

    private void readyAimUI()
    {
        // Replaces every aim and decay dictionary and clears queuedAimDic. maxRow, maxCol,
        // tileBoard and atlas must be set before this runs. The decay dictionaries are left empty
        // here.
        aimSpriteDic = new Dictionary<string, UISprite>();
        aimUpperSpriteDic = new Dictionary<string, UISprite>();
        aimCoverSpriteDic = new Dictionary<string, UISprite>();
        aimUnderSpriteDic = new Dictionary<string, UISprite>();
        aimUpperEffectSpriteDic = new Dictionary<string, UISprite>();
        queuedAimDic = new Dictionary<TileAimParameter, float>();
        decayWarningSpriteDic = new Dictionary<string, UISprite>();
        decayWormSpriteDic = new Dictionary<string, UISprite>();

        for (int col = 0; col < maxCol; col++)
        {
            for (int row = 0; row < maxRow; row++)
            {
                // Each cell gets five hidden sprites at depths 7, 309, 310, 311 and 312, so they
                // stack in a fixed order on the board.
                UISprite aimSprite = makeSprite(row, col, aimSpriteDic, 7, "AIM");
                aimSprite.gameObject.SetActive(false);

                UISprite upperSprite = makeSprite(row, col, aimUpperSpriteDic, 310, "UPP");
                upperSprite.gameObject.SetActive(false);

                UISprite coverSprite = makeSprite(row, col, aimCoverSpriteDic, 311, "COVER");
                coverSprite.gameObject.SetActive(false);

                UISprite upperEffectSprite = makeSprite(row, col, aimUpperEffectSpriteDic, 312, "UPEFF");
                upperEffectSprite.spriteName = "bomb_aim_circle";
                upperEffectSprite.gameObject.SetActive(false);

                UISprite underSprite = makeSprite(row, col, aimUnderSpriteDic, 309, "JEL");
                // The under sprite is 7% larger, truncated to an int. An 80-unit tile gives 85.
                float width = underSprite.width * 1.07f;
                float height = underSprite.height * 1.07f;
                underSprite.width = (int)width;
                underSprite.height = (int)height;
                underSprite.gameObject.SetActive(false);
            }
        }
    }

    private UISprite makeSprite(int _row, int _col, Dictionary<string, UISprite> _targetDic, int _depth, string _name)
    {
        // Every grid sprite starts as "bomb_block_aim" at tile size. Dictionary.Add throws if that
        // cell already has an entry in the target dictionary.
        UISprite sprite = NGUITools.AddSprite(tileBoard, atlas, "bomb_block_aim");
        sprite.transform.localPosition = Utility.PositionWithRowNCol(_row, _col);
        sprite.width = GameManager.Instance.tileWidth;
        sprite.height = GameManager.Instance.tileHeight;
        sprite.depth = _depth;
        sprite.name = _name + " / " + _row.ToString() + "," + _col.ToString();
        string key = makeHashKey(_row, _col);
        _targetDic.Add(key, sprite);
        return sprite;
    }

    private void startAiming(Tile _t, bool _active)
    {
    }

    private void setIsAimedDelay(Tile _t, ETileType _type, bool _isCombo, bool _decayed, bool _isFirstTarget, float _time)
    {
        // The request is recorded before the timer starts, so removing it from queuedAimDic in the
        // meantime cancels it.
        TileAimParameter param = new TileAimParameter(_t, _type, _isCombo, _decayed, _isFirstTarget);
        queuedAimDic.Add(param, _time);
        this.Invoke("delayedSetIsAimed", param, _time);
    }

    private void delayedSetIsAimed(TileAimParameter _param)
    {
        // Applies the aim only if the request is still recorded, then removes it.
        if (queuedAimDic.ContainsKey(_param))
        {
            setIsAimed(_param.tile, _param.aimType, _param.isComposed, _param.isDecayed, _param.isFirstTarget);
            queuedAimDic.Remove(_param);
        }
    }
}
