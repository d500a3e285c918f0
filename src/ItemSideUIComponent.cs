/*
 * Base for side-panel components. Awake calls the overridable initComponent, which clones
 * buyComponentSample as a hidden child only when no buyComponent was assigned, and destroys the
 * clone if it lacks an ItemBuyComponent. useItem and cancelItem are empty hooks for subclasses.
 */
using UnityEngine;

public class ItemSideUIComponent : MonoBehaviour {

	public ItemBuyComponent buyComponent;
	public ItemBuyComponent buyComponentSample;

	protected GameObject mMessageReceiver;

	public GameObject messageReceiver
	{
		get
		{
			return mMessageReceiver;
		}
		set
		{
			mMessageReceiver = value;
		}
	}

	// Use this for initialization
	void Awake()
	{
		initComponent();
	}

	protected virtual void initComponent()
	{
		if(buyComponent == null && buyComponentSample != null)
		{
			GameObject go = NGUITools.AddChild(gameObject, buyComponentSample.gameObject);
			
			buyComponent = go.GetComponent<ItemBuyComponent>();
			
			if(buyComponent == null)
			{
				Debug.LogError("WRONG PREFAB " + go);
				
				Destroy(go);
				return;
			}
			
			buyComponent.visible = false;
		}
	}

	//부하나 아이템 사용
	public virtual void useItem()
	{
		//virtual function
	}
	
	//인게임 화면의 경우
	public virtual void cancelItem()
	{
		//virtual function
	}
}
