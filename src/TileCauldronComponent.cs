/*
 * Collects the bomb types put into a cauldron and turns a pair of them into one combined bomb
 * type, and also maps a combined type back to its two ingredient bombs. AddBomb appends to a list
 * that Awake creates, and GetCombineBomb reads that list. The static GetCombineBombRecipe uses no
 * instance state. Both lookups hold the same six pairings of the M4, M5 and M6 bombs.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 특수블럭의 두가지 요리법을 가진 cauldron 컴포넌트
/// </summary>
public class TileCauldronComponent : MonoBehaviour
{
    /// <summary>
    /// Ingredients in the order they were added. Duplicates are kept, since a pair of the same bomb
    /// is a valid recipe.
    /// </summary>
    private List<ETileType> combineBombList;
    private int mCauldronID;

    void Awake()
    {
        combineBombList = new List<ETileType>();
    }

    public int cauldronID
    {
        get { return mCauldronID; }
        set { mCauldronID = value; }
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Needs Awake to have run first, because the list is only created there. Nothing limits how
    /// many bombs are added.
    /// </summary>
    public void AddBomb(ETileType bombType)
    {
        combineBombList.Add(bombType);
    }

    /// <summary>
    /// The result depends on the count: an empty or null list gives Invalid, one bomb is returned
    /// unchanged, two are matched against the recipes, and three or more give Invalid.
    /// </summary>
    public ETileType GetCombineBomb()
    {
        if (combineBombList == null || combineBombList.Count == 0)
            return ETileType.Invalid;

        if( combineBombList.Count == 1)
        {
            return combineBombList[0];
        }

        // Matching ignores order, so M5 then M4 and M4 then M5 both give Bomb_Explosive_Chess. A
        // pair that no branch names, such as one holding a bomb other than M4, M5 or M6, stays
        // Invalid.
        if(combineBombList.Count == 2)
        {
            ETileType bomb = combineBombList[0];
            ETileType otherBomb = combineBombList[1];

            ETileType retType = ETileType.Invalid;

            //M4 M4
            if(bomb == ETileType.Bomb_M4 && otherBomb == ETileType.Bomb_M4)
            {
                retType = ETileType.Bomb_Explosive_3COMBO;
            }
            // M4 M5
            else if((bomb == ETileType.Bomb_M4 && otherBomb == ETileType.Bomb_M5) || (bomb == ETileType.Bomb_M5 && otherBomb == ETileType.Bomb_M4))
            {
                retType = ETileType.Bomb_Explosive_Chess;
            }
            // M4 M6
            else if ((bomb == ETileType.Bomb_M4 && otherBomb == ETileType.Bomb_M6) || (bomb == ETileType.Bomb_M6 && otherBomb == ETileType.Bomb_M4))
            {
                retType = ETileType.Bomb_Explosive_CrossDiagonal;
            }
            // M5 M5
            else if(bomb == ETileType.Bomb_M5 && otherBomb == ETileType.Bomb_M5)
            {
                retType = ETileType.Bomb_Explosive_Clear;
            }
            // M5 M6
            else if ((bomb == ETileType.Bomb_M5 && otherBomb == ETileType.Bomb_M6) || (bomb == ETileType.Bomb_M6 && otherBomb == ETileType.Bomb_M5))
            {
                retType = ETileType.Bomb_Explosive_7COMBO;
            }
            // M6 M6
            else if (bomb == ETileType.Bomb_M6 && otherBomb == ETileType.Bomb_M6)
            {
                retType = ETileType.Bomb_Explosive_5COMBO;
            }

            return retType;
        }


        return ETileType.Invalid;
    }

    /// <summary>
    /// Returns a list with two entries on every path, and both entries are Invalid when the type is
    /// not a combined bomb.
    /// </summary>
    static public List<ETileType> GetCombineBombRecipe(ETileType combineType)
    {
        List<ETileType> retList = new List<ETileType>();

        // 조합 폭탄과 관련 없으면
        if(combineType < ETileType.Bomb_Explosive_3COMBO || combineType > ETileType.Bomb_Explosive_5COMBO)
        {
            // The range check relies on every combined type lying between Bomb_Explosive_3COMBO
            // and Bomb_Explosive_5COMBO in enum order.
            retList.Add(ETileType.Invalid);
            retList.Add(ETileType.Invalid);
            return retList;
        }

        // A value inside that range that no case names keeps both entries at Invalid.
        ETileType bombType = ETileType.Invalid;
        ETileType otherBombType = ETileType.Invalid;

        switch (combineType)
        {
            // M4 M4
            case ETileType.Bomb_Explosive_3COMBO:
                {
                    bombType = ETileType.Bomb_M4;
                    otherBombType = ETileType.Bomb_M4;
                }
                break;
            // M4 M5
            case ETileType.Bomb_Explosive_Chess:
                {
                    bombType = ETileType.Bomb_M4;
                    otherBombType = ETileType.Bomb_M5;
                }
                break;
            // M4 M6
            case ETileType.Bomb_Explosive_CrossDiagonal:
                {
                    bombType = ETileType.Bomb_M4;
                    otherBombType = ETileType.Bomb_M6;
                }
                break;
            // M5 M5
            case ETileType.Bomb_Explosive_Clear:
                {
                    bombType = ETileType.Bomb_M5;
                    otherBombType = ETileType.Bomb_M5;
                }
                break;
            // M6 M5
            case ETileType.Bomb_Explosive_7COMBO:
                {
                    // This entry lists M6 before M5. GetCombineBomb accepts either order, so the
                    // two lookups still agree.
                    bombType = ETileType.Bomb_M6;
                    otherBombType = ETileType.Bomb_M5;
                }
                break;
            // M6 M6
            case ETileType.Bomb_Explosive_5COMBO:
                {
                    bombType = ETileType.Bomb_M6;
                    otherBombType = ETileType.Bomb_M6;
                }
                break;
        }

        retList.Add(bombType);
        retList.Add(otherBombType);

        return retList;
    }
}
