/*
 * Handles a click on the survey button: with no network it adds a reachability popup to the shared
 * UI panel. Otherwise it opens the survey page in the system browser once the player's furthest
 * stage is at least 50, or shows an alert explaining that requirement.
 */
using UnityEngine;

public class SurveyButton : MonoBehaviour
{
    public GameAlertPopup alertPopupSample;
    public ReachabilityPopup reachabilityPopupSample;
    private int MAX_SURVEY_STAGE = 50;
    
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{			
	}
	
	void Awake() 
	{
	}
	
	void OnDestroy() 
	{
	}
	
	void OnClick()
	{
	    if(Application.internetReachability == NetworkReachability.NotReachable){
	        GameObject reachabilityPopupObj = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, reachabilityPopupSample.gameObject);
	        return;
	    }
	    
	    // Greater than 49 means stage 50 or later has been reached.
	    if(GameDataManager.Instance.MaxReachedStageNumber > MAX_SURVEY_STAGE - 1){
	        GoSurveyWebview();
	    }else{
	        ShowSurveyAlertPopup();
	    }
	}
	
	void GoSurveyWebview()
	{
	    string url = "http://me2.do/FFbnHjhV";
	    Application.OpenURL(url);
	}
	
	void ShowSurveyAlertPopup()
	{
	    GameObject alertPopupObj = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, alertPopupSample.gameObject);
		GameAlertPopup alertPopup = alertPopupObj.GetComponent<GameAlertPopup>();
		if(alertPopup != null){
			alertPopup.setTitle("설문하기");
			alertPopup.setMessage("스테이지 50 클리어 후 작성 가능합니다.\n설문 기간: 2015년 8월 28일 자정까지");
		}
	}
}
