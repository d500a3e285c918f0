/*
 * Hosts a single stop-motion sprite animation frame under a chosen parent object. Awake takes the
 * shared atlas. Setting spriteName and then nameFormat creates the NGUI sprite and attaches a
 * StopMotionSprite that reports back to this object. When that animation ends without repeating,
 * the frame destroys itself.
 */
using UnityEngine;

// IOS StopMotion제어,
public class StopMotionMakerFrame : MonoBehaviour
{
    public GameObject parent
    {
        set
        {
            // The frame is reparented with unit scale and zero local position, so it sits exactly
            // at the parent's origin.
            gameObject.transform.parent = value.transform;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;
        }
    }

    private string mNameFormat;
    public string nameFormat
    {
        get
        {
            return mNameFormat;
        }

        // Set spriteName before this setter runs, because the sprite is built from
        // currentSpriteName at once. Each assignment adds another sprite and another component.
        set
        {
            mNameFormat = value;

            // A missing atlas is logged, but sprite creation still goes ahead.
            if (atlas == null)
            {
                CGLog.Error("ATLAS ISN'T LOADED");
            }

            // 스프라이트 만들기
            sprite = NGUITools.AddSprite(gameObject, atlas, currentSpriteName);
            sprite.transform.localPosition = Vector3.zero;
            sprite.MakePixelPerfect();
            // A fixed depth of 50 sets where the sprite draws among the NGUI widgets.
            sprite.depth = 50;

            // StopMotionSprite 컴포넌트 붙이기
            stopMotion = sprite.gameObject.AddComponent<StopMotionSprite>();
            stopMotion.nameFormat = mNameFormat;
            // This frame is given to the sprite component as its message receiver; stopMotionEnded
            // below acts on the component's isRepeat flag.
            stopMotion.messageReceiver = gameObject;
        }
    }

    private string currentSpriteName;
    public string spriteName
    {
        set
        {
            currentSpriteName = value;
        }
    }

    private UIAtlas atlas;
    private UISprite sprite;
    private StopMotionSprite stopMotion;
    public StopMotionSprite stopMotionComponent
    {
        get
        {
            return stopMotion;
        }
    }

	//////////////////////////////////////////////////////
	//	초기화
	//////////////////////////////////////////////////////
	void Awake()
	{
        atlas = AtlasLoader.Loader.atlas;
	}

    //////////////////////////////////////////////////////
    //	StopMotion 보내기 시작
    //////////////////////////////////////////////////////
    void stopMotionBegan()
    {
    }
    
    //////////////////////////////////////////////////////
    //	StopMotion 통과
    //////////////////////////////////////////////////////
    void stopMotionPassed()
    {
    }

    //////////////////////////////////////////////////////
    //	StopMotion 보내기 종료
    //////////////////////////////////////////////////////
    void stopMotionEnded()
    {
        // A repeating animation keeps its frame alive, and only a one-shot animation removes
        // itself when it finishes.
        if (stopMotion.isRepeat == false)
        {
            Destroy(gameObject);
        }
    }
}
