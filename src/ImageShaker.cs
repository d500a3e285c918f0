/*
 * Shakes this object around the local position and rotation it had when the shake began, as a
 * chain of position tweens. Shake finds one ImageShaker in the scene, caches it in a static field,
 * sets its parameters and calls shakeStart, which records the origin and calls moveStart. Each
 * tween's finish callback calls moveStart again until the step count is spent; shakeEnded then
 * restores position and rotation and resets the counter. A start request during a running shake is
 * ignored, but Shake still overwrites the parameters the remaining steps use.
 */
using UnityEngine;

public class ImageShaker : MonoBehaviour
{
	public float shakeDistance
	{
		set
		{
			mShakeDistance = value;
		}
	}

	public float shakeRange
	{
		set
		{
			mShakeRange = value;
		}
	}

	public int shakeCount
	{
		set
		{
			mShakeCount = value;
		}
	}
	public float shakeAngleRange
	{
		set
		{
			mShakeAngleRange = value;
		}
	}

	public static bool Shake(int _count, float _distance, float _range, float _angleRange)
	{
		if (shaker == null)
		{
			shaker = FindObjectOfType(typeof(ImageShaker)) as ImageShaker;
		}

		if (shaker != null)
		{
			shaker.shakeDistance = _distance;
			shaker.shakeRange = _range;
			shaker.shakeCount = _count;
			shaker.shakeAngleRange = _angleRange;
			shaker.shakeStart();
			return true;
		}

		return false;
	}
	
    public void shakeStart()
	{
		// A non-zero counter means a shake is running, and returning here keeps the origin
		// recorded at its start.
		if (currentShakeCount != 0)
		{
			return;
		}

		originPosition = gameObject.transform.localPosition;
		originAngle = gameObject.transform.localRotation;

		moveStart();
	}

	private void moveStart()
	{
		// The comparison uses the value before the increment. With mShakeCount 3, the calls see 0,
		// 1 and 2 and tween, and the fourth sees 3 and ends, so a count of 0 ends at once.
		if(currentShakeCount++ >= mShakeCount)
		{
			shakeEnded();
			return;
		}
		
		// Durations grow with the step: for count 4, step 1 takes sqrt(1)*0.045/2 = 0.0225 s and
		// step 4 takes 0.045 s.
		var time = Mathf.Sqrt(currentShakeCount) * 0.045f / Mathf.Sqrt(mShakeCount);
		var xRange = Random.Range(mShakeDistance - mShakeRange, mShakeDistance + mShakeRange);
		var yRange = Random.Range(mShakeDistance - mShakeRange, mShakeDistance + mShakeRange);

		// Steps 1, 2, 3 and 0 give the signs (+x,-y), (-x,+y), (+x,+y) and (-x,-y), so consecutive
		// offsets jump between quadrants.
		int currentDirection = currentShakeCount % 4;
		if (currentDirection % 2 == 0)
		{
			xRange *= -1;
		}
		if (currentDirection < 2)
		{
			yRange *= -1;
		}
		prevDirectionValue = currentDirection;
		
		var moveVector = originPosition + new Vector3(xRange, yRange, 0);
		var tween = TweenPosition.Begin(gameObject, time, moveVector);
		tween.callWhenFinished = "moveStart";
		tween.eventReceiver = gameObject;
		
		if (mShakeAngleRange > 0)
		{
			var angle = Random.Range(-mShakeAngleRange, mShakeAngleRange);
			var angleVector = Quaternion.Euler(new Vector3(0, 0, angle));
			gameObject.transform.localRotation = angleVector;
		}
	}
	
	private void shakeEnded()
	{
		gameObject.transform.localPosition = originPosition;
		gameObject.transform.localRotation = originAngle;
		currentShakeCount = 0;
		prevDirectionValue = -1;
		
		if (destroyAfterEnd)
		{
			Destroy(this);
		}
	}

    static ImageShaker 	shaker = null;
	
    float				mShakeDistance;
    float 				mShakeRange;
    int					mShakeCount;
    int					currentShakeCount = 0;
    float 				mShakeAngleRange;
	
    int					prevDirectionValue = -1;

	Vector3	    		originPosition;
	Quaternion	    	originAngle;
	
	public bool			destroyAfterEnd = false;
}
