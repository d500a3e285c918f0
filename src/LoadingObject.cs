/*
 * Spins the sprite, or the texture if there is no sprite, endlessly around z: 359 degrees over 4
 * s, linear and looping. Nothing spins when neither is assigned.
 */
using UnityEngine;

public class LoadingObject : MonoBehaviour
{
    public UISprite sp;
    public UITexture texture;

    void Start()
    {
        GameObject objectToRotate = null;
        if (sp != null)
        {
            objectToRotate = sp.gameObject;
        }
        else if(texture != null)
        {
            objectToRotate = texture.gameObject;
        }

        if( objectToRotate != null )
        { 
            TweenRotation tween = TweenRotation.Begin(objectToRotate, 4f, Quaternion.Euler(new Vector3(0f, 0f, 359f)));
            tween.method = UITweener.Method.Linear;
            tween.steeperCurves = true;
            tween.style = UITweener.Style.Loop;
        }
    }

    void Update()
    {
    }
}
