// Stand-in for the ad SDK (GoogleMobileAds.Api): the views and requests that AdmobManager uses,
// working through the game's GoogleMobileAds.Common client interfaces.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api {
	public class AdRequest {
		public readonly List<string> testDevices;

		AdRequest(List<string> testDevices) {
			this.testDevices = testDevices;
		}

		public class Builder {
			readonly List<string> testDevices = new List<string>();

			public Builder AddTestDevice(string deviceId) {
				testDevices.Add(deviceId);
				return this;
			}

			public AdRequest Build() {
				return new AdRequest(new List<string>(testDevices));
			}
		}
	}

	public class AdSize {
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message { get; set; }
	}

	public class BannerView {
		/// <summary>
		/// With no listener passed, this stub's BannerView raises no load or failure events, unlike
		/// the SDK's BannerView, which reports them through its own events.
		/// </summary>
		readonly IGoogleMobileAdsBannerClient client = new AdNetworkClient(null);

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
			client.CreateBannerView(adUnitId, adSize, position);
		}

		public void LoadAd(AdRequest request) {
			client.LoadAd(request);
		}

		public void Show() {
			client.ShowBannerView();
		}

		public void Destroy() {
			client.DestroyBannerView();
		}
	}

	/// <summary>
	/// Raises its events as the ad-network client reports through IAdListener.
	/// </summary>
	public class InterstitialAd : IAdListener {
		readonly IGoogleMobileAdsInterstitialClient client;

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		public InterstitialAd(string adUnitId) {
			client = new AdNetworkClient(this);
			client.CreateInterstitialAd(adUnitId);
		}

		public void LoadAd(AdRequest request) {
			client.LoadAd(request);
		}

		public bool IsLoaded() {
			return client.IsLoaded();
		}

		public void Show() {
			client.ShowInterstitial();
		}

		public void Destroy() {
			client.DestroyInterstitial();
		}

		void IAdListener.FireAdLoaded() {
			if(AdLoaded != null) AdLoaded(this, EventArgs.Empty);
		}

		void IAdListener.FireAdFailedToLoad(string message) {
			if(AdFailedToLoad != null) AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = message });
		}

		void IAdListener.FireAdOpened() {
			if(AdOpened != null) AdOpened(this, EventArgs.Empty);
		}

		void IAdListener.FireAdClosing() {
			if(AdClosing != null) AdClosing(this, EventArgs.Empty);
		}

		void IAdListener.FireAdClosed() {
			if(AdClosed != null) AdClosed(this, EventArgs.Empty);
		}

		void IAdListener.FireAdLeftApplication() {
			if(AdLeftApplication != null) AdLeftApplication(this, EventArgs.Empty);
		}
	}
}
