/*
 * Shows Google Mobile Ads banner and interstitial ads. Awake publishes the component through the
 * static instance, and Start loads and shows a bottom banner and loads a first interstitial with
 * logging handlers. ChangeAdCoroutine is the entry point for showing an ad. When an interstitial
 * fails to load or is closed, RequestInterstitialAd swaps in a new one, so a fresh interstitial is
 * kept loading. OnDestroy clears the instance and destroys both ads.
 */
using UnityEngine;
using System;
using System.Collections;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AdmobManager : MonoBehaviour {
	/// <summary>
	/// Set by Awake and cleared back to null by OnDestroy.
	/// </summary>
	public static AdmobManager instance = null;
	public enum AdType {
		Banner,
		interstitial,

	};

	//전면 광고.
	private InterstitialAd interstitialAd;

	//배너.
	private BannerView banner;

	void Awake() {
		instance = this;
	}
	void OnDestroy() {
		instance = null;
		if (banner != null) banner.Destroy();
		if (interstitialAd != null) interstitialAd.Destroy();
	}
	// Use this for initialization
	void Start () 
	{
		// This one request is used for both the banner and the first interstitial load.
		AdRequest request = new AdRequest.Builder()
			.AddTestDevice("SIMULATOR")
			.AddTestDevice("TEST_DEVICE_ID_1")
			.Build();

		banner = new BannerView("YOUR_BANNER_AD_UNIT_ID", AdSize.Banner, AdPosition.Bottom);
		banner.LoadAd(request);
		banner.Show();

		interstitialAd = new InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
			// register for ad events
		interstitialAd.AdLoaded += AdLoaded;
		interstitialAd.AdFailedToLoad += AdFailedToLoad;
		interstitialAd.AdOpened += AdOpened;
		interstitialAd.AdClosing += AdClosing;
		interstitialAd.AdClosed += AdClosed;
		interstitialAd.AdLeftApplication += AdLeftApplication;

		interstitialAd.LoadAd(request);
	}

	public IEnumerator ChangeAdCoroutine(AdType adType) {
		Debug.Log ("AdmobManager:ChangeAd: " + adType);
		switch (adType) {
		case AdType.Banner:
			banner.Show();
			break;
		case AdType.interstitial:
			// An interstitial that has not finished loading is skipped, with nothing queued to
			// show it later.
			if (interstitialAd.IsLoaded()) {
				Debug.Log("AdmobManager:interstitialAd.IsLoaded()");
				interstitialAd.Show();
				Debug.Log ("AdmobManager:interstitialAd.Show()");
				// The banner is shown again once the interstitial has been shown.
				banner.Show();
				Debug.Log ("AdmobManager:banner.Show()");
			}
			break;
		}
		
		// All of the work happens before this single yield, which lets the method be run with
		// StartCoroutine.
		yield return null;
	}

	#region Interstitial callback handlers
	public void AdLoaded(object sender, EventArgs args)
	{
		Debug.Log ("AdmobManager:AdLoaded");
	}

	public void AdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log ("AdmobManager:AdFailedToLoad");
		// Retries right away by building and loading a new interstitial.
		RequestInterstitialAd();
	}

	public void AdOpened(object sender, EventArgs args)
	{
		Debug.Log ("AdmobManager:AdOpened");
	}

	public void AdClosing(object sender, EventArgs args)
	{
		Debug.Log ("AdmobManager:AdClosing");
	}

	public void AdClosed(object sender, EventArgs args)
	{
		Debug.Log ("AdmobManager:AdClosed");
		// Replaces the ad that was just shown with a newly loaded one, ready for the next
		// ChangeAdCoroutine call.
		RequestInterstitialAd();
	}

	public void AdLeftApplication(object sender, EventArgs args)
	{
		Debug.Log ("AdmobManager:AdLeftApplication");
	}
	#endregion

	/// <summary>
	/// Repeats the interstitial setup from Start, but its request lists more test devices.
	/// </summary>
	private void RequestInterstitialAd() {
		AdRequest request = new AdRequest.Builder()
			.AddTestDevice("SIMULATOR")
			.AddTestDevice("TEST_DEVICE_ID_1")
			.AddTestDevice("TEST_DEVICE_ID_2")
			.AddTestDevice("TEST_DEVICE_ID_3")
			.AddTestDevice("TEST_DEVICE_ID_4")
			.Build();
		
		// Each reload destroys the old InterstitialAd and builds a new one with the same handlers;
		// the field always holds the newest one.
		interstitialAd.Destroy();
		interstitialAd = new InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
		// register for ad events
		interstitialAd.AdLoaded += AdLoaded;
		interstitialAd.AdFailedToLoad += AdFailedToLoad;
		interstitialAd.AdOpened += AdOpened;
		interstitialAd.AdClosing += AdClosing;
		interstitialAd.AdClosed += AdClosed;
		interstitialAd.AdLeftApplication += AdLeftApplication;
		
		// The outcome comes back through AdLoaded or AdFailedToLoad, and a failure calls this
		// method again.
		interstitialAd.LoadAd(request);

	}
}
