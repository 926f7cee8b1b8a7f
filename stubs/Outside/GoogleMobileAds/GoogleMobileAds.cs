// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api, AdMob, with the Vungle mediation extras):
// a plain ad service that shows nothing; loads succeed on the next frame, a shown ad closes on a later frame.
using System;
using GoogleMobileAds.Api.Mediation;
using StandIns;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top }

	public class AdSize
	{
		public AdSize(int width, int height) { Width = width; Height = height; }
		public int Width { get; private set; }
		public int Height { get; private set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class AdRequest
	{
		public class Builder
		{
			/// <summary>
			/// Both adders ignore their argument, so Build always gives an empty request, unlike
			/// the real builder, which carries test devices and extras into the request.
			/// </summary>
			public Builder AddTestDevice(string deviceId) { return this; }
			public Builder AddMediationExtras(MediationExtras extras) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		readonly string unitId;
		bool destroyed;
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			unitId = adUnitId;
			Ads.Log("BannerView " + unitId + " " + adSize.Width + "x" + adSize.Height + " at " + position);
		}

		public BannerView(string adUnitId, AdSize adSize, int x, int y)
		{
			unitId = adUnitId;
			Ads.Log("BannerView " + unitId + " " + adSize.Width + "x" + adSize.Height + " at (" + x + ", " + y + ")");
		}

		public void LoadAd(AdRequest request)
		{
			Ads.Log("BannerView.LoadAd " + unitId);
			// Always succeeds on the next frame unless destroyed first; OnAdFailedToLoad and
			// OnAdLeavingApplication are never raised in this stub.
			Later.Run(() => { if (!destroyed && OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
		}

		public void Show() { Ads.Log("BannerView.Show " + unitId); }
		public void Hide() { Ads.Log("BannerView.Hide " + unitId); }
		public void Destroy() { Ads.Log("BannerView.Destroy " + unitId); destroyed = true; }
	}

	public class InterstitialAd
	{
		readonly string unitId;
		bool destroyed;
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public InterstitialAd(string adUnitId) { unitId = adUnitId; Ads.Log("InterstitialAd " + unitId); }

		public void LoadAd(AdRequest request)
		{
			Ads.Log("InterstitialAd.LoadAd " + unitId);
			Later.Run(() => { if (!destroyed && OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
		}

		/// <summary>
		/// Shows nothing: OnAdOpening fires at once and OnAdClosed a frame later, even if LoadAd
		/// was never called.
		/// </summary>
		public void Show()
		{
			Ads.Log("InterstitialAd.Show " + unitId);
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			Later.Run(() => {
				Ads.Log("InterstitialAd closed " + unitId);
				if (!destroyed && OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
			});
		}

		public void Destroy() { Ads.Log("InterstitialAd.Destroy " + unitId); destroyed = true; }
	}

	public class RewardBasedVideoAd
	{
		static RewardBasedVideoAd instance;
		public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;

		RewardBasedVideoAd() { }

		public void LoadAd(AdRequest request, string adUnitId)
		{
			Ads.Log("RewardBasedVideoAd.LoadAd " + adUnitId);
			Later.Run(() => { if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
		}

		// Watched to the end: opening and started now, the reward and the close on the next frame.
		public void Show()
		{
			Ads.Log("RewardBasedVideoAd.Show");
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
			Later.Run(() => {
				Ads.Log("RewardBasedVideoAd rewarded and closed");
				if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
				if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
			});
		}
	}
}

namespace GoogleMobileAds.Api.Mediation
{
	public abstract class MediationExtras { }
}

namespace GoogleMobileAds.Api.Mediation.Vungle
{
	public class VungleInterstitialMediationExtras : MediationExtras
	{
		/// <summary>
		/// Empty: the placements are dropped.
		/// </summary>
		public void SetAllPlacements(string[] placements) { }
	}
}

namespace StandIns
{
	internal static class Ads
	{
		internal static void Log(string text) { Debug.Log("[AdMob] " + text); }
	}
}
