/*
 * Shows a countdown to the next roulette spin and plays the spin animation once the cooldown ends.
 * Each frame, Update measures server time since the last spin against the cooldown and rewrites
 * the label only when the remaining time changes. Popup notifications hide and show the whole
 * button, and a click opens the roulette panel.
 */
using UnityEngine;

public class RouletteButton : MonoBehaviour
{
	public UILabel labelTime;
	public RoulettePanel roulettePanel;
	public Animator spinAnimation;

	private double prevRemainTime = -1;

	void Start()
	{
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnPopupCreated, Message.PopupWindowCreated, null);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnPopupClosed, Message.PopupWindowClosed, null);
	}

	void OnDestroy()
	{
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnPopupCreated);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnPopupClosed);
		}
	}
	
	void Update()
	{
		if (UserDataManager.Instance.lastRouletteTime != -1)
		{
			double curTime = Singleton<ServerTimeManager>.Instance.serverTime - UserDataManager.Instance.lastRouletteTime;

			// The cooldown is scaled from hours to seconds: a value of 4 gives 14400 seconds, so
			// after 3600 seconds have passed, 10800 remain.
			double remainTime = RoulettePanel.ROULETTE_COOL_TIME * 60  * 60 - curTime;

			if (remainTime < 0)
			{
				if (labelTime.gameObject.activeSelf == true)
				{
					if (spinAnimation != null)
					{
						spinAnimation.Play("action");
					}

					labelTime.gameObject.SetActive(false);
					// Resetting to -1 forces the next countdown to redraw the label even if its
					// value matches the last one shown.
					prevRemainTime = -1;
				}
			}
			else
			{
				if (prevRemainTime != remainTime)
				{
					if (labelTime.gameObject.activeSelf == false)
					{
						if (spinAnimation != null)
						{
							spinAnimation.Play("idle");
						}

						labelTime.gameObject.SetActive(true);
					}

					// For example, 3725.4 seconds becomes 1 hour, 2 minutes and 5 seconds, shown
					// as 01:02:05.
					int hour = (int)(remainTime / 3600);
					int min = (int)((remainTime % 3600) / 60);
					int second = (int)(remainTime % 60);
					labelTime.text = string.Format("{0:00}:{1:00}:{2:00}", hour, min, second);

					prevRemainTime = remainTime;
				}
			}
		}
		else
		{
			if (labelTime.gameObject.activeSelf == true)
			{
				labelTime.gameObject.SetActive(false);

				if (spinAnimation != null)
				{
					spinAnimation.Play("action");
				}
			}
		}
	}

	protected void OnPopupCreated(Notification notification)
	{
		gameObject.SetActive(false);
	}

	protected void OnPopupClosed(Notification notification)
	{
		gameObject.SetActive(true);
	}

	public void OnButtonClicked()
	{
		roulettePanel.gameObject.SetActive(true);
	}
}
