/*
 * Makes a bomb sprite wobble and pop. StartAnimation fills a fixed table of swing angles and
 * durations, then runs two coroutines side by side. Rotate turns the sprite through one swing and
 * snaps it to the running total, and OnEndRoateCoroutine chains the next swing, looping back to
 * swing 5 after the last one. ScaleUp grows the sprite once from 80% to full size. OnDestroy stops
 * both and restores rotation and depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BombIgniteAnimation : MonoBehaviour
{
	public UISprite tSprite;
	int loop_index = -1;
	private int index = 0;
	private List<float> listAngles;
	private List<float> listDurations;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void StartAnimation()
	{
		listAngles = new List<float>();
		listAngles.Add(30f);
		listAngles.Add(-60f);
		listAngles.Add(60f);
		listAngles.Add(-60f);
		listAngles.Add(45f);
		listAngles.Add(-30f);
		listAngles.Add(30f);
		listAngles.Add(-30f);
		listAngles.Add(30f);

		listDurations = new List<float>();
		listDurations.Add(0.08f);
		listDurations.Add(0.10f);
		listDurations.Add(0.10f);
		listDurations.Add(0.08f);
		listDurations.Add(0.08f);
		listDurations.Add(0.08f);
		listDurations.Add(0.08f);
		listDurations.Add(0.08f);
		listDurations.Add(0.08f);

		// After swing 8, play resumes at swing 5; swings 5 to 8 sum to -30 + 30 - 30 + 30 = 0, so
		// each loop ends where it began.
		loop_index = 5;
		StopCoroutine("Rotate");
		StartCoroutine("Rotate");


		StopCoroutine("ScaleUp");
		StartCoroutine("ScaleUp");
	}
	private IEnumerator Rotate()
	{
		Vector3 cur = tSprite.transform.right;

		float target_angle = listAngles[index];
		float cur_angle = tSprite.transform.localRotation.z;
		int count_clockwise = 1;
		if(target_angle > 0)
		{
			count_clockwise = 1;
		}
		else
		{
			count_clockwise = -1;
		}
		float abs_target_angle = Mathf.Abs(target_angle);

		float cur_velocity = abs_target_angle / listDurations[index];
		float moved_angle = 0f;

		// Vector3.Angle is unsigned, so progress is the angle away from the starting direction,
		// which holds for swings no larger than 180 degrees.
		while(moved_angle < abs_target_angle)
		{
			tSprite.transform.Rotate(
				Vector3.forward
				, ((count_clockwise * cur_velocity) * Time.deltaTime)
				);
			moved_angle = Vector3.Angle(tSprite.transform.right, cur);
			yield return null;
		}

		float last_angle = 0f;

		// Snapping to the cumulative total removes per-frame overshoot: swing 2 ends at 30 - 60 +
		// 60 = 30 degrees.
		for(int i = 0; i < index + 1; ++i)
		{
			last_angle += listAngles[i];
		}

		tSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, last_angle));

		OnEndRoateCoroutine();
	}

	private void OnEndRoateCoroutine()
	{
		index += 1;
		if(listAngles.Count > index)
		{
			StopCoroutine("Rotate");
			StartCoroutine("Rotate");
		}
		else
		{
			// A negative loop_index ends the sequence by setting the sprite back to upright.
			if(loop_index >= 0)
			{
				index = loop_index;
				StopCoroutine("Rotate");
				StartCoroutine("Rotate");
			}
			else
			{
				tSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			}
		}
	}
	private IEnumerator ScaleUp()
	{
		float start_scale = 0.8f;
		
		float end_scale = 1.0f;
		
		float duration = 0.2f;
		
		float accumTime = 0f;
		
		float target_width = tSprite.width * end_scale;
		float target_height = tSprite.height * end_scale;
		
		float start_width = tSprite.width * start_scale;
		float start_height = tSprite.height * start_scale;

		tSprite.width = (int)start_width;
		tSprite.height = (int)start_height;

		// For width 100, the start is 80, the target is 100, and growth is 100 pixels per second
		// over 0.2 s.
		float delta_width = ((target_width - start_width) / duration);
		float delta_height = ((target_height - start_height) / duration);
		
		while(accumTime < duration)
		{
			accumTime += Time.deltaTime;
			
			tSprite.width = (int)(start_width + (delta_width * accumTime));;
			
			tSprite.height = (int)(start_height + (delta_height * accumTime));
			
			yield return null;
		}
		
		
		tSprite.width = (int)target_width;
		
		tSprite.height = (int)target_height;
	}

	private void OnDestroy()
	{
		StopCoroutine("Rotate");
		StopCoroutine("ScaleUp");
		tSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		tSprite.depth = 8;
	}
}
