/*
 * Animates the banner shown at game start and end. Awake hides the success and fail markers and
 * fills the goal text and icon from the current map data. animationStart slides the moving part in
 * from the left to the center while darkening the backdrop. animationEnd and animationSkip slide
 * it out and clear the darkness, differing only in speed. Both tweens report to messageReceiver
 * through finish callbacks named by string. setGameEnded and setInitial put the bar back at the
 * left, ready for the next slide.
 */
using UnityEngine;

public class GameStartBar : MonoBehaviour {

	public UISprite targetSprite;
	public UISprite darkness;
	public UILabel goalLabel;
	
	
	public GameObject movingObject;
	//애니메이션 끝(성공, 실패)과 별개로 애니메이션이 시작할때에도 이벤트를 받아야 한다.
	public GameObject messageReceiver;
	
	public GameObject successObject;
	public GameObject failObject;
	
	Vector3 objectLeftPosition;
	Vector3 objectStopPosition;
	Vector3 objectDisappearPosition;

	ParticleSystem arriveEffect;
	
	bool isMoveDown;
	
	void Awake()
	{
		successObject.SetActive(false);
		failObject.SetActive(false);

		MapData mData = GameManager.mapData;
		
		setMapData(mData);
	}
	
	public void setMapData(MapData _mData)
	{
		// The icon sprite name is "target_" plus a mode suffix. Several goal types share the
		// "score" icon. Any type without a case is left as just "target_".
		string retString = "target_";
		
		string targetString = Utility.modeString(_mData, true, false);
		
		int leftCount = 0;
		
		switch(_mData.firstSuccessType)
		{
			//모두 파괴하기 모드
 				case EGameSuccessType.GatherMarble: 
				retString += "mirror";
				break;
			//어둠에 가려진 모든 곳 밝히기 모드
			case EGameSuccessType.RemoveShadow: 
				retString += "shadow";
				break;
			//도망가는 난쟁이 죽이기 모드
			case EGameSuccessType.ShootDwarf: 
				retString += "dwarf";
				break;
			case EGameSuccessType.OverScore:
				retString += "score";
				break;
			case EGameSuccessType.AchieveMission:
				retString += "score";
				break;
			case EGameSuccessType.BreakMirror:
				retString += "score";
				break;
			case EGameSuccessType.CollectSomething:
				retString += "score";
				break;
			case EGameSuccessType.MakeExplosiveBomb:
				retString += "cauldron";
				break;
		}
		
		goalLabel.text = targetString;
		if (Localization.language == "Japanese")
		{
			goalLabel.fontSize = 17;
		}
		targetSprite.spriteName = retString;
		
		// The slide distances are scaled by the window scale factor. A factor of 1.5 puts the
		// start at x = -750 and the exit at x = 750.
		objectLeftPosition = new Vector3(-500f, 0f, 0f);
		objectLeftPosition.x *= Utility.WindowScaleFactor;
		
		objectStopPosition = Vector3.zero;
		objectDisappearPosition = new Vector3(500f, 0f, 0f);
		objectDisappearPosition.x *= Utility.WindowScaleFactor;
		
		isMoveDown = false;
		arriveEffect = null;
	}
	
	public void setGameEnded(bool _isSucceeded)
	{
		// A failed game makes the later exit slide downward instead of to the right. The goal icon
		// and text are made transparent so that only the result marker shows.
		isMoveDown = !_isSucceeded;
		if (_isSucceeded == false)
		{
			failObject.SetActive(true);
		}else
		{
			successObject.SetActive(true);
		}
		
		arriveEffect = null;
		
		targetSprite.alpha = 0f;
		goalLabel.alpha = 0f;
		
		movingObject.transform.localPosition = objectLeftPosition;
	}
	
	public void setInitial()
	{
		gameObject.transform.localPosition = Vector3.zero;
		darkness.alpha = 0f;
		movingObject.transform.localPosition = objectLeftPosition;
	}
	
	
	public void animationStart()
	{
		
		float duration = 0.78f;
		TweenAlpha darknessAlpha = TweenAlpha.Begin(darkness.gameObject, duration, 0.68f);
		darknessAlpha.method = UITweener.Method.EaseOut;
		darknessAlpha.steeperCurves = true;
		
		TweenPosition targetMove = TweenPosition.Begin(movingObject, duration, objectStopPosition);
		targetMove.method = UITweener.Method.EaseOut;
		targetMove.steeperCurves = true;
		targetMove.callWhenFinished = "barFirstAnimationEnded";
		targetMove.eventReceiver = messageReceiver;
		
		SoundManager.playGameSceneSound(EGameSceneSound.BarAppear);
	}
	
	public void animationEnd()
	{
		outAnimation(0.5f);
	}
	
	public void animationSkip()
	{
		outAnimation(0.2f);
	}
	
	void outAnimation(float _time)
	{
		float duration = _time;
		// After a failure the exit target is replaced by a point 600 units down and the duration
		// is fixed at 0.67 seconds, ignoring the requested time. The replaced target stays in the
		// field until setMapData resets it.
		if (isMoveDown)
		{
			objectDisappearPosition = new Vector3(0f, -600f, 0f);
			duration = 0.67f;
		}
		
		TweenAlpha darknessAlpha = TweenAlpha.Begin(darkness.gameObject, duration, 0f);
		darknessAlpha.method = UITweener.Method.EaseIn;
		darknessAlpha.steeperCurves = true;
		
		TweenPosition targetMove = TweenPosition.Begin(movingObject, duration, objectDisappearPosition);
		targetMove.method = UITweener.Method.EaseIn;
		targetMove.steeperCurves = true;
		targetMove.callWhenFinished = "barLastAnimationEnded";
		targetMove.eventReceiver = messageReceiver;
	}
}
