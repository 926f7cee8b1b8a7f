/*
 * Adapts Unity Ads placement-based rewarded video to the IAd interface. Readiness is read straight
 * from Advertisement.IsReady instead of being tracked in state. Show passes HandleShowResult as
 * the result callback, which maps the outcome to an AdsResult and queues a coroutine on AdsManager
 * that invokes callbackReward.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class AdsUnityReward : AdEvent, IAd
{
    private AdsInstance _instId;
    public string _placementId = "rewardedVideo";

    // constructor
    public AdsUnityReward(string placementId, AdsInstance instId)
    {
        _placementId = placementId;
        _instId = instId;

        state = AdsStates.INIT;
        
        // state is only set here; IsLoaded always queries the SDK afterwards.
        if (IsLoaded())
        {
            state = AdsStates.LOADED;
        }
    }

    public void LoadAd()
    {

    }

    public bool IsLoaded()
    {
        return Advertisement.IsReady(_placementId);
    }

    public void Show()
    {
        var options = new ShowOptions {resultCallback = HandleShowResult};
        try
        {
            Advertisement.Show(_placementId, options);
        }
        catch(Exception)
        {
            // An exception from Show is reported as FAILTOLOAD through the same queued callback,
            // with no reward.
            _reward = null;
            AdsManager.Instance.Enqueue(QueuedAction(null, AdsResult.FAILTOLOAD));
            return;
        }
    }

    public void Hide()
    {
       
    }

    public void Destroy()
    {
        
    }

    public AdsStates GetState()
    {
        return AdsStates.DESTROYED;
    }

    private void HandleShowResult(ShowResult result)
    {
        // A finished view grants a fixed reward of amount 1. Skipped reports CANCEL, and failed or
        // any other result reports FAILTOLOAD, all with a null reward.
        if (result == ShowResult.Finished) {
            _reward = new AdReward("unityreward", 1);
            AdsManager.Instance.Enqueue(QueuedAction(_reward, AdsResult.COMPLETE));
        } else if (result == ShowResult.Skipped)  { 
            _reward = null;
            AdsManager.Instance.Enqueue(QueuedAction(_reward, AdsResult.CANCEL));
        } else if (result == ShowResult.Failed) {
            _reward = null;
            AdsManager.Instance.Enqueue(QueuedAction(null, AdsResult.FAILTOLOAD));
        } else {
            _reward = null;
            AdsManager.Instance.Enqueue(QueuedAction(null, AdsResult.FAILTOLOAD));
        }
    }

    private IEnumerator QueuedAction(AdReward reward, AdsResult result)
    {
        if (callbackReward != null) callbackReward(reward, result);
        yield return null;
    }
}
