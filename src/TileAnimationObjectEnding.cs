/*
 * An empty Unity component; its Start and Update do nothing.
 */
using UnityEngine;

public class TileAnimationObjectEnding : MonoBehaviour {
    void Start () {
	
    }
	
    void Update () {
	
    }
}
