/*
 * Fills the side item plate from the map data on start; each click tweens the plate's x to
 * movingPosition minus its current x, so repeated clicks alternate between two positions.
 */
using UnityEngine;

public class GameSceneItemToggleButton : MonoBehaviour
{
	public GameObject itemPlate;
	
	public float movingPosition;
	
	public ItemSideUIManager sidePlateManager;
	
	void Start()
	{
		sidePlateManager.resetItemWithMapData( GameManager.mapData );
	}
	
	void OnClick()
	{
		Vector3 tv = itemPlate.transform.localPosition;
		
		tv.x = movingPosition - tv.x;
		
		TweenPosition tp = TweenPosition.Begin( itemPlate, 0.31f, tv );
		tp.method = UITweener.Method.EaseOut;
	}
}
