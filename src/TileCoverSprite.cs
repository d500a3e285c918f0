/*
 * Shows a cover sprite over a tile. For Bubble, setTileCoverTexture stores the type and names,
 * sizes and layers the sprite from coverSrc and the game's tile size. Any other type only hides
 * the sprite. coverSrc picks a name by type and logs a warning on each call. stopMotionEnded swaps
 * in a final frame name and removes a StopMotionSprite.
 */
using UnityEngine;

public class TileCoverSprite : MonoBehaviour {
    float timer = 0.0f;
    // 폭탄과 커버가 합쳐질 때 플레이 한 적이 있는가?
    bool animationPlayed = false;

    ETileType type;

    public UISprite sp;

    public static string coverSrc(ETileType _type)
    {
        return coverSrc( _type, 0, true );
    }

    public static string coverSrc(ETileType _type, int _count, bool _aniPlayed)
    {
        int animationNum = (int)_type;
        if(_type == ETileType.CrystalWeakVirus)
        {
            animationNum -= 1;
        }

        string coverName = string.Empty;

        switch( _type ) {
            case ETileType.Bubble:
                coverName = "cover_bubble";
                break;
            default:
                coverName = "obs_107";
                break;
        }
        CGLog.Warning("Cover NAME: " + coverName + " / " + _type + " / " + _count);

        return coverName;
    }

    public void setTileCoverTexture(ETileType _type, int _count)
    {
        type = _type;
        if( _type == ETileType.Bubble ) {
            sp.alpha = 1.0f;

            sp.spriteName = TileCoverSprite.coverSrc( _type, _count, animationPlayed );
            sp.width = GameManager.Instance.tileWidth;
            sp.height = GameManager.Instance.tileHeight;
            sp.depth = 12;
        }
        else
            sp.alpha = 0.0f;
    }

    void stopMotionBegan()
    {

    }

    void stopMotionPassed()
    {

    }

    void stopMotionEnded()
    {
        // The name is built from the integer value of the type that setTileCoverTexture stored,
        // followed by a _3 suffix.
        sp.spriteName = "obs_" + ((int)type).ToString() + "_3";

        var ss = sp.gameObject.GetComponent<StopMotionSprite>();
        if (ss != null)
            Destroy(ss);
    }
}
