using UnityEngine;

public class TreasureOpenEffect : MonoBehaviour {

	public UISprite spriteOpen;
	public UISprite spriteClose;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Picks the dark or normal chest sprite names. The open and closed sprites always change
	/// together.
	/// </summary>
	public void SetTreasureBox(bool isDarkTreasure){
		if(isDarkTreasure){
			spriteOpen.spriteName = "dark_chest_box_open";
			spriteClose.spriteName = "dark_chest_box";
		}else{
			spriteOpen.spriteName = "chest_box_open";
			spriteClose.spriteName = "chest_box";
		}

	}
}
