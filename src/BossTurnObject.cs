using UnityEngine;

/// <summary>
/// Only carries the player field for other scripts to read.
/// </summary>
public class BossTurnObject : MonoBehaviour {
	public EBossMapStatus player;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
