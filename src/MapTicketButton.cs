/*
 * Represents a chapter ticket on the map: shows it locked or open, opens a popup when the player
 * has reached the ticket's stage, and plays an unlock animation. Assigning ticketData reads the
 * saved unlock state, and the isUnlocked setter shows or hides the background and lock sprites.
 * The unlock sequence chains through tween callbacks: four grow-and-shrink halo pulses, then an
 * aura fade with a spawned effect and a 1.6 s pause. After that the ticket is marked open and the
 * receiver passed to playUnlockAnimation gets "ticketUnlockEnded".
 */
using UnityEngine;

public class MapTicketButton : MapButtonWithoutUIButton 
{
    public TicketBuyPopup buyPopupSample;
    public LastTicketPopup lastTicketPopupSample;
    private TicketBuyPopup buyPopup;

    public UISprite bgSprite;
    public UISprite lockSprite;
    public UILabel storyLabel;

    private LastTicketPopup lastTicketPopup;

    TicketData mTicketData;
	public TicketData ticketData 
	{
        get {
            return this.mTicketData;
        }
		set {
			mTicketData = value;
            this.isUnlocked = ProcessSaveManager.sharedManager.isTicketUnlocked(mTicketData);

            if (!mIsUnlocked) {
                this.storyLabel.gameObject.SetActive(false);
            }
            else {
                this.showStory();
            }
		}
	}

    bool mIsUnlocked;

	public bool isUnlocked 
	{
        get {
            return this.mIsUnlocked;
        }
		set {
            this.mIsUnlocked = value;
			// Open tickets make both sprites transparent; locked tickets show them fully.
			if (mIsUnlocked) { 
				bgSprite.alpha = 0f;
				lockSprite.alpha = 0f;
			} else {
                bgSprite.alpha = 1f;
                lockSprite.alpha = 1f;
            }
		}
	}

    public UISprite haloSprite;
    public UISprite lightBGSprite;

    bool unlockAnimationPlaying;

    float haloScaleTime;
    float haloScaleValue;
    int haloScaleCount;

    GameObject messageReceiver;

    void Awake() {
        this.haloSprite.gameObject.SetActive(false);
        this.lightBGSprite.gameObject.SetActive(false);
    }

    protected override void  initButtonAndSetAreaSprite() {
        base.initButtonAndSetAreaSprite();
        this.areaSprite = this.bgSprite;
    }

    protected override void OnClick()
    {
        int stageCount = GameDataManager.Instance.MaxReachedStageNumber;

        // Clicks count only on a locked, idle ticket whose mapID equals MaxReachedStageNumber;
        // each qualifying click toggles a popup, creating it the first time and destroying it the
        // next.
        if (!this.unlockAnimationPlaying && !this.mIsUnlocked
            && stageCount == this.mTicketData.mapID
            ) {
            // The final chapter index, MAX_CHAPTER_COUNT - 1, gets the last-ticket popup instead
            // of the buy popup.
            if (this.mTicketData.index == GameDataManager.MAX_CHAPTER_COUNT - 1)
            {
                if (this.lastTicketPopup == null)
                {
                    MapSceneManager mainManager = GameObject.FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
                    GameObject popupObj = NGUITools.AddChild(mainManager.itemUIPanel.gameObject, lastTicketPopupSample.gameObject);
                    this.lastTicketPopup = popupObj.GetComponent<LastTicketPopup>();

                    if (this.lastTicketPopup == null)
                    {
                        return;
                    }
                }
                else
                {
                    Destroy(this.lastTicketPopup.gameObject);
                    this.lastTicketPopup = null;
                }
            }
            else
            {
                if (this.buyPopup == null)
                {
                    MapSceneManager mainManager = GameObject.FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;

                    string path = "Prefab/Common/TicketBuyPopup";
                    // The sample is reloaded from Resources on each creation, replacing any
                    // inspector-assigned buyPopupSample.
                    GameObject buyPopupObject = Resources.Load(path) as GameObject;
                    buyPopupSample = buyPopupObject.GetComponent<TicketBuyPopup>();

                    GameObject popupObj = NGUITools.AddChild(mainManager.itemUIPanel.gameObject, buyPopupSample.gameObject);
                    this.buyPopup = popupObj.GetComponent<TicketBuyPopup>();

                    if (this.buyPopup == null)
                    {
                        return;
                    }

                    buyPopup.ticketData = this.mTicketData;
                }
                else
                {
                    Destroy(this.buyPopup.gameObject);
                    this.buyPopup = null;
                }
            }
        }
    }

