/*
 * Places a swamp sprite and a spinning yellow effect sprite on the tile board for each magic swamp
 * coordinate in the map data, then turns every effect sprite each frame. Bombs reported at swamp
 * cells through PushBomb are queued as enchant candidates, at most one per swamp entry.
 * MakeEnchantPopup opens a popup sized to that queue, and PopBomb hands the candidates back one at
 * a time. Start must run before the query and queue methods, since it creates the collections.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MagicSwampManager : MonoBehaviour {

    private static MagicSwampManager _Instance;
    public static MagicSwampManager Instance { 
        get 
        { 
            // Caches the first MagicSwampManager found in the scene; if none exists it stays null
            // and the search repeats on each access.
            if(_Instance == null)
            {
                _Instance = GameObject.FindObjectOfType<MagicSwampManager>();
            }
            return _Instance; 
        }  
    }

    private List<StCoordData> swampDataList = null;
    /// <summary>
    /// Keys are the same StCoordData objects held in swampDataList; StCoordData has no equality
    /// override, so keys match by reference.
    /// </summary>
    private Dictionary<StCoordData, ETileType> enchantCandidateDic = null;
    /// <summary>
    /// Base swamp sprites per coordinate, kept so removeAllSwamp can destroy them.
    /// </summary>
    private Dictionary<StCoordData, UISprite> swampSpriteList = null;
    private List<UISprite> swampAniSpriteList = null;

    private float rotateTimer = 0;

    public GameObject tileBoard;
    public MagicSwampEnchantPopup enchantPopupSample;

     private UIPanel uiPanel=null;

    void Awake()
    {
        // MakeEnchantPopup uses this panel as the parent of new popups.
        uiPanel = UIPanelFinder.Panel;
    }

	// Use this for initialization
	void Start () {
        // A null or empty list skips sprite creation, but the collections below are created either
        // way.
        swampDataList = GameManager.mapData.getMagicSwampPosDataList();
        enchantCandidateDic = new Dictionary<StCoordData,ETileType>();
        swampSpriteList = new Dictionary<StCoordData, UISprite>();
        swampAniSpriteList = new List<UISprite>();

        if(swampDataList != null && swampDataList.Count > 0)
        {
            makeSwamp();
        }

        rotateTimer = 0.0f;
	}

    private void makeSwamp()
    {
        UIAtlas atlas = AtlasLoader.Loader.atlas;

        foreach (var swampData in swampDataList)
        {
            swampSpriteList.Add(swampData, makeSwampSprite(swampData.row, swampData.col, atlas));
        }
    }

    private UISprite makeSwampSprite(int _row, int _col, UIAtlas _atlas )
    {
        // Base sprite at depth 1, sized to one tile and placed at the tile position for its row
        // and column.
        UISprite tempSprite = NGUITools.AddSprite(tileBoard, _atlas,"magicswamp");
        tempSprite.width = GameManager.Instance.tileWidth;
        tempSprite.height = GameManager.Instance.tileHeight;
        tempSprite.depth = 1;        
        tempSprite.transform.localPosition = Utility.PositionWithRowNCol(_row, _col);

        // 회전하는 이펙트.
        UISprite effectSprite = NGUITools.AddSprite(tileBoard, _atlas, "boss_block_back");
        // The effect sits at depth 2, above the base sprite at the same position; only the effect
        // is kept for rotation.
        effectSprite.width = GameManager.Instance.tileWidth;
        effectSprite.height = GameManager.Instance.tileHeight;
        effectSprite.depth = 2;
        effectSprite.color = Color.yellow;
        effectSprite.alpha = 0.7f;
        effectSprite.flip = UIBasicSprite.Flip.Horizontally;
        effectSprite.transform.localPosition = tempSprite.transform.localPosition;
        swampAniSpriteList.Add(effectSprite);

        return tempSprite;
    }

    void Update()
    {
        rotateTimer += Time.deltaTime;

        float rotateDuration = 11.0f;
        // Subtracting keeps the leftover time, so the spin stays smooth; one full turn takes 11
        // seconds.
        if(rotateTimer > rotateDuration)
        {
            rotateTimer -= rotateDuration;
        }

        // Angle grows linearly with time: at 2.75 seconds it is 90 degrees, at 5.5 seconds 180.
        float newAngle = rotateTimer * (360.0f / rotateDuration);
        if(newAngle > 360.0f)
        {
            newAngle -= 360.0f;
        }
        

        Quaternion newRotation = Quaternion.Euler(new Vector3(0,0, newAngle));
        foreach (var swampAniSprite in swampAniSpriteList)
        {
            // Sets the world rotation around Z, the same angle for every effect sprite.
            swampAniSprite.transform.rotation = newRotation;
        }
    }

    /// <summary>
    /// Scans the map's swamp coordinates and returns true at the first match; removeAllSwamp leaves
    /// this list as it is.
    /// </summary>
    public bool isSwampExist(int _row, int _col)
    {
        foreach(var swampData in swampDataList)
        {
            if(swampData.row == _row && swampData.col == _col)
            {
                return true;
            }
        }

        return false;
        
    }

    /// <summary>
    /// Destroys base and effect sprite objects and empties both sprite collections; queued
    /// candidates stay.
    /// </summary>
    public void removeAllSwamp()
    {
        foreach (KeyValuePair<StCoordData, UISprite> entry in swampSpriteList)
        {
            UISprite uiSprite = entry.Value;
            GameObject.Destroy(uiSprite.gameObject);
        }

        swampSpriteList.Clear();

        foreach (var uiSprite in swampAniSpriteList)
        {
            GameObject.Destroy(uiSprite.gameObject);
        }

        swampAniSpriteList.Clear();

    }

    // magicSwamp에서 bomb을 받는 함수
    public void PushBomb(int _row, int _col, ETileType bombType)
    {
        // Queues the bomb only when the cell is a swamp entry not yet holding one; a push to a
        // non-swamp or occupied cell does nothing.
        foreach (StCoordData swampCoord in swampDataList)
        {
            if ((swampCoord.row == _row && swampCoord.col == _col)
                && enchantCandidateDic.ContainsKey(swampCoord) == false)
            {
                enchantCandidateDic.Add(swampCoord, bombType);
                break;// 하나 처리가 되면.
            }
        }
    }

    ETileType RandomEnchantBomb()
    {
        // With int arguments the upper bound is excluded, so index is 1 to 5 and the result has
        // value 8 to 12; index 3 gives 10.
        int index = UnityEngine.Random.Range(1, 6);
        ETileType newTileType = (ETileType)(7 + index);
        if ((int)newTileType >= 13)
        {
            newTileType = ETileType.Normal;
        }
        return newTileType;
    }

    /// <summary>
    /// Removes and returns the first candidate the enumeration yields, with its type in tileType;
    /// returning right after Remove keeps the enumerator from running on the changed dictionary.
    /// With no candidates it returns null and Normal.
    /// </summary>
    public StCoordData PopBomb(out ETileType tileType )
    {
        foreach (var candidate in enchantCandidateDic)
        {
            var swampCoord = candidate.Key;
            tileType = candidate.Value;
            enchantCandidateDic.Remove(swampCoord);
            return swampCoord;
        }
        tileType = ETileType.Normal;
        return null;
    }

    public void MakeEnchantPopup()
    {
        // The manager reference is set on the sample before cloning, so the copy under the panel
        // carries it.
        if (enchantCandidateDic.Count <= 0) return;

        GameObject root = uiPanel.gameObject;

        enchantPopupSample.magicSwampManager = this;
        GameObject popup = NGUITools.AddChild(root, enchantPopupSample.gameObject);
        
        MagicSwampEnchantPopup swampEnchantPopup = popup.GetComponent<MagicSwampEnchantPopup>();
        swampEnchantPopup.SetData(enchantCandidateDic.Count);
    }

    public void EnchantBomb(int row, int col)
    {
        // Asks TileManager to animate the cell into a randomly chosen enchanted bomb.
        TileManager.Instance.MakeEnachantBombAniamtion(row, col, RandomEnchantBomb());       
    }

    public void RemoveBomb(int row, int col)
    {
        // Same animation, but turning the cell back into a Normal tile.
        TileManager.Instance.MakeEnachantBombAniamtion(row, col, ETileType.Normal);
    }

    public Boolean IsExistCandidateBomb()
    {
        if(enchantCandidateDic.Count > 0)
        {
            return true;
        }

        return false;
    }
}
