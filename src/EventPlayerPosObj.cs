using UnityEngine;

public class EventPlayerPosObj : MonoBehaviour {

	//Positions
	public TweenPosition tweenPos;

	// Use this for initialization
	public void Init(Vector2 _startPos){
		
		// Disabling the tween keeps a previous move from overriding the position set next.
		tweenPos.enabled = false;

		gameObject.transform.localPosition = _startPos;
	}

	//! @fn		MovePosition
	//! @brief	이동 트위닝 초기 세팅 및 트윈 실행
	//! @param1	시작 위치
	//! @param2	도착 위치
	//! @return	void
	public void MovePosition(Vector2 _startPos, Vector2 _goalPos, bool isReward = false)
	{
		tweenPos.enabled = true;
		tweenPos.from = _startPos;
		tweenPos.to = _goalPos;
		tweenPos.ResetToBeginning();
		tweenPos.PlayForward();

		if (isReward == true) {
			// Each call with isReward adds another finish callback without clearing old ones, so a
			// repeated reward move can open the popup more than once.
			tweenPos.onFinished.Add (new EventDelegate (Singleton<EventStageManager>.Instance, "OpenRewardPopup"));
		}
	}
}
