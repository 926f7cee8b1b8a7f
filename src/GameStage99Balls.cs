/*
 * Runs one brick-breaking stage: it fills a grid with bricks and items, either in random rows or
 * from a picture in the "brickart" and "challenge" modes, fires the ball count as a timed volley,
 * and tracks balls until all are back. When the balls are back it either starts the next round, up
 * to TRY_MAXCOUNT_BRICKART, or ends the game. GameDirector.Instance is the shared hub: its
 * GameMode string picks the score object and the rules, its asset holds saved player data, and its
 * touchController holds the shooting origin. Pieces and balls live in two id-keyed dictionaries
 * that every spawn, removal and bag item goes through. A JSON snapshot taken before each shot lets
 * StartGame(true) rebuild the board as an undo. The shooting, waiting and item-use flags raise
 * StateChanged and BallCountChanged so listeners can tell when a shot, skip or undo is allowed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using RaldaNo.Auth;
using RaldaNo.Sway;
using RaldaNo.Lang;
using UnityEngine.UI;

/// <summary>
/// GameDirector reaches this component through its stage99balls field, which Awake sets.
/// </summary>
public class GameStage99Balls : MonoBehaviour {
	/// <summary>
	/// Effect prefab shown for two seconds when no "brick"-tagged piece is left; when it is unset,
	/// CheckAllClear does nothing.
	/// </summary>
	public GameObject AllClearPref;
	/// <summary>
	/// Set when the final volley of a game has come back; it blocks IsReadyToShoot until InitGame
	/// clears it.
	/// </summary>
	bool IsGameEnd;

	void Awake()
	{
		GameDirector.Instance.stage99balls = this;
		bVelocityMin = true;
		velocityOfBalls = MinVelocityOfBalls;

		// When no UserAssets exists yet, one is created on a new GameObject so later reads of
		// asset (music, start stage, ball data) have an object to read.
		if (GameDirector.Instance.asset == null) {
			GameDirector.Instance.asset = new GameObject ("TemporaryUserAsset").AddComponent<UserAssets> ();
		}
	}

	void Start()
	{
		// The character is placed at the shooting origin before StartGame runs; later calls to
		// DrawCharacter reuse this object.
		DrawCharacter (GameDirector.Instance.playgroundSetting.boundInitShoot.center);

		if (GameDirector.Instance.asset.isMusicOff) {
			GetComponent<AudioSource> ().Pause ();
		}

		BrickArtSpawner = GameObject.Find ("SpawnBrickArt");
		// The picture index starts at the saved StartStage; GenerateBricksImage and the analytics
		// id both read it.
		currentImageModeStageIndex = GameDirector.Instance.asset.StartStage;

		StartGame (false);

		// A settings change rebuilds the whole game through SettingsUpdated. OnDestroy removes a
		// new delegate of the same form, which works because delegates compare by target and
		// method.
		GameDirector.Instance.SettingChanged += new EventHandler (OnSettingChangedToGameStage);
	}

	void OnDestroy()
	{
		// GameDirector may already be gone when the scene unloads, so the unsubscribe is guarded.
		if (GameDirector.Instance != null) {
			GameDirector.Instance.SettingChanged -= new EventHandler (OnSettingChangedToGameStage);
		}

		GetSessionScoreEvent ().OnDestroy ();
	}

	/// <summary>
	/// Unity calls this in the editor when inspector values change. It pushes both radii to live
	/// objects and reapplies the chosen speed, writing the plain speed without the speed-skill
	/// bonus.
	/// </summary>
	void OnValidate()
	{
		setBallRadius (radiusOfBall);
		setBrickRadius (radiusOfBrick);

		if (bVelocityMin) {
			this.velocityOfBalls = MinVelocityOfBalls;
		} else {
			this.velocityOfBalls = MaxVelocityOfBalls;
		}
	}

	/// <summary>
	/// Only the exact mode string "99balls" gets the 99balls score; every other mode, including
	/// "brickart" and "challenge", gets the image-mode score.
	/// </summary>
	public ISessionScore GetSessionScore()
	{
		if (GameDirector.Instance.GameMode == "99balls") {
			return Score;
		} else {
			return ScoreImage;
		}
	}

	/// <summary>
	/// Makes the same choice as GetSessionScore, typed as the event class. Both score fields are
	/// created with the component and never replaced, so a given mode always yields the same
	/// object.
	/// </summary>
	public SessionScoreEvent GetSessionScoreEvent()
	{
		if (GameDirector.Instance.GameMode == "99balls") {
			return Score;
		} else {
			return ScoreImage;
		}
	}

	ScoreFor99Balls Score = new ScoreFor99Balls();
	ScoreForImageMode ScoreImage = new ScoreForImageMode();

	#region event handler
	/// <summary>
	/// Hooked to the BrickDestroyed event of squares, edge bricks and triangles; 99balls adds
	/// SCORE_BRICK_DESTROYED per brick, image modes a flat 1.
	/// </summary>
	void OnBrickDestroyed(object sender, EventArgs e)
	{
		if (GameDirector.Instance.GameMode == "99balls") {
			GetSessionScore ().ReportScore( ScoreFor99Balls.SCORE_BRICK_DESTROYED );
		} else {
			GetSessionScore ().ReportScore(1);
		}
	}

	/// <summary>
	/// Hooked to the BrickFirstHit event of item pieces, scoring SCORE_ITEM_FIRSTHIT in 99balls and
	/// 1 otherwise.
	/// </summary>
	void OnItemBrickFirstHit(object sender, EventArgs e)
	{
		if (GameDirector.Instance.GameMode == "99balls") {
			GetSessionScore ().ReportScore( ScoreFor99Balls.SCORE_ITEM_FIRSTHIT );
		} else {
			GetSessionScore ().ReportScore(1);
		}
	}

	/// <summary>
	/// The extra ball joins the next volley, not the running one, because ShootBalls copies the
	/// count at launch.
	/// </summary>
	public void GetBall()
	{
		countOfBalls++;
	}

	void OnSettingChangedToGameStage(object sender, EventArgs e)
	{
		SettingsUpdated();
	}

	/// <summary>
	/// InitGame resets counts and clears the board, the radius push rebuilds the shooter, then
	/// StartGame builds a new board; StartGame calls InitGame a second time itself.
	/// </summary>
	void SettingsUpdated()
	{
		InitGame();

		setBallRadius(radiusOfBall);
		StartGame(false);

		UIBallDurationTextSizeAdjust();
	}

	public void UIBallDurationTextSizeAdjust()
	{
		// The pixels-per-unit is 700 × 1.356429 ≈ 949.5 divided by the cell length, so a
		// lengthOfCell of 1.0 gives about 949.5 and 0.5 gives about 1899; the text grows as cells
		// shrink.
		float baseWidth = 700.0f;
		float ratioWidth = 1.356429f;
		float customPixelsPerUnit = baseWidth * ratioWidth / GameDirector.Instance.playgroundSetting.lengthOfCell ;
		
		// Only an object named "CanvasBrickDuration" is adjusted; when none exists nothing
		// happens.
		GameObject canvasBrickDuration = GameObject.Find("CanvasBrickDuration");
		if (canvasBrickDuration != null) {
			canvasBrickDuration.GetComponent<CanvasScaler> ().dynamicPixelsPerUnit = customPixelsPerUnit;
		}
	}
	#endregion

	#region "Game Overall logic"
	/// <summary>
	/// Single undo slot holding the board as JSON. Each shot overwrites it and a restore does not
	/// clear it, so repeated undos restore the same snapshot.
	/// </summary>
	private string gamejsonToUndo = null;

	/// <summary>
	/// Called after RemoveBrick takes out a real brick.
	/// </summary>
	void CheckAllClear()
	{
		if (AllClearPref == null) {
			return;	
		}

		// Any remaining piece tagged "brick" means the board is not clear; items and other tags
		// are ignored.
		foreach (KeyValuePair<int, GameObject> item in bricks)
		{
			if (item.Value.tag == "brick") {
				return;
			}
		}

		// While a bag item runs, no effect, coin or score multiplier is given.
		if (bItemUsing == false) {
			GameDirector.Instance.CreatePrefUntil (AllClearPref, new Vector2(0f, 0f), 2.0f, null);
			GameDirector.Instance.asset.EarnClearAllCoin ();

			if (GameDirector.Instance.GameMode == "99balls") {
				Score.MultiplySessionScore (ScoreFor99Balls.SCORE_MULTIPLE_ALLCLEAR);
			}
		}
	}

	/// <summary>
	/// Resets per-game state and empties the board; StartGame generates the new one. The base count
	/// is 99 in "99balls" and 33 otherwise, plus 3 with skill 2. InstallSelectedBall then
	/// uninstalls and reinstalls the skill, so with skill 2 kept the count goes 102, 99, 102.
	/// </summary>
	public void InitGame()
	{
		if (GameDirector.Instance.GameMode == "99balls") {
			countOfBalls = INIT_COUNT_BALLS_99BALLS + (IsInstalledBallSkill (2) ? BALLSKILL_PLUS : 0);
		} else {
			countOfBalls = INIT_COUNT_BALLS_IMAGEMODE + (IsInstalledBallSkill (2) ? BALLSKILL_PLUS : 0);
		}
		IsGameEnd = false;

		bShooting = false;
		bBallWaiting = false;

		tryCount = 0;

		// Balls go first; RemoveAllBalls also clears bShooting and bBallWaiting.
		RemoveAllBalls();
		RemoveAllBricks();

		// Random brick and ball looks for this game; InstantiateBrick and InstantiateBall use them
		// only when no solo prefab is set.
		brickIdx = UnityEngine.Random.Range(0, BrickPrefabs.Length);

		int prevBallId = ballIdx;
		ballIdx = UnityEngine.Random.Range(0, BallPrefabs.Length);

		// The shooter preview is rebuilt only when the random ball look changed.
		if (ballIdx != prevBallId) {
			GameDirector.Instance.touchController.CreateShooter();
		}

		InstallSelectedBall();
	}

	/// <summary>
	/// Starts a game or, with isUndo, rolls back one shot. tryCount is kept before InitGame zeroes
	/// it. An undo sets it one lower because ShootBalls raised it after taking the snapshot:
	/// undoing the shot of round 2 leaves tryCount 1, and the banner shows round 2 again.
	/// </summary>
	public void StartGame(bool isUndo = false)
	{
		GameDirector.Instance.PlaySound (clipGameStart);

		int ctnBackup = this.tryCount;

		this.InitGame();

		// Image modes always begin shooting from the center of boundInitShoot.
		if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge") {
			GameDirector.Instance.touchController.guidePosStartFrom = GameDirector.Instance.playgroundSetting.boundInitShoot.center;
		}

		TryInitMoveCharacter();

		InitBrickCrashSound ();

		bool isRestored = false;
		// When no snapshot exists, LoadGameFromUndo returns false and a new random board is
		// generated, while tryCount and the score still take the undo path.
		if (isUndo) {
			isRestored = LoadGameFromUndo ();
		}

		if (isRestored == false) {
			GenerateBricks ();
		}

		// 99balls starts from the saved Score99Balls; image modes start from the number of pieces
		// just generated, items included.
		int initialScore = 0;
		if (GameDirector.Instance.GameMode == "99balls") {
			initialScore = GameDirector.Instance.asset.Score99Balls;
		} else {
			initialScore = bricks.Count;
		}

		if (isUndo) {
			this.tryCount = ctnBackup - 1;
			GetSessionScore().RestoreRound();
		} else {
			GetSessionScore().InitScore(initialScore);
			GetSessionScore().StartSession();
		}

		DisplayTextRound();

		if (isRestored) { //복원 실행되었으면 아래 초기화 과정 생략
			return;
		}

		// Reached only by a new game, so an undo neither resets the coins earned nor logs another
		// stage start.
		GameDirector.Instance.asset.stage_earned_coins = 0;
		Dictionary<string, string> m = EventLog.GetDefaultParam();
		if (GameDirector.Instance.GameMode == "99balls") {
			m.Add ("id", "0");
		} else {
			m.Add("id", currentImageModeStageIndex.ToString());
		}
		m.Add ("game_cnt", GameDirector.Instance.asset.gameCount.ToString ());
		m.Add ("ball_set", EventLog.GetBallInfo(BallsManager.Instance.GetSelectedBallInfo()));
        if (GameDirector.Instance.GameMode == "99balls") {
            m.Add ("category", "99balls");
        } else if (GameDirector.Instance.GameMode == "brickart") {
            m.Add ("category", "brickart");
        } else if (GameDirector.Instance.GameMode == "challenge") {
            m.Add ("category", "challenge");
        }

        Sway.trackEvent ("stage_beg", m);

		Dictionary<string, string> m2 = EventLog.GetDefaultParam();
		m2.Add ("game_cnt", GameDirector.Instance.asset.gameCount.ToString ());
		m2.Add ("ball_set", EventLog.GetBallInfo(BallsManager.Instance.GetSelectedBallInfo()));
        if (GameDirector.Instance.GameMode == "99balls") {
            m2.Add ("category", "99balls");
        } else if (GameDirector.Instance.GameMode == "brickart") {
            m2.Add ("category", "brickart");
        } else if (GameDirector.Instance.GameMode == "challenge") {
            m2.Add ("category", "challenge");
        }

        // Opens the timed stage_end event that EndGame later closes with the result.
        Sway.trackTimedEventBegin("stage_end", m2, true);
	}

	/// <summary>
	/// Closes the timed stage_end event with the result, coins earned and both score values. A
	/// separate reward event is sent only when this stage earned coins.
	/// </summary>
	public void EndGame(string result)
	{
		Dictionary<string, string> m = EventLog.GetDefaultParam();
		if (GameDirector.Instance.GameMode == "99balls") {
			m.Add ("id", "0");
		} else {
			m.Add("id", currentImageModeStageIndex.ToString());
		}
		m.Add ("result", result);
		m.Add ("inc_coin", GameDirector.Instance.asset.stage_earned_coins.ToString ());
		int score = GetSessionScore().GetScore();
		int ch_score = GetSessionScore().GetSessionScore();
		m.Add ("score", score.ToString());
		m.Add ("ch_score", ch_score.ToString ());
		Sway.trackTimedEventEnd ("stage_end", m);

		if (GameDirector.Instance.asset.stage_earned_coins > 0) {
            Dictionary<string, string> m2 = EventLog.GetDefaultParam ();
            if (GameDirector.Instance.GameMode == "99balls") {
                m2.Add ("category", "99balls");
            } else if (GameDirector.Instance.GameMode == "brickart") {
                m2.Add ("category", "brickart");
            } else if (GameDirector.Instance.GameMode == "challenge") {
                m2.Add ("category", "challenge");
            }
            m2.Add ("reward_type", "item");
            m2.Add ("ch_cash1", GameDirector.Instance.asset.stage_earned_coins.ToString());
			m2.Add ("ch_rs6", GameDirector.Instance.asset.stage_earned_coins.ToString ());
			Sway.trackEvent ("reward_else", m2);
		}
	}

	/// <summary>
	/// In image modes, a score worth at least one star records this picture as the max stage and
	/// saves its score; a zero-star result stores nothing.
	/// </summary>
	private void OnGameEnd()
	{
		if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge") {
			// Was IsEnableNext, which also needs a next picture: the last picture's result was never kept.
			bool isEnough = ScoreForImageMode.GetStarFromScore(currentImageModeStageIndex, GetSessionScore().GetScore()) > 0;
			if (isEnough) {
				if (GameDirector.Instance.GameMode == "brickart") {
					GameDirector.Instance.asset.BrickArtMaxStageIndex = currentImageModeStageIndex;
					GameDirector.Instance.asset.SetBrickArtScore ( currentImageModeStageIndex, GetSessionScore().GetScore( ) );
				} else {
					GameDirector.Instance.asset.ChallengeMaxStageIndex = currentImageModeStageIndex;
					GameDirector.Instance.asset.SetChallengeScore ( currentImageModeStageIndex, GetSessionScore().GetScore( ) );
				}
			}
		}

		GameDirector.Instance.PlaySound (clipGameEnd);
		// The rest runs in a coroutine so the greyed board stays visible for 1.5 s before the
		// dialog opens.
		StartCoroutine (_OnGameEnd ());
	}

	IEnumerator _OnGameEnd()
	{
		GetSessionScore().EndSession();

		ChangeBrickToGrey (true);
		yield return new WaitForSeconds(1.5f);
		this.ShowGameEnd ();
	}

	/// <summary>
	/// Pieces without a GeneralBrick are skipped.
	/// </summary>
	void ChangeBrickToGrey(bool bGrey)
	{
		foreach (KeyValuePair<int, GameObject> item in this.bricks)
		{
			GeneralBrick gb = item.Value.GetComponent<GeneralBrick> ();
			if (gb != null) {
				gb.ChangeColorToGrey (bGrey);
			}
		}
	}

	/// <summary>
	/// Opens the end dialog for the mode; its Closed event leads to OnGameEndClosed, which starts
	/// the next game.
	/// </summary>
	void ShowGameEnd()
	{
		if (GameDirector.Instance.GameMode == "99balls") {
			GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog ("CanvasPopupGameEnd99Balls", true);
			UIPopupEnd99Balls popupScript = obj.GetComponent<UIPopupEnd99Balls>();
			popupScript.Closed += new System.EventHandler(OnGameEndClosed);
		} else {
			GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog ("CanvasPopupGameEndImageMode", true);
			UIPopupEndImageMode popupScript = obj.GetComponent<UIPopupEndImageMode>();
			popupScript.Closed += new System.EventHandler(OnGameEndClosed);
		}
	}

	/// <summary>
	/// Logs the result as "gameover", then starts a new game.
	/// </summary>
	void OnGameEndClosed(System.Object sender, EventArgs e)
	{
		EndGame ("gameover");

		List<GameObject> brickToRemove = new List<GameObject>();
		foreach (KeyValuePair<int, GameObject> item in bricks)
		{
			GeneralBrick g = item.Value.GetComponent<GeneralBrick> ();
			if (g.x >= GameDirector.Instance.playgroundSetting.countOfColumns - 1
				&& g.x <= GameDirector.Instance.playgroundSetting.countOfColumns + 1) {
				brickToRemove.Add (item.Value);
			}
		}

		StartGame (false);
	}
	#endregion

	#region "UNDO"
	/// <summary>
	/// Runs through StartGame so the board, round counter, round banner and score roll back
	/// together.
	/// </summary>
	public void UndoGame()
	{
		StartGame (true);
	}

	/// <summary>
	/// ShootBalls calls this before raising tryCount, so the snapshot holds the board as it was
	/// before the shot.
	/// </summary>
	public void SaveGameToUndo()
	{
		this.gamejsonToUndo = this.CaptureGame ().ToJson ();
	}

	/// <summary>
	/// Returns false when no snapshot exists; otherwise it reads the JSON as SavedDataABB and
	/// returns the result of RestoreGame.
	/// </summary>
	public bool LoadGameFromUndo()
	{
		if (this.gamejsonToUndo == null) {
			return false;
		}

		SavedData data;
		bool res = false;

		data = SavedData.FromJson<SavedDataABB> (this.gamejsonToUndo);
		res = this.RestoreGame (data);

		return res;
	}

	/// <summary>
	/// Only SavedDataABB is accepted; any other SavedData returns false and changes nothing. On
	/// success it restores the ball count, the pieces and the shooting point, and moves the
	/// character there.
	/// </summary>
	public bool RestoreGame(SavedData data)
	{
		SavedDataABB data2 = data as SavedDataABB;
		if (data2 != null) {
			this.countOfBalls = data2.countOfBalls;
			this.RestoreBrickFromSavedData (data2);
			GameDirector.Instance.touchController.guidePosStartFrom = data2.shootPos;
			DrawCharacter (data2.shootPos);
			return true;
		}

		return false;
	}

	public SavedData CaptureGame()
	{
		return SavedDataABB.FromGameStage (this);
	}

	/// <summary>
	/// Adds the saved pieces to the current board, which StartGame has already emptied through
	/// InitGame.
	/// </summary>
	void RestoreBrickFromSavedData(SavedDataABB saved)
	{
		foreach (var item in saved.gameUnits) {
			this.RestoreUnit (item);
		}
	}

	/// <summary>
	/// x, y and duration are stored as text and read with int.Parse, which throws on text that is
	/// not a number. The colour level is not saved and is rolled again from 2 to 6: a Random.value
	/// of 0.5 gives 2+(int)2.4975 = 4. Unknown unit types are skipped.
	/// </summary>
	void RestoreUnit(GameUnit unit)
	{
		switch (unit.type) {
		case "brick":
			RestoreBrick (int.Parse (unit.x), int.Parse (unit.y), int.Parse (unit.duration), 2+(int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick");
			break;
		case "brick_lb":
			RestoreBrick (int.Parse (unit.x), int.Parse (unit.y), int.Parse (unit.duration), 2+(int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick_lb");
			break;
		case "brick_lt":
			RestoreBrick (int.Parse (unit.x), int.Parse (unit.y), int.Parse (unit.duration), 2+(int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick_lt");
			break;
		case "brick_rb":
			RestoreBrick (int.Parse (unit.x), int.Parse (unit.y), int.Parse (unit.duration), 2+(int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick_rb");
			break;
		case "brick_rt":
			RestoreBrick (int.Parse (unit.x), int.Parse (unit.y), int.Parse (unit.duration), 2+(int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick_rt");
			break;
		case "item":
			RestoreItem (int.Parse (unit.x), int.Parse (unit.y), unit.item, unit.clr);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Squares come from InstantiateBrick and other tags from the matching edge prefab. The saved
	/// colour is "r#g#b#a" with parts from 0 to 255: "255#128#0#255" becomes (1, 0.502, 0, 1). Null
	/// or empty text keeps the look of the colour level.
	/// </summary>
	void RestoreBrick(int x, int y, int duration, int colorLevel, string clrformat, string tag = "brick")
	{
		GameObject obj;
		if (tag == "brick") {
			obj = InstantiateBrick(Vector2.zero);
		} else {
			obj = InstantiateBrickEdge(tag, Vector2.zero);
		}

		Brick brick = obj.GetComponent<Brick> ();
		brick.x = x;
		brick.y = y;
		brick.duration = duration;
		brick.SetColorLevel (colorLevel);
        // A malformed colour text is caught here, and the brick keeps the colour of its level.
        try {
            if ( clrformat!=null && clrformat.Length > 0 ) {
                string[] rgba = clrformat.Split('#');
                if (rgba != null && rgba.Length >= 3) {
                    Color clr = new Color(float.Parse(rgba[0])/255, float.Parse(rgba[1])/255, float.Parse(rgba[2])/255, float.Parse(rgba[3])/255);
                    brick.SetBrickColorExtern(clr);
                }
            }
        } catch ( Exception ) {
        }
		// The id is appended to the name and keys the bricks dictionary, where Dictionary.Add
		// throws on a duplicate id.
		obj.name = obj.name + "_" + brick.id;
		bricks.Add (brick.id, obj);

		// Restored bricks score in the same way as new ones.
		brick.BrickDestroyed += new EventHandler (OnBrickDestroyed);
	}

	/// <summary>
	/// Unknown item names fall back to the ball item, and when the chosen prefab field is unset
	/// nothing is created. clrformat must not be null, since its Length is read directly.
	/// </summary>
	void RestoreItem(int x, int y, string item_name, string clrformat)
	{
		GameObject obj = this.BrickItemBallPrefab;

		switch (item_name) {
		case "it_coin":obj = this.BrickItemCoinPrefab; break;
		case "it_cross":obj = this.BrickItemCrossPrefab; break;
		case "it_cross_v":obj = this.BrickItemCrossVPrefab; break;
		case "it_cross_h":obj = this.BrickItemCrossHPrefab; break;
		case "it_random":obj = this.BrickItemRandomPrefab; break;
		case "it_bounce":obj = this.BrickItemBouncePrefab; break;
		case "it_double":obj = this.BrickItemDoublePrefab; break;
		case "it_hole":obj = this.BrickItemHolePrefab; break;
		case "it_bomb":obj = this.BrickItemBoomPrefab; break;
		default:obj = this.BrickItemBallPrefab; break;
		}

		if (obj != null) {
			GameObject tile = Instantiate (obj, Vector2.zero, Quaternion.identity);

			GeneralBrick item = tile.GetComponent<GeneralBrick> ();
			item.x = x;
			item.y = y;

			bricks.Add (item.id, tile);

			item.BrickFirstHit += new EventHandler (OnItemBrickFirstHit);

			// The colour is read as in RestoreBrick. Cross, cross_v, cross_h and double items also
			// get a cover in the inverted colour: (0.2, 0.6, 1.0) gives (0.8, 0.4, 0.0) at full
			// alpha.
			if (clrformat.Length > 0) {
				string[] rgba = clrformat.Split('#');
				if (rgba != null && rgba.Length >= 3) {
					Color clr = new Color(float.Parse(rgba[0])/255, float.Parse(rgba[1])/255, float.Parse(rgba[2])/255, float.Parse(rgba[3])/255);
					item.SetBrickColorExtern(clr);
					if (item.tag == "it_cross" || item.tag == "it_cross_v" || item.tag == "it_cross_h" || item.tag == "it_double") {
						
						Transform tcover = item.transform.Find ("RenderGroup/cover");
						if (tcover != null) {
							Color bclr = clr;
							tcover.GetComponent<SpriteRenderer> ().color = new Color(1.0f - bclr.r, 1.0f-bclr.g, 1.0f-bclr.b, 1.0f);						
						}
					}
				}
			}

		}
	}

	#endregion

	/// <summary>
	/// True while a bag item coroutine runs; it blocks IsReadyToShoot and the all-clear reward.
	/// </summary>
	bool _bItemUsing = false;
	public bool bItemUsing { 
		get {
			return this._bItemUsing;
		}
		// Every change raises StateChanged and BallCountChanged so listeners can check readiness
		// again.
		private set {
			this._bItemUsing = value;

			this.OnStateChanged (System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// Balls added by the double bag item, kept so that the same number can be taken back.
	/// </summary>
	int _ballsDoubled = 0;
	bool _isBallDouble = false;
	public bool isBallDouble { 
		get {
			return this._isBallDouble;
		}
		// Setting true adds the current count again and records it, so 10 balls become 20 with 10
		// recorded. Setting false subtracts the recorded amount, so balls picked up meanwhile
		// stay: 20 plus one pickup is 21, then 11. A second true would double again, which is why
		// UseBagItem_BallsX2 checks first.
		private set {
			this._isBallDouble = value;
			if (this._isBallDouble == true) {
				this._ballsDoubled = countOfBalls;
				countOfBalls += this._ballsDoubled;
			} else {
				countOfBalls -= this._ballsDoubled;
			}
		}
	}

	#region event for state

	/// <summary>
	/// Carries tryCount after ShootBalls has raised it, so the first shot reports 1.
	/// </summary>
	public class EventArgsBallShootStarted : System.EventArgs {
		public int tryCount;

		public EventArgsBallShootStarted(int count) {
			tryCount = count;
		}
	}
	public delegate void EventHandlerBallShootStarted(object sender, EventArgsBallShootStarted e);
	public event EventHandlerBallShootStarted BallShootStarted;
	public virtual void OnBallShootStarted(EventArgsBallShootStarted e)
	{
		if (BallShootStarted != null) {
			BallShootStarted(this, e);
		}
	}

	/// <summary>
	/// Banner data: Round is tryCount+1 and MaxRound is TRY_MAXCOUNT_BRICKART.
	/// </summary>
	public class EventArgsRoundTextAppeared : System.EventArgs {
		public EventArgsRoundTextAppeared(int _round, int _maxRound) {
			Round = _round;
			MaxRound = _maxRound;
		}
		public int Round { get; set; } 
		public int MaxRound { get; set; }
	}
	public delegate void EventHandlerRoundTextAppeared(object sender, EventArgsRoundTextAppeared e);
	public event EventHandlerRoundTextAppeared RoundTextAppeared;
	public virtual void OnRoundTextAppeared(EventArgsRoundTextAppeared e)
	{
		if (RoundTextAppeared != null) {
			RoundTextAppeared(this, e);
		}
	}

	public event EventHandler StateChanged;
	public class EventBallCountChanged : System.EventArgs {
		public bool IsReadyToShoot;
		public int remainedCounts;
		public int ownedCounts;
		public EventBallCountChanged() { }
	}
	public event EventHandler BallCountChanged;
	/// <summary>
	/// Raises BallCountChanged with the owned count before StateChanged. remainedCounts stays 0
	/// here; only the volley coroutine fills it.
	/// </summary>
	public virtual void OnStateChanged(EventArgs e)
	{
		EventBallCountChanged ev = new EventBallCountChanged();
		ev.IsReadyToShoot = this.IsReadyToShoot ();
		ev.ownedCounts = this._countOfBalls;
		this.OnBallCountChanged (ev);

		EventHandler handler1 = StateChanged;
		if (handler1 != null) {
			handler1(this, e);
		}
	}

	public virtual void OnBallCountChanged(EventArgs e)
	{
		EventHandler handler = BallCountChanged;
		if (handler != null) {
			handler(this, e);
		}
	}

	/// <summary>
	/// True from launch until the last ball of the volley leaves, or until RemoveAllBalls clears
	/// it.
	/// </summary>
	bool _bShooting = false;
	bool bShooting
	{ 
		get {
			return this._bShooting;
		}
		set {
			this._bShooting = value;

			this.OnStateChanged (System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// True from launch until every ball is back or removed, so the next shot stays blocked while
	/// balls still move.
	/// </summary>
	bool _bBallWaiting = false;
	bool bBallWaiting 
	{
		get {
			return this._bBallWaiting;
		}
		set {
			this._bBallWaiting = value;

			this.OnStateChanged (System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// Set by the first ball to return, so only that ball picks the next origin; CheckToGoNextStage
	/// clears it.
	/// </summary>
	bool _bFirstBallReturned = false;
	bool bFirstBallReturned
	{
		get {
			return this._bFirstBallReturned;
		}
		set {
			this._bFirstBallReturned = value;

			this.OnStateChanged (System.EventArgs.Empty);
		}
	}

	/// <summary>
	/// A shot needs all of these: no pause, no open dialog, no volley launching or returning, a
	/// game still running, and no bag item in progress.
	/// </summary>
	public bool IsReadyToShoot()
	{
		return GameDirector.Instance.IsPaused == false
			&& this.bShooting == false
			&& this.bBallWaiting == false
			&& GameDirector.Instance.dialogs.IsDlgShowing () == false
			&& this.IsGameEnd == false
			&& this.bItemUsing == false;
	}

	/// <summary>
	/// Skipping is offered only while a volley is launching or returning.
	/// </summary>
	public bool IsReadyToSkipNext()
	{
		return GameDirector.Instance.IsPaused == false
			&& GameDirector.Instance.dialogs.IsDlgShowing () == false
			&& ( this.bShooting || this.bBallWaiting );
	}

	/// <summary>
	/// Same test as skipping, and a snapshot must also exist.
	/// </summary>
	public bool IsReadyToUndo()
	{
		return GameDirector.Instance.IsPaused == false
			&& GameDirector.Instance.dialogs.IsDlgShowing () == false
			&& ( this.bShooting || this.bBallWaiting ) && this.gamejsonToUndo != null;
	}

	public bool IsShooting()
	{
		return this.bShooting;
	}

	/// <summary>
	/// Returns the live dictionary, not a copy, so a caller that changes it changes the board.
	/// </summary>
	public Dictionary<int,GameObject> GetBrickState()
	{
		return this.bricks;
	}

	#endregion


	#region show text "Round 2"
	/// <summary>
	/// Round limit for image modes; CheckToGoNextStage ends the game once tryCount reaches it.
	/// </summary>
	public static int TRY_MAXCOUNT_BRICKART = 3;
	public GameObject TextRoundPref;

	/// <summary>
	/// Shows "round n / max" for 1.5 s, in image modes only. n is tryCount+1, so after the first
	/// volley (tryCount 1) it shows round 2. Any exception, such as a missing "Text" child, is
	/// swallowed and the event is not raised.
	/// </summary>
	void DisplayTextRound()
	{
		if (GameDirector.Instance.GameMode != "brickart" && GameDirector.Instance.GameMode != "challenge") {
			return;
		}

		if (TextRoundPref != null) {
			try {
				GameObject pref = GameObject.Instantiate (TextRoundPref, GameDirector.Instance.playgroundSetting.boundInitShoot.center + new Vector3(0, 1.7f, 0), Quaternion.identity);
				pref.transform.Find ("Text").GetComponent<Text> ().text = MText.GetStr ("mode_challenge_round") + " " + (tryCount+1).ToString () + " / " + TRY_MAXCOUNT_BRICKART;

				EventArgsRoundTextAppeared e = new EventArgsRoundTextAppeared( tryCount +1, TRY_MAXCOUNT_BRICKART);
				this.OnRoundTextAppeared (e);

				StartCoroutine (_DeleteTextRoundObj (pref));
			} catch (Exception) {
			}
		}
	}

	IEnumerator _DeleteTextRoundObj(GameObject obj)
	{
		yield return new WaitForSeconds (1.5f);
		DestroyObject (obj);
	}
	#endregion

	#region Bricks generation
	/// <summary>
	/// Stays -1 until Start copies asset.StartStage into it.
	/// </summary>
	public int currentImageModeStageIndex = -1;
	/// <summary>
	/// Hit points for pieces in the earlier generated rows and in the last one; picture boards use
	/// the same pair for inner and outer pieces.
	/// </summary>
	public int DURATION_BRICK_INLINE = 49;
	public int DURATION_BRICK_LASTLINE = 98;
	public bool EnablePresetSetting = true;

	/// <summary>
	/// Per-cell chance of a brick: the inline value for rows before GEN_BRICK_LAST_LINE and the
	/// last-line value for that row.
	/// </summary>
	public float GEN_BRICK_PROB_INLINE = 0.7f;
	public float GEN_BRICK_PROB_LASTLINE = 0.8f;
	public float BRICK_X2_PROB = 0.33f;
	public float BRICK_X15_PROB = 0.33f;
	public float BRICK_UNKNOWN_PROB = 0.1f;
	/// <summary>
	/// Rows from GEN_BRICK_FIRST_LINE to GEN_BRICK_LAST_LINE inclusive are filled, 1 to 6 by
	/// default.
	/// </summary>
	public int GEN_BRICK_FIRST_LINE = 1;
	public int GEN_BRICK_LAST_LINE = 6;

	public float GEN_ITEMBALL_PROB = 0.5f;
	/// <summary>
	/// Chance that one cell of a row gets an item; on picture boards, the chance that an inner
	/// piece becomes an item.
	/// </summary>
	public float GEN_ITEMETC_PROB_INLINE = 0.4f;

	/// <summary>
	/// Cumulative weights for ChooseItemETCPref; the part of the roll above their sum gives a coin
	/// item.
	/// </summary>
	public float ITEMETC_BOUNCE_PROB = 0.15f;
	public float ITEMETC_CROSS_PROB = 0.15f;
	public float ITEMETC_DOUBLE_PROB = 0.15f;
	public float ITEMETC_HOLE_PROB = 0.15f;
	public float ITEMETC_RANDOM_PROB = 0.15f;

	public GameObject[] BrickPrefabs;
	public GameObject BrickPrefabSolo;

	GameObject BrickArtSpawner = null;

	/// <summary>
	/// Every piece on the board, bricks and items alike, keyed by its GeneralBrick id.
	/// </summary>
	Dictionary<int,GameObject> bricks = new Dictionary<int, GameObject>();

	// with InitGame
	private int brickIdx = 0;

	/// <summary>
	/// Builds the board from picture currentImageModeStageIndex and returns false only when
	/// resizing fails, which makes GenerateBricks use random rows. Every visible pixel is first
	/// placed as a brick; a second pass then turns some into items or triangles and sets hit
	/// points.
	/// </summary>
	bool GenerateBricksImage()
	{
		int DUR_INLINE = DURATION_BRICK_INLINE;
		int DUR_LASTLINE = DURATION_BRICK_LASTLINE;
		float GEN_ITEMETC_PROB_NON_EDGE = GEN_ITEMETC_PROB_INLINE;
		float GEN_ITEMETC_PROB_EDGE = GEN_ITEMETC_PROB_LASTLINE;
		// Challenge presets tie hit points to the stage index: stage 42 gives 12 inside and 6
		// outside, stage 250 gives 25 and 13.
		if (GameDirector.Instance.GameMode == "challenge" && EnablePresetSetting ) {
			if (currentImageModeStageIndex < 30) {
				DUR_INLINE = 10;
				DUR_LASTLINE = 5;
			} else if (currentImageModeStageIndex < 50) {
				DUR_INLINE = 12;
				DUR_LASTLINE = 6;
			} else if (currentImageModeStageIndex < 100) {
				DUR_INLINE = 15;
				DUR_LASTLINE = 7;
			} else if (currentImageModeStageIndex < 200) {
				DUR_INLINE = 20;
				DUR_LASTLINE = 10;
			} else {
				DUR_INLINE = 25;
				DUR_LASTLINE = 13;
			}
		}

		ConvertImageToBrick convScript = BrickArtSpawner.GetComponent<ConvertImageToBrick>();
		ConvertImageToBrick.BrickArtInfo baInfo = convScript.GetBrickArt (currentImageModeStageIndex);

		Color[] arrBrickArt = baInfo.Pixels;
		int imgWidth = baInfo.width;
		int imgHeight = baInfo.height;

		// resize when size of image is bigger than column,row
		if (imgWidth > GameDirector.Instance.playgroundSetting.countOfColumns
			|| imgHeight > GameDirector.Instance.playgroundSetting.countOfRows)
		{
			// resize brick art
			bool bResized = convScript.ResizeBrickArt(baInfo, GameDirector.Instance.playgroundSetting.countOfColumns, GameDirector.Instance.playgroundSetting.countOfColumns);
			// A failed resize stops the picture board here.
			if (bResized == false) {
				return false;
			}

			// after resize
			arrBrickArt = baInfo.Pixels;
			imgWidth = baInfo.width;
			imgHeight = baInfo.height;
		}

		// Centers the picture: 7 columns and a width of 4 leave a margin of 3, so the start is
		// ceil(1.5) = 2 and columns 2 to 5 are used. Rows start one further down.
		int xMargin = GameDirector.Instance.playgroundSetting.countOfColumns - imgWidth;
		int yMargin = GameDirector.Instance.playgroundSetting.countOfColumns - imgHeight;

		int xStart = xMargin > 0 ? Mathf.CeilToInt (xMargin / 2.0f) : 0;
		int yStart = (yMargin > 0 ? Mathf.CeilToInt (yMargin / 2.0f) : 0) + 1;


		int CountOfColums = GameDirector.Instance.playgroundSetting.countOfColumns;
		int CountOfRows = GameDirector.Instance.playgroundSetting.countOfRows;

		// Holds brick ids by cell, with 0 for empty. It is one larger than the smaller board side,
		// so the y+1 lookup below stays inside it.
		int minRowOrColumn = Mathf.Min (CountOfColums, CountOfRows);
		// id 0 means null
		int[,] grid = new int[minRowOrColumn + 1, minRowOrColumn + 1];// grid for bricks

		for (int i = 0; i < imgWidth; i++) {
			for (int j = 0; j < imgHeight; j++) {
				// Counting from the array's end equals array row h-1-j and column w-1-i; placing
				// at column xStart+w-1-i keeps left to right, so only rows are flipped. With w 3
				// and h 2, i 0 and j 0 read index 5, row 1 column 2, placed at column xStart+2.
				Color pixel = arrBrickArt [(arrBrickArt.Length - 1) - (j * imgWidth + i)];

				// Pixels with alpha above 0.2 become level-7 bricks tinted with the pixel colour;
				// their final hit points are set in the next pass.
				if (pixel.a > 0.2f) {
					int duration = Mathf.Max (DUR_LASTLINE, DUR_INLINE);
					GameObject brickObj = NewBrick (yStart + j, xStart + imgWidth - 1 - i, duration);
					Brick brick = (Brick)brickObj.GetComponent (typeof(Brick));
					grid [yStart + j, xStart + imgWidth - 1 - i] = brick.id;

					// only x level
					brick.SetColorLevel (7);
					brick.SetBrickColorExtern (pixel);
				}
			}
		}

		List<int> bricksSwitchToItem = new List<int> ();
		List<GameObject> newItemEtc = new List<GameObject> ();
		List<int> bricksKeys = new List<int>(bricks.Keys); // to avoid exception within foreach
		// Changes are gathered in two lists and applied after the loop, because the dictionary
		// cannot change while it is being enumerated.
		foreach (KeyValuePair<int,GameObject> ap in bricks) {
			GameObject brickObj = ap.Value;
			Brick brick = (Brick)brickObj.GetComponent (typeof(Brick));

			int x = brick.x;
			int y = brick.y;

			// Only pieces inside the square grid are classified; others keep their first hit
			// points.
			if (x < minRowOrColumn && y < minRowOrColumn) {
				bool bLeftEdge = false;
				bool bRightEdge = false;
				bool bTopEdge = false;
				bool bBottomEdge = false;
				// A side counts as closed when it is off the grid or has a neighbour. The bottom
				// counts only with a real neighbour, so bricks in the last grid row are never
				// inner.
				if (x - 1 < 0 || grid [x - 1, y] != 0) {
					bLeftEdge = true;
				}
				if (x + 1 >= minRowOrColumn || grid [x + 1, y] != 0) {
					bRightEdge = true;
				}
				if (y - 1 < 0 || grid [x, y - 1] != 0) {
					bTopEdge = true;
				}
				if (grid [x, y + 1] != 0) {
					bBottomEdge = true;
				}
				if (y + 1 >= minRowOrColumn) {
					bBottomEdge = false;
				}

				// Inner pieces become items with the inline item chance, or else get DUR_INLINE,
				// doubled in brickart from stage 50. All other pieces use the last-line chance and
				// DUR_LASTLINE.
				if (bLeftEdge && bRightEdge && bTopEdge && bBottomEdge) { // center bricks
					if (UnityEngine.Random.value < GEN_ITEMETC_PROB_NON_EDGE) {
						newItemEtc.Add ( this.SwitchBrickToItem (brick));
						bricksSwitchToItem.Add (brick.id);
						continue;
					} else {
						brick.duration = DUR_INLINE;
						if (GameDirector.Instance.GameMode == "brickart" && currentImageModeStageIndex >= 50) {
							brick.duration = DUR_INLINE*2;
						}
					}
				} else { // other bricks
					if (UnityEngine.Random.value < GEN_ITEMETC_PROB_EDGE) {
						newItemEtc.Add ( this.SwitchBrickToItem (brick));
						bricksSwitchToItem.Add (brick.id);
						continue;
					} else {
						brick.duration = DUR_LASTLINE;
					}
				}

				// Only real neighbours count here. A brick open on exactly two adjacent sides
				// becomes the triangle facing them: no left or bottom neighbour but both top and
				// right gives TRIANGLE_LEFTBOTTOM. Its id is queued for removal, and the triangle
				// joins under its own id.
				if (EnableTriangleBrick) {
					// check about the triangle
					bool rLeft = false, rRight = false, rTop = false, rBottom = false;
					if (x - 1 >= 0 && grid [x - 1, y] != 0) {
						rLeft = true;
					}
					if (x + 1 < minRowOrColumn && grid [x + 1, y] != 0) {
						rRight = true;
					}
					if (y - 1 >= 0 && grid [x, y - 1] != 0) {
						rTop = true;
					}
					if (y + 1 < minRowOrColumn && grid[x, y + 1] != 0 ) {
						rBottom = true;
					}

					Debug.Log(string.Format("brick.id[{0}], rleft:{1}, rright:{2}, rtop:{3}, rbottom:{4}", brick.id, rLeft, rRight, rTop,rBottom));
					// for different 4 kinds of triangle
					// rLeft false, rBottom false, rTop true, rRight true -> leftBottom
					if (rLeft == false && rBottom == false && rTop == true && rRight == true) {
						newItemEtc.Add ( this.SwitchSquareToTriangle (brick, TRIANGLE_LEFTBOTTOM));
						bricksSwitchToItem.Add (brick.id);
					} else if (rLeft == true && rBottom == true && rTop == false && rRight == false) {
						newItemEtc.Add ( this.SwitchSquareToTriangle (brick, TRIANGLE_RIGHTTOP));
						bricksSwitchToItem.Add (brick.id);
					} else if (rLeft == false && rTop == false && rRight == true && rBottom == true) {
						newItemEtc.Add ( this.SwitchSquareToTriangle (brick, TRIANGLE_RIGHTBOTTOM));
						bricksSwitchToItem.Add (brick.id);
					} else if (rLeft == true && rTop == true && rRight == false && rBottom == false) {
						newItemEtc.Add ( this.SwitchSquareToTriangle (brick, TRIANGLE_LEFTTOP));
						bricksSwitchToItem.Add (brick.id);
					}
				}
			}
		}

		// Replaced squares leave through RemoveBrick, which can run CheckAllClear.
		foreach (int removeKey in bricksSwitchToItem) {
			RemoveBrick (removeKey);
		}

		// Items and triangles made in this pass were not registered when created, so this is where
		// they join the board.
		foreach (GameObject item in newItemEtc) {
			bricks.Add (item.GetComponent<GeneralBrick>().id, item);
		}

		return true;
	}

	/// <summary>
	/// Replaces a square with a random item from ChooseItemETCPref in the same cell, scaled to 0.9.
	/// The square's handler is detached first, so it no longer reports to OnBrickDestroyed.
	/// Non-coin items take the square's colour, and cross, cross_v, cross_h and double items also
	/// get an inverted cover.
	/// </summary>
	GameObject SwitchBrickToItem(Brick brick)
	{
		brick.BrickDestroyed -= new EventHandler (OnBrickDestroyed);
	
		GameObject itemobj = NewItemEtcByTagName(brick.x, brick.y, "it_cross");
		if (itemobj.tag != "it_coin") {
			GeneralBrick g = itemobj.GetComponent<GeneralBrick> ();
			g.SetBrickColorExtern (brick.GetBrickColorExtern ());

			if (itemobj.tag == "it_cross" || itemobj.tag == "it_cross_v" || itemobj.tag == "it_cross_h" || itemobj.tag == "it_double") {

				Transform tcover = itemobj.transform.Find ("RenderGroup/cover");
				if (tcover != null) {
					Color bclr = brick.GetBrickColorExtern ();
					tcover.GetComponent<SpriteRenderer> ().color = new Color(1.0f - bclr.r, 1.0f - bclr.g, 1.0f - bclr.b , 1.0f);	
				}
			}
		} 

		itemobj.transform.localScale = new Vector2 (0.9f, 0.9f);
		return itemobj;
	}

	#region TriangleBricks
	// Kind of triangle to create
	private const int TRIANGLE_LEFTTOP = 1;
	private const int TRIANGLE_LEFTBOTTOM = 2;
	private const int TRIANGLE_RIGHTTOP = 3;
	private const int TRIANGLE_RIGHTBOTTOM = 4;
	public GameObject BrickPrefabLeftTop;
	public GameObject BrickPrefabRightTop;
	public GameObject BrickPrefabLeftBottom;
	public GameObject BrickPrefabRightBottom;
	public bool EnableTriangleBrick = false;
	/// <summary>
	/// Makes the triangle for Kind with the square's cell, hit points and colour, at level 7 and
	/// with its own scoring handler; an unknown Kind uses the left-top prefab. The caller registers
	/// the triangle and removes the square.
	/// </summary>
	GameObject SwitchSquareToTriangle(Brick brick, int Kind)
	{
		GameObject prefab = BrickPrefabLeftTop;
		Vector3 rotate = new Vector3 (0.0f, 0.0f, 0.0f);
		switch(Kind)
		{
		case TRIANGLE_LEFTTOP:
			prefab = BrickPrefabLeftTop;
			break;
		case TRIANGLE_LEFTBOTTOM:
			prefab = BrickPrefabLeftBottom;
			break;
		case TRIANGLE_RIGHTTOP:
			prefab = BrickPrefabRightTop;
			break;
		case TRIANGLE_RIGHTBOTTOM:
			prefab = BrickPrefabRightBottom;
			break;
		}

		Bounds rect = GameDirector.Instance.playgroundSetting.getBoundsCell(brick.x, brick.y);
		GameObject brickObj = GameObject.Instantiate(prefab);
		Brick newBrick = (Brick)brickObj.GetComponent (typeof(Brick));
		newBrick.name = newBrick.name + "_" + brick.id;
		newBrick.x = brick.x;
		newBrick.y = brick.y;
		newBrick.duration = brick.duration;
		newBrick.BrickDestroyed += new EventHandler (OnBrickDestroyed);
		newBrick.SetColorLevel(7);
		newBrick.SetBrickColorExtern (brick.GetBrickColorExtern ());

		// detach the old brick
		brick.BrickDestroyed -= new EventHandler (OnBrickDestroyed);
		
		return brickObj;
	}
	#endregion

	// x: line number from top
	private void GenerateBricks()
	{
		// A picture spawner in the scene selects picture boards; random rows are used when there
		// is none or GenerateBricksImage fails.
		if ( BrickArtSpawner != null) {
			bool bGeneratedBrickArt = this.GenerateBricksImage ();
			if (bGeneratedBrickArt) {
				return;
			}
		}

		int GEN_BRICK_FIRST = GEN_BRICK_FIRST_LINE;
		int GEN_BRICK_LAST = GEN_BRICK_LAST_LINE;
		float GEN_ITEMETC_PROB_NON_EDGE = GEN_ITEMETC_PROB_INLINE;
		float GEN_ITEMETC_PROB_EDGE = GEN_ITEMETC_PROB_LASTLINE;
		float GEN_BRICK_PROB_NON_EDGE = GEN_BRICK_PROB_INLINE;
		float GEN_BRICK_PROB_EDGE = GEN_BRICK_PROB_LASTLINE;
		int DUR_INLINE = DURATION_BRICK_INLINE;
		int DUR_LASTLINE = DURATION_BRICK_LASTLINE;

		// For each row, at most one random cell gets an item. One more random cell is kept out
		// only if no item took one, and every remaining cell rolls for a brick. For example, 7
		// columns with an item at column 3 leave 6 cells to roll.
		for (int i = GEN_BRICK_FIRST; i <= GEN_BRICK_LAST; i++) {
			int cntCol = GameDirector.Instance.playgroundSetting.countOfColumns; 

			// list of x
			List<int> possibleLocation = new List<int>();
			for (int j = 0; j < cntCol; j++) {
				possibleLocation.Add (j);
			}

			// item
			float itemProb = ( i < GEN_BRICK_LAST ? GEN_ITEMETC_PROB_NON_EDGE : GEN_ITEMETC_PROB_EDGE );
			if (UnityEngine.Random.value < itemProb) {
				// The index is (int)(value·0.99·count), so with 7 cells it lies in 0 to 6 even
				// when value is 1.
				int vJ = possibleLocation[(int)(UnityEngine.Random.value * 0.99f * possibleLocation.Count)];
				this.NewItemEtc (i , vJ );
				possibleLocation.Remove (vJ);
			}

			// keep at least one free cell in the line
			if (possibleLocation.Count >= cntCol) {
				int removeX = possibleLocation[(int)(UnityEngine.Random.value * 0.99f * possibleLocation.Count)];
				possibleLocation.Remove (removeX);
			}

			// brick
			float brickProb = ( i < GEN_BRICK_LAST ? GEN_BRICK_PROB_NON_EDGE : GEN_BRICK_PROB_EDGE );
			int durationBrick = ( i < GEN_BRICK_LAST ? DUR_INLINE : DUR_LASTLINE );
			bool bGeneratedBrick = false;
			foreach(int vJ in possibleLocation) {
				if (UnityEngine.Random.value < brickProb) {
					// 99balls splits bricks: a roll below 0.5 gives a square, then 0.125 each goes
					// to left-bottom, right-bottom, left-top and right-top edge shapes; a roll of
					// 0.7 gives "brick_rb". An edge shape whose prefab is unset creates nothing
					// but still counts as generated.
					if (GameDirector.Instance.GameMode == "99balls") {
						float randProbOfBrick = UnityEngine.Random.value;
						if (randProbOfBrick < 0.5f) {
							NewBrick (i, vJ, durationBrick);
						} else if (randProbOfBrick < 0.5f+0.5f/4) {
							NewBrickEdge ("brick_lb", i, vJ, durationBrick);
						} else if (randProbOfBrick < 0.5f+0.5f*2/4) {
							NewBrickEdge ("brick_rb", i, vJ, durationBrick);
						} else if (randProbOfBrick < 0.5f+0.5f*3/4) {
							NewBrickEdge ("brick_lt", i, vJ, durationBrick);
						} else if (randProbOfBrick <= 0.5f+0.5f*4/4) {
							NewBrickEdge ("brick_rt", i, vJ, durationBrick);
						}

						bGeneratedBrick = true;
					} else { // image / challenge mode
						NewBrick (i, vJ, durationBrick);
						bGeneratedBrick = true;
					}
				}
			}

			// at least 1 brick in every loop
			if ( bGeneratedBrick == false ) {
				// A row where every roll failed still gets one brick, in a random remaining cell.
				NewBrick (i, possibleLocation[(int)(UnityEngine.Random.value * 0.99f * possibleLocation.Count)], durationBrick);
			}
		}
	}

	// this will be spawned at beginning of stage
	void NewItemBall(int x, int y)
	{
		// The ball item is registered on the board but gets no first-hit scoring handler.
		Bounds rect = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject brickObj = Instantiate(BrickItemBallPrefab, rect.center, Quaternion.identity);
		GeneralBrick brick = (GeneralBrick)brickObj.GetComponent(typeof(GeneralBrick));
		brick.x = x;
		brick.y = y;
		bricks.Add (brick.id, brickObj);
	}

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
	/// <summary>
	/// Has no initializer, so it is 0 unless set on the component; it sets the item chance of the
	/// last row and of outer picture pieces.
	/// </summary>
	public float GEN_ITEMETC_PROB_LASTLINE;

	/// <summary>
	/// Rolls value·0.99 against cumulative weights. With the default 0.15 each, below 0.15 is
	/// bounce, then cross, double, hole and random up to 0.75, and 0.75 to 0.99 is coin, about a
	/// quarter of rolls. Some installed skills shift the weights first.
	/// </summary>
	GameObject ChooseItemETCPref()
	{
		GameObject prefab = BrickItemBouncePrefab;
		float rand = UnityEngine.Random.value * 0.99f;
		float probBounce = ITEMETC_BOUNCE_PROB;
		float probCross = ITEMETC_CROSS_PROB;
		float probDouble = ITEMETC_DOUBLE_PROB;
		float probHole = ITEMETC_HOLE_PROB;
		float probRandom = ITEMETC_RANDOM_PROB;

		BlackBox blackbox = GetComponent<BlackBox> ();
		if (blackbox != null) {
		}

		// skill increase prob
		float factorForBounceItem = 0f;
		float factorForCrossItem = 0f;
		float factorForDoubleItem = 0f;
		float factorForHoleItem = 0f;
		float factorForRandomItem = 0f;
		float factorForCoinItem = 0f;
		int countOfItem = 5;
		float factor = 0f;
		float factorMinus = 0f;
		// With skill 6 and default weights, bounce gains 0.045 to reach 0.195 and the other four
		// lose 0.009 to reach 0.141; skills 7 and 8 do the same for double and cross. Skill 4
		// takes 0.0075 from each of the five, widening the coin range by 0.0375. Skill 5 takes
		// 0.0225 from hole and gives 0.0045 to each of the other four.
		switch (installedBallSkill) {
		case 4: // 4 	Coin item
			factor = (1f - (probBounce + probCross + probDouble + probHole + probRandom)) * 0.15f;
			factorMinus = (-1f * factor) / countOfItem;
			factorForBounceItem = factorMinus;
			factorForCrossItem = factorMinus;
			factorForDoubleItem = factorMinus;
			factorForHoleItem = factorMinus;
			factorForRandomItem = factorMinus;
			break;
		case 5: // 5 	Hole item
			factor = probHole * 0.15f;
			factorMinus = factor / countOfItem;
			factorForHoleItem = -1f * factor;
			factorForBounceItem = factorMinus;
			factorForCrossItem = factorMinus;
			factorForDoubleItem = factorMinus;
			factorForRandomItem = factorMinus;
			break;
		case 6: // 6 	Bounce Item
			factor = probBounce * 0.3f;
			factorMinus = (-1f * factor) / countOfItem;
			factorForBounceItem = factor;
			factorForCrossItem = factorMinus;
			factorForDoubleItem = factorMinus;
			factorForHoleItem = factorMinus;
			factorForRandomItem = factorMinus;
			break;
		case 8: // 8 	Cross Item
			factor = probCross * 0.3f;
			factorMinus = (-1f * factor) / countOfItem;
			factorForBounceItem = factorMinus;
			factorForCrossItem = factor;
			factorForDoubleItem = factorMinus;
			factorForHoleItem = factorMinus;
			factorForRandomItem = factorMinus;
			break;
		case 7: // 7 	Double Item
			factor = probDouble * 0.3f;
			factorMinus = (-1f * factor) / countOfItem;
			factorForBounceItem = factorMinus;
			factorForCrossItem = factorMinus;
			factorForDoubleItem = factor;
			factorForHoleItem = factorMinus;
			factorForRandomItem = factorMinus;
			break;
		}

		probBounce = probBounce + factorForBounceItem;
		probCross = probCross + factorForCrossItem;
		probDouble = probDouble + factorForDoubleItem;
		probHole = probHole + factorForHoleItem;
		probRandom = probRandom + factorForRandomItem;

		if (rand < probBounce) {
			prefab = BrickItemBouncePrefab;
		} else if (rand < probBounce + probCross) {
			prefab = BrickItemCrossPrefab;
		} else if (rand < probBounce + probCross + probDouble) {
			prefab = BrickItemDoublePrefab;
		} else if (rand < probBounce + probCross + probDouble + probHole) {
			prefab = BrickItemHolePrefab;
		} else if (rand < probBounce + probCross + probDouble + probHole + probRandom) {
			prefab = BrickItemRandomPrefab;
		} else {
			prefab = BrickItemCoinPrefab;
		}

		return prefab;
	}

	// this will be generated with probability in random point on new line
	void NewItemEtc(int x, int y)
	{
		// Puts a random item in the cell, registers it, and hooks first-hit scoring.
		Bounds rect = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject prefab = ChooseItemETCPref ();

		GameObject brickObj = Instantiate(prefab, rect.center, Quaternion.identity);
		GeneralBrick brick = (GeneralBrick)brickObj.GetComponent(typeof(GeneralBrick));
		brick.x = x;
		brick.y = y;
		bricks.Add (brick.id, brickObj);

		brick.BrickFirstHit += new EventHandler (OnItemBrickFirstHit);
	}

	// this will be generated with probability in random point on new line
	GameObject NewItemEtcByTagName(int x, int y, string tag)
	{
		// Works like NewItemEtc but returns the item without registering it, so the caller must
		// add it to bricks. The kind comes from ChooseItemETCPref.
		GameObject prefab = ChooseItemETCPref ();

		Bounds rect = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject brickObj = Instantiate(prefab, rect.center, Quaternion.identity);
		GeneralBrick brick = (GeneralBrick)brickObj.GetComponent(typeof(GeneralBrick));
		brick.x = x;
		brick.y = y;

		brick.BrickFirstHit += new EventHandler (OnItemBrickFirstHit);
		return brickObj;
	}

	/// <summary>
	/// BrickPrefabSolo wins when set; otherwise the look picked in InitGame is used.
	/// </summary>
	public GameObject InstantiateBrick(Vector2 position)
	{
		GameObject prefab;
		if (BrickPrefabSolo != null) {
			prefab = Instantiate (BrickPrefabSolo, position, Quaternion.identity);
		} else {
			prefab = Instantiate (BrickPrefabs [brickIdx], position, Quaternion.identity);
		}

		return prefab;
	}

	/// <summary>
	/// Returns null for an unknown tag or an unset prefab.
	/// </summary>
	public GameObject InstantiateBrickEdge(string tag, Vector2 position)
	{
		GameObject prefab = null;
		switch (tag) {
		case "brick_lt":
			if (BrickPrefabLeftTop != null) {
				prefab = Instantiate (BrickPrefabLeftTop, position, Quaternion.identity);
			}
			break;
		case "brick_rt":
			if (BrickPrefabRightTop != null) {
				prefab = Instantiate (BrickPrefabRightTop, position, Quaternion.identity);
			}
			break;
		case "brick_lb":
			if (BrickPrefabLeftBottom != null) {
				prefab = Instantiate (BrickPrefabLeftBottom, position, Quaternion.identity);
			}
			break;
		case "brick_rb":
			if (BrickPrefabRightBottom != null) {
				prefab = Instantiate (BrickPrefabRightBottom, position, Quaternion.identity);
			}
			break;
		}
		return prefab;
	}

	/// <summary>
	/// Creates a square in cell (x, y), registers it, and hooks scoring. Its colour level is
	/// 2+(int)(value·0.999·5): a value of 1 gives 2+4 = 6, so the level is never 7.
	/// </summary>
	private GameObject NewBrick(int x, int y, int duration = 0)
	{
		Bounds rect = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject prefab = InstantiateBrick (rect.center);

		Brick brick = (Brick)prefab.GetComponent (typeof(Brick));
		brick.x = x;
		brick.y = y;
		brick.duration = duration;
		brick.SetColorLevel (2+(int)(UnityEngine.Random.value * 0.999f * 5));

		brick.BrickDestroyed += new EventHandler (OnBrickDestroyed);

		prefab.name = prefab.name + "_" + brick.id;
		bricks.Add (brick.id, prefab);

		return prefab;
	}

	/// <summary>
	/// Edge-shape version of NewBrick; when the prefab is missing it returns null and registers
	/// nothing.
	/// </summary>
	private GameObject NewBrickEdge(string tag, int x, int y, int duration = 0)
	{
		Bounds rect = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject prefab = InstantiateBrickEdge (tag, rect.center);
		if (prefab == null) {
			return null;
		}

		Brick brick = (Brick)prefab.GetComponent (typeof(Brick));
		brick.x = x;
		brick.y = y;
		brick.duration = duration;
		brick.SetColorLevel (2+(int)(UnityEngine.Random.value * 0.999f * 5));

		brick.BrickDestroyed += new EventHandler (OnBrickDestroyed);

		prefab.name = prefab.name + "_" + brick.id;
		bricks.Add (brick.id, prefab);

		return prefab;
	}

	/// <summary>
	/// Returns whether the id was on the board. Removing a real brick can trigger the all-clear
	/// reward.
	/// </summary>
	public bool RemoveBrick(int id)
	{
		bool removed = false;
		GameObject brickObj;
		if (bricks.TryGetValue (id, out brickObj)) {
			GeneralBrick brick = (GeneralBrick)brickObj.GetComponent (typeof(GeneralBrick));
			brick.Remove ();
			bricks.Remove (id);
			removed = true;

			if (brick.tag == "brick") { // brick is real, otherwise it is an item
				this.CheckAllClear ();
			}
			
		}

		return removed;
	}

	/// <summary>
	/// Each handler is detached before Remove, so a BrickDestroyed raised while clearing adds no
	/// score. The dictionary is emptied after the loop.
	/// </summary>
	public void RemoveAllBricks()
	{
		foreach (KeyValuePair<int,GameObject> item in bricks)
		{
			GameObject tile = item.Value;
			GeneralBrick brickScript = (GeneralBrick)tile.GetComponent(typeof(GeneralBrick));
			brickScript.BrickDestroyed -= new EventHandler (OnBrickDestroyed);
			brickScript.Remove ();
		}
		bricks.Clear ();
	}
	#endregion

	#region Balls management

	public GameObject BallPrefabSolo;
	public GameObject[] BallPrefabs;
	private int ballIdx = 0;

	/// <summary>
	/// Shots taken this game; raised before each volley, and set one lower by undo.
	/// </summary>
	public int tryCount = 0;

	public int INIT_COUNT_BALLS_99BALLS = 99;
	public int INIT_COUNT_BALLS_IMAGEMODE = 33;

	/// <summary>
	/// The last ball id issued; ids start at 1 because ballId increments before returning.
	/// </summary>
	int _ballId = 0; // 0: error

	/// <summary>
	/// Every assignment to countOfBalls raises BallCountChanged with the new total.
	/// </summary>
	public int _countOfBalls = 1;
	public int countOfBalls { 
		get {
			return this._countOfBalls;
		}
		set {
			this._countOfBalls = value;

			EventBallCountChanged ev = new EventBallCountChanged();
			ev.IsReadyToShoot = this.IsReadyToShoot();
			ev.ownedCounts = this._countOfBalls;
			this.OnBallCountChanged (ev);
		}
	}

	public float MinVelocityOfBalls = 14.0f;
	public float MaxVelocityOfBalls = 30.0f;

	/// <summary>
	/// Chosen from the min or max speed; skill 1 multiplies it by 1.2.
	/// </summary>
	public float velocityOfBalls { get; set; }
	public bool bVelocityMin { get; set; }

	public float radiusOfBall = 0.3f;
	public float radiusOfBrick = 0.35f;
	public float interval = 0.5f;

	/// <summary>
	/// Each read issues a new id, so read it only once per ball.
	/// </summary>
	int ballId
	{
		get {
			this._ballId++;
			return this._ballId;
		}
	}

	/// <summary>
	/// Where the last volley started; the character moves from here to the new origin.
	/// </summary>
	Vector2 shootingPosition;

	/// <summary>
	/// Balls in flight, keyed by ball id; a round ends when this is empty and launching is done.
	/// </summary>
	Dictionary<int, GameObject> ballsShooted = new Dictionary<int, GameObject>();

	#region play sound
	private int soundBrickCrashIdx = 0;
	public List<AudioClip> soundBrickCrash = new List<AudioClip>();
	public AudioClip clipShooting;
	public AudioClip clipGameEnd;
	public AudioClip clipGameStart;

	void InitBrickCrashSound()
	{
		this.soundBrickCrashIdx = 0;
	}

	/// <summary>
	/// Returns the current clip and advances until the last one, so with 3 clips the crashes play
	/// 0, 1, 2, 2 and so on. InitBrickCrashSound restarts at 0 each game.
	/// </summary>
	public AudioClip GetBrickCrashSound()
	{
		int cur_sound_index = this.soundBrickCrashIdx;
		if (this.soundBrickCrashIdx < this.soundBrickCrash.Count - 1) {
			this.soundBrickCrashIdx++;
		}

		return this.soundBrickCrash [cur_sound_index];
	}
	#endregion

	/// <summary>
	/// True only while RemoveAllBalls runs. CreateBall and RemoveBall return early then, so
	/// ballsShooted is not changed during its enumeration.
	/// </summary>
	bool bRemovingBall = false;
	/// <summary>
	/// Starts a volley of the current count. Balls gained during it wait for the next shot, since
	/// the count is copied here.
	/// </summary>
	public void ShootBalls(Vector2 position, Vector2 direction)
	{
		// save game to undo
		SaveGameToUndo ();

		// try count
		this.tryCount++;

		EventArgsBallShootStarted e = new EventArgsBallShootStarted (this.tryCount);
		OnBallShootStarted (e);

		int cnt = countOfBalls;

		bShooting = true;
		bBallWaiting = true;

		shootingPosition = position;
		StartCoroutine (ShootingBallOneByOne (cnt, interval, position, direction));
	}

	/// <summary>
	/// Launches cnt balls, one per interval, halved at max speed so 0.5 s becomes 0.25 s. It stops
	/// early when bShooting turns false, and clears bShooting itself after the last ball so
	/// CheckToGoNextStage can run once all are back. Afterwards it tries to move the character and
	/// ends the double bag item.
	/// </summary>
	IEnumerator ShootingBallOneByOne(int cnt, float intervalTime, Vector2 position, Vector2 direction)
	{
		for (int i = 0; i < cnt; i++) {
			// in order to change timescale
			if (Time.timeScale < intervalTime) {
				yield return new WaitForFixedUpdate ();
			}

			// shoot one by one
			if (this.bShooting == false) {
				break;
			}

			CreateBall (position, direction);

			if (i + 1 == cnt) {
				bShooting = false;
			}

			float _intervalTime = intervalTime;
			if (bVelocityMin == false) {
				_intervalTime = intervalTime / 2;
			}
			EventBallCountChanged argsCountChanged = new EventBallCountChanged();
			argsCountChanged.IsReadyToShoot = this.IsReadyToShoot();
			// Counts balls still to launch: with 5 balls, it reports 4 after the first.
			argsCountChanged.remainedCounts = cnt - (i+1);
			argsCountChanged.ownedCounts = this._countOfBalls;
			OnBallCountChanged (argsCountChanged);

			if (Time.timeScale < intervalTime) {
				yield return new WaitForFixedUpdate ();
			}
			yield return new WaitForSeconds (_intervalTime);
		}

		TryMoveCharacter();

		if (this.isBallDouble) {
			this.isBallDouble = false;
		}
	}

	/// <summary>
	/// With the solo prefab, skill 3 gives each ball a 20% chance of damage 2 instead of 1.
	/// </summary>
	public GameObject InstantiateBall(Vector2 position)
	{
		GameObject prefab;
		if (BallPrefabSolo != null) {
			prefab = Instantiate (BallPrefabSolo, position, Quaternion.identity);
			if (this.IsInstalledBallSkill (3)) {
				prefab.GetComponent<BallMovement>().damage = (UnityEngine.Random.value * 0.999f) < 0.20f ? 2 : 1;
			}
		} else {
			prefab = Instantiate (BallPrefabs [this.ballIdx], position, Quaternion.identity);
		}

		if (this.clipShooting != null) {
			GameDirector.Instance.PlaySound (this.clipShooting);
		}
		return prefab;
	}

	/// <summary>
	/// Gives the ball a new id, its radius and start motion, and tracks it; returns null while
	/// RemoveAllBalls runs.
	/// </summary>
	public GameObject CreateBall(Vector2 position, Vector2 direction)
	{
		if (bRemovingBall) {
			return null;
		}

		GameObject prefab = InstantiateBall (position);
		if (prefab != null) {
			BallMovement ballScript = (BallMovement)prefab.GetComponent(typeof(BallMovement));
			ballScript.id = ballId;
			ballScript.radius = this.radiusOfBall;
			ballScript.setInitMovement(position, direction);
			ballsShooted.Add(ballScript.id, prefab);
		}

		return prefab;
	}

	/// <summary>
	/// Destroys a tracked ball and then checks whether the round is over; an unknown id still runs
	/// the check.
	/// </summary>
	public void RemoveBall(int id)
	{
		if (bRemovingBall) {
			return;
		}

		GameObject ballObj;
		if (ballsShooted.TryGetValue (id, out ballObj)) {
			Destroy (ballObj);
			ballsShooted.Remove (id);
		}

		CheckToGoNextStage ();
	}

	public void RemoveAllBalls()
	{
		bRemovingBall = true;
		foreach (KeyValuePair<int, GameObject> item in ballsShooted) {
			GameObject tile = item.Value;
			Destroy (tile);
		}
		ballsShooted.Clear ();

		// Clearing both flags makes a running volley stop at its next step.
		bShooting = false;
		bBallWaiting = false;
		bRemovingBall = false;
	}

	/// <summary>
	/// Only the first ball back sets the next origin. Its x is clamped inside the field by radius
	/// times cell length plus 0.01: a min.x of -3.5, cell length 1 and radius 0.3 give -3.19. In
	/// image modes that point becomes guidePosStartFrom, while in 99balls the guide is left as it
	/// was. Every ball gets guidePosStartFrom back as its target.
	/// </summary>
	public Vector2 BallReturnStart(int ballId, Vector2 pos) {
		if (this.bFirstBallReturned == false) {
			float leftBoundary = GameDirector.Instance.playgroundSetting.boundFullArea.min.x + GameDirector.Instance.playgroundSetting.lengthOfCell * this.radiusOfBall + 0.01f;
			float rightBoundary = GameDirector.Instance.playgroundSetting.boundFullArea.max.x - GameDirector.Instance.playgroundSetting.lengthOfCell * this.radiusOfBall - 0.01f;

			if (pos.x < leftBoundary) {
				pos.x = leftBoundary;
			} else if (pos.x > rightBoundary) {
				pos.x = rightBoundary;
			}

			if (GameDirector.Instance.GameMode != "99balls") {
				GameDirector.Instance.touchController.guidePosStartFrom = pos;
			}

			this.bFirstBallReturned = true;

			TryMoveCharacter ();
		}

		return GameDirector.Instance.touchController.guidePosStartFrom;
	}

	/// <summary>
	/// Stops tracking the ball without destroying it, then checks for the end of the round.
	/// </summary>
	public void BallReturnEnd(int ballId) {
		if (this.ballsShooted.ContainsKey (ballId)) {
			ballsShooted.Remove (ballId);
		}
		CheckToGoNextStage ();
	}

	/// <summary>
	/// Runs once no ball is tracked and launching is done. Image modes go on while tryCount is
	/// below the limit, so after shot 2 of 3 they show round 3 and record the round. At the limit,
	/// and in 99balls after every volley, the game ends.
	/// </summary>
	void CheckToGoNextStage()
	{
		if (ballsShooted.Count == 0 && this.bShooting == false) {
			bFirstBallReturned = false;
			bBallWaiting = false;

			if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge") {
				if (tryCount < TRY_MAXCOUNT_BRICKART) {
					DisplayTextRound ();
					this.GetSessionScore().RecordRound ();
					return;
				}
			}

			IsGameEnd = true;
			OnGameEnd();
		}
	}

	#endregion

	/// <summary>
	/// Items count too, so only an empty board is all clear.
	/// </summary>
	bool isAllClear()
	{
		return this.bricks.Count == 0;
	}

	/// <summary>
	/// Only pieces tagged "brick" count here.
	/// </summary>
	bool isBricksClear()
	{
		foreach (KeyValuePair<int, GameObject> item in this.bricks)
		{
			if (item.Value.tag == "brick") {
				return false;
			}
		}
		return true;
	}

	// Remove 5
	public bool CheckBagRemove5()
	{
		return this.isBricksClear () == false;
	}

	public void UseBagItem_Remove5()
	{
		Auth.ReportProgress ("ACHIEVEMENT_ID_PLACEHOLDER", 100.0, null);
		StartCoroutine (this._UseBagItem_Remove5 ());
	}

	/// <summary>
	/// Picks up to five random real bricks: with 12, seven random entries are dropped from the
	/// list. They leave the dictionary at once, then each takes a hit equal to its full hit points,
	/// 0.25 s apart. bItemUsing stays true meanwhile, and an empty board then ends the round.
	/// </summary>
	IEnumerator _UseBagItem_Remove5()
	{
		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach (KeyValuePair<int,GameObject> item in this.bricks)
		{
			if (item.Value.tag == "brick") {
				bricksToRemove.Add (item.Value);
			}
		}

		while (bricksToRemove.Count > 5) {
			bricksToRemove.RemoveAt (UnityEngine.Random.Range (0, bricksToRemove.Count));
		}

		this.bItemUsing = true;
		foreach(GameObject bm in bricksToRemove) {
			GeneralBrick brick = bm.GetComponent<GeneralBrick>();
			this.bricks.Remove (brick.id);
		}

		foreach(GameObject bm in bricksToRemove) {
			GeneralBrick brick = bm.GetComponent<GeneralBrick>();
			brick.Hit(brick.duration);

			yield return new WaitForSeconds( 0.25f );
		}

		this.bItemUsing = false;
		if (this.isAllClear ()) {
			this.CheckToGoNextStage ();
		}
	}

	// Balls x2
	public bool CheckBagBallsX2()
	{
		// The double item cannot stack, so it is offered only when not already active.
		return this.isBallDouble == false;
	}

	public void UseBagItem_BallsX2()
	{
		if (this.isBallDouble == false) {
			Auth.ReportProgress ("ACHIEVEMENT_ID_PLACEHOLDER", 100.0, null);
			this.isBallDouble = true;
		}
	}


	// Line Up
	public bool CheckBagLineUp()
	{
		return this.isAllClear () == false;
	}

	public void UseBagItem_LineUp()
	{
		Auth.ReportProgress ("ACHIEVEMENT_ID_PLACEHOLDER", 100.0, null);

		StartCoroutine (this._UseBagItem_LineUp());
	}

	/// <summary>
	/// Every piece moves up one line through MoveUp; pieces with x of 1 or less are also removed
	/// and hit, as in Remove5.
	/// </summary>
	IEnumerator _UseBagItem_LineUp()
	{
		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach (KeyValuePair<int,GameObject> item in this.bricks)
		{
			GeneralBrick brick2 = (GeneralBrick)item.Value.GetComponent(typeof(GeneralBrick));
			if (brick2.x <= 1) {
				bricksToRemove.Add (item.Value);
			}
			brick2.MoveUp ();
		}

		this.bItemUsing = true;
		foreach(GameObject bm in bricksToRemove) {
			GeneralBrick brick = bm.GetComponent<GeneralBrick>();
			this.bricks.Remove (brick.id);
		}

		foreach(GameObject bm in bricksToRemove) {
			GeneralBrick brick = bm.GetComponent<GeneralBrick>();
			brick.Hit(brick.duration);

			yield return new WaitForSeconds( 0.25f );
		}

		this.bItemUsing = false;
		if (this.isAllClear ()) {
			this.CheckToGoNextStage ();
		}
	}

	// All clear
	public bool CheckBagAllClear()
	{
		return false;
	}

	public void UseBagItem_AllClear()
	{
		Auth.ReportProgress ("ACHIEVEMENT_ID_PLACEHOLDER", 100.0, null);

		StartCoroutine (this._UseBagItem_AllClear());
	}

	/// <summary>
	/// Hits every real brick in turn, 0.25 s apart; items stay on the board.
	/// </summary>
	IEnumerator _UseBagItem_AllClear()
	{
		List<GameObject> bricksToRemove = new List<GameObject>();

		foreach (KeyValuePair<int,GameObject> item in this.bricks)
		{
			if (item.Value.tag == "brick") {
				bricksToRemove.Add (item.Value);
			}
		}

		this.bItemUsing = true;
		foreach(GameObject bm in bricksToRemove) {
			GeneralBrick brick = bm.GetComponent<GeneralBrick>();
			this.bricks.Remove (brick.id);
		}

		foreach(GameObject bm in bricksToRemove) {
			GeneralBrick brick = bm.GetComponent<GeneralBrick>();
			brick.Hit(brick.duration);

			yield return new WaitForSeconds( 0.25f );
		}

		this.bItemUsing = false;
		if (this.isAllClear ()) {
			this.CheckToGoNextStage ();
		}
	}

	/// <summary>
	/// Overwrites the count and notifies listeners; an amount recorded earlier by the double item
	/// is kept.
	/// </summary>
	public void setBalls(int balls)
	{
		countOfBalls = balls;
	}
		
	/// <summary>
	/// Both speed setters write the plain chosen speed, without the speed-skill bonus until the
	/// skill is installed again.
	/// </summary>
	public void setMinV(float v)
	{
		MinVelocityOfBalls = v;
		if (bVelocityMin) {
			this.velocityOfBalls = MinVelocityOfBalls;
		} else {
			this.velocityOfBalls = MaxVelocityOfBalls;
		}
	}

	public void setMaxV(float v)
	{
		MaxVelocityOfBalls = v;
		if (bVelocityMin) {
			this.velocityOfBalls = MinVelocityOfBalls;
		} else {
			this.velocityOfBalls = MaxVelocityOfBalls;
		}
	}

	/// <summary>
	/// Updates every object tagged "ball" and rebuilds the shooter preview. During editor
	/// validation GameDirector may be absent, so the rebuild is guarded.
	/// </summary>
	public void setBallRadius(float val) {
		this.radiusOfBall = val;
		GameObject[] ballObjs = GameObject.FindGameObjectsWithTag ("ball");
		foreach (GameObject ballObj in ballObjs) {
			BallMovement b = ballObj.GetComponent<BallMovement> ();
			b.radius = radiusOfBall;
		}

		if (GameDirector.Instance != null && GameDirector.Instance.touchController != null) {
			GameDirector.Instance.touchController.CreateShooter();
		}
	}

	/// <summary>
	/// Applies the radius to each "brick"-tagged object through its Brick component.
	/// </summary>
	public void setBrickRadius(float val) {
		this.radiusOfBrick = val;
		GameObject[] tileObjs = GameObject.FindGameObjectsWithTag ("brick");
		foreach (GameObject tileObj in tileObjs) {
			Brick b = tileObj.GetComponent<Brick>();
			b.SetRelativeRadiusToReal (radiusOfBrick);
		}
	}

	public void setShootInterval(float val) {
		this.interval = val;
	}

	public void setStage(int val)
	{
	}

	public void setProbGenBrick(float val)
	{
		GEN_BRICK_PROB_INLINE = val;
	}

	public void setProb2xBrick(float val)
	{
		BRICK_X2_PROB = val;
	}

	public void setProb15xBrick(float val)
	{
		BRICK_X15_PROB = val;
	}

	#region Balls skill
	/// <summary>
	/// Id of the current ball's skill, or 0 for none; skills 1 and 2 change values at install,
	/// while the others are read when used.
	/// </summary>
	int installedBallSkill = 0;
	const float BALLSKILL_SPEED = 1.20f;
	const int BALLSKILL_PLUS = 3;
	GameObject ballSelectedPref = null;

	public bool IsInstalledBallSkill(int skillId)
	{
		return this.installedBallSkill == skillId;
	}

	/// <summary>
	/// Swaps in the ball selected in the saved data. The new prefab is parked at (100, 100), the
	/// old one loses its skill and is destroyed, then the new size and skill are applied. Nothing
	/// changes when the id has no prefab.
	/// </summary>
	public void InstallSelectedBall()
	{
		int ballId = GameDirector.Instance.asset.selectedBallId;
		GameObject ballPref = BallsManager.Instance.GetBallPrefById(ballId);
		BallsManager.BallInfo bI = BallsManager.Instance.GetBallInfoById(ballId);

		if (ballPref != null) {

			ballPref.transform.position = new Vector2(100.0f, 100.0f);

			if (ballSelectedPref != null ) {
				BallMovement mv = ballSelectedPref.GetComponent<BallMovement>();
				if (mv != null) {
					this.UninstallBallSkill (mv.skillId);
				}
				Destroy(ballSelectedPref);
			}

			this.BallPrefabSolo = ballPref;
			ballSelectedPref = ballPref;
			this.setBallRadius(bI.size);

			this.InstallBallSkill (bI.skillId);
		}
	}

	private void InstallBallSkill(int skillId)
	{
		this.installedBallSkill = skillId;
		switch (skillId) {
		case 1: InstallBallSkillSpeed (); break;
		case 2: InstallBallSkillPlus (); break;
		}
	}

	private void UninstallBallSkill(int skillId)
	{
		this.installedBallSkill = 0;
		switch (skillId) {
		case 1: UninstallBallSkillSpeed (); break;
		case 2: UninstallBallSkillPlus (); break;
		}
	}


	// 1 Speed +20%
	public void InstallBallSkillSpeed()
	{
		// A speed of 14 becomes 16.8 at min speed, and 30 becomes 36 at max speed.
		if (this.bVelocityMin) {
			this.velocityOfBalls = MinVelocityOfBalls * BALLSKILL_SPEED;
		} else {
			this.velocityOfBalls = MaxVelocityOfBalls * BALLSKILL_SPEED;;
		}
	}

	private void UninstallBallSkillSpeed()
	{
		if (this.bVelocityMin) {
			this.velocityOfBalls = MinVelocityOfBalls;
		} else {
			this.velocityOfBalls = MaxVelocityOfBalls;
		}
	}

	// 2 Ball count +3
	private void InstallBallSkillPlus()
	{
		// When balls are doubled, the recorded amount also grows so that ending the double keeps
		// the bonus: 10 doubled is 20, plus the skill gives 26 with 13 recorded, then 13 after the
		// double ends. The saved StartBalls changes by 3 as well.
		if (this.isBallDouble) {
			this._ballsDoubled += BALLSKILL_PLUS;
			this.countOfBalls += BALLSKILL_PLUS * 2;
		} else {
			this.countOfBalls += BALLSKILL_PLUS;
		}
		GameDirector.Instance.asset.StartBalls += BALLSKILL_PLUS;
	}

	/// <summary>
	/// Reverses InstallBallSkillPlus, with the same handling of doubled balls.
	/// </summary>
	private void UninstallBallSkillPlus()
	{
		if (this.isBallDouble) {
			this._ballsDoubled -= BALLSKILL_PLUS;
			this.countOfBalls -= BALLSKILL_PLUS * 2;
		} else {
			this.countOfBalls -= BALLSKILL_PLUS;
		}
		GameDirector.Instance.asset.StartBalls -= BALLSKILL_PLUS;
	}

	#endregion

	#region player character attached to the ball
	GameObject character = null;
	/// <summary>
	/// Replaces the character with a new one at the ball position; image modes have no character.
	/// </summary>
	private void ChangeCharacter(Vector2 ball_pos)
	{
        if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge") {
            return;
        }

		if (this.character != null) {
			Destroy (this.character);
		}
		this.character = CharacterManager.Instance.GetSelectCharGameObject ();
		CharacterManager.Instance.SetCharacterPositionFromBall(this.character, ball_pos);
	}

	/// <summary>
	/// Creates the character once and only moves it afterwards.
	/// </summary>
	private void DrawCharacter(Vector2 ball_pos)
	{
		if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge") {
			return;
		}

		if (this.character == null) {
			this.character = CharacterManager.Instance.GetSelectCharGameObject ();
		} 
		CharacterManager.Instance.SetCharacterPositionFromBall(this.character, ball_pos);
	}

	private void TryInitMoveCharacter()
	{
        if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge") {
            return;
        }

		if (this.character != null) {
			GeneralCharacter ch = this.character.GetComponent<GeneralCharacter> ();
			Debug.Log ("TryInitMoveCharacter");
			ch.TryInitMove ();
		}
	}

	/// <summary>
	/// Moves only after the first ball is back and launching is done. It is called at both moments,
	/// so whichever comes last moves the character from the old shooting point to the new origin.
	/// </summary>
	private void TryMoveCharacter()
	{
        if (GameDirector.Instance.GameMode == "brickart" || GameDirector.Instance.GameMode == "challenge") {
            return;
        }

		if (this.bFirstBallReturned == true && this.bShooting == false) {
			GeneralCharacter ch = this.character.GetComponent<GeneralCharacter> ();
			Debug.Log ("TryMoveCharacter");
			ch.TryMove (this.shootingPosition, GameDirector.Instance.touchController.guidePosStartFrom);
		}
	}
	#endregion


	#region event handler
	/// <summary>
	/// Ends the volley at once: all balls are removed, flags cleared, and the normal end-of-round
	/// check runs.
	/// </summary>
	public void GatherBallsAndGoNext()
	{
		RemoveAllBalls ();
		TryMoveCharacter ();

		bFirstBallReturned = false;
		bBallWaiting = false;

		CheckToGoNextStage ();
	}
	#endregion

}
