/*
 * Jitters the object's local rotation about its z axis by a random angle every 0.085 seconds,
 * starting in Start when autoShake is set or on a call to startShake. Each setShaking call
 * reschedules itself with Invoke, so the loop runs until stopShake cancels it and restores the
 * rotation captured in Awake.
 */
using UnityEngine;

public class RoughImageShaker : MonoBehaviour
{
	Vector3 originScale;
	Vector3 originPosition;
	Quaternion originRotation;
	float shakingTime;

	public bool autoShake;

	private void Awake()
	{
		originScale = gameObject.transform.localScale;
		originPosition = gameObject.transform.localPosition;
		originRotation = gameObject.transform.localRotation;

		shakingTime = 0.085f;
	}

	void Start () 
	{
		if (autoShake)
		{
			startShake();
		}
	}

	void setShaking()
	{
		// 회전.
		float rotValue = Random.Range(-8f, 8f);
		Quaternion qt = Quaternion.Euler(new Vector3(0, 0, rotValue));

		// 사이즈
		float sizeValue = Random.Range(0.94f, 1.05f);
		Vector3 scaleVec = originScale * sizeValue;

		// 위치 변경.
		float posXValue = Random.Range(-3f, 3f);
		float posYValue = Random.Range(-3f, 3f);
		Vector3 posVec = originPosition + new Vector3(posXValue, posYValue, 0);

		gameObject.transform.localRotation = qt;

		Invoke("setShaking", shakingTime);
	}

	public void startShake()
	{
		setShaking();
	}

	public void stopShake()
	{
		CancelInvoke("setShaking");
		gameObject.transform.localRotation = originRotation;
	}

}
