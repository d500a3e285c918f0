/*
 * Gives a button press feedback and an idle wobble. A press tweens the button smaller, and release
 * tweens it to a size that depends on how long it was held. sizeRollback then returns it to the
 * original scale and restarts the idle coroutine. autoPress plays the same sequence without a
 * touch. This class's own CancelInvoke also stops the idle coroutine, so any press halts the
 * wobble.
 */
using UnityEngine;
using System.Collections;

public class UIButtonAnimationSH : MonoBehaviour {
	
	private Vector3 originScale;
	
	public float pushingTime = 0.10f;
	private float biggerScaleValue;
	private float smallerScaleValue;
	public float colliderScale = 1.0f;
	
	bool isPressed = false;
	public bool useAnimation = true;
	
	float pressedTime = 0.0f;
	
	/// <summary>
	/// Only zero versus nonzero matters here: at 0, the idle coroutine exits at once.
	/// </summary>
	public float autoPressTime = 0.0f;
	
	void Awake() {
		originScale = gameObject.transform.localScale;

		biggerScaleValue = 0.85f;
		smallerScaleValue = 1.22f;
		
		maxPushingTime = 0.20f;
		minPushingTime = 0.03f;
	}
	
	void Start () {
		if (useAnimation) {
			ShowIdleAnimation();
		}
	}
	
	void Update () {
		if (isPressed) {
			pressedTime += Time.deltaTime;
		}
	}
	
	public BoxCollider collider;
	
	void ShowIdleAnimation() {
		StopCoroutine("ScaleUpDownAnimation");
		StartCoroutine("ScaleUpDownAnimation");
	}
	
	IEnumerator ScaleUpDownAnimation() {

		if (autoPressTime == 0) {
			yield break;
		}
		
		float accumTime = 0;

		Vector3 scale = originScale;
		// A random wait of up to one second keeps buttons from wobbling in step.
		float randWaitTime = Random.Range(0.0f,1.00f);
		
		float size = 0.04f;
		
		yield return new WaitForSeconds(randWaitTime);
		
		while(true) {
			accumTime += Time.deltaTime;
			// One full sine cycle per second. x and y swing out of phase between 1.0 and 1.04 times the original scale.
			float degree = accumTime * 360f * Mathf.Deg2Rad;
			
			scale.x = originScale.x * (1f + (1f + Mathf.Sin(degree)) / 2f * size);
			scale.y = originScale.y * (1f + (1f + Mathf.Cos(degree)) / 2f * size);
			
			transform.localScale = scale;
			
			yield return null;
		}
	}

		
	public void autoPress () {
		if (!useAnimation) return;
		
		OnPress(true, true);
		// Press length is pushingTime clamped to 0.03–0.20 seconds, so the default 0.10 passes
		// through unchanged.
		float pressingTime = pushingTime;
		if (pressingTime > maxPushingTime) pressingTime = maxPushingTime;
		if (pressingTime < minPushingTime) pressingTime = minPushingTime;
		
		Invoke("autoPressCancel", pressingTime);
	}
	
	private void autoPressCancel () {
		OnPress(false, true);
		CancelInvoke();		
	}
	
	public void OnPress (bool _isPressed) {
		OnPress(_isPressed, false);
	}
	public void OnPress (bool _isPressed, bool _isAuto) {

		if (!useAnimation) return;
		
		isPressed = _isPressed;
		if (isPressed) {
			pressedTime = 0.0f;
			CancelInvoke();
		}
		
		// This local shadows the pushingTime field. A press tweens over 0.2 s to 0.85 of the
		// original scale. A release uses scaleSmallerTime as both the duration and the shrink: a
		// 0.25 s hold gives 0.135 s to reach 0.865.
		float pushingTime = (_isPressed) ? 0.2f : this.scaleSmallerTime;
		float scaleFactor = (_isPressed) ? biggerScaleValue : 1f - this.scaleSmallerTime;
		
		if (_isAuto) {
			if (!_isPressed) {
				pushingTime *= 1.7f;
			}
			else {
				pushingTime *= 1.25f;
			}
			
			// Auto presses are slowed down and their scale is pulled toward 1, so 0.85 becomes
			// about 0.92.
			scaleFactor = Mathf.Pow(scaleFactor, 0.51f);
		}
		
		Vector3 targetScale = originScale * scaleFactor;
		targetScale.z = originScale.z;
		
		TweenScale tScale = TweenScale.Begin(gameObject, pushingTime, targetScale);
		tScale.steeperCurves = true;
		tScale.method = UITweener.Method.EaseOut;
		
		if (!_isPressed) {
			tScale.callWhenFinished = "sizeRollback";
			tScale.eventReceiver = gameObject;		
		}
	}
	
	private float scaleSmallerTime {
		get {
			// Takes the square root of the held time times 0.27, kept within 0.03–0.23. The cap is
			// reached after about 0.73 s of holding.
			float value = Mathf.Sqrt(pressedTime) * 0.27f;
			if (value > 0.23f) value = 0.23f;
			if (value < 0.03f) value = 0.03f;
			
			return value;
		}
	} 
	
	void sizeRollback () {
		// The return takes 60 percent of the release time, for example 0.081 s after a 0.25 s
		// hold.
		TweenScale tScale = TweenScale.Begin (gameObject, scaleSmallerTime * 0.6f, originScale);
		tScale.method = UITweener.Method.EaseOut;
		tScale.callWhenFinished = "ShowIdleAnimation";
		tScale.eventReceiver = gameObject;
	}
	
	/// <summary>
	/// Calls from inside this class reach this method, which cancels pending Invokes and also stops
	/// the idle coroutine.
	/// </summary>
	public void CancelInvoke() {
		base.CancelInvoke();
		
		StopCoroutine ("ScaleUpDownAnimation");
	}
	
	private float maxPushingTime;
	private float minPushingTime;
}
