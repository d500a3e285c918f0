/*
 * Runs the stamina (heart) popup. The popup has three display states: unlimited life with a
 * countdown, full hearts, and a shop for refilling. initPopup picks the starting state from
 * UserDataManager, and Update moves between states each frame as hearts refill or unlimited time
 * runs out. Every switch into a state requests product prices again. Price results are sent to the
 * StaminaButton array. A completed purchase refills hearts, may grant six hours of unlimited life,
 * then closes the popup and logs an event. The popup also chooses between a rewarded video button,
 * a native ad and a cross-promotion banner.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using AudienceNetwork;

/////////////////////////////////////////////////////////////////////
//
//	class															StaminaPopup
//
/////////////////////////////////////////////////////////////////////
public class StaminaPopup : PopupNormalBig, IIAPHelperListener
{
	public UISprite 	bg;
	public UIButton		backButton;
	public GameObject	objectStateShop;			// 표시 상태 - 결제가능상태
	public GameObject	objectStateFull;			// 표시 상태 - 활력 풀 상태
	public GameObject 	objectStateUnlimited;	// 표시 상태 - 활력 무제한 상태
	public LoadingObject loadingObject;				// 로딩 아이콘
	public UISprite		heartFullSprite;			// 활력 풀 상태 이미지 스프라이트
	public UILabel		timerLabel;					// 충전 남은 시간 표시 라벨
	public UILabel		titleLabel;					// 타이틀 라벨
	public GameObject	timerObject;				// 타이머 오브젝트
	/// <summary>
	/// Holds the remaining recovery seconds last drawn by Update; the timer label is rewritten only
	/// when this value changes.
	/// </summary>
	protected int		prevSecond;				// 이전 프레임 기준 초
	protected IAPHelper helper;					// 결제 헬퍼 객체
	/// <summary>
	/// Holds the localized "stamina_buy" text, cached in initPopup; requestFailed and
	/// purchaseFailed put priceLabel back to this text.
	/// </summary>
	private string startString;
	/// <summary>
	/// Lists the two product ids sent to the helper; requestComplete forwards only the returned
	/// items whose sku is in this list.
	/// </summary>
	private List<string> skuKeyList;				// 구입 상품 리스트
	
	public UILabel		buyButtonLabel;				// 인앱과금 버튼 라벨
	public UILabel		priceLabel;					// 인앱과금 가격 라벨
	public GameObject	buyButtonObject;			// 인앱과금 버튼 객체
	public GameObject	adButtonObject;			// 광고보고 충전하기 버튼 객체
	public AdButton		adButton;					///< 광고 보기 버튼
	public GameObject	requestButtonObject;		// 요청 버튼 객체
	public GameObject	buyUnlimitedButtonObject;	// 무제한 버튼 객체
	public InviteFriendsPopup inviteFriendsPopupSample; // 요청병원 팝업 객체
	protected bool		willBuy;
	/// <summary>
	/// True while hearts are below the maximum. Once Update sets it to false, every later frame
	/// takes the early full-state branch, so this popup instance never returns to the shop state.
	/// </summary>
	protected bool		timeTicking;				// 시간 흐름 여부
	public StaminaButton[]	iapButtons;

	public UILabel 		unlimitedTimerLabel;		// 무제한 활력 남은 시간 표시 라벨
	/// <summary>
	/// Plays the same role as prevSecond, but for the unlimited-life countdown label.
	/// </summary>
	private int 		prevUnlimitedSecond;		// 무제한 활력 이전 프레임 기준 초

	public GameObject nativeAdObject;
	public CrossPromotionAd crossPromotionAdObject;
	
	////////////////////////////////////////////////////////////////////////
	//												Audience Network
	////////////////////////////////////////////////////////////////////////
	private NativeAd nativeAd;

	
	public UIButton nativeAdCallToAction;
	public UITexture nativeAdIconTexture;
	public UILabel nativeAdCallToActionText;
	public UILabel nativeAdTitleLabel;
	public UILabel nativeAdSponsoredLabel;

	////////////////////////////////////////////////////////////////////////
	//												Public
	////////////////////////////////////////////////////////////////////////
	public static StaminaPopup MakeStaminaPopup()
	{
		string prefabPath = "Prefab/Common/StaminaPopup_Ex";
		
		return PopupBase.MakePopupStatic<StaminaPopup>(prefabPath);
	}
	////////////////////////////////////////////////////////////////////////
	//												Life-cycle
	////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////
	// 팝업 초기화
	//////////////////////////////////////////////////////
	protected override void initPopup()
	{
		// The base setup runs first; the helper, the product list and the state choice below all
		// depend on this popup already being initialized.
		base.initPopup();
		
		// 결제 헬퍼 생성
		helper = IAPHelper.GetHelper;

		// 구입 리스트 제작
		skuKeyList = new List<string>();
		skuKeyList.Add("item.refill.stamina");
		skuKeyList.Add("item.refill.stamina.time");

		willBuy = false;
		startString = Localization.Get("stamina_buy");
		
		// Hearts below the maximum mean recovery is still running, so the shop and timer are
		// shown; otherwise the full state is chosen.
		timeTicking = UserDataManager.Instance.currentHeart < UserDataManager.Instance.maxHeart;
		
		// Unlimited life takes priority over the heart count, so this state is chosen even when
		// hearts are below the maximum.
		if (UserDataManager.Instance.useUnlimitedLife)
		{
			objectStateShop.SetActive(false);
			objectStateFull.SetActive(false);
			objectStateUnlimited.SetActive(true);
			
			titleLabel.text = Localization.Get("stamina_unlimited");
		}
		else if (!timeTicking)
		{
			objectStateShop.SetActive(false);
			objectStateFull.SetActive(true);
			objectStateUnlimited.SetActive(false);

			timerLabel.text = "FULL!";
			titleLabel.text = Localization.Get("stamina_full");

			priceLabel.gameObject.SetActive(true);
			priceLabel.text = Localization.Get("stamina_desc_full");

			timerObject.gameObject.SetActive(false);
			heartFullSprite.gameObject.SetActive(true);

			adButtonObject.gameObject.SetActive(false);
			requestButtonObject.gameObject.SetActive(false);
			buyButtonObject.gameObject.SetActive(false);
			if(buyUnlimitedButtonObject)
			{
				buyUnlimitedButtonObject.gameObject.SetActive(false);
			}

			// The video ad button is hidden in the full state, in addition to the buy and request
			// buttons turned off above.
			hideAdButton();
		}
		else
		{
			objectStateShop.SetActive(true);
			objectStateFull.SetActive(false);
			objectStateUnlimited.SetActive(false);

			buyButtonObject.gameObject.SetActive(true);
			if(buyUnlimitedButtonObject)
			{
				buyUnlimitedButtonObject.gameObject.SetActive(true);
			}
			timerObject.gameObject.SetActive(true);
			heartFullSprite.gameObject.SetActive(false);
			
			requestButtonObject.SetActive(true);
			
			// Turns the buy buttons back on and decides whether the video ad button may stay
			// visible.
			showAdButtonifPossible();
		

			// On Google Play the native ad starts hidden, and ConfigureNativeAd's load callback
			// shows it in place of the cross promotion. On other platforms the cross promotion is
			// shown straight away.
			if (Utility.ANDROID_GOOGLE_PLAY)
			{
				ConfigureNativeAd();

				nativeAdObject.SetActive(false);
				
				if(crossPromotionAdObject != null)
				{
					crossPromotionAdObject.gameObject.SetActive(false);
				}
			}
			else
			{
				nativeAdObject.SetActive(false);
			
				if(crossPromotionAdObject != null)
				{
					crossPromotionAdObject.gameObject.SetActive(true);
				}
			}




			if (UserDataManager.Instance.currentHeart < UserDataManager.Instance.maxHeart)
			{
				titleLabel.text = Localization.Get("stamina_more");
			}
			else
			{
				titleLabel.text = Localization.Get("stamina_out");
			}

			priceLabel.text = Localization.Get("stamina_buy");
			
			// Only the shop state requests prices at startup. The answer comes back through
			// requestComplete or requestFailed on this listener.
			helper.request(skuKeyList.ToArray(), this);
		}
	}

	//////////////////////////////////////////////////////
	//	초기화
	//////////////////////////////////////////////////////
	private void Start()
	{
		base.Start();
		// The matching RemoveObserver call is in OnDestroy, so a reward notification cannot reach
		// this popup after it is destroyed.
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnADRewardReceived, Message.ADRewardReceived);
	}
	
	//////////////////////////////////////////////////////
	//	갱신 처리
	//////////////////////////////////////////////////////
	private void Update()
	{
		// getRemainUnlimitedLifeSec clears useUnlimitedLife once the time is up, so the next frame
		// falls through to the heart branch.
		if (UserDataManager.Instance.useUnlimitedLife)
		{
			int remainUnlimitedLifeSec = getRemainUnlimitedLifeSec();
			
			if (prevUnlimitedSecond != remainUnlimitedLifeSec)
			{
				prevUnlimitedSecond = remainUnlimitedLifeSec;
				
				// At zero the label is left showing its last value, such as 00:00:01.
				if (remainUnlimitedLifeSec == 0)
				{
					return;
				}
				
				// Worked example for 93784 seconds: days is 1, hours is 7384 / 3600 = 2, mins is
				// 184 / 60 = 3 and secs is 4. The label shows "02:03:04", because the day count is
				// not part of the format.
				long days = remainUnlimitedLifeSec / 86400;
				long hours = (remainUnlimitedLifeSec % 86400) / 3600;
				long mins = (remainUnlimitedLifeSec % 86400) % 3600 / 60;
				long secs = (remainUnlimitedLifeSec % 86400) % 3600 % 60;
				
				unlimitedTimerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", hours, mins, secs);
			}
		}
		else
		{
			// After timeTicking turns false, this branch holds the full state for the rest of the
			// popup's life.
			if (!timeTicking)
			{
				timerLabel.text = "FULL!";

				// Checking activeSelf means the state switch and the price request happen once per
				// transition, not once per frame.
				if (!objectStateFull.activeSelf)
				{
					objectStateShop.SetActive(false);
					objectStateFull.SetActive(true);
					objectStateUnlimited.SetActive(false);
					
					helper.request(skuKeyList.ToArray(), this);
				}

				return;
			}

			// Hearts reached the maximum while the popup was open. The code switches to the full
			// state, hides the purchase and ad buttons, and stops ticking.
			if (UserDataManager.Instance.currentHeart >= UserDataManager.Instance.maxHeart)
			{
				if (!objectStateFull.activeSelf)
				{
					objectStateShop.SetActive(false);
					objectStateFull.SetActive(true);
					objectStateUnlimited.SetActive(false);
					
					helper.request(skuKeyList.ToArray(), this);
				}

				timerLabel.text = "FULL!";
				titleLabel.text = Localization.Get("stamina_full");
				priceLabel.gameObject.SetActive(true);
				priceLabel.text = Localization.Get("stamina_desc_full");

				buyButtonObject.gameObject.SetActive(false);
				if(buyUnlimitedButtonObject)
				{
					buyUnlimitedButtonObject.gameObject.SetActive(false);
				}

				timerObject.gameObject.SetActive(false);
				heartFullSprite.gameObject.SetActive(true);

				timeTicking = false;
				
				hideAdButton();
			}
			else
			{
				// While hearts are below the maximum, the shop state is restored if it is not
				// active, and prices are requested again.
				if (!objectStateShop.activeSelf)
				{
					objectStateShop.SetActive(true);
					objectStateFull.SetActive(false);
					objectStateUnlimited.SetActive(false);
					
					helper.request(skuKeyList.ToArray(), this);
				}
			}

			UserDataManager userData = UserDataManager.Instance;
			int remainLifeRecoverySec = getRemainLifeRecoverySec();
			
			// Utility.SecondString formats the label, and the label is only redrawn when the
			// whole-second value changes.
			if (prevSecond != remainLifeRecoverySec)
			{
				string secondString = Utility.SecondString(remainLifeRecoverySec);
				timerLabel.text = secondString;
			}
			
			prevSecond = remainLifeRecoverySec;
		}
	}

	//////////////////////////////////////////////////////
	//	파괴 처리
	//////////////////////////////////////////////////////
	private void OnDestroy()
	{
		// The notification center may already be gone during scene teardown, so it is checked
		// before the observer is removed.
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnADRewardReceived);
		}
		
		// The helper is null if initPopup never ran. The native ad exists only after
		// ConfigureNativeAd, which runs on Google Play in the shop state.
		if (helper != null) { helper.cancelListener(); }

		if(nativeAd != null) { nativeAd.Dispose(); }
	}

	////////////////////////////////////////////////////////////////////////
	//												Override
	////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////
	//	아이템 가격정보 가져오기 성공
	//////////////////////////////////////////////////////
	public void requestComplete(List<IAPItem> _itemList)
	{
		// A null or empty list is handled the same way as a failed request.
		if (_itemList != null && _itemList.Count >= 1)
		{
			foreach (IAPItem item in _itemList)
			{
				// Each listed item is passed to every button, and the buttons filter by their own
				// skuid. Two items and three buttons give six setIapLoaded calls.
				if (skuKeyList.Contains(item.sku))
				{
					for (int i = 0; i < iapButtons.Length; i++)
					{
						iapButtons[i].setIapLoaded(item);
					}
				}
			}
		}
		else
		{
			requestFailed();
		}
	}
	
	//////////////////////////////////////////////////////
	//	아이템 가격정보 가져오기 실패
	//////////////////////////////////////////////////////
	public void requestFailed()
	{
		priceLabel.text = startString;
		willBuy = false;
		loadingObject.gameObject.SetActive(false);
		buyButtonLabel.gameObject.SetActive(true);
	}
	
	//////////////////////////////////////////////////////
	//	구매 성공
	//////////////////////////////////////////////////////
	public void purchaseComplete(string _sku)
	{
		SoundManager.playCoinSound();
		
		// In the canvas version only the coin sound plays here; no hearts are granted in this
		// method.
		if (Utility.IS_CANVAS_VERSION)
		{
		}
		else
		{
			// "item.refill.stamina" only refills hearts. "item.refill.stamina.time" also sets
			// unlimited life to end six hours after the local DateTime.Now, the clock that the
			// non-canvas branch of getRemainUnlimitedLifeSec compares against.
			if (_sku.Equals("item.refill.stamina"))
			{
				UserDataManager.Instance.refillHeart();
			}
			else if (_sku.Equals("item.refill.stamina.time"))
			{
				UserDataManager.Instance.refillHeart();
				
				DateTime nowDateTime = System.DateTime.Now;
				TimeSpan sixHoursTime = new TimeSpan(0, 6, 0, 0);
				DateTime expiredDateAfterSixHours = nowDateTime.Add(sixHoursTime);
				
				UserDataManager.Instance.unlimitedLifeExpiredAt = expiredDateAfterSixHours;
				UserDataManager.Instance.useUnlimitedLife = true;
			}
		}

		// Closes the popup the same way as energyCancel: through the map scene when one exists,
		// otherwise with moveOut.
		MapSceneManager mapSceneManager = FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
		
		if (mapSceneManager != null)
		{
			mapSceneManager.setEnergyPopupVisible(false);
		}
		else
		{
			moveOut();
		}
	
		// The purchase event is logged together with the highest stage the player has reached.
		int stageNumber = GameDataManager.Instance.MaxReachedStageNumber;
		EventLogManager.sharedManager.saveEvent(EEventType.BuyStamina, stageNumber.ToString());
		
		FlurryLogManager.sharedManager.logStaminaRefillEvent();
	}
	
	//////////////////////////////////////////////////////
	//	구매 실패
	//////////////////////////////////////////////////////
	public void purchaseFailed()
	{
		priceLabel.text = startString;
		willBuy = false;
		loadingObject.gameObject.SetActive(false);
		buyButtonLabel.gameObject.SetActive(true);
	}
	
	////////////////////////////////////////////////////////////////////////
	//												Private
	////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////
	//	메뉴 닫기
	//////////////////////////////////////////////////////
	private void energyCancel()
	{
		MapSceneManager mapSceneManager = FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;

		if (mapSceneManager != null)
		{
			mapSceneManager.setEnergyPopupVisible(false);
		}
		else
		{
			moveOut();
		}
	}

	/// <summary>
	/// Always re-enables the buy buttons. The video ad button stays visible only when hearts are
	/// exactly zero, an ADManager reports a Stamina video as available, and the button's position
	/// has not passed its limit. When no video is available, the button is hidden and an
	/// interstitial load is requested instead.
	/// </summary>
	private void showAdButtonifPossible()
	{
		buyButtonObject.gameObject.SetActive(true);
		if(buyUnlimitedButtonObject)
		{
			buyUnlimitedButtonObject.gameObject.SetActive(true);
		}

		if (adButtonObject != null)
			adButtonObject.gameObject.SetActive(true);

		if (0 != UserDataManager.Instance.currentHeart)
		{
			hideAdButton();
		}
		else
		{
			if (null != SceneSingleton<ADManager>.Instance && SceneSingleton<ADManager>.Instance.IsVideoAdAvailable(EAdRewardType.Stamina))
			{
				if (null != adButton)
				{
					int position = (int)adButton.eAdButtonPosition;
					if (SceneSingleton<ADManager>.Instance.exceedLimitCount(position))
					{
						hideAdButton();
					}
				}
			}
			else
			{
				hideAdButton();
				SceneSingleton<ADManager>.Instance.AudienceNetworkInterstitialAdLoadAd(EAdRewardType.Stamina);
			}
		}
	}
	
	private void hideAdButton()
	{
		adButtonObject.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A received ad reward closes the popup the same way as a cancel.
	/// </summary>
	protected void OnADRewardReceived(Notification notification)
	{
		energyCancel();
	}
	
	//////////////////////////////////////////////////////
	//	무제한 활력 남은 시간을 초로 반환
	//////////////////////////////////////////////////////
	private int getRemainUnlimitedLifeSec()
	{
		// The canvas version compares against server Unix time; the other builds compare against
		// local DateTime. Both branches update useUnlimitedLife as a side effect, and fractional
		// seconds are dropped, so 12.7 becomes 12.
		if (Utility.IS_CANVAS_VERSION)
		{
			double remainTime = ServerTimeManager.ToUnixTime(UserDataManager.Instance.unlimitedLifeExpiredAt) - Singleton<ServerTimeManager>.Instance.serverTime;

			if (remainTime > 0)
			{
				UserDataManager.Instance.useUnlimitedLife = true;
				return (int)remainTime;
			}
			else
			{
				UserDataManager.Instance.useUnlimitedLife = false;
				return 0;
			}
		}
		else
		{
			TimeSpan remainTimeSpan = UserDataManager.Instance.unlimitedLifeExpiredAt - DateTime.Now;
			
			if (remainTimeSpan.TotalSeconds > 0)
			{
				UserDataManager.Instance.useUnlimitedLife = true;
				return (int)remainTimeSpan.TotalSeconds;
			}
			else
			{
				UserDataManager.Instance.useUnlimitedLife = false;
				return 0;
			}
		}
	}

	//////////////////////////////////////////////////////
	//	하트 충전 남은 시간을 초로 반환
	//////////////////////////////////////////////////////
	private int getRemainLifeRecoverySec()
	{
		// In the canvas version a heart recovers in 1800 seconds counted from lifeRecoveryTimeRef.
		// For example, with ref 1000 and server time 1500 the result is 1800 - 500 = 1300. A
		// missing ref, or more than 1800 elapsed seconds, gives 0. Other builds subtract seconds
		// from heartChargeTime.
		if (Utility.IS_CANVAS_VERSION)
		{
			double curDate = Singleton<ServerTimeManager>.Instance.serverTime;
			double refDate = UserDataManager.Instance.lifeRecoveryTimeRef;
			
			if (refDate > 0)
			{
				if (curDate - refDate > 1800)
				{
					return 0;
				}
				else
				{
					return Mathf.FloorToInt((float)(1800 - (curDate - refDate)));
				}
			}
			else
			{
				return 0;
			}
		}
		else
		{
			return (int)(UserDataManager.Instance.heartChargeTime - UserDataManager.Instance.seconds);
		}
	}


	#region Interests UI
	private void askFrinedButtonClicked()
	{
		makeInviteFriendsPopup();
	}
	
	private bool makeInviteFriendsPopup()
	{
		// The action type is set on the sample before it is cloned under the panel by
		// NGUITools.AddChild.
		inviteFriendsPopupSample.action_type = InviteFriendsPopup.ACTION_TYPE.TYPE_ASK;
		
		GameObject childObject = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, inviteFriendsPopupSample.gameObject);
		InviteFriendsPopup popup = inviteFriendsPopupSample.GetComponent<InviteFriendsPopup>();
		if (popup != null)
		{
			return true;
		}
		
		return false;
	}
	#endregion
	

	#region Native Ad - Audience Network
	/// <summary>
	/// The ad is kept in the field so OnDestroy can dispose of it. The popup object and its
	/// call-to-action button are registered for impressions with the first Camera found. All
	/// callbacks are assigned before LoadAd runs: a load shows the native ad, hides the cross
	/// promotion, starts the icon download and fills in the title and call-to-action text, while a
	/// failure reverses the swap.
	/// </summary>
	public void ConfigureNativeAd()
	{
		var nativeAd = new NativeAd("YOUR_AUDIENCE_NETWORK_PLACEMENT_ID");
		this.nativeAd = nativeAd;
		Camera camera = GameObject.FindObjectOfType<Camera>();
		nativeAd.RegisterGameObjectWithUIButtonForImpression(this.gameObject, new UIButton[] { nativeAdCallToAction }, camera);
		nativeAd.NativeAdDidLoad = () => {
			this.nativeAdObject.SetActive(true);
			
			if(this.crossPromotionAdObject != null)
			{
				this.crossPromotionAdObject.gameObject.SetActive(false);
			}
			Debug.Log("Native ad loaded.");
			Debug.Log ("Loading images...");
			SetNativeAdIcon(nativeAd.IconImageURL);
			

			this.nativeAdTitleLabel.text = nativeAd.Title;
			this.nativeAdCallToActionText.text = nativeAd.CallToAction;
		};
		nativeAd.NativeAdDidFailWithError = (string error) => {
			Debug.Log("Native ad failed to load with error: " + error);
			nativeAdObject.SetActive(false);

			if(crossPromotionAdObject != null)
			{
				crossPromotionAdObject.gameObject.SetActive(true);
			}
		};
		nativeAd.NativeAdWillLogImpression = () => {
			Debug.Log("Native ad logged impression.");
		};
		nativeAd.NativeAdDidClick = () => {
			Debug.Log("Native ad clicked.");
		};
		
		// Initiate a request to load an ad.
		nativeAd.LoadAd();
	}
	
	public void SetNativeAdIcon(string uri)
	{
		// A null or empty icon address leaves the icon texture unchanged; otherwise the texture
		// arrives through the cache manager's callback.
		if (!string.IsNullOrEmpty(uri))
		{
			SceneSingleton<WebTextureCacheManager>.Instance.getTexture(uri, OnDownloadNativeAdIcon);
		}
	}
	
	protected void OnDownloadNativeAdIcon(Texture2D texture)
	{
		this.nativeAdIconTexture.mainTexture = texture;
	}


	/// <summary>
	/// Opens the ad-choices page in the external browser.
	/// </summary>
	public void OnNativeAdClickAdChoice()
	{
		string url = "https://m.facebook.com/ads/ad_choices";
		
		Application.OpenURL(url);
	}
	#endregion
}
