/*
 * Lists Facebook friends either to invite them or to ask them for hearts through the game's mail,
 * as set by action_type. initPopup subscribes to Facebook notifications and either builds the grid
 * shortly from FBManager's cached lists or requests the missing lists behind a loading panel. Each
 * load notification destroys the rows and rebuilds them through initItem, which also refills the
 * shared selected-id list. SendInvite sends app requests for one page of 50 selected ids, and each
 * successful request leads to the next page. OnDestroy removes the observers that initPopup added.
 */
using UnityEngine;

using System.Collections.Generic;

using Facebook.Unity;

public class InviteFriendsPopup : PopupNormalBig
{
    /// <summary>
    /// TYPE_INVITE lists only invitable friends. TYPE_ASK lists friends plus, unless the
    /// wicked-friends toggle is on, invitable friends.
    /// </summary>
    public enum ACTION_TYPE
    {
        TYPE_INVITE = 0,
        TYPE_ASK,
    }

    public ACTION_TYPE action_type = ACTION_TYPE.TYPE_INVITE;

	public UILabel			lableTitle			= null;
    public UILabel          labelButton         = null;
    public UIGrid           grid = null;
    public GameObject       inviteFriendsCellSample = null;
    public UISprite         spriteSelectAllCheck        = null;
    public UISprite         spriteSelectWickedFriendsCheck = null;

    public GameObject       objectWickedFriends = null;
    /// <summary>
    /// When true, invitable friends are dropped from the Ask list; ClickWickedFriendsButton flips
    /// it and rebuilds the grid.
    /// </summary>
    private bool            selectWickedFriends = false;

    /// <summary>
    /// Zero-based page of 50 selected ids that the next SendInvite sends; it is raised after each
    /// successful page.
    /// </summary>
    private int selectedPageIndex = 0;

    public GameObject       objectNoFriends = null;

    public GameObject       objectContents = null;
    public GameObject       objectFacebookConnect = null;
	

