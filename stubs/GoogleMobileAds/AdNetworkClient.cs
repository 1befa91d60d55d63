// Stand-in for the ad network behind the ad SDK: no network, no ads drawn. It loads at once and
// reports AdLoaded; showing a loaded interstitial reports opened, closing and closed, after which
// it is no longer loaded. It says what it does on standard output.
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Common {
	public class AdNetworkClient : IGoogleMobileAdsBannerClient, IGoogleMobileAdsInterstitialClient {
		/// <summary>
		/// How many of the next loads find no ad and fail; only a test sets it.
		/// </summary>
		public static int FailLoads;

		readonly IAdListener listener;
		string kind = "banner";
		bool loaded;

		internal AdNetworkClient(IAdListener listener) {
			this.listener = listener;
		}

		public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position) {
			Debug.Log("AdNetwork: banner created at " + position);
		}

		public void CreateInterstitialAd(string adUnitId) {
			kind = "interstitial";
		}

		public void LoadAd(AdRequest request) {
			if(0 < FailLoads) {
				FailLoads--;
				Debug.Log("AdNetwork: " + kind + " failed to load");
				if(listener != null) listener.FireAdFailedToLoad("No fill");
				return;
			}
			loaded = true;
			Debug.Log("AdNetwork: " + kind + " loaded");
			if(listener != null) listener.FireAdLoaded();
		}

		public void ShowBannerView() {
			Debug.Log("AdNetwork: banner " + (loaded ? "shown" : "not loaded"));
		}

		public void HideBannerView() {
		}

		public void DestroyBannerView() {
			loaded = false;
		}

		public bool IsLoaded() {
			return loaded;
		}

		public void ShowInterstitial() {
			if(!loaded) return;
			Debug.Log("AdNetwork: interstitial shown");
			listener.FireAdOpened();
			listener.FireAdClosing();
			loaded = false;
			listener.FireAdClosed();
		}

		public void DestroyInterstitial() {
			loaded = false;
		}
	}
}
