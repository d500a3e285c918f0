/*
 * Runs one message-box row. initItem reads a message's type, sender, remaining seconds, optional
 * gift and JSON metadata, then sets buttons, icons and labels to match. The Get button claims the
 * mail through receiveMail, and handleParseReceiveMail credits the reward; for a heart it then
 * opens a Facebook request to send one back. The Send button claims the mail and then either opens
 * that request or mails a ticket. The Facebook callback and the network callbacks end by
 * scheduling RemoveMessageItemCell, which drops the message from MessageBoxManager, destroys the
 * row and posts RemoveMessageItem. initItem must run first, because every later step reads the
 * ids, type and metadata it stores.
 */
using UnityEngine;
using System;

using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;


public class MessageBoxItemCell : MonoBehaviour
{
	public UIGrid grid;
	public UISprite spriteMessageType;
	public UILabel  labelTicketIndex;
	public UILabel labelName;
	public UILabel labelDesc;
	public UILabel labelRemainTime;
	public UITexture texturePhoto;
	public GameObject objGetButton;
	public GameObject objSendButton;
	
	/// <summary>
	/// Split on commas before the Facebook request, so one value can name several recipients;
	/// SendTicket sends to it as a single id.
	/// </summary>
	private string userid;
	private string messageid;
	/// <summary>
	/// Set once in initItem; the click handlers and both network callbacks branch on it.
	/// </summary>
	private MessageItem.MessageType messgeType;

	// Gift Item
	public GameObject objGift;
	public UISprite spriteGift;
	public UILabel labelGiftAmount;
	private MessageItem.Gift gift;

	private bool reSendHeart;

