/*
 * Shows one bomb-making target: the target tile's sprite, the two ingredient sprites from its
 * cauldron recipe, and a remaining count that turns into a check mark at zero. Setting targetType
 * redraws the sprites, and setting count switches between label and check.
 */
using UnityEngine;
using System.Collections.Generic;

public class MakeBombTargetObject : MonoBehaviour {

    public UISprite bomb1Sprite = null;
    public UISprite bomb2Sprite = null;
    public UISprite targetBombSprite = null;
    public UISprite checkSprite = null;
    public UILabel countLabel = null;

    private ETileType mTargetType;
    private int mCount;
    private int blockWidth;
    private int blockHeight;

    public ETileType targetType
    {
        get { return mTargetType; }
        set { 
            mTargetType = value;
            // A type whose integer value is 0 leaves the sprites untouched.
            if((int)mTargetType != 0)
            {
                resetTargetSprite();
            }
            
        }
    }

    void resetTargetSprite()
    {
        string targetSpriteName = null;

        // Values 101 to 200 use obstacle sprite names, all others tile sprite names; the size
        // comes from Awake, 32 by 35.
        if ((int)mTargetType > 100 && (int)mTargetType < 201)
        {
            targetSpriteName = TileObsSprite.obsSrc(mTargetType);
        }
        else
        {
            targetSpriteName = TileSprite.GetTileSpriteName(mTargetType);
        }
        
        targetBombSprite.spriteName = targetSpriteName;
        targetBombSprite.width = blockWidth;
        targetBombSprite.height = blockHeight;

        List<ETileType> combineBombRecipe = TileCauldronComponent.GetCombineBombRecipe(mTargetType);

        // Reads the first two recipe entries; unless both are valid, both ingredient sprites are
        // blanked.
        if(combineBombRecipe[0] != ETileType.Invalid && combineBombRecipe[1] != ETileType.Invalid)
        {
            string sprite1 = TileSprite.GetTileSpriteName(combineBombRecipe[0]);
            bomb1Sprite.spriteName = sprite1;

            string sprite2 = TileSprite.GetTileSpriteName(combineBombRecipe[1]);
            bomb2Sprite.spriteName = sprite2; 
        }   
        else
        {
            bomb1Sprite.spriteName = string.Empty;
            bomb2Sprite.spriteName = string.Empty;
        }
        

    }

    public int count
    {
        get { return mCount; }
        set
        {
            mCount = value;
            // Negative values are clamped to 0: setting -2 stores 0, shows the check sprite and
            // hides the label, which still reads 0.
            if(value <= 0)
            {
                checkSprite.alpha = 1.0f;
                countLabel.alpha = 0.0f;
                mCount = 0;
                countLabel.text = mCount.ToString();
            }
            else
            {
                checkSprite.alpha = 0.0f;
                countLabel.alpha = 1.0f;
                countLabel.text = mCount.ToString();
            }
        }
    }

     void Awake()
    {
        blockWidth = 32;
        blockHeight = 35;

        // Goes through the setter so the check sprite shows from the start.
        count = 0;
    }

     /// <summary>
     /// Shifts the depth of the target sprite, check sprite and label; the ingredient sprites keep
     /// theirs.
     /// </summary>
     public void addDepth(int _addedValue)
     {
         targetBombSprite.depth += _addedValue;
         checkSprite.depth += _addedValue;
         countLabel.depth += _addedValue;
     }

}
