using UnityEngine;

public class MiniMapButton : MonoBehaviour
{
	public GameObject popupSample;

	// Use this for initialization
	void Awake ()
	{
	
	}
	
	// Use this for initialization
	void Start ()
	{
		string path = "Prefab/Common/MiniMapPopup";
        popupSample = Resources.Load(path) as GameObject;
	}
	
	void OnDestroy() 
	{
    }
	
	void OnClick ()
	{
		// 因為只有一個UIRoot，所以直接使用UIPanelFinder就可以了
		NGUITools.AddChild( UIPanelFinder.Panel.gameObject, popupSample.gameObject );
	}
}
