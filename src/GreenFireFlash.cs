using UnityEngine;

public class GreenFireFlash : MonoBehaviour 
{
	public TrailRenderer trail;
	
	//used to restore the original time property after the effect is done
	public float trailTime; 
	
	void OnEnable()
	{
		// Saves the trail time so OnDisable can restore it.
		trailTime = trail.time;
		trail.Reset(this);
	}
	
	void OnDisable()
	{
		trail.time = trailTime;
	}
}
