/*
 * Shows the count of unlocked, uncleared wicked stages and, when clicked, hands its stored MapData
 * to the scene's WickedStageManager.
 */
using UnityEngine;

public class WickedStageSelectButton : MonoBehaviour {

	private UIPanel panelMap;

	private MapData mData;
	public UILabel nLabel;
	public UISprite bgImage;
	

	// Use this for initialization
	void Awake () {

	}
	
	void OnDestroy(){
	}

	public void setDatas (MapData _m, int _unclearUnlockStageCount) {
		mData = _m;
		// A null map or a zero count shows 0; only the nonzero path sets the label depth to 37.
		if(mData == null || _unclearUnlockStageCount == 0) {
			nLabel.text = "0";
		} else {
			nLabel.text =_unclearUnlockStageCount.ToString();
			nLabel.depth = 37;

		}
		
	}

	public void OnClick () {
		Debug.Log("WickedStageSelectButton Clicked!!!");
		WickedStageManager m = FindObjectOfType(typeof(WickedStageManager)) as WickedStageManager;
		
		m.mapSceneSelected(mData);
	}

	public MapData mapData {
		
		get {
			return mData;
		}
		
	}

}
