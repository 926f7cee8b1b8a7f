/// <summary>
/// Shared base for the ad wrappers: AdMob event handlers move a protected state value (loaded, back
/// to INIT on a failed load, SHOWN on opening, CLOSED on close), and a toBeShow flag records that a
/// show was asked for before loading finished. When a load completes with that flag set, an
/// enumerator is queued on AdsManager that casts this object to IAd and calls Show, so subclasses
/// must implement IAd. The reward handlers clear _reward when an ad starts and store a new AdReward
/// when the user is rewarded.
/// </summary>
public class AdEvent
{
    /// <summary>
    /// While false, Log returns before formatting anything.
    /// </summary>
    bool bLog = false;

    protected const string TestDeviceID = "A31E5F77067A784D98B8EE9D518268DB";
    public CallbackInterstitial callbackInterstitial;
    public CallbackReward callbackReward;
    /// <summary>
    /// Static, so one setting covers every ad instance; subclasses add TestDeviceID to their
    /// requests when it is true.
    /// </summary>
    protected static bool bTestDevice = false;

    protected AdsStates state;

    //状態がInterstitialがロードされた場合show、Rewardはロードされた時点でshowする。
    protected bool toBeShow;
    //状態がLoadされた場合reward
    protected AdReward _reward;

    void Log(string methodName, object sender, string args)
    {
        if (bLog == false) return;

        UnityEngine.Debug.Log(string.Format("sender:{0}({1}) called {2} with args:{3}", sender.ToString(), sender.GetHashCode().ToString(), methodName, args.ToString()));
    }

    public AdsStates GetState()
    {
        return state;
    }


    protected virtual void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        Log("HandleOnAdLoaded", sender, args.ToString());
        state = AdsStates.LOADED;

        if (toBeShow == true)
        {
            // Show is not called from inside the SDK callback but queued, and runs when AdsManager
            // first advances the enumerator.
            AdsManager.Instance.Enqueue(LoadAfterShow());
        }
    }
    /// <summary>
    /// Runs Show when the queue first advances the returned enumerator.
    /// </summary>
    protected virtual System.Collections.IEnumerator LoadAfterShow()
    {
        // Throws InvalidCastException if the subclass does not implement IAd.
        IAd p = (IAd)this;
        p.Show();
        yield return null;
    }

    protected virtual void HandleOnAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        Log("HandleOnAdFailedToLoad", sender, args.Message);
        // Back at INIT, a later Show or LoadAd can send a new request, since LoadAd only refuses
        // states ordered at or after LOADING.
        state = AdsStates.INIT;
    }

    protected virtual void HandleOnAdOpening(object sender, System.EventArgs args)
    {
        Log("HandleOnAdOpening", sender, args.ToString());
        state = AdsStates.SHOWN;
    }

    protected virtual void HandleOnAdStarted(object sender, System.EventArgs args)
    {
        Log("HandleOnAdStarted", sender, args.ToString());

        _reward = null;
    }

    protected virtual void HandleOnAdRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        Log("HandleOnAdRewarded", sender, args.ToString());
        // Unlike Log, this line writes even when bLog is false.
        UnityEngine.Debug.Log(string.Format("HandleOnAdRewarded {0}, Type:{1}, Amount:{2}", sender.GetHashCode().ToString(), args.Type.ToString(), args.Amount.ToString()));

        _reward = new AdReward(args);
    }

    protected virtual void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        Log("HandleOnAdClosed", sender, args.ToString());
        state = AdsStates.CLOSED;
    }

    protected virtual void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
    {
        Log("HandleOnAdLeavingApplication", sender, args.ToString());
    }
}
