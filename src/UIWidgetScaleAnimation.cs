/*
 * Runs once, startDelay seconds after Start plus another 0.1 s. It grows targetWidget evenly from
 * its current scale until its x reaches scaleMaxValue.x, and it never repeats or shrinks.
 */
using UnityEngine;
using System.Collections;

public class UIWidgetScaleAnimation : MonoBehaviour {
	
	public float startDelay = 0f;		// If "0", a animation will be immediatly playback
	
	public GameObject targetWidget;
	public Vector3 scaleMinValue;
	public Vector3 scaleMaxValue;
	public float scaleAniTime;

	void Awake() {
		
	}
	
	void Start () {
		Invoke ("ShowWidgetAnimation", startDelay);
	}
	
	void Update () {
	}
	
	void ShowWidgetAnimation() {
		if (!gameObject.activeSelf) return;
		
		StopCoroutine("ScaleAnimation");
		StartCoroutine("ScaleAnimation");
	}
		
	IEnumerator ScaleAnimation () {
		
		yield return new WaitForSeconds(0.1f);
		
		// Only the x components set the rate: 1.0 to 1.2 over 0.5 s adds 0.4 per second to all
		// three axes. The final frame can go past the maximum.
		float scaleVariation = scaleMaxValue.x - scaleMinValue.x;
		float deltaScale = scaleVariation / scaleAniTime;
		
		while(true) {
			if (targetWidget == null) {
				yield break;
			}
			
			float changeScale = deltaScale * Time.deltaTime;			
			targetWidget.transform.localScale += new Vector3(changeScale, changeScale, changeScale);			
			
			if (targetWidget.transform.localScale.x >= scaleMaxValue.x) {
				yield break;
			}
			yield return null;
		}
	}		
}
