/*
 * Draws swamp tiles on the board and animates a pulsing ring over each one. Start reads swamp
 * coordinates from the map data and makes, for each coordinate, a base sprite at depth 1 and two
 * ring sprites at depth 2 on the same spot. Update shrinks each ring set from full size to zero
 * every 2.5 seconds, with the second set starting half a period later so the rings alternate.
 * Other code calls isSwampExist and removeAllSwamp through the Instance accessor.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwampManager : MonoBehaviour {
	
	public GameObject tileBoard;
	
	// 인스턴스 생성
	private static SwampManager __instance = null;
	/// <summary>
	/// Found lazily with FindObjectOfType on first use and cached; it is null if no SwampManager is
	/// in the scene.
	/// </summary>
	public static SwampManager Instance
	{
		get
		{
			if(__instance == null)
				__instance = GameObject.FindObjectOfType(typeof(SwampManager)) as SwampManager;
			return __instance;
		}
	}
	
	private List<StCoordData> swampDataList;
	private List<UISprite> swampSpriteList;
	private List<UISprite> swampAniSpriteList;
	
	/// <summary>
	/// Stays false until the first set is halfway through its period; after that the second set
	/// runs on its own timer.
	/// </summary>
	bool playSecondAnimation;
	float animationSecondTimer;
	List<UISprite> swampAniSpriteList2;
	
	float animationTimer;
	
	// Use this for initialization
	void Start ()
	{
		swampDataList = GameManager.mapData.getSwampPosDataList();
		swampSpriteList = new List<UISprite>();
		swampAniSpriteList = new List<UISprite>();
		swampAniSpriteList2 = new List<UISprite>();
		
		if (swampDataList != null && swampDataList.Count > 0) {
			makeSwamp();
		}
		
		animationTimer = 0f;
		
		animationSecondTimer = 0f;
		playSecondAnimation = false;
	}
	
	void makeSwamp()
	{
		UIAtlas atlas = AtlasLoader.Loader.atlas;
		
		foreach (var item in swampDataList) {
			swampSpriteList.Add( makeSwampSprite(item.row, item.col, atlas) );
		}
	}
	
	/// <summary>
	/// Only the base sprite is returned; the two rings are stored in their own lists here.
	/// </summary>
	UISprite makeSwampSprite(int _row, int _col, UIAtlas _atlas)
	{
		UISprite sprite = NGUITools.AddSprite(tileBoard, _atlas, "swamp");
		sprite.width = GameManager.Instance.tileWidth;
		sprite.height = GameManager.Instance.tileHeight;
		sprite.depth = 1;
		sprite.transform.localPosition = Utility.PositionWithRowNCol(_row, _col);
		
		UISprite sprite2 = NGUITools.AddSprite(tileBoard, _atlas, "swamp_circle");
		sprite2.width = GameManager.Instance.tileWidth;
		sprite2.height = GameManager.Instance.tileHeight;
		sprite2.depth = 2;
		sprite2.transform.localPosition = sprite.transform.localPosition;
		
		UISprite sprite3 = NGUITools.AddSprite(tileBoard, _atlas, "swamp_circle");
		sprite3.width = GameManager.Instance.tileWidth;
		sprite3.height = GameManager.Instance.tileHeight;
		sprite3.depth = 2;
		sprite3.transform.localPosition = sprite.transform.localPosition;
		
		swampAniSpriteList.Add(sprite2);
		
		swampAniSpriteList2.Add(sprite3);
		
		return sprite;
	}
	
	// Update is called once per frame
	void Update ()
	{
		animationTimer += Time.deltaTime;
		
		float duration = 2.5f;
		float alphaAxis = 0.9f;
		
		// With a duration of 2.5, the second ring set begins once 1.25 seconds have passed and
		// keeps running after that.
		if (!playSecondAnimation && animationTimer > duration / 2f) {
			playSecondAnimation = true;
		}
		
		if (animationTimer > duration) {
			animationTimer = 0f;
		}
		
		// Goes from 1 down to 0 over the period and serves as both the ring scale and the input to
		// the fade.
		float animationValue = 1f - ( animationTimer / duration );
		
		if (animationValue > 1f) {
			animationValue = 1f;
		}
		
		Vector3 animationScale = new Vector3( animationValue, animationValue, 1f );
		
		foreach (var item in swampAniSpriteList) {
			item.transform.localScale = animationScale;
			
			if (animationValue == 1f) {
				item.alpha = 0f;
			}
			
			// Above 0.9 the ring fades in: a value of 0.95 gives (0.9 - 0.95) / 0.1 + 1 = 0.5, and
			// a value of 1 gives 0. Below 0.9 the alpha falls linearly, so 0.45 gives 0.45 / 0.9 =
			// 0.5 and 0 gives 0.
			if(animationValue > alphaAxis){
				item.alpha = (alphaAxis - animationValue) / (1f - alphaAxis) + 1f;
			}else{
				// 0 ~ 1
				item.alpha = (1f/alphaAxis) * animationValue;
			}
		}
		
		if (playSecondAnimation) {
			if (animationSecondTimer > duration) {
				animationSecondTimer = 0f;
			}
			
			animationSecondTimer += Time.deltaTime;
			
			float animationSecondValue = 1f - ( animationSecondTimer / duration );
		
			if (animationSecondValue > 1f) {
				animationSecondValue = 1f;
			}
			
			Vector3 animationSecondScale = new Vector3( animationSecondValue, animationSecondValue, 1f );
			
			foreach (var item in swampAniSpriteList2) {
				item.transform.localScale = animationSecondScale;
				
				if (animationSecondValue == 1f) {
					item.alpha = 0f;
				}
				
				if(animationSecondValue > alphaAxis){
					item.alpha = (alphaAxis - animationSecondValue) / (1f - alphaAxis) + 1f;
				}else{
					// 0 ~ 1
					item.alpha = (1f/alphaAxis) * animationSecondValue;
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search over the coordinates read in Start.
	/// </summary>
	public bool isSwampExist(int _row, int _col)
	{
		foreach (var item in swampDataList) {
			if (item.row == _row && item.col == _col) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Only the sprites are destroyed; swampDataList is kept, so isSwampExist still answers from
	/// the original coordinates.
	/// </summary>
	public void removeAllSwamp()
	{
		foreach (var item in swampSpriteList) {
			Destroy(item.gameObject);
		}
		swampSpriteList.Clear();
		
		foreach (var item in swampAniSpriteList) {
			Destroy(item.gameObject);
		}
		swampAniSpriteList.Clear();
		
		foreach (var item in swampAniSpriteList2) {
			Destroy(item.gameObject);
		}
		swampAniSpriteList2.Clear();
	}
}
