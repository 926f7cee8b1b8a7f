/*
 * Wraps the Google Mobile Ads rewarded video singleton behind the IAd interface. It tracks a load
 * and show state, plus a pending-show flag inherited from AdEvent. The constructor subscribes this
 * object's handlers and marks it INIT. LoadAd issues a request, and Show either displays a loaded
 * ad or records that one is wanted and starts loading. The event handlers queue coroutines on
 * AdsManager that report the result through callbackReward and then start loading the next ad.
 * Destroy unsubscribes and nulls the ad object, after which every public method logs and bails
 * out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;

public class AdsReward : AdEvent, IAd
{
    private RewardBasedVideoAd _adObj;
    private AdsInstance _instId;
    private string _unitId;

    // constructor
    public AdsReward(string unitId, AdsInstance instId)
    {
		_unitId = unitId;
        _instId = instId;
        CreateAd();
    }

    private void CreateAd()
    {
        Debug.Log("AdsReward.CreateAd "+GetHashCode());

        // Instance is the SDK's shared rewarded video object, so the handlers added below stay
        // attached to it until Destroy removes them.
        _adObj = RewardBasedVideoAd.Instance;

        _adObj.OnAdLoaded += HandleOnAdLoaded;
        _adObj.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        _adObj.OnAdOpening += HandleOnAdOpening;
        _adObj.OnAdStarted += HandleOnAdStarted;
        _adObj.OnAdRewarded += HandleOnAdRewarded;
        _adObj.OnAdClosed += HandleOnAdClosed;
        _adObj.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        state = AdsStates.INIT;
    }

    public void LoadAd()
    {
        Debug.Log("AdsReward.LoadAd()"+GetHashCode());
        if (_adObj == null)
        {
            Debug.Log(GetHashCode()+" not initialized");
            return;
        }

        // A request already in flight or an ad already loaded is kept; any other state, such as
        // INIT or SHOWN, issues a new request.
        if (state == AdsStates.LOADING || state == AdsStates.LOADED)
        return;
        state = AdsStates.LOADING;

        // When bTestDevice is set, TestDeviceID is registered on the request so the SDK serves it
        // as a test ad.
        AdRequest request = bTestDevice
			? new AdRequest.Builder().AddTestDevice (TestDeviceID).Build ()
			: new AdRequest.Builder().Build ();

        _adObj.LoadAd(request, _unitId);
    }

    public bool IsLoaded()
    {
        if (_adObj == null)
        {
            Debug.Log(GetHashCode()+" not initialized");
            return false;
        }

        // Compares by enum order, so any state declared at or after LOADED counts as loaded.
        return (state >= AdsStates.LOADED);
    }

    public void Show()
    {
        Debug.Log("AdsReward.Show()"+GetHashCode()+" state:"+state);
        if (_adObj == null)
        {
            Debug.Log(GetHashCode()+" not initialized");
            return;
        }

        // Three cases: a loaded ad is shown at once; while loading, only toBeShow is set;
        // otherwise toBeShow is set and a load is started. The failure handler reads that flag.
        if (state == AdsStates.LOADED)
        {
            // State becomes SHOWN before the SDK call, so a second Show during display falls into
            // the reload branch instead of showing again.
            state = AdsStates.SHOWN;
            _adObj.Show();
            toBeShow = false;
        }
        else if (state == AdsStates.LOADING)
        {
            toBeShow = true;
        }
        else
        {
            toBeShow = true;
            LoadAd();
        }
    }

    public void Hide()
    {
        Debug.Log("AdsReward.Hide()"+GetHashCode());
        if (_adObj == null)
        {
            Debug.Log(GetHashCode()+" not initialized");
            return;
        }

        toBeShow = false;
        // A loaded or shown ad only drops back to LOADED; the SDK is not asked to close anything.
        if (state >= AdsStates.LOADED)
        {
            state = AdsStates.LOADED;
        }
    }

    public void Destroy()
    {
        Debug.Log("AdsReward.Destroy()"+GetHashCode());
        if (_adObj == null)
        {
            Debug.Log(GetHashCode()+" not initialized");
            return;
        }

        _adObj.OnAdLoaded -= HandleOnAdLoaded;
        _adObj.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
        _adObj.OnAdOpening -= HandleOnAdOpening;
        _adObj.OnAdStarted -= HandleOnAdStarted;
        _adObj.OnAdRewarded -= HandleOnAdRewarded;
        _adObj.OnAdClosed -= HandleOnAdClosed;
        _adObj.OnAdLeavingApplication -= HandleOnAdLeavingApplication;
        _adObj = null;

        state = AdsStates.DESTROYED;

        Debug.Log(GetHashCode()+" destroyed");
    }

    // -----------------------------------------------------------------
    // Ad Events
    // -----------------------------------------------------------------

    protected override void HandleOnAdOpening(object sender, EventArgs args)
    {
        base.HandleOnAdOpening(sender, args);

        // A reload is queued as soon as the ad opens, not when it closes.
        AdsManager.Instance.Enqueue(LoadNext());
    }

    protected override void HandleOnAdClosed(object sender, EventArgs args)
    {
        base.HandleOnAdClosed(sender, args);

        // A missing reward or an amount of zero or less reports CANCEL; for example, amount 0
        // gives CANCEL and amount 1 gives COMPLETE.
        AdsResult result = AdsResult.COMPLETE;
        if (_reward == null || _reward.Amount <= 0)
        {
            result = AdsResult.CANCEL;
        }

        // The result callback is queued ahead of the reload.
        AdsManager.Instance.Enqueue(QueuedAction(_reward, result));
        AdsManager.Instance.Enqueue(LoadNext());
    }

    protected override void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        base.HandleOnAdFailedToLoad(sender, args);

        // A callback is only produced when a caller was waiting in Show; a background load that
        // fails is handled only by the base handler.
        if (toBeShow)
        {
            toBeShow = false;

            AdsManager.Instance.Enqueue(QueuedAction(null, AdsResult.FAILTOLOAD));
            AdsManager.Instance.Enqueue(LoadNext());
        }
    }

    private IEnumerator QueuedAction(AdReward reward, AdsResult result)
    {
        if (callbackReward != null) callbackReward(reward, result);
        yield return null;
    }

    private IEnumerator LoadNext()
    {
        // Clears the pending flag so that the load it starts is a background load rather than a
        // pending show.
        toBeShow = false;

        LoadAd();
        
        yield return null;
    }
}
