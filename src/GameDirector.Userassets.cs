/*
 * Keeps the player's saved progress and coin wallet in one UserData record. Most fields sit behind
 * a property whose setter writes the record through ClientCrypto and then raises AssetChanged. The
 * record is null until the _Loading coroutine or the static Load(obj) fills it; members that check
 * isLoaded return fixed defaults before then, and the rest read data directly. Coins are never
 * stored as a balance: each source keeps its own running total, and CoinRemained adds them and
 * subtracts CoinConsumed, so spending raises CoinConsumed. Most reward methods credit one total
 * and then send an analytics event built on EventLog.GetDefaultParam.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserAssets : MonoBehaviour
{
	public Sprite countryFlag;

	/// <summary>
	/// Skip is offered once MaxStage reaches this value; at exactly 20, GetSkipCoin costs 2 and
	/// GetSkipStage gives 10.
	/// </summary>
	public const int BOUND_FOR_SKIP = 20;
	private const int REWARD_FACEBOOK = 50;
	private const int REWARD_STAR = 50;
	public int _SpeedUpRemainedSeconds;
	/// <summary>
	/// Wall-clock second of the last decrement in MinusSpeedUpSeconds. It starts at 0 and is not
	/// saved, so the first call after launch decrements whenever time remains.
	/// </summary>
	private long _lastMinusSpeedUpEPOCH;

    /// <summary>
    /// Passed as kind to ConsumeCoin; only CONSUME_BY_SKILL sends the use_skill event, and any
    /// other value just deducts.
    /// </summary>
    public const int CONSUME_BY_SKILL = 0;
    public const int CONSUME_BY_ROULETTEBALL = 1;

    /// <summary>
    /// Stays "xx" until the country lookup in Awake succeeds.
    /// </summary>
    public string countryCode = "xx";
    /// <summary>
    /// Copied into the from_in field of the event sent when isGetRewardFacebook is set to true.
    /// </summary>
    public string EventLogRewardFacebookFromIn = string.Empty;
    public string EventLogReviewStarFromIn = string.Empty;
    /// <summary>
    /// Start conditions for the next run, set by InitStartCondition, StartContinue,
    /// ConsumeCoinForSkip and ConsumeCoinForRelay. They are component fields, not UserData fields,
    /// so they are not saved.
    /// </summary>
    public bool StartNew = true;

    public bool StartSkip = false;
    public int StartStage = 1;
    public int StartBalls = 1;
    /// <summary>
    /// Static and writable rather than const, so the all-clear rewards can be changed at run time;
    /// EarnClearAllCoin picks one by GameMode.
    /// </summary>
    public static int COIN_EARN_ALLCLEAR = 10;
    public static int COIN_EARN_ALLCLEAR_STAGE = 10;
    public static int COIN_EARN_ALLCLEAR_99BALLS = 10;
    public static int COIN_EARN_ALLCLEAR_BRICKART = 10;
    public static int COIN_EARN_ALLCLEAR_CHALLENGE = 10;

    /// <summary>
    /// The whole saved record, written and read as one object by ClientCrypto. The wrapping getters
    /// also replace a null collection with an empty one, so a loaded record whose list or
    /// dictionary comes back null still works. Initializers such as 5 hearts and the true first-run
    /// flags apply to a record created by Load().
    /// </summary>
    [Serializable]
	public class UserData
	{
		public long _lastSavedEpoch;
        public int _gameCount;

        public int _MaxStage;
		public int _currentStage;

		/// <summary>
		/// CoinRemained adds every _CoinFrom* total and subtracts _CoinConsumed; none of them is a
		/// balance on its own.
		/// </summary>
		public long _CoinFromGame;
		public long _CoinFromStore;
		public long _CoinConsumed;
		public long _CoinFromAdmin;
		public long _CoinFromAds;
		public long _CoinFromGift;
		public long _CoinFromETC;
		public long _CoinFromBrickAds;

		/// <summary>
		/// Epoch seconds from GetNowEpochSeconds. _lastGiftRecords is 0 on a fresh record, so the
		/// first gift is ready at once.
		/// </summary>
		public int _lastEnergyRecords;
		public int _lastGiftRecords;

		public bool _isGetRewardFacebook;
        public bool _isShowStarPopup;
        public bool _isShowFacebookPopup;

        public bool _isSoundOff;
		public bool _isMusicOff;

		public int _selectedBallId;
		public int _selectedCharId;

		public bool _isGetRewardFirstGachaBall;
		public bool _isGetFirstVideoAdsMainBottom;
		public bool _isGetFirstVideoAdsMainGift;
		public bool _isGetFirstVideoAdsGameEnd;

        public bool _isNoAds;

		public int _Score99Balls;
		public int _BrickArtMaxStageIndex;
		public int _ChallengeMaxStageIndex;
		public int _StageMaxStageIndex;
		public int _RemainStar;
		public int _RewardedStarMax;
		public int _SpeedUpRemainedSeconds;
        public int _gameCountPVP;
        public int _rank_w;
        public int _rank_pvp;
        public int _pvp_wins;
        public string _avatarURL;
        protected Version ver = new Version("1.0");
		public string _user_id = string.Empty;

		public int _heart = 5;

		public bool _isFirstVideoAds = true;
		public bool _isTutorial = true;
		public bool _isFirstRun = true;

		public List<int> _ownedBallId = new List<int>();
		public List<int> _newBallId = new List<int>();
		public List<int> _ownedCharId = new List<int>(); 
		public List<int> _newCharId = new List<int>(); 

		public Dictionary<int, int> _BrickArtScore = new Dictionary<int, int>();
		public Dictionary<int, int> _ChallengeScore = new Dictionary<int, int>();
		public Dictionary<int, int> _StageStar = new Dictionary<int, int>(); 
	}

	/// <summary>
	/// Null until a Load path assigns it; setters and most getters dereference it without a check.
	/// </summary>
	public UserData data { get; set; }

	/// <summary>
	/// Registers the resource loaders for flags, then starts the country lookup. countryCode and
	/// countryFlag are assigned only inside the success callbacks, so they keep "xx" and null when
	/// either step fails.
	/// </summary>
	void Awake()
	{
		RaldaNo.Util.CountryFlag.localLoader = 
			(string countryCode) => {
			return Resources.Load<Sprite>(string.Format("images/countryflags/{0}", countryCode));
		};

		RaldaNo.Util.CountryFlag.localLoaderUnknown =
			() => {
				return Resources.Load<Sprite>("images/ingame/flag_default");
			};

		RaldaNo.Util.CountryFlag.GetCountryCode(
          GameDirector.Instance,
          (code, isSuccess) => {
              if (isSuccess) {
                  this.countryCode = code;
                  RaldaNo.Util.CountryFlag.GetCountryFlagByCode(
                      GameDirector.Instance,
                      code,
                      (flagsprite, isFlagSuccess) => {
                          if (isFlagSuccess) {
                              this.countryFlag = flagsprite;
                          }
                      }
                      );
              }
          }
           );
	}

	public bool isLoaded { get; private set; }

	/// <summary>
	/// Before loading, the handler is added to LoadingFinished and stays subscribed, so it runs
	/// again if a load path fires again. After loading, it runs at once on the caller's stack.
	/// </summary>
	public void RunAfterLoad(EventHandler handlerAfterLoading)
	{
		if (isLoaded) {
			handlerAfterLoading(this, EventArgs.Empty);
			return;
		}

		LoadingFinished += handlerAfterLoading;
	}

	IEnumerator _Loading()
	{
		// Waits one frame, then loads synchronously.
		yield return null;

		data = Load();

		// isLoaded is set before listeners are notified. RunAfterLoad calls made during this
		// notification run at once.
		isLoaded = true;
		OnLoadingFinished(EventArgs.Empty);
	}

	public event EventHandler LoadingFinished;

	public virtual void OnLoadingFinished(EventArgs e)
	{
		if (LoadingFinished != null) LoadingFinished(this, e);
	}

    /// <summary>
    /// Compares the stored user id with this device's id and logs login or login_fail. In both
    /// branches the tracker gets the id stored before the call, and then the stored id is replaced
    /// by the device id, which saves. A second call on the same device therefore returns true. A
    /// fresh record already holds the device id; see Load().
    /// </summary>
    public bool Login()
    {
        string userid = SystemInfo.deviceUniqueIdentifier;
        Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

        eventdata.Add("kind", "client_auto");

        if (UserId.Equals(userid))
        {
            Sway.trackEvent("login", eventdata);
            Sway.setUserID(UserId);
            UserId = userid;
            return true;
        }
        else
        {
            eventdata.Add("reason", "userid_mismatch");
            Sway.trackEvent("login_fail", eventdata);
            Sway.setUserID(UserId);
            UserId = userid;
            return false;
        }
    }

	public bool IsSkipStageAvailable()
	{
		return MaxStage >= BOUND_FOR_SKIP;
	}

	/// <summary>
	/// Counts ties as records: with MaxStage 12, stages 12 and 13 return true and stage 11 returns
	/// false.
	/// </summary>
	public bool IsNewRecord(int stage)
	{
        return MaxStage <= stage;
	}

	public bool IsNewRecord()
	{
		return MaxStage <= CurrentStage;
	}

	#region Property

	public int MaxStage {
		get
        {
			return data._MaxStage;
		}
		// Only ever raises the value; a lower or equal value is ignored and nothing is saved. The
		// leaderboard report runs after authentication and reads data._MaxStage when the callback
		// fires, so it sends the maximum as it stands at that moment.
		private set
        {
			if (data._MaxStage < value)
            {
				data._MaxStage = value;

				// ReportScore
				RaldaNo.Auth.Auth.Authenticate((isSuccess) => {
					if (isSuccess == false) {
						return;
					}
					RaldaNo.Auth.Auth.ReportScore(
						data._MaxStage,
						"LEADERBOARD_ID_PLACEHOLDER",
						null);
				},
					true);

				OnAssetChanged(EventArgs.Empty);
			}
		}
	}

	public int CurrentStage {
		get
        {
			return data._currentStage;
		}
		// Saves only when the value beats MaxStage, through the MaxStage setter. A lower stage is
		// written to data and reaches storage with the next change that saves.
		set
        {
			data._currentStage = value;

			if (value > MaxStage)
            {
				MaxStage = value;
			}
		}
	}

	/// <summary>
	/// Returns 0 before loading instead of reading null data. Example: game 30 plus admin 1000,
	/// other sources 0, consumed 200, gives 830.
	/// </summary>
	public long CoinRemained {
		get
        {
			if (isLoaded == false) {
				return 0;
			}

			return CoinFromGame + CoinFromStore + CoinFromAds + CoinFromAdmin + CoinFromGift + CoinFromETC + CoinFromBrickAds - CoinConsumed;
		}
		private set { }
	}

	/// <summary>
	/// Each coin setter writes its total and saves. Callers use +=, so the getter reads the old
	/// total first.
	/// </summary>
	public long CoinFromGame {
		get
        {
			return data._CoinFromGame;
		}
		protected set
        {
			data._CoinFromGame = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}
	public long CoinFromStore {
		get
        {
			return data._CoinFromStore;
		}
		protected set
        {
			data._CoinFromStore = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}
	public long CoinConsumed {
		get
        {
			return data._CoinConsumed;
		}
		protected set
        {
			data._CoinConsumed = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}
	public long CoinFromAdmin {
		get
        {
			return data._CoinFromAdmin;
		}
		protected set
        {
			data._CoinFromAdmin = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}
	public long CoinFromAds {
		get
        {
			return data._CoinFromAds;
		}
		protected set
        {
			data._CoinFromAds = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}
	public long CoinFromGift {
		get
        {
			return data._CoinFromGift;
		}
		protected set
        {
			data._CoinFromGift = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}
	public long CoinFromETC {
		get
        {
			return data._CoinFromETC;
		}
		protected set
        {
			data._CoinFromETC = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public long CoinFromBrickAds {
		get
        {
			return data._CoinFromBrickAds;
		}
		protected set
        {
			data._CoinFromBrickAds = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public int LastEnergyRecords {
		get
        {
			return data._lastEnergyRecords;
		}
		protected set
        {
			data._lastEnergyRecords = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}
		
	public int HeartRemained {
		get
        {
			return data._heart;
		}
		protected set
        {
			data._heart = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public bool isTutorial {
		get
        {
			return data._isTutorial;
		}
		set
        {
			data._isTutorial = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public bool isFirstVideoAds {
		get
        {
			return data._isFirstVideoAds;
		}
		set
        {
			data._isFirstVideoAds = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public bool isFirstRun {
		get
        {
			return data._isFirstRun;
		}
		set
        {
			data._isFirstRun = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public int gameCount {
		get {
			return data._gameCount;
		}
		set {
			data._gameCount = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public int gameCountPVP {
		get {
			return data._gameCountPVP;
		}
		set {
			data._gameCountPVP = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public int rank_pvp {
		get {
			return data._rank_pvp;
		}
		set {
			data._rank_pvp = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public int rank_w {
		get {
			return data._rank_w;
		}
		set {
			data._rank_w = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public int pvp_wins {
		get {
			return data._pvp_wins;
		}
		set {
			data._pvp_wins = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public string avatarURL{
		get {
			return data._avatarURL;
		}
		set {
			data._avatarURL = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Stores this week's rank so a later GetRankGapPrevWeeklyClassic can compare against it.
	/// </summary>
	public void SaveRankClassic(int weekly)
	{
		rank_w = weekly;
	}

	public void SaveRankPVP(int weekly)
	{
		rank_pvp = weekly;
	}

	/// <summary>
	/// Returns the previous rank minus the current one, so moving from rank 10 to 7 gives 3, and a
	/// positive value means a better rank. Returns 0 while no rank is stored.
	/// </summary>
	public int GetRankGapPrevWeeklyClassic(int rankNow)
	{
		if (rank_w == 0){
			return 0;
		}
		return rank_w - rankNow;
	}

	/// <summary>
	/// Same rule as the classic gap, using rank_pvp.
	/// </summary>
	public int GetRankGapPrevWeeklyPVP(int rankNow)
	{
		if (rank_pvp == 0){
			return 0;
		}
		return rank_pvp - rankNow;
	}



	#endregion Property

	#region BALLS

	public int selectedCharId {
		get {
			return data._selectedCharId;
		}
		protected set {
			data._selectedCharId = value;
			// usechar event
			OnSelectedCharChanged(EventArgs.Empty);
			OnAssetChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Returns false without firing events when the id is not owned or is already selected.
	/// </summary>
	public bool SelectCharId(int id)
	{
		if (IsOwnedChar(id) == true && selectedCharId != id) {
			selectedCharId = id;
			return true;
		}
		return false;
	}

	public List<int> ownedCharId {
		get {
			if (data._ownedCharId == null) {
				data._ownedCharId = new List<int>();
			}
			return data._ownedCharId;
		}
		protected set {
			data._ownedCharId = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Linear scan. Id 0 counts as owned even when it is not in the list, so it can always be
	/// selected.
	/// </summary>
	public bool IsOwnedChar(int id)
	{
		foreach (int ownedId in ownedCharId) {
			if (ownedId == id) {
				return true;
			}
		}
		return id == 0;
	}

	/// <summary>
	/// An id that is already owned does nothing here. That includes id 0, which this method never
	/// puts in the list.
	/// </summary>
	public void AddCharId(int id)
	{
		if (IsOwnedChar(id) == false) {
			ownedCharId.Add(id);
			OnSelectedCharChanged(EventArgs.Empty); // "light" 추가 발생 시 Character의 버튼에서 "received" 표시가 안되기 때문에, UI 갱신을 시켜주어야함.
			OnAssetChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Refuses to remove the selected id, so the current selection keeps its entry. Saves even when
	/// the id was absent and Remove returns false.
	/// </summary>
	public bool RemoveCharId(int id)
	{
		if (selectedCharId == id) {
			return false;
		}
		bool ret = ownedCharId.Remove(id);
		OnAssetChanged(EventArgs.Empty);
		return ret;
	}

	public int selectedBallId {
		get {
			return data._selectedBallId;
		}
		protected set {
			data._selectedBallId = value;
			// useball event
			OnSelectedBallChanged(EventArgs.Empty);
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public bool SelectBallId(int id)
	{
		if (IsOwnedBall(id) == true && selectedBallId != id) {
			selectedBallId = id;
			return true;
		}
		return false;
	}

	/// <summary>
	/// True while any acquired ball is still marked new; LetOldBall clears the marks one at a time.
	/// </summary>
	public bool isNewBall
	{
		get
		{
			return newBallId.Count > 0;
		}
		protected set { }
	}

    public List<int> newBallId
	{
		get
		{
			if (data._newBallId == null)
			{
				data._newBallId = new List<int>();
			}

			return data._newBallId;
		}
		protected set
		{
			data._newBallId = value;

			OnAssetChanged(EventArgs.Empty);
		}
	}

	public bool IsNewBall(int ballId)
	{
		return newBallId.IndexOf(ballId) >= 0;
	}

	/// <summary>
	/// Saves only when an entry was actually removed.
	/// </summary>
	public void LetOldBall(int ballId)
	{
		if (newBallId.Remove(ballId) == true)
		{
			OnAssetChanged(EventArgs.Empty);
		}
	}

    public List<int> ownedBallId {
		get {
			if (data._ownedBallId == null) {
				data._ownedBallId = new List<int>();
			}
			return data._ownedBallId;
		}
		protected set {
			data._ownedBallId = value;

			OnAssetChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// As with characters, id 0 counts as owned without a list entry.
	/// </summary>
	public bool IsOwnedBall(int id)
	{
		foreach (int ownedId in ownedBallId) {
			if (ownedId == id) {
				return true;
			}
		}
        
		return id == 0;
	}

	/// <summary>
	/// Always marks the id as new, even when it is already owned. The remove-then-add moves it to
	/// the end of newBallId and keeps a single copy: new [3, 7] with AddBallId(3) gives [7, 3].
	/// Saves once, at the end.
	/// </summary>
	public void AddBallId(int id)
	{
        if (IsOwnedBall(id) == false) {
			ownedBallId.Add(id);
        }
        newBallId.Remove(id);
        newBallId.Add(id);
        OnAssetChanged(EventArgs.Empty);
    }

	/// <summary>
	/// Same rules as RemoveCharId.
	/// </summary>
	public bool RemoveBallId(int id)
	{
		if (selectedBallId == id) {
			return false;
		}
		bool ret = ownedBallId.Remove(id);
		OnAssetChanged(EventArgs.Empty);
		return ret;
	}

	#endregion BALLS

	/// <summary>
	/// Reads true before loading, so the reward looks already taken. Each assignment of true grants
	/// ball 18, 50 ETC coins and an event, with no check of the previous value. Assigning false
	/// only writes the flag and does not save.
	/// </summary>
	public bool isGetRewardFacebook {
		get {
			if (isLoaded == false) {
				return true;
			}
			return data._isGetRewardFacebook;
		}
		set {
            data._isGetRewardFacebook = value;
			if (data._isGetRewardFacebook) {
				AddBallId(18);
				CoinFromETC += 50;
				Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

				eventdata.Add("reward_type", "facebook");
				eventdata.Add("ball_get", EventLog.GetBallInfo(BallsManager.Instance.GetBallInfoById(18)));
				eventdata.Add("from_in", EventLogRewardFacebookFromIn);

				Sway.trackEvent("reward_else", eventdata);
			}
        }
	}

    /// <summary>
    /// Both popup flags read false before loading.
    /// </summary>
    public bool isShowFacebookPopup
    {
        get
        {
            if (isLoaded == false)
            {
                return false;
            }
            return data._isShowFacebookPopup;
        }
        set
        {
            data._isShowFacebookPopup = value;
            OnAssetChanged(EventArgs.Empty);
        }
    }

	public bool isShowStarPopup {
		get {
			if (isLoaded == false) {
				return false;
			}
			return data._isShowStarPopup;
		}
		set {
			data._isShowStarPopup = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public bool isSoundOff {
		get {
			return data._isSoundOff;
		}
		set {
			data._isSoundOff = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public bool isMusicOff {
		get {
			return data._isMusicOff;
		}
		set {
			data._isMusicOff = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public string UserId {
		get {
			return data._user_id;
		}
		set {
			data._user_id = value;
			OnAssetChanged(EventArgs.Empty);
		}
    }

	public bool isGetRewardFirstGachaBall {
		get {
			return data._isGetRewardFirstGachaBall;
		}
		set {
			data._isGetRewardFirstGachaBall = value;
			OnAssetChanged(EventArgs.Empty);
		}
    }

	public bool isGetFirstVideoAdsMainBottom {
		get {
			return data._isGetFirstVideoAdsMainBottom;
		}
		set {
			data._isGetFirstVideoAdsMainBottom = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public bool isGetFirstVideoAdsMainGift {
		get {
			return data._isGetFirstVideoAdsMainGift;
		}
		set {
			data._isGetFirstVideoAdsMainGift = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public bool isGetFirstVideoAdsGameEnd {
		get {
			return data._isGetFirstVideoAdsGameEnd;
		}
		set {
			data._isGetFirstVideoAdsGameEnd = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

    /// <summary>
    /// Reads false before loading; BuyNoAds sets it to true.
    /// </summary>
    public bool isNoAds
    {
        get
        {
            if(isLoaded == false)
            {
                return false;
            }
            return data._isNoAds;
        }
        set
        {
            data._isNoAds = value;
            OnAssetChanged(EventArgs.Empty);
        }
    }

	/// <summary>
	/// Holds the score before and after one assignment; after can be lower, as in
	/// Exchange99BallsScoreToCoin.
	/// </summary>
	public class Score99BallsChangedArgs : EventArgs
	{
		public int before;
		public int after;
	}

	public int Score99Balls {
		get {
			return data._Score99Balls;
		}
		// Score99BallsChanged fires before the save, and it fires even when the value does not
		// change.
		set {
			Score99BallsChangedArgs e = new Score99BallsChangedArgs();
			e.before = data._Score99Balls;
			e.after = value;

			data._Score99Balls = value;

			OnScore99BallsChanged(e);
			OnAssetChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Next stage to play: one past the best cleared index, held at the last index once that index
	/// is the final file. With no scores the max index is -1, which gives 0.
	/// </summary>
	public int BrickArtChallengeStage {
		get {
			return (BrickArtMaxStageIndex + 1 == ConvertImageToBrick.NUM_OF_FILES) ? BrickArtMaxStageIndex : BrickArtMaxStageIndex + 1;
		}
	}

	/// <summary>
	/// Returns -1 while no score exists, whatever the stored field holds. The setter only raises
	/// the stored value, so with the default 0, a set of 0 does nothing, and the getter reads 0
	/// once any score is added.
	/// </summary>
	public int BrickArtMaxStageIndex {
		get 
		{
			// 없으면 -1
			if (BrickArtScore.Count == 0) {
				return -1;
			}

			return data._BrickArtMaxStageIndex;
		}
		set 
		{
			if (value > data._BrickArtMaxStageIndex)
			{
				data._BrickArtMaxStageIndex = value;
				OnAssetChanged(EventArgs.Empty);
			}
		}
	}

	public Dictionary<int, int> BrickArtScore {
		get {
			if (data._BrickArtScore == null) {
				data._BrickArtScore = new Dictionary<int, int>();
			}
			return data._BrickArtScore;
		}
		protected set {
			data._BrickArtScore = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// -1 means no score for that stage, which keeps a real score of 0 distinct.
	/// </summary>
	public int GetBrickArtScore(int stage)
	{
		int score;
		if (BrickArtScore.TryGetValue(stage, out score) == true) {
			return score;
		}

		return -1;
	}

	/// <summary>
	/// Keeps the best score for each stage: an equal or lower score returns without saving. With
	/// 120 stored, 150 replaces it and 120 is ignored. It does not update BrickArtMaxStageIndex.
	/// </summary>
	public void SetBrickArtScore(int stage, int score)
	{
		int prev;
		if (BrickArtScore.TryGetValue(stage, out prev) == true) {
			if (prev >= score) {
				return;
			}
			BrickArtScore.Remove(stage);
		}

		BrickArtScore.Add(stage, score);
		OnAssetChanged(EventArgs.Empty);
	}

	/// <summary>
	/// Uses the same NUM_OF_FILES bound as brick art.
	/// </summary>
	public int ChallengeChallengeStage {
		get {
			return (ChallengeMaxStageIndex + 1 == ConvertImageToBrick.NUM_OF_FILES) ? ChallengeMaxStageIndex : ChallengeMaxStageIndex + 1;
		}
	}

	/// <summary>
	/// Same pattern with a fixed bound: at StageMaxStageIndex 299 the result stays 299, and -1 (no
	/// stars yet) gives 0.
	/// </summary>
	public int StageChallengeStage {
		get {
			return (StageMaxStageIndex + 1 == 300) ? StageMaxStageIndex : StageMaxStageIndex + 1;
		}
	}

	public int ChallengeMaxStageIndex {
		get 
		{
			// 없으면 -1
			if (ChallengeScore.Count == 0) {
				return -1;
			}

			return data._ChallengeMaxStageIndex;
		}
		set 
		{
			if (value > data._ChallengeMaxStageIndex)
			{
				data._ChallengeMaxStageIndex = value;
				OnAssetChanged(EventArgs.Empty);
			}
		}
	}

	public int StageMaxStageIndex {
		get 
		{
			// 없으면 -1
			if (StageStar.Count == 0) {
				return -1;
			}

			return data._StageMaxStageIndex;
		}
		set 
		{
			if (value > data._StageMaxStageIndex)
			{
				data._StageMaxStageIndex = value;
				OnAssetChanged(EventArgs.Empty);
			}
		}
	}

	public Dictionary<int, int> ChallengeScore {
		get {
			if (data._ChallengeScore == null) {
				data._ChallengeScore = new Dictionary<int, int>();
			}
			return data._ChallengeScore;
		}
		protected set {
			data._ChallengeScore = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	public int GetChallengeScore(int stage)
	{
		int score;
		if (ChallengeScore.TryGetValue(stage, out score) == true) {
			return score;
		}

		return -1;
	}

	public void SetChallengeScore(int stage, int score)
	{
		int prev;
		if (ChallengeScore.TryGetValue(stage, out prev) == true) {
			if (prev >= score) {
				return;
			}
			ChallengeScore.Remove(stage);
		}

		ChallengeScore.Add(stage, score);
		OnAssetChanged(EventArgs.Empty);
	}

	public Dictionary<int, int> StageStar {
		get {
			if (data._StageStar == null) {
				data._StageStar = new Dictionary<int, int>();
			}
			return data._StageStar;
		}
		protected set {
			data._StageStar = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Returns 0 for an unplayed stage, where the score getters return -1.
	/// </summary>
	public int GetStageStar(int stageIndex)
	{
		int star;
		if (StageStar.TryGetValue(stageIndex, out star) == true) {
			return star;
		}

		return 0;
	}

	/// <summary>
	/// Same keep-the-best rule as SetBrickArtScore.
	/// </summary>
	public void SetStageStar(int stageIndex, int star)
	{
		int prev;
		if (StageStar.TryGetValue(stageIndex, out prev) == true) {
			if (prev >= star) {
				return;
			}
			StageStar.Remove(stageIndex);
		}

		StageStar.Add(stageIndex, star);
		OnAssetChanged(EventArgs.Empty);
	}

	/// <summary>
	/// The RewardedStarMax and RemainStar setters do not save. Their values reach storage with the
	/// next change that does, such as the CoinFromGame credit in ExchangeStageStarToCoin.
	/// </summary>
	public int RewardedStarMax {
		get{
			return data._RewardedStarMax;
		}
		set{
			data._RewardedStarMax = value;
		}
	}

	public int RemainStar {
		get {
			return data._RemainStar;
		}
		set {
			data._RemainStar = value;
		}
	}

	/// <summary>
	/// Ignores zero or negative input. Because star is positive, RemainStar can drop below 0 only
	/// through int wraparound, and the clamp then resets it to 0.
	/// </summary>
	public void SaveRewardStar(int star)
	{
		if (star <= 0)
		{
			return;
		}

		RemainStar += star;

		if (RemainStar < 0) {
			RemainStar = 0;
		}
	}

	/// <summary>
	/// Fails without any change on non-positive input or when fewer stars remain than asked. With 5
	/// left, consuming 5 succeeds and leaves 0.
	/// </summary>
	public bool ConsumeRewardStar(int star)
	{
		if (star <= 0 || RemainStar < star) {
			return false;
		}

		RemainStar -= star;

		return true;
	}

	public int SpeedUpRemainedSeconds {
		get {
			return data._SpeedUpRemainedSeconds;
		}
		private set {
			data._SpeedUpRemainedSeconds = value;
			OnAssetChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Resets the timer to 420 seconds and saves.
	/// </summary>
	public void SetSpeedUpSeconds()
	{
		SpeedUpRemainedSeconds = 420;
	}

	/// <summary>
	/// Takes off at most one second per call, and only when at least one wall-clock second has
	/// passed since the last decrement. Calling it every frame therefore counts down about once per
	/// real second, and each decrement saves.
	/// </summary>
	public void MinusSpeedUpSeconds()
	{
		if (SpeedUpRemainedSeconds > 0 && GetNowEpochSeconds() >= _lastMinusSpeedUpEPOCH + 1)
		{
			SpeedUpRemainedSeconds--;
			_lastMinusSpeedUpEPOCH = GetNowEpochSeconds();
		}
	}

	public bool IsExistSpeedUpSeconds()
	{
		return SpeedUpRemainedSeconds > 0;
	}

	public void BuyNoAds()
	{
		isNoAds = true;
	}

	/// <summary>
	/// Does nothing once the star popup flag is set. It does not set that flag itself, so repeated
	/// calls before then pay each time.
	/// </summary>
	public void EarnRewardStar()
	{
		if (isShowStarPopup == true) {
			return;
		}

		CoinFromETC += REWARD_STAR;

		Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

		eventdata.Add("reward_type", "star");
		eventdata.Add("ch_cash1", REWARD_STAR.ToString());
		eventdata.Add("ch_rs6", REWARD_STAR.ToString());

		Sway.trackEvent("reward_else", eventdata);
	}

	public void EarnVideoAdsCoin(int amount, string runFrom = "shop")
	{
		CoinFromAds += amount;

		Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

		eventdata.Add("ch_rs4", amount.ToString());
		eventdata.Add("ch_cash1", amount.ToString());
		eventdata.Add("ad_info", runFrom);

		Sway.trackEvent("reward_ad", eventdata);
	}

	/// <summary>
	/// Spends the stars first and returns false if that fails, so no coins are paid. Example: 10
	/// remaining, 20 rewarded, stars 6 gives RemainStar 4, RewardedStarMax 26, stars_gain 30,
	/// ch_stars -6.
	/// </summary>
	public bool ExchangeStageStarToCoin(int coins, int stars, string runFrom = "star_reward")
	{
		if (GameDirector.Instance.asset.ConsumeRewardStar(stars) == false) {
			return false;
		}

		RewardedStarMax += stars;

		CoinFromGame += coins;

		int StarRemain = GameDirector.Instance.asset.RemainStar; // StarRemain
		int star_coll = GameDirector.Instance.asset.RewardedStarMax; //총 획득 
		int starsgain = StarRemain + star_coll;
		int ch_stars = -stars;

		Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

		eventdata.Add("reward_type", "stage");
		eventdata.Add("stars_gain", starsgain.ToString());
		eventdata.Add("stars", StarRemain.ToString());
		eventdata.Add("ch_stars", ch_stars.ToString());

		eventdata.Add("ch_rs2", coins.ToString());
		eventdata.Add("ch_cash1", coins.ToString());
		eventdata.Add("from_in", runFrom);

		Sway.trackEvent("reward_else", eventdata);

		return true;
	}

	/// <summary>
	/// Lowers Score99Balls by SCORE_BOUND times multiple without first checking the current score.
	/// Example: coins 5 with multiple 3 pays 15.
	/// </summary>
	public void Exchange99BallsScoreToCoin(int coins, int multiple = 1, string runFrom = "99balls")
	{
		int chRs2 = coins * multiple;
		int ChScore1 = -1 * ScoreFor99Balls.SCORE_BOUND * multiple;

		CoinFromGame += chRs2;

		Score99Balls += ChScore1;

		Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

		eventdata.Add("reward_type", "99balls");
		eventdata.Add("ch_score1", ChScore1.ToString());
		eventdata.Add("ch_rs2", chRs2.ToString());
		eventdata.Add("ch_cash1", chRs2.ToString());

		Sway.trackEvent("reward_else", eventdata);
	}

	/// <summary>
	/// reward_type is added only for brickart and challenge; other modes send the event without it.
	/// </summary>
	public void EarnImageModeCoin(int amount)
	{
		CoinFromGame += amount;

		Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

		eventdata.Add("ch_rs2", amount.ToString());
		eventdata.Add("ch_cash1", amount.ToString());

		if (GameDirector.Instance.GameMode == "brickart") {
			eventdata.Add("reward_type", "brickart");
		}
		else if (GameDirector.Instance.GameMode == "challenge") {
			eventdata.Add("reward_type", "challenge");
		}

		Sway.trackEvent("reward_else", eventdata);
	}

	/// <summary>
	/// Grown by EarnClearAllCoin and EarnCoinItem; it is not reset here and not saved.
	/// </summary>
	public int stage_earned_coins { get; set; }
    /// <summary>
    /// Modes without an amount branch, pvp included, earn 0 but still send the event. pvp gets
    /// reward_type allclear_pvp; any other unlisted mode gets none.
    /// </summary>
    public void EarnClearAllCoin()
	{
		int amount = 0;

		if (GameDirector.Instance.GameMode == "classic") {
			amount = COIN_EARN_ALLCLEAR;
		}
		else if (GameDirector.Instance.GameMode == "stage") {
			amount = COIN_EARN_ALLCLEAR_STAGE;
		}
		else if (GameDirector.Instance.GameMode == "99balls") {
			amount = COIN_EARN_ALLCLEAR_99BALLS;
		}
		else if (GameDirector.Instance.GameMode == "brickart") {
			amount = COIN_EARN_ALLCLEAR_BRICKART;
		}
		else if (GameDirector.Instance.GameMode == "challenge") {
			amount = COIN_EARN_ALLCLEAR_CHALLENGE;
		}

		CoinFromGame += amount;
		stage_earned_coins += amount;

		Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

		if (GameDirector.Instance.GameMode == "classic") {
			eventdata.Add("reward_type", "allclear");
		}
		else if (GameDirector.Instance.GameMode == "stage") {
			eventdata.Add("reward_type", "allclear_stage");
		}
		else if (GameDirector.Instance.GameMode == "99balls") {
			eventdata.Add("reward_type", "allclear_99balls");
		}
		else if (GameDirector.Instance.GameMode == "brickart") {
			eventdata.Add("reward_type", "allclear_brickart");
		}
		else if (GameDirector.Instance.GameMode == "challenge") {
			eventdata.Add("reward_type", "allclear_challenge");
		}
		else if (GameDirector.Instance.GameMode == "pvp") {
			eventdata.Add("reward_type", "allclear_pvp");
		}

		eventdata.Add("ch_cash1", amount.ToString());
		eventdata.Add("ch_rs6", amount.ToString());

		Sway.trackEvent("reward_else", eventdata);
	}

	public void EarnCoinItem(int amount)
	{
		CoinFromGame += amount;
        stage_earned_coins += amount;
	}

	public void BuyCoin(int amount)
	{
		CoinFromStore += amount;
	}

	public void AdminCoin(int amount)
	{
		CoinFromAdmin += amount;
	}

	/// <summary>
	/// Zeroes the balance by subtracting it from the admin total. With 830 remaining, CoinFromAdmin
	/// falls by 830, possibly below zero, while the other totals stay as they are.
	/// </summary>
	public void AdminCoinSet0()
	{
		CoinFromAdmin -= CoinRemained;
	}

	/// <summary>
	/// Looks up the price and deducts it only when the balance covers it. For skill use it then
	/// logs context for the mode: stage id and ball count, plus brick state for every mode except
	/// brickart and challenge. An unknown product is logged and returns false; a short balance
	/// returns false with no change.
	/// </summary>
	public bool ConsumeCoin(string product, int kind = CONSUME_BY_SKILL)
	{
		try {
			int price = Shop.Instance.GetCoinShopPrice(product);
			if (CoinRemained >= price) {
				CoinConsumed += price;

				if (kind == CONSUME_BY_SKILL) {
					Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

					eventdata.Add("ch_rs1", price.ToString());
					eventdata.Add("ch_cash1", (-1 * price).ToString());
					eventdata.Add("skill_type", product);

					if (GameDirector.Instance.GameMode == "classic") {
						eventdata.Add("category", "normal");
						eventdata.Add("id", GameDirector.Instance.stage.stage.ToString());
						eventdata.Add("ball_cnt", GameDirector.Instance.stage.countOfBalls.ToString());

						Dictionary<string, string> brickStates = EventLog.GetBrickState();
						foreach (KeyValuePair<string, string> kv in brickStates) {
							eventdata.Add(kv.Key, kv.Value);
						}
					}
					else if (GameDirector.Instance.GameMode == "pvp") {
						eventdata.Add("category", "pvp");
						eventdata.Add("id", GameDirector.Instance.stagepvp.stageid.ToString());
						eventdata.Add("ball_cnt", GameDirector.Instance.stagepvp.countOfBalls.ToString());

						Dictionary<string, string> brickStates = EventLog.GetBrickState();
						foreach (KeyValuePair<string, string> kv in brickStates) {
							eventdata.Add(kv.Key, kv.Value);
						}
					}
					else if (GameDirector.Instance.GameMode == "stage") {
						eventdata.Add("category", "stage");
						eventdata.Add("id", GameDirector.Instance.stagestage.CurrentStageModeStageIndex.ToString());
						eventdata.Add("ball_cnt", GameDirector.Instance.stagestage.countOfBalls.ToString());

						Dictionary<string, string> brickStates = EventLog.GetBrickState();
						foreach (KeyValuePair<string, string> kv in brickStates) {
							eventdata.Add(kv.Key, kv.Value);
						}
					}
					else 
					{
						// brickart and challenge report the image-mode stage index; 99balls
						// overrides it with "0".
						string id = GameDirector.Instance.stage99balls.currentImageModeStageIndex.ToString();

						if (GameDirector.Instance.GameMode == "99balls") {
							eventdata.Add("category", "99balls");
							id = "0";

							Dictionary<string, string> brickStates = EventLog.GetBrickState();
							foreach (KeyValuePair<string, string> kv in brickStates) {
								eventdata.Add(kv.Key, kv.Value);
							}
						}
						else if (GameDirector.Instance.GameMode == "brickart") {
							eventdata.Add("category", "brickart");
						}
						else if (GameDirector.Instance.GameMode == "challenge") {
							eventdata.Add("category", "challenge");
						}

						eventdata.Add("id", id);
						eventdata.Add("ball_cnt", GameDirector.Instance.stage99balls.countOfBalls.ToString());
					}

					Sway.trackEvent("use_skill", eventdata);
				}

				return true;
			}
		}
		catch (Shop.NotExistProductException e) {
			Debug.Log(e.Message);
			return false;
		}

		return false;
	}

	/// <summary>
	/// Same price check as ConsumeCoin, without deducting or logging.
	/// </summary>
	public bool IsConsumeCoinPossible(string product)
	{
		try {
			int price = Shop.Instance.GetCoinShopPrice(product);
			if (CoinRemained >= price) {
				return true;
			}
		}
		catch (Shop.NotExistProductException e) {
			Debug.Log(e.Message);
		}

		return false;
	}

	/// <summary>
	/// Ten percent of MaxStage, truncated: MaxStage 57 costs 5.
	/// </summary>
	public int GetSkipCoin()
	{
		return (int)(MaxStage * 0.1f);
	}

	/// <summary>
	/// MaxStage 57 gives 29; MaxStage 40 gives 20.
	/// </summary>
	public int GetSkipStage()
	{
        return (MaxStage + 1) / 2; // 쭝간 값을 반환  
	}

	/// <summary>
	/// On success the next run starts at GetSkipStage with the same number of balls, and StartSkip
	/// is set. On failure StartStage is left unchanged.
	/// </summary>
	public bool ConsumeCoinForSkip()
	{
		try {
			int price = GetSkipCoin();
			if (CoinRemained >= price) {
				CoinConsumed += price;
				StartStage = GetSkipStage();
				StartBalls = GetSkipStage();
				StartSkip = true;
				return true;
			}
		}
		catch (Shop.NotExistProductException e) {
			Debug.Log(e.Message);
			return false;
		}

		return false;
	}

	public int GetRelayCoin() //진행중인 게임까지 1/2 보관료가 부과 
	{
		// Math.Round rounds halves to even by default: CurrentStage 5 costs 2, 6 costs 3, 7 costs
		// 4.
		return (int)Math.Round(CurrentStage / 2f); // 반올림
	}

	/// <summary>
	/// Continues from CurrentStage with the caller's ball count; StartNew keeps its value.
	/// </summary>
	public bool ConsumeCoinForRelay(int balls)
	{
		try {
			int price = GetRelayCoin();
			if (CoinRemained >= price) {
				CoinConsumed += price;
				StartStage = CurrentStage;
				StartBalls = balls;
				return true;
			}
		}
		catch (Shop.NotExistProductException e) {
			Debug.Log(e.Message);
			return false;
		}

		return false;
	}

	public event EventHandler SelectedBallChanged;

	public virtual void OnSelectedBallChanged(EventArgs e)
	{
		if (SelectedBallChanged != null) SelectedBallChanged(this, e);
	}

	public event EventHandler SelectedCharChanged;

	public virtual void OnSelectedCharChanged(EventArgs e)
	{
		if (SelectedCharChanged != null) SelectedCharChanged(this, e);
	}

	public event EventHandler AssetChanged;

	/// <summary>
	/// Every property setter routes through here, so each change saves before listeners run. A
	/// burst of changes (for example AddBallId followed by a coin credit) saves once per change.
	/// </summary>
	public virtual void OnAssetChanged(EventArgs e)
	{
		Save();
		if (AssetChanged != null) AssetChanged(this, e);
	}

	public event EventHandler Score99BallsChanged;

	public virtual void OnScore99BallsChanged(Score99BallsChangedArgs e)
	{
		if (Score99BallsChanged != null) Score99BallsChanged(this, e);
	}

	public bool CheckAdsShopEnable()
	{
		return true;
	}

	public void InitStartCondition()
	{
        // ContinueMenu.cs 참조
        // 지난 풀이 || 신규 개시 
		StartNew = true;
		StartStage = 1;
		StartBalls = 1;
	}

	/// <summary>
	/// Differs from InitStartCondition only in StartNew.
	/// </summary>
	public void StartContinue()
	{
        // 신규 개시 or 소마 한다. 
		StartNew = false;
		StartStage = 1;
		StartBalls = 1;
	}

	int _lastInterstitialAdsRecord;
	const int INTERSTITIAL_ADS_MIN_SECONDS = 60;
	const int GIFT_MIN_SECONDS = 30 * 60;

	public bool IsReadyToInterstitialAds()
	{
		return true;
	}

	public void RecordInterstitialAds()
	{
		_lastInterstitialAdsRecord = GetNowEpochSeconds();
	}

	/// <summary>
	/// Whole UTC seconds since 1970, truncated and narrowed to int; the gift, energy, interstitial
	/// and speed-up timers all use it.
	/// </summary>
	public static int GetNowEpochSeconds()
	{
        // 1970-01-01 is UnixEpoch
        DateTime jan1st1970 = new DateTime(1970, 1, 1);
		return (int)(DateTime.UtcNow - jan1st1970).TotalSeconds;
	}

	/// <summary>
	/// Strictly more than GIFT_MIN_SECONDS (1800) must pass, so exactly 1800 seconds after the last
	/// gift is not yet ready.
	/// </summary>
	public bool IsReadyToGetGift()
	{
		if (isLoaded == false) {
			return false;
		}
		int now = GetNowEpochSeconds();
		return now - data._lastGiftRecords > GIFT_MIN_SECONDS;
	}

	/// <summary>
	/// Whole minutes left: 1000 seconds elapsed leaves 800 seconds, giving 13. Once the gift is
	/// ready the result turns negative; 2000 elapsed gives -3. This needs data loaded.
	/// </summary>
	public int GetGiftRemainMin()
	{
		int ret = GIFT_MIN_SECONDS - (GetNowEpochSeconds() - data._lastGiftRecords);
		ret /= 60;
		return ret;
	}

	/// <summary>
	/// Seconds part of the same remainder: 800 gives 20, and -200 gives -20 because integer
	/// division truncates toward zero.
	/// </summary>
	public int GetGiftRemainSec()
	{
		int ret = GIFT_MIN_SECONDS - (GetNowEpochSeconds() - data._lastGiftRecords);
		ret -= ret / 60 * 60;
		return ret;
	}

	public int GetGiftRemainTotalSeconds()
	{
		if (isLoaded == false) {
			return 0;
		}

		int ret = GIFT_MIN_SECONDS - (GetNowEpochSeconds() - data._lastGiftRecords);
		return ret;
	}

	/// <summary>
	/// The timestamp is written before the coin credit, so the save triggered by CoinFromGift
	/// includes it.
	/// </summary>
	public void EarnGiftCoins(int coins, string runFrom = "main")
	{
		data._lastGiftRecords = GetNowEpochSeconds();
		
		CoinFromGift += coins;
		Dictionary<string, string> eventdata = EventLog.GetDefaultParam();

		eventdata.Add("ch_rs3", coins.ToString());
		eventdata.Add("ch_cash1", coins.ToString());
		eventdata.Add("ad_info", runFrom);

		Sway.trackEvent("reward_ad", eventdata);
	}

	public void EarnEnergy()
	{
		LastEnergyRecords = GetNowEpochSeconds();
	}

	/// <summary>
	/// No upper bound is applied, and a negative amount lowers the count.
	/// </summary>
	public void SaveEnergy(int amount)
	{
		HeartRemained += amount;
	}

	/// <summary>
	/// Returns false before loading, when there is no record to write.
	/// </summary>
	public bool Save()
	{
		if (data != null) {
			SaveAsync();
			return true;
		}
		return false;
	}

	public void SaveAsync()
	{
		SaveThread();
	}

	/// <summary>
	/// Runs on the calling thread, reading the same UserData instance the main thread mutates.
	/// The saved epoch is stamped just before the write.
	/// </summary>
	void SaveThread()
	{
		data._lastSavedEpoch = GetNowEpochSeconds();
		ClientCrypto.Save(data);
	}

	/// <summary>
	/// Same sequence as _Loading but synchronous. Handlers queued by RunAfterLoad fire after
	/// isLoaded turns true, so they see the loaded values.
	/// </summary>
	public static void Load(UserAssets obj)
	{
		obj.data = Load();

		obj.isLoaded = true;
		obj.OnLoadingFinished(EventArgs.Empty);
	}

	/// <summary>
	/// A missing record yields a fresh one bound to this device's id with 1000 admin coins, so the
	/// first Login matches and CoinRemained starts at 1000.
	/// </summary>
	public static UserData Load()
	{
		UserData ret = ClientCrypto.Load<UserData>();
		if (ret == null) {
			ret = new UserData();
            ret._user_id = SystemInfo.deviceUniqueIdentifier;
            ret._CoinFromAdmin = 1000;          
        }
		return ret;
	}
}
