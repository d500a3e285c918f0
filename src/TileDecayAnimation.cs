/*
 * Plays a looping worm animation over a tile. Awake adds the sprite and its StopMotionSprite, and
 * startAnimation must then size it to the tile and start it. OnDestroy removes the sprite's
 * object.
 */
using UnityEngine;

public class TileDecayAnimation : MonoBehaviour
{
    StopMotionSprite stopMotion;

    void Awake()
    {
        UISprite sprite = NGUITools.AddSprite(gameObject, AtlasLoader.Loader.atlas, "worm_0");
        sprite.MakePixelPerfect();
        sprite.depth = 9;

        stopMotion = sprite.gameObject.AddComponent<StopMotionSprite>();
    }
    public void startAnimation(ETileColor _color)
    {
        Vector3 vec = GameManager.Instance.GetTileSize();
        stopMotion.forceWidth = (int)vec.x;
        stopMotion.forceHeight = (int)vec.y;
        stopMotion.frameCount = 6;
        // Six frames at 0.17 s each make one loop about 1.02 s long.
        stopMotion.frameTime = 0.17f;
        stopMotion.isRepeat = true;
        stopMotion.nameFormat = _color == ETileColor.Block ? "worm_block_0": "worm" ;
        stopMotion.startAnimation();
    }
    void OnDestroy()
    {
        Destroy(stopMotion.gameObject);
    }
}
