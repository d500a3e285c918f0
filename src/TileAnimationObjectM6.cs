/*
 * Plays an M6 blast: a large particle burst at the target, then every tile explodes at once, with
 * a centre effect on the target and a regular effect on the others.
 */
using UnityEngine;

public class TileAnimationObjectM6 : TileAnimationObject{
    UISprite effectSprite;
    override protected void setTime(){
        base.setTime();
        waitingTime = 0.24f;
        startAnimationTime = 0.06f;
    }

    override protected void playStartAnimation(){
        base.playStartAnimation();
        ParticleSystem particleSystem = effectManager.ShowEffect(effectManager.m6Effect, targetTile.transform.localPosition, false);
        // The burst is scaled by 2.2 times Utility.WindowScaleFactor before it plays.
        Vector3 scale = new Vector3(2.2f,2.2f,2.2f) * Utility.WindowScaleFactor;
        particleSystem.transform.localScale = scale;
        particleSystem.Play();
    }

    override protected void playEachTileAnimation(){
        base.playEachTileAnimation();
        foreach(Tile t in tileDic.Values){
            playTileAnimation(t);
        }
        // A protected target plays the first-shot sound; otherwise the second-shot sound plays.
        if(targetTile.isProtected){
            sound.playSound(EGameSceneSound.M6Shoot_1st);
        }
        else{
            sound.playSound(EGameSceneSound.M6Shoot_2nd);
        }
    }

    override protected void playTileAnimation(Tile t){
        base.playTileAnimation(t);
        ParticleSystem particle = effectManager.m6Effect;
        if(t==targetTile){
            particle = effectManager.m6CenterEffect;
        }
        effectManager.ShowEffect(particle,t.transform.localPosition);
    }

    void fadeOutEnded(TweenAlpha _alpha){
        Destroy(_alpha.gameObject);
    }
}