	// Meta Data
	private Dictionary<string, object> dicMetaData;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// The type picks which of Get and Send is shown, the icon and the description key. Master
	/// gifts also hide the name and photo, shift the description and icon, and show the gift block;
	/// the other types hide it.
	/// </summary>
	public void initItem( string _photo_url, string _name, string _userid, string _messageid, MessageItem.MessageType _messgeType, long _remain_time, MessageItem.Gift _gift, string _meta_data )
	{		
		userid      = _userid;
		messageid   = _messageid;
		messgeType  = _messgeType;
        if(!String.IsNullOrEmpty(_meta_data))
        {
            dicMetaData = Json.Deserialize( _meta_data ) as Dictionary<string, object>;
        }
		
		// 1. 提示文字
		labelName.text = _name;
				
		// 2. 活動按鈕

		// Canvas版圖檔
		if( messgeType == MessageItem.MessageType.MT_RECV_HEART )
		{
			objGetButton.SetActive(true);
			objSendButton.SetActive(false);

			objGift.SetActive(false);
			
			spriteMessageType.spriteName = "message_icon_lives";
			labelTicketIndex.gameObject.SetActive(false);
			
			labelDesc.text = Localization.Get("message_recv_life");
		}
		else if( messgeType == MessageItem.MessageType.MT_REQ_HEART )
		{
			objGetButton.SetActive(false);
			objSendButton.SetActive(true);
			
			objGift.SetActive(false);
			
			spriteMessageType.spriteName = "message_icon_lives";
			labelTicketIndex.gameObject.SetActive(false);
			
			labelDesc.text = Localization.Get("message_ask_life");
		}
		
		if( messgeType == MessageItem.MessageType.MT_RECV_TICKET )
		{
			objGetButton.SetActive(true);
			objSendButton.SetActive(false);
			
			objGift.SetActive(false);

			spriteMessageType.spriteName = "message_icon_ticket";
			labelTicketIndex.gameObject.SetActive(true);
			
			// The episode label is chapter plus two, so a "chapter" of 3 shows "Ep.5".
			int chapter = System.Convert.ToInt32(dicMetaData["chapter"]);
			labelTicketIndex.text = "Ep." + (chapter+2);
			
			labelDesc.text = Localization.Get("message_recv_ticket");
		}
		else if( messgeType == MessageItem.MessageType.MT_REQ_TICKET )
		{
			objGetButton.SetActive(false);
			objSendButton.SetActive(true);
			
			objGift.SetActive(false);

			spriteMessageType.spriteName = "message_icon_ticket";
			labelTicketIndex.gameObject.SetActive(true);
			
			int chapter = System.Convert.ToInt32(dicMetaData["chapter"]);
			labelTicketIndex.text = "Ep." + (chapter+2);

			labelDesc.text = Localization.Get("message_ask_ticket");
		}
		else if( messgeType == MessageItem.MessageType.MT_RECV_MASTER_GIFT )
		{
			objGetButton.SetActive(true);
			objSendButton.SetActive(false);
			
			objGift.SetActive(true);

			labelName.gameObject.SetActive(false);
			texturePhoto.gameObject.SetActive(false);
			
			// Moves relative to the current local position rather than setting it, like the icon
			// shift below.
			labelDesc.transform.localPosition += new Vector3( 0, 35, 0 );
			
			spriteMessageType.spriteName = "message_icon_gift";
			labelTicketIndex.gameObject.SetActive(false);
			
			spriteMessageType.transform.localPosition += new Vector3( 0, -20, 0 );
			
			labelDesc.text = Localization.Get("message_arrive_gift");

			// Without a gift, the sprite and amount keep their prefab values. An item gift looks
			// up its icon from item_index and item_kind.
			if( _gift != null )
			{
				gift = _gift;
				
				// coin
				if( _gift.display_item_type == (int)ResourceExchangeOfferService.ETargetItemType.ETIT_Coin )
				{
					spriteGift.spriteName = "coin_ui";
					labelGiftAmount.text = _gift.display_item_vlaue.ToString();
				}
				// lives
				else if( _gift.display_item_type == (int)ResourceExchangeOfferService.ETargetItemType.ETIT_Energy )
				{
					spriteGift.spriteName = "lives_ui";
					labelGiftAmount.text = _gift.display_item_vlaue.ToString();
				}
				
				if( _gift.display_item_type == (int)ResourceExchangeOfferService.ETargetItemType.ETIT_Item )
				{
					EItemType find_type = Utility.FindItemType( _gift.item_index, (EItemKindType)_gift.item_kind );
					string item_str     = ItemButton.itemIconSrc( find_type );
					spriteGift.spriteName = item_str;
					labelGiftAmount.text  = _gift.display_item_vlaue.ToString();
				}
			}
		}

		// 3.取得照片
		if( !string.IsNullOrEmpty(_photo_url) )
		{
			SceneSingleton<WebTextureCacheManager>.Instance.getTexture( _photo_url, new WebTextureCacheCallback(onDownloadImage) );
		}

		// 剩餘時間
		if( _remain_time < 0 )
		{
			// A negative remaining time hides the label; zero or more is shown as days, hours and
			// minutes.
			labelRemainTime.gameObject.SetActive(false);
		}
		else
		{
			labelRemainTime.gameObject.SetActive(true);
			
			// Leftover seconds are dropped. For 90061 seconds: 90061/86400 = 1 day, 3661/3600 = 1
			// hour, 61/60 = 1 minute, which gives "1d 1h 1m".
			long days    = _remain_time / (1*60*60*24);
			long hours   = (_remain_time % (1*60*60*24)) / (1*60*60);
			long minutes = ((_remain_time % (1*60*60*24)) % (1*60*60)) / 60;
			
			// Under a minute would print nothing, so it is shown as "1m"; for example, 30 seconds
			// shows "1m".
			if( days == 0 && hours == 0 && minutes == 0 )
			{
				minutes = 1;
			}
			
			// Zero parts are skipped, and a space is added only after an earlier part, so 173100
			// seconds shows "2d 5m".
			string remain_time_string = string.Empty;
			if( days > 0 )
			{
				remain_time_string += days;
				remain_time_string += "d";
			}
				
			if( hours > 0 )
			{
				if(!string.IsNullOrEmpty(remain_time_string))
				{
					remain_time_string += " ";
				}
				
				remain_time_string += hours;
				remain_time_string += "h";
			}
			
			if( minutes > 0 )
			{
				if(!string.IsNullOrEmpty(remain_time_string))
				{
					remain_time_string += " ";
				}
				
				remain_time_string += minutes;
				remain_time_string += "m";
			}
			
			labelRemainTime.text = remain_time_string;
		}
	}
	
	//照片網路下載成功回叫
    protected void onDownloadImage( Texture2D texture )
    {
		texturePhoto.mainTexture = texture;
    }
	
