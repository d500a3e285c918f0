/*
 * Shows a shield sprite over a tile at 1.1 times tile size. removeSheild fades and enlarges the
 * sprite, then destroys the object, and OnDestroy destroys the sprite too.
 */
using UnityEngine;

public class TileBombSheild : MonoBehaviour {

    UISprite sheildSprite;

    void Awake () {
        sheildSprite = NGUITools.AddSprite(this.gameObject,AtlasLoader.Loader.atlas,"obs_110");
        Vector3 size = GameManager.Instance.GetTileSize() * 1.1f;
        sheildSprite.width = (int)size.x;
        sheildSprite.height = (int)size.y;
        sheildSprite.depth = 10;
    }

    public void removeSheild(){
        TweenAlpha tweenAlpha = TweenAlpha.Begin(sheildSprite.gameObject,0.35f,0f);
        // NGUI calls fadeOutEnded on this object when the 0.35 s fade ends, after the 0.3 s scale
        // has finished.
        tweenAlpha.callWhenFinished = "fadeOutEnded";
        tweenAlpha.eventReceiver = this.gameObject;
        TweenScale.Begin(sheildSprite.gameObject,0.3f, GameManager.Instance.GetTileSize() * 1.5f);
    }

    void fadeOutEnded(){
        Destroy(this.gameObject);
    }

    void OnDestroy(){
        Destroy(sheildSprite.gameObject);
    }
}