	protected override void initPopup()
	{
		base.initPopup();

        SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookConnected, Message.FacebookConnected);
        SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookDisconnected, Message.FacebookDisconnected);
        SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookFriendsLoaded, Message.FacebookFriendsLoaded);
        SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookInvitableFriendsLoaded, Message.FacebookInvitableFriendsLoaded);

        // Every opening starts with everyone selected, and initItem applies this by adding each
        // listed id.
        selectAll = true;
        spriteSelectAllCheck.gameObject.SetActive(selectAll);

        if (action_type == ACTION_TYPE.TYPE_INVITE)
        {
            lableTitle.text = Localization.Get("invite_friends");
            labelButton.text = Localization.Get("invite");
            objectWickedFriends.SetActive(false);
            // invitable friends 로딩하기
            if (FBManager.sharedManager.InvitableFacebookFriendsList.Count == 0)
            {
                LoadingPanel.Show();
                LoadingPanel.Status(Localization.Get("loading"));
                FBManager.sharedManager.RequestInvitableFBFriends();
            }
            else
            {
                // The cached list needs no request, so the grid is built after 0.1 s.
                Invoke("initItem", 0.1f);
            }
        }
        else if (action_type == ACTION_TYPE.TYPE_ASK)
        {
            lableTitle.text = Localization.Get("ask_friends");
            labelButton.text = Localization.Get("ask");


            // Without the connect panel objects, the list is requested whatever the login state;
            // initItem still returns early when logged out.
            if (objectContents != null && objectFacebookConnect != null)
            {
                if (FBManager.sharedManager.IsLogin())
                {
                    objectContents.SetActive(true);
                    objectFacebookConnect.SetActive(false);
                    GetFriendsForAskList();
                }
                else
                {
                    objectContents.SetActive(false);
                    objectFacebookConnect.SetActive(true);
                }
            }
            else
            {
                GetFriendsForAskList();
            }
        }
	}

    /// <summary>
    /// Loads the invitable list first. Its notification then requests friends if that list is still
    /// empty, so the grid is built only after both lists have loaded, or shortly when both are
    /// cached.
    /// </summary>
    private void GetFriendsForAskList()
    {
        objectWickedFriends.SetActive(true);

        // invitable friends 로딩하기
        if (FBManager.sharedManager.InvitableFacebookFriendsList.Count == 0)
        {
            LoadingPanel.Show();
            LoadingPanel.Status(Localization.Get("loading"));

            FBManager.sharedManager.RequestInvitableFBFriends();
        }
        else if (FBManager.sharedManager.FacebookFriendsList.Count == 0)
        {
            LoadingPanel.Show();
            LoadingPanel.Status(Localization.Get("loading"));

            FBManager.sharedManager.RequestFBFriends();
        }
        else
        {
            Invoke("initItem", 0.1f);
        }
    }

    private void OnDestroy()
    {
        if (SceneSingleton<NotificationCenter>.Instance != null)
        {
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFacebookConnected);
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFacebookDisconnected);
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFacebookFriendsLoaded);
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFacebookInvitableFriendsLoaded);
        }
    }

	public void okButtonClicked()
	{
        moveOut(true);
	}

    public void closeButtonClicked()
    {
        moveOut(true);
    }

    private void initItem()
    {
        // When logged out, the grid is left as it is, so a grid that a notification handler has
        // just cleared stays empty.
        if (!FBManager.sharedManager.IsLogin())
            return;
        
        if (grid == null)
        {
            CGLog.Warning("grid object is not assign.");
            return;
        }
        
        // Invite에서는 Invitable에
        // Ask에서는 facebookFriends에
        List<Buddy> fbFriendList = new List<Buddy>();
        if (action_type == ACTION_TYPE.TYPE_INVITE)
        {
            fbFriendList.AddRange(FBManager.sharedManager.InvitableFacebookFriendsList);
        }
        else if (action_type == ACTION_TYPE.TYPE_ASK)
        {
            fbFriendList.AddRange(FBManager.sharedManager.FacebookFriendsList);
            if (!selectWickedFriends)
            {
                fbFriendList.AddRange(FBManager.sharedManager.InvitableFacebookFriendsList);
            }
        }

        if (fbFriendList.Count == 0)
        {
            objectNoFriends.SetActive(true);
            return;
        }
        objectNoFriends.SetActive(false);

        // Clearing first keeps the selected list in step with the rows being built; ids are added
        // only while selectAll is on.
        FBManager.sharedManager._listSelectedFbFriendId.Clear();
        // Each pass fills one two-slot cell: i is advanced inside the body and again by the loop.
        // For example, 5 friends give cells (0,1), (2,3) and (4), and the last cell has only slot
        // 0 filled.
        for (int i = 0; i < fbFriendList.Count; i++)
        {
            Buddy _buddy = fbFriendList[i];

            // The sample is cloned, reparented under the grid and scaled to 1; grid.Reposition
            // after the loop lays the rows out.
            GameObject new_contents = Instantiate(inviteFriendsCellSample, new Vector3(0, 0, 1), Quaternion.identity);

            new_contents.transform.parent = grid.transform;
            new_contents.transform.position = new Vector3(0, 0, 0);
            new_contents.transform.localScale = new Vector3(1, 1, 1);

            
            InviteFriendsCell cell = new_contents.GetComponent<InviteFriendsCell>();

            if (selectAll)
            {
                FBManager.sharedManager._listSelectedFbFriendId.Add(_buddy.id);
            }

            cell.InsertItem(_buddy.photo_texture, _buddy.photo_url, _buddy.name, _buddy.id, 0);

            i++;
            if (i < fbFriendList.Count)
            {
                _buddy = fbFriendList[i];

                if (selectAll)
                {
                    FBManager.sharedManager._listSelectedFbFriendId.Add(_buddy.id);
                }
            
                cell.InsertItem(_buddy.photo_texture, _buddy.photo_url, _buddy.name, _buddy.id, 1);
            }
        }

        // Reposition the grid
        grid.Reposition();
    }

    protected void OnFacebookConnected(Notification notification)
    {
        bool result = (bool)notification.userInfo["result"];

        if (result)
        {
            if (action_type == ACTION_TYPE.TYPE_ASK)
            {
                objectContents.SetActive(true);
                objectFacebookConnect.SetActive(false);
                GetFriendsForAskList();
            }
        }
    }

    protected void OnFacebookDisconnected(Notification notification)
    {
        foreach (Transform child in grid.GetChildList())
        {
            grid.RemoveChild(child);
            NGUITools.Destroy(child.gameObject);
        }

        initItem();
    }

    protected void OnFacebookInvitableFriendsLoaded(Notification notification)
    {
        Debug.Log("[InviteFriendsPopup] OnFacebookInvitableFriendsLoaded");
        foreach (Transform child in grid.GetChildList())
        {
            grid.RemoveChild(child);
            NGUITools.Destroy(child.gameObject);
        }

        // Ask also needs the friends list. If that list is empty it is requested, and the loading
        // panel stays up until OnFacebookFriendsLoaded rebuilds the grid.
        if (action_type == ACTION_TYPE.TYPE_ASK)
        {
            if (FBManager.sharedManager.FacebookFriendsList.Count == 0)
            {
                FBManager.sharedManager.RequestFBFriends();
            }
            else
            {
                LoadingPanel.Hide();
                initItem();
            }
        }
        else
        {
            LoadingPanel.Hide();
            initItem();
        }
    }

    protected void OnFacebookFriendsLoaded(Notification notification)
    {
        foreach (Transform child in grid.GetChildList())
        {
           grid.RemoveChild(child);
           NGUITools.Destroy(child.gameObject);
        }

        LoadingPanel.Hide();
        initItem();
	}

    /// <summary>
    /// The title and message depend on action_type. Only one page is sent per call, and the
    /// app-request callback triggers the next page.
    /// </summary>
    public void SendInvite()
    {
        // 최대 50명만 보냅니다.
        string title = string.Empty;
        string message = string.Empty;

        if (action_type == ACTION_TYPE.TYPE_INVITE)
        {
            title = Localization.Get("fb_request_invite_title");
            message = Localization.Get("fb_request_invite_desc");
        }
        else if (action_type == ACTION_TYPE.TYPE_ASK)
        {
            title = Localization.Get("fb_request_ask_title");
            message = Localization.Get("fb_request_ask_desc");
        }

        // Pages split the selected ids. With 120 ids, page 0 sends ids 0-49, page 1 sends 50-99,
        // page 2 sends the 20 ids from 100, and page 3 returns here because 120 <= 150.
        if (FBManager.sharedManager._listSelectedFbFriendId.Count <= selectedPageIndex * 50)
        {
            return;
        }

        List<string> inviteList = null;
        if (FBManager.sharedManager._listSelectedFbFriendId.Count - selectedPageIndex * 50 > 50)
        {
            inviteList = FBManager.sharedManager._listSelectedFbFriendId.GetRange(selectedPageIndex * 50, 50);
        }
        else
        {
            inviteList = FBManager.sharedManager._listSelectedFbFriendId.GetRange(selectedPageIndex * 50, FBManager.sharedManager._listSelectedFbFriendId.Count - selectedPageIndex * 50);
        }

        if (inviteList == null || inviteList.Count == 0)
            return;

        string[] toArr = inviteList.ToArray();


        FacebookDelegate<IAppRequestResult> AppRequsetCallback = FacebookAppRequsetCallback;
        // The ids in toArr are the recipients; the filters, excluded ids and recipient limit are
        // passed as null.
        FB.AppRequest(
            message,
            toArr,
            null,
            null,
            null,
            string.Empty,
            title,
            AppRequsetCallback
        );
    }

    /// <summary>
    /// On success, the distinct recipient ids from result.To decide the next step. Invite raises
    /// the page and sends the next one at once. Ask first shows the loading panel and mails a heart
    /// request to those ids, then moves on in handleOnSendMail. The popup is moved out in every
    /// branch, after any next page has been requested.
    /// </summary>
    protected void FacebookAppRequsetCallback(IAppRequestResult result)
    {
        string logMessage;
        if (!string.IsNullOrEmpty(result.Error))
        {
            logMessage = "Error Response:\n" + result.Error;
        }
        else if (!result.Cancelled)
        {
            logMessage = "Success Response:\n" + result.RawResult;


            List<string> selectedFriendFids = new List<string>();
            foreach (var item in ((Facebook.Unity.IAppRequestResult)result).To)
            {
                Debug.Log("to ::::" + item);
                // Duplicates are dropped so that each recipient gets one mail.
                if (!selectedFriendFids.Contains(item))
                {
                    selectedFriendFids.Add(item);
                }
            }
            if (selectedFriendFids.Count > 0)
            {
                if (action_type == ACTION_TYPE.TYPE_INVITE)
                {
                    selectedPageIndex++;
                    SendInvite();
                }
                else if (action_type == ACTION_TYPE.TYPE_ASK)
                {
                    // 파스 서버로 친구조르기 메세지 보내기
                    LoadingPanel.Show();
                       LoadingPanel.Status(Localization.Get("loading"));

                    SceneSingleton<NetworkHandlerEx>.Instance.sendMail(selectedFriendFids, MessageItem.MessageType.MT_REQ_HEART, -1, handleOnSendMail);
                }
            }
        }
        else
        {
            logMessage = "Empty Response\n";
        }



        moveOut(true);
    }

    /// <summary>
    /// Shared by the select-all button, initItem and the check sprite; initPopup and the
    /// wicked-friends toggle reset it to true.
    /// </summary>
    bool selectAll = true;
    public void ClickSelectAllButton()
    {
        // Only the flag and the check sprite change here. The notification, posted with a 0.1 s
        // delay, makes each active item add or remove its own id.
        selectAll = !selectAll;

        spriteSelectAllCheck.gameObject.SetActive(selectAll);

        Notification notification = Pool<Notification>.Instantiate();
        notification.message = Message.FriendsItemSelected;
        notification.userInfo.Add("selected", selectAll);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(notification, 0.1f);
    }

    public void ClickWickedFriendsButton()
    {
        // Toggling changes which lists initItem uses, so the rows are destroyed and rebuilt with
        // select-all turned back on.
        selectWickedFriends = !selectWickedFriends;
        spriteSelectWickedFriendsCheck.gameObject.SetActive(selectWickedFriends);
        foreach (Transform child in grid.GetChildList())
        {
            grid.RemoveChild(child);
            NGUITools.Destroy(child.gameObject);
        }

        selectAll = true;
        spriteSelectAllCheck.gameObject.SetActive(selectAll);

        initItem();
    }

    public void CloseButtonClicked()
    {
        moveOut(true);
    }

    private void handleOnSendMail(NetworkResult t)
    {
        // A successful mail send advances to the next page of 50 and sends it; on failure the
        // remaining pages are not sent.
        if (NetworkHandlerCallback.onSendMail(t))
        {
            Debug.Log("[PARSE] success SendMail");
            selectedPageIndex++;
            SendInvite();
        }
        else
        {
            Debug.Log("[PARSE] error SendMail");
        }

        LoadingPanel.Hide();
    }

}
