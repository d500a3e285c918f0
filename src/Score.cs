/*
 * Holds one stage's star count and score together with its stage number.
 */
using UnityEngine;

public class Score {

	public int stage;
	public int star;
	public int score;


	public Score(int _stage, int _star, int _score ){
		stage = _stage;
		star = _star;
		score = _score;
	}


}
