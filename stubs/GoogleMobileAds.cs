// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api), written for this project. It asks
// no ad server and shows nothing: a requested ad counts as loaded one frame later, and no in-app
// purchase is ever reported. It is not the real SDK.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdSize { SmartBanner }

	public enum AdPosition { Top }

	public enum Gender { Male }

	public interface IInAppPurchaseHandler { }

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddKeyword(string keyword) { return this; }
			public Builder SetGender(Gender gender) { return this; }
			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	/// <summary>What banners and interstitials share: loading, the events, and Destroy.</summary>
	public class Ad
	{
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		protected bool loaded;
		bool destroyed;

		public void LoadAd(AdRequest request)
		{
			Host.nextFrame.Add(() =>
			{
				if (destroyed) return;
				loaded = true;
				if (AdLoaded != null) AdLoaded(this, EventArgs.Empty);
			});
		}

		protected void Opened()
		{
			if (AdOpened != null) AdOpened(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			destroyed = true;
			loaded = false;
		}
	}

	public class BannerView : Ad
	{
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
	}

	public class InterstitialAd : Ad
	{
		IInAppPurchaseHandler purchaseHandler;

		public InterstitialAd(string adUnitId) { }

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if (loaded) Opened();
		}

		public void SetInAppPurchaseHandler(IInAppPurchaseHandler handler) { purchaseHandler = handler; }
	}
}
