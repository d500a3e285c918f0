/*
 * Writes the current map's goal into label on Start: enemy count first, then score, else the boss
 * line, followed by a time limit in preference to a move limit. For example, 3 enemies and 30
 * seconds read "Remove 3 enemy\nwith 30 seconds".
 */
using UnityEngine;

public class ItemSceneManager : MonoBehaviour {

	public UILabel label;
	
	// Use this for initialization
	void Start () {
		string mapText = string.Empty;
		
		int maxMoveCount = GameManager.mapData.getMoveCountLimit();
		float maxTimeCount = GameManager.mapData.getTimeLimit();
		int alienCount = GameManager.Instance.getAlienCount();
		int maxScore = GameManager.mapData.getScoreLimit();
		
		mapText = "BEAT THE BOSS";
		
		if(alienCount > 0){
			mapText = "Remove " + alienCount.ToString() + " enemy";
		}else if(maxScore > 0){
			mapText = "Over " + maxScore.ToString() + " scores";
		}
		
		mapText += "\nwith ";
		
		if(maxTimeCount > 0){
			mapText += maxTimeCount.ToString() + " seconds";
		}else if(maxMoveCount > 0){
			mapText +=  maxMoveCount.ToString() + " move counts";
		}

		label.text = mapText;
	}
	
	public void cannotEnter()
	{
		string originText = label.text;
		// Each call prepends the warning again onto whatever the label already holds.
		label.text = "NOT ENOUGH HEART!\n" + originText;
	}
}