	// 送愛心回應按鈕
	public void SendHeartButtonClicked()
	{
		// Send handler. It claims the mail through the canvas or mobile call, whose reply goes to
		// handleParseReceiveMail. Without waiting for that reply, it starts the answer: a Facebook
		// heart request for heart requests, or a ticket mail for ticket requests.
		LoadingPanel.Show();
		LoadingPanel.Status( Localization.Get("loading") );

		if( Utility.IS_CANVAS_VERSION )
		{
			SceneSingleton<NetworkHandlerEx>.Instance.receiveMail( messageid, handleParseReceiveMail );
		}
		else
		{
			// 這是移動電話版呼叫
			SceneSingleton<NetworkHandlerEx>.Instance.receiveMailForMobile( messageid, handleParseReceiveMail );
		}
		
		if( messgeType == MessageItem.MessageType.MT_REQ_HEART )
		{
			SendHeartButtonClickedEx( false );
		}
		else if( messgeType == MessageItem.MessageType.MT_REQ_TICKET )
		{
			SendTicket();
		}
	}
	
	/// <summary>
	/// Mails a received-ticket message to the sender with the same chapter; handleOnSendMail
	/// removes the row if the server accepts it.
	/// </summary>
	private void SendTicket()
	{
		LoadingPanel.Show();
		LoadingPanel.Status( Localization.Get("loading") );
		
        List<string> idList = new List<string>();
        idList.Add( userid );
	
		int chapter = System.Convert.ToInt32(dicMetaData["chapter"]);
		
		SceneSingleton<NetworkHandlerEx>.Instance.sendMail( idList, MessageItem.MessageType.MT_RECV_TICKET, chapter, handleOnSendMail );
	}
	
	/// <summary>
	/// resend is true after a received heart is claimed and false when answering a heart request;
	/// it only chooses the localized title and text. The result goes to FacebookAppRequsetCallback.
	/// </summary>
	private void SendHeartButtonClickedEx( bool resend )
	{
		Debug.Log( "SendHeart Requset to [" + userid + ":" + labelName.text + "]");
		
		reSendHeart = resend;
		
		string title = Localization.Get("fb_request_send_title");
		string message = Localization.Get("fb_request_send_desc");
		if( resend )
		{
			title   = Localization.Get("fb_request_resend_title");
			message = Localization.Get("fb_request_resend_desc");
		}
		else
		{
			title   = Localization.Get("fb_request_send_title");
			message = Localization.Get("fb_request_send_desc");
		}
		
		// id
		string[] ids = userid.Split(new Char[] {','});
		
		// message
		string _title = title;
		
		// callback
        FB.AppRequest(
			message,
			ids,
			null,
			null,
			null,
			string.Empty,
			_title,
			FacebookAppRequsetCallback );
	}
	
	/// <summary>
	/// An error or a cancel only removes the row. On success, each recipient id is kept once even
	/// if result.To repeats it, the list is mailed a received heart and a social_invite event is
	/// logged. The row is removed either way, even if no recipient came back.
	/// </summary>
	protected void FacebookAppRequsetCallback (IAppRequestResult result)
    {
    	string statusText;
		if (!String.IsNullOrEmpty(result.Error))
		{
			statusText = "Error Response:\n" + result.Error;
			
			// Invoke finds the method by name, so renaming RemoveMessageItemCell breaks removal.
			// The 0.1-second delay lets the current callback finish first.
			Invoke("RemoveMessageItemCell",0.1f);
		}
		else if (result.Cancelled)
		{
			statusText = "Empty Response\n";	
			
			Invoke("RemoveMessageItemCell",0.1f);
		}
 		else
		{
			List<string> toIdList = new List<string>();
			
			foreach( string id in result.To )
			{
				Debug.Log( "to ::::" + id );
				
				if( !toIdList.Contains(id) )
				{
					toIdList.Add( id );
				}
			}
			
			if( toIdList.Count > 0 )
			{
				LoadingPanel.Show();
				LoadingPanel.Status( Localization.Get("loading") );
				
				SceneSingleton<NetworkHandlerEx>.Instance.sendMail( 
					toIdList,
					MessageItem.MessageType.MT_RECV_HEART, 
					-1, 
					handleOnSendMail );
				
				// FB Log
				Dictionary<string,object> param = new Dictionary<string,object>();
	            param.Add("place", "message_box");
	            FB.LogAppEvent( "social_invite", 1, param );
			}
			
			Invoke("RemoveMessageItemCell",0.1f);
		}
 	}
	
