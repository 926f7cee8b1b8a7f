/*
 * Maps each on-screen ad position to an ad instance and a factory that builds that instance's
 * AdMob banner, AdMob interstitial or Unity Ads reward. After asset loading finishes, it builds
 * one ad per instance, preloads them, and serves Show/Hide requests by position. The ads shown
 * come from a current-ad table, while a per-instance reserve list holds spares that replace an ad
 * once it closes. A static action queue, drained every frame in Update, lets callers hand work to
 * the main thread as coroutines. ShowInterstitial and ShowRewardVideo wrap the raw calls with a
 * loading view, a network check, analytics events and a user action that runs at most once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using GoogleMobileAds.Api;

/// <summary>
/// Single persistent component, reached through Instance. All ad state lives in the dictionaries
/// below and is filled only after Initilize has run.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public const string admobBannerUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";
    public const string admobRectBannerUnitId = "YOUR_ADMOB_RECT_BANNER_UNIT_ID";
    public const string admobInterstitialUnitIdClassic = "YOUR_ADMOB_INTERSTITIAL_CLASSIC_UNIT_ID";
    public const string admobInterstitialUnitId99Balls = "YOUR_ADMOB_INTERSTITIAL_99BALLS_UNIT_ID";
    public const string admobInterstitialUnitIdBrickArt = "YOUR_ADMOB_INTERSTITIAL_BRICKART_UNIT_ID";
    public const string admobInterstitialUnitIdChallenge = "YOUR_ADMOB_INTERSTITIAL_CHALLENGE_UNIT_ID";
    public const string admobInterstitialUnitIdPVP = "YOUR_ADMOB_INTERSTITIAL_PVP_UNIT_ID";
    public const string admobRewardBasedVideoUnitId = "YOUR_ADMOB_REWARDED_VIDEO_UNIT_ID";
    public const string admobInterstitialUnitIdStage = "YOUR_ADMOB_INTERSTITIAL_STAGE_UNIT_ID";
    public const string unityadsRewardVideoPlacementId = "rewardedVideo";

    /// <summary>
    /// Position of the most recent successful Show(pos). The parameterless Hide acts on it.
    /// </summary>
    private AdsPosition posLast;
    /// <summary>
    /// Position-to-(instance, factory) table built by MatchPosToInstance. Several positions may
    /// share one instance, and therefore one ad object.
    /// </summary>
    private Dictionary<AdsPosition, KeyValuePair<AdsInstance, CreateAdDelegate>> matchPos = new Dictionary<AdsPosition, KeyValuePair<AdsInstance, CreateAdDelegate>>();
    
    /// <summary>
    /// Screen density used to turn pixels into density-independent units, as dp = px * 160 /
    /// _deviceDp. It stays 160 (1 px = 1 dp) unless the platform is Android.
    /// </summary>
    float _deviceDp = 160;
    /// <summary>
    /// The one ad currently served for each instance. RegistAd fills a key only when it is empty,
    /// and UnRegistAd swaps in a spare.
    /// </summary>
    Dictionary<AdsInstance, IAd> ads = new Dictionary<AdsInstance, IAd>();
    /// <summary>
    /// Every ad created for an instance, including the one held in ads. prepareReservedAd reads its
    /// count to decide whether to build a spare.
    /// </summary>
    Dictionary<AdsInstance, List<IAd>> adsReserved = new Dictionary<AdsInstance, List<IAd>>();
    /// <summary>
    /// Cache of computed top-banner sizes per instance. Only positive sizes are stored, so a failed
    /// measurement is retried on the next call.
    /// </summary>
    Dictionary<AdsInstance, AdSize> presetSize = new Dictionary<AdsInstance, AdSize>();

    /// <summary>
    /// Factory signature shared by the Create* methods. With allowDuplicate false, a factory builds
    /// nothing when the instance already has a current ad.
    /// </summary>
    public delegate IAd CreateAdDelegate(AdsInstance instId, bool allowDuplicate = false);

    /// <summary>
    /// Private, so the component comes from AddComponent in OnRuntimeMethodLoad rather than from
    /// new.
    /// </summary>
    private AdsManager()
    {
    }

    private void MatchPosToInstance()
    {
        // Clearing first lets the table be rebuilt, because Dictionary.Add throws on a key that is
        // already present.
        matchPos.Clear();

        // Pause and result dialogs of the same mode map to the same interstitial instance. Both
        // positions therefore share one ad and one reserve list.
        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CLASSIC, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_CLASSIC, CreateInterstitial));
        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_PAUSE_99BALLS, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_99BALLS, CreateInterstitial));
        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_PAUSE_BRICKART, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_BRICKART, CreateInterstitial));
        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CHALLENGE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_CHALLENGE, CreateInterstitial));
        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_PAUSE_PVP, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_PVP, CreateInterstitial));

        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_PAUSE_STAGE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_STAGE, CreateInterstitial));

        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_RESULT_CLASSIC, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_CLASSIC, CreateInterstitial));
        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_RESULT_99BALLS, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_99BALLS, CreateInterstitial));
        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_RESULT_BRICKART, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_BRICKART, CreateInterstitial));
        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_RESULT_CHALLENGE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_CHALLENGE, CreateInterstitial));
        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_RESULT_PVP, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_PVP, CreateInterstitial));

        matchPos.Add(AdsPosition.INTERSTITIAL_DIALOG_RESULT_STAGE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.INTERSTITIAL_STAGE, CreateInterstitial));

        // Every reward position shares the single REWARD_UNITY instance, so they all draw on one
        // Unity Ads placement.
        matchPos.Add(AdsPosition.REWARD_INGAME_UNDO_CLASSIC, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_INGAME_UNDO_99BALLS, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_INGAME_UNDO_BRICKART, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_INGAME_UNDO_CHALLENGE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));

        matchPos.Add(AdsPosition.REWARD_INGAME_SPEEDUP_CLASSIC, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_INGAME_SPEEDUP_99BALLS, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_INGAME_SPEEDUP_BRICKART, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_INGAME_SPEEDUP_CHALLENGE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));

        matchPos.Add(AdsPosition.REWARD_INGAME_ROUNDADD_BRICKART, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_INGAME_ROUNDADD_CHALLENGE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));

        matchPos.Add(AdsPosition.REWARD_MAIN_COIN_GIFT, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_MAIN_COIN_BOTTOM_ROULETTE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_DIALOG_GAMECONTINUE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_DIALOG_COIN_GAMEEND, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));
        matchPos.Add(AdsPosition.REWARD_DIALOG_SHOP_BUTTON, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.REWARD_UNITY, CreateUnityReward));

        // All in-game top banner positions, whatever the mode, resolve to BANNER_TOP_CLASSIC. Its
        // size is therefore measured with the classic playground grid.
        matchPos.Add(AdsPosition.BANNER_INGAME_TOP_CLASSIC, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.BANNER_TOP_CLASSIC, CreateTopBanner));
        matchPos.Add(AdsPosition.BANNER_INGAME_TOP_99BALLS, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.BANNER_TOP_CLASSIC, CreateTopBanner));
        matchPos.Add(AdsPosition.BANNER_INGAME_TOP_BRICKART, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.BANNER_TOP_CLASSIC, CreateTopBanner));
        matchPos.Add(AdsPosition.BANNER_INGAME_TOP_CHALLENGE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.BANNER_TOP_CLASSIC, CreateTopBanner));
        matchPos.Add(AdsPosition.BANNER_INGAME_TOP_STAGE, new KeyValuePair<AdsInstance, CreateAdDelegate>(AdsInstance.BANNER_TOP_CLASSIC, CreateTopBanner));
    }

    /// <summary>
    /// Builds a top-anchored banner whose size comes from GetAdSize. It returns null for
    /// AdsInstance.NULL, and also when a current ad exists and duplicates are not allowed.
    /// </summary>
    private IAd CreateTopBanner(AdsInstance instId, bool allowDuplicate = false)
    {
        IAd _ad = null;
        if (instId == AdsInstance.NULL)
            return _ad;

        // The condition reduces to allowDuplicate || !ads.ContainsKey(instId). A duplicate only
        // joins the reserve list, because RegistAd never overwrites the current ad.
        if (allowDuplicate || (!allowDuplicate && !ads.ContainsKey(instId)))
        {
            _ad = new AdsBanner(GetAdsUnitID(instId), GetAdSize(instId), AdPosition.Top);
            RegistAd(instId, _ad);            
        }

        return _ad;
    }

    /// <summary>
    /// Builds the dialog rectangle banner at an explicit position. The x/y from
    /// GetRectBannerPosition are already in dp and are truncated to whole units.
    /// </summary>
    private IAd CreateRectBanner(AdsInstance instId, bool allowDuplicate = false)
    {
        IAd _ad = null;
        if (instId == AdsInstance.NULL)
            return _ad;

        if (allowDuplicate || (!allowDuplicate && !ads.ContainsKey(instId)))
        {
            Vector2 v = GetRectBannerPosition();
            _ad = new AdsBanner(GetAdsUnitID(instId), GetAdSize(instId), (int)(v.x), (int)(v.y));
            RegistAd(instId, _ad);
        }

        return _ad;
    }

    /// <summary>
    /// Builds an interstitial for the instance's unit ID and registers it under the same
    /// null/duplicate rules as the banner factories.
    /// </summary>
    private IAd CreateInterstitial(AdsInstance instId, bool allowDuplicate = false)
    {
        IAd _ad = null;
        if (instId == AdsInstance.NULL)
            return _ad;

        if (allowDuplicate || (!allowDuplicate && !ads.ContainsKey(instId)))
        {
            _ad = new AdsInterstitial(GetAdsUnitID(instId), instId);
            RegistAd(instId, _ad);
        }

        return _ad;
    }

    /// <summary>
    /// Builds an AdMob rewarded ad from the REWARD unit ID and follows the same registration rules.
    /// </summary>
    private IAd CreateReward(AdsInstance instId, bool allowDuplicate = false)
    {
        IAd _ad = null;
        if (instId == AdsInstance.NULL)
            return _ad;

        if (allowDuplicate || (!allowDuplicate && !ads.ContainsKey(instId)))
        {
            _ad = new AdsReward(GetAdsUnitID(instId), instId);
            RegistAd(instId, _ad);
        }

        return _ad;
    }

    /// <summary>
    /// Builds a Unity Ads rewarded ad. For REWARD_UNITY, GetAdsUnitID supplies the Unity placement
    /// ID rather than an AdMob unit ID.
    /// </summary>
    private IAd CreateUnityReward(AdsInstance instId, bool allowDuplicate = false)
    {
        IAd _ad = null;
        if (instId == AdsInstance.NULL)
            return _ad;

        if (allowDuplicate || (!allowDuplicate && !ads.ContainsKey(instId)))
        {
            _ad = new AdsUnityReward(GetAdsUnitID(instId), instId);
            RegistAd(instId, _ad);
        }

        return _ad;
    }

    /// <summary>
    /// Returns null for a position that is not in matchPos. Callers must check for it before
    /// invoking.
    /// </summary>
    private CreateAdDelegate GetCreateDelegate(AdsPosition pos)
    {
        CreateAdDelegate _del = null;
        KeyValuePair<AdsInstance, CreateAdDelegate> tryDel;
        if (matchPos.TryGetValue(pos, out tryDel))
            _del = tryDel.Value;

        return _del;
    }

    /// <summary>
    /// Falls back to AdsInstance.NULL for unknown positions. The ads lookup in GetAdsFromPos then
    /// finds nothing.
    /// </summary>
    private AdsInstance GetAdsInstance(AdsPosition pos)
    {
        AdsInstance _instanceId = AdsInstance.NULL;
        KeyValuePair<AdsInstance, CreateAdDelegate> tryDel;
        if (matchPos.TryGetValue(pos, out tryDel))
            _instanceId = tryDel.Key;

        return _instanceId;
    }

    /// <summary>
    /// Any instance not handled by the switch, including NULL, keeps the initial banner unit ID.
    /// </summary>
    private string GetAdsUnitID(AdsInstance instanceId)
    {
        string _id = admobBannerUnitId;
        switch (instanceId)
        {
            case AdsInstance.BANNER_TOP_BRICKART:
            case AdsInstance.BANNER_TOP_CLASSIC:
            case AdsInstance.BANNER_TOP_CHALLENGE:
            case AdsInstance.BANNER_TOP_99BALLS:
                _id = admobBannerUnitId;
                break;
            case AdsInstance.BANNER_DIALOG_RECT:
                _id = admobRectBannerUnitId;
                break;
            case AdsInstance.INTERSTITIAL_BRICKART:
                _id = admobInterstitialUnitIdBrickArt;
                break;
            case AdsInstance.INTERSTITIAL_CHALLENGE:
                _id = admobInterstitialUnitIdChallenge;
                break;
            case AdsInstance.INTERSTITIAL_CLASSIC:
                _id = admobInterstitialUnitIdClassic;
                break;
            case AdsInstance.INTERSTITIAL_99BALLS:
                _id = admobInterstitialUnitId99Balls;
                break;
            case AdsInstance.INTERSTITIAL_PVP:
                _id = admobInterstitialUnitIdPVP;
                break;
            case AdsInstance.REWARD:
                _id = admobRewardBasedVideoUnitId;
                break;
            case AdsInstance.REWARD_UNITY:
                _id = unityadsRewardVideoPlacementId;
                break;
            case AdsInstance.INTERSTITIAL_STAGE:
                _id = admobInterstitialUnitIdStage;
                break;
        }

        return _id;
    }

    /// <summary>
    /// Set once in OnRuntimeMethodLoad; the private setter keeps other classes from replacing it.
    /// </summary>
    public static AdsManager Instance { get; private set; }

    // AdsManager 초기화
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void OnRuntimeMethodLoad()
    {
        // Runs before the first scene loads and leaves the manager uncreated when that scene is
        // named "test". Code using Instance there would see null.
        if (GameDirector.GetCurrentSceneNameToLower().Equals("test"))
            return;

        // Reuses a manager already placed in the scene, and otherwise creates a dedicated
        // GameObject for it.
        AdsManager mng = FindObjectOfType<AdsManager>();
        if (mng == null)
            mng = new GameObject("AdsManager").AddComponent<AdsManager>();

        // Keeps the manager and its ads alive across scene changes.
        DontDestroyOnLoad(mng);
        Instance = mng;
    }

    /// <summary>
    /// Static queue guarded by a lock, so code on other threads can enqueue work while
    /// DequeueRunner drains it on the main thread.
    /// </summary>
    private static readonly Queue<Action> _executionQueue = new Queue<Action>();
    /// <summary>
    /// The coroutine is not started here. The queued lambda starts it on the next Update, from the
    /// main thread.
    /// </summary>
    public void Enqueue(IEnumerator action)
    {
        lock (_executionQueue)
        {
            _executionQueue.Enqueue(() => {
                StartCoroutine(action);
            });
        }
    }
    /// <summary>
    /// Wraps a plain action in a one-step coroutine, so both overloads go through the same queue.
    /// </summary>
    public void Enqueue(Action action)
    {
        Enqueue(ActionWrapper(action));
    }
    /// <summary>
    /// Runs the action at once when the coroutine starts, then yields a single frame and ends.
    /// </summary>
    IEnumerator ActionWrapper(Action a)
    {
        a();
        yield return null;
    }

    /// <summary>
    /// Empties the whole queue each frame while holding the lock. The lock is re-entrant on the
    /// same thread, so an action that enqueues more work has it run in the same pass.
    /// </summary>
    void DequeueRunner()
    {
        lock (_executionQueue)
        {
            while (_executionQueue.Count > 0)
            {
                // Each item has its own try/catch, so one failing item is logged and the remaining
                // items still run.
                try
                {
                    _executionQueue.Dequeue().Invoke();
                }
                catch(Exception e)
                {
                    Debug.Log("DequeueRunner Exception: " + e);
                }
            }
        }
    }
    
    /// <summary>
    /// Order matters here. matchPos must exist before CreateAdsAll walks it, and ads must be filled
    /// before PreLoad loads it.
    /// </summary>
    private void Initilize()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the real density replaces the 160 default, so every later px-to-dp
            // conversion uses it. This must happen before any ad size is computed.
            _deviceDp = DisplayMetricsAndroid.DensityDPI;
        }

        MatchPosToInstance();
        CreateAdsAll();
        PreLoad();
    }

    void OnDestroy()
    {
    }

    void Awake()
    {
    }

    /// <summary>
    /// Initialisation waits for GameDirector's assets to load. If asset is null, the ads are never
    /// built and every Show reports that it failed to find an ad.
    /// </summary>
    void Start()
    {
        if(GameDirector.Instance.asset != null)
            GameDirector.Instance.asset.RunAfterLoad(OnAssetLoadingFinished);
    }
    void OnAssetLoadingFinished(System.Object sender, EventArgs e)
    {
        Initilize();
    }
    
    public void Update()
    {
        DequeueRunner();
    }

    /// <summary>
    /// Replace-or-insert. Remove does nothing on a missing key, and Add would throw without it.
    /// </summary>
    private void UpdatePresetAdSize(AdsInstance instId, AdSize size)
    {
        presetSize.Remove(instId);
        presetSize.Add(instId, size);
    }
    /// <summary>
    /// AdSize is a reference type, so the result is null when no size is cached. GetTopBannerSize
    /// relies on that.
    /// </summary>
    private AdSize GetPresetAdSize(AdsInstance instId)
    {
        AdSize size;
        presetSize.TryGetValue(instId, out size);

        return size;
    }

    /// <summary>
    /// Sets the playground grid for the given banner instance before GetTopBannerSize reads
    /// boundAdsArea. Other instances leave the grid unchanged.
    /// </summary>
    void SetPlayGroundSetting(AdsInstance instId)
    {
        if (instId == AdsInstance.BANNER_TOP_CLASSIC)
        {
            GameDirector.Instance.playgroundSetting.setColumns(7);
            GameDirector.Instance.playgroundSetting.setRows(9);
        }
        else if (instId == AdsInstance.BANNER_TOP_99BALLS)
        {
            GameDirector.Instance.playgroundSetting.setColumns(11);
            GameDirector.Instance.playgroundSetting.setRows(13);
        }
        else if (instId == AdsInstance.BANNER_TOP_BRICKART || instId == AdsInstance.BANNER_TOP_CHALLENGE)
        {
            GameDirector.Instance.playgroundSetting.setColumns(28);
            GameDirector.Instance.playgroundSetting.setRows(36);
        }
    }

    /// <summary>
    /// Calls each position's factory without allowing duplicates. Only the first position of each
    /// shared instance creates an ad, and the later ones return null. For example, all five
    /// top-banner positions yield one BANNER_TOP_CLASSIC ad.
    /// </summary>
    private void CreateAdsAll()
    {
        foreach (var pos in matchPos)
        {
            KeyValuePair<AdsInstance, CreateAdDelegate> _tryDel = pos.Value;
            _tryDel.Value(_tryDel.Key);
        }        
    }

    /// <summary>
    /// Appends every new ad to the instance's reserve list, creating the list on first use.
    /// </summary>
    private void RegistAd(AdsInstance instId, IAd ad)
    {
        List<IAd> adList;
        if (adsReserved.TryGetValue(instId, out adList))
        {
            adList.Add(ad);
        }
        else
        {
            adList = new List<IAd>();
            adList.Add(ad);
            adsReserved.Add(instId, adList);
        }

        // Only the first ad registered for an instance becomes current. Spares from
        // prepareReservedAd wait in the reserve list until UnRegistAd promotes one.
        if (!ads.ContainsKey(instId))
            ads.Add(instId, ad);
    }

    // ads에서 해당 중복 광고를 제거해주고 예비 풀에서 가져옴.
    private void UnRegistAd(AdsInstance instId)
    {
        // Does nothing when the instance has no current ad. Otherwise the current ad is removed
        // from ads before a spare is added under the same key.
        IAd ad;
        if (ads.TryGetValue(instId, out ad))
        {
            ads.Remove(instId);

            List<IAd> adList;
            // 예비 광고 풀에서 중복된 광고를 제거
            if(adsReserved.TryGetValue(instId, out adList))
            {
                // The closed ad leaves the reserve list and is destroyed, so it can never be
                // promoted again.
                adList.Remove(ad);
                ad.Destroy();

                bool notExist = false;
                // 이미 로딩된 # 예비#광고를 넣어줌.
                foreach (IAd n in adList)
                {
                    // Prefers a spare that has already loaded, so the next Show can display it at
                    // once.
                    if (n.GetState() == AdsStates.LOADED)
                    {
                        notExist = true;
                        ads.Add(instId, n);
                        break;
                    }
                }
                
                // 만약 예비#추가광고가 없다면? 남아있는 예비광고라도 넣어주자. 없으면 말고 - _-b?
                if (notExist == false && adList.Count > 0)
                {
                    // With no loaded spare, the first remaining spare becomes current, even if it
                    // is still loading. If none remain, the instance is left without a current ad.
                    ads.Add(instId, adList[0]);
                }
            }
        }
    }

    /// <summary>
    /// The rectangle dialog banner has its own fixed-ratio sizing, and every other instance is
    /// sized as a top banner.
    /// </summary>
    private AdSize GetAdSize(AdsInstance instId)
    {
        if (instId == AdsInstance.BANNER_DIALOG_RECT)
            return GetRectBannerSize(instId);

        return GetTopBannerSize(instId);
    }

    /// <summary>
    /// Returns the cached size when one exists. Otherwise it measures the width and height in dp
    /// from the screen and the playground's ads area.
    /// </summary>
    private AdSize GetTopBannerSize(AdsInstance instId)
    {
        if (GetPresetAdSize(instId) != null)
            return GetPresetAdSize(instId);
        
        // The grid is only adjusted in the main scene. In other scenes, boundAdsArea reflects
        // whatever grid is already set.
        if (GameDirector.GetCurrentSceneNameToLower().Equals("main"))
        {
            SetPlayGroundSetting(instId);
        }
        // World position of the screen's bottom-left corner. Twice its absolute y is used as the
        // visible world height.
        Vector2 vv = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Bounds boundPlayGround = new Bounds();
        if (GameDirector.Instance != null && GameDirector.Instance.playgroundSetting != null)
            boundPlayGround = GameDirector.Instance.playgroundSetting.boundAdsArea;
        
        // Converts the ads-area world height into pixels. For example, Screen.height 1920,
        // extents.y 0.5 and vv.y -5 give 1920 * 1 / 10 = 192 px, which becomes 64 dp at _deviceDp
        // 480; a width of 1080 px gives 360 dp.
        float bannerHeightPx = Screen.height * (2 * boundPlayGround.extents.y) / Mathf.Abs(2 * vv.y);
        int dpWidth = (int)(1 * Screen.width * 160 / _deviceDp);
        int dpHeight = (int)(1 * bannerHeightPx * 160 / _deviceDp);
        AdSize adaptive = new AdSize(dpWidth, dpHeight);

        Debug.Log(string.Format("GetTopBannerSize({3}) _deviceDp:{0}, dpWidth:{1}, dpHeight:{2}", _deviceDp, dpWidth, dpHeight, instId));
        // A zero or negative dimension (for instance, empty bounds with extents 0) is not cached
        // and comes back as a 0×0 size.
        if(dpWidth > 0 && dpHeight > 0)
            UpdatePresetAdSize(instId, adaptive);
        else
            adaptive = new AdSize(0, 0);
        return adaptive;
    }

    /// <summary>
    /// Scales an 840×700 px box down on screens narrower than 1080 or shorter than 1920, then
    /// converts it to dp. For example, 720×1280 at dp 320 gives 560×466.7 px, which becomes 280×233
    /// dp.
    /// </summary>
    private AdSize GetRectBannerSize(AdsInstance instId)
    {
        float widthPx = 840;    // default value
        float heightPx = 700;
        
        if (Screen.width < 1080)
            widthPx = Screen.width * widthPx / 1080;
        if (Screen.height < 1920)
            heightPx = Screen.height * heightPx / 1920;

        int dpWidth = (int)(widthPx * 160 / _deviceDp);
        int dpHeight = (int)(heightPx * 160 / _deviceDp);
        AdSize adaptive = new AdSize(dpWidth, dpHeight);

        Debug.Log(string.Format("GetRectBannerSize({3}) _deviceDp:{0}, dpWidth:{1}, dpHeight:{2}", _deviceDp, dpWidth, dpHeight, instId));
        // error, unavaliabe
        if (dpWidth < 0 && dpHeight < 0)
            adaptive = new AdSize(0, 0);
        return adaptive;
    }

    /// <summary>
    /// Centres the rectangle banner horizontally and places it the margin above vertical centre, in
    /// dp. The width, height and margin scale down exactly as in GetRectBannerSize.
    /// </summary>
    private Vector2 GetRectBannerPosition()
    {
        Vector2 vPx = new Vector2(0, 0);
        float widthPx = 840;    // default value
        float heightPx = 700;
        float marginPx = 340;
        if (Screen.width < 1080)
            widthPx = Screen.width * widthPx / 1080;
        if (Screen.height < 1920)
        {
            heightPx = Screen.height * heightPx / 1920;
            marginPx = Screen.height * marginPx / 1920;
        }

        float xPx = (Screen.width - widthPx) / 2 ;
        // Worked example at 720×1280 and dp 320: x = (720 − 560) / 2 = 80 px, and y = (1280 −
        // 466.7) / 2 − 226.7 = 180 px, giving (40, 90) dp.
        float yPx = ((Screen.height - heightPx) / 2) - marginPx;
        vPx.x = xPx * 160 / _deviceDp;
        vPx.y = yPx * 160 / _deviceDp;

        return vPx;
    }

    /// <summary>
    /// Resolves a position to the current ad of its instance. The result is null when the position
    /// is unmapped or the instance has no current ad.
    /// </summary>
    private IAd GetAdsFromPos(AdsPosition pos)
    {
        AdsInstance _instanceId = GetAdsInstance(pos);
        IAd ad;
        ads.TryGetValue(_instanceId, out ad);

        return ad;
    }

    /// <summary>
    /// Starts loading every current ad. Spares are loaded separately, when prepareReservedAd
    /// creates them.
    /// </summary>
    public void PreLoad()
    {
        Debug.Log(this.ToString() + " PreLoad()");
        foreach (KeyValuePair<AdsInstance, IAd> _ad in ads)
        {
            Debug.Log("preloading adsinstance : " + _ad.Key);
            _ad.Value.LoadAd();
        }
    }
    
    /// <summary>
    /// Shows an interstitial with no result callback.
    /// </summary>
    private void ShowInterstitial(AdsPosition pos)
    {
        CallbackInterstitial callback = null;        
        this.Show(pos, callback);
    }

    /// <summary>
    /// Stores the callback on the ad through its AdEvent side before showing. This assumes every
    /// IAd here is also an AdEvent.
    /// </summary>
    public void Show(AdsPosition pos, CallbackInterstitial callbackInterstitial)
    {
        IAd _ad = GetAdsFromPos(pos);
        if (_ad != null)
        {
            AdEvent _ae = _ad as AdEvent;
            _ae.callbackInterstitial = callbackInterstitial;
        }
        else
        {
            Debug.Log(this.ToString() + " FailToFind Ad at " + pos);
            // With no ad to show, the caller is told FAILTOLOAD at once, so its completion path
            // still runs.
            if (callbackInterstitial != null)
                callbackInterstitial(AdsResult.FAILTOLOAD);
            return;
        }
        
        this.Show(pos);
        if (Application.platform == RuntimePlatform.OSXEditor
                        || Application.platform == RuntimePlatform.WindowsEditor
                        || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Application.OpenURL("fb://page/100000000000000");
        }
    }

    /// <summary>
    /// Reward counterpart of the overload above. A missing ad reports FAILTOLOAD with a null
    /// reward.
    /// </summary>
    public void Show(AdsPosition pos, CallbackReward callbackReward)
    {
        IAd _ad = GetAdsFromPos(pos);
        if (_ad != null)
        {
            AdEvent _ae = _ad as AdEvent;
            _ae.callbackReward = callbackReward;
        }
        else
        {
            Debug.Log(this.ToString() + " FailToFind Ad at " + pos);
            if (callbackReward != null)
                callbackReward(null, AdsResult.FAILTOLOAD);
            return;
        }

        this.Show(pos);
        if (Application.platform == RuntimePlatform.OSXEditor
                        || Application.platform == RuntimePlatform.WindowsEditor
                        || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Application.OpenURL("fb://page/100000000000000");
        }
    }

    /// <summary>
    /// Shows the current ad for the position and records it as posLast for the parameterless Hide.
    /// </summary>
    public void Show(AdsPosition pos)
    {
        Debug.Log(this.ToString() + " Show()" + pos);
        IAd _ad = GetAdsFromPos(pos);
        if (_ad != null)
        {
            posLast = pos;

            _ad.Show();
            AdsInstance _instanceId = GetAdsInstance(pos);
            // After showing a non-reward ad, a spare is prepared so that one can be promoted once
            // this ad closes. Reward instances get no spare this way.
            if (_instanceId != AdsInstance.REWARD && _instanceId != AdsInstance.REWARD_UNITY)
                prepareReservedAd(pos);
        }
        else
        {
            Debug.Log(this.ToString() + " FailToFind Ad at " + pos);
            return;
        }        
    }

    /// <summary>
    /// Keeps at most two ads per instance: the current one plus one spare.
    /// </summary>
    private void prepareReservedAd(AdsPosition pos)
    {
        Debug.Log(this.ToString() + " prepareReservedAd()" + pos);
        List<IAd> adList;
        if (adsReserved.TryGetValue(GetAdsInstance(pos), out adList))
        {
            // For example, one interstitial in the list leads to a duplicate being created through
            // the position's factory (allowDuplicate true) and loaded at once. Two or more leads
            // to nothing being created.
            if (adList.Count < 2)
            {
                CreateAdDelegate _createDel = GetCreateDelegate(pos);
                if (_createDel != null)
                {
                    IAd _ad = _createDel(GetAdsInstance(pos), true);
                    _ad.LoadAd();
                }
            }
        }
    }

    /// <summary>
    /// Hides the last shown position, unless it is AdsPosition.NULL.
    /// </summary>
    public void Hide()
    {
        if (posLast != AdsPosition.NULL)
            Hide(posLast);
    }

    public void Hide(AdsPosition pos)
    {
        Debug.Log(this.ToString() + " Hide()" + pos);

        // Relies on the enum order of AdsStates. A closed or later state retires the ad and
        // promotes a spare; an earlier state only hides it.
        if (GetState(pos) >= AdsStates.CLOSED)
        {
            // 광고가 닫히면 해당 광고 인스턴스를 리스트에서 파괴해줌.
            Destroy(pos);
        }
        else
        {
            AdsInstance _instanceId = GetAdsInstance(pos);
            IAd ad;
            if (ads.TryGetValue(_instanceId, out ad))
            {
                ad.Hide();
            }
        }
    }

    /// <summary>
    /// An unmapped position, or one without a current ad, reports DESTROYED.
    /// </summary>
    public AdsStates GetState(AdsPosition pos)
    {
        AdsStates _state = AdsStates.DESTROYED;
        IAd _ad = GetAdsFromPos(pos);
        if (_ad != null)
            _state = _ad.GetState();

        return _state;
    }

    /// <summary>
    /// Retires the position's current ad through UnRegistAd, which also promotes a spare.
    /// </summary>
    private void Destroy(AdsPosition pos)
    {
        Debug.Log(this.ToString() + " Destroy()" + pos);
        AdsInstance _instanceId = GetAdsInstance(pos);
        UnRegistAd(_instanceId);
    }

    /// <summary>
    /// Public entry that rotates an instance to a spare only once its current ad is CLOSED or
    /// DESTROYED. Live ads are left alone.
    /// </summary>
    public void SwitchAd(AdsInstance instId)
    {
        IAd ad;
        if (ads.TryGetValue(instId, out ad))
        {
            if (ad.GetState() == AdsStates.CLOSED || ad.GetState() == AdsStates.DESTROYED)
            {
                UnRegistAd(instId);
            }
        }
    }

    /// <summary>
    /// Opens a timed "req_interstitial" analytics event, shows a loading view and shows the
    /// interstitial. The user action runs once, from whichever of the three paths below fires
    /// first.
    /// </summary>
    public void ShowInterstitial(AdsPosition pos, string adinfo, System.Action action = null)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("ad_info", adinfo);
        Sway.trackTimedEventBegin("req_interstitial", param);
        // Declared before the lambdas so the loading-view callback can unsubscribe the handler
        // assigned further down.
        EventHandler onForegrounded = null;

        // handling ads callback error
        bool bRunAction = false;
        // bRunAction is captured by every lambda here, so the action runs at most once even if
        // several paths fire. The loading-view callback hides the ad, unsubscribes, and closes the
        // event as NOADS.
        GameDirector.Instance.ShowLoadingView( false, 5f, (a, b) => 
         {
             GameDirector.Instance.HideLoadingView();
             GameDirector.Instance.Resume();
             Instance.Hide(pos);
             GameDirector.Instance.AppForegrounded -= onForegrounded;
             if (action != null && !bRunAction)
             {
                 action();
                 bRunAction = true;
             }

             Dictionary<string, string> p = EventLog.GetDefaultParam();
             p.Add("result", AdsResult.NOADS.ToString());
             Sway.trackTimedEventEnd("req_interstitial", p);
         });

        // if network is not avaliable, stop here
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Offline, the user is told right away, the action still runs, and no ad is requested.
            GameDirector.Instance.HideLoadingView();
            GameDirector.Instance.Resume();
            RaldaNo.Util.Toast.Show("No Ads now. Try again later.");
            if (action != null && !bRunAction)
            {
                action();
                bRunAction = true;
            }
            return;
        }
        
        // Present the interstitial
        onForegrounded = (object sender, EventArgs e) =>
        {
            // The handler unsubscribes itself first, so a later foregrounding does not run this
            // path again. It then closes the event as COMPLETE.
            GameDirector.Instance.AppForegrounded -= onForegrounded;
            GameDirector.Instance.HideLoadingView();
            GameDirector.Instance.Resume();
            
            if (action != null && !bRunAction)
            {
                action();
                bRunAction = true;
            }

            Dictionary<string, string> p = EventLog.GetDefaultParam();
            p.Add("result", AdsResult.COMPLETE.ToString());
            Sway.trackTimedEventEnd("req_interstitial", p);
        };
        // Subscribed before the ad is shown, so a foreground event raised when the interstitial
        // closes is not missed.
        GameDirector.Instance.AppForegrounded += onForegrounded;

        // Goes through Show(pos, null) and then Show(pos), which also prepares a spare
        // interstitial.
        ShowInterstitial(pos);
    }



    /// <summary>
    /// Shows a rewarded video and grants the action on COMPLETE. With isEnableRewardAnyway true, it
    /// also grants it on cancel, failure, timeout or no network. bRunAction keeps the grant to a
    /// single run.
    /// </summary>
    public void ShowRewardVideo(AdsPosition pos, string adinfo, System.Action action = null, bool isEnableRewardAnyway = false )
    {
        // handling ads callback error
        bool bRunAction = false;
        // The loading-view callback, given 10 seconds here, hides the ad. It grants the reward
        // only when isEnableRewardAnyway is set.
        GameDirector.Instance.ShowLoadingView(true, 10f, (a, b) =>
        {
            GameDirector.Instance.HideLoadingView();
            GameDirector.Instance.Resume();

            Instance.Hide(pos);

            if (isEnableRewardAnyway)
            {
                if (action != null && !bRunAction)
                {
                    action();
                    bRunAction = true;
                }
            }
        });

        // if network is not avaliable, stop here
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Offline, no ad is requested, and the reward is given only when isEnableRewardAnyway
            // is set.
            GameDirector.Instance.HideLoadingView();
            GameDirector.Instance.Resume();
            RaldaNo.Util.Toast.Show("No Ads now. Try again later.");
            if (isEnableRewardAnyway)
            {
                if (action != null && !bRunAction)
                {
                    action();
                    bRunAction = true;
                }
            }
            return;
        }

        // If no ad is found, Show invokes this callback at once with FAILTOLOAD, so the final
        // branch handles it.
        Instance.Show(pos, (reward, state) => {

            GameDirector.Instance.HideLoadingView();
            GameDirector.Instance.Resume();

            // Only COMPLETE always grants the reward. CANCEL also logs a "cancel_ad" event with
            // adinfo, and any other result shows the no-ads toast.
            if (state == AdsResult.COMPLETE)
            {
                if (action != null && !bRunAction)
                {
                    action();
                    bRunAction = true;
                }
            }
            else if (state == AdsResult.CANCEL)
            {
                RaldaNo.Util.Toast.Show("Ads cancelled");
                if (isEnableRewardAnyway)
                {
                    if (action != null && !bRunAction)
                    {
                        action();
                        bRunAction = true;
                    }
                }
                Dictionary <string, string> log = EventLog.GetDefaultParam();
                log.Add("ad_info", adinfo);
                Sway.trackEvent("cancel_ad", log);
            }
            else
            {
                RaldaNo.Util.Toast.Show("No Ads now. Try again later.");
                if (isEnableRewardAnyway)
                {
                    if (action != null && !bRunAction)
                    {
                        action();
                        bRunAction = true;
                    }
                }
            }

       });

    }
}
