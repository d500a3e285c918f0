/*
 * Slides the console to x 200 when shown and to 330 when hidden over 0.3 seconds, keeping y and z.
 */
using UnityEngine;

public class TestModeToggleButton : MonoBehaviour 
{

	public GameObject console;
	
	private bool isShowing;
	
	void Awake()
	{
		isShowing = false;
	}
	
	void OnClick()
	{
		isShowing = !isShowing;
		
		Vector3 pos = console.transform.localPosition;
		
		if(isShowing)
			pos.x = 200.0f;
		else
			pos.x = 330.0f;
		
		TweenPosition.Begin(console, 0.3f, pos);
	}
}
