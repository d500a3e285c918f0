/*
 * Animated arrow sprite that points in a gravity direction. SetSize stores the base sprite size
 * used by ScaleUpDown, so it should be set before SetDirection. SetDirection picks a turning sense
 * and restarts two coroutines: Rotate turns the arrow toward the new direction at 180 degrees per
 * second, and ScaleUpDown pulses its size once over one second.
 */
using System.Collections;
using UnityEngine;

public class GravityArrow : MonoBehaviour {

    public UISprite sprite;
    public Vector3 direction;
    /// <summary>
    /// +1 rotates counterclockwise about the forward axis and -1 clockwise; SetDirection chooses
    /// it.
    /// </summary>
    float rotate_direction_countclockwise;
    float width;
    float height;

    void Awake()
    {
        sprite = GetComponent<UISprite>();
    }

    public void SetSize(float width, float height)
    {
        this.width = width;
        this.height = height;
    }

    public void SetDirection(Vector3 dir)
    {
        this.direction = dir;

        Vector3 cur = transform.right;
        Vector3 dst = direction;

        // The exact comparisons only match axis-aligned vectors. For example, facing right (x = 1)
        // toward down (y = -1) turns clockwise (-1). Any pair not listed, such as a half turn,
        // defaults to +1.
        if( cur.normalized.x ==  1.0f && dst.normalized.y == -1.0f ) rotate_direction_countclockwise = -1.0f;
        else if( cur.normalized.x ==  1.0f && dst.normalized.y ==  1.0f ) rotate_direction_countclockwise =  1.0f;
        else if( cur.normalized.y ==  1.0f && dst.normalized.x ==  1.0f ) rotate_direction_countclockwise = -1.0f;
        else if( cur.normalized.y ==  1.0f && dst.normalized.x == -1.0f ) rotate_direction_countclockwise =  1.0f;
        else if( cur.normalized.x == -1.0f && dst.normalized.y ==  1.0f ) rotate_direction_countclockwise =  1.0f;
        else if( cur.normalized.x == -1.0f && dst.normalized.y == -1.0f ) rotate_direction_countclockwise = -1.0f;
        else if( cur.normalized.y == -1.0f && dst.normalized.x ==  1.0f ) rotate_direction_countclockwise =  1.0f;
        else if( cur.normalized.y == -1.0f && dst.normalized.x == -1.0f ) rotate_direction_countclockwise = -1.0f;
        else rotate_direction_countclockwise = 1.0f;

        System.Func<IEnumerator> rotateFunc = Rotate;
        // Stopping by method name ends a rotation or pulse left from an earlier call.
        // StopCoroutine with a string only finds coroutines started by the string overload, so
        // both calls use the name.
        StopCoroutine( rotateFunc.Method.Name);
        StartCoroutine(rotateFunc.Method.Name);

        System.Func<IEnumerator> scaleFunc = ScaleUpDown;
        StopCoroutine( scaleFunc.Method.Name);
        StartCoroutine(scaleFunc.Method.Name);
    }

    IEnumerator Rotate()
    {
        Vector3 cur = transform.right;
        Vector3 dst =  direction;
        float angle = Vector3.Angle( cur, dst );


        // Turns until within 5 degrees, then snaps exactly to the target; at 60 fps each frame
        // turns 3 degrees.
        while( angle > 5.0f )
        {
            transform.Rotate(Vector3.forward, rotate_direction_countclockwise * 180 * Time.deltaTime);

            angle = Vector3.Angle( transform.right, dst);

            yield return null;
        }

        transform.right = dst;
    }

    IEnumerator ScaleUpDown()
    {
        float accumTime = 0.0f;
        float maxSize = 1.0f;
        float alphaFrom = 0.0f;

        TweenAlpha tweener = GetComponent<TweenAlpha>();

        while(accumTime < 1.0f)
        {
            accumTime += Time.deltaTime;
            // sin(180° * t) rises from 0 to 1 at t = 0.5 s and falls back toward 0 at 1 s. With
            // maxSize 1 the sprite doubles mid-pulse, e.g. a width of 40 reaches 80.
            float sin = Mathf.Sin(180*accumTime*Mathf.Deg2Rad);
            sprite.width  = (int)((width) * (1 + sin * maxSize));
            sprite.height = (int)((height) * (1 + sin * maxSize));

            // While pulsing, the alpha tween is held off and the sprite forced opaque; the tween
            // is re-enabled after the pulse.
            if(tweener)
            {
                tweener.enabled = false;
                sprite.alpha = 1f;
            }
            yield return null;
        }

        if(tweener)
        {
            tweener.enabled = true;
        }

        // Restores the exact base size, since the last frame's sine rarely lands on zero.
        sprite.width  = (int)(width);
        sprite.height = (int)(height);
    }
}
