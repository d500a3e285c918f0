/*
 * A button that does its own hit testing instead of getting UI events: a caller passes touch
 * positions to pushDown, then calls pushUp to click or pushCancel to abort. Subclasses override
 * OnClick, and may override initButtonAndSetAreaSprite, which Start runs.
 */
using UnityEngine;

public class MapButtonWithoutUIButton : MonoBehaviour {

    bool isPushedDown = false;

    public bool isEnabled
    {
        get
        {
            return mIsEnabled;
        }
        set
        {
            mIsEnabled = value;           
        }
    }
    private bool mIsEnabled;

    UIButtonAnimationSH scaleAnimator = null;
    UISprite asdfsprite;

    public UISprite areaSprite;

    void Awake()
    {
        scaleAnimator = gameObject.GetComponent<UIButtonAnimationSH>();
    }

    // Use this for initialization
    void Start()
    {
        initButtonAndSetAreaSprite();
    }



    protected virtual void initButtonAndSetAreaSprite()
    {
        mIsEnabled = true;

    }
    protected bool isTouched(Vector3 _pos, float _scale)
    {
        if (!gameObject.activeSelf) return false;

        // The hit box is areaSprite's size centered on localPosition, widened by 13 units per
        // side, all scaled by _scale; with scale 1 and a 100 by 50 sprite at the origin, x must
        // lie strictly between -63 and 63 and y between -38 and 38.
        float margin = 13.0f * _scale;

        Vector3 center = gameObject.transform.localPosition * _scale;
        float width = areaSprite.width * _scale;
        float height = areaSprite.height * _scale;

        if (_pos.x > (center.x - ((width * 0.5f) + margin))
            && _pos.x < (center.x + ((width * 0.5f) + margin))
            && _pos.y > (center.y - ((height * 0.5f) + margin))
            && _pos.y < (center.y + ((height * 0.5f) + margin)))
        {
            return true;
        }

        return false;
    }

    public virtual bool pushDown(Vector3 _pos, float _scale)
    {
        // TouchDown => isPushedDown
        if (mIsEnabled && isTouched(_pos, _scale))
        {
            isPushedDown = true;
            if (scaleAnimator != null)
            {
                scaleAnimator.OnPress(true);
            }
        }
        else
        {
            isPushedDown = false;
        }

        return isPushedDown;
    }

    public virtual void pushUp()
    {
        // The click fires only if the press began on the button; the pressed state is reset
        // afterwards either way.
        if (isPushedDown)
        {
            OnClick();
        }

        pushCancel();

    }

    public virtual void pushCancel()
    {
        if (scaleAnimator != null)
        {
            scaleAnimator.OnPress(false);
        }
        isPushedDown = false;
    }


    protected virtual void OnClick()
    {

        CGLog.Error("Use Without Overriding");
    }

}
