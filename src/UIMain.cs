/*
 * Drives the main menu canvas: it localizes labels, caches child UI nodes, mirrors coin, heart,
 * gift, skip and ball state from GameDirector.Instance.asset into texts and button states, and
 * routes each button click to a dialog, a reward-video flow or a scene load. Awake caches the
 * label nodes, sets their localized text and registers the ball and foreground handlers. Start
 * caches the remaining nodes, paints the current asset values and registers the asset, dialog and
 * sign-in handlers, and OnDestroy removes both sets again. Update refreshes timers and
 * availability about once a second. Game modes are chosen by writing
 * GameDirector.Instance.GameMode, and for map modes StartStage, before LoadScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class UIMain : MonoBehaviour
{
	/// <summary>
	/// Speech-bubble text next to the Facebook button; Start fills it with a localized string and
	/// shrinks it for Japanese.
	/// </summary>
	public Text FBBubble;

	/// <summary>
	/// Child nodes cached by Start through transform.Find; a node missing from the hierarchy leaves
	/// its field null, and only some uses below check for that.
	/// </summary>
	private Transform _TextCoin;
	private Transform _TextHeart;
	private Transform _TextHeartTimeRemain;
	private Transform _ButtonHeartPlus;
	private Transform _TextCoinNeedSkip;
	private Transform _TextStageToSkip;
	private Transform _TextGiftTimeRemain;
	private Transform _ImageLockSkip;
	private Transform _ButtonGift;
	private Transform _ButtonStart;
	private Transform _ButtonSkipStart;
	private Transform _ButtonRank;
	private Transform _ButtonGoogle;
	private Transform _ButtonAchivement;
	private Transform _ButtonShop;
	private Transform _ButtonCredit;
	private Transform _ButtonSnsStar;
	private Transform _ButtonBalls;
	private Transform _ButtonAd;
	private Transform _ButtonNoAds;

	/// <summary>
	/// Label nodes cached by Awake so Start can already read _TextImageTitle when it adjusts the
	/// Japanese font size.
	/// </summary>
	private Transform _TextImageTitle;
	private Transform _TextButtonStart;
	private Transform _TextButtonStageStart;
	private Transform _TextButtonPvpStart;
	private Transform _TextButtonBallsStart;
	private Transform _TextButtonChallengeStart;
	private Transform _TextButtonNoAds;

	/// <summary>
	/// Starts at 1.0 so the first Update whose deltaTime is above zero runs the periodic checks at
	/// once instead of waiting a second.
	/// </summary>
	private float accumulativeTime = 1.0f;
	
	/// <summary>
	/// Waits one frame before opening the dialog, so it appears after the Start call that launched
	/// this coroutine has returned.
	/// </summary>
	IEnumerator ShowFacebookPopup()
	{
		yield return null;
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasFacebookLikeDialog", true);
		UIGameFacebookLike dlg = obj.GetComponent<UIGameFacebookLike>();
		// OnFacebookReward removes this subscription again when the dialog raises GetReward.
		dlg.GetReward += OnFacebookReward;
	}
	
	IEnumerator ShowStarPopup()
	{
		yield return null;
		// Tags the star review as coming from the stage popup before the dialog opens, so the
		// dialog can read where it was opened from.
		GameDirector.Instance.asset.EventLogReviewStarFromIn = "popup_stage";
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasStarDialog", true);		
	}

	void Start()
	{
		// Hides the settings canvas if one is found anywhere in the scene; Find returns null when
		// none is active, hence the check.
		GameObject SettingChange = GameObject.Find("CanvasSettingChange");
        if(SettingChange != null)
            SettingChange.SetActive(false);

		// init FB bubble text
		this.FBBubble.text = RaldaNo.Lang.MText.GetStr("facebook_main_des");
		// jp fontsize
		if(RaldaNo.Lang.MText.GetLangCode() == "jp")
		{
			// Japanese text gets a smaller bubble font and a title at 70 percent of its size, for
			// example 50 becomes (int)35.0 = 35.
			this.FBBubble.fontSize = 22;
			int fontSize = ((GameObject)this._TextImageTitle.gameObject).GetComponent<Text>().fontSize;
			((GameObject)this._TextImageTitle.gameObject).GetComponent<Text>().fontSize = (int)(fontSize * 0.7f);
		}


		

		// These lookups must run before AssetUpdated and CheckButtonAvailable below, which write
		// into the cached nodes.
		_TextCoin = transform.Find("TextCoin");
		_TextHeart = transform.Find("TextHeart");
		_TextHeartTimeRemain = transform.Find("TextHeartTimeRemain");
		_ButtonHeartPlus = transform.Find("ButtonHeartPlus");
		_TextCoinNeedSkip = transform.Find("ButtonSkipStart/TextCoinNeedSkip");
		_TextStageToSkip = transform.Find("ButtonSkipStart/TextStageToSkip");
		
		_ImageLockSkip = transform.Find("ImageLockSkip");
		_TextGiftTimeRemain = transform.Find("TextGiftTimeRemain");
		_ButtonGift = transform.Find("ButtonGift");
		_ButtonStart = transform.Find("ButtonStart");
		_ButtonSkipStart = transform.Find("ButtonSkipStart");
		_ButtonRank = transform.Find("ButtonRank");
		_ButtonGoogle = transform.Find("ButtonGoogle");
		_ButtonAchivement = transform.Find("ButtonAchievement");
		_ButtonShop = transform.Find("ButtonShop");
		_ButtonCredit = transform.Find("ButtonCredit");
		_ButtonSnsStar = transform.Find("ButtonSnsStar");
		_ButtonBalls = transform.Find("ButtonBalls");
		_ButtonAd = transform.Find("ButtonAd");
		_ButtonNoAds = transform.Find("ButtonNoAds");

		
		// Paints coin and heart counts once now; later changes arrive through OnAssetChanged.
		AssetUpdated();

		// Registered here and removed in OnDestroy, so the shared GameDirector and NativePlugins
		// instances do not keep calling this object after it is gone.
		GameDirector.Instance.asset.AssetChanged += new System.EventHandler(OnAssetChanged);
		GameDirector.Instance.dialogs.DlgStateChanged += OnDlgStateChanged;
		NativePlugins.Instance.AuthenticateSucceed += new System.EventHandler(OnAuthenticateSucceed);
		
		CheckButtonAvailable();

		// Hides the purchase button when ads have already been removed; OnAssetChanged repeats
		// this check later.
		if(GameDirector.Instance.asset.isNoAds)
		{
			_ButtonNoAds.gameObject.SetActive(false);
		}

		bool bFacebookPopupShow = false;

		// The Facebook popup opens only when it has not been shown, its reward has not been taken
		// and the player has reached at least stage 2.
		if(!GameDirector.Instance.asset.isShowFacebookPopup
		   && !GameDirector.Instance.asset.isGetRewardFacebook && GameDirector.Instance.asset.MaxStage >= 2)
		{
			bFacebookPopupShow = true;
			this.StartCoroutine(ShowFacebookPopup());
		}
		

		if(GameDirector.Instance.asset.gameCount == 0)
		{
		}
	}

	/// <summary>
	/// Shows the plus button only when no hearts are left, and below five hearts shows the refill
	/// countdown as mm:ss, otherwise FULL.
	/// </summary>
	void GetRemainHeart()
	{
		int lefttime = RaldaNo.Customize.Heart.HeartLive.GetInstance().GetRemain();

		if(lefttime < 1)
			_ButtonHeartPlus.gameObject.SetActive(true);
		else
			_ButtonHeartPlus.gameObject.SetActive(false);

		if(lefttime < 5)
		{
			// UpdateAutoFill returns seconds until the next refill; 125 seconds becomes a TimeSpan
			// of 2 minutes 5 seconds and shows as 02:05.
			int sec = RaldaNo.Customize.Heart.HeartLive.GetInstance().UpdateAutoFill();
			System.TimeSpan ts = new System.TimeSpan(0, 0, sec);
			GameDirector.UpdateUIText(_TextHeartTimeRemain, string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds));
		}
		else if(lefttime >= 5)
		{
			GameDirector.UpdateUIText(_TextHeartTimeRemain, "FULL");
		}
		
	}

	/// <summary>
	/// One-shot handler: it unsubscribes itself from the dialog and queues the Facebook reward for
	/// the next app resume.
	/// </summary>
	void OnFacebookReward(System.Object sender, System.EventArgs e)
	{
		UIGameFacebookLike dlg = sender as UIGameFacebookLike;
		dlg.GetReward -= OnFacebookReward;
		GameDirector.Instance.LetFBRewardShowOnNextResume();
	}

	/// <summary>
	/// Runs the gift, Google, new-ball and heart checks at most about once per second; with 0.016
	/// second frames that is roughly every 63 frames.
	/// </summary>
	void Update()
	{
		accumulativeTime += Time.deltaTime;
		if(accumulativeTime > 1.0f)
		{
			// Reset to zero rather than subtracting one, so leftover time past the second is
			// dropped.
			accumulativeTime = 0.0f;
			CheckGiftAvailable();
			CheckGoogleAvailable();
			CheckNewBallGet();
			this.GetRemainHeart();
		}
	}
	
	/// <summary>
	/// Awake runs before Start, so the localized labels are set before the first frame is drawn.
	/// </summary>
	void Awake()
	{
		_TextImageTitle = transform.Find("ImageTitle/TextLang");
		_TextButtonStart = transform.Find("ButtonStart/Text");
		_TextButtonStageStart = transform.Find("ButtonStartStage/Text");
		_TextButtonPvpStart = transform.Find("ButtonStartPvp/Text");
		_TextButtonBallsStart = transform.Find("ButtonStart99Balls/Text");
		_TextButtonChallengeStart = transform.Find("ButtonStartChallenge/Text");
		_TextButtonNoAds = transform.Find("ButtonNoAds/Text");
		
		// init layout strs
		((GameObject)this._TextImageTitle.gameObject).GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("main_title").Replace("UNDEFINED",string.Empty);
		((GameObject)this._TextButtonStart.gameObject).GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("main_button_classic");
		((GameObject)this._TextButtonStageStart.gameObject).GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("main_button_stage");
		((GameObject)this._TextButtonPvpStart.gameObject).GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("main_button_pvp");
		((GameObject)this._TextButtonBallsStart.gameObject).GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("main_button_balls");
		((GameObject)this._TextButtonChallengeStart.gameObject).GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("main_button_challenge");
		((GameObject)this._TextButtonNoAds.gameObject).GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("main_button_noads");
		
		
		// Points the canvas at the scene object named Main Camera; this throws if that object is
		// missing.
		GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("Error. Check internet connection!");
		}

		// The ball icon is refreshed when the selection changes and once asset loading has
		// finished.
		GameDirector.Instance.asset.SelectedBallChanged += OnSelectedBallChanged;
		GameDirector.Instance.asset.RunAfterLoad(new System.EventHandler(OnAssetLoadingFinished));
		GameDirector.Instance.AppForegrounded += GameDirector_Instance_AppForegrounded;
		// Starts the PvP player list load only when a loader exists and it is neither loaded nor
		// already loading; Clean runs first so Load starts from an empty state.
		if(GameDirector.Instance.pvpplayerlistloader != null
		   && !GameDirector.Instance.pvpplayerlistloader.isLoaded
		   && !GameDirector.Instance.pvpplayerlistloader.isLoading)
		{
			GameDirector.Instance.pvpplayerlistloader.Clean();
			GameDirector.Instance.pvpplayerlistloader.Load();
		}
	}

	/// <summary>
	/// On returning to the foreground, resumes the director and hides any loading view left from
	/// before.
	/// </summary>
	void GameDirector_Instance_AppForegrounded (object sender, System.EventArgs e)
	{
		GameDirector.Instance.Resume();
		GameDirector.Instance.HideLoadingView();
	}

	void OnSelectedBallChanged(object sender, System.EventArgs e)
	{
		setBallButtonIcon();
	}

	void OnAssetLoadingFinished(System.Object sender, System.EventArgs e)
	{
		setBallButtonIcon();
	}

	/// <summary>
	/// Removes every handler registered in Awake and Start from the shared instances.
	/// </summary>
	void OnDestroy()
	{
		GameDirector.Instance.asset.LoadingFinished -= OnAssetLoadingFinished;
		GameDirector.Instance.asset.SelectedBallChanged -= OnSelectedBallChanged;
		GameDirector.Instance.asset.AssetChanged -= OnAssetChanged;
		GameDirector.Instance.dialogs.DlgStateChanged -= OnDlgStateChanged;
		NativePlugins.Instance.AuthenticateSucceed -= OnAuthenticateSucceed;
		GameDirector.Instance.AppForegrounded -= GameDirector_Instance_AppForegrounded;
	}

	/// <summary>
	/// Disables every menu button while a dialog is showing; the gift button also needs a ready
	/// gift.
	/// </summary>
	void CheckButtonAvailable()
	{
		_ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();
		_ButtonStart.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonSkipStart.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonRank.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonAchivement.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonShop.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonCredit.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonSnsStar.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonBalls.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonAd.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonNoAds.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		// Skip and gift state depend on asset data, so they are only refreshed once it has loaded.
		if(GameDirector.Instance.asset.isLoaded == true)
		{
			// UpdateSkipUI sets the skip button from skip availability alone, overwriting the
			// dialog-based value set above.
			UpdateSkipUI();
			CheckGiftAvailable();
		}
		// Runs last, so rank and achievement interactability ends up set by connectivity alone,
		// overwriting the dialog-based value.
		CheckGoogleAvailable();
	}

	void OnAssetChanged(System.Object sender, System.EventArgs e)
	{
		AssetUpdated();
		
		if(GameDirector.Instance.asset.isNoAds)
		{
			_ButtonNoAds.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Formats counts with the n0 pattern, which groups thousands by the current culture, e.g.
	/// 12345 shows as 12,345 in English.
	/// </summary>
	void AssetUpdated()
	{
		GameDirector.UpdateUIText(_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString("n0"));
		GameDirector.UpdateUIText(_TextHeart, GameDirector.Instance.asset.HeartRemained.ToString("n0"));
	}

	/// <summary>
	/// A dialog opening or closing rechecks which buttons may be pressed and lets the star/Facebook
	/// button refresh its own state.
	/// </summary>
	void OnDlgStateChanged(System.Object sender, System.EventArgs e)
	{
		CheckButtonAvailable();
		transform.Find("ButtonSnsStar").GetComponent<UIButtonSnsStar>().CheckButtonState();
	}

	void OnAuthenticateSucceed(System.Object sender, System.EventArgs e)
	{
	}

	/// <summary>
	/// Switches the skip button between an unlocked look, showing the coin cost and target stage,
	/// and a locked look with the lock image and a green stage hint.
	/// </summary>
	void UpdateSkipUI()
	{
		if(GameDirector.Instance.asset.IsSkipStageAvailable())
		{
			if(_ImageLockSkip != null)
			{
				_ImageLockSkip.gameObject.SetActive(false);
			}
			// The cost is shown negated as a deduction, e.g. a skip cost of 1500 shows as -1,500.
			GameDirector.UpdateUIText(_TextCoinNeedSkip, (-1 * GameDirector.Instance.asset.GetSkipCoin()).ToString("n0"));
			GameDirector.UpdateUIText(_TextStageToSkip, GameDirector.Instance.asset.GetSkipStage().ToString("n0"));
			if(_ButtonSkipStart != null)
			{
				_ButtonSkipStart.GetComponent<Button>().interactable = true;
			}
			_TextCoinNeedSkip.GetComponent<Text>().fontSize = 40;
			_TextCoinNeedSkip.GetComponent<Text>().color = Color.white;
		}
		else
		{
			if(_ImageLockSkip != null)
			{
				_ImageLockSkip.gameObject.SetActive(true);
			}
			
			GameDirector.UpdateUIText(_TextStageToSkip, string.Empty);
			if(_ButtonSkipStart != null)
			{
				_ButtonSkipStart.GetComponent<Button>().interactable = false;
			}
			// The locked hint is the localized stage label followed by the fixed text " 20".
			GameDirector.UpdateUIText(_TextCoinNeedSkip, RaldaNo.Lang.MText.GetStr("main_button_stage") + " 20");
			_TextCoinNeedSkip.GetComponent<Text>().fontSize = 30;
			_TextCoinNeedSkip.GetComponent<Text>().color = new Color32(50, 150, 50, 255);
		}
	}
	
	/// <summary>
	/// Signs in first when needed and then opens the achievements screen.
	/// </summary>
	public void ClickGoogleGameService()
	{
		UnityEngine.Debug.Log("click google game service");
		GameDirector.Instance.PlaySoundButtonClick();
		if (!RaldaNo.Auth.Auth.IsAuthenticated())
		{
			// Sign in with Google Play Games
			RaldaNo.Auth.Auth.Authenticate((bool bSuccess) => {
				RaldaNo.Auth.Auth.ShowAchievementsUI();
			}, false);
		}else {
			RaldaNo.Auth.Auth.ShowAchievementsUI();
		}
	}
	
	public void ClickHeart()
	{
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasPopupHeartbox", true);
		UIPopupHeartbox popup = obj.GetComponent<UIPopupHeartbox>();
	}
	
	/// <summary>
	/// Classic mode offers a continue dialog when an unfinished game is saved; otherwise a new game
	/// starts at once.
	/// </summary>
	public void ClickGame()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		GameDirector.Instance.GameMode = "classic";
		if(SavedGameManager.IsExistRecentlyUnfinishedGame())
		{
			var dlg = GameDirector.Instance.dialogs.ShowGameDialog<UIPopupContinue>("CanvasContinue", true);
			
			// The dialog's close arguments carry the chosen action: new game, continue, or
			// anything else, which is only logged.
			dlg.Closed += delegate(System.Object sender, UIDialogBase.EventArgsClosed arg) {
				var eventArgs = arg as UIPopupContinue.EventArgsClosedContinue;
				if (eventArgs.action == UIPopupContinue.ACTIONS.ACTION_GAME_CLASSIC_NEW)
				{
					StartGameClassicNew();
				}
				else if (eventArgs.action == UIPopupContinue.ACTIONS.ACTION_GAME_CLASSIC_CONTINUE)
				{
					StartGameClassicContinue();
				}
				else
				{
					UnityEngine.Debug.LogWarningFormat("Not Defined Dialog action received: {0}", eventArgs.action.ToString());
				}
			};
		}
		else
		{
			StartGameClassicNew();
		}
	}
	
	void StartGameClassicNew()
	{
		// Logs the click event before resetting the start state and loading the play scene.
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "start_classic_new");
		Sway.trackEvent("button_click", eventParam);
		
		GameDirector.Instance.asset.InitStartCondition();
		GameDirector.Instance.LoadScene("play");
	}
	
	void StartGameClassicContinue()
	{
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();
		eventParam.Add("button_name", "start_classic_continue");
		Sway.trackEvent("button_click", eventParam);
		
		// StartContinue prepares the saved game for resuming instead of the fresh start set by
		// InitStartCondition.
		GameDirector.Instance.asset.StartContinue();
		GameDirector.Instance.LoadScene("play");
	}

	public void ClickGame99Balls()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		// The start condition is reset before the scene load is requested; the click is logged
		// after it.
		GameDirector.Instance.asset.InitStartCondition();
		GameDirector.Instance.GameMode = "99balls";
		GameDirector.Instance.LoadScene("play99balls");
		
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "start_99balls");
		Sway.trackEvent("button_click", eventParam);
	}
	
	public void ClickGameBrickArt()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		GameDirector.Instance.GameMode = "brickart";
		
		// Brick art and challenge open a map dialog; the scene loads only when that map closes
		// with a selected stage.
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasBrickArtMap", true);
		UIMapBrickArt dlg = obj.GetComponent<UIMapBrickArt>();
		if (dlg != null)
		{
			dlg.Closed += OnBrickArtMapClosedWithStageIndex;
		}
		
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "start_brickart");
		Sway.trackEvent("button_click", eventParam);
	}

	public void ClickGameChallenge()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		GameDirector.Instance.GameMode = "challenge";
		
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasChallengeMap", true);
		// The challenge map is driven by the same UIMapBrickArt component as brick art, with its
		// own close handler.
		UIMapBrickArt dlg = obj.GetComponent<UIMapBrickArt>();
		if (dlg != null)
		{
			dlg.Closed += OnChallengeMapClosedWithStageIndex;
		}
		
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "start_challenge");
		Sway.trackEvent("button_click", eventParam);
	}
	
	public void ClickGameStage()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		GameDirector.Instance.GameMode = "stage";
		
		
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasStageMap", true);
		UIMapStage dlg = obj.GetComponent<UIMapStage>();
		if (dlg != null)
		{
			dlg.Closed += OnStageMapClosedWithStageIndex;
		}
		
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "start_stage");
		Sway.trackEvent("button_click", eventParam);
	}
	
	/// <summary>
	/// Unsubscribes itself, copies the selected stage index unchanged into StartStage and loads the
	/// brick art scene.
	/// </summary>
	void OnBrickArtMapClosedWithStageIndex(object sender, System.EventArgs e)
	{
		UIMapBrickArt dlg = sender as UIMapBrickArt;
		if (dlg != null)
		{
			dlg.Closed -= OnBrickArtMapClosedWithStageIndex;
		}
		
		// The as-cast yields null if the map closes with other event arguments, and reading
		// SelectedStageIndex would then throw.
		UIMapBrickArt.MapBrickArtEventArgs eventArgs = e as UIMapBrickArt.MapBrickArtEventArgs;		
		GameDirector.Instance.asset.StartStage = eventArgs.SelectedStageIndex;
		
		GameDirector.Instance.GameMode = "brickart";
		GameDirector.Instance.LoadScene("playbrickart");
	}

	void OnChallengeMapClosedWithStageIndex(object sender, System.EventArgs e)
	{
		UIMapBrickArt dlg = sender as UIMapBrickArt;
		if (dlg != null)
		{
			dlg.Closed -= OnChallengeMapClosedWithStageIndex;
		}
		
		UIMapBrickArt.MapBrickArtEventArgs eventArgs = e as UIMapBrickArt.MapBrickArtEventArgs;		
		GameDirector.Instance.asset.StartStage = eventArgs.SelectedStageIndex;
		
		GameDirector.Instance.GameMode = "challenge";
		GameDirector.Instance.LoadScene("playchallenge");
	}
	
	void OnStageMapClosedWithStageIndex(object sender, System.EventArgs e)
	{
		UIMapStage dlg = sender as UIMapStage;
		if (dlg != null)
		{
			dlg.Closed -= OnStageMapClosedWithStageIndex;
		}
		
		UIMapStage.MapStageEventArgs eventArgs = e as UIMapStage.MapStageEventArgs;		
		// Stage map indexes are zero-based while StartStage is one-based here, so index 0 starts
		// stage 1; the other maps pass the index unchanged.
		GameDirector.Instance.asset.StartStage = eventArgs.SelectedStageIndex + 1;
		
		GameDirector.Instance.GameMode = "stage";
		GameDirector.Instance.LoadScene("playstage");
	}
	
	/// <summary>
	/// Shows a loading view, unless something is already loading, whose callback cleans up
	/// multiplayer state, then signs in if needed before loading the PvP scene.
	/// </summary>
	public void ClickGamePVP()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		GameDirector.Instance.GameMode = "pvp";
		
		if(!GameDirector.Instance.IsLoadingSomething())
		{
			GameDirector.Instance.CreateLoadingInstance(false, 40.0f, new System.EventHandler(
				delegate(System.Object sender, System.EventArgs e)
				{
					RaldaNo.MPGame.MultiPlayerGame.CleanUp();
				}
			), true, RaldaNo.Lang.MText.GetStr("multiplay_popup_processing"));
		}
		
		// try auth and play game.
		if(RaldaNo.Auth.Auth.IsAuthenticated())
		{
			CreatePVPGame();
		}else
		{
			RaldaNo.Auth.Auth.Authenticate(new System.Action<bool>(this.OnAuthenticated));
		}
		
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "start_pvp");
		Sway.trackEvent("button_click", eventParam);
	}
	
	/// <summary>
	/// Sign-in callback for PvP: success loads the match scene, failure shows a toast and removes
	/// the loading view created by ClickGamePVP.
	/// </summary>
	public void OnAuthenticated(bool isSuccess)
	{
		RaldaNo.Util.Log.d("OnAuthenticated isSuccess:"+isSuccess);
		if(isSuccess)
		{
			CreatePVPGame();
		}else
		{
			RaldaNo.Util.Toast.Show("Failed to Login Google.");
			if(GameDirector.Instance.IsLoadingSomething())
			{
				GameDirector.Instance.DestroyLoadingInstance();
			}
		}
	}
	
	void CreatePVPGame()
	{
		GameDirector.Instance.LoadScene("playpvp");
	}
	
	/// <summary>
	/// Short of coins sends the player to the shop; otherwise the scene loads only if
	/// ConsumeCoinForSkip reports the coins were taken.
	/// </summary>
	public void ClickGameSkip()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		if(GameDirector.Instance.asset.CoinRemained < GameDirector.Instance.asset.GetSkipCoin())
		{
			GoToShop();
			return;
		}
		if(GameDirector.Instance.asset.ConsumeCoinForSkip())
		{
			GameDirector.Instance.GameMode = "classic";
			GameDirector.Instance.LoadScene("play");
			
			Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
			eventParam.Add("button_name", "start_classic_jump");
			Sway.trackEvent("button_click", eventParam);
		}
		
	}

	/// <summary>
	/// Authenticate is called each time; the leaderboard opens only when it reports success.
	/// </summary>
	public void ClickRank()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		RaldaNo.Auth.Auth.Authenticate((bool bSuccess) => {
			if(bSuccess) {
				RaldaNo.Auth.Auth.ShowLeaderboardUI();
			}
		}, false);
		
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "ranking");
		Sway.trackEvent("button_click", eventParam);
	}
	
	public void ClickAchievements()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		RaldaNo.Auth.Auth.Authenticate((bool isSuccess) => {
			if(!isSuccess)
				return;
			RaldaNo.Auth.Auth.ShowAchievementsUI();
		}, false);
		
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "achievement");
		Sway.trackEvent("button_click", eventParam);
	}
	
	/// <summary>
	/// Shows or hides the new-ball badge and label together, only once asset data has loaded.
	/// </summary>
	public void CheckNewBallGet()
	{
		if(GameDirector.Instance.asset.isLoaded == true)
		{
			bool hasNewBall = BallsManager.Instance.CheckNewballs();
			_ButtonBalls.Find("ImageNew").gameObject.SetActive(hasNewBall);
			_ButtonBalls.Find("TextNew").gameObject.SetActive(hasNewBall);
		}
	}

	/// <summary>
	/// Plays a reward video and passes TryRollette as its callback, which opens the main gift
	/// roulette.
	/// </summary>
	public void ClickGift()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		AdsManager.Instance.ShowRewardVideo(AdsPosition.REWARD_MAIN_COIN_GIFT,
		                                    "main", 
		                                    TryRollette);
	}

	/// <summary>
	/// A gift can be claimed only when the asset reports it ready and no dialog covers the menu.
	/// </summary>
	bool IsGiftAvailable()
	{
		return GameDirector.Instance.asset.IsReadyToGetGift() && !GameDirector.Instance.dialogs.IsDlgShowing();
	}

	/// <summary>
	/// While a gift is ready the countdown is blank and the gift icon and count are shown;
	/// otherwise the remaining time shows as mm:ss and they are hidden.
	/// </summary>
	void CheckGiftAvailable()
	{
		if(_ButtonGift != null)
		{
			_ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();
		}
		if(GameDirector.Instance.asset.IsReadyToGetGift())
		{
			GameDirector.UpdateUIText(_TextGiftTimeRemain, string.Empty);
			_ButtonGift.Find("ImageBtnGift").gameObject.SetActive(true);
			_ButtonGift.Find("TextNumBtnGift").gameObject.SetActive(true);
		}
		else
		{
			int totalSec = GameDirector.Instance.asset.GetGiftRemainTotalSeconds();
			System.TimeSpan ts = new System.TimeSpan(0, 0, totalSec);
			GameDirector.UpdateUIText(_TextGiftTimeRemain, string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds));
			_ButtonGift.Find("ImageBtnGift").gameObject.SetActive(false);
			_ButtonGift.Find("TextNumBtnGift").gameObject.SetActive(false);
		}
		_ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();
	}

	/// <summary>
	/// The Google, achievements and rank buttons can be pressed only while Unity reports some
	/// network reachability.
	/// </summary>
	void CheckGoogleAvailable()
	{
		if(_ButtonGoogle != null)
		{
			if(!CheckInternet())
			{
				_ButtonGoogle.GetComponent<Button>().interactable = false;
			}
			else
			{
				_ButtonGoogle.GetComponent<Button>().interactable = true;
			}
		}
		
		if(_ButtonAchivement != null)
		{
			if(!CheckInternet())
			{
				_ButtonAchivement.GetComponent<Button>().interactable = false;
			}
			else
			{
				_ButtonAchivement.GetComponent<Button>().interactable = true;
			}
		}
		
		if(_ButtonRank != null)
		{
			if(!CheckInternet())
			{
				_ButtonRank.GetComponent<Button>().interactable = false;
			}
			else
			{
				_ButtonRank.GetComponent<Button>().interactable = true;
			}
		}
	}

	bool CheckInternet()
	{
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}

	/// <summary>
	/// Opens the roulette from the gift button with its start disabled, tagged main; its auto-close
	/// result is credited by OnRouletteAutoClosed.
	/// </summary>
	void TryRollette()
	{
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog", true);
		UIGameRoulette rltDlg = obj.GetComponent<UIGameRoulette>();
		rltDlg.runFrom = "main";
		rltDlg.AutoClosed += new System.EventHandler(OnRouletteAutoClosed);
		rltDlg.SetRouletteStartAvailable(false);
		
		rltDlg.rouletteKind = "main";
	}

	/// <summary>
	/// Hard cast, so AutoClosed must carry Roulette.RouletteEventArgs; the coins are credited as
	/// gift coins with their source tag.
	/// </summary>
	void OnRouletteAutoClosed(System.Object sender, System.EventArgs e)
	{
		Roulette.RouletteEventArgs eventArgs = (Roulette.RouletteEventArgs)e;
		int coins = eventArgs.coins;
		string runFrom = eventArgs.runFrom;
		
		GameDirector.Instance.asset.EarnGiftCoins(coins, runFrom);
	}

	/// <summary>
	/// Looks the button up by scene path rather than through _ButtonBalls, which Start fills only
	/// after Awake has already registered this method's callers.
	/// </summary>
	void setBallButtonIcon()
	{
		Transform btns = GameObject.Find("ui_main/ButtonBalls").transform;
		btns.Find("Image").GetComponent<Image>().sprite = BallsManager.Instance.GetSelectedBallInfo().image;
	}

	
	/// <summary>
	/// Buys ad removal through a temporary ShopData object that the purchase callback destroys
	/// whatever the result; a successful purchase also hides the button.
	/// </summary>
	public void ClickNoAds()
	{
		UnityEngine.Debug.Log("click stop ads");
		GameDirector.Instance.PlaySoundButtonClick();
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();
		eventParam.Add("button_name", "noads");
		Sway.trackEvent("button_click", eventParam);
		
		GameObject InstantShop = new GameObject();
		InstantShop.name = "InstantShop";
		// The holder object is placed far from the visible area.
		InstantShop.transform.position = new Vector2(1000f, 1000f);
		ShopData shopdata = InstantShop.AddComponent<ShopData>();
		
		shopdata.BuyDirectById("ads_199", delegate(bool result) 
		{
		    // if payment success
			if (result)
			{
				_ButtonNoAds.gameObject.SetActive(false);
			}
			
			// delete shopData;
			Object.DestroyObject(InstantShop);
		});
	}


	/// <summary>
	/// Darkens the ball icon while pressed; ExitBalls and ClickBalls restore white.
	/// </summary>
	public void PressBalls()
	{
		_ButtonBalls.Find("Image").GetComponent<Image>().color = new Color32(86, 72, 72, 255);
	}
	
	public void ExitBalls()
	{
		_ButtonBalls.Find("Image").GetComponent<Image>().color = Color.white;
	}

	public void ClickBalls()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasBallsDialog", true);
		_ButtonBalls.Find("Image").GetComponent<Image>().color = Color.white;
		
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "change_ball");
		Sway.trackEvent("button_click", eventParam);
	}
	
	public void ClickShop()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		GoToShop();
		
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "shop_main");
		Sway.trackEvent("button_click", eventParam);
	}

	void GoToShop()
	{
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
	}

	/// <summary>
	/// The shared SNS button either opens the star review dialog or, in its Facebook state, opens
	/// the page in the Facebook app when available, otherwise in a browser.
	/// </summary>
	public void ClickSnsStar()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		if(_ButtonSnsStar.GetComponent<UIButtonSnsStar>().ButtonType
		   == _ButtonSnsStar.GetComponent<UIButtonSnsStar>().STAR)
		{
			Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
			eventParam.Add("button_name", "review_main");
			Sway.trackEvent("button_click", eventParam);
			GameDirector.Instance.asset.EventLogReviewStarFromIn = "main";  // log
			GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasStarDialog", true);
		}
		else
		{
			Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
			eventParam.Add("button_name", "facebook_main");
			Sway.trackEvent("button_click", eventParam);
			if(NativePlugins.Instance.IsFBShareServiceAvailable())
			{
				Application.OpenURL("fb://page/100000000000001");
			}
			else
			{
				Application.OpenURL("https://www.facebook.com/SampleStudio-100000000000001/?fref=ts");
			}

			// The first Facebook visit marks the reward as taken, refreshes the button and queues
			// the reward for the next resume; later visits only open the page.
			if(!GameDirector.Instance.asset.isGetRewardFacebook)
			{
			
				GameDirector.Instance.asset.EventLogRewardFacebookFromIn = "main";  // log
				GameDirector.Instance.asset.isGetRewardFacebook = true;

				transform.Find("ButtonSnsStar").GetComponent<UIButtonSnsStar>().CheckButtonState();
				GameDirector.Instance.LetFBRewardShowOnNextResume();
			}
		}
	}
	
	public void ClickSharing()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		NativePlugins.Instance.SharingTextToSocialNetwork();
	}
	
	public void ClickCredit()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasCreditDialog", true);
        // log
        Dictionary<string, string> eventParam = EventLog.GetDefaultParam();
        eventParam.Add("button_name", "credit");
        Sway.trackEvent("button_click", eventParam);

    }
	
	/// <summary>
	/// Same roulette flow as TryRollette but tagged main_bottom and credited through
	/// OnRouletteAdAutoClosed.
	/// </summary>
	void TryRolletteAd()
	{
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog", true);
		UIGameRoulette rltDlg = obj.GetComponent<UIGameRoulette>();
		rltDlg.runFrom = "main_bottom";
		rltDlg.AutoClosed += new System.EventHandler(OnRouletteAdAutoClosed);
		rltDlg.SetRouletteStartAvailable(false);
		
		rltDlg.rouletteKind = "main_bottom";
	}
	
	/// <summary>
	/// Logs the click, then plays a reward video whose callback opens the bottom roulette.
	/// </summary>
	public void ClickAd()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		Dictionary<string, string> eventParam = EventLog.GetDefaultParam();	
		eventParam.Add("button_name", "main_ad");
		Sway.trackEvent("button_click", eventParam);
		AdsManager.Instance.ShowRewardVideo(AdsPosition.REWARD_MAIN_COIN_BOTTOM_ROULETTE,
		                                    "main_bottom", 
		                                    TryRolletteAd);
	}

	/// <summary>
	/// Credits roulette coins as video-ad coins instead of gift coins; the same hard cast as
	/// OnRouletteAutoClosed applies.
	/// </summary>
	void OnRouletteAdAutoClosed(System.Object sender, System.EventArgs e)
	{
		Roulette.RouletteEventArgs eventArgs = (Roulette.RouletteEventArgs)e;
		int coins = eventArgs.coins;
		string runFrom = eventArgs.runFrom;
		
		GameDirector.Instance.asset.EarnVideoAdsCoin(coins, runFrom);
	}
}