    public void playUnlockAnimation(GameObject _messageReceiver)
    {
        // A call during a running sequence is ignored, so the first receiver keeps the callback.
        if (this.unlockAnimationPlaying) {
            return;
        }

        SoundManager.playMapSceneSound(EMapSceneSound.TicketOpen);

        this.messageReceiver = _messageReceiver;

        this.unlockAnimationPlaying = true;
        this.haloSprite.gameObject.SetActive(true);

        this.haloScaleCount = 0;
        this.haloAnimationBigger();
    }
    void haloAnimationBigger()
    {
        // Each pulse is shorter and larger: count 0 gives 0.8 s to 1.5x, count 1 gives 0.4 s to
        // 1.6x, and count 3 gives 0.2 s to 1.8x.
        this.haloScaleTime = 0.8f / (this.haloScaleCount + 1);
        this.haloScaleValue = 1.4f + (this.haloScaleCount + 1) * 0.1f;

        int width = (int)(this.haloSprite.width * this.haloScaleValue);
        int height = (int)(this.haloSprite.height * this.haloScaleValue);
        TweenSize ts = TweenSize.Begin(this.haloSprite, this.haloScaleTime, width, height);
        ts.steeperCurves = true;
        ts.method = UITweener.Method.EaseIn;
        // Tween callbacks are found by method name on this object, so renaming these methods
        // breaks the chain.
        ts.callWhenFinished = "haloAnimationSmaller";
        ts.eventReceiver = this.gameObject;
    }
    void haloAnimationSmaller()
    {
        this.haloScaleCount++;
        // The count rises after each shrink, so counts 0 to 3 make four pulses before showAura;
        // the shrink divides the grown size by the same factor.
        string callWhenFinished = (this.haloScaleCount < 4)? "haloAnimationBigger" : "showAura";

        int width = (int)(this.haloSprite.width / this.haloScaleValue);
        int height = (int)(this.haloSprite.height / this.haloScaleValue);
        TweenSize ts = TweenSize.Begin(this.haloSprite, this.haloScaleTime, width, height);
        ts.steeperCurves = true;
        ts.method = UITweener.Method.EaseOut;
        ts.callWhenFinished = callWhenFinished;
        ts.eventReceiver = this.gameObject;
    }
    void showAura()
    {
        this.lightBGSprite.gameObject.SetActive(true);
        this.lightBGSprite.alpha = 0f;

        MapSceneEffectManager effectManager = MapSceneEffectManager.Instance;

        if (effectManager != null) {
            effectManager.makeEffectObj(effectManager.objTicketUnlocked, Vector3.zero, effectManager.gameObject, false, false);
        }

        // The aura fades to full opacity over 1.2 s, and its end callback schedules the final
        // step.
        TweenAlpha ta = TweenAlpha.Begin(this.lightBGSprite.gameObject, 1.2f, 1f);
        ta.callWhenFinished = "showAuraEnded";
        ta.eventReceiver = this.gameObject;
    }
    void showAuraEnded()
    {
        Invoke("sendMessageToListener", 1.6f);
    }
    void sendMessageToListener()
    {
        this.unlockAnimationPlaying = false;
        this.haloSprite.gameObject.SetActive(false);
        this.lightBGSprite.gameObject.SetActive(false);

        // Setting isUnlocked here, after the animation, is what hides the background and lock
        // sprites.
        this.isUnlocked = true;

        if (this.messageReceiver != null) {
            this.messageReceiver.SendMessage("ticketUnlockEnded");
        }

        this.messageReceiver = null;
    }

    public void showStory() {
    }

    void OnEnable() {
        if (this.mIsUnlocked) {
            this.showStory();
        }
    }
}
