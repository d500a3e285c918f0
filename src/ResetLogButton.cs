/*
 * Clears the data log through DataLogManager when the button is clicked.
 */
using UnityEngine;

public class ResetLogButton : MonoBehaviour {
	private void OnClick() {
		DataLogManager.sharedManager.reset();
	}
}
