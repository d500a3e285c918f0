using UnityEngine;

public class MirrorCollectEffect : MonoBehaviour {

	/// <summary>
	/// Only holds a sprite reference; the per-frame methods do nothing.
	/// </summary>
	public UI2DSprite mirrorSprite;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
