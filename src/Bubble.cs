using UnityEngine;

public class Bubble : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		// Sets alpha 0.6 on the nearest UISprite on this object or a parent. One must exist.
		UISprite bubble = NGUITools.FindInParents<UISprite>(gameObject);
		bubble.alpha = 0.6f;
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
