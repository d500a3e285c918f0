/*
 * Drives the lives display: a heart sprite, a count label, a recovery countdown and, while
 * unlimited lives last, an hours:minutes:seconds countdown. Start caches UserDataManager.Instance,
 * draws the current state and registers as a message receiver, so heartChanged redraws on each
 * change; OnDestroy unregisters. Update calls resetTimeLabel every frame, which reads the
 * remaining time and rewrites a label only when the whole-second value changes. Reading the
 * unlimited time is not passive: it also sets useUnlimitedLife and swaps the sprite, so unlimited
 * mode ends by itself once the expiry passes.
 */
using UnityEngine;
using System;

public class HeartManager : MonoBehaviour,
IUserDataManager
{
	public GameObject unlimitedObj;
	public UILabel unlimitedTime;
	public UISprite heartSprite;
	public UILabel heartLabel;
	public UILabel timeLabel;

	/// <summary>
	/// Set in Start; resetTimeLabel does nothing until then.
	/// </summary>
	UserDataManager manager;

	public UIPanel staminaParent;

	public bool isShowing;

	string heartString
	{
		get{
			return manager.currentHeart.ToString();
		}
	}
	string secondString
	{
		get{
			int s = getRemainLifeRecoverySec();
			return Utility.SecondString(s);
		}
	}

	/// <summary>
	/// Last shown second values; a label is rewritten only when the new value differs.
	/// </summary>
	int prevSecond = 0;
	int prevUnlimitedSecond = 0;
	void resetTimeLabel()
	{
		if(timeLabel == null)
			return;
		if(manager == null)
			return;
		if(UserDataManager.Instance.useUnlimitedLife)
		{
			if (unlimitedObj == null)
				return;
			timeLabel.gameObject.SetActive( false );
			unlimitedObj.gameObject.SetActive( true );
			int s = getRemainUnlimitedLifeSec();
			
			if (prevUnlimitedSecond == s)
				return;
			
			prevUnlimitedSecond = s;
			// At zero, getRemainUnlimitedLifeSec has already cleared useUnlimitedLife, so this
			// call takes the normal branch and shows the recovery timer instead.
			if (s == 0)
				resetTimeLabel();
			else
			{
				// Only hours, minutes and seconds left after whole days are shown. For s = 90061:
				// 1 day, 3661 remain, giving 01:01:01.
				long day = s / (1 * 24 * 3600);
				s = s % (1 * 24 * 3600);
				long time = s / 3600;
				s %= 3600;
				long min = s / 60;
				s %= 60;
				long sec = s;
				
				unlimitedTime.text = string.Format("{0:00}:{1:00}:{2:00}",
				                                   time, min, sec);
			}
		}
		else
		{
			timeLabel.gameObject.SetActive(true);
			if(unlimitedObj)
				unlimitedObj.gameObject.SetActive(false);

			// Checked before the early return below so FULL appears even when the recovery second
			// has not changed.
			if (manager.currentHeart >= manager.maxHeart &&
			    !timeLabel.text.Equals("FULL"))
				timeLabel.text = "FULL";

			int s = getRemainLifeRecoverySec();
			
			if (prevSecond == s)
				return;
			
			string secondVal = secondString;
			if (manager.currentHeart >= manager.maxHeart)
				secondVal = "FULL";
			timeLabel.text = secondVal;
			
			prevSecond = s;
		}
	}

	// Use this for initialization
	void Start () {
		isShowing = false;
		manager = UserDataManager.Instance;

		if (UserDataManager.Instance.useUnlimitedLife)
		{
			if (heartSprite != null)
			{
				heartSprite.spriteName = "lives_ui_unlimited";
			}
			if (heartLabel != null)
			{
				heartLabel.gameObject.SetActive(false);
			}
		}
		else
		{
			if (heartSprite != null)
			{
				heartSprite.spriteName = "lives_ui";
			}
			if (heartLabel != null)
			{
				heartLabel.gameObject.SetActive(true);
				heartLabel.text = heartString;
			}
		}
		resetTimeLabel();

		// Makes UserDataManager call heartChanged and the other IUserDataManager methods.
		manager.addMessageReceiver (this);
	}

	// Update is called once per frame
	void Update () {
		resetTimeLabel();
	}

	/// <summary>
	/// Redraws as Start does; the count comes from manager.currentHeart, not from _heart.
	/// </summary>
	public void heartChanged( int _heart)
	{
		if (UserDataManager.Instance.useUnlimitedLife)
		{
			if (heartSprite != null)
			{
				heartSprite.spriteName = "lives_ui_unlimited";
			}
			if (heartLabel != null)
			{
				heartLabel.gameObject.SetActive(false);
			}
		}
		else
		{
			if (heartSprite != null)
			{
				heartSprite.spriteName = "lives_ui";
			}
			if (heartLabel != null)
			{
				heartLabel.gameObject.SetActive(true);
				heartLabel.text = heartString;
			}
		}
		resetTimeLabel();
	}
	public void expChanged( int _curExp, int _maxExp, int _addedExp)
	{
	}
	public void moneyChanged( int _money)
	{
		
	}
	public void levelChanged( int _level)
	{
		
	}
	void OnDestroy()
	{
		if (manager != null)
			manager.removeMessageReceiver (this);
	}

	/// <summary>
	/// Toggles the energy popup on the MapSceneManager found in the scene.
	/// </summary>
	void OnClick()
	{
		isShowing = !isShowing;

		MapSceneManager mainStage = FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
		mainStage.setEnergyPopupVisible(isShowing);
	}

	/// <summary>
	/// Canvas builds compare the expiry, as Unix time, with the server clock; other builds use the
	/// local clock. The result truncates to whole seconds and is 0 once expired.
	/// </summary>
	int getRemainUnlimitedLifeSec()
	{
		if (Utility.IS_CANVAS_VERSION)
		{
			double sec = ServerTimeManager.ToUnixTime(UserDataManager.Instance.unlimitedLifeExpiredAt) - Singleton<ServerTimeManager>.Instance.serverTime;
			if (sec > 0)
			{
				UserDataManager.Instance.useUnlimitedLife = true;
				if (heartSprite != null)
				{
					heartSprite.spriteName = "lives_ui_unlimited";
				}
				if (heartLabel != null)
				{
					heartLabel.gameObject.SetActive(false);
				}
				return (int)sec;
			}
			else
			{
				UserDataManager.Instance.useUnlimitedLife = false;
				if (heartSprite != null)
				{
					heartSprite.spriteName = "lives_ui";
				}
				if (heartLabel != null)
				{
					heartLabel.gameObject.SetActive(true);
					heartLabel.text = heartString;
				}
				return 0;
			}
		}
		else
		{
			TimeSpan span = UserDataManager.Instance.unlimitedLifeExpiredAt - DateTime.Now;
			if (span.TotalSeconds > 0)
			{
				UserDataManager.Instance.useUnlimitedLife = true;
				if (heartSprite != null)
				{
					heartSprite.spriteName = "lives_ui_unlimited";
				}
				if (heartLabel != null)
				{
					heartLabel.gameObject.SetActive(false);
				}
				return (int)span.TotalSeconds;
			}
			else
			{
				UserDataManager.Instance.useUnlimitedLife = false;
				if (heartSprite != null)
				{
					heartSprite.spriteName = "lives_ui";
				}
				if (heartLabel != null)
				{
					heartLabel.gameObject.SetActive(true);
					heartLabel.text = heartString;
				}
				return 0;
			}
		}
	}

	/// <summary>
	/// Seconds until the next life. Canvas builds count an 1800-second window from
	/// lifeRecoveryTimeRef on the server clock: 600 seconds after it gives 1200, and past 1800 or
	/// with no reference (0 or less) gives 0. Other builds return heartChargeTime minus
	/// manager.seconds.
	/// </summary>
	int getRemainLifeRecoverySec()
	{
		if (Utility.IS_CANVAS_VERSION)
		{
			double now = Singleton<ServerTimeManager>.Instance.serverTime;
			if (manager.lifeRecoveryTimeRef > 0)
			{
				if (now - manager.lifeRecoveryTimeRef > 1800)
				{
					return 0;
				}
				else
				{
					return Mathf.FloorToInt((float)(1800 - (now - manager.lifeRecoveryTimeRef)));
				}
			}
			return 0;
		}
		else
		{
			return (int)(manager.heartChargeTime - manager.seconds);
		}
	}
}
