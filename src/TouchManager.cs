/*
 * Tracks one pointer each frame, the first touch on iOS or Android and the left mouse button
 * elsewhere, as a status plus three screen positions: where the press began, the previous frame
 * and the current frame. Other code reaches the single scene instance through sharedManager, which
 * finds it on first use and caches it. The getters hand out positions converted to world space by
 * the main camera.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour {
	
	static TouchManager singletonInstance;
	
	Vector3 startPosition;
	
	Vector3 beforePosition;
	Vector3 touchedPosition;
	
	ETouchStatus touchStatus;
	
	public static TouchManager sharedManager {
		get
		{
			// The scene lookup runs only while the cache is empty; if no instance exists, it logs
			// and returns null, so callers must handle null.
			if(singletonInstance == null) {
				singletonInstance = FindObjectOfType(typeof(TouchManager)) as TouchManager;
				
				if(singletonInstance == null) {
					CGLog.Normal("TouchManager fetch FAIL.");
				}
			}
			return singletonInstance;
		}		
	}
	
	// Use this for initialization
	void Start () {
		// Starting at TouchEnded matters on desktop, because the mouse branch only begins a press
		// from TouchEnded.
		touchStatus = ETouchStatus.TouchEnded;
		startPosition = new Vector3(0, 0, 0);
		beforePosition = new Vector3(0, 0, 0);
		touchedPosition = new Vector3(0, 0, 0);
	}
	
	// Update is called once per frame
	void Update () {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Began)
                {
                    touchStatus = ETouchStatus.TouchBegan;
                    startPosition = new Vector3(touch.position.x, touch.position.y, 0);
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    touchStatus = ETouchStatus.TouchMoving;
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    touchStatus = ETouchStatus.TouchEnded;
                }

                // Shifting the last current position into beforePosition makes the pair a
                // one-frame movement delta. On mobile this happens only while a finger is down.
                beforePosition = touchedPosition;
                touchedPosition = new Vector3(touch.position.x, touch.position.y, 0);
            }
        }
        else
        {
            // A mouse press goes Began on the press frame, then Moving on the next frame whether
            // or not the cursor moved, then Ended on release.
            if (Input.GetMouseButtonDown(0) == true)
            {
                if (touchStatus == ETouchStatus.TouchEnded)
                {
                    touchStatus = ETouchStatus.TouchBegan;
                    startPosition = Input.mousePosition;
                }    
            }
            else if (touchStatus == ETouchStatus.TouchBegan)
            {
                touchStatus = ETouchStatus.TouchMoving;
            }
            else if (Input.GetMouseButtonUp(0) == true)
            {
                touchStatus = ETouchStatus.TouchEnded;
            }

            // This runs every frame, even with no button held, so touchedPosition follows the
            // cursor.
            beforePosition = touchedPosition;
            touchedPosition = Input.mousePosition;
        }
	}
	
	// 터치 시작시 터치 좌표 반환
	public Vector3 getStartPosition()
	{
		return Camera.main.ScreenToWorldPoint(startPosition);
	}
	
	// 현재 터치 좌표 반환
	public Vector3 getTouchedPosition()
	{
		return Camera.main.ScreenToWorldPoint(touchedPosition);
	}
	
	// 이전 터치 좌표 반환
	public Vector3 getBeforePosition()
	{
		return Camera.main.ScreenToWorldPoint(beforePosition);
	}
	
	// 현재 터치 상태 반환
	public ETouchStatus getTouchStatus()
	{
		return touchStatus;
	}
}
