using UnityEngine;

public class TutorialDialogueLayer : TutorialLayer {

	// NGUI.
	// ------------------------------------
	// 튜토리얼 대화창.
	public GameObject dialogueObject;
	// 문자열.
	public UILabel label;
	// 배경 박스.
	public UISprite bgSprite;
	// 대화창 얼굴.
	public UISprite faceSprite;
	
	// 문자열.
	public UILabel buttonLabel;
	// 확인 버튼.
	public UIButton okButton;
	
	public bool makeGuideLayer;
	
	private string buttonString;
	private string labelString;
	
	public override void setTutorialData(TutorialData _data)
	{
		base.setTutorialData(_data);
		
		// 글 내용 '#' 분리.
		string[] splitString = _data.dialogue.Split('#');

		// With no '#', the index access throws, leaving buttonString unchanged.
		try {
			// 버튼 문자열...
			buttonString = splitString[1];
		}
		catch(System.Exception) {
			// 버튼 문자열이 없는 경우.
		}
		
		// 라벨 문자열...
		labelString = splitString[0];
		
		// 얼굴 스프라이트 변경.
		string resourcePath = "tutorial_dwarf_big_";
		// Any other face type leaves the name with no suffix.
		switch (_data.faceType) {
		case ETutorialFaceType.Normal:
			resourcePath += "normal";
			break;
		case ETutorialFaceType.Smile:
			resourcePath += "happy";
			break;
		case ETutorialFaceType.Sad:
			resourcePath += "sad";
			break;
		}
		
		// change.
		faceSprite.spriteName = resourcePath;
		
		// 텍스트 숨김.
		buttonLabel.alpha = 0;
		label.alpha = 0;
		
		// 일본어 폰트 사이즈가 너무 크게 나와서 localize 로는 처리가 안됨..
		if (Localization.language == "Japanese")
		{
			// A fixed size for Japanese, which localization alone could not handle.
			label.fontSize = 18;
		}
		
		// 창 등장 사운드.
		SoundManager.playGameSceneSound(EGameSceneSound.TutorialPopupAppear);
	}
	
	// 랭스 이후에 텍스트.
	public void setTextLate()
	{
		// 버튼 텍스트 설정.
    // 버튼 스트링이 빈 스트링이 들어오는 경우 NGUI의 취약점으로 인해서 오류가 발생하므로 해당 방어코드를 추가함
		if (buttonString != null && buttonString != "") {
			buttonLabel.text = buttonString;
		}
		else {
			buttonLabel.text = Localization.Get("click_continue");
		}
		label.text = labelString;
		
		// 등장 애니메이션.
		buttonLabel.alpha = 1;
		label.alpha = 1;
		
		// 게임 정지.
		stopGame();
	}
	
	// 확인 버튼 표시 여부 설정.
	public void setOkButtonVisible(bool _value)
	{
		okButton.gameObject.SetActive(_value);
	}
		
	// 확인 버튼 클릭 처리.
	public void okButtonClicked()
	{
		// 확인 버튼 사운드.
		SoundManager.playGameSceneSound(EGameSceneSound.CommonButtonClick);
		
		// 튜토리얼 종료.
		tutorialEnd();
	}
	
	// 입력 블럭.
	public void SetBlockInput(bool enable)
	{
		// The collider on the dialogue object is what blocks input; with no collider, this does
		// nothing.
		BoxCollider mainCollider = dialogueObject.GetComponent<BoxCollider>();
		if(mainCollider != null)
		{
			mainCollider.enabled = enable;
		}	
	}
}
