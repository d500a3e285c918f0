/*
 * Relays an animation event to code: OnEndAnimation logs the given id, then invokes whichever of
 * the two callbacks are set, in order.
 */
using UnityEngine;

public class AnimationEvent : MonoBehaviour
{
    public delegate void AnimationFinishedDelegate();
    public AnimationFinishedDelegate OnAnimationFinished;

    public delegate void AnimationFinishedWithGameObjectDelegate(GameObject go);
    public AnimationFinishedWithGameObjectDelegate OnAnimationFinishedWithGameObject;

    public void OnEndAnimation(string animationId)
    {
        Debug.Log("End Animation" + animationId);

        if (OnAnimationFinished != null)
        {
            OnAnimationFinished();
        }
        if (OnAnimationFinishedWithGameObject != null)
        {
            // Passes this component's own game object to the handler.
            OnAnimationFinishedWithGameObject(gameObject);
        }
    }
}
