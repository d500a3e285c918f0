/*
 * Loads the game scene if gameStartNextOrCurrent(true) succeeds, otherwise the map scene.
 */
using UnityEngine;

public class ResultNextButton : MonoBehaviour
{
	private void OnClick() {
		if (GameManager.Instance.gameStartNextOrCurrent(true)) {
			Application.LoadLevel("game");
		}
		else {
			Application.LoadLevel("map new");
		}
	}
}
