/*
 * Brings in each child one at a time, giving its TweenPosition a straight upward path from y -220
 * to 262 at a random x in one of two side bands, with a random 0.5 to 1.2 second gap before the
 * next.
 */
using UnityEngine;
using System.Collections;

public class EventLightBug : MonoBehaviour {

	GameObject[] lightBugs;

	void Start () {
		lightBugs = new GameObject[transform.childCount];
		// Started by name, so StopCoroutine("CreateLightBug") can halt it.
		StartCoroutine("CreateLightBug");

	}
	IEnumerator CreateLightBug()
	{
		for(int i = 0; i < transform.childCount; i++)
		{

			lightBugs[i] = transform.GetChild(i).gameObject;

			// Each child needs a TweenPosition; GetComponent returns null otherwise and the next
			// assignment throws.
			TweenPosition tween = lightBugs[i].GetComponent<TweenPosition>();

			float randCreatTime = Random.Range(0.5f,1.2f);

			// The integer overload excludes its upper bound, so this picks 0 or 1, the left or
			// right band.
			int randNum = Random.Range(0,2);

			float randPos;
			
			if(randNum == 0)
			{
				randPos = Random.Range(-157f, -89f);
			}
			else
			{
				randPos = Random.Range(89f, 157f);
			}

			tween.from = new Vector2(randPos, -220f);
			tween.to = new Vector2(randPos, 262f);

			lightBugs[i].gameObject.SetActive(true);
			
			yield return new WaitForSeconds(randCreatTime);
		
		}

	}

}
