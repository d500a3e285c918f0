/*
 * Makes a widget blink in an endless loop that starts startDelay seconds after Start. It fades in
 * to the maximum alpha, waits, fades out to the minimum, waits, and repeats. Each coroutine
 * schedules the other through Invoke. The chain stops if the object is inactive when a step begins
 * or the widget is gone.
 */
using UnityEngine;
using System.Collections;

public class UIWidgetBlinkAnimation : MonoBehaviour {
	
	public float startDelay = 0f;		// If "0", a animation will be immediatly playback
	
	public UIWidget buttonWidget;
	public float buttonWidget_alphaMinValue;		// 최소 alpha 값.
	public float buttonWidget_alphaMaxValue;		// 최대 alpha 값.
	public float buttonWidget_fadeInTime;	// alphaMinValue->alphaMaxValue 로 fadeIn하는 시간.
	public float buttonWidget_fadeOutTime;	// alphaMaxValue->alphaMinValue 로 fadeOut하는 시간.
	public float buttonWidget_offDurationTime;	// alphaMaxValue 유지 시간.
	
	void Awake() {
		
	}

	void Start () {
		Invoke ("ShowWidgetAnimation", startDelay);
	}

	void Update () {
	}
	
	void ShowWidgetAnimation() {
		if (!gameObject.activeSelf) return;
		
		StopCoroutine("ButtonFadeInAnimation");
		StartCoroutine("ButtonFadeInAnimation");
	}
	
	void HideWidgetAnimation() {
		if (!gameObject.activeSelf) return;
		
		StopCoroutine("ButtonFadeOutAnimation");
		StartCoroutine("ButtonFadeOutAnimation");
	}
	
	
	IEnumerator ButtonFadeInAnimation () {

		yield return new WaitForSeconds(0.1f);
		
		// Alpha changes per second by the range divided by the fade time: 0.2 to 1.0 over 0.4 s
		// gives 2 per second. Fading starts from the current alpha after a 0.1 s wait.
		float alphaVariation = buttonWidget_alphaMaxValue - buttonWidget_alphaMinValue;
		float deltaFadeInAlpha = alphaVariation / buttonWidget_fadeInTime;
		
		while(true) {
			if (buttonWidget == null) {
				yield break;
			}
			
			float changeAlpha = deltaFadeInAlpha * Time.deltaTime;
			
			buttonWidget.alpha += changeAlpha;
			// Clamping to the maximum makes the equality test below match exactly, which ends the
			// fade.
			if (buttonWidget.alpha >= buttonWidget_alphaMaxValue) {
				buttonWidget.alpha = buttonWidget_alphaMaxValue;
			}
			
			if (buttonWidget.alpha == buttonWidget_alphaMaxValue) {
				Invoke ("HideWidgetAnimation", buttonWidget_offDurationTime);
				yield break;
			}
			yield return null;
		}
	}
	
	IEnumerator ButtonFadeOutAnimation () {
 
		yield return new WaitForSeconds(0.1f);
		
		float alphaVariation = buttonWidget_alphaMaxValue - buttonWidget_alphaMinValue;
		float deltaFadeOutAlpha = alphaVariation / buttonWidget_fadeOutTime;
		
		while(true) {

			if (buttonWidget == null) {
				yield break;
			}
			
			float changeAlpha = deltaFadeOutAlpha * Time.deltaTime;
			
			buttonWidget.alpha -= changeAlpha;
			if (buttonWidget.alpha <= buttonWidget_alphaMinValue) {
				buttonWidget.alpha = buttonWidget_alphaMinValue;
			}
			
			if (buttonWidget.alpha == buttonWidget_alphaMinValue) {
				// The same offDurationTime also sets the pause at the minimum before fading back
				// in.
				Invoke ("ShowWidgetAnimation", buttonWidget_offDurationTime);
				yield break;
			}
			yield return null;
		}
	}
}
