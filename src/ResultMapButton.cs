/*
 * Loads the scene named "map new" when the button is clicked.
 */
using UnityEngine;

public class ResultMapButton : MonoBehaviour
{
	private void OnClick() {
		Application.LoadLevel("map new");
	}
}
