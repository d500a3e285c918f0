// Audience Network stand-in (AudienceNetwork.NativeAd): a native ad that loads on the next step with plain texts.
using System;
using StandIns;
using UnityEngine;

namespace AudienceNetwork
{
	public class NativeAd : IDisposable
	{
		bool disposed;

		public string Title { get; private set; }
		public string Body { get; private set; }
		public string CallToAction { get; private set; }
		public string IconImageURL { get; private set; }
		public string CoverImageURL { get; private set; }

		public Action NativeAdDidLoad { get; set; }
		public Action<string> NativeAdDidFailWithError { get; set; }
		public Action NativeAdWillLogImpression { get; set; }
		public Action NativeAdDidClick { get; set; }

		public NativeAd(string placementId)
		{
		}

		public void RegisterGameObjectWithUIButtonForImpression(GameObject gameObject, UIButton[] buttons, Camera camera)
		{
		}

		public void LoadAd()
		{
			StandInQueue.NextFrame(() => {
				if (disposed)
				{
					return;
				}
				Title = "Sample Ad";
				Body = "An ad of the stand-in network.";
				CallToAction = "Install";
				IconImageURL = string.Empty;
				CoverImageURL = string.Empty;
				if (NativeAdDidLoad != null)
				{
					NativeAdDidLoad();
				}
				if (NativeAdWillLogImpression != null)
				{
					NativeAdWillLogImpression();
				}
			});
		}

		public void Dispose()
		{
			disposed = true;
		}
	}
}

namespace AudienceNetwork.Utility
{
	// Only imported by the game (NativeAdObject.cs); a type keeps the namespace in the assembly.
	internal static class NamespaceMarker
	{
	}
}
