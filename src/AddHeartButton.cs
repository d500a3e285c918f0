/*
 * Gives a game object an OnClick method with an empty body.
 */
using UnityEngine;

public class AddHeartButton : MonoBehaviour
{
	void OnClick()
	{		
	}
}
