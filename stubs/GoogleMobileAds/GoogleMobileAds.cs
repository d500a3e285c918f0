// Google Mobile Ads stand-in (GoogleMobileAds.Api): an ad loads on the next step, shows, pays its reward and closes.
#pragma warning disable CS0067 // events the game subscribes to that this stand-in never raises
using System;
using StandIns;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		/// <summary>
		/// Empty here; the real plugin starts the ads SDK with this app id.
		/// </summary>
		public static void Initialize(string appId)
		{
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class RewardBasedVideoAd
	{
		static RewardBasedVideoAd instance;

		public static RewardBasedVideoAd Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RewardBasedVideoAd();
				}
				return instance;
			}
		}

		bool loaded;

		public string adUnitId { get; private set; }

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		/// <summary>
		/// The request is ignored and loading always succeeds; the real plugin can fail and then
		/// raises OnAdFailedToLoad.
		/// </summary>
		public void LoadAd(AdRequest request, string adUnitId)
		{
			StandInQueue.NextFrame(() => {
				this.adUnitId = adUnitId;
				loaded = true;
				if (OnAdLoaded != null)
				{
					OnAdLoaded(this, EventArgs.Empty);
				}
			});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		// Opens at once; the video is watched through and closed on the next step.
		public void Show()
		{
			if (!loaded)
			{
				return;
			}
			loaded = false;
			if (OnAdOpening != null)
			{
				OnAdOpening(this, EventArgs.Empty);
			}
			if (OnAdStarted != null)
			{
				OnAdStarted(this, EventArgs.Empty);
			}
			StandInQueue.NextFrame(() => {
				if (OnAdRewarded != null)
				{
					// A fixed reward; the real one carries the type and amount set for the ad
					// unit.
					OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
				}
				if (OnAdClosed != null)
				{
					OnAdClosed(this, EventArgs.Empty);
				}
			});
		}
	}

	public class InterstitialAd
	{
		bool loaded;

		public string adUnitId { get; private set; }

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			StandInQueue.NextFrame(() => {
				loaded = true;
				if (OnAdLoaded != null)
				{
					OnAdLoaded(this, EventArgs.Empty);
				}
			});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			if (!loaded)
			{
				return;
			}
			loaded = false;
			if (OnAdOpening != null)
			{
				OnAdOpening(this, EventArgs.Empty);
			}
			StandInQueue.NextFrame(() => {
				if (OnAdClosed != null)
				{
					OnAdClosed(this, EventArgs.Empty);
				}
			});
		}
	}
}
