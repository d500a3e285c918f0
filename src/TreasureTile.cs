using UnityEngine;

/// <summary>
/// Holds only private fields with empty Unity callbacks.
/// </summary>
public class TreasureTile : MonoBehaviour {

	// 탈출 가능 카운트
	// 있기는 하지만 사용하지는 않고 있었다..
	private int removeCount;
	
	// Treasure ID
	private int treasureID;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
