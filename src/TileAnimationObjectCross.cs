/*
 * Runs the base tile-animation sequence unchanged; the override only forwards to it.
 */
using UnityEngine;

public class TileAnimationObjectCross : TileAnimationObject{
    override protected void playEachTileAnimation(){
        base.playEachTileAnimation();
    }
}
