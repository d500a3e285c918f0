/*
 * Builds and replaces the single side-panel component under this object and slides the panel in or
 * out. resetComponent destroys the old component and makes a new one of makingUIType, in code for
 * MapItem and GameItem or from sampleList otherwise. resetItemWithMapData then passes the map data
 * to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemSideUIManager : MonoBehaviour {


	public List<ItemSideUIComponent> sampleList;
	public ItemButton buttonSample;
	public EItemSideUIType makingUIType;

	public ItemSideUIComponent component;

	Vector3 appearPosition, disappearPosition;
	
	public ItemBuyComponent buyComponent;//buyui generates itemUsePopup

	public ItemUnlockPopup unlockPopupSampleForGameScene;

	//컴포넌트 프리팹을 사용하지 않고 만든다
	private ItemSideUIComponent makeComponent(EItemSideUIType _type)
	{
		// Only GameItem and MapItem have a case. Both get an ItemSideUIUsingItem, and the game
		// variant also takes the unlock popup sample.
		GameObject go = new GameObject("SIDE_UI_" + _type.ToString());
		
		ItemSideUIComponent component = null;
		
		switch(_type)
		{
		case EItemSideUIType.GameItem:
		case EItemSideUIType.MapItem:
			
			component = go.AddComponent<ItemSideUIUsingItem>();
			
			ItemSideUIUsingItem usingItem = (ItemSideUIUsingItem)component;
			
			if(_type == EItemSideUIType.MapItem)
			{
				usingItem.sceneType = EItemSideUISceneType.Map;
			}else{
				usingItem.sceneType = EItemSideUISceneType.Game;
				usingItem.buyComponent = buyComponent;
			}

			usingItem.buttonSample = buttonSample;

			if(_type == EItemSideUIType.GameItem){
				usingItem.unlockPopupSample = unlockPopupSampleForGameScene;
			}

			break;
		}
		
		// The shared buyComponent is assigned after the switch, so the map variant receives it
		// here as well.
		component.buyComponent = buyComponent;
		
		go.transform.parent = gameObject.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		
		return component;
	}
	
	//컴포넌트 프리팹을 사용하여 만든다
	private ItemSideUIComponent makeComponentWithPrefab(EItemSideUIType _type)
	{
		// The enum's integer value indexes sampleList, so the list order must follow
		// EItemSideUIType.
		int index = (int)_type;
		
		ItemSideUIComponent componentSample = sampleList[index];
		
		GameObject go = NGUITools.AddChild(gameObject, componentSample.gameObject);
		
		ItemSideUIComponent component = go.GetComponent<ItemSideUIComponent>();
		
		return component;
	}

	void Awake()
	{
		appearPosition = gameObject.transform.localPosition;
		
		disappearPosition = appearPosition;
		
		// The hidden position is 900 units below the position the object started at.
		disappearPosition.y -= 900;
	}
	
	//pair method
	public void setUIVisible(bool _value)
	{
		gameObject.transform.localPosition = (_value == false ? disappearPosition : appearPosition);
		
	}

	private void resetComponent()
	{
		//사이드 ui를 누르거나 다른 버튼을 눌러서 다시 재구성될때. 정리
		if(component != null)
		{
			// Destroy takes effect at the end of the frame, so the old and new components briefly
			// coexist.
			Destroy(component.gameObject);
		}
		
		//프리팹이 만들어지지 않은 경우
		if(!(sampleList != null && sampleList.Count > 0) || makingUIType == EItemSideUIType.MapItem || makingUIType == EItemSideUIType.GameItem){
			//현재 MapItem, GameItem만 있다. 그냥 코드상으로 만든다
			component = makeComponent(makingUIType);
		}else{
			component = makeComponentWithPrefab(makingUIType);
		}
	}
	
	//UI가 팝업창 타입일 경우.
	public void resetItemWithMapData(MapData _m)
	{
		resetComponent();

		
		// The exact type check means a subclass of ItemSideUIUsingItem would not receive the map
		// data.
		if(component != null && _m != null && component.GetType() == typeof(ItemSideUIUsingItem))
		{
			ItemSideUIUsingItem usingItem = (ItemSideUIUsingItem)component;
			
			usingItem.setMapData(_m);
		}
	}
	
	public void cancelItem()
	{
		if(component != null)
		{
			component.cancelItem();
		}
	}
	
	public ItemSideUIComponent currentComponent
	{
		get
		{
			return component;
		}
	}
}
