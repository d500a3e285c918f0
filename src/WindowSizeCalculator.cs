using UnityEngine;

/// <summary>
/// Not a MonoBehaviour, so Unity never calls Start or Update on it.
/// </summary>
public class WindowSizeCalculator {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
