/*
 * Gravity marker on a tile. setDirection shows a sprite named after the direction's integer value,
 * and setting restCount shows the count in a red label. Both child widgets are created on first
 * use and destroyed with the tile.
 */
using UnityEngine;

public class GravityChangeTile : MonoBehaviour {

    private EGravityDirection mDirection;
    private UISprite gravitySprite;
    private UILabel gravityLabel;

    private int mRestCount;

    void Awake()
    {
        mDirection = EGravityDirection.Invalid;
        mRestCount = 0;
    }

    public void setDirection(EGravityDirection _dir)
    {
        // Repeat calls with the same direction do nothing; since Awake starts at Invalid, the
        // first other direction creates the sprite.
        if (mDirection == _dir)
            return;

        mDirection = _dir;

        string spriteName = "block_gravity_";
        // For example, a direction whose value is 2 uses the sprite block_gravity_2.
        spriteName += ((int)mDirection).ToString();

        if (gravitySprite == null)
        {
            gravitySprite = NGUITools.AddSprite(gameObject, AtlasLoader.Loader.atlas, spriteName);
            // Sized to one board tile and drawn at depth 9.
            gravitySprite.width = GameManager.Instance.tileWidth;
            gravitySprite.height = GameManager.Instance.tileHeight;
            gravitySprite.depth = 9;



        }
        else
        {
            gravitySprite.spriteName = spriteName;
        }

    }

    public EGravityDirection direction
    {
        get { return mDirection; }
    }

    public int restCount
    {
        set
        {
            mRestCount = value;
            if(gravityLabel == null)
            {
                gravityLabel = NGUITools.AddWidget<UILabel>(this.gameObject);
                gravityLabel.font = AtlasLoader.Loader.forText;
                gravityLabel.fontSize = 30;
                gravityLabel.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
                gravityLabel.transform.localPosition = new Vector3(17, 20, 0);
            }
            gravityLabel.text = value.ToString();
        }
        // Returns the stored value even before any label exists.
        get { return mRestCount; }
    }

    void OnDestroy()
    {
        if (gravitySprite != null)
            Destroy(gravitySprite.gameObject);

        if (gravityLabel != null)
            Destroy(gravityLabel.gameObject);
    }
}
