/*
 * Slides a popup sideways. Setup records its resting local position and parks it 620 units to the
 * right. moveIn tweens it back with an ease-out after a short delay. moveOut tweens it right with
 * an ease-in and hands the destroy flag to the base close only when that tween finishes.
 */
using UnityEngine;

public class PopupDrawMove : PopupBase {
    private Vector3 popupAppearPos;
    private Vector3 popupDisappearPos;

    private bool destoryWhenDisappear;

    protected override void initPopup() {
        base.initPopup();

        moveTime = 0.35f;

        popupAppearPos = popupObject.transform.localPosition;

        popupDisappearPos = popupAppearPos;
        // For example, a resting x of 0 gives a hidden x of 620.
        popupDisappearPos.x += 620f;

        popupObject.transform.localPosition = popupDisappearPos;
    }

    public override void moveIn() {
        base.moveIn();

        Invoke("MoveAppear", 0.05f);
    }

    private void MoveAppear() {
        TweenPosition tween = TweenPosition.Begin(popupObject, moveTime - 0.01f, popupAppearPos);
        tween.steeperCurves = true;
        tween.method = UITweener.Method.EaseOut;
    }

    public override void moveOut(bool _destroy) {
        // The flag is stored because the finish callback is called by name and takes no arguments.
        destoryWhenDisappear = _destroy;

        TweenPosition tween = TweenPosition.Begin(popupObject, moveTime - 0.01f, popupDisappearPos);
        tween.steeperCurves = true;
        tween.method = UITweener.Method.EaseIn;

        tween.callWhenFinished = "OnEndMoveDisappear";
        tween.eventReceiver = this.gameObject;
    }

    private void OnEndMoveDisappear() {
        // This calls the base version directly, so this override is not re-entered and no second
        // tween starts.
        base.moveOut(destoryWhenDisappear);
    }
}