	// 收愛心按鈕
	public void GetHeartButtonClicked()
	{
		Debug.Log( "Get Heart Button [" + userid + ":" + labelName.text + "]");
		
		LoadingPanel.Show();
		LoadingPanel.Status( Localization.Get("loading") );
		
		SceneSingleton<NetworkHandlerEx>.Instance.receiveMail( messageid, handleParseReceiveMail );
	}
	
	/// <summary>
	/// Reached only through Invoke. The message leaves MessageBoxManager's list even when the row
	/// cannot be detached, and the notification lets MessageBoxPopup refresh its count.
	/// </summary>
	private void RemoveMessageItemCell()
	{
		SceneSingleton<MessageBoxManager>.Instance.removeMessage( messageid );

		// RemoveChild returns true only for a child of the grid; only then is the row destroyed
		// and the remaining rows repositioned.
		if( grid != null && grid.RemoveChild(this.transform) )
		{
			NGUITools.Destroy(this.transform.gameObject);
			
			grid.Reposition();
		}
		
		// PostNotification for RemoveMessageItem
		SceneSingleton<NotificationCenter>.Instance.PostNotification( Message.RemoveMessageItem );
	}
	
	/// <summary>
	/// Acts only when the parser reports success, and credits rewards locally only outside the
	/// canvas build. A received heart adds one heart and chains into a resend request. A master
	/// gift credits coins, with a sound, or hearts, then removes the row. Ticket types only remove
	/// the row. Heart rows are removed later by the Facebook callback.
	/// </summary>
	private void handleParseReceiveMail( NetworkResult t ) 
	{
		LoadingPanel.Hide();
		
		bool result = false;

		if( Utility.IS_CANVAS_VERSION )
		{
			result = NetworkHandlerCallback.onReceiveMail(t);
		}
		else
		{
			result = NetworkHandlerCallback.onReceiveMailForMobile(t);
		}

		if( result )
		{
			if( messgeType == MessageItem.MessageType.MT_RECV_HEART )
			{
				// 加愛心
				if( !Utility.IS_CANVAS_VERSION )
				{
					UserDataManager.Instance.addHeart( 1 );
				}
				
				SendHeartButtonClickedEx( true );
			}
			else if( messgeType == MessageItem.MessageType.MT_RECV_MASTER_GIFT )
			{
				if( gift != null )
				{
					// 這是Canvas用的
					if(gift.display_item_type == (int)ResourceExchangeOfferService.ETargetItemType.ETIT_Coin )
					{
						SoundManager.playCoinSound();
						
						if( !Utility.IS_CANVAS_VERSION )
						{
							UserDataManager.Instance.addMoney( gift.display_item_vlaue );
						}
						
						// Add Log
		            	Dictionary<string,object> param = new Dictionary<string,object>();
		                param.Add("place", "gift");
		            	
		                FB.LogAppEvent(
		                    "coin_get",
		                    gift.display_item_vlaue,
		                    param 
		                );
					}
					else if(gift.display_item_type == (int)ResourceExchangeOfferService.ETargetItemType.ETIT_Energy )
					{
						if( !Utility.IS_CANVAS_VERSION )
						{
							UserDataManager.Instance.addHeart(gift.display_item_vlaue);
						}
						
						// Add Log
		            	Dictionary<string,object> param = new Dictionary<string,object>();
		                param.Add("place", "gift");
		            	
		                FB.LogAppEvent(
		                    "coin_get",
		                    gift.display_item_vlaue,
		                    param 
		                );
					}
				}

				Invoke("RemoveMessageItemCell",0.1f);
			}
			// Ticket
			else if( messgeType==MessageItem.MessageType.MT_RECV_TICKET || 
					 messgeType == MessageItem.MessageType.MT_REQ_TICKET )
			{
				Invoke("RemoveMessageItemCell",0.1f);
			}
		}
	}
	
	// Send Mail Callback
	private void handleOnSendMail( NetworkResult t ) 
	{
		// Only ticket rows are removed here, because heart rows are already scheduled for removal
		// by FacebookAppRequsetCallback. The loading panel is hidden whether or not the send
		// succeeded.
		if( NetworkHandlerCallback.onSendMail(t) )
		{
			if( messgeType == MessageItem.MessageType.MT_RECV_TICKET || 
					 messgeType == MessageItem.MessageType.MT_REQ_TICKET )
			{
				Invoke("RemoveMessageItemCell",0.1f);
			}
		}
		else
		{
			Debug.Log("[PARSE] error SendMail" );
		}
			
		LoadingPanel.Hide();
	}
}
