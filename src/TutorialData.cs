/*
 * Describes one tutorial step read from XML attributes: index, map, type, dialogue key, pause
 * flag, face and extra data. The dialogue text is filled in later by translateAllString through
 * Localization. The copy constructor clones a step under a new type with a negated index.
 */
using UnityEngine;
using System.Xml;

/**
 * @brief	튜토리얼 1건의 데이터
 */
public class TutorialData : LocalStringContainingData
{
	private int mIndex;
	public int index
	{
		get
		{
			return mIndex;
		}
	}
	
	// 맵 id.
	private int mMapID;
	public int mapID
	{
		get
		{
			return mMapID;
		}
	}
	
	// 데이터 종류.
	private ETutorialDataType mDataType;
	public ETutorialDataType dataType
	{
		get
		{
			return mDataType;
		}
	}
	
	// 대화창에 출력될 화면.
	private string mDialogue;
	public string dialogue
	{
		get
		{
			return mDialogue;
		}
	}
	
	// 게임을 멈출 지 여부.
	private bool mPauseGame;
	public bool pauseGame
	{
		get
		{
			return mPauseGame;
		}
	}
	
	// 표시 얼굴 모양.
	private ETutorialFaceType mFaceType;
	public ETutorialFaceType faceType
	{
		get
		{
			return mFaceType;
		}
	}
	
	// 추가 데이터.
	private string mETCData;
	public string etcData
	{
		get
		{
			return mETCData;
		}
	}

	// 지역화를 위한 키 문자열을 가진다
	private string dialogueKey;
	
	/**
	 * @brief	xml 로 생성자 호출
	 */
	public TutorialData (XmlNode _n)
	{
		mIndex = Utility.XmlParseInt(_n, "index");
		mMapID = Utility.XmlParseInt(_n, "map_id");
		// The raw integer is cast straight to the enum, so any number is accepted.
		int dataType = Utility.XmlParseInt(_n, "type");
		mDataType = (ETutorialDataType)dataType;
		
		// dialogue
		dialogueKey = Utility.XmlParseString(_n, "dialogue");
		
		mPauseGame = Utility.XmlParseBool(_n, "pause");
		int faceType = Utility.XmlParseInt(_n, "face");
		mFaceType = (ETutorialFaceType)faceType;
		mETCData = Utility.XmlParseString(_n, "etc_data");
	}
	
	public TutorialData(TutorialData _originData, ETutorialDataType _type)
	{
		// For example, index 12 becomes -12. dialogueKey is not copied, so translation keeps the
		// copied dialogue text.
		mIndex = _originData.index * (-1);
		mMapID = _originData.mapID;
		mDataType = _type;
		mDialogue = _originData.dialogue;
		mPauseGame = _originData.pauseGame;
		mFaceType = _originData.faceType;
		mETCData = _originData.etcData;
	}
	
	protected override void translateAllString()
	{
		base.translateAllString();

		// An empty key, or one missing from Localization, leaves mDialogue unchanged.
		if(dialogueKey != null && dialogueKey != "")
		{
			if(Localization.Exists(dialogueKey))
			{
				mDialogue = Utility.lineChangeConvertedString(Localization.Get(dialogueKey));
			}
		}
	}
	
	/**
	 * @brief	UI 패널을 사용하는지 여부
	 */
	public bool isUsingUIPanel
	{
		get
		{
			// Only Dialogue and Guide steps report using the UI panel.
			if (dataType == ETutorialDataType.Dialogue || dataType == ETutorialDataType.Guide)
			{
				return true;
			}
			
			return false;
		}
	}
}
