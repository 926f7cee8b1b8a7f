/*
 * Runs one head-to-head brick-breaking round in the "playpvp" scene. It lays out bricks from a map
 * received through GameDirector.Instance.pvpgame, shoots volleys of balls, and scrolls the board
 * down one row after every volley. A round ends on death, on a full clear, or when a 120-second
 * timer runs out. Local results go out through pvpgame Report calls, and the PVPOpponent* methods
 * take the opponent's die, clear, timeout, rematch and leave notices. A volley runs ShootBalls,
 * ShootingBallOneByOne, then BallReturnStart and BallReturnEnd for each ball, and
 * CheckToGoNextLine starts _GoNextLine once no ball is left in flight. StartGameInternal loads the
 * map and builds the occupancy grid and per-column queues, so it must run before anything that
 * uses them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using RaldaNo;
using RaldaNo.Lang;
using RaldaNo.MPGame;
using GooglePlayGames.BasicApi;
using SimpleDB;

/// <summary>
/// A scene component. Awake registers it as GameDirector.Instance.stagepvp, and IsReadyToSkipNext
/// reads its own isFreeGatherBalls back through that reference.
/// </summary>
public class GameStagepvp : MonoBehaviour {

	/// <summary>
	/// Brick count of the loaded map, from MapLoader.GetBrickCount. _GoNextLine treats a session
	/// score at or above this value as a full clear, and ShowGameEnd passes it to the popup as
	/// MaxScore.
	/// </summary>
	public int allBrickCount = 0;

	/// <summary>
	/// Copied from pvpgame.stageId in StartGameInternal and sent as "id" in the stage begin and end
	/// events.
	/// </summary>
	public int stageid = -1;
	private SchemaMap pvpmap = null;
	/// <summary>
	/// Map row most recently fed onto the board. GenerateInitBricks leaves it at the topmost row it
	/// placed, GenerateNextBricks decrements it before reading, and a negative value means the map
	/// has no rows left to feed.
	/// </summary>
	private int pvpmapGenIndex = -1;

	/// <summary>
	/// One object serves two roles: GetSessionScore hands it out as ISessionScore and
	/// GetSessionScoreEvent as SessionScoreEvent.
	/// </summary>
	private ScoreForPVP Score = new ScoreForPVP ();

	/// <summary>
	/// Every live brick and item, keyed by its GeneralBrick id. The tag "brick" separates real
	/// bricks from items in the clear, alarm and bottom-row checks.
	/// </summary>
	Dictionary<int, GameObject> bricks = new Dictionary<int, GameObject>();

	/// <summary>
	/// Ending flags. The Report* and PVPOpponent* methods set them, ShowGameEnd copies them into
	/// the end popup, and InitGame clears them.
	/// </summary>
	bool isMeDie = false;
	bool isOpponentDie = false;
	bool isMeClear = false;
	bool isOpponentClear = false;
	bool isMeTimeout = false;
	bool isOpponentTimeout = false;
	/// <summary>
	/// Lets Update open the waiting lobby popup on the first frame only.
	/// </summary>
	bool isFirstView = true;
	/// <summary>
	/// Marks a point report as pending. OnBrickDestroyed sets it, and Update flushes it at most
	/// once per 0.8-second tick, so destroying many bricks produces one report per tick.
	/// </summary>
	bool bReportPoint = false;
	/// <summary>
	/// Guards the ending paths. Once a result popup is up, later die, clear and timeout notices
	/// return early. OnGameEndClosed and RequestRematch clear it.
	/// </summary>
	bool isResultDialogShow = false;

	/// <summary>
	/// Round length in seconds, compared against UserAssets.GetNowEpochSeconds differences.
	/// </summary>
	private const int PVP_TIME_OUT = 120;
	bool isTimerStart = false;
	int timerStart = 0;
	/// <summary>
	/// Keeps PVPTimerRemainRatio from calling ReportTimeout again on every later tick after the
	/// timer has run out.
	/// </summary>
	bool isReportTimeout = false;

	bool isMeRematch = false;
	bool isOpponentRematch = false;
	/// <summary>
	/// The end popup that ShowGameEnd opens. PVPOpponentLeft uses it to mark the leave on the popup
	/// already shown, and OnGameEndClosed sets it back to null.
	/// </summary>
	GameObject objPVPEndPopup = null;

	/// <summary>
	/// Once set, ReportTimeout ends the round right away instead of waiting for an opponent timeout
	/// that will not come.
	/// </summary>
	public bool isOpponentLeft = false;
	/// <summary>
	/// Seconds added up since the last timer tick in Update.
	/// </summary>
	float accTime = 0.0f;

	/// <summary>
	/// Starts one point report unless a result popup is showing.
	/// </summary>
	void ReportMyPVPPoint() {
		if (this.isResultDialogShow)
			return;

		// Cleared before the report starts, so bricks destroyed after this point mark a new report
		// for a later tick.
		this.bReportPoint = false;
		StartCoroutine (_ReportMyPoint ());
	}

	IEnumerator _ReportMyPoint() {
		// Waits one frame, so score changes made later in this frame are included in the point
		// that is sent.
		yield return null;

		if (GameDirector.Instance.pvpgame != null)
			GameDirector.Instance.pvpgame.ReportMyPoint (GetSessionScore ().GetScore ());
	}

	/// <summary>
	/// The local flag is set even when pvpgame is null, so the end popup still shows the death.
	/// </summary>
	void ReportIamDie() {
		if (this.isResultDialogShow)
			return;
		
		isMeDie = true;
		if (GameDirector.Instance.pvpgame != null)
			GameDirector.Instance.pvpgame.ReportIamDie ();
	}

	void ReportIamClear() {
		if (this.isResultDialogShow)
			return;
		
		isMeClear = true;
		if (GameDirector.Instance.pvpgame != null)
			GameDirector.Instance.pvpgame.ReportIamClear ();
	}

	/// <summary>
	/// ShowGameEnd must run before InitGame, because it copies the die and clear flags into the
	/// popup and InitGame then resets them.
	/// </summary>
	public void PVPOpponentDie() {
		if (this.isResultDialogShow) {
			return;
		}
		
		isOpponentDie = true;
		ShowGameEnd ();

		InitGame ();
		IsGameEnd = true;

		this.isResultDialogShow = true;
	}

	public void PVPOpponentClear() {
		if (this.isResultDialogShow) {
			return;
		}
		
		isOpponentClear = true;
		ShowGameEnd ();

		InitGame ();
		IsGameEnd = true;

		this.isResultDialogShow = true;
	}

	/// <summary>
	/// Ends the round only when both sides have timed out. If the local timer has not run out yet,
	/// ReportTimeout completes the pair later.
	/// </summary>
	public void PVPOpponentTimeout() {
		isOpponentTimeout = true;

		if (isMeTimeout && isOpponentTimeout)
			SyncTimeout ();
	}

	/// <summary>
	/// Sends the final point and then the timeout notice. If the opponent has already timed out or
	/// left, the round ends now; otherwise it waits for PVPOpponentTimeout or for the 20-second
	/// loading fallback set in PVPTimerRemainRatio.
	/// </summary>
	public void ReportTimeout() {
		isReportTimeout = true;

		ReportMyPVPPoint ();
		isMeTimeout = true;
		GameDirector.Instance.pvpgame.ReportIamTimeout ();

		if (isOpponentTimeout || isOpponentLeft)
			SyncTimeout ();
	}


	/// <summary>
	/// The loading view is torn down before the guard, so the spinner is cleared even when the
	/// fallback fires after a result popup is already up.
	/// </summary>
	void SyncTimeout() {
		if (GameDirector.Instance.IsLoadingSomething ()) {
			GameDirector.Instance.DestroyLoadingInstance ();
		}

		if (this.isResultDialogShow) {
			return;
		}

		ShowGameEnd ();

		InitGame ();
		IsGameEnd = true;

		this.isResultDialogShow = true;
	}

	public void PVPTimerStart() {
		timerStart = UserAssets.GetNowEpochSeconds ();
		isTimerStart = true;
	}

	/// <summary>
	/// Returns the fraction of the round left and also drives the timeout. For example, 30 seconds
	/// gone gives 1 - 30/120 = 0.75. Clock steps backward are clamped to 0 seconds gone.
	/// </summary>
	float PVPTimerRemainRatio() {
		if (!isTimerStart)
			return 1.0f;

		int tickGone = UserAssets.GetNowEpochSeconds () - timerStart;
		if (tickGone < 0)
			tickGone = 0;
		
		// Once time is up, it shows a 20-second loading view whose timeout calls SyncTimeout. This
		// ends the round even if the opponent's timeout never arrives.
		if (tickGone >= PVP_TIME_OUT) {
			if(!this.isResultDialogShow) {
				if (!GameDirector.Instance.IsLoadingSomething ())
					GameDirector.Instance.CreateLoadingInstance (false, 20.0f, (sender1, e1) => SyncTimeout (), false, string.Empty);

				if(!this.isReportTimeout)
					ReportTimeout ();
			}
		}

		// Not clamped at the low end. At 150 seconds gone the result is 1 - 150/120 = -0.25.
		return 1.0f - ((float)tickGone)/PVP_TIME_OUT;
	}

	/// <summary>
	/// Clearing isResultDialogShow lets ending notices from the next round through. The rematch
	/// starts at once if the opponent has already asked; otherwise a 20-second wait view ends in
	/// OnWaitingTimeout.
	/// </summary>
	public void RequestRematch() {
		this.isResultDialogShow = false;

		this.isMeRematch = true;
		if (GameDirector.Instance.pvpgame != null) {
			GameDirector.Instance.pvpgame.RequestRematch ();

			if(this.isOpponentRematch) {
				RematchGame ();
			} else {
				if (!GameDirector.Instance.IsLoadingSomething ())
					GameDirector.Instance.CreateLoadingInstance (false, 20.0f, OnWaitingTimeout, true, RaldaNo.Lang.MText.GetStr ("multiplay_popup_processing"));
			}
		}
	}

	/// <summary>
	/// Runs when the opponent has not answered a rematch request in time. It shows the
	/// opponent-lost box, and closing the box leaves the game through OnClosedMsgboxOpponentLeft.
	/// </summary>
	void OnWaitingTimeout(object sender, EventArgs e) {
		if (GameDirector.Instance.IsLoadingSomething ()) {
			GameDirector.Instance.DestroyLoadingInstance ();
		}

		GameObject objPopupDialog = GameDirector.Instance.dialogs.ShowGameDialog ("CanvasPopupMsgbox", true);
		UIPopupMsgbox dialog = objPopupDialog.GetComponent<UIPopupMsgbox> ();
		dialog.Message = RaldaNo.Lang.MText.GetStr ("multiplay_popup_opponentlost");
		dialog.Closed += OnClosedMsgboxOpponentLeft;
	}


	/// <summary>
	/// Mirror of RequestRematch. If this side has already asked, the wait view is closed and the
	/// rematch starts; otherwise the request is only announced in a toast.
	/// </summary>
	public void PVPOpponentRematch() {
		this.isOpponentRematch = true;

		if(this.isMeRematch) {
			if (GameDirector.Instance.IsLoadingSomething ())
				GameDirector.Instance.DestroyLoadingInstance ();
			
			RematchGame ();
		} else {
			RaldaNo.Util.Toast.Show (RaldaNo.Lang.MText.GetStr ("multiplay_popup_opponentrematch"));
		}
	}

	/// <summary>
	/// Both points are zeroed before StartGame, so the next round's reports start from zero.
	/// </summary>
	void RematchGame() {
		GameDirector.Instance.pvpgame.myPoint = 0;
		GameDirector.Instance.pvpgame.opponentPoint = 0;

		this.StartGame (false);
	}

	/// <summary>
	/// Picks one reaction by state. If the end popup is open, the leave is shown on it. If a
	/// rematch request is pending, the lost box is shown. Before the start, the waiting lobby
	/// handles it. During play, the lost box appears only while the opponent has no points;
	/// otherwise play goes on and isOpponentLeft lets ReportTimeout end the round later.
	/// </summary>
	public void PVPOpponentLeft() {
		isOpponentLeft = true;

		if (objPVPEndPopup != null) {
			objPVPEndPopup.GetComponent<UIPopupEndPVP> ().SetOpponentLeft (true);
		} else if (this.isMeRematch) {
			ShowPopupMsgBoxOpponentLeft ();
		} else if (!isStarted && (this.lobbyUI != null || GameDirector.Instance.dialogs.IsTopDialog ("CanvasPopupWaitingPVP"))) {
			// Uses the lobby that Update created, or else looks the waiting popup up on the dialog
			// stack.
			UIPopupPVPWaiting lobby = this.lobbyUI != null ? this.lobbyUI : GameDirector.Instance.dialogs.GetTopDialog ("CanvasPopupWaitingPVP").GetComponent<UIPopupPVPWaiting> ();
			if (lobby != null)
				lobby.OnOpponentLeft ();
		} else if (!isStarted || GameDirector.Instance.pvpgame.opponentPoint <= 0) {
			ShowPopupMsgBoxOpponentLeft ();
		}
	}

	/// <summary>
	/// Unpauses before showing the box. If no box can be created and none is already on top, it
	/// leaves at once through the close handler. If a box is already on top, nothing more happens.
	/// </summary>
	void ShowPopupMsgBoxOpponentLeft() {
		GameDirector.Instance.HideLoadingView ();
		GameDirector.Instance.Pause (false);
		GameObject objPopupDialog = GameDirector.Instance.dialogs.ShowGameDialog ("CanvasPopupMsgbox", true);
		if (objPopupDialog != null) {
			UIPopupMsgbox dialog = objPopupDialog.GetComponent<UIPopupMsgbox> ();
			dialog.Message = RaldaNo.Lang.MText.GetStr ("multiplay_popup_opponentlost");
			dialog.Closed += OnClosedMsgboxOpponentLeft;
		} else if (!GameDirector.Instance.dialogs.IsTopDialog ("CanvasPopupMsgbox")) {
			OnClosedMsgboxOpponentLeft (null, null);
		}
	}

	/// <summary>
	/// Resumes play before the exit sequence, which pauses again while it waits.
	/// </summary>
	void OnClosedMsgboxOpponentLeft(object sender, EventArgs e) {
		GameDirector.Instance.Resume ();
		ExitGameOnEndUI ("op_left");
	}

	/// <summary>
	/// Raises the score's change event again so its listeners run after the opponent's new point
	/// arrives.
	/// </summary>
	public void PVPOpponentPointReported() {
		GetSessionScoreEvent ().OnScoreChanged (EventArgs.Empty);
	}

	public event EventHandler GameStarted;
	public virtual void OnGameStarted(System.EventArgs e) {
		EventHandler handler = GameStarted;
		if(handler != null) {
			handler(this, e);
		}
	}

	/// <summary>
	/// Set in StartGameInternal. Until then, Update sends no timer ticks and PVPOpponentLeft treats
	/// the match as still in the lobby.
	/// </summary>
	bool isStarted = false;
	/// <summary>
	/// Carries the fraction of the round left: 1 before the timer starts, 0 at 120 seconds, and
	/// negative after that.
	/// </summary>
	public class EventArgsPVPTimerUpdated : System.EventArgs
	{
		public float relativeRemained;

		public EventArgsPVPTimerUpdated(float ratio)
		{
			this.relativeRemained = ratio;
		}
	}

	public event EventHandler PVPTimerUpdated;
	public virtual void OnPVPTimerUpdated(System.EventArgs e) {
		EventHandler handler = PVPTimerUpdated;

		if(handler != null) {
			handler(this, e);
		}
	}

	/// <summary>
	/// Set only when Update opened the waiting popup itself; otherwise PVPOpponentLeft finds the
	/// popup on the dialog stack.
	/// </summary>
	UIPopupPVPWaiting lobbyUI = null;

	/// <summary>
	/// Stops timer ticks and shooting. InitGame clears it, and the death, clear and opponent-ending
	/// paths set it.
	/// </summary>
	bool IsGameEnd = false;
	/// <summary>
	/// Set by the foreground handler. ExitGameOnEndUI checks it to pick the immediate exit path.
	/// </summary>
	bool isForeGrounded = false;

	/// <summary>
	/// Registers this stage with GameDirector, starts at minimum ball speed and sets the game mode
	/// to "pvp" before any other component reads them.
	/// </summary>
	private void Awake() {
		GameDirector.Instance.stagepvp = this;
		
		this.bVelocityMin = true;
		this.velocityOfBalls = this.MinVelocityOfBalls;
		GameDirector.Instance.GameMode = "pvp";

		// These checks read the previous match's pvpgame, which is replaced a few lines below. A
		// versus-computer match gets the fake opponent in editors, in Windows players or when
		// OpponentProxy.isFake is set; elsewhere it falls back to the previous real opponent
		// proxy.
		if ((GameDirector.Instance.pvpgame != null) && GameDirector.Instance.pvpgame.isPVE) {
			if (OpponentProxy.isFake || (Application.platform == RuntimePlatform.OSXEditor) || (Application.platform == RuntimePlatform.WindowsEditor) || (Application.platform == RuntimePlatform.WindowsPlayer)) {
				GameObject objOppProxyFake = GameObject.Find ("OpponentProxyFake");
				OpponentProxyFakeABB proxyFake = objOppProxyFake.GetComponent<OpponentProxyFakeABB> ();
				OpponentProxy.SetInstance (proxyFake);
			} else {
				GameDirector.Instance.pvpgame.isPVE = false;
				OpponentProxy.SetInstance (GameDirector.Instance.prevOpponentProxy);
			}
		}

		// A fresh game object and logger are created for every scene load, so nothing from the
		// previous match carries over.
		GameDirector.Instance.pvpgame = new PVPGameABB ();
		GameDirector.Instance.pvplogger = new PVPLogger (GameDirector.Instance.gameObject);
	}
		
	/// <summary>
	/// Opens the lobby on the first frame. After that, about every 0.8 seconds of a running round,
	/// it sends a timer tick and flushes any pending point report.
	/// </summary>
	void Update() {
		if (isFirstView) {
			this.isFirstView = false;
			if (!GameDirector.Instance.dialogs.IsTopDialog ("CanvasPopupWaitingPVP"))
				lobbyUI = GameDirector.Instance.dialogs.ShowGameDialog<UIPopupPVPWaiting> ("CanvasPopupWaitingPVP", true);
		}

		accTime += Time.deltaTime;
		if (accTime > 0.8f && !this.IsGameEnd && this.isStarted) {
			accTime = 0.0f;

			// PVPTimerRemainRatio has side effects because it starts the timeout, so the timeout
			// is only checked at this tick rate.
			OnPVPTimerUpdated(new EventArgsPVPTimerUpdated(PVPTimerRemainRatio()));

			if (this.bReportPoint) {
				ReportMyPVPPoint ();
			}
		}
	}

	/// <summary>
	/// Keeps the screen awake during the match and subscribes to settings and app-state changes.
	/// OnDestroy removes these handlers.
	/// </summary>
	private void Start() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		if (GameDirector.Instance.asset.isMusicOff)
			GetComponent<AudioSource> ().Pause ();

		GameDirector.Instance.SettingChanged += OnSettingChangedToGameStage;
		GameDirector.Instance.AppBackgrounded += this.GameDirector_Instance_AppBackgrounded;
		GameDirector.Instance.AppForegrounded += this.GameDirector_Instance_AppForegrounded;
	}

	/// <summary>
	/// Every return to the foreground shows the opponent-lost box and switches ExitGameOnEndUI to
	/// its immediate exit path.
	/// </summary>
	void GameDirector_Instance_AppForegrounded (object sender, EventArgs e) {
		ShowPopupMsgBoxOpponentLeft ();
		this.isForeGrounded = true;
	}

	void GameDirector_Instance_AppBackgrounded (object sender, EventArgs e) {
	}
		
	/// <summary>
	/// Restores the system sleep setting and removes the handlers added in Start. The GameDirector
	/// null check covers teardown order when the director is destroyed first.
	/// </summary>
	private void OnDestroy() {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		if (GameDirector.Instance != null) {
			GameDirector.Instance.AppForegrounded -= this.GameDirector_Instance_AppForegrounded;
			GameDirector.Instance.AppBackgrounded -= this.GameDirector_Instance_AppBackgrounded;
			GameDirector.Instance.SettingChanged -= OnSettingChangedToGameStage;
		}
		GetSessionScoreEvent ().OnDestroy ();
	}

	/// <summary>
	/// Runs when values change in the editor. It reapplies the radii and picks the ball speed from
	/// bVelocityMin again.
	/// </summary>
	private void OnValidate() {
		setBallRadius(radiusOfBall);
		setBrickRadius(radiusOfBrick);
		
		if(this.bVelocityMin) {
			this.velocityOfBalls = this.MinVelocityOfBalls;
		} else {
			this.velocityOfBalls = this.MaxVelocityOfBalls;
		}
	}

	public ISessionScore GetSessionScore() {
		return this.Score;
	}

	public SessionScoreEvent GetSessionScoreEvent() {
		return this.Score;
	}

	/// <summary>
	/// Adds brick-destroyed points and marks a point report as pending. Items do not subscribe to
	/// this event, so they add no score here.
	/// </summary>
	private void OnBrickDestroyed(object sender, EventArgs e) {
		this.GetSessionScore ().ReportScore (ScoreForPVP.SCORE_BRICK_DESTROYED);

		this.bReportPoint = true;
	}

	/// <summary>
	/// Items score only on their first hit, through their own event.
	/// </summary>
	private void OnItemBrickFirstHit(object sender, EventArgs e) {
		this.GetSessionScore ().ReportScore (ScoreForPVP.SCORE_ITEM_FIRSTHIT);
	}

	/// <summary>
	/// Goes through the countOfBalls setter, so listeners get a BallCountChanged event.
	/// </summary>
	public void GetBall() {
		countOfBalls++;
	}

	private void OnSettingChangedToGameStage(object sender, EventArgs e) {
		SettingsUpdated ();
	}
		
	/// <summary>
	/// A settings change restarts the round from scratch: it resets the board, applies the ball
	/// radius and starts the game again.
	/// </summary>
	private void SettingsUpdated() {
		InitGame ();
		setBallRadius (radiusOfBall);

		StartGame (false);

		this.UIBallDurationTextSizeAdjust ();
	}

	/// <summary>
	/// Scales the brick-duration canvas inversely to the cell size. With lengthOfCell 1.356429 the
	/// base size is 700 and pixels per unit become 1050; with a cell half that size, both double.
	/// </summary>
	public void UIBallDurationTextSizeAdjust() {
		float originalFontSize = 700.0f;
		float originalCellRadius = 1.356429f;
		float criterionFontSize = (originalFontSize * originalCellRadius) / GameDirector.Instance.playgroundSetting.lengthOfCell;

		GameObject objUICanvas = GameObject.Find ("CanvasBrickDuration");
		if (objUICanvas != null) {
			CanvasScaler scaler = objUICanvas.GetComponent<CanvasScaler> ();
			scaler.dynamicPixelsPerUnit = criterionFontSize * 1.5f;
		}
	}
		
	public GameObject AllClearPref = null;

	/// <summary>
	/// Returns as soon as any real brick remains; items do not block a clear. It also waits while
	/// an item is in use. On a clear it shows the effect for 2 seconds and grants the clear coin.
	/// </summary>
	void CheckAllClear() {
		if (AllClearPref == null)
			return;

		foreach (KeyValuePair<int, GameObject> item in bricks) {
			if (item.Value.tag == "brick")
				return;
		}

		if (bItemUsing == true)
			return;
		
		GameDirector.Instance.CreatePrefUntil (AllClearPref, new Vector2 (0, 0), 2.0f, null);
		GameDirector.Instance.asset.EarnClearAllCoin ();

		if(GameDirector.Instance.GameMode == "99balls")
			this.Score.MultiplySessionScore (ScoreFor99Balls.SCORE_MULTIPLE_ALLCLEAR);
	}

	/// <summary>
	/// Resets the round state without touching the map. The map grid and queues are rebuilt
	/// separately by InitializeBrickMapGenerator.
	/// </summary>
	public void InitGame() {
		this.isMeDie = false;
		this.isOpponentDie = false;
		this.isMeClear = false;
		this.isOpponentClear = false;
		this.isMeRematch = false;
		this.isOpponentRematch = false;

		this.isMeTimeout = false;
		this.isOpponentTimeout = false;
		this.isReportTimeout = false;

		this.isFreeGatherBalls = true;

		// The ball-skill check here sees the skill installed by the previous ball. With skill 2
		// the count is 50 + 3 = 53; InstallSelectedBall then takes 3 off for the old skill and
		// adds 3 for the new one, which leaves 53.
		countOfBalls = INIT_COUNT_BALLS_PVP + (IsInstalledBallSkill (2) ? BALLSKILL_PLUS : 0);
		IsGameEnd = false;
		bShooting = false;
		bBallWaiting = false;

		RemoveAllBalls ();
		RemoveAllBricks ();

		// Picks a random brick and ball look for each round. The shooter is rebuilt only when the
		// ball look actually changes.
		brickIdx = UnityEngine.Random.Range (0, BrickPrefabs.Length);

		int oldBallIdx = ballIdx;
		ballIdx = UnityEngine.Random.Range (0, BallPrefabs.Length);
		if (oldBallIdx != ballIdx)
		{
			GameDirector.Instance.touchController.CreateShooter ();
		}
		
		GameDirector.Instance.touchController.CancelDragging ();
		InstallSelectedBall ();
		DrawCharacter ((Vector2)GameDirector.Instance.playgroundSetting.boundInitShoot.center);
	}
		
	/// <summary>
	/// If the waiting lobby is on top, its match animation plays first and then starts the round
	/// through the callback; otherwise the round starts at once. The isUndo argument is not passed
	/// on.
	/// </summary>
	public void StartGame(bool isUndo = false) {
		GameObject objPopup = GameDirector.Instance.dialogs.GetTopDialog ("CanvasPopupWaitingPVP");
		if (objPopup != null) {
			UIPopupPVPWaiting dlg = objPopup.GetComponent<UIPopupPVPWaiting> ();
			if (dlg != null) {
				dlg.ShowMatchOpponent(new System.Action (delegate() {
					this.StartGameInternal(false);
				}));
			} else {
				this.StartGameInternal (false);
			}
		} else {
			this.StartGameInternal (false);
		}
	}

	public RankingStats ranking;

	/// <summary>
	/// Loads the map and builds the board. If the map width differs from the current column count,
	/// it resizes the columns and stops, after isStarted and gameCountPVP have already been
	/// changed.
	/// </summary>
	public void StartGameInternal(bool isUndo = false) {
		GameDirector.Instance.pvpplayerlistloader.Clean ();

		++GameDirector.Instance.asset.gameCountPVP;

		this.isStarted = true;
		GameDirector.Instance.PlaySound (clipGameStart, 0f);
		
		if (GameDirector.Instance.IsLoadingSomething ()) {
			GameDirector.Instance.DestroyLoadingInstance ();
		}

		this.stageid = GameDirector.Instance.pvpgame.stageId;
		// pvpmap stays null when no map content loads. The brick generators then place nothing and
		// allBrickCount keeps its last value.
		this.pvpmap = MapLoader.LoadFromContent (GameDirector.Instance.pvpgame.stageContent);
		if (this.pvpmap != null && this.pvpmap.size.x != GameDirector.Instance.playgroundSetting.countOfColumns) {
			GameDirector.Instance.playgroundSetting.setColumns (pvpmap.size.x);
			return;
		}

		if (this.pvpmap != null) {
			this.allBrickCount = MapLoader.GetBrickCount (pvpmap);
		}
	
		// InitGame clears the previous round before the grid, the queues and the starting rows are
		// built for the loaded map.
		InitGame();
		GameDirector.Instance.touchController.guidePosStartFrom = (Vector2)GameDirector.Instance.playgroundSetting.boundInitShoot.center;

		this.TryInitMoveCharacter (); 

		InitBrickCrashSound();
		InitializeBrickMapGenerator (GameDirector.Instance.playgroundSetting.countOfColumns, GameDirector.Instance.playgroundSetting.countOfRows);
		GenerateInitBricks ();
		int score = 0;
		GetSessionScore().InitScore (score);
		GetSessionScore().StartSession();

		// The GameStarted event fires before the timer starts, so its listeners run while the time
		// left still reads 1.
		OnGameStarted (EventArgs.Empty);
		PVPTimerStart ();

		// Starts an asynchronous leaderboard update. Its results land on the RankingStats object
		// later.
		this.ranking = new RankingStats ();
		this.ranking.ReportScoreAndGetRecord ();

		PVPLoggerStart ();

		// The stage_beg event is sent now; the timed stage_end event begun below is closed in
		// EndGame.
		Dictionary<string, string> paramsStageBeg = EventLog.GetDefaultParam ();
		paramsStageBeg.Add ("id", stageid.ToString ());
		paramsStageBeg.Add ("game_cnt", GameDirector.Instance.asset.gameCountPVP.ToString ());
		paramsStageBeg.Add ("ball_set", EventLog.GetBallInfo (BallsManager.Instance.GetSelectedBallInfo ()));
		paramsStageBeg.Add ("category", "pvp");
		paramsStageBeg.Add ("category_sub", "pve");
		Sway.trackEvent ("stage_beg", paramsStageBeg);

		Dictionary<string, string> paramsStageEnd = EventLog.GetDefaultParam ();
		paramsStageEnd.Add ("game_cnt", GameDirector.Instance.asset.gameCountPVP.ToString ());
		paramsStageEnd.Add ("ball_set", EventLog.GetBallInfo (BallsManager.Instance.GetSelectedBallInfo ()));
		paramsStageEnd.Add ("category", "pvp");
		paramsStageEnd.Add ("category_sub", "pve");
		Sway.trackTimedEventBegin ("stage_end", paramsStageEnd, true);
	}
		
	/// <summary>
	/// Takes a snapshot of both players and the account state for the match log. The stageid passed
	/// here is the player's maximum stage; the pvp map id goes in as map_num.
	/// </summary>
	private void PVPLoggerStart() {
		if (GameDirector.Instance.pvplogger != null) {
			SchemaPlayer me = new SchemaPlayer ();
			me.avatar = GameDirector.Instance.pvpgame.me.avatarURL;
			me.country = GameDirector.Instance.pvpgame.me.countryCode;
			me.name = GameDirector.Instance.pvpgame.me.DisplayName;
			
			SchemaPlayer opponent = new SchemaPlayer ();
			opponent.avatar = GameDirector.Instance.pvpgame.opponent.avatarURL;
			opponent.country = GameDirector.Instance.pvpgame.opponent.countryCode;
			opponent.name = GameDirector.Instance.pvpgame.opponent.DisplayName;

			int map_num = GameDirector.Instance.pvpgame.stageId;
			int ball_type = GameDirector.Instance.asset.selectedBallId;
			string user_no = GameDirector.Instance.asset.UserId;
			int stageid = GameDirector.Instance.asset.MaxStage;
			int pvp_wins = GameDirector.Instance.asset.pvp_wins;
			long ball_inventory = GameDirector.Instance.asset.CoinRemained;
			int me_win = GameDirector.Instance.pvpgame.myWins;
			int you_win = GameDirector.Instance.pvpgame.opponentWins;
			
			GameDirector.Instance.pvplogger.Start (ball_type, map_num, user_no, stageid, pvp_wins, ball_inventory, me_win, you_win, me, opponent);
		}
	}

	private void PVPLoggerEnd(PVPLogger.GameResult result, PVPLogger.GameReason reason) {
		GameDirector.Instance.pvplogger.End (result, reason);
	}

	/// <summary>
	/// Finishes logging, then leaves the scene. On a real device after a foreground return it exits
	/// at once; otherwise it waits for LeftGame to complete or for the 10-second loading timeout.
	/// </summary>
	private void ExitGameOnEndUI(string result = "gameover") {
		this.EndGame (result);

		GameDirector.Instance.dialogs.ShowGameDialog ("CanvasPauseDialog", false);
		GameDirector.Instance.HideLoadingView ();
		GameDirector.Instance.Pause (false);

		// Shared by the loading-timeout callback and the LeftGame callback, so only the first of
		// them to fire runs the exit, scene load and ad.
		bool isCallback = false;
		GameDirector.Instance.CreateLoadingInstance (false, 10.0f, (sender2, e2) => {
			if (isCallback) {
				return;
			}

			isCallback = true;

			GameDirector.Instance.Resume ();
			GameDirector.Instance.HideLoadingView ();
			ExitGame ();
			AdsManager.Instance.ShowInterstitial (AdsPosition.INTERSTITIAL_DIALOG_RESULT_PVP, "pvp_result", (System.Action) null);
		}, true, RaldaNo.Lang.MText.GetStr ("multiplay_popup_processing"));

		if (!OpponentProxy.isFake && (Application.platform != RuntimePlatform.OSXEditor) && (Application.platform != RuntimePlatform.WindowsEditor) && (Application.platform != RuntimePlatform.WindowsPlayer) && this.isForeGrounded) {
			if (GameDirector.Instance.pvpgame.isPVE) {
				MultiPlayerGame.CleanUp (null);
			}
			
			GameDirector.Instance.Resume ();
			GameDirector.Instance.HideLoadingView ();
			ExitGame ();
			AdsManager.Instance.ShowInterstitial (AdsPosition.INTERSTITIAL_DIALOG_RESULT_PVP, "pvp_result", (System.Action) null);
		} else {
			GameDirector.Instance.pvpgame.LeftGame ( delegate() {
				if (isCallback) {
					return;
				}

				isCallback = true;
				GameDirector.Instance.Resume ();
				GameDirector.Instance.HideLoadingView ();
				ExitGame ();
				AdsManager.Instance.ShowInterstitial (AdsPosition.INTERSTITIAL_DIALOG_RESULT_PVP, "pvp_result", (System.Action) null);
			});
		}
	}

	private void ExitGame() {
		GameDirector.Instance.LoadScene ("main"); 
	}

	/// <summary>
	/// The match log is skipped for "abandon", "op_left" and "foregrounded". It is also skipped for
	/// lose with allclear and for win with die, so a result of lose with die is logged but lose
	/// with allclear is not.
	/// </summary>
	public void EndGame(string result) {
		if (result != "abandon" && result != "op_left" && result != "foregrounded") {
			if (GameDirector.Instance.pvpgame.lastGameResult != PVPLogger.GameResult.lose || GameDirector.Instance.pvpgame.lastGameReason != PVPLogger.GameReason.allclear) {
				if ((GameDirector.Instance.pvpgame.lastGameResult != PVPLogger.GameResult.win || GameDirector.Instance.pvpgame.lastGameReason != PVPLogger.GameReason.die)) {
					this.PVPLoggerEnd (GameDirector.Instance.pvpgame.lastGameResult, GameDirector.Instance.pvpgame.lastGameReason);
				}
			}
		}

		Dictionary<string, string> paramsStageEnd = EventLog.GetDefaultParam ();
		paramsStageEnd.Add ("id", this.stageid.ToString ());
		paramsStageEnd.Add ("result", result);
		paramsStageEnd.Add ("inc_coin", GameDirector.Instance.asset.stage_earned_coins.ToString ());

		// GetScore and GetSessionScore are both sent, as "score" and "ch_score", when the timed
		// stage_end event is closed.
		int later = GetSessionScore ().GetScore ();
		int sessionScore = GetSessionScore ().GetSessionScore ();
		
		paramsStageEnd.Add ("score", later.ToString ());
		paramsStageEnd.Add ("ch_score", sessionScore.ToString ());
		Sway.trackTimedEventEnd ("stage_end", paramsStageEnd);

		// A reward event is sent only when coins were earned in this stage.
		int stageEarnedCoins = GameDirector.Instance.asset.stage_earned_coins;
		if (stageEarnedCoins > 0) {
			Dictionary<string, string> eventParam = EventLog.GetDefaultParam ();
			eventParam.Add ("category", "pvp");
			eventParam.Add ("reward_type", "item");
			eventParam.Add ("ch_cash1", stageEarnedCoins.ToString ());
			eventParam.Add ("ch_rs6", stageEarnedCoins.ToString ());
			Sway.trackEvent ("reward_else", eventParam);
		}
	}
		
	/// <summary>
	/// Plays the end sound and starts the delayed end sequence as a coroutine.
	/// </summary>
	private void OnGameEnd() {
		GameDirector.Instance.PlaySound (clipGameEnd, 0f);

		StartCoroutine (_OnGameEnd ());
	}
		
	/// <summary>
	/// Closes the score session and sends the final point, then greys the board for 1.5 seconds
	/// before the result popup opens.
	/// </summary>
	IEnumerator _OnGameEnd() {
		GetSessionScore ().EndSession ();
		this.ReportMyPVPPoint ();

		ChangeBrickToGrey(true);
		yield return new WaitForSeconds(1.5f);

		ShowGameEnd();
	}

	void ChangeBrickToGrey(bool bGrey) {
		foreach (KeyValuePair<int, GameObject> item in bricks) {
			GeneralBrick brick = item.Value.GetComponent<GeneralBrick> ();
			if (brick != null) {
				brick.ChangeColorToGrey (bGrey);
			}
		}
	}

	/// <summary>
	/// Shows the popup only in the pvp scene and only if it is not already on top, so repeated
	/// ending events do not stack popups.
	/// </summary>
	void ShowGameEnd() {
		if (GameDirector.GetCurrentSceneNameToLower () != "playpvp") {
			return;
		}

		if (!GameDirector.Instance.dialogs.IsTopDialog ("CanvasPopupGameEndPVP")) {
			objPVPEndPopup = GameDirector.Instance.dialogs.ShowGameDialog ("CanvasPopupGameEndPVP", true);
			UIPopupEndPVP dialog = objPVPEndPopup.GetComponent<UIPopupEndPVP> ();

			dialog.SetOpponentLeft (isOpponentLeft);

			dialog.MaxScore = this.allBrickCount;
			dialog.isMeDie = this.isMeDie;
			dialog.isOpponentDie = this.isOpponentDie;
			dialog.isMeClear = this.isMeClear;
			dialog.isOpponentClear = this.isOpponentClear;

			dialog.Closed += OnGameEndClosed;
		}
	}

	/// <summary>
	/// Rematch logs the finished round and then requests the next one. ACTION_NONE leaves the
	/// scene, and any other action is only logged.
	/// </summary>
	void OnGameEndClosed(object sender, EventArgs arg) {
		UIPopupEndPVP.EventArgsClosedGameEndPVP dialogArg = arg as UIPopupEndPVP.EventArgsClosedGameEndPVP;
		switch (dialogArg.action) {
			case UIPopupEndPVP.ACTIONS.ACTION_GAME_PVP_REMATCH:
				this.EndGame ("gameover");
				this.RequestRematch ();
				break;
			case UIPopupEndPVP.ACTIONS.ACTION_NONE:
				this.ExitGameOnEndUI ();
				break;
			default:
				this.EndGame ("gameover");
				Debug.LogWarningFormat ("Not Defined Dialog action received: {0}", dialogArg.action);
				break;
		}

		// Cleared after the action, so a new ending can show a popup again.
		this.isResultDialogShow = false;
		this.objPVPEndPopup = null;
	}
		
	/// <summary>
	/// Starts the row scroll and tells the character to begin its move.
	/// </summary>
	public void GoNextLine() {
		StartCoroutine (_GoNextLine());
		this.TryInitMoveCharacter ();
	}

	bool _isGoingNext = false;
	/// <summary>
	/// The setter raises OnStateChanged, so listeners see shooting readiness change while a scroll
	/// is in progress.
	/// </summary>
	public bool isGoingNext {
		get { return _isGoingNext; }
		set {
			_isGoingNext = value;
			OnStateChanged (EventArgs.Empty);
		}
	}
		
	/// <summary>
	/// After a 0.1-second pause it destroys the queued bricks and moves the board down one row.
	/// After a further 0.2 seconds it adds a new top row, then checks for a death and for a full
	/// clear. The end sequence starts only after isGoingNext is cleared.
	/// </summary>
	public IEnumerator _GoNextLine() {
		isGoingNext = true;

		yield return new WaitForSeconds (0.1f);
		InitBrickCrashSound ();

		foreach (int iBrickID in brickToRemove) {
			GameObject item = null;
			if (bricks.TryGetValue(iBrickID, out item)) {
				GeneralBrick brick = item.GetComponent<GeneralBrick> ();
				// Hitting for the brick's full duration destroys it through the brick's own path,
				// so scoring and removal happen as on a normal hit.
				brick.Hit (brick.duration);
			}
		}

		brickToRemove.Clear ();
	

		MoveAllBricksToBottom ();
		PinLastBricks ();
		CheckAlarm ();

		yield return new WaitForSeconds (0.2f);
		GenerateNextBricks ();

		List<GeneralBrick> ItemToRemove = new List<GeneralBrick> ();
		foreach (KeyValuePair<int, GameObject> pair in bricks) {
			GameObject item = pair.Value;

			GeneralBrick brick = item.GetComponent<GeneralBrick> ();
			Bounds boundMessage=new Bounds();
			 			
			Bounds boundBrick = item.GetComponentInChildren<SpriteRenderer> ().bounds;
			// The region below the play area: from the full area's minimum corner to the play
			// area's right edge at its bottom.
			boundMessage.SetMinMax (GameDirector.Instance.playgroundSetting.boundFullArea.min, 
				new Vector2 (GameDirector.Instance.playgroundSetting.boundPlayArea.max.x, GameDirector.Instance.playgroundSetting.boundPlayArea.min.y));

			// brick.x holds the row index here. A real brick in that region or in the last row
			// ends the round as a death, while items there are only destroyed.
			if (boundMessage.Intersects (boundBrick) || brick.x >= GameDirector.Instance.playgroundSetting.countOfRows-1) {
				if (brick.tag != "brick")
					ItemToRemove.Add (brick);
				else {
					IsGameEnd = true;
					ReportIamDie ();
				}
			}
		}
		foreach (GeneralBrick IteminMap in ItemToRemove) {
			IteminMap.Hit (IteminMap.duration);
		}

		// For example, with allBrickCount 40 the round counts as cleared once the score reaches
		// 40.
		if (GetSessionScore ().GetScore () >= this.allBrickCount) {
			IsGameEnd = true;
			ReportIamClear ();
		}

		isGoingNext = false;

		if (IsGameEnd == true)
			OnGameEnd();			
	}
		
	bool _bItemUsing = false;
	/// <summary>
	/// Blocks both shooting and the all-clear reward while true. Setting it raises OnStateChanged.
	/// </summary>
	public bool bItemUsing {
		get {
			return _bItemUsing;
		}
		private set {
			_bItemUsing = value;
			OnStateChanged (EventArgs.Empty);

		}
	}

	bool _isBallDouble = false;
	int _ballsDoubled = 0;
	/// <summary>
	/// Turning it on doubles the count and remembers the amount added: 50 becomes 100 with 50
	/// remembered. Turning it off subtracts the remembered 50, back to 50.
	/// </summary>
	public bool isBallDouble {
		get { return _isBallDouble; }
		private set {
			_isBallDouble = value;

			if (_isBallDouble) {
				_ballsDoubled = countOfBalls;
				countOfBalls += _ballsDoubled;
			} else {
				countOfBalls -= _ballsDoubled;
			}
		}
	}

	bool _bShooting = false; 
	/// <summary>
	/// bShooting is true while a volley is still being fired, and bBallWaiting until every ball has
	/// come back. Both setters raise OnStateChanged.
	/// </summary>
	bool bShooting {
		get { return _bShooting; }
		set {
			_bShooting = value;
			OnStateChanged (EventArgs.Empty);
		}
	}
	
	bool _bBallWaiting = false;
	bool bBallWaiting {
		get { return _bBallWaiting; }
		set {
			_bBallWaiting = value;
			OnStateChanged (EventArgs.Empty);
		}
	}

	bool _bFirstBallReturned = false;
	/// <summary>
	/// Lets only the first returned ball set the next launch point. CheckToGoNextLine and
	/// _GatherBallsAndGoNext reset it.
	/// </summary>
	bool bFirstBallReturned {
		get { return _bFirstBallReturned; }
		set {
			_bFirstBallReturned = value;
			OnStateChanged (EventArgs.Empty);
		}
	}

	/// <summary>
	/// remainedCounts is filled only during a volley by ShootingBallOneByOne; in other events it
	/// stays 0.
	/// </summary>
	public class EventBallCountChanged : System.EventArgs {
		public bool IsReadyToShoot;
		public int remainedCounts;
		public int ownedCounts;
	}

	public event EventHandler BallShootStarted;
	public virtual void OnBallShootStarted(System.EventArgs e) {
		EventHandler handler = BallShootStarted;
		if(handler != null) {
			handler(this, e);
		}
	}

	public event EventHandler StateChanged;
	public event EventHandler BallCountChanged;

	/// <summary>
	/// Each state change also sends a BallCountChanged event with the current readiness, and sends
	/// it before StateChanged.
	/// </summary>
	public virtual void OnStateChanged(System.EventArgs e) {
		EventBallCountChanged countEven = new EventBallCountChanged ();
		countEven.IsReadyToShoot = IsReadyToShoot ();
		countEven.ownedCounts = this._countOfBalls;
		OnBallCountChanged (countEven);

		EventHandler handler = StateChanged;
		if(handler != null) {
			handler(this, e);
		}
	}
		
	public virtual void OnBallCountChanged(System.EventArgs e) {
		EventHandler handler = BallCountChanged;
		if(handler != null) {
			handler(this, e);
		}
	}

	/// <summary>
	/// True only when the game is not paused, paused for a dialog, loading, ended, using an item or
	/// in a volley.
	/// </summary>
	public bool IsReadyToShoot() {
	  return !GameDirector.Instance.IsPaused && !bShooting && !bBallWaiting && !GameDirector.Instance.dialogs.IsDlgShowing () && !GameDirector.Instance.IsLoadingSomething () && !this.IsGameEnd && !this.bItemUsing;
	}

	/// <summary>
	/// Skipping is possible only while balls are out. The first skip of a round is free; after that
	/// the "skip_next" coins must be affordable.
	/// </summary>
	public bool IsReadyToSkipNext() {
	  return !GameDirector.Instance.IsPaused && !GameDirector.Instance.dialogs.IsDlgShowing () && !GameDirector.Instance.IsLoadingSomething () &&
            ((bShooting || bBallWaiting) && ((GameDirector.Instance.stagepvp.isFreeGatherBalls == true) || (GameDirector.Instance.stagepvp.isFreeGatherBalls == false && GameDirector.Instance.asset.IsConsumeCoinPossible ("skip_next") == true)));
	}
		
	public bool IsShooting() {
		return bShooting;
	}

	/// <summary>
	/// Returns the live dictionary, not a copy.
	/// </summary>
	public Dictionary<int, GameObject> GetBrickState() {
		return bricks;
	}
		
	/// <summary>
	/// Feeds one new map row in at board row 1. Each column queues either its map cell or an
	/// "empty" marker, and a column takes the next queued entry only when its row-1 cell is free. A
	/// blocked column keeps its entries queued in order.
	/// </summary>
	void GenerateNextBricks() {
		if (this.pvpmap == null) {
			return;
		}

		bool[] isFilledX = new bool[pvpmap.size.x];
		for (int i = 0; i < isFilledX.Length; i++) {
			isFilledX [i] = false;
		}

		// Moves one row up the map. For example, if GenerateInitBricks left the index at 12, this
		// round feeds map row 11.
		--this.pvpmapGenIndex;

		SchemaMap.SchemaMapLayer kind = pvpmap.layers [0];
		SchemaMap.SchemaMapLayer duration = pvpmap.layers [1];

		if ((kind.name == "kind") && (kind.map != null) && this.pvpmapGenIndex >= 0) {
			// Limited by the first map row's length and by the map width, whichever is smaller.
			for (int j = 0, iLen = Math.Min(kind.map [0].GetLength (0), pvpmap.size.x); j < iLen; j++) {
				if (kind.map [pvpmapGenIndex] [j] > 0) {
					this.EnqueueBrickPipeline (j, kind.name, pvpmapGenIndex);
					isFilledX [j] = true;
				}
			}
		}

		// Columns without a map brick get an "empty" entry, so every column's queue advances once
		// per scroll.
		for (int empty_idx = 0; empty_idx < isFilledX.Length; empty_idx++) {
			if (isFilledX [empty_idx] == false) {
				this.EnqueueBrickPipeline (empty_idx, "empty", -1);
			}
		}

		for (int x = 0; x < isFilledX.Length; x++) {
			if (this.IsExistBrickInMap (x, 1) == false) {
				KeyValuePair<string, int> pipeKV = DequeueBrickPipeline (x);
				if (pipeKV.Key == "kind") {
					if (kind != null && duration != null) {
						// Uses the map row stored in the queue, not the current index, because a
						// delayed column can be several rows behind.
						SchemaMap.SchemaMapBrickKind kindOnMap = (SchemaMap.SchemaMapBrickKind)kind.map [pipeKV.Value] [x];
						GameObject newBrick = null;
					
						switch (kindOnMap) {
						case SchemaMap.SchemaMapBrickKind.EMPTY:
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK:
							newBrick = NewBrick (1, x, duration.map [pipeKV.Value] [x]);
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_LB:
							newBrick = NewBrickEdge ("brick_lb", 1, x, duration.map [pipeKV.Value] [x]);
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_RB:
							newBrick = NewBrickEdge ("brick_rb", 1, x, duration.map [pipeKV.Value] [x]);
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_LT:
							newBrick = NewBrickEdge ("brick_lt", 1, x, duration.map [pipeKV.Value] [x]);
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_RT:
							newBrick = NewBrickEdge ("brick_rt", 1, x, duration.map [pipeKV.Value] [x]);
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS:
							newBrick = NewItemEtcByTagName (1, x, "it_cross");
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_HORIZONTAL:
							newBrick = NewItemEtcByTagName (1, x, "it_cross_h");
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_VERTICAL:
							newBrick = NewItemEtcByTagName (1, x, "it_cross_v");
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_DOUBLE:
							newBrick = NewItemEtcByTagName (1, x, "it_double");
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_COIN:
							newBrick = NewItemEtcByTagName (1, x, "it_coin");
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BALL:
							newBrick = NewItemEtcByTagName (1, x, "it_ball");
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_RANDOM:
							newBrick = NewItemEtcByTagName (1, x, "it_random");
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOUNCE:
							newBrick = NewItemEtcByTagName (1, x, "it_bounce");
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_HOLE:
							newBrick = NewItemEtcByTagName (1, x, "it_hole");
							break;
		
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOMB:
							newBrick = NewItemEtcByTagName (1, x, "it_bomb");
							break;
						}
					
						if (newBrick != null) {
							// Grid cells are indexed column then row, so the new piece is recorded
							// at column x, row 1.
							this.AddBrickInMap (newBrick.GetComponent<GeneralBrick> ().id, x, 1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Places the bottom rows of the map onto the board: the last map row goes to board row rows-2,
	/// and the rows above follow upward while board rows stay above 0. With 10 board rows and 20
	/// map rows, map rows 19 to 12 fill board rows 8 to 1, leaving the index at 12.
	/// </summary>
	void GenerateInitBricks() {
		if (this.pvpmap == null) {
			return;
		}

		int size_y = GameDirector.Instance.playgroundSetting.countOfRows;
		int size_x = GameDirector.Instance.playgroundSetting.countOfColumns;

		SchemaMap.SchemaMapLayer kind = pvpmap.layers [0];
		SchemaMap.SchemaMapLayer duration = pvpmap.layers [1];

		if ((kind.name == "kind") && (kind.map != null)) {
			// kind.map.GetLength(0) : size_y
			for (int i = 0, iLenY = (kind.map.GetLength (0)); i < iLenY; i++) {
				// Board row 0 is never filled at the start; later rows come in at row 1 through
				// GenerateNextBricks.
				int yIdxOnGame = size_y - 2 - i;
				if (yIdxOnGame > 0) {
					pvpmapGenIndex = iLenY - 1 - i;

					// kind.map[0].GetLength(0) : size_x
					for (int j = 0, iLenX = Math.Min(kind.map [0].GetLength (0), pvpmap.size.x); j < iLenX; j++) {
						if (kind.map [pvpmapGenIndex] [j] > 0) {
							SchemaMap.SchemaMapBrickKind kindOnMap = (SchemaMap.SchemaMapBrickKind)kind.map [pvpmapGenIndex] [j];
							GameObject newBrick = null;
							
							switch (kindOnMap)
							{
							case SchemaMap.SchemaMapBrickKind.EMPTY:
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK: {
									newBrick = NewBrick (yIdxOnGame, j, duration.map [pvpmapGenIndex] [j]);
									break;
								}

							case SchemaMap.SchemaMapBrickKind.BRICK_LB:
								newBrick = NewBrickEdge ("brick_lb", yIdxOnGame, j, duration.map [pvpmapGenIndex] [j]);
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_RB:
								newBrick = NewBrickEdge ("brick_rb", yIdxOnGame, j, duration.map [pvpmapGenIndex] [j]);
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_LT:
								newBrick = NewBrickEdge ("brick_lt", yIdxOnGame, j, duration.map [pvpmapGenIndex] [j]);
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_RT:
								newBrick = NewBrickEdge ("brick_rt", yIdxOnGame, j, duration.map [pvpmapGenIndex] [j]);
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_cross");
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_HORIZONTAL:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_cross_h");
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_VERTICAL:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_cross_v");
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_DOUBLE:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_double");
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_COIN:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_coin");
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BALL:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_ball");
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_RANDOM:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_random");
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOUNCE:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_bounce");
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_HOLE:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_hole");
								break;

							case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOMB:
								newBrick = NewItemEtcByTagName(yIdxOnGame, j, "it_bomb");
								break;
							}

							if (newBrick != null) {
								// Recorded as column j, row yIdxOnGame, matching the
								// column-then-row layout of the grid.
								this.AddBrickInMap (newBrick.GetComponent<GeneralBrick> ().id, j, yIdxOnGame);
							}
						}
					}
				}
			}
		}			
	}

	/// <summary>
	/// The first argument is the row and the second the column, as the callers pass them. Unknown
	/// tags fall through to the coin prefab.
	/// </summary>
	GameObject NewItemEtcByTagName (int x, int y, string tag) {
		GameObject objBrickItemCoinPrefab = null;

		switch (tag) {
		case "it_ball":
			objBrickItemCoinPrefab = BrickItemBallPrefab;
			break;

		case "it_cross":
			objBrickItemCoinPrefab = BrickItemCrossPrefab;
			break;
			
		case "it_cross_v":
			objBrickItemCoinPrefab = BrickItemCrossVPrefab;
			break;
			
		case "it_cross_h":
			objBrickItemCoinPrefab = BrickItemCrossHPrefab;
			break;

		case "it_random":
			objBrickItemCoinPrefab = BrickItemRandomPrefab;
			break;

		case "it_bounce":
			objBrickItemCoinPrefab = BrickItemBouncePrefab;
			break;
			
		case "it_double":
			objBrickItemCoinPrefab = BrickItemDoublePrefab;
			break;
			
		case "it_hole":
			objBrickItemCoinPrefab = BrickItemHolePrefab;
			break;
			
		case "it_bomb":
			objBrickItemCoinPrefab = BrickItemBoomPrefab;
			break;

		default:
		case "it_coin":
			objBrickItemCoinPrefab = BrickItemCoinPrefab;
			break;
		}

		Bounds boundCell = GameDirector.Instance.playgroundSetting.getBoundsCell (x, y);
		GameObject objBrickItemCoinPrefabInstance = Instantiate (objBrickItemCoinPrefab, boundCell.center, Quaternion.identity) as GameObject;

		GeneralBrick itemObjectInMap = objBrickItemCoinPrefabInstance.GetComponent<GeneralBrick> ();
		itemObjectInMap.x = x;
		itemObjectInMap.y = y;

		// Items score on their first hit only, and they are added to the brick dictionary so the
		// board checks see them.
		itemObjectInMap.BrickFirstHit += OnItemBrickFirstHit;
		bricks.Add (itemObjectInMap.id, objBrickItemCoinPrefabInstance);

		return objBrickItemCoinPrefabInstance;
	}
		
	/// <summary>
	/// A single assigned brick prefab takes priority over the look picked at random in InitGame.
	/// </summary>
	public GameObject InstantiateBrick(Vector2 position) {
		GameObject brickObject;
		if (BrickPrefabSolo != null) {
			brickObject = Instantiate (BrickPrefabSolo, position, Quaternion.identity) as GameObject;
		} else {
			brickObject = Instantiate (BrickPrefabs [brickIdx], position, Quaternion.identity) as GameObject;
		}
		return brickObject;
	}

	/// <summary>
	/// Returns null for an unknown corner tag or when that corner's prefab is not assigned.
	/// </summary>
	public GameObject InstantiateBrickEdge(string tag, Vector2 position) {
		GameObject brickObject = null;
		switch (tag) {
		case "brick_lt":
			if (this.BrickPrefabLeftTop != null) {
				brickObject = Instantiate (BrickPrefabLeftTop, position, Quaternion.identity) as GameObject;
			}
			break;

		case "brick_rt":
			if (this.BrickPrefabRightTop != null) {
				brickObject = Instantiate (BrickPrefabRightTop, position, Quaternion.identity) as GameObject;
			}
			break;

		case "brick_lb":
			if (this.BrickPrefabLeftBottom != null) {
				brickObject = Instantiate (BrickPrefabLeftBottom, position, Quaternion.identity) as GameObject;
			}
			break;

		case "brick_rb":
			if (this.BrickPrefabRightBottom != null) {
				brickObject = Instantiate (BrickPrefabRightBottom, position, Quaternion.identity) as GameObject;
			}
			break;
		}
		return brickObject;
	}

	/// <summary>
	/// As with items, the first argument is the row. The brick's hit points come from the map's
	/// duration layer.
	/// </summary>
	GameObject NewBrick(int x, int y, int duration = 0) {
		Bounds boundCell = GameDirector.Instance.playgroundSetting.getBoundsCell (x, y);
		GameObject brickObject = InstantiateBrick(boundCell.center);

		Brick brick = brickObject.GetComponent<Brick> ();
		brick.x = x;
		brick.y = y;
		brick.duration = duration;
		// Random colour level from 2 to 6: the random value scaled by 0.999 * 5 stays below 5, so
		// the integer part is 0 to 4.
		brick.SetColorLevel (2 + (int)(UnityEngine.Random.value * 0.999f * 5));

		// Only real bricks subscribe to the destroy event, so only they add brick points.
		brick.BrickDestroyed += OnBrickDestroyed;

		brick.name = brick.name + "_" + brick.id;
		bricks.Add (brick.id, brickObject);
		return brickObject;
	}

	GameObject NewBrickEdge(string tag, int x, int y, int duration = 0) {
		Bounds boundCell = GameDirector.Instance.playgroundSetting.getBoundsCell (x, y);
		GameObject brickObject = InstantiateBrickEdge(tag, boundCell.center);

		// Nothing is added to the dictionary when no prefab matches, and the callers then skip the
		// grid entry.
		if (brickObject == null) {
			return null;
		}

		Brick brick = brickObject.GetComponent<Brick> ();
		brick.x = x;
		brick.y = y;
		brick.duration = duration;
		brick.SetColorLevel (2 + (int)(UnityEngine.Random.value * 0.999f * 5));

		brick.BrickDestroyed += OnBrickDestroyed;

		brick.name = brick.name + "_" + brick.id;
		bricks.Add (brick.id, brickObject);
		return brickObject;
	}

	/// <summary>
	/// Clears the grid cell (stored as column y, row x), removes the object and entry, and checks
	/// for a full clear only when a real brick was removed. Returns false for an unknown id.
	/// </summary>
	public bool RemoveBrick(int id) {
		bool isFound = false;

		GameObject item = null;
		if (bricks.TryGetValue (id, out item)) {
			GeneralBrick brick = item.GetComponent<GeneralBrick> ();
			RemoveBrickInMap (brick.y, brick.x);
			brick.Remove ();
			bricks.Remove (id);
			isFound = true;

			if(brick.tag == "brick")
				CheckAllClear ();
		}

		return isFound;
	}

	List<int> brickToRemove = new List<int> ();
	/// <summary>
	/// Queues the id for destruction at the next scroll; duplicates are ignored, so a brick is hit
	/// only once there.
	/// </summary>
	public void RemoveBrickAtNextStage(int id) {
		if(!brickToRemove.Exists(item => item == id))
			brickToRemove.Add (id);
	}

	/// <summary>
	/// Unsubscribing first means removing the bricks adds no score. The grid is not cleared here.
	/// </summary>
	public void RemoveAllBricks() {
		foreach (KeyValuePair<int, GameObject> item in bricks) {
			GameObject brickObject = item.Value;
			GeneralBrick brick = brickObject.GetComponent<GeneralBrick> ();
			brick.BrickDestroyed -= OnBrickDestroyed;
			brick.Remove ();

		}
		bricks.Clear ();
	}

	
	/// <summary>
	/// The setter always sends BallCountChanged, so every change to the ball count reaches the UI.
	/// </summary>
	public int _countOfBalls = 1;
	public int countOfBalls {
		get { return _countOfBalls; }
		set {
			_countOfBalls = value;

			EventBallCountChanged countEven = new EventBallCountChanged ();
			countEven.IsReadyToShoot = IsReadyToShoot ();
			countEven.ownedCounts = this._countOfBalls;
			OnBallCountChanged (countEven);
		}
	}

	/// <summary>
	/// Starting ball count for each round before any skill bonus.
	/// </summary>
	public int INIT_COUNT_BALLS_PVP = 50;

	public float MinVelocityOfBalls = 14.0f;
	public float MaxVelocityOfBalls = 30.0f;
	/// <summary>
	/// Set from the minimum or maximum speed by bVelocityMin, and raised by 1.2 while the speed
	/// skill is installed.
	/// </summary>
	public float velocityOfBalls { get; set;}
	public bool bVelocityMin { get; set; }

	public float radiusOfBall = 0.3f;		// unit : u (Unity)
	public float radiusOfBrick = 0.35f;		// unit : u (Unity)

	public float interval = 0.5f;

	Dictionary<int, GameObject> ballsShooted = new Dictionary<int, GameObject>();
	private int _ballId = 0;
	/// <summary>
	/// Each read returns the next id, starting at 1, so every ball gets a distinct key in
	/// ballsShooted.
	/// </summary>
	int ballId {
		get {
			this._ballId ++;
			return this._ballId; 
		}
	}

	/// <summary>
	/// The count is copied before firing, so the number of balls shot is fixed when the volley
	/// starts.
	/// </summary>
	public void ShootBalls(Vector2 position, Vector2 direction) {
		OnBallShootStarted (EventArgs.Empty);

		int localCountOfBalls = this.countOfBalls;
		bShooting = true;
		bBallWaiting = true;
		shootingPosition = position;
		StartCoroutine (ShootingBallOneByOne(localCountOfBalls, this.interval, position, direction));
	}

	/// <summary>
	/// Fires one ball per interval, sending the remaining count after each one, and stops early if
	/// bShooting is cleared, for example by RemoveAllBalls.
	/// </summary>
	IEnumerator ShootingBallOneByOne(int cnt, float intervalTime, Vector2 position, Vector2 direction)
	{
	    for (int i = 0; i < cnt; ++i) {

			// At a time scale below the interval, for example 0.3 against 0.5, it also waits a
			// physics step before firing.
			if (Time.timeScale < intervalTime) {
				yield return new WaitForFixedUpdate ();
			}

			if (!bShooting) {
				break;
			}

	    	CreateBall (position, direction);

			// bShooting is cleared as the last ball leaves, so CheckToGoNextLine can fire once
			// that ball returns.
			if (i + 1 == cnt) {
				bShooting = false;
			}

			// At maximum speed the interval is halved, for example from 0.5 to 0.25 seconds.
			float _intervalTime = intervalTime;
			if (!this.bVelocityMin) {
				_intervalTime = intervalTime / 2.0f;
			}

			EventBallCountChanged countEven = new EventBallCountChanged ();
			countEven.IsReadyToShoot = IsReadyToShoot ();
			countEven.remainedCounts = cnt - (i + 1);
			countEven.ownedCounts = this._countOfBalls;
			OnBallCountChanged (countEven);

			if (Time.timeScale < intervalTime) {
				yield return new WaitForFixedUpdate ();
			}

			yield return new WaitForSeconds (_intervalTime);
		}
		
		// After the volley the character may start moving, and the double-ball effect is undone,
		// which takes the added balls back off the count.
		this.TryMoveCharacter ();

		// double item use
		if (isBallDouble) {
			isBallDouble = false;
		}
	}

	public GameObject InstantiateBall(Vector2 position)
	{
		GameObject newBall;

		if (BallPrefabSolo != null) {
			// can not set id in this scope.

			newBall = Instantiate (BallPrefabSolo, position, Quaternion.identity) as GameObject;

			if (this.IsInstalledBallSkill (3)) {
				// With ball skill 3, each ball does 2 damage with a 20% chance and 1 damage
				// otherwise.
				newBall.GetComponent<BallMovement> ().damage = UnityEngine.Random.value * 0.999f < 0.2f ? 2 : 1;
			}
		} else {
			// can not set id in this scope.

			newBall = Instantiate (this.BallPrefabs [ballIdx], position, Quaternion.identity) as GameObject;
		}

		if (this.clipShooting != null) {
			GameDirector.Instance.PlaySound (this.clipShooting, 0f);
		}

		return newBall;
	}

	/// <summary>
	/// Returns null while RemoveAllBalls is running, so no ball is created during a clear.
	/// </summary>
	public GameObject CreateBall(Vector2 position, Vector2 direction) {
		if (bRemovingBall)
			return null;

		GameObject newBall = InstantiateBall (position);

		if (newBall != null) {
			BallMovement ballMovement = newBall.GetComponent<BallMovement> ();
			ballMovement.id = ballId;
			ballMovement.radius = this.radiusOfBall;

			ballMovement.setInitMovement (position, direction);
			ballsShooted.Add (ballMovement.id, newBall);
		}

		return newBall;
	}

	/// <summary>
	/// Ignored during RemoveAllBalls, so a ball removed during the clear does not trigger a scroll.
	/// </summary>
	public void RemoveBall(int id) {
		if (bRemovingBall) {
			return;
		}

		GameObject item;
		if (ballsShooted.TryGetValue (id, out item)) {
			Destroy (item);
			ballsShooted.Remove (id);
		}
		CheckToGoNextLine ();
	}

	bool bRemovingBall = false;
	/// <summary>
	/// The flag blocks creation and single removal while the dictionary is cleared. Afterwards both
	/// volley flags are false.
	/// </summary>
	public void RemoveAllBalls() {
		bRemovingBall = true;
		foreach (KeyValuePair<int, GameObject> item in ballsShooted) {
			GameObject remainObject = item.Value;
			Destroy (remainObject);
		}
		ballsShooted.Clear ();

		bShooting = false;
		bBallWaiting = false;
		bRemovingBall = false;
	}

	/// <summary>
	/// The first returning ball sets the next launch point, clamped inside the full area inset by
	/// lengthOfCell * radiusOfBall + 0.01. With min.x -3, a cell length of 1 and a radius of 0.3,
	/// the left limit is -2.69. Every ball is sent back to that same point.
	/// </summary>
	public Vector2 BallReturnStart(int ballId, Vector2 pos) {
		if (!bFirstBallReturned) {
			float stageBoundaryMinXWithRadiusCell = GameDirector.Instance.playgroundSetting.boundFullArea.min.x + (GameDirector.Instance.playgroundSetting.lengthOfCell * this.radiusOfBall) + 0.01f;
			float stageBoundaryMaxXWithRadiusCell = GameDirector.Instance.playgroundSetting.boundFullArea.max.x - (GameDirector.Instance.playgroundSetting.lengthOfCell * this.radiusOfBall) - 0.01f;
			if (pos.x < stageBoundaryMinXWithRadiusCell) {
				pos.x = stageBoundaryMinXWithRadiusCell;
			} else if (pos.x > stageBoundaryMaxXWithRadiusCell) {
				pos.x = stageBoundaryMaxXWithRadiusCell;
			}

			if (GameDirector.Instance.GameMode != "99balls") {
				GameDirector.Instance.touchController.guidePosStartFrom = pos;
			}

			bFirstBallReturned = true;

			this.TryMoveCharacter ();
		}

		return GameDirector.Instance.touchController.guidePosStartFrom;
	}

	/// <summary>
	/// A ball is counted as returned once it is removed from the dictionary; if none are left, the
	/// scroll starts.
	/// </summary>
	public void BallReturnEnd(int ballId) {
		if (ballsShooted.ContainsKey (ballId)) {
			ballsShooted.Remove (ballId);
		}
		CheckToGoNextLine ();
	}

	/// <summary>
	/// Scrolls only when no ball is in flight and the volley has finished firing.
	/// </summary>
	void CheckToGoNextLine() {
		if (ballsShooted.Count == 0 && !bShooting) {
			bFirstBallReturned = false;
			bBallWaiting = false;
			GoNextLine ();
		}
	}

	int soundBrickCrashIdx = 0;
	public List<AudioClip> soundBrickCrash = new List<AudioClip>();

	void InitBrickCrashSound() {
		soundBrickCrashIdx = 0;
	}

	/// <summary>
	/// Goes through the clips in order and then repeats the last one: with 3 clips it returns 0, 1,
	/// 2, 2, and so on. InitBrickCrashSound restarts the order each scroll. An empty list makes the
	/// indexer throw.
	/// </summary>
	public AudioClip GetBrickCrashSound() {
		int local_idx = soundBrickCrashIdx;

		if (soundBrickCrashIdx < soundBrickCrash.Count - 1)
			soundBrickCrashIdx++;

		return soundBrickCrash [local_idx];
	}

	bool alarmStepDir = true;
	bool isAlarm = false;
	public Sprite AlarmSprite = null;
	public Sprite AlarmBottomSprite = null;
	GameObject objAlarm = null;
	bool isAlarmShowing = false;
	float alarmDelta = 0.0f;

	int alarmStep = 0;
	/// <summary>
	/// Limit of the pulse steps: alpha goes from 0.5 at step 0 to 1.0 at step 5.
	/// </summary>
	const int alarmStepBound = 5;

	void InitAlarm (){
		this.isAlarm = false;
	}

	/// <summary>
	/// Keeps the alarm only while a real brick sits in row rows-2; otherwise it hides it.
	/// </summary>
	void CheckAlarm() {
		foreach (KeyValuePair<int, GameObject> item in bricks) {
			GameObject p = item.Value;

			GeneralBrick ItemsOnMap = p.GetComponent<GeneralBrick> ();
			if (ItemsOnMap.tag == "brick" && ItemsOnMap.x == GameDirector.Instance.playgroundSetting.countOfRows - 2) {
				return;
			}
		}
		HideAlarm ();
	}

	/// <summary>
	/// Builds the alarm once: a half-transparent red overlay over the full area, with one marker
	/// per column in the last row. Later calls only show it again.
	/// </summary>
	void SetShowAlarm() {
		if (AlarmSprite == null) {
			return;
		}
		
		if (objAlarm == null) {
			objAlarm = new GameObject ();
			objAlarm.name = "objAlarmBg";

			SpriteRenderer spriteRenderer = objAlarm.AddComponent<SpriteRenderer> ();
			spriteRenderer.sprite = this.AlarmSprite;
			Color color = Color.red;
			color.a = 0.5f;
			spriteRenderer.color = color;
			spriteRenderer.drawMode = SpriteDrawMode.Sliced;
			objAlarm.transform.position = GameDirector.Instance.playgroundSetting.boundFullArea.center;
			spriteRenderer.size = 2f * GameDirector.Instance.playgroundSetting.boundFullArea.extents;

			for (int i = 0; i < GameDirector.Instance.playgroundSetting.countOfColumns; i++) {
				GameObject objChild = new GameObject();
				objChild.name = "objAlarmBottom" + i;
				objChild.transform.SetParent (objAlarm.transform);

				Bounds boundNextBrick = GameDirector.Instance.playgroundSetting.getBoundsCell (GameDirector.Instance.playgroundSetting.countOfRows-1, i);
				objChild.transform.position = boundNextBrick.center;

				SpriteRenderer spriteRendererChild = objChild.AddComponent<SpriteRenderer> ();
				spriteRendererChild.sprite = this.AlarmBottomSprite;
				Color childColor = Color.red;
				childColor.a = 0.5f;
				spriteRendererChild.color = childColor;
				objChild.transform.localScale = 0.9f * new Vector3(1, 0.866f, 1);
			}
		}
		objAlarm.SetActive (true);
		isAlarmShowing = true;
	}

	/// <summary>
	/// Every 0.1 seconds it steps the alpha up or down by 0.1, so one cycle from 0.5 to 1.0 and
	/// back takes about one second.
	/// </summary>
	void DrawAlarm() {
		if (isAlarmShowing && objAlarm != null) {
			alarmDelta += Time.deltaTime;
			if (alarmDelta >= 0.1f) {
				alarmDelta = 0.0f; 

				SpriteRenderer spriteRenderer = objAlarm.GetComponent<SpriteRenderer> ();
				Color color = spriteRenderer.color;
				color.a = 0.5f + 0.5f * alarmStep / alarmStepBound;
				spriteRenderer.color = color;

				SpriteRenderer[] spriteRendererChild = objAlarm.GetComponentsInChildren<SpriteRenderer> ();
				foreach (SpriteRenderer childObject in spriteRendererChild) {
					Color colorChild = childObject.color;
					colorChild.a = 0.5f + 0.5f * alarmStep / alarmStepBound;
					childObject.color = colorChild;
				}

				if (alarmStepDir) {
					alarmStep++;
					if (alarmStep >= alarmStepBound)
						alarmStepDir = false;
				} else {
					alarmStep--;
					if (alarmStep <= 0)
						alarmStepDir = true;
				}
			}

		}
	}

	/// <summary>
	/// Waits 0.2 seconds before checking, so the board has finished changing first.
	/// </summary>
	public void CheckAndHideAlarm() {
		StartCoroutine (_HideAlarm ());
	}

	IEnumerator _HideAlarm() {
		yield return new WaitForSeconds (0.2f);
		CheckAlarm ();
	}

	void HideAlarm() {
		if (objAlarm != null)
			objAlarm.SetActive (false);
		isAlarmShowing = false;
	}

	public void setBalls(int balls) {
		this.countOfBalls = balls;
	}

	/// <summary>
	/// Picks the speed from bVelocityMin again, which replaces any speed-skill multiplier.
	/// </summary>
	public void setMinV(float v) {	
		this.MinVelocityOfBalls = v;
		
		if(this.bVelocityMin) {
			this.velocityOfBalls = this.MinVelocityOfBalls;
		} else {
			this.velocityOfBalls = this.MaxVelocityOfBalls;
		}
	}

	public void setMaxV(float v) {
		this.MaxVelocityOfBalls = v;

		if(this.bVelocityMin) {
			this.velocityOfBalls = this.MinVelocityOfBalls;
		} else {
			this.velocityOfBalls = this.MaxVelocityOfBalls;
		}
	}
	
	/// <summary>
	/// Applies the radius to every ball object tagged "ball" in the scene and rebuilds the shooter
	/// when the touch controller exists.
	/// </summary>
	public void setBallRadius(float val) {
		radiusOfBall = val;
		GameObject[] balls = GameObject.FindGameObjectsWithTag("ball");
		foreach (GameObject obj in balls)
		{
			BallMovement ballMovement = obj.GetComponent<BallMovement>();
			ballMovement.radius = radiusOfBall;
		}
		if (GameDirector.Instance != null && GameDirector.Instance.touchController != null)
		{
			GameDirector.Instance.touchController.CreateShooter ();
		}
	}

	/// <summary>
	/// Searches the scene by tag, not the dictionary, so only objects tagged "brick" are resized.
	/// </summary>
	public void setBrickRadius(float val) {
		radiusOfBrick = val;

		GameObject[] bricks = GameObject.FindGameObjectsWithTag("brick");
		foreach (GameObject obj in bricks) {
			Brick brick = obj.GetComponent<Brick> ();
			brick.SetRelativeRadiusToReal (this.radiusOfBrick);
		}
	}

	public void setShootInterval(float val) {
		interval = val;
	}

	public void setStage(int val) {
	}
	
	public float GEN_BRICK_PROB_INLINE = 0.7f;
	public float GEN_BRICK_PROB_LASTLINE = 0.8f;		

	public void setProbGenBrick(float val) {
		GEN_BRICK_PROB_INLINE = val;
	}
		
	public float BRICK_X2_PROB = 0.33f;
	
	public void setProb2xBrick(float val) {
		BRICK_X2_PROB = val;
	}
	
	public float BRICK_X15_PROB = 0.33f;
	
	public void setProb15xBrick(float val) {
		BRICK_X15_PROB = val;
	}

	public int GEN_BRICK_FIRST_LINE = 1;
	public int GEN_BRICK_LAST_LINE = 6;

	public int DURATION_BRICK_INLINE = 49;
	public int DURATION_BRICK_LASTLINE = 98;
	public float BRICK_UNKNOWN_PROB = 0.1f;

	public float GEN_ITEMBALL_PROB = 0.5f;
	public float GEN_ITEMETC_PROB_INLINE = 0.4f;
	public float GEN_ITEMETC_PROB_LASTLINE;
	public float ITEMETC_BOUNCE_PROB = 0.15f;			
	public float ITEMETC_CROSS_PROB = 0.15f;
	public float ITEMETC_DOUBLE_PROB = 0.15f;
	public float ITEMETC_HOLE_PROB = 0.15f;		
	public float ITEMETC_RANDOM_PROB = 0.15f;
	
	public AudioClip clipShooting;
	public AudioClip clipGameEnd;
	public AudioClip clipGameStart;

	public GameObject BallPrefabSolo;
	public GameObject[] BallPrefabs;
	int ballIdx = 0;
	
	public GameObject BrickPrefabSolo;
	public GameObject BrickPrefabLeftTop;
	public GameObject BrickPrefabRightTop;
	public GameObject BrickPrefabLeftBottom;
	public GameObject BrickPrefabRightBottom;
	public GameObject[] BrickPrefabs;
	int brickIdx = 0;

	public GameObject BrickItemBallPrefab;
	public GameObject BrickItemBouncePrefab;
	public GameObject BrickItemCoinPrefab;
	public GameObject BrickItemCrossPrefab;
	public GameObject BrickItemDoublePrefab;
	public GameObject BrickItemHolePrefab;
	public GameObject BrickItemRandomPrefab;
	public GameObject BrickItemCrossVPrefab;
	public GameObject BrickItemCrossHPrefab;
	public GameObject BrickItemBoomPrefab;

	Vector2 shootingPosition;

	GameObject ballSelectedPref = null;
	int installedBallSkill = 0;
	const float BALLSKILL_SPEED = 1.2f;
	const int BALLSKILL_PLUS = 3;

	/// <summary>
	/// Skill ids seen here: 1 is speed, 2 adds balls, and 3 is checked in InstantiateBall.
	/// </summary>
	public bool IsInstalledBallSkill(int skillId) {
		return installedBallSkill == skillId;
	}

	/// <summary>
	/// Replaces the ball in use with the selected one. The old ball's skill is removed before the
	/// new one's is installed, so skill changes to the ball count and speed do not stack.
	/// </summary>
	public void InstallSelectedBall() {
		int selectedBallId = GameDirector.Instance.asset.selectedBallId;
		GameObject ballPref = BallsManager.Instance.GetBallPrefById (selectedBallId);
		BallsManager.BallInfo ballInfo = BallsManager.Instance.GetBallInfoById (selectedBallId);

		if (ballPref != null) {
			// The object is moved off the board to (100, 100), because it serves as the template
			// for shooting.
			ballPref.transform.position = new Vector2 (100, 100);

			if (ballSelectedPref != null) {
				BallMovement oldBall = ballSelectedPref.GetComponent<BallMovement> ();
				if (oldBall != null) {
					UninstallBallSkill (oldBall.skillId);
				}
				Destroy (ballSelectedPref);
			}

			BallPrefabSolo = ballPref;
			ballSelectedPref = ballPref;

			setBallRadius (ballInfo.size);
			InstallBallSkill (ballInfo.skillId);
		}
	}

	void InstallBallSkill(int skillId) {
		installedBallSkill = skillId;

		switch (skillId) {
		case 1:
			InstallBallSkillSpeed ();
			break;
		case 2:
			InstallBallSkillPlus ();
			break;
		}
	}

	void UninstallBallSkill(int skillId) {
		installedBallSkill = 0;

		switch (skillId) {
		case 1:
			UninstallBallSkillSpeed ();
			break;
		case 2:
			UninstallBallSkillPlus ();
			break;
		}
	}

	public void InstallBallSkillSpeed() {
		if (this.bVelocityMin) {
			this.velocityOfBalls = this.MinVelocityOfBalls * BALLSKILL_SPEED;
		} else {
			this.velocityOfBalls = this.MaxVelocityOfBalls * BALLSKILL_SPEED;
		}
	}

	void UninstallBallSkillSpeed() {
		if (this.bVelocityMin) {
			this.velocityOfBalls = this.MinVelocityOfBalls;
		} else {
			this.velocityOfBalls = this.MaxVelocityOfBalls;
		}
	}

	/// <summary>
	/// While doubled, the bonus counts twice. For example, 100 balls with 50 doubled become 106
	/// with 53 doubled, so clearing the double later leaves 53.
	/// </summary>
	void InstallBallSkillPlus() {
		if (isBallDouble) {
			_ballsDoubled += BALLSKILL_PLUS;
			countOfBalls += BALLSKILL_PLUS * 2;
		} else {
			countOfBalls += BALLSKILL_PLUS;
		}

		GameDirector.Instance.asset.StartBalls += BALLSKILL_PLUS;
	}

	void UninstallBallSkillPlus() {
		if (isBallDouble) {
			_ballsDoubled -= BALLSKILL_PLUS;
			countOfBalls -= BALLSKILL_PLUS * 2;
		} else {
			countOfBalls -= BALLSKILL_PLUS;
		}

		GameDirector.Instance.asset.StartBalls -= BALLSKILL_PLUS;
	}

	GameObject character = null;

	/// <summary>
	/// Skipped in "brickart" and "challenge" modes. It replaces the character object with the
	/// selected one at the ball position.
	/// </summary>
	void ChangeCharacter(Vector2 ball_pos) {
		if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge")
			return;

		if (character != null) {
			Destroy (character);
		}

		character = CharacterManager.Instance.GetSelectCharGameObject ();
		CharacterManager.Instance.SetCharacterPositionFromBall (character, ball_pos);
	}

	/// <summary>
	/// Creates the character only if none exists, then places it next to the ball.
	/// </summary>
	void DrawCharacter(Vector2 ball_pos) {
		if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge")
			return;

		if (character == null) {
			character = CharacterManager.Instance.GetSelectCharGameObject ();
		}

		CharacterManager.Instance.SetCharacterPositionFromBall (character, ball_pos);
	}

	void TryInitMoveCharacter() {
		if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge")
			return;

		if (character != null) {
			GeneralCharacter generalCharacter = character.GetComponent<GeneralCharacter> ();
			generalCharacter.TryInitMove ();
		}
	}

	/// <summary>
	/// Moves only after the first ball has returned and the volley has finished firing.
	/// </summary>
	void TryMoveCharacter() {
		if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge")
			return;

		if (bFirstBallReturned && !bShooting) {
			GeneralCharacter generalCharacter = character.GetComponent<GeneralCharacter> ();
			generalCharacter.TryMove (shootingPosition, GameDirector.Instance.touchController.guidePosStartFrom);
		}
	}

	/// <summary>
	/// The first skip of a round is free. InitGame sets this back to true.
	/// </summary>
	public bool isFreeGatherBalls = true;

	/// <summary>
	/// Logs the skip. After the first skip it goes ahead only if the "skip_next" coin charge
	/// succeeds.
	/// </summary>
	public void GatherBallsAndGoNext() {
		GameDirector.Instance.pvplogger.Report (false, GameDirector.Instance.pvpgame.myPoint, GameDirector.Instance.pvpgame.opponentPoint, true);

		if (isFreeGatherBalls) {
			_GatherBallsAndGoNext ();
		} else if (GameDirector.Instance.asset.IsConsumeCoinPossible ("skip_next") && GameDirector.Instance.asset.ConsumeCoin ("skip_next", 0)) {
			_GatherBallsAndGoNext ();
		}
	}

	/// <summary>
	/// After the balls are cleared, bShooting is false and no ball is in flight, so
	/// CheckToGoNextLine always starts the scroll here.
	/// </summary>
	void _GatherBallsAndGoNext() {
		isFreeGatherBalls = false;

		RemoveAllBalls ();
		this.TryMoveCharacter ();

		bFirstBallReturned = false;
		bBallWaiting = false;
		CheckToGoNextLine ();
	}

	/// <summary>
	/// Occupancy grid indexed [column][row]. A cell holds a brick id, and 0 means empty.
	/// </summary>
	int[][] brickMapOri_LT_00;
	/// <summary>
	/// One queue per column of (layer, map row) entries waiting to enter board row 1.
	/// </summary>
	List<Queue<KeyValuePair<string, int>>> pipeline_brick;

	/// <summary>
	/// Marks each piece in row rows-2, the last row a brick can move into.
	/// </summary>
	protected void PinLastBricks() {
		int lastY = brickMapOri_LT_00 [0].Length - 2;
		for (int x = 0; x < brickMapOri_LT_00.Length; x++) {
			int brickId = GetBrickIdInMap (x, lastY);
			GameObject item = null;
			if (brickId > 0 && bricks.TryGetValue (brickId, out item)) {
				GeneralBrick brick = item.GetComponent<GeneralBrick> ();
				brick.ShowPin ();
			}
		}
	}

	/// <summary>
	/// Goes from the bottom row upward, so lower pieces move first and free the cells above them. A
	/// piece moves only if its grid move succeeds.
	/// </summary>
	protected void MoveAllBricksToBottom() {
		int maxY = brickMapOri_LT_00 [0].Length - 1;
		for (int y = maxY; y >= 0; y--) {
			for (int x = 0; x < brickMapOri_LT_00.Length; x++) {
				int brickId = GetBrickIdInMap (x, y);
				GameObject item = null;
				if (brickId > 0 && bricks.TryGetValue (brickId, out item)) {
					GeneralBrick brick = item.GetComponent<GeneralBrick> ();
					if (MoveBrickInMap (brick.id, x, y, brick.tag != "brick")) {
						brick.MoveDown ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Both the grid and the queues are sized from the current column and row counts.
	/// </summary>
	protected void InitializeBrickMapGenerator(int size_x, int size_y) {
		InitBrickMap (size_x, size_y);
		InitBrickPipeline (size_x);
	}

	private void InitBrickMap(int size_x, int size_y) {
		brickMapOri_LT_00 = null;

		brickMapOri_LT_00 = new int[size_x][];
		for (int i = 0; i < size_x; i++) {
			brickMapOri_LT_00 [i] = new int[size_y];
		}
	}

	protected int GetBrickIdInMap(int cur_x, int cur_y) {
		return brickMapOri_LT_00 [cur_x] [cur_y] ;
	}

	protected bool IsExistBrickInMap(int cur_x, int cur_y) {
		return brickMapOri_LT_00 [cur_x] [cur_y] > 0;
	}

	protected void RemoveBrickInMap(int cur_x, int cur_y) {
		brickMapOri_LT_00 [cur_x] [cur_y] = 0;
	}

	protected void AddBrickInMap(int brick_id, int cur_x, int cur_y) {
		brickMapOri_LT_00 [cur_x] [cur_y] = brick_id;
	}

	/// <summary>
	/// Moves the id one cell in the given direction only if that cell is free and in range, and
	/// returns whether it moved.
	/// </summary>
	protected bool MoveBrickInMap(int brick_id, int cur_x, int cur_y, bool isItem = false, int direction = 0) {
		if (!IsPossibleToMoveInBrickmap (brick_id, cur_x, cur_y, isItem, direction)) {
			return false;
		}

		RemoveBrickInMap (cur_x, cur_y);
		switch (direction) {
		case 0:	AddBrickInMap (brick_id, cur_x, ++cur_y);		// movedown
			break;
		case 1:		AddBrickInMap (brick_id, cur_x, --cur_y);		// moveup
			break;
		case 2:	AddBrickInMap (brick_id, ++cur_x, cur_y); 		// moveright
			break;
		case 3:	AddBrickInMap (brick_id, --cur_x, cur_y); 		// moveleft
			break;
		}

		return true;
	}
	
	/// <summary>
	/// Items may move down into the last row, while bricks stop one row above it. With 10 rows, a
	/// brick in row 8 stays put but an item in row 8 may move to row 9.
	/// </summary>
	private bool IsPossibleToMoveInBrickmap(int brick_id, int cur_x, int cur_y, bool isItem = false, int direction = 0) {
		int min_x = 0;
		int max_x = brickMapOri_LT_00.Length - 1;
		int min_y = 0;
		int max_y = brickMapOri_LT_00 [0].Length - 1;

		switch (direction) {
		case 0:
			if (isItem && cur_y >= max_y) {
				return false;
			} else if (!isItem && cur_y >= max_y - 1) {
				return false;
			}
			return brickMapOri_LT_00 [cur_x] [++cur_y] == 0;	// movedown

		case 1: 	
			if (cur_y <= min_y) {
				return false;
			}
			return brickMapOri_LT_00 [cur_x] [--cur_y] == 0;	// moveup

		case 2: 	
			if (cur_x >= max_x) {
				return false;
			}
			return brickMapOri_LT_00 [++cur_x] [cur_y] == 0;	// moveright

		case 3:
			if (cur_x <= min_x) {
				return false;
			}
			return brickMapOri_LT_00 [--cur_x] [cur_y] == 0;	// moveleft
		}

		return false;
	}

	private void InitBrickPipeline(int size_x) {
		RemoveBrickPipeline ();
		CreateBrickPipeline (size_x);

	}

	private void CreateBrickPipeline(int size_x) {
		pipeline_brick = new List<Queue<KeyValuePair<string, int>>>();
		for (int idx = 0; idx < size_x; idx++) {
			pipeline_brick.Add (new Queue<KeyValuePair<string, int>> ());
		}
	}

	private void RemoveBrickPipeline() {
		if (pipeline_brick != null) {
			foreach (var item in pipeline_brick) {
				item.Clear ();
			}
			pipeline_brick.Clear ();
			pipeline_brick = null;
		}
	}

	/// <summary>
	/// Out-of-range columns are ignored, so entries for columns beyond the board are dropped.
	/// </summary>
	private void EnqueueBrickPipeline(int pos_x_mapfile, string layer, int pos_y_mapfile) {
		if (pipeline_brick == null || pos_x_mapfile < 0 || pos_x_mapfile >= pipeline_brick.Count) {
			return;
		}

		pipeline_brick [pos_x_mapfile].Enqueue (new KeyValuePair<string, int>(layer, pos_y_mapfile));
	}

	/// <summary>
	/// An empty or missing queue returns an "empty" entry with row -1, which GenerateNextBricks
	/// skips.
	/// </summary>
	private KeyValuePair<string, int> DequeueBrickPipeline(int pos_x) {
		if (pipeline_brick == null || pos_x < 0 || pos_x >= pipeline_brick.Count || pipeline_brick [pos_x].Count == 0) {
			return new KeyValuePair<string, int>("empty", -1);
		}

		return pipeline_brick [pos_x].Dequeue ();
	}

	/// <summary>
	/// Holds the player's weekly leaderboard rank and best score once loaded. RankingLoaded fires
	/// only after a successful load.
	/// </summary>
	public class RankingStats {
		public bool isLoaded;
		public bool isLoading;
		public int ranking;
		public long bestScore;
		public bool isRecorded = true;

		public event EventHandler RankingLoaded;
		public virtual void OnRankingLoaded(System.EventArgs e) {
			EventHandler handler = RankingLoaded;
			if(handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Signs in, reports pvp_wins, then loads one player-centered weekly public score. If
		/// sign-in fails nothing changes and isLoading stays false; the result of the report itself
		/// is not checked.
		/// </summary>
		public void ReportScoreAndGetRecord() {
			RaldaNo.Auth.Auth.Authenticate (new System.Action<bool> ((bool isSuccess) => {
				if (!isSuccess)
					return;

				isLoading = true;
				RaldaNo.Auth.Auth.ReportScore (GameDirector.Instance.asset.pvp_wins, "YOUR_LEADERBOARD_ID", new System.Action<bool> ((bool bSuccess) => {
					RaldaNo.Auth.Auth.LoadScores ("YOUR_LEADERBOARD_ID", LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.Weekly, new System.Action<LeaderboardScoreData> ((LeaderboardScoreData obj) => {
						// No data sets isRecorded to false and ends loading without raising
						// RankingLoaded.
						if (obj == null) {
							isRecorded = false;
							isLoading = false;
							return;
						}

						if (obj.PlayerScore != null) {
							ranking = obj.PlayerScore.rank;
							bestScore = obj.PlayerScore.value;
						}

						isLoaded = true;
						isLoading = false;
						OnRankingLoaded (EventArgs.Empty);
					}));
				}));
			}), true);
		}
	}
}
