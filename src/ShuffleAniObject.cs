/*
 * Shows a pop-up shuffle banner. introAnimation scales the object up, and the text pops in shortly
 * after. The banner holds for a while, then scales down and notifies a receiver. Meanwhile Update
 * spins the back aura. Control moves through tween-finished callbacks and Invoke timers named by
 * string, so renaming introAnimationEnded, outroAnimation, outroAnimationEnded or textAppear
 * breaks the chain.
 */
using UnityEngine;

public class ShuffleAniObject : MonoBehaviour {
    public UISprite backAuraSprite;
    public UISprite frontAuraSprite;
    public UISprite textSprite;
    public bool isItemShuffle;

    private float timer = 0;
    private GameObject messageReceiver;
    private bool bombShuffle;
    /// <summary>
    /// Timeline from this call: the text appears at 0.25 s and the grow tween ends at 0.6 s. The
    /// shrink starts 1.5 s later, at about 2.1 s, and the receiver hears back at about 2.7 s.
    /// </summary>
    public void introAnimation(GameObject _messageReceiver, bool _bombShuffle) {
        if(isItemShuffle)
        {
            textSprite.spriteName = "item_shuffle_font";
        }else
        {
            textSprite.spriteName = "shuffle_font";
        }

        textSprite.alpha = 0;

        messageReceiver = _messageReceiver;
        gameObject.transform.localScale = new Vector3(0.005f, 0.005f, 1);
        TweenScale tw = TweenScale.Begin(gameObject, 0.6f, Vector3.one);
        tw.steeperCurves = true;
        tw.method = UITweener.Method.EaseOut;
        tw.callWhenFinished = "introAnimationEnded";
        tw.eventReceiver = gameObject;

        GameSceneEffectManager effect_mgr = GameSceneEffectManager.Instance;
        if(effect_mgr != null) {
            effect_mgr.ShowEffect(effect_mgr.shuffle, gameObject.transform.localPosition, 0);
        }

        this.bombShuffle = _bombShuffle;
        Invoke("textAppear", 0.25f);
    }

    void textAppear()
    {
        textSprite.alpha = 1;
        textSprite.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        TweenScale tw = TweenScale.Begin(textSprite.gameObject, 0.4f, Vector3.one);
        tw.method = UITweener.Method.EaseInOut;
        tw.steeperCurves = true;
    }

    void introAnimationEnded() {
        Invoke("outroAnimation", 1.5f);
    }

    void Update() {       
        timer += Time.deltaTime;

        float speed = 130f;
        float v = 360f / speed;
        // Wraps the timer every 360/130 ≈ 2.77 s so the angle stays within one turn; e.g. a timer
        // of 2.80 becomes about 0.03, giving an angle near 4 degrees.
        if(timer > v) {
            timer -= v;
        }

        float angle = timer * speed;
        backAuraSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
    }

    void outroAnimation() {
        TweenScale tw = TweenScale.Begin(gameObject, 0.6f, new Vector3(0.005f, 0.005f, 1));
        tw.steeperCurves = true;
        tw.method = UITweener.Method.EaseIn;
        tw.callWhenFinished = "outroAnimationEnded";
        tw.eventReceiver = gameObject;
    }

    void outroAnimationEnded() {
        if(messageReceiver != null) {
            // bombShuffle is handed back as received, and the banner stays in place at near-zero
            // scale.
            messageReceiver.SendMessage("shuffleAnimationEnded", this.bombShuffle);
        }
    }

}
