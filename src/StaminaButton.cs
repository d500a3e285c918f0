/*
 * A two-tap in-app purchase button that sits inside the stamina popup. It shows a loading
 * indicator until the popup's price request hands it a matching item. The first tap swaps the
 * price for a localized confirmation text, and the second tap starts the purchase through the
 * shared IAPHelper. Purchase results are sent back to the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/////////////////////////////////////////////////////////////////////
//
//	class															StaminaButton
//
/////////////////////////////////////////////////////////////////////
public class StaminaButton : MonoBehaviour, IIAPHelperListener
{
	public StaminaPopup popup;
	public UILabel priceLabel;					// 가격이 표시되는 라벨
	public UILabel amountLabel;					// 스테미나 양이 표시되는 라벨
	public LoadingObject loadingObject;			// 로딩 표시 오브젝트
	public string skuid;						// SKU ID

	/// <summary>
	/// False means the next tap only asks for confirmation. True means the confirmation text is on
	/// screen and the next tap buys; cancelButtonClicked sets it back to false.
	/// </summary>
	private bool willBeBuy;						// 구입멘트 표시 중인가?
	private IAPHelper helper;					// 결제 헬퍼 객체

	private GameObject mMessageReceiver;

	public GameObject messageReceiver { set { mMessageReceiver = value; } }

	//////////////////////////////////////////////////////
	//	binder
	//////////////////////////////////////////////////////
	private void Awake()
	{
		helper = IAPHelper.GetHelper;
	}

	//////////////////////////////////////////////////////
	//	초기화
	//////////////////////////////////////////////////////
	private void Start()
	{
		if (amountLabel != null)
		{
			amountLabel.gameObject.SetActive(true);
			amountLabel.text = Localization.Get("loading");
		}
			

		willBeBuy = false;
		// The loading indicator stays up, and the price stays hidden, until setIapLoaded receives
		// an item whose sku equals skuid.
		loadingObject.gameObject.SetActive(true);
		priceLabel.gameObject.SetActive(false);
	}

	public void setIapLoaded(IAPItem _item)
	{
		// StaminaPopup passes every requested item to every button, so each button keeps only the
		// item for its own skuid.
		if (skuid != _item.sku) { return; }
		
		loadingObject.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(true);
		priceLabel.text = _item.price;
	}

	//////////////////////////////////////////////////////
	//	IAPHelperListener interface 구현
	//////////////////////////////////////////////////////
	public void requestComplete(List<IAPItem> _itemList)
	{

	}

	public void requestFailed()
	{

	}

	public void purchaseComplete(string _sku)
	{
		if (popup)
		{
			popup.purchaseComplete(_sku);
		}
	}

	public void purchaseFailed()
	{
		// The button is reset to its idle "RELOAD" state before the popup is told, so a retry
		// starts again with the confirmation step.
		cancelButtonClicked();

		if (popup)
		{
			popup.purchaseFailed();
		}
	}

	//////////////////////////////////////////////////////
	//	callback 함수
	//////////////////////////////////////////////////////
	// 구입 버튼 클릭됨
	private void buyButtonClicked()
	{
		// For example, the first tap sets willBeBuy and shows "buy_item". A second tap while
		// willBeBuy is true calls purchase and shows loading again.
		if (!willBeBuy)
		{
			// 문구 표시
			loadingObject.gameObject.SetActive(false);
			priceLabel.gameObject.SetActive(true);
			willBeBuy = true;
			priceLabel.text = Localization.Get("buy_item");			
		}
		else
		{
			helper.purchase(skuid, this);

			// 로딩 아이콘으로 전환
			loadingObject.gameObject.SetActive(true);
			priceLabel.gameObject.SetActive(false);
		}
	}

	// 구입 취소됨
	private void cancelButtonClicked()
	{
		loadingObject.gameObject.SetActive(false);
		priceLabel.gameObject.SetActive(true);
		willBeBuy = false;
		priceLabel.text = "RELOAD";
	}
}
