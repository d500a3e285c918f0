/*
 * Click handler that finds the MapSceneManager and calls its mapSceneUnselected.
 */
using UnityEngine;

public class MapBackButton : MonoBehaviour {

    void OnClick() {
        MapSceneManager sceneLogic = FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
        sceneLogic.mapSceneUnselected();
    }
}
