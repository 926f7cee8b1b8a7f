/*
 * Wraps an AdMob InterstitialAd behind IAd, known to AdsManager by an AdsInstance value. Each load
 * request carries Vungle mediation extras with a fixed placement list. Show follows the banner's
 * path: show when loaded, otherwise set toBeShow and load if idle, with the base load handler
 * queuing the real Show. Closing the ad, or a failed load while a show was pending, queues
 * QueuedAction on AdsManager, which calls SwitchAd with this instance id and then reports COMPLETE
 * or FAILTOLOAD through callbackInterstitial.
 */
using System.Collections;
using UnityEngine;

using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.Vungle;

public class AdsInterstitial : AdEvent, IAd
{
    string _unitId;
    InterstitialAd _adObj = null;
    /// <summary>
    /// Passed to AdsManager.SwitchAd when this ad closes or a pending load fails.
    /// </summary>
    AdsInstance _instId;

    public AdsInterstitial(string unitId, AdsInstance instId)
    {
        _unitId = unitId;
        _instId = instId;
        CreateAd();
    }

    void CreateAd()
    {
        Debug.Log(string.Format("AdsInterstitial.CreateAd ({0}) unitId:{1}", this.GetHashCode().ToString(), _unitId));

        if (GameDirector.Instance.asset.isNoAds == true)
        {
            return;
        }


        // Skipped when ads are off, leaving _adObj null so LoadAd, Show, Hide and Destroy return
        // early.
        _adObj = new InterstitialAd(_unitId);

        // Register for ad events.
        _adObj.OnAdLoaded += HandleOnAdLoaded;
        _adObj.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        _adObj.OnAdOpening += HandleOnAdOpening;
        _adObj.OnAdClosed += HandleOnAdClosed;
        _adObj.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        state = AdsStates.INIT;
    }

    public void LoadAd()
    {
        Debug.Log("AdsInterstitial.LoadAd()" + this.GetHashCode().ToString());

        if (GameDirector.Instance.asset.isNoAds == true)
        {
            return;
        }

        if (_adObj == null)
        {
            Debug.Log(this.GetHashCode().ToString() + " not initialized");
            return;
        }

        // Same guard as the banner: a load in flight or finished is not requested again.
        if (state >= AdsStates.LOADING) { return; }

        state = AdsStates.LOADING;

        VungleInterstitialMediationExtras extras = new VungleInterstitialMediationExtras();
        string[] placementID =  { "MODECHA19106", "INTERST17388", "INTERST66728", "INTERST58789", "INTERST11640" };
        // Hands the placement list to the Vungle adapter; the rest of the request matches the
        // banner's.
        extras.SetAllPlacements(placementID);

        AdRequest adRequest;
        if (bTestDevice == true)
        {
            adRequest = new AdRequest.Builder().AddTestDevice(TestDeviceID).AddMediationExtras(extras).Build(); ;
        }
        else
        {
            adRequest = new AdRequest.Builder().AddMediationExtras(extras).Build();
        }

        // Load the interstitial with the request.
        _adObj.LoadAd(adRequest);
    }

    public bool IsLoaded()
    {
        if (_adObj == null)
        {
            Debug.Log(this.GetHashCode().ToString() + " not initialized");
            return false;
        }

        return (state >= AdsStates.LOADED);
    }

    public void Show()
    {
        Debug.Log("AdsInterstitial.Show()");

        // With ads off the caller still gets NOADS; if ads were also off at construction, _adObj
        // is null and the check below ends the call.
        if (GameDirector.Instance.asset.isNoAds == true && callbackInterstitial != null )
        {
            // Callback NOADS
            callbackInterstitial(AdsResult.NOADS);
        }

        if (_adObj == null)
        {
            Debug.Log(this.GetHashCode().ToString() + " not initialized");
            return;
        }

        if (state == AdsStates.LOADED)
        {
            state = AdsStates.SHOWN;
            _adObj.Show();
            toBeShow = false;
        }
        else if (state == AdsStates.LOADING)
        {
            toBeShow = true;
        }
        else if (state == AdsStates.INIT)
        {
            toBeShow = true;
            LoadAd();
        }
    }

    public void Hide()
    {
        Debug.Log("AdsInterstitial.Hide()" + this.GetHashCode().ToString());

        if (_adObj == null)
        {
            Debug.Log(this.GetHashCode().ToString() + " not initialized");
            return;
        }

        toBeShow = false;
        // No SDK call is made here; only the pending flag and the state are reset, so a later Show
        // presents the loaded ad.
        if (state >= AdsStates.LOADED)
        {
            state = AdsStates.LOADED;
        }

    }

    public void Destroy()
    {
        Debug.Log("AdsInterstitial.Destroy()" + this.GetHashCode().ToString());

        if (_adObj == null)
        {
            Debug.Log(this.GetHashCode().ToString() + " not initialized");
            return;
        }

        _adObj.OnAdLoaded -= HandleOnAdLoaded;
        _adObj.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
        _adObj.OnAdOpening -= HandleOnAdOpening;
        _adObj.OnAdClosed -= HandleOnAdClosed;
        _adObj.OnAdLeavingApplication -= HandleOnAdLeavingApplication;

        _adObj.Destroy();
        _adObj = null;
        state = AdsStates.DESTROYED;

        Debug.Log(this.GetHashCode().ToString() + " destroyed");
    }

    protected override void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        base.HandleOnAdClosed(sender, args);
        // The base handler sets CLOSED first; the caller is told COMPLETE only once the queue runs
        // this action.
        AdsManager.Instance.Enqueue(QueuedAction(AdsResult.COMPLETE));
    }

    protected override void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        base.HandleOnAdFailedToLoad(sender, args);
        // Only a load started by Show reports failure; a plain LoadAd failure just returns the
        // state to INIT.
        if (toBeShow == true)
        {
            toBeShow = false;
            AdsManager.Instance.Enqueue(QueuedAction(AdsResult.FAILTOLOAD));
        }
    }

    IEnumerator QueuedAction(AdsResult result)
    {
        // SwitchAd runs before the callback, so the caller hears the result after AdsManager has
        // been told.
        AdsManager.Instance.SwitchAd(_instId);
        if (callbackInterstitial != null)
        {
            callbackInterstitial(result);
        }
        yield return null;
    }
}
