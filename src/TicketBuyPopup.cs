/*
 * Shows the offer to unlock an episode and carries out the unlock with coins or with stars.
 * Friends who send tickets through Facebook lower the coin price. Setting ticketData fills the
 * labels and adds up the player's stars for that chapter. The buy and star buttons then branch on
 * Utility.IS_CANVAS_VERSION: they either ask the server through NetworkHandlerEx or record the
 * unlock locally through ProcessSaveManager. After a successful unlock a TicketUnlockedPopup is
 * spawned next to this one. ticketSenderIds is filled from the server; it sets the discount and
 * lists the friends left out of new ticket requests.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Facebook.Unity;
using Facebook.MiniJSON;

public class TicketBuyPopup : PopupNormalBig 
{
    public UILabel labelPopupTitle;
    public UILabel priceLabel;
    public UILabel episodeLabel;

    /// <summary>
    /// Stays null until the ticketData setter runs. While it is null, the buy and star buttons log
    /// an error and return.
    /// </summary>
    TicketData mTicketData = null;

    
    string originEpisodeString;

    public TicketUnlockedPopup unlockedPopupSample;

    public UILabel labelCurrentStarCnt;
    public UILabel labelOpenStarCnt;

    public UISprite spriteStarOpenButtonBg;
    public GameObject objStarOpenButton;

    /// <summary>
    /// Photo slots for friends who sent tickets, indexed by entry order. Senders beyond the array
    /// length still count toward the discount but get no photo.
    /// </summary>
    public FacebookPhotoView[] viewicketSenders;
    /// <summary>
    /// Facebook IDs of friends who sent a ticket, refilled by UpdateTicketStatus. Its count sets
    /// the discount in buyButtonClicked, and FacebookAppRequest passes it as the exclude list.
    /// </summary>
    private List<string> ticketSenderIds;

    /// <summary>
    /// Stars the player has earned in this ticket's chapter. The ticketData setter computes it and
    /// starBuyButtonClicked compares it with openStarCount.
    /// </summary>
    private int current_star_count = 0;

    protected override void initPopup()
    {
        ticketSenderIds = new List<string>();
        base.initPopup();
        // Captures the label's text from the scene before the ticketData setter overwrites it.
        originEpisodeString = episodeLabel.text;
        // Lets a login started by requestTicketButtonClicked resume the ticket request once
        // Facebook reports a connection. OnDestroy removes this observer.
        SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookConnected, Message.FacebookConnected);
    }

    void OnDestroy()
    {
        // The scene singleton can already be gone when this popup is destroyed, so it is checked
        // before the observer is removed.
        if (SceneSingleton<NotificationCenter>.Instance != null)
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFacebookConnected);
    }

    /// <summary>
    /// Number of fade-outs done in the current blink sequence; showObject stops the chain after
    /// three.
    /// </summary>
    int blinkCount = 0;

	/// <summary>
	/// Assigning a ticket refreshes the labels and rebuilds current_star_count. It sums
	/// stageStarCount over every map whose chapter number minus one equals the ticket's zero-based
	/// index; for example, a ticket with index 2 gathers the stars of every chapter-3 map.
	/// </summary>
	public TicketData ticketData
	{
		set
        {
            mTicketData = value;   
            episodeLabel.text = episodeString;

            priceLabel.text = mTicketData.price.ToString();


            current_star_count = 0;

            List<MapData> mapDataList = GameDataManager.Instance.getAllMapData();
            // With no map data the setter stops here, leaving the star labels and the button
            // background as they were.
            if(mapDataList == null)
                return;                 
            for (int i = 0; i < mapDataList.Count; i++)
            {
                MapData mapData = mapDataList[i];
                int chapterNumber = mapData.GetChapterNumber();
                int index = chapterNumber -1;
                if(mTicketData.index ==  index)
                {
                    int starCnt = UserDataManager.Instance.stageStarCount(mapData.GetIndex());
                    current_star_count += starCnt;
                }
            }

            labelCurrentStarCnt.text = current_star_count.ToString();

            // With too few stars the count turns red and the star button turns gray; for example,
            // 20 stars against an openStarCount of 25. When the count is reached or exceeded, the
            // red button sprite is used.
            if(mTicketData.openStarCount > current_star_count)
            {
                labelCurrentStarCnt.color = Color.red;
                spriteStarOpenButtonBg.spriteName = "gray_btn";
            }
            else
            {
                spriteStarOpenButtonBg.spriteName = "red_btn";
            }
            labelOpenStarCnt.text = string.Format("{0}", mTicketData.openStarCount);
        }
	}

	/// <summary>
	/// Title "episode N" taken from the chapter of the ticket's map. Falls back to a fixed English
	/// title when the ticket or its map is missing.
	/// </summary>
	string titleString
	{
		get
		{
            if (mTicketData == null)
                return "Episode Unlock";          
            MapData mapData = GameDataManager.Instance.getMapData(mTicketData.mapID);
            if(mapData == null)
                return "Episode Unlock";          
            int chapter = mapData.GetChapterNumber();
            string retString = Localization.Get("episode")+" " + chapter.ToString();
		    return retString;
		}
	}

    /// <summary>
    /// Builds the two-line congratulation text, putting the chapter number in place of "##" in the
    /// localized ticket_reached string. Returns an error marker when the ticket or its map is
    /// missing.
    /// </summary>
    string episodeString
    {
        get
        {
            if (mTicketData == null)
                return "ERROR"; 
            MapData mapData = GameDataManager.Instance.getMapData(mTicketData.mapID);
            if(mapData == null)
                return "ERROR!"; 
            int chapter = mapData.GetChapterNumber();
            string retString = string.Empty;

            string common1 = Localization.Get("congratuation");
            string common2 = Localization.Get("ticket_reached").Replace("##", chapter.ToString());

            retString = common1 + "\n" + common2;      
            return retString;
        }
    }

    /// <summary>
    /// Canvas builds only. Asks the server which friends sent tickets for this chapter, shows their
    /// photos, and lowers the displayed price by one third of the base price per sender.
    /// </summary>
    void UpdateTicketStatus()
    {
        if(Utility.IS_CANVAS_VERSION)
        {
            LoadingPanel.Show();
            LoadingPanel.Status(Localization.Get("loading"));
            NetworkHandlerEx.Instance.selectChapterTicket(mTicketData.index, (t) => {
                LoadingPanel.Hide();

                // On a failed response the full price is shown again.
                if (NetworkHandlerCallback.onSelectChapterTicket(t))
                {
                    int ticket_sent_count = 0;

                    // Cleared before refilling so that repeated calls don't pile up duplicate
                    // senders.
                    ticketSenderIds.Clear();

                    Dictionary<string,object> data = t.data;
                    if(data != null)
                    {
                        if(data.ContainsKey("ticket"))
                        {
                            List<object> ticketDataList = data["ticket"] as List<object>;

                            foreach (Dictionary<string, object> ticketData in ticketDataList)
                            {
                                string fbid = string.Empty;
                                // Entries without sender_fbid still count toward the price shown
                                // here. They are left out of ticketSenderIds, which is what the
                                // purchase uses.
                                if (ticketData.ContainsKey("sender_fbid")) 
                                {
                                    fbid = ticketData["sender_fbid"] as string;
                                    ticketSenderIds.Add(fbid);
                                }

                                string fbname = string.Empty;
                                if (ticketData.ContainsKey("sender_fbname")) 
                                {
                                    fbname = ticketData["sender_fbname"] as string;
                                }
                                
                                string sender_fbphoto = string.Empty;
                                if (ticketData.ContainsKey("sender_fbphoto")) 
                                {
                                    sender_fbphoto = ticketData["sender_fbphoto"] as string;
                                }

                                if(!string.IsNullOrEmpty(sender_fbphoto) && viewicketSenders.Length >ticket_sent_count )
                                {
                                    viewicketSenders[ticket_sent_count].SetPhoto(sender_fbphoto);
                                }

                                // Advances for every entry, so an entry without a photo leaves its
                                // slot unchanged.
                                ticket_sent_count ++;
                             }

                            // Uses integer division. A price of 100 gives a base of 33, so two
                            // senders show 100 - 66 = 34.
                            int basePrice = mTicketData.price / 3;
                            priceLabel.text = (mTicketData.price - basePrice * ticket_sent_count).ToString();
                        }
                    }

                }
                else
                {
                    priceLabel.text = mTicketData.price.ToString();
                }
            });
        }
    }

	/// <summary>
	/// Coin purchase. On canvas builds the discounted price is checked against the balance and the
	/// server performs the unlock. On other builds the full price is deducted locally, the ticket
	/// is marked unlocked and, if the player is logged in, progress is sent to the server.
	/// </summary>
	private void buyButtonClicked()
	{
        if (mTicketData == null)
        {
            CGLog.Error("Set TicketData First");
            return;
        }
        

        if(Utility.IS_CANVAS_VERSION)
        {            
            // Same discount as UpdateTicketStatus but floored at zero. A price of 10 gives a base
            // of 3, so four senders would give -2, which is clamped to 0.
            int basePrice = mTicketData.price / 3;
            int ticketPrice = mTicketData.price - basePrice * ticketSenderIds.Count;
            if(ticketPrice < 0)
                ticketPrice = 0;

            // Without enough coins, the gem purchase popup opens instead.
            if (UserDataManager.Instance.canUseMoney(ticketPrice))
            {
                LoadingPanel.Show();
                LoadingPanel.Status(Localization.Get("loading"));
                NetworkHandlerEx.Instance.unlockChapter((t) => {
                    LoadingPanel.Hide();

                    if (NetworkHandlerCallback.onUnlockChapter(t))
                    {
                        willBeDestroyed = true;
                        SoundManager.playCoinSound();

                        int money = UserDataManager.Instance.money;
		                EventLogManager.sharedManager.saveEvent(EEventType.TicketOpen, mTicketData.mapID.ToString(), money.ToString());		
                        FlurryLogManager.sharedManager.logTicketUnlockEvent(mTicketData.index+1);		


                        // The confirmation popup is cloned from unlockedPopupSample under this
                        // popup's parent, so it appears beside this one rather than inside it.
                        GameObject objOkPopup = NGUITools.AddChild(gameObject.transform.parent.gameObject, unlockedPopupSample.gameObject);
                        TicketUnlockedPopup okPopup = objOkPopup.GetComponent<TicketUnlockedPopup>();
                        if (okPopup == null)
                            return;

                        okPopup.ticketData = mTicketData;

                        Dictionary<string, object> eventParams = new Dictionary<string, object>();
                        // Analytics use one-based episode numbers, hence index + 1.
                        eventParams.Add("episode", (mTicketData.index + 1));
                        eventParams.Add("coin", ticketPrice);
                        eventParams.Add("invite",ticketSenderIds.Count);
                        FB.LogAppEvent(
                            "episode_unlock",1.0f, eventParams);


                        Dictionary<string, object> useParams = new Dictionary<string, object>();
                        useParams.Add("place", ("unlock"));
                        FB.LogAppEvent(
                            "coin_use",ticketPrice, useParams);
                    }
                });
            }
            else
            {
                showBuyGemPopup();
            }

        }
        else 
        {
            // addMoney with a negative amount performs the deduction. When it reports failure, the
            // gem popup opens instead.
            if (UserDataManager.Instance.addMoney(mTicketData.price * -1))
            {
                willBeDestroyed = true;
                
                ProcessSaveManager.sharedManager.setTicketUnlocked(mTicketData.index);
                
                if (FBManager.sharedManager.IsLogin())
                {
                    int starcnt = UserDataManager.Instance.totalStarCount;
                    
                    // Sends the highest reached stage number minus one, the one-based episode
                    // number and the player's total stars.
                    NetworkHandlerEx.Instance.updateStageProgressForMobile(FBManager.sharedManager.fb_id,
                                                                           GameDataManager.Instance.MaxReachedStageNumber -1 ,
                                                                           mTicketData.index+1,
                                                                           starcnt,
                                                                           (t) => { NetworkHandlerCallback.onUpdateStageProgressForMobile(t); } );
                }


                SoundManager.playCoinSound();




                GameObject objOkPopup = NGUITools.AddChild(gameObject.transform.parent.gameObject, unlockedPopupSample.gameObject);
                TicketUnlockedPopup okPopup = objOkPopup.GetComponent<TicketUnlockedPopup>();
                if (okPopup == null)
                    return;
                
                okPopup.ticketData = mTicketData;

                Dictionary<string, object> eventParams = new Dictionary<string, object>();
                eventParams.Add("episode", (mTicketData.index + 1));
                eventParams.Add("coin", mTicketData.price);
                eventParams.Add("invite",0);
                FB.LogAppEvent(
                    "episode_unlock",1.0f, eventParams);


                Dictionary<string, object> useParams = new Dictionary<string, object>();
                useParams.Add("place", ("unlock"));
                FB.LogAppEvent(
                    "coin_use",mTicketData.price, useParams);
                // Receives the one-based episode number.
                SceneSingleton<BalanceAutomationManager>.Instance.ResetTier(mTicketData.index + 1);

                return;
            }
            else
            {
                showBuyGemPopup();
            }
        }
	}

	private void closeButtonClicked()
	{
		moveOut(true);
	}

    /// <summary>
    /// Opens the gem shop, sets its ad button position to TicketUnlock, and logs the coin shortage
    /// both locally and to Facebook.
    /// </summary>
    private void showBuyGemPopup()
    {
        GemBuyPopup popup = GemBuyPopup.MakeGemPopup();
        if (popup == null)
            return;
        popup.eAdButtonPostion = EAdButtonPosition.TicketUnlock;
        EventLogManager.sharedManager.saveEvent(EEventType.GemPopupAppearAtTicket, Utility.mapIDForLog(true).ToString(), 1);

        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("type", ("episode_unlock"));
        FB.LogAppEvent(
            "coin_lack", 1, eventParams);
    }

    /// <summary>
    /// Logs in first when needed. In that case the request is sent later from OnFacebookConnected
    /// instead of here.
    /// </summary>
    public void requestTicketButtonClicked()
    {
        if (!FBManager.sharedManager.IsLogin())
        {
            FBManager.sharedManager.Login();
            return;
        }
        else
        {
            FacebookAppRequest();
        }
        
    } 

    /// <summary>
    /// Opens the Facebook request dialog that asks friends for a ticket for this chapter.
    /// </summary>
    protected void FacebookAppRequest()
    { 
        string title = Localization.Get("fb_request_chapter_ticket_title");
        string message = Localization.Get("fb_request_chapter_ticket_desc");
        // A JSON array of recipient filters. MiniJSON parses it into the list passed to
        // FB.AppRequest as its filters argument.
        string to = "[\"app_non_users\", \"app_users\"]";
        string filters = "{}";

        // Friends who already sent a ticket are excluded. The value is null rather than an empty
        // array when there are none.
        string[] excludeIds = ticketSenderIds.Count>0?ticketSenderIds.ToArray():null;

        List<object> filtersList = null;
        if (!String.IsNullOrEmpty(to))
        {
            try
            {
                filtersList = Facebook.MiniJSON.Json.Deserialize(to) as List<object>;
            }
            catch (Exception)
            {
                throw new Exception("JSON Parse error");
            }
        }

        FB.AppRequest(
            message,
            null,
            filtersList,
            excludeIds,
            null,
            filters,
            title,
              this.FacebookAppRequsetCallback
        );
    }

    /// <summary>
    /// Runs for every FacebookConnected message while the popup exists. Only a successful result
    /// with a logged-in session opens the request.
    /// </summary>
    protected void OnFacebookConnected(Notification notification)
    {
        bool result = (bool)notification.userInfo["result"];
        
        if(result && FBManager.sharedManager.IsLogin())
        {
            FacebookAppRequest();
        }
    }

    protected void OnFacebookDisconnected(Notification notification)
    {
    }

    /// <summary>
    /// Only a successful, non-cancelled dialog sends anything. The chosen recipients are
    /// de-duplicated and sent a ticket request mail carrying this ticket's index. Errors and
    /// cancellations only build a local string.
    /// </summary>
    protected void FacebookAppRequsetCallback(IAppRequestResult result)
    {
        string resultString = string.Empty;
        if (!string.IsNullOrEmpty(result.Error))
        {
            resultString = "Error Response:\n" + result.Error;
        }
        else if (!result.Cancelled)
        {
            resultString =  "Success Response:\n" + result.RawResult;

            Debug.Log(resultString);

            List<string> unduplicateStrings = new List<string>();
            foreach (string to in result.To)
            { 
                Debug.Log("to ::::" + to);
   
                if (!unduplicateStrings.Contains(to))              
                    unduplicateStrings.Add(to);
            }            


            NetworkHandlerEx.Instance.sendMail(unduplicateStrings, MessageItem.MessageType.MT_REQ_TICKET, mTicketData.index, handleOnSendMail);

        }
        else
        {
            resultString = "Empty Response\n";
        }
    }

    /// <summary>
    /// Logs the outcome of sendMail and hides the loading panel in both cases.
    /// </summary>
    private void handleOnSendMail(NetworkResult t)
    {
        if (NetworkHandlerCallback.onSendMail(t))
        {
            Debug.Log("[PARSE] success SendMail");
        }
        else
        {
            Debug.Log("[PARSE] error SendMail");
        }
        
        LoadingPanel.Hide();
    }


    
    /// <summary>
    /// Star purchase. Without enough stars, the current-star label blinks and nothing else happens.
    /// Otherwise it follows the same canvas-or-local split as buyButtonClicked, but with no coin
    /// cost.
    /// </summary>
    public void starBuyButtonClicked()
    {
        if (mTicketData == null)
        {
            CGLog.Error("Set TicketData First");
            return;
        }
        
        if(mTicketData.openStarCount > current_star_count)
        {
            // Resetting the counter lets a new sequence run three fades.
            blinkCount = 0;
            startBlink();

            return;
        }


        if(Utility.IS_CANVAS_VERSION )
        {                     
            LoadingPanel.Show();
            LoadingPanel.Status(Localization.Get("loading"));

            NetworkHandlerEx.Instance.unlockChapterUsingStar((t) => {
                LoadingPanel.Hide();
              
                if (NetworkHandlerCallback.onUnlockChapter(t))
                {                    
                    willBeDestroyed = true;

                    int money = UserDataManager.Instance.money;
		            EventLogManager.sharedManager.saveEvent(EEventType.TicketOpen, mTicketData.mapID.ToString(), money.ToString());		
                    FlurryLogManager.sharedManager.logTicketUnlockEvent(mTicketData.index+1);		

                    GameObject objOkPopup = NGUITools.AddChild(gameObject.transform.parent.gameObject, unlockedPopupSample.gameObject);
                    TicketUnlockedPopup okPopup = objOkPopup.GetComponent<TicketUnlockedPopup>();
                    if (okPopup == null)
                        return;

                    okPopup.ticketData = mTicketData;

                    Dictionary<string, object> eventParams = new Dictionary<string, object>();
                    eventParams.Add("episode", (mTicketData.index + 1));
                    eventParams.Add("coin", (0));
                    eventParams.Add("invite",0);
                    FB.LogAppEvent(
                        "episode_unlock",1.0f, eventParams);

                }
               
            });
        }
        else 
        {   
            willBeDestroyed = true;

            ProcessSaveManager.sharedManager.setTicketUnlocked(mTicketData.index);

            if (FBManager.sharedManager.IsLogin())
            {
                int starcnt = UserDataManager.Instance.totalStarCount;
                
                NetworkHandlerEx.Instance.updateStageProgressForMobile(FBManager.sharedManager.fb_id,
                                                                       GameDataManager.Instance.MaxReachedStageNumber -1,
                    mTicketData.index+1,
                                                                       starcnt,
                                                                       (t) => { NetworkHandlerCallback.onUpdateStageProgressForMobile(t); } );
            }
            
            SoundManager.playCoinSound();
            
            
            GameObject objOkPopup = NGUITools.AddChild(gameObject.transform.parent.gameObject, unlockedPopupSample.gameObject);
            TicketUnlockedPopup okPopup = objOkPopup.GetComponent<TicketUnlockedPopup>();
            if (okPopup == null)
                return;
            
            okPopup.ticketData = mTicketData;

            Dictionary<string, object> eventParams = new Dictionary<string, object>();
            eventParams.Add("episode", (mTicketData.index + 1));
            eventParams.Add("coin", (0));
            eventParams.Add("invite",0);
            FB.LogAppEvent(
                "episode_unlock",1.0f, eventParams);
    
            

            SceneSingleton<BalanceAutomationManager>.Instance.ResetTier(mTicketData.index + 1);
          

            return;
        }


    }

    /// <summary>
    /// Fades the label to transparent over 0.1 seconds. When the tween ends, NGUI calls hideObject
    /// on this game object.
    /// </summary>
    protected void startBlink()
    {
        TweenAlpha tween = TweenAlpha.Begin(labelCurrentStarCnt.gameObject,0.1f,0.0f);
        if(tween != null)
        {
            tween.callWhenFinished = "hideObject";
            tween.eventReceiver = this.gameObject;
        }

        blinkCount ++;
    }

    /// <summary>
    /// Fades the label back to opaque over 0.1 seconds, then hands over to showObject.
    /// </summary>
    public void hideObject()
    {
        TweenAlpha tween = TweenAlpha.Begin(labelCurrentStarCnt.gameObject,0.1f,1.0f);
        if(tween != null)
        {
            tween.callWhenFinished = "showObject";
            tween.eventReceiver = this.gameObject;
        }
    }

    /// <summary>
    /// Restarts the fade while blinkCount is below 3. At counts 1 and 2 the fade restarts; at count
    /// 3 the chain ends with the label visible.
    /// </summary>
    public void showObject()
    {
        if(blinkCount < 3)
           startBlink(); 
    }
}
