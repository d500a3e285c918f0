using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows helper sprites at board cells from etcData, fades them in and out repeatedly, and ends the
/// tutorial after a fixed delay.
/// </summary>
public class TutorialDwarfHelpLayer : TutorialLayer
{	
	private UIAtlas atlas;
	
	// 도움주는 난장이 목록.
	private List<UISprite> helpSpriteList;
	
	// 끝난 등장 애니메이션 개수
	private int endedAnimationCount;
	
	// 도움주는 등장 애니메이션 시간.
	private float animationTime;
	
	protected override void initLayer()
	{
		base.initLayer();
		
		atlas = AtlasLoader.Loader.atlas;
		helpSpriteList = new List<UISprite>();
		
		// 도움주는 등장 애니메이션 시간.
		animationTime = 1.2f;
	}
	
	public override void setTutorialData(TutorialData _data)
	{
		base.setTutorialData(_data);
		
		makeDwarfImage(_data.etcData);
		
		// 애니메이션.
		playSpriteAnimation();
		
		// 등장 애니메이션 시간의 두 배.
		float delayTime = animationTime * 2;
		
		// 튜토리얼 종료 딜레이.		
		Invoke("tutorialEnd", delayTime);
		
		// dim 이미지 숨김.
		currentShade.alpha = 0;
	}
	
	// 이미지 목록 정보 추출후 해당 이미지 생성.
	private void makeDwarfImage(string _data)
	{
		// 좌표 정보의 리턴.
		List<StCoordData> coordDataList = Utility.CoordDataListFromString(_data);
		
		// With no coordinates nothing is shown, but the end timer still runs.
		if (coordDataList == null || coordDataList.Count <= 0) return;
		
		foreach (StCoordData coordData in coordDataList)
		{
			makeDwarfSprite(coordData);
		}
	}
	
	// 도움 주는 난장이의 스프라이트 생성.
	private void makeDwarfSprite(StCoordData _coordData)
	{
		UISprite newSprite = NGUITools.AddSprite(gameObject, atlas, "tutorial_help");
		newSprite.MakePixelPerfect();
		
		newSprite.pivot = UIWidget.Pivot.Bottom;		// bottom.
		
		// 표시 위치 설정.
		Vector3 instantiatePos = Utility.PositionWithRowNCol(_coordData.row, _coordData.col);
		newSprite.transform.localPosition = instantiatePos;
		// A fixed depth of 10 puts the helpers above the shade and tiles.
		newSprite.depth = 10;
		newSprite.alpha = 0;								// 0에서 시작.
		
		// 관리 리스트에 추가.
		helpSpriteList.Add(newSprite);
	}
	
	// 도움주는 난장이들 애니메이션.
	private void playSpriteAnimation()
	{
		endedAnimationCount = 0;
		foreach (UISprite _sprite in helpSpriteList)
		{
			spriteAnimation(_sprite);
		}
		
		SoundManager.playGameSceneSound(EGameSceneSound.HelpDwarf);
	}
	
	// 애니메이션 
	private void spriteAnimation(UISprite _sp)
	{
		TweenAlpha ta = TweenAlpha.Begin(_sp.gameObject, animationTime * 0.5f, 1);
		
		ta.steeperCurves = true;
		ta.method = UITweener.Method.EaseOut;
		// Tween callbacks are invoked by name via SendMessage, so method names must match these
		// strings.
		ta.callWhenFinished = "spriteAnimationEnded";
		ta.eventReceiver = gameObject;
	}
	
	private void spriteAnimationEnded(TweenAlpha _alpha)
	{
		UISprite _sp = _alpha.GetComponent<UISprite>();
		
		if (_sp == null) return;
		
		// Fades out over the other half of the cycle, so each full cycle takes animationTime.
		TweenAlpha fadeOut = TweenAlpha.Begin(_sp.gameObject, animationTime * 0.5f, 0);
		
		fadeOut.steeperCurves = true;
		fadeOut.method = UITweener.Method.EaseIn;
		fadeOut.callWhenFinished = "spriteReAnimationEnded";
		fadeOut.eventReceiver = gameObject;
	}
	
	private void spriteReAnimationEnded(TweenAlpha _alpha)
	{
		this.endedAnimationCount++;

		// 끝난 수량이 목록에 있는 스프라이트 수량과 같아지면
		// 사운드를 재생하고, endedAnimationCount 는 초기화
		if(endedAnimationCount == helpSpriteList.Count)
		{
			SoundManager.playGameSceneSound(EGameSceneSound.HelpDwarf);
			endedAnimationCount = 0;	
		}
		
		UISprite _sp = _alpha.GetComponent<UISprite>();
		if (_sp != null)
		{
			// Starts the next fade-in, so the loop lasts until the layer is destroyed.
			spriteAnimation(_sp);
		}
	}
}
