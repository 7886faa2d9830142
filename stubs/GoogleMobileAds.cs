// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): a plain stand-in written for this
// project, not the vendor's code. Nothing reaches the network: every ad is a test ad that loads at
// once. Only the members AdManager calls.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class Reward : EventArgs
    {
        public string Type = "test";
        public double Amount = 1;
    }

    public class AdErrorEventArgs : EventArgs
    {
        public string Message;
    }

    public class RewardedAd
    {
        readonly string adUnitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
        public event EventHandler<Reward> OnUserEarnedReward;

        /// <summary>TEST-ONLY: while set, a load finds no ad (no fill), so none is ready. The game
        /// never sets it.</summary>
        public static bool NoFill;

        public RewardedAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            if (NoFill) return;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        /// <summary>Plays as a full-screen ad: opening, app to background, watched to the end
        /// (reward), closed, app back. A shown ad is spent.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Engine.Output?.Invoke("[ads] rewarded test ad shown (" + adUnitId + ")");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Engine.Pause();
            OnUserEarnedReward?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
            Engine.Resume();
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { loaded = true; }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            Engine.Output?.Invoke("[ads] interstitial test ad shown (" + adUnitId + ")");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }

    public class BannerView
    {
        readonly string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { OnAdLoaded?.Invoke(this, EventArgs.Empty); }

        public void Show() { Engine.Output?.Invoke("[ads] banner test ad shown (" + adUnitId + ")"); }
    }
}
