/*
 * Takes no action when clicked.
 */
using UnityEngine;

public class HeartAddButton : MonoBehaviour {
	void OnClick()
	{
	}
}
