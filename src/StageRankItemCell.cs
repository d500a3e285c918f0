/*
 * One row of a stage leaderboard. initItem fills the rank, name, score and photo, and sets up the
 * send-heart button for every player but the user. Pressing the button sends a Facebook app
 * request. On success the recipients are mailed a heart through the game server, and once that
 * call succeeds the button switches to its cooldown state, worked out from the buddy's last send
 * time and server time.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;


public class StageRankItemCell : MonoBehaviour
{
    public UISprite spriteBg;

    public UILabel labelRank;
    public UILabel labelName;
    public UILabel labelScore;

    public UITexture texturePhoto;

    public GameObject objectSendButton;
    public GameObject objectSendButtonOff;
    public UILabel labelRemainTime;

    /// <summary>
    /// Player id this row represents; SendHeartButtonClicked splits it on commas, so a
    /// comma-separated value addresses several recipients.
    /// </summary>
    private string id;
    public bool isAtStartPopup;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void initItem(int _rank, Texture2D _photo_texture, string _photo_url, string _name, int _score, string _id)
    {
        Buddy me = BuddyManager.Instance.Me();
        // The player's own row gets neither send button.
        if(me != null && _id.Equals(me.id))
        {
            if(objectSendButton != null)
            {
                objectSendButton.SetActive(false);
            }

            if(objectSendButtonOff != null)
            {
                objectSendButtonOff.SetActive(false);
            }    
        }

        this.id = _id;

        MapData mapData = GameManager.Instance.getCurrentMapData();
        // A non-negative bossID picks the alternate background sprite.
        if(mapData.bossID >= 0)
        {
            spriteBg.spriteName = "facebook_name2";
        }
        else
        {
            spriteBg.spriteName = "facebook_name";    
        }

        labelRank.text = _rank.ToString();
        labelName.text = _name;
        labelScore.text = _score.ToString();


        // A supplied texture wins. Otherwise a non-empty URL is fetched asynchronously, using the
        // photo stored in the Facebook cache for this id when one exists, and onDownloadImage
        // applies the texture when it arrives.
        if(_photo_texture != null)
        {
            texturePhoto.mainTexture = _photo_texture;
        }
        else if(!_photo_url.Equals(string.Empty) )
        {
            string photo = _photo_url;

            FacebookUserDataForCache fbData = FBManager.sharedManager.getCacheData(_id);
            if(fbData != null)
            {
                photo = fbData.fbphoto;
            }

            WebTextureCacheManager.Instance.getTexture(photo, new WebTextureCacheCallback(onDownloadImage));
        }

        // Only other players' rows get a cooldown-aware button.
        if(me == null || !_id.Equals(me.id))
        {
            UpdateSendHeartButton();
        }
    }

    protected void onDownloadImage(Texture2D texture)
    {
        texturePhoto.mainTexture = texture;        
    }

    public void SendHeartButtonClicked()
    {
        Debug.Log("SendHeart Requset to [" + id + ":" + labelName.text + "]");

        string title = Localization.Get("fb_request_send_title");
        string message = Localization.Get("fb_request_send_desc");
        string[] to = id.Split(',');
        // The request data carries the localized title text.
        string data = title;

        FacebookDelegate<IAppRequestResult> callback = new FacebookDelegate<IAppRequestResult>(FacebookAppRequsetCallback);
        FB.AppRequest(message, to, null, null, null, string.Empty, data, callback);
    }

    protected void FacebookAppRequsetCallback(IAppRequestResult result) {
        string ret_string;
        if (!string.IsNullOrEmpty(result.Error))
        {
            ret_string = "Error Response:\n" + result.Error;
        }
        else if (result.Cancelled)
        {
            ret_string = "Empty Response\n";
        }
        else
        {
            ret_string = "Success Response:\n" + result.RawResult;

            List<string> sns_ids = new List<string>();
            // Recipients are de-duplicated before mailing, so an id listed twice gets one heart.
            foreach (string to in result.To)
            {
                Debug.Log("to ::::" + to);
                if (!sns_ids.Contains(to)) sns_ids.Add(to);
            }
            if (sns_ids.Count > 0)
            {
                LoadingPanel.Show();
                LoadingPanel.Status(Localization.Get("loading"));
                NetworkHandlerEx.Instance.sendMail(sns_ids, MessageItem.MessageType.MT_RECV_HEART, -1, new OnNetworkResult(handleOnSendMail));

                var facebook_packet = new Dictionary<string, object>();
                if (isAtStartPopup)
                    facebook_packet.Add("place", "stage_start");
                else
                    facebook_packet.Add("place", "stage_result");

                // Logged with the place set by where the popup was opened: stage_start or
                // stage_result.
                FB.LogAppEvent ("social_invite", 1.0f, facebook_packet);
            }
        }
    }

    private void handleOnSendMail(NetworkResult t)
    {
        if (NetworkHandlerCallback.onSendMail(t))
        {
            Debug.Log("[PARSE] success SendMail");
            UpdateSendHeartButton();
        }
        else
        {
            Debug.Log("[PARSE] error SendMail");
        }

        // Hidden whether or not the mail succeeded.
        LoadingPanel.Hide();
    }

    private void UpdateSendHeartButton()
    {
        // Needs both button objects; if either is missing, or the buddy is not found, the buttons
        // are left as they are.
        if (objectSendButton != null && objectSendButtonOff != null)
        {
            Buddy buddy = BuddyManager.Instance.findBuddy(this.id);
            if (buddy != null)
            {
                // Sending is allowed again 1800 seconds after the last send, and rt is the seconds
                // still to wait. Example: 600 s since the last send gives rt 1200, min 20 and the
                // label "20 min".
                double diff = ServerTimeManager.Instance.serverTime - buddy.last_send_dt;
                double rt = 1800 - diff;
                if (rt < 0)
                {
                    objectSendButton.gameObject.SetActive(true);
                    objectSendButtonOff.gameObject.SetActive(false);
                }
                else
                {
                    objectSendButton.gameObject.SetActive(false);
                    objectSendButtonOff.gameObject.SetActive(true);


                    double hour = (rt) / 3600;
                    double min = ((rt) / 60) % 60;

                    int ihour = (int)hour;
                    int imin = (int)min;

                    // Below one minute the label would read "0 min", so it is raised to 1. E.g. rt
                    // 10 gives min about 0.17, truncated to 0, then shown as "1 min". Only minutes
                    // are displayed; hours feed this check alone.
                    if (ihour == 0 && imin == 0)
                    {
                        imin = 1;
                    }

                    labelRemainTime.text = imin + " min";
                }
            }
            
        }
    }
}
