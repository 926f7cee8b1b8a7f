/*
 * Wraps an AdMob BannerView behind IAd, placed either at an AdPosition or at pixel coordinates.
 * The constructor builds the view and hooks the AdEvent handlers unless the no-ads flag is set,
 * which leaves _adObj null so later calls only log and return. Show works as a small state
 * machine: a loaded banner appears at once, a loading one is marked toBeShow, and an idle one is
 * marked and loaded; the base load handler then queues the actual Show. Hide returns a shown
 * banner to LOADED, and Destroy unhooks the handlers and releases the view.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdsBanner : AdEvent, IAd
{
    BannerView _adObj = null;
    string _unitId;
    AdSize _size;
    AdPosition _pos;
    /// <summary>
    /// -1 means no coordinates were given; CreateAd uses it to choose the AdPosition constructor.
    /// </summary>
    int _left = -1;
    int _top = -1;

    public AdsBanner(string unitId, AdSize size, int left, int top)
    {
        _unitId = unitId;
        _size = size;
        _left = left;
        _top = top;
        CreateAd();
    }

    public AdsBanner(string unitId, AdSize size, AdPosition pos)
    {
        _unitId = unitId;
        _size = size;
        _pos = pos;
        CreateAd();
    }

    void CreateAd()
    {
        Debug.Log(string.Format("AdBanner.CreateAd {5} unitId:{0}, size:({1}, {2}), left:{3}, top:{4}", _unitId, _size.Width, _size.Height, _left, _top, this.GetHashCode().ToString()));
        if (GameDirector.Instance.asset.isNoAds == true)
        {
            return;
        }

        // The position constructor leaves _left at -1, so it lands here; a coordinate call with
        // left = -1 would land here too.
        if (_left == -1)
        {
            _adObj = new BannerView(_unitId, _size, _pos);
        }
        else
        {
            _adObj = new BannerView(_unitId, _size, _left, _top);
        }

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
        Debug.Log("AdBanner.LoadAd() " + this.GetHashCode().ToString());
        if (GameDirector.Instance.asset.isNoAds == true)
        {
            return;
        }

        if (_adObj == null)
        {
            Debug.Log(this.GetHashCode().ToString() + " not initialized");
            return;
        }

        // A request in flight or already finished is not repeated; only states ordered before
        // LOADING pass.
        if (state >= AdsStates.LOADING) { return; }

        state = AdsStates.LOADING;

        AdRequest adRequest;    // Create an empty ad request.
        if (bTestDevice == true)
        {
            adRequest = new AdRequest.Builder().AddTestDevice(TestDeviceID).Build();
        }
        else
        {
            adRequest = new AdRequest.Builder().Build();
        }
        
        _adObj.LoadAd(adRequest);

        // The banner stays hidden after requesting, so it only appears when Show runs on a loaded
        // banner.
        _adObj.Hide();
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
        Debug.Log("AdBanner.Show()" + this.GetHashCode().ToString());

        if (GameDirector.Instance.asset.isNoAds == true)
        {
            return;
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
            // The base HandleOnAdLoaded sees this flag when loading ends and queues Show.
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
        Debug.Log("AdBanner.Hide()" + this.GetHashCode().ToString());

        if (_adObj == null)
        {
            Debug.Log(this.GetHashCode().ToString() + " not initialized");
            return;
        }

        toBeShow = false;
        if (state >= AdsStates.LOADED)
        {
            // Returning to LOADED lets a later Show display the same banner again without
            // reloading.
            state = AdsStates.LOADED;
            _adObj.Hide();
        }
    }

    public void Destroy()
    {
        Debug.Log("AdBanner.Destroy()" + this.GetHashCode().ToString());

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

        // With _adObj now null, any later call logs "not initialized" and returns.
        state = AdsStates.DESTROYED;

        Debug.Log(this.GetHashCode().ToString() + " destroyed");
    }
}
