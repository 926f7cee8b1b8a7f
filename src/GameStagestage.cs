/*
 * Runs one stage of a ball-shooting brick game as a Unity component. It loads a stage map, places
 * bricks and items on a [column][row] grid of ids, keeps the live objects in a matching
 * dictionary, fires balls one at a time, and moves the board down a row once every ball is back.
 * One round runs ShootBalls, then BallReturnStart and BallReturnEnd (or RemoveBall), then
 * CheckToGoNextLine and _GoNextLine. _GoNextLine hits reserved bricks, shifts the grid, feeds new
 * map rows through per-column queues and tests the bottom row for game over. OnBrickCleared counts
 * down the colored bricks and scores combos, leading to the clear or end flow, whose result dialog
 * restarts the stage when closed. The shooting and waiting flags gate input, raise StateChanged
 * and BallCountChanged, and a JSON snapshot taken before each shot lets UndoGame rebuild the
 * board.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using RaldaNo.Customize.Heart;
using RaldaNo.Util;

/// <summary>
/// STAGE MODE gamecore
/// </summary> 
public class GameStagestage : MonoBehaviour, ISavedGame
{
	/// <summary>
	/// stage 
	/// </summary>
	public int _stage;
	/// <summary>
	/// item 
	/// </summary>
	public int SkillBallRemoveCount;
	/// <summary>
	/// item 
	/// </summary>
	public int SkillBallDoubleCount;
	/// <summary>
	/// item 
	/// </summary>
	public int SkillLineUpCount;
	/// <summary>
	/// item 
	/// </summary>
	public int SkillAllClearCount;
	
	//Update
	private float updateDelta = 0.0f;
	//game
	public bool bGameEnd = false;
	/// <summary>
	/// JSON snapshot written by SaveGameToUndo at the start of every shot. It stays null until the
	/// first shot, and IsReadyToUndo and LoadGameFromUndo test for that.
	/// </summary>
	private string gamejsonToUndo;
	private int ScreenAllBrickCount = 0;
	/// <summary>
	/// Number of colored bricks cleared in a row during the current round. OnBrickCleared
	/// pre-increments it before scoring, and new rounds and bag items reset it to 0.
	/// </summary>
	private int brickCombo = 0;
	/// <summary>
	/// Colored bricks still left in the stage. GenerateBricks sets it from the map, OnBrickCleared
	/// decrements it, and dropping below 1 triggers the stage clear.
	/// </summary>
	public int allBrickCount;
	/// <summary>
	/// Colored bricks cleared since the last row advance. CheckToGoNextLine zeroes it, and it is
	/// saved with the game.
	/// </summary>
	public int sessionBrickCount;

	/// <summary>
	/// True while StartGame is rebuilding from the undo snapshot. RestoreGame reads it so that
	/// restoring a mid-shot save does not fire the balls again.
	/// </summary>
	private bool _isUndo = false;
	private bool IsGameEnd = false;
	/// <summary>
	/// Set only when the last colored brick is cleared. OnGameClear and OnGameEnd read it to decide
	/// whether stars and the heart reward are granted.
	/// </summary>
	private bool IsMissionSuccess = false;

	/// <summary>
	/// If no prefab is assigned, CheckAllClear returns at once, which skips the all-clear coin as
	/// well as the effect.
	/// </summary>
	public GameObject AllClearPref; // gamecomplete - for all clear
	private bool _isGoingNext = false; // gamecomplete - goto next
	
	//tut_hand
	/// <summary>
	/// tutorial hand sprite
	/// </summary>
	public Sprite tut_hand;
	/// <summary>
	/// tutorial guideline sprite
	/// </summary>
	public Sprite tut_guideline;
	/// <summary>
	/// tutorial animator controller
	/// </summary>
	public RuntimeAnimatorController tut_aniController;
	//tutorial variable
	private GameObject obj_tut_hand;
	private GameObject obj_tut_guideline;

	private GameObject obj_tut_hand_itemBag;
	/// <summary>
	/// 가방 튜토리얼 닫혔는지
	/// </summary>
	private bool isItemBagTutorialClosed = false;
	/// <summary>
	/// World position of the item bag hint hand. It is set on a fresh object, so this is an
	/// absolute position.
	/// </summary>
	public Vector2 tut_itemBag_pos = new Vector2(-3.5f, -4.6f);
	
	/// <summary>
	/// gathering (ball return to bottom) tutorial animator controller
	/// </summary>
	public RuntimeAnimatorController tut_aniController_gathering;
	/// <summary>
	/// gathering (ball return to bottom) tutorial hand sprite
	/// </summary>
	public Sprite tut_hand_gathering;
	/// <summary>
	/// World position of the gathering hint hand, mirrored on the other side from the item bag
	/// hint.
	/// </summary>
	public Vector2 tut_gathering_pos = new Vector2(3.5f, -4.6f);
	//tutorial variable
	private GameObject obj_tut_hand_gathering;
	
	// gamecomplete - relay 
	private bool isGameRelayEffect = false;
	/// <summary>
	/// Reset to true by EndGame and restored from saved games; only subclasses may change it
	/// through the protected setter.
	/// </summary>
	private bool _IsEnableRelay = true;
	public bool IsEnableRelay
	{
		get
		{
			return _IsEnableRelay;
		}
		protected set
		{
			_IsEnableRelay = value;
		}
	}

	//brick prefabs
	private int brickIdx;
	/// <summary>
	/// Brick prefabs to pick from when BrickPrefabSolo is empty. InitGame picks one index per game,
	/// so all plain bricks in a game share a look.
	/// </summary>
	public GameObject[] BrickPrefabs;
	public GameObject BrickPrefabSolo;
	public GameObject BrickPrefabLeftTop;
	public GameObject BrickPrefabRightTop;
	public GameObject BrickPrefabLeftBottom;
	public GameObject BrickPrefabRightBottom;
	//item prefabs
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

	private const int PROB_CHANGE_BOUND10 = 10;
	private const int PROB_CHANGE_BOUND20 = 20;
	private const int PROB_CHANGE_BOUND30 = 30;
	private const int PROB_CHANGE_BOUND40 = 40;
	private const int PROB_CHANGE_BOUND50 = 50;
	private const int PROB_CHANGE_BOUND60 = 60;
	private const int PROB_CHANGE_BOUND70 = 70;
	private const int PROB_CHANGE_BOUND80 = 80;
	private const int PROB_CHANGE_BOUND90 = 90;
	private const int PROB_CHANGE_BOUND100 = 100;
	private const int PROB_CHANGE_BOUND120 = 120;
	private const int PROB_CHANGE_BOUND140 = 140;
	private const int PROB_CHANGE_BOUND160 = 160;
	private const int PROB_CHANGE_BOUND180 = 180;
	private const int PROB_CHANGE_BOUND200 = 200;

	//bricks in play (id, object)
	private Dictionary<int, GameObject> bricks = new Dictionary<int, GameObject>();

	//generation probabilities
	public float GEN_BRICK_PROB = 0.6f;
	public float BRICK_X2_PROB = 0.33f;
	public float BRICK_X15_PROB = 0.33f;
	public float BRICK_UNKNOWN_PROB = 0.1f;
	public float GEN_ITEMBALL_PROB = 0.5f;
	public float GEN_ITEMETC_PROB = 0.5f;
	public float ITEMETC_BOUNCE_PROB = 0.15f;
	public float ITEMETC_CROSS_PROB = 0.15f;
	public float ITEMETC_DOUBLE_PROB = 0.15f;
	public float ITEMETC_HOLE_PROB = 0.15f;
	public float ITEMETC_RANDOM_PROB = 0.15f;
	public int unKnownBrickWhen = 20;

	//current mode stage index
	public int CurrentStageModeStageIndex = -1;
	public int CurrentStageModeStarAmount;

	//session score
	private ScoreForStageMode Score = new ScoreForStageMode();

	//stage map
	private int stagemapGenIndex;
	/// <summary>
	/// stagemap is the loaded map, with layer 0 holding kinds and layer 1 durations.
	/// stagemapGenIndex is the map row most recently fed to the board; it counts down toward 0, so
	/// the map is consumed from its last row to its first.
	/// </summary>
	private SchemaMap stagemap;

	//bricks to be hit when going to next line
	private List<int> brickToRemove = new List<int>();

	//brick map [col][row]
	private int[][] brickMapOri_LT_00;
	//brick generation queues per column
	private List<Queue<KeyValuePair<string, int>>> pipeline_brick;

	//balls
	public int INIT_COUNT_BALLS_STAGE = 50;
	/// <summary>
	/// Backing value for countOfBalls. OnStateChanged reads it directly when it reports the owned
	/// count.
	/// </summary>
	public int _countOfBalls = 1;
	public float MinVelocityOfBalls = 14f;
	public float MaxVelocityOfBalls = 30f;
	public float radiusOfBall = 0.3f;
	public float radiusOfBrick = 0.35f;
	public float interval = 0.5f;
	public GameObject BallPrefabSolo;
	public GameObject[] BallPrefabs;
	private int ballIdx;
	private int _ballId;
	private Vector2 shootingPosition;
	/// <summary>
	/// True only while RemoveAllBalls clears ballsShooted, so CreateBall and RemoveBall ignore
	/// calls made during that clear.
	/// </summary>
	private bool bRemovingBall;
	/// <summary>
	/// Balls in flight, keyed by the id from ballId. An empty dictionary, with shooting finished,
	/// is what lets a round advance.
	/// </summary>
	private Dictionary<int, GameObject> ballsShooted = new Dictionary<int, GameObject>();
	/// <summary>
	/// Number of shots fired. An undo restores the earlier count minus one, so the undone shot is
	/// not counted.
	/// </summary>
	public int tryCount;

	//brick crash sounds
	public List<AudioClip> soundBrickCrash = new List<AudioClip>();
	/// <summary>
	/// Position in soundBrickCrash for the next crash sound. It climbs with each hit and is reset
	/// every row, so a long combo rises in pitch order and then repeats the last clip.
	/// </summary>
	private int soundBrickCrashIdx;

	//sounds
	public AudioClip clipShooting;
	public AudioClip clipGameEnd;
	public AudioClip clipGameStart;

	//selected ball and its skill
	private GameObject ballSelectedPref;
	/// <summary>
	/// Skill id of the equipped ball. Skills 1 and 2 change state when installed; other ids are
	/// only read later by InstantiateBall (3) and NewItemEtc (4 to 8).
	/// </summary>
	private int installedBallSkill;
	private const float BALLSKILL_SPEED = 1.2f;
	private const int BALLSKILL_PLUS = 3;

	//player character
	private GameObject character;

	//gathering balls without cost
	public bool isFreeGatherBalls = true;

	/**********************************************************************
	 * state variable and methods
	 * 
	 * */


	/// <summary>
	/// 'bItemUsing' 
	/// </summary>
	private bool _bItemUsing = false;
	/// <summary>
	/// True while a bag item or the continue sequence destroys bricks one by one. IsReadyToShoot
	/// returns false meanwhile, and CheckAllClear grants no coin.
	/// </summary>
	public bool bItemUsing
	{
		get
		{
			return _bItemUsing;
		}
		private set
		{
			_bItemUsing = value;
			OnStateChanged(new EventArgs());
		}
	}

	/// <summary>
	/// when set to 'true', countOfBalls is doubled
	/// </summary>
	private bool _isBallDouble = false;
	/// <summary>
	/// How many balls the doubling added, so that turning doubling off takes away exactly that many
	/// even if InstallBallSkillPlus changed the count in between.
	/// </summary>
	private int _ballsDoubled;
	public bool isBallDouble
	{
		get
		{
			return _isBallDouble;
		}
		private set
		{
			_isBallDouble = value;
			// Example: with 10 balls, setting true stores 10 and raises the count to 20; setting
			// false later takes 10 away again. Setting true twice in a row would store 20 and make
			// 40, so callers check isBallDouble first.
			if (_isBallDouble == true)
			{
				_ballsDoubled = countOfBalls;
				countOfBalls = countOfBalls + _ballsDoubled;
			}
			else
			{
				countOfBalls = countOfBalls - _ballsDoubled;
			}
		}
	}

	/// <summary>
	/// balls are being shot
	/// </summary>
	private bool _bShooting = false;
	/// <summary>
	/// Goes true in ShootBalls and false after the last ball is created or when all balls are
	/// removed.
	/// </summary>
	private bool bShooting
	{
		get
		{
			return _bShooting;
		}
		set
		{
			_bShooting = value;
			OnStateChanged(new EventArgs());
		}
	}

	/// <summary>
	/// waiting for shot balls to return
	/// </summary>
	private bool _bBallWaiting = false;
	/// <summary>
	/// True from the shot until every ball is back or removed. Clearing it also turns off ball
	/// doubling, so a doubled count lasts for one shot.
	/// </summary>
	private bool bBallWaiting
	{
		get
		{
			return _bBallWaiting;
		}
		set
		{
			_bBallWaiting = value;
			// change isDouble to false
			if (_bBallWaiting == false && isBallDouble == true)
			{
				// Runs before the state event, so listeners already see the reduced ball count.
				isBallDouble = false;
			}
			OnStateChanged(new EventArgs());
		}
	}

	/// <summary>
	/// first ball has returned to the bottom
	/// </summary>
	private bool _bFirstBallReturned = false;
	private bool bFirstBallReturned
	{
		get
		{
			return _bFirstBallReturned;
		}
		set
		{
			_bFirstBallReturned = value;
			OnStateChanged(new EventArgs());
		}
	}
	
	
	/// <summary>
	/// undo restored event
	/// </summary>
	public event EventHandler UndoRestored = null;
	/// <summary>
	/// Raises the Undo restored event.
	/// </summary>
	public virtual void OnUndoRestored(EventArgs e)
	{
		EventHandler handler = UndoRestored;
		if (handler != null)
		{
			handler(this, e);
		}
	}
	
	/// <summary>
	/// state changed event
	/// </summary>
	public event EventHandler StateChanged = null;
	/// <summary>
	/// stage changed event
	/// </summary>
	public event EventHandler StageChanged = null;
	/// <summary>
	/// star changed event
	/// </summary>
	public event EventHandler StarChanged = null;
	/// <summary>
	/// Balls count changed event.
	/// </summary>
	public event EventHandler BallCountChanged = null;
	/// <summary>
	/// Raises the state changed event, and the balls count changed event before it.
	/// </summary>
	public virtual void OnStateChanged(EventArgs e)
	{
		// BallCountChanged is raised before StateChanged, so every state change also tells the UI
		// whether a shot is allowed and how many balls are owned.
		var ball = new EventBallCountChanged();
		ball.IsReadyToShoot = IsReadyToShoot();
		ball.ownedCounts = _countOfBalls;
		OnBallCountChanged(ball);
		
		EventHandler handler = StateChanged;
		if (handler != null)
			handler(this, e);
	}
	public virtual void OnStageChanged(EventArgs e)
	{
		EventHandler handler = StageChanged;
		if (handler != null)
			handler(this, e);
	}
	public virtual void OnStarChanged(EventArgs e)
	{
		EventHandler handler = StarChanged;
		if (handler != null)
			handler(this, e);
	}
	public virtual void OnBallCountChanged(EventArgs  e)
	{
		EventHandler handler = BallCountChanged;
		if (handler != null)
			handler(this, e);
	}
	
	
	/// <summary>
	/// stage changed article.
	/// </summary>
	public class EventStageChanged : System.EventArgs
	{
		/// <summary>
		/// The prev stage.
		/// </summary>
		public int prevStage;
		/// <summary>
		/// The current stage.
		/// </summary>
		public int currentStage;
	}
	/// <summary>
	/// star changed article.
	/// </summary>
	public class EventStarChanged : System.EventArgs
	{
		/// <summary>
		/// The prev star.
		/// </summary>
		public int prevStar;
		/// <summary>
		/// The current star.
		/// </summary>
		public int currentStar;
	}
	
	/// <summary>
	/// balls count changed article.
	/// </summary>
	public class EventBallCountChanged : System.EventArgs
	{
		/// <summary>
		/// shootable
		/// </summary>
		public bool IsReadyToShoot = false;
		/// <summary>
		/// The remained counts of balls.
		/// </summary>
		public int remainedCounts;
		/// <summary>
		/// The owned counts of balls
		/// </summary>
		public int ownedCounts;
	}
	
	/// <summary>
	/// current stage. setting it raises the stage changed event
	/// </summary>
	public int stage
	{ 
		get
		{
			return _stage;
		}
		protected set
		{
			// stage changed event 
			var stageChanged = new EventStageChanged();
			// The old value is captured before _stage is overwritten so that listeners can compare
			// the two.
			stageChanged.prevStage = _stage;
			stageChanged.currentStage = value;
			_stage = value;
			//common asset current stage
			if (GameDirector.Instance.asset != null)
			{
				// The zero-based stage index and the star amount are only updated when a user
				// asset exists. Stage 3 gives index 2, and InitGame's stage 0 gives index -1,
				// which keeps the first-stage tutorial check false until a real stage is set.
				GameDirector.Instance.asset.CurrentStage = _stage;
				//current mode stage index
				CurrentStageModeStageIndex = _stage - 1;
				CurrentStageModeStarAmount = 0;
			}
			
			OnStageChanged(stageChanged);
		}
	}
	
	
	/// <summary>
	/// Registers this object as the director's stage instance before any Start runs, and subscribes
	/// so that any settings change restarts the game through InitGame.
	/// </summary>
	void Awake()
	{
		GameDirector.Instance.stagestage = this;
		GameDirector.Instance.SettingChanged += SettingChangedToGameStage;

		// Minimum speed is the default here; OnValidate and the setters choose between the two
		// bounds using this flag.
		bVelocityMin = true;
		velocityOfBalls = MinVelocityOfBalls;

		// listener 
		StateChanged += OnStateChanged;
		StageChanged += OnStageChanged;
		
		//asset 없으면 임시로 생성해서 오류 안나도록 처리(개발용)   
		if (GameDirector.Instance.asset == null)
		{
			// The placeholder asset object exists only so that later code reading
			// GameDirector.Instance.asset does not meet null.
			GameObject asset_obj = new GameObject("TemporaryUserAsset");
			
			GameDirector.Instance.asset = asset_obj.AddComponent<UserAssets>();
		}
	}
	private void SettingChangedToGameStage(object sender, EventArgs e)
	{
		SettingsUpdated();
	}
	/// <summary>
	/// Settings changes reset the board with InitGame and then reapply the ball radius, which also
	/// rebuilds the shooter.
	/// </summary>
	private void SettingsUpdated()
	{
		InitGame();
		
		setBallRadius(radiusOfBall);
	}
	
	private void OnStateChanged(object sender, EventArgs e)
	{
		
	}
	private void OnStageChanged(object sender, EventArgs e)
	{
		
	}
	
	/// <summary>
	/// The tutorial checks are polled about once a second rather than every frame. The alarm
	/// flashing runs every frame because DrawAlarm keeps its own 0.1 second timer.
	/// </summary>
	void Update()
	{
		updateDelta += Time.deltaTime;
		if (updateDelta >= 1.0f)
		{
			updateDelta = 0.0f;
			CheckGatheringTutorial();
			CheckItemBagTutorial();
		}
		
		DrawAlarm();
	}
	/// <summary>
	/// Scales the brick duration text so that its pixel density follows the cell size: 700 times
	/// the play area's width-to-height ratio, divided by the cell length.
	/// </summary>
	public void UIBallDurationTextSizeAdjust()
	{
		float size_minX = 700.0f; //default minimum screen scale 700.0x(1,235.0y)  
		float ratio_crt = 1.356429f; //current play ground playsOfX / playsOfY  
		
		// Example: with lengthOfCell 1.0, dynamicPPU is about 949.5; with 2.0 it is about 474.75.
		// The canvas is skipped silently if it is not in the scene.
		float dynamicPPU = size_minX * ratio_crt / GameDirector.Instance.playgroundSetting.lengthOfCell; //dynamicPPU = size_minX * ratio_crt / lengthOfCell
		GameObject canvasBricks = GameObject.Find("CanvasBrickDuration");
		if (canvasBricks != null) {
			canvasBricks.GetComponent<CanvasScaler> ().dynamicPixelsPerUnit = dynamicPPU;
		}
	}
	
	void OnDestroy()
	{
		StageChanged -= OnStageChanged;
		StateChanged -= OnStateChanged;
		
		if (GameDirector.Instance != null) {
			GameDirector.Instance.SettingChanged -= SettingChangedToGameStage;
		}
	}
	
	/// <summary>
	/// Unity calls this when inspector values change, so edits to radius or speed show on live
	/// balls and bricks. Any speed-skill multiplier is replaced by the plain bound.
	/// </summary>
	void OnValidate()
	{
		setBallRadius(radiusOfBall);
		setBrickRadius(radiusOfBrick);
		
		if (bVelocityMin)
		{
			velocityOfBalls = MinVelocityOfBalls;
		}
		else
		{
			velocityOfBalls = MaxVelocityOfBalls;
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// The character is placed at the centre of the initial shoot area before StartGame resets
		// the board.
		DrawCharacter(GameDirector.Instance.playgroundSetting.boundInitShoot.center);
		
		// When the music setting is off, the stage's own AudioSource is paused.
		bool isMusic = GameDirector.Instance.asset.isMusicOff;
		if(isMusic)
		{
			GetComponent<AudioSource>().Pause();

		}
		
		StartGame ();
	}

	/// <summary>
	/// The half-second delay lets the board appear before the mission popup covers it. The Closed
	/// handler currently does nothing.
	/// </summary>
	IEnumerator _ShowMissionPopup()
	{
		yield return new WaitForSeconds(0.5f);

		var dlg = GameDirector.Instance.dialogs.ShowGameDialog ("CanvasPopupGameBeginStage", true);
		// report popup result when it is closed (by force or by close button)
		var popup = dlg.GetComponent<UIPopupBeginStage> ();
		popup.Closed += OnGameBeginClosed;
	}
	
	/// <summary>
	/// Rebuilds the board from a SavedDataABB and returns false for any other SavedData type. It
	/// assumes InitGame has already emptied the bricks and balls.
	/// </summary>
	public bool RestoreGame(SavedData data)
	{
		// The `as` cast yields null for a wrong type, which leads to the false return instead of
		// an exception.
		var serialized = data as SavedDataABB;
		if (serialized != null)
		{
			//gameMode
			stage = serialized.stage;
			IsEnableRelay = serialized.isEnableRelay;
			countOfBalls = serialized.countOfBalls;
			allBrickCount = serialized.allBrickCount;
			sessionBrickCount = serialized.sessionBrickCount;
			// The saved count already includes the doubling. Example: saved 20 becomes 10, and
			// setting isBallDouble then stores 10 as _ballsDoubled and returns the count to 20.
			if(serialized.isBallDouble == true)
			{
				countOfBalls = countOfBalls/2;
				isBallDouble = true;
			}
			
			//restore brick and character
			RestoreBrickFromSavedData(serialized);
			GameDirector.Instance.touchController.guidePosStartFrom = serialized.shootPos;
			DrawCharacter(serialized.shootPos);

			// A save taken mid-shot is replayed by firing again after 0.5 seconds. This is skipped
			// during undo, because the undo snapshot is meant to land before that shot.
			if(_isUndo == false && serialized.isShoot == true)
				ShootBalls(serialized.shootPos, serialized.shootDir, 0.5f);
		
			OnUndoRestored (EventArgs.Empty);			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Snapshot of the current stage state that SaveGameToUndo turns into JSON.
	/// </summary>
	public SavedData CaptureGame()
	{
		return SavedDataABB.FromGameStage (this);
	}
	
	/// <summary>
	/// Every saved unit is rebuilt in list order; RestoreUnit ignores unknown types.
	/// </summary>
	private void RestoreBrickFromSavedData(SavedDataABB saved)
	{
		foreach (var unit in saved.gameUnits) {
			RestoreUnit(unit);
		}
	}

	/// <summary>
	/// unit.x, unit.y and unit.duration are stored as strings, so a non-numeric value throws from
	/// int.Parse. Types other than the five brick kinds and "item" are skipped.
	/// </summary>
	private void RestoreUnit(GameUnit unit)
	{
		switch (unit.type) {
		// Color level is 2 plus int(value * 0.999 * 5), which gives 2 to 6. For example, a value
		// of 1.0 gives 4.995, which truncates to 4, for level 6.
		case "brick":     RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration), 2 + (int)(UnityEngine.Random.value*0.999f*5), unit.clr);     break;
		case "brick_lb":     RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration), 2 + (int)(UnityEngine.Random.value*0.999f*5), unit.clr, "brick_lb");     break;
		case "brick_lt":     RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration), 2 + (int)(UnityEngine.Random.value*0.999f*5), unit.clr, "brick_lt");     break;
		case "brick_rb":     RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration), 2 + (int)(UnityEngine.Random.value*0.999f*5), unit.clr, "brick_rb");     break;
		case "brick_rt":     RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration), 2 + (int)(UnityEngine.Random.value*0.999f*5), unit.clr, "brick_rt");     break;
		case "item":     RestoreItem(int.Parse(unit.x), int.Parse(unit.y), unit.item);      break;
		}
	}

	/// <summary>
	/// Rebuilds one brick. x is the row and y the column, so the grid entry is written as [y][x].
	/// The brick is placed at the origin here, so its screen position comes from the Brick
	/// component.
	/// </summary>
	private void RestoreBrick(int x, int y, int duration, int colorLevel, string clrformat, string tag = "brick")
	{
		GameObject instanced = null;
		if(tag == "brick"){ //default square
			instanced = InstantiateBrick(Vector2.zero);
		}
		else{
			instanced = InstantiateBrickEdge(tag, Vector3.zero);
		}

		var brick = instanced.GetComponent<Brick>();
		brick.x = x;
		brick.y = y;
		brick.duration = duration;
		brick.SetColorLevel(colorLevel);

		// The colour string holds decimal 0 to 255 components separated by '#', in red, green,
		// blue, alpha order. Each is divided by 255, so "255#128#0#255" becomes (1, about 0.5, 0,
		// 1). Any parse or index error is swallowed and the random color level stays.
		try{
			if(clrformat != null && clrformat.Length > 0){
				var vals = clrformat.Split('#');
				if(vals != null && vals.Length >= 3){
					Color clr = new Color(float.Parse(vals[0])/255f,
					                      float.Parse(vals[1])/255f,
					                      float.Parse(vals[2])/255f,
					                      float.Parse(vals[3])/255f);
					brick.SetBrickColorExtern(clr);
				}
			}
		}
		catch(Exception){}

		// Appending the id keeps object names unique in the hierarchy.
		brick.name = brick.name + "_" + brick.id;
		bricks.Add (brick.id, instanced);
		
		// This must run after the brick is added to the dictionary, because grid walks resolve ids
		// through that dictionary.
		AddBrickInMap(brick.id,brick.y,brick.x);
		
		//brick 파괴시 호출 함수 등록
		brick.BrickCleared += (sender, e) => OnBrickCleared(sender, e, duration);
	}

	/// <summary>
	/// Rebuilds an item at row x, column y. An unknown name becomes a ball item, unlike
	/// NewItemEtcByTagName, where it becomes a coin. Restored items do not subscribe to
	/// BrickFirstHit.
	/// </summary>
	private void RestoreItem(int x, int y, string item_name)
	{
		GameObject item_prefab = BrickItemBallPrefab;
		switch (item_name) {
		case "it_coin": 	item_prefab = BrickItemCoinPrefab; 	break;
		case "it_cross": 	item_prefab = BrickItemCrossPrefab; 	break;
		case "it_cross_v": 	item_prefab = BrickItemCrossVPrefab; 	break;
		case "it_cross_h": 	item_prefab = BrickItemCrossHPrefab; 	break;
		case "it_random":	item_prefab = BrickItemRandomPrefab;	break;
		case "it_bounce":	item_prefab = BrickItemBouncePrefab;	break;
		case "it_double":	item_prefab = BrickItemDoublePrefab;	break;
		case "it_hole":		item_prefab = BrickItemHolePrefab;		break;
		case "it_bomb":		item_prefab = BrickItemBoomPrefab;		break;
		default: 			item_prefab = BrickItemBallPrefab;		break;
		}
		
		//instantiate
		if (item_prefab != null)
		{
			// Spawned at the origin like restored bricks; the GeneralBrick coordinates set the
			// cell.
			GameObject instanced = Instantiate(item_prefab, Vector2.zero, Quaternion.identity) as GameObject;
			GeneralBrick item = instanced.GetComponent<GeneralBrick>();
			item.x = x;
			item.y = y;
			bricks.Add (item.id, instanced);
			AddBrickInMap(item.id,item.y,item.x);
		}
	}
	/// <summary>
	/// The half-second delay lets the current frame's effects play before the director pauses.
	/// </summary>
	private void PauseGame()
	{
		StartCoroutine(_PauseGame());
	}
	private IEnumerator _PauseGame()
	{
		yield return new WaitForSeconds(0.5f);
		GameDirector.Instance.Pause(true);
	}
	
	/// <summary>
	/// Undo restarts through StartGame(true), which clears the board and loads the snapshot taken
	/// before the last shot. If there is no snapshot, a fresh stage is started.
	/// </summary>
	public void UndoGame()
	{
		brickCombo = 0;
		StartGame (true);
		
	}
	
	/// <summary>
	/// Called at the top of ShootBalls, so each snapshot shows the board just before that shot.
	/// </summary>
	public void SaveGameToUndo()
	{
		gamejsonToUndo = CaptureGame ().ToJson ();
	}

	public bool LoadGameFromUndo()
	{
		// Without a snapshot, StartGame falls back to loading a new stage.
		if (gamejsonToUndo == null)
			return false;

		SavedData saved = SavedData.FromJson<SavedDataABB> (gamejsonToUndo);
		var result = RestoreGame (saved);
		
		return result;
	}
	
	/// <summary>
	/// Game instances (player char, balls, bricks)
	/// </summary>
	private void StartGame(bool isUndo=false)
	{
		// game start sfx
		GameDirector.Instance.PlaySound (clipGameStart, 0.0f);
		
		// Records undo mode before InitGame and RestoreGame run, because RestoreGame reads it to
		// avoid re-firing. The try count is kept aside for the same reason.
		_isUndo = isUndo;
		int saved_tryCount = tryCount;
		// InitGame sets stage to 0, clears balls and bricks, and reinstalls the chosen ball, so
		// both the undo path and the fresh path start from an empty board.
		InitGame ();
		GameDirector.Instance.touchController.guidePosStartFrom = GameDirector.Instance.playgroundSetting.boundInitShoot.center;
		
		DrawCharacter (GameDirector.Instance.touchController.guidePosStartFrom);
		
		TryInitMoveCharacter ();

		// reload brick sounds
		InitBrickCrashSound ();
		
		// On the fresh path, stage comes from the asset's StartStage when it is positive, and
		// otherwise 1. Setting it updates CurrentStageModeStageIndex, which the tutorial and
		// analytics read.
		bool load_result = isUndo ? LoadGameFromUndo () : false;
		if (!load_result) {
			stage = GameDirector.Instance.asset.StartStage > 0 ? GameDirector.Instance.asset.StartStage : 1;

			// init use skill account to 0
			useSkillCountInit();

			// set ball count from csv table
			TextAsset _csv_ball = (TextAsset)Resources.Load("TableData/tableStageBall");
			// The ball table is stored as encrypted Base64 text. It is decrypted and parsed as a
			// one-dimensional CSV, and the range value for the current stage gives the starting
			// ball count.
			string _decrypted_tableStageBall = CryptoUtil.DecryptFromBase64(_csv_ball.text);
			CsvData tableStageBall = CsvData.GetTable1DDataFromCsv(_decrypted_tableStageBall);
			// This overwrites any count InstallSelectedBall set during InitGame, so the plus-balls
			// skill's +3 is not part of the starting count on this path.
			countOfBalls = int.Parse (tableStageBall.GetRangeValue (stage));
			
			// GenerateBricks also sets allBrickCount, which the maximum score loop below depends
			// on.
			GenerateBricks();
			// tutorial progress
			// 	step0 : guide line, hand mark
			//  step1 : clear all tut objs
			TutorialProgress(0);
			
			StartCoroutine(_ShowMissionPopup());
			
			// A heart is consumed only for a fresh start; undo does not cost one.
			HeartLive.GetInstance ().Consume(1);
		}
		// The maximum score assumes every brick is cleared in one unbroken combo: n bricks give
		// n·DESTROYED + COMBO·n(n−1)/2. Example: 3 bricks give 3·DESTROYED + 3·COMBO.
		int maxScore = 0;
		for (int i = 0; i < allBrickCount; ++i){
			maxScore += ScoreForStageMode.SCORE_BRICK_DESTROYED + (i * ScoreForStageMode.SCORE_BRICK_COMBO);
		}
		
		if (isUndo) {
			// Undo counts the reverted shot off the try count and rolls the score back to the last
			// recorded round instead of starting a new session.
			tryCount = saved_tryCount-1;
			GetSessionScore().RestoreRound ();
		} else {
			// reset session score
			GetSessionScore().InitScore (maxScore);
			GetSessionScore().StartSession ();
		}


		// Undo returns here, so the start and timing events below are only sent for real stage
		// starts.
		if (isUndo) {
			return;
		}
		
		// Start Game!
		var param = EventLog.GetDefaultParam ();
		// The stage is reported by its zero-based index.
		param.Add ("id", CurrentStageModeStageIndex.ToString ());
		param.Add ("is_jump", "0");
		param.Add ("game_cnt", GameDirector.Instance.asset.gameCount.ToString ());
		param.Add ("ball_set", EventLog.GetBallInfo (BallsManager.Instance.GetSelectedBallInfo ()));
		param.Add ("category", "stage");
		
		Sway.trackEvent ("stage_beg", param);


		// Record StartGame(Stage) start time
		var param2 = EventLog.GetDefaultParam ();
		param2.Add ("game_cnt", GameDirector.Instance.asset.gameCount.ToString ());
		param2.Add ("ball_set", EventLog.GetBallInfo (BallsManager.Instance.GetSelectedBallInfo ()));
		param2.Add ("category", "stage");
		
		// Starts the timer that EndGame stops with trackTimedEventEnd("stage_end").
		Sway.trackTimedEventBegin ("stage_end", param2, true);

		// Report loading StartGame(Stage) is Finalized
		var param3 = EventLog.GetDefaultParam ();
		param3.Add ("game_cnt", GameDirector.Instance.asset.gameCount.ToString ());
		param3.Add ("ball_set", EventLog.GetBallInfo (BallsManager.Instance.GetSelectedBallInfo ()));
		param3.Add ("category", "stage");
		
		// A second timed event is started with the same parameters; no matching end for it appears
		// in this class.
		Sway.trackTimedEventBegin ("stage_continue", param3, true);

	}

	/// <summary>
	/// reports the end of the game
	/// </summary>
	public void EndGame(string result)
	{
		// Every finished game re-enables relay for the next session.
		IsEnableRelay = true;
		
		//Report EndGame
		var param = EventLog.GetDefaultParam ();
		param.Add ("id", CurrentStageModeStageIndex.ToString ()); // current stage
		// The "first" flag is added only when the asset reports a new record.
		if (GameDirector.Instance.asset.IsNewRecord ()) { 
			param.Add ("first", "1");
		}
		param.Add ("result", result);
		param.Add ("category", "stage");
		param.Add ("inc_coin", GameDirector.Instance.asset.stage_earned_coins.ToString ());
		//session score
		int score = GetSessionScore().GetScore();
		// Stars come from the final score measured against the session's start score for this
		// stage index.
		int star = ScoreForStageMode.GetStarFromScore (CurrentStageModeStageIndex, score, GetSessionScore().GetStartScore ());
		param.Add ("score", score.ToString ());
		param.Add ("stars", star.ToString ());


		Sway.trackTimedEventEnd ("stage_end", param);
		
		//(데몬데이터에 코인 지급 이벤트 전, (그래서)클라이언트 코인 지급되는 부분에서 로깅함)
		if (GameDirector.Instance.asset.stage_earned_coins > 0) {
			// Coin rewards are logged as a separate event only when the stage earned coins.
			var param2 = EventLog.GetDefaultParam ();
			param2.Add ("reward_type", "item");
			param2.Add ("ch_cash1", GameDirector.Instance.asset.stage_earned_coins.ToString ());
			param2.Add ("ch_rs6", GameDirector.Instance.asset.stage_earned_coins.ToString ());			
			Sway.trackEvent ("reward_else", param2);
		}
	}
	

	/// <summary>
	/// resets the instanciated objects.
	/// </summary>
	public void InitGame()
	{
		// Setting stage to 0 goes through the property, so listeners get a change event and the
		// stage index becomes -1 until StartGame or RestoreGame sets the real stage.
		stage = 0;
		IsMissionSuccess = false;
		
		// Both flags are cleared before RemoveAllBalls, which clears them again; clearing
		// bBallWaiting also undoes any ball doubling.
		bShooting = false;
		bBallWaiting = false;
		RemoveAllBalls();
		RemoveAllBricks();
		
		//random for idx of brick prefab
		brickIdx = UnityEngine.Random.Range(0, BrickPrefabs.Length);

		// The shooter is rebuilt only when the random ball prefab index actually changed.
		int prev = ballIdx;
		ballIdx = UnityEngine.Random.Range(0, BallPrefabs.Length);
		//if prev != ball, change shooter
		if (ballIdx != prev) {
			GameDirector.Instance.touchController.CreateShooter();
		}

		// Reinstalling the selected ball uninstalls the previous ball's skill first, so the speed
		// and plus-ball skills are not applied twice across restarts.
		InstallSelectedBall();
	}
	
	
	/** remove all bricks 
	 * 
	 * . */
	private void CheckAllClear()
	{
		// Grants the all-clear reward when no "brick"-tagged object remains; items left on the
		// board do not block it.
		if (AllClearPref == null)
			return;
		
		// Returns on the first colored brick found, so the reward is granted only for a fully
		// cleared set of colored bricks.
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			if (pair.Value.tag == "brick")
				return;
		}		
		// 코인 획득
		if (!bItemUsing) {
			// The coin is skipped while a bag item is running, so items cannot farm all-clear
			// coins. The effect additionally needs bricks still remaining in the stage total.
			if (allBrickCount > 0)
			{
				GameDirector.Instance.CreatePrefUntil(AllClearPref , new Vector2 (0, 0), 2.0f);
			}
			GameDirector.Instance.asset.EarnClearAllCoin ();
		}
	}

	/// <summary>
	/// Missions the clear stage.
	/// </summary>
	public void MissionClearStage()
	{
		// Stores the index of the stage just cleared as the asset's StageMaxStageIndex.
		GameDirector.Instance.asset.StageMaxStageIndex = CurrentStageModeStageIndex;

		// The base score is read through the director's stage instance, which Awake set to this
		// object.
		var baseScore = GameDirector.Instance.stagestage.GetSessionScore().GetStartScore();
		var currScore = GetSessionScore().GetScore();
		var prevStar = GameDirector.Instance.asset.GetStageStar (CurrentStageModeStageIndex);
		var currStar = ScoreForStageMode.GetStarFromScore (CurrentStageModeStageIndex, currScore, baseScore);
		GameDirector.Instance.asset.SetStageStar(CurrentStageModeStageIndex,currStar);
		CurrentStageModeStarAmount = currStar; //to refresh in result dialog
 
		// rewardStar may be zero or negative when a replay scores fewer stars than before. It is
		// saved as is, but the star event is only sent when it is positive.
		var rewardStar = currStar - prevStar;
		
		GameDirector.Instance.asset.SaveRewardStar(rewardStar);

		if(rewardStar > 0)
		{
			var remainAll = GameDirector.Instance.asset.RemainStar;
			var ch_star = GameDirector.Instance.asset.RewardedStarMax;
			var totalAll = remainAll + ch_star;
			var param = EventLog.GetDefaultParam ();
			param.Add ("id", CurrentStageModeStageIndex.ToString ());
			param.Add ("stars_gain", totalAll.ToString());
			param.Add ("stars", remainAll.ToString());
			param.Add ("ch_stars", rewardStar.ToString());
			param.Add ("from_in",  "stage_clear");
			
			Sway.trackEvent ("stage_star", param);
		}

		//if can get heart
		if (HeartLive.GetInstance().GetRemain() < 5) {
			// Clearing a stage refills one heart when fewer than 5 remain.
			HeartLive.GetInstance().Fill(1);
		} 

	}

	/// <summary>
	///  gamecomplete - goto next
	/// </summary>
	public bool isGoingNext
	{
		// Raises StateChanged whenever the flag changes, because listeners use it to know a row
		// advance or result flow is in progress.
		get
		{
			return _isGoingNext;
		}
		set
		{
			_isGoingNext = value;
			OnStateChanged (EventArgs.Empty);
		}
	}
	/// <summary>
	/// Each call adds one ball through the property, which raises BallCountChanged.
	/// </summary>
	public void GetBall()
	{
		countOfBalls++;
	}
	
	//tut_hand
	/// <summary>
	/// tutorial step0. place the hand and guide line.
	/// </summary>
	void TutorialStep0()
	{
		//guide line
		obj_tut_guideline = new GameObject();
		// The guide line is a plain sprite placed at a fixed world position, (0, -1.5).
		obj_tut_guideline.name = "obj_tut_guideline";
		SpriteRenderer rendererGuideLine = obj_tut_guideline.AddComponent<SpriteRenderer>();
		rendererGuideLine.sprite = tut_guideline;
		obj_tut_guideline.transform.position = new Vector2(0,-1.5f);
		
		//tut_hand can child
		obj_tut_hand = new GameObject();
		obj_tut_hand.name = "obj_tut_hand";
		GameObject obj_tut_hand_child = new GameObject();
		obj_tut_hand_child.name = "obj_tut_hand_child";
		SpriteRenderer renderer = obj_tut_hand_child.AddComponent<SpriteRenderer>();
		renderer.sprite = tut_hand;
		obj_tut_hand_child.transform.position = new Vector2(0,0.5f);
		obj_tut_hand_child.transform.SetParent(obj_tut_hand.transform);
		// The animator sits on the parent while the sprite sits on a child 0.5 units above it, so
		// the animation moves the parent and the hand follows with that offset.
		obj_tut_hand.transform.position = new Vector2(0,-2.5f);
		Animator animator = obj_tut_hand.AddComponent<Animator>();
		animator.runtimeAnimatorController = (RuntimeAnimatorController)tut_aniController;
	}

	/// <summary>
	/// tut. 0 : hand animation,1 : clear all tut objs.
	/// </summary>
	/// <param name="step">step.</param>
	public void TutorialProgress(int step)
	{
		// Tutorial objects only appear on the first stage (index 0). ShootBalls calls step 1 on
		// every shot, so on that stage each shot destroys the hint objects and reports the
		// tutorial achievement again.
		if (CurrentStageModeStageIndex == 0)
		{//1
			if (step == 0)
			{
				TutorialStep0();
			}
			else if (step == 1)
			{
				// Step 1 checks for null, so it is harmless when step 0 never ran.
				if (obj_tut_hand != null)
					Destroy(obj_tut_hand);
				if (obj_tut_guideline != null)
					Destroy(obj_tut_guideline);
				
				GameDirector.Instance.asset.isTutorial = false;
				RaldaNo.Auth.Auth.ReportProgress("ACHIEVEMENT_ID_TUTORIAL", 100.0, null);
			}
		}
	}



	/// <summary>
	/// アイテム袋チュートリアル表示されているかどうか
	/// </summary>
	public bool isItemBagTutorialShowing { get; set; }

	/// <summary>
	/// アイテム袋ツリートリアル表示
	/// </summary>
	private void CheckItemBagTutorial()
	{
		// アラーム表示中でなければパス
		if (!isAlarmShowing)
		{
			// The bag hint only appears while the bottom-row alarm is showing.
			return;
		}
		// ゲームリレー中はいらない
		if (isGameRelayEffect)
		{
			return;
		}

		// 一度表示した場合パス
		if (isItemBagTutorialShowing)
		{
			return;
		}
		// チュートリアル閉鎖されていたらパス
		if (isItemBagTutorialClosed)
		{
			return;
		}
		// Marked as showing before the objects are built, so the once-per-second check in Update
		// does not create a second hint.
		isItemBagTutorialShowing = true;
		// 表示
		obj_tut_hand_itemBag = new GameObject();
		// The parent holds the position and the child holds the sprite and animator, the same
		// layout as the gathering hint. It reuses the gathering hand sprite and controller.
		obj_tut_hand_itemBag.name = "obj_tut_hand_itemBag";
		obj_tut_hand_itemBag.transform.position = tut_itemBag_pos;

		GameObject obj_tut_hand_child = new GameObject();
		obj_tut_hand_child.name = "obj_tut_hand_itemBag_child";
		SpriteRenderer renderer = obj_tut_hand_child.AddComponent<SpriteRenderer>();
		renderer.sprite = tut_hand_gathering;
		renderer.sortingOrder = 2;
		obj_tut_hand_child.transform.SetParent(obj_tut_hand_itemBag.transform);
		Animator animator = obj_tut_hand_child.AddComponent<Animator>();
		animator.runtimeAnimatorController = (RuntimeAnimatorController)tut_aniController_gathering;

		// 3秒後自動閉鎖
		StartCoroutine(_CloseItemBagTutorial());
	}


	/// <summary>
	/// Auto-closes the bag hint 3 seconds after it appears.
	/// </summary>
	private IEnumerator _CloseItemBagTutorial()
	{
		yield return new WaitForSeconds(3.0f);
		CloseItemBagTutorial();
	}


	/// <summary>
	/// Sets the closed flag, so the hint stays hidden until ClearItemBagTutorial runs at the next
	/// row advance. It does nothing if the hint is not showing.
	/// </summary>
	private void CloseItemBagTutorial()
	{
		if (!isItemBagTutorialShowing)
		{
			return;
		}

		// The closed flag is set before the object is destroyed; CheckItemBagTutorial reads it to
		// keep the hint away for the rest of this row.
		isItemBagTutorialClosed = true;
		if (obj_tut_hand_itemBag != null)
		{
			Destroy(obj_tut_hand_itemBag);
			obj_tut_hand_itemBag = null;
		}
		isItemBagTutorialShowing = false;
	}

	//閉鎖値を初期化(次回ツリートリアルできるようにする)
	private void ClearItemBagTutorial()
	{
		// Called from _GoNextLine, so the bag hint may appear once per row.
		isItemBagTutorialClosed = false;
	}

	/// <summary>
	/// tutorial type gathering is showing or not.
	/// </summary>
	public bool isGatheringTutorialShowing { get; set; }
	/// <summary>
	/// gathering : ball bounce count for showing the tutorial
	/// </summary>
	public int countOfCageBound { get; set; }
	/// <summary>
	/// check the gathering (ball return to bottom) tutorial
	/// add gathering Hand GameObject here
	/// </summary>
	private void CheckGatheringTutorial()
	{
		// countOfCageBound is raised elsewhere. Once it reaches 8, the hint appears once and stays
		// until ClearGatheringTutorial resets the counter and the flag at the next row.
		if (countOfCageBound >= 8 && !isGatheringTutorialShowing)
		{
			isGatheringTutorialShowing = true;
			obj_tut_hand_gathering = new GameObject();
			obj_tut_hand_gathering.name = "obj_tut_hand_gathering";
			obj_tut_hand_gathering.transform.position = tut_gathering_pos;

			GameObject obj_tut_hand_child = new GameObject();
			obj_tut_hand_child.name = "obj_tut_hand_gathering_child";
			SpriteRenderer renderer = obj_tut_hand_child.AddComponent<SpriteRenderer>();
			renderer.sprite = tut_hand_gathering;
			renderer.sortingOrder = 2;
			obj_tut_hand_child.transform.SetParent(obj_tut_hand_gathering.transform);
			Animator animator = obj_tut_hand_child.AddComponent<Animator>();
			animator.runtimeAnimatorController = (RuntimeAnimatorController)tut_aniController_gathering;


		}
	}
	
	/// <summary>
	/// remove the gathering (ball return to bottom) tutorial hand GameObject, reset values
	/// </summary>
	public void ClearGatheringTutorial()
	{
		// Destroys the gathering hint and resets the counter, so the eight-bounce threshold starts
		// again from zero.
		if (obj_tut_hand_gathering != null)
		{
			Destroy(obj_tut_hand_gathering);
			obj_tut_hand_gathering = null;
		}
		isGatheringTutorialShowing = false;
		countOfCageBound = 0;
	}

	/// <summary>
	/// Game clear.
	/// </summary>
	private void OnGameClear()
	{
		// Clear flow: the bag hint is closed and isGoingNext is held true until the result dialog
		// is shown.
		CloseItemBagTutorial();
		isGoingNext = true;
		
		// Play!..Game End sound
		GameDirector.Instance.PlaySound (clipGameEnd, 0.0f);

		// The coroutine runs until its first yield right here, so the session is closed and balls
		// are gathered before MissionClearStage runs.
		StartCoroutine(_OnGameClear());
		
		// Stars and rewards are granted only when the last colored brick was cleared.
		if (IsMissionSuccess)
		{
			MissionClearStage();
		}
	}
	/// <summary>
	/// Ends the session, hides the alarm and gathers every ball, then waits 0.5 seconds of real
	/// time before showing the result dialog. Real time keeps the wait working even if the time
	/// scale changes.
	/// </summary>
	private IEnumerator _OnGameClear()
	{
		GetSessionScore().EndSession ();
		HideAlarm ();
		// This goes through the coin rule of GatherBallsAndGoNext, and with free gathering it also
		// calls CheckToGoNextLine.
		GatherBallsAndGoNext();
		// wait gathering
		yield return new WaitForSecondsRealtime(0.5f);
		
		ShowGameEnd();
		isGoingNext = false;
	}

	/// <summary>
	/// Game over (during 1.5 secs to show the end result)
	/// </summary>
	private void OnGameEnd()
	{
		// End flow: the same sequence as OnGameClear, except that bricks turn grey and the pause
		// before the result is longer.
		CloseItemBagTutorial();
		isGoingNext = true;
		
		// Play!..Game End sound
		GameDirector.Instance.PlaySound (clipGameEnd, 0.0f);

		StartCoroutine(_OnGameEnd());
		
		if (IsMissionSuccess)
		{
			MissionClearStage();
		}

	}
	/// <summary>
	/// Closes the session, greys the board, and waits 1.5 seconds of game time so the player sees
	/// the losing board before the result dialog.
	/// </summary>
	private IEnumerator _OnGameEnd()
	{
		GetSessionScore().EndSession ();
		HideAlarm ();
		ChangeBrickToGrey(true);
		yield return new WaitForSeconds(1.5f);
		
		ShowGameEnd();
		isGoingNext = false;
	}

	/// <summary>
	/// Changes the brick to grey.
	/// </summary>
	/// <param name="bGrey">If set to <c>true</c> b grey.</param>
	private void ChangeBrickToGrey(bool bGrey)
	{
		// Only objects with a GeneralBrick component are recoloured; any others in the dictionary
		// are skipped.
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			GameObject objBrick = pair.Value;
			GeneralBrick brick = objBrick.GetComponent<GeneralBrick>();
			if (brick != null)
			{
				brick.ChangeColorToGrey(bGrey);
			}
		}
	}

	/// <summary>
	/// Raises the game begin closed event.
	/// </summary>
	private void OnGameBeginClosed(object sender, EventArgs e)
	{
	}
	
	/// <summary>
	/// Raises the game relay closed event.
	/// </summary>
	private void OnGameRelayClosed (object sender, EventArgs e)
	{
		// The cast throws if the popup sends any other EventArgs type. isRelay chooses between
		// continuing the same board and showing the results.
		UIPopupRelay.EventArgAutoClosed type = (UIPopupRelay.EventArgAutoClosed) e;

		// Continuing starts GameRelay, which clears the bottom rows; declining goes straight to
		// the result dialog.
		if (type.isRelay) {
			GameRelay();
		}
		else {
			ShowGameEnd();
		}
	}
	
	/// <summary>
	/// show the result of gaming (bonus coin count  best star reward count)
	/// </summary>
	private void ShowGameEnd()
	{
		// The result dialog's close handler restarts the stage, so whichever way the popup closes
		// leads back to a fresh game.
		var dlg = GameDirector.Instance.dialogs.ShowGameDialog ("CanvasPopupGameEndStageMode", true);
		//report popup result when it is closed (by force or by close button)
		var popup = dlg.GetComponent<UIPopupEndStageMode> ();
		popup.Closed += OnGameEndClosed;
	}
	
	/// <summary>
	/// 보상받기 누름. or 이어하기    
	/// </summary>
	private void OnGameEndClosed(object sender, EventArgs e)
	{
		// The end flag is cleared before StartGame, so the next game's bottom check starts clean.
		IsGameEnd = false;

		StartGame();
	}

	/// <summary>
	/// 게임리레이
	/// </summary>
	private void GameRelay()
	{
		// isGameRelayEffect blocks the item bag hint until _GameRelay finishes.
		bGameEnd = false;
		
		// Reassigning countOfBalls to itself on the next line leaves the count unchanged but
		// raises BallCountChanged again.
		isGameRelayEffect = true;
		//add ball count
		countOfBalls = countOfBalls;
		
		// The bricks are restored and removed over several frames in _GameRelay.
		StartCoroutine(_GameRelay());
	}
	
	/// <summary>
	/// Undoes the grey look, removes the bottom three rows, and advances the board if nothing is
	/// left.
	/// </summary>
	private IEnumerator _GameRelay()
	{
		// 회색 브릭 원색으로
		ChangeBrickToGrey(false);
		
		// Example: with countOfRows 10, bricks in rows 7, 8 and 9 are selected.
		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			GameObject objBrick = pair.Value;
			GeneralBrick brick = objBrick.GetComponent<GeneralBrick>();
			// Continuing clears the bottom three rows. The x field holds the row index, because the
			// bricks are built as NewBrick(row, column).
			if (brick.x >= GameDirector.Instance.playgroundSetting.countOfRows - 3
			    && brick.x <= GameDirector.Instance.playgroundSetting.countOfRows - 1)
			{
				bricksToRemove.Add (objBrick);
			} 
		}

		// Shooting stays blocked until every selected brick has been hit.
		bItemUsing = true;
		
		//delete
		foreach (GameObject brickToRemove in bricksToRemove)
		{
			GeneralBrick brick = brickToRemove.GetComponent<GeneralBrick>();
			// Entries are taken out of the dictionary before the staggered hits, so isAllClear and
			// the other dictionary walks stop counting them right away. The grid entries are left
			// as they are here.
			bricks.Remove (brick.id);
		}
		//destroy one by one
		foreach (GameObject brickToRemove in bricksToRemove)
		{
			GeneralBrick brick = brickToRemove.GetComponent<GeneralBrick>();
			// Each brick gets exactly its remaining duration as damage, 0.25 seconds apart. Four
			// bricks take about one second.
			brick.Hit (brick.duration);            
			yield return new WaitForSeconds(0.25f);
		}

		CloseItemBagTutorial();
		
		HideAlarm();
		
		// 끝
		bItemUsing = false;
		isGameRelayEffect = false;
		
		// The board advances right away only when nothing, items included, remains.
		if (isAllClear()){
			CheckToGoNextLine();
		}
		
	}

	/// <summary>
	/// is ready to shoot
	/// </summary>
	public bool IsReadyToShoot()
	{
		// A shot needs no pause, no open dialog, no balls in flight or pending, and no item
		// sequence running.
		return !GameDirector.Instance.IsPaused && !bShooting && !bBallWaiting && !GameDirector.Instance.dialogs.IsDlgShowing() && !bItemUsing;
	}

	/// <summary>
	/// is ready to skip to the next line
	/// </summary>
	public bool IsReadyToSkipNext()
	{
		// Skipping is allowed only during a shot, the opposite of the shooting check.
		return !GameDirector.Instance.IsPaused && !GameDirector.Instance.dialogs.IsDlgShowing() && (bShooting || bBallWaiting);
	}

	/// <summary>
	/// is ready to undo
	/// </summary>
	public bool IsReadyToUndo()
	{
		// Same as skipping, with the extra need for a snapshot from a previous shot.
		return !GameDirector.Instance.IsPaused && !GameDirector.Instance.dialogs.IsDlgShowing() && (bShooting || bBallWaiting) && gamejsonToUndo != null;
	}

	public bool IsShooting()
	{
		return bShooting;
	}

	/// <summary>
	/// Returns the live dictionary itself, so callers see later changes and must not change it
	/// while this class walks it.
	/// </summary>
	public Dictionary<int, GameObject> GetBrickState()
	{
		return bricks;
	}

	/// <summary>
	/// load the stage map and generate the initial bricks
	/// </summary>
	private void GenerateBricks()
	{
		// stagemap stays null if the map does not load. allBrickCount then keeps its previous
		// value and GenerateInitBricks places nothing.
		string content = Stage.StageMapLoader.LoadContent(stage);
		stagemap = Stage.StageMapLoader.LoadFromContent(content);
		if (stagemap != null)
		{
			allBrickCount = Stage.StageMapLoader.GetBrickCount(stagemap);
		}
		// -1 marks that no map row is placed yet; GenerateInitBricks sets it to the index of the
		// last map row it places.
		stagemapGenIndex = -1;
		// The grid is sized [columns][rows], and each column gets an empty generation queue.
		InitializeBrickMapGenerator(GameDirector.Instance.playgroundSetting.countOfColumns, GameDirector.Instance.playgroundSetting.countOfRows);
		GenerateInitBricks();
	}

	/// <summary>
	/// go to the next line
	/// </summary>
	public void GoNextLine()
	{
		// Records the round for scoring before the coroutine starts moving the board.
		GetSessionScore().RecordRound();
		StartCoroutine(_GoNextLine());
		TryInitMoveCharacter();
	}

	/// <summary>
	/// Advances the board one row. The order is: pending hits, shift down, alarm check, a 0.2
	/// second pause, new row, bottom test.
	/// </summary>
	public IEnumerator _GoNextLine()
	{
		// Held true for the whole advance, so listeners see it as a single transition.
		isGoingNext = true;
		yield return new WaitForSeconds(0.1f);

		// Each row starts the crash sounds, the bag hint and the gathering hint afresh.
		InitBrickCrashSound();
		ClearItemBagTutorial();
		ClearGatheringTutorial();

		//hit the bricks reserved for removal
		foreach (int id in brickToRemove)
		{
			// Ids may already be gone or repeated in the list; TryGetValue skips ids that are
			// gone.
			GameObject objBrick;
			if (bricks.TryGetValue(id, out objBrick))
			{
				GeneralBrick brick = objBrick.GetComponent<GeneralBrick>();
				brick.Hit(brick.duration);
			}
		}
		// The reservation list is emptied every row, whether or not the ids were still live.
		brickToRemove.Clear();

		// The grid must shift before the alarm check, so that the alarm reflects the new
		// positions.
		MoveAllBricksToBottom();
		CheckAlarm();
		yield return new WaitForSeconds(0.2f);

		// New bricks enter on row 1 only in columns where row 1 is now free; see
		// GenerateNextBricks.
		GenerateNextBricks();

		//bricks reaching the bottom : items are removed, bricks end the game
		List<GeneralBrick> ItemToRemove = new List<GeneralBrick>();
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			GameObject objBrick = pair.Value;
			GeneralBrick brick = objBrick.GetComponent<GeneralBrick>();
			Bounds bottomArea = new Bounds();
			Bounds brickBounds = objBrick.GetComponentInChildren<SpriteRenderer>().bounds;
			// The bottom zone runs from the full area's minimum corner to the play area's
			// bottom-right corner, so it covers everything below the play area's bottom edge.
			bottomArea.SetMinMax(GameDirector.Instance.playgroundSetting.boundFullArea.min,
			                     new Vector2(GameDirector.Instance.playgroundSetting.boundPlayArea.max.x, GameDirector.Instance.playgroundSetting.boundPlayArea.min.y));
			// A piece counts as at the bottom if its sprite overlaps the zone or its row index
			// reaches countOfRows - 1.
			if (bottomArea.Intersects(brickBounds) || brick.x >= GameDirector.Instance.playgroundSetting.countOfRows - 1)
			{
				// Items at the bottom are collected and hit after the loop, because hitting them
				// here could change the dictionary while it is being walked.
				if (brick.tag != "brick")
				{
					ItemToRemove.Add(brick);
				}
				else
				{
					// Every colored brick at the bottom reports a death; OnGameEnd then runs once
					// after the loop.
					IsGameEnd = true;
					ReportIamDie();
				}
			}
		}
		foreach (GeneralBrick item in ItemToRemove)
		{
			item.Hit(item.duration);
		}

		// Cleared before OnGameEnd, which sets it true again for the end sequence.
		isGoingNext = false;
		if (IsGameEnd)
		{
			OnGameEnd();
		}
	}
    
	/// <summary>
	/// State #4 : gather balls and go to the next line
	/// </summary>
	public void GatherBallsAndGoNext()
	{
		// With free gathering off, balls are gathered only if the "skip_next" coin use is allowed
		// and the zero-amount charge succeeds; otherwise nothing happens.
		if (isFreeGatherBalls) {
			_GatherBallsAndGoNext();
		} 
		else if (GameDirector.Instance.asset.IsConsumeCoinPossible ("skip_next") &&
		         GameDirector.Instance.asset.ConsumeCoin ("skip_next", 0)) { // 코인 사용 가능하면
			
			_GatherBallsAndGoNext();
			
		}
	}

	/// <summary>
	/// Destroys every ball, then clears the flags so that CheckToGoNextLine sees no balls and no
	/// shot in progress and advances the board.
	/// </summary>
	private void _GatherBallsAndGoNext()
	{
		RemoveAllBalls ();
		TryMoveCharacter ();
		bFirstBallReturned = false;
		bBallWaiting = false;
		CheckToGoNextLine ();
	}

	/// <summary>
	/// First ball과 겹치지 않도록 이동된 지점을 정하고 state 5번을 수행
	/// </summary>
	public Vector2 BallReturnStart(int ballId, Vector2 pos)
	{
		// Only the first returning ball picks the next shoot position. Later balls get the same
		// position back, so they gather on one spot.
		if (bFirstBallReturned == false)
		{
			//clamp x coordinate to minX ,maxX
			float minX = GameDirector.Instance.playgroundSetting.boundFullArea.min.x + GameDirector.Instance.playgroundSetting.lengthOfCell * radiusOfBall + 0.01f;
			// The bounds are the full area's edges moved inward by the ball's world radius
			// (lengthOfCell × radiusOfBall) plus 0.01. Example: min.x −4, cell 1, radius 0.3 gives
			// minX −3.69, so a return at −4 becomes −3.69.
			float maxX = GameDirector.Instance.playgroundSetting.boundFullArea.max.x - GameDirector.Instance.playgroundSetting.lengthOfCell * radiusOfBall - 0.01f;
			
			if (pos.x < minX)
			{
				pos.x = minX;
			}
			else if (pos.x > maxX)
			{
				pos.x = maxX;
			}
			
			//reposition coordinate for shooter
			GameDirector.Instance.touchController.guidePosStartFrom = pos;

			//charater update
			bFirstBallReturned = true;
			TryMoveCharacter ();
		}
		// The value returned is the shared shoot origin; the ball itself does not store it.
		return GameDirector.Instance.touchController.guidePosStartFrom;
	}

	/// <summary>
	/// Balls return end.
	/// </summary>
	public void BallReturnEnd(int ballId)
	{
		// The ball leaves the in-flight set before the check, so the last returning ball triggers
		// the row advance.
		if (ballsShooted.ContainsKey(ballId)) {
			ballsShooted.Remove(ballId);
		}
		CheckToGoNextLine();
	}

	/// <summary>
	/// 공이 바닥에 붙는 시점에 다음 라인으로 갈 수 있을지 체크
	/// </summary>
	private void CheckToGoNextLine()
	{
		// Both conditions are needed: a shot still creating balls can have an empty dictionary
		// between balls.
		if (ballsShooted.Count == 0 && bShooting == false)
		{
			bFirstBallReturned = false;
			bBallWaiting = false;
			brickCombo = 0;
			sessionBrickCount = 0;
			GoNextLine();
		}
	}

	/// <summary>
	/// no bricks or items remain.
	/// </summary>
	/// <returns><c>true</c>, if all clear was ised, <c>false</c> otherwise.</returns>
	private bool isAllClear()
	{
		// Counts items as well as bricks, unlike isBricksClear, so an advance after an item is
		// used waits until the board is fully empty.
		return bricks.Count == 0;
	}
	/// <summary>
	/// is the bricks all clear.
	/// </summary>
	/// <returns><c>true</c>, if bricks clear was ised, <c>false</c> otherwise.</returns>
	private bool isBricksClear()
	{
		// Only "brick"-tagged objects count; items left on the board still give true.
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			if (pair.Value.tag == "brick")
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// The Remove5 bag item is usable only while at least one colored brick remains.
	/// </summary>
	public bool CheckBagRemove5() {
		return isBricksClear() == false;
	}
	
	
	/// <summary>
	/// use m5 item.
	/// </summary>
	public void UseBagItem_Remove5()
	{
		// The achievement is reported and the use is counted at once; the bricks are destroyed
		// over the following frames.
		RaldaNo.Auth.Auth.ReportProgress("ACHIEVEMENT_ID_ITEM_USE", 100.0, null);
		StartCoroutine(_UseBagItem_Remove5());
		//count consecutive destroyed bricks
		brickCombo = 0;
		SkillBallRemoveCount++;
	}
	/// <summary>
	/// _use bag item_ remove5.
	/// </summary>
	/// <returns>The use bag item_ remove5.</returns>
	private IEnumerator _UseBagItem_Remove5()
	{
		// Collects every colored brick and then randomly trims the list down to five. Fewer than
		// six are all taken, so the item removes at most five bricks.
		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			if (pair.Value.tag == "brick")
			{
				bricksToRemove.Add(pair.Value);
			}
		}
		//remain over 5 - random remove until 5 bricks are left
		while (bricksToRemove.Count > 5)
		{
			// Example: 12 colored bricks means 7 random removals from the list, leaving 5 to hit.
			bricksToRemove.RemoveAt(UnityEngine.Random.Range(0, bricksToRemove.Count));
		}
		
		// Unlike the other items, these bricks stay in the dictionary and grid until Hit clears
		// them through the brick's own logic.
		bItemUsing = true;
		
		//destroy one by one
		foreach (GameObject brickToRemove in bricksToRemove)
		{
			GeneralBrick brick = brickToRemove.GetComponent<GeneralBrick>();
			brick.Hit (brick.duration);
			// 0.25 seconds between hits, so five bricks take about 1.25 seconds.
			yield return new WaitForSeconds(0.25f);
		}
		
		bItemUsing = false;
		//use skill count
		GetSessionScore().RecordRound ();
		// Advances at once only if the hits emptied the board completely, items included.
		if (isAllClear())
		{
			CheckToGoNextLine();
		}
	}


	/// <summary>
	/// Doubling can be bought only while it is not already active, because setting it twice would
	/// double the doubled count.
	/// </summary>
	public bool CheckBagBallsX2()
	{
		return isBallDouble != true;
	}
	/// <summary>
	/// use items for ball x2
	/// </summary>
	public void UseBagItem_BallsX2()
	{
		// The guard makes repeat calls harmless; the count goes back down when bBallWaiting clears
		// after the next shot.
		if (isBallDouble != true)
		{
			RaldaNo.Auth.Auth.ReportProgress("ACHIEVEMENT_ID_ITEM_USE", 100.0, null);
			isBallDouble = true;
			SkillBallDoubleCount++;
		}
	}

	/// <summary>
	/// Line-up needs at least one piece, item or brick, still on the board.
	/// </summary>
	public bool CheckBagLineUp()
	{
		// 브릭이 전체 클리어 상태가 아니면 아이템 사용
		return !isAllClear();
	}
	/// <summary>
	/// Lifts the board one row and destroys what was in the top two rows.
	/// </summary>
	public void UseBagItem_LineUp()
	{
		RaldaNo.Auth.Auth.ReportProgress("ACHIEVEMENT_ID_ITEM_USE", 100.0, null);
		StartCoroutine(_UseBagItem_LineUp());
		brickCombo = 0;
		SkillLineUpCount++;
	}
	
	private IEnumerator _UseBagItem_LineUp()
	{
		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			GeneralBrick brick = pair.Value.GetComponent<GeneralBrick>();
			// Rows 0 and 1 are chosen by each brick's row field before the board is shifted up.
			if (brick.x <= 1 ){ 
				bricksToRemove.Add(pair.Value);
			} 
		}
		
		// The shift happens while the chosen bricks are still on the grid, so they move along with
		// the rest.
		MoveAllBricksToUp ();
		
		bItemUsing = true;
		
		foreach (GameObject brickToRemove in bricksToRemove)
		{
			GeneralBrick brick = brickToRemove.GetComponent<GeneralBrick>();
			// The grid entry is cleared using the brick's row field as it stands after the shift,
			// and the dictionary entry is removed before any hit, so later walks skip these
			// bricks.
			RemoveBrickInMap (brick.y, brick.x);
			bricks.Remove (brick.id);
		}
		//destroy one by one
		foreach (GameObject brickToRemove in bricksToRemove)
		{
			GeneralBrick brick = brickToRemove.GetComponent<GeneralBrick>();
			// Each chosen piece, item or brick, gets its full remaining duration, 0.25 seconds
			// apart.
			brick.Hit (brick.duration);            
			yield return new WaitForSeconds(0.25f);
		}
		//use skill count
		GetSessionScore().RecordRound ();

		// The alarm is hidden because the shift moved everything away from the bottom row.
		HideAlarm();
		
		bItemUsing = false;
		if (isAllClear())
		{
			CheckToGoNextLine();
		}
	}

	/// <summary>
	/// All-clear needs at least one colored brick; items alone do not allow it.
	/// </summary>
	public bool CheckBagAllClear()
	{
		return isBricksClear() == false;
	}
	/// <summary>
	/// Use bag item. removes all colored bricks one by one
	/// </summary>
	public void UseBagItem_AllClear()
	{
		RaldaNo.Auth.Auth.ReportProgress("ACHIEVEMENT_ID_ITEM_USE", 100.0, null);
		StartCoroutine(_UseBagItem_AllClear());
		brickCombo = 0;
		SkillAllClearCount++;

	}
	private IEnumerator _UseBagItem_AllClear()
	{
		// Only colored bricks are chosen; items stay on the board.
		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			if (pair.Value.tag == "brick"){ 
				bricksToRemove.Add(pair.Value );
			}
		}
		
		bItemUsing = true;
		
		// Grid and dictionary entries are cleared first, so the board counts as brick-free before
		// the staggered hits finish.
		foreach (GameObject brickToRemove in bricksToRemove)
		{
			GeneralBrick brick = brickToRemove.GetComponent<GeneralBrick>();
			RemoveBrickInMap (brick.y, brick.x);
			bricks.Remove (brick.id);
		}
		
		//done one by one
		foreach (GameObject brickToRemove in bricksToRemove)
		{
			GeneralBrick brick = brickToRemove.GetComponent<GeneralBrick>();
			brick.Hit (brick.duration);            
			yield return new WaitForSeconds(0.25f);
		}
		//use skill count
		GetSessionScore().RecordRound ();

		// With only items left, isAllClear stays false and the board waits for the next shot.
		bItemUsing = false;
		if (isAllClear())
		{
			CheckToGoNextLine();
		}
	}
	
	/// <summary>
	/// reset the brick crash sound sequence.
	/// </summary>
	private void InitBrickCrashSound()
	{ 
		// Called at each row start and each game start, so every round's crash sounds begin from
		// the first clip.
		soundBrickCrashIdx = 0;
	}
	/// <summary>
	/// Gets the brick crash sound.
	/// </summary>
	/// <returns>The brick crash sound.</returns>
	public AudioClip GetBrickCrashSound()
	{
		// The index stops at the last clip, then repeats it. With three clips, the sequence is 0,
		// 1, 2, 2, 2 and so on.
		int retval = soundBrickCrashIdx;
		if (soundBrickCrashIdx < soundBrickCrash.Count-1) soundBrickCrashIdx++;
		return soundBrickCrash[retval];
	}

	/// <summary>
	/// isAlarm is set only by InitAlarm; the showing state is tracked by isAlarmShowing.
	/// </summary>
	private bool isAlarm = false;

	//alarm sprites (inspector)
	public Sprite AlarmSprite;
	/// <summary>
	/// One copy of this sprite is placed on each bottom-row cell; AlarmSprite covers the whole
	/// area.
	/// </summary>
	public Sprite AlarmBottomSprite;
	
	/// <summary>
	/// The alarm GameObject
	/// </summary>
	GameObject objAlarm;
	
    /// <summary>
    /// alarm is showing
    /// </summary>
    bool isAlarmShowing;
	
	#region first initialize when show gamestage
	/// <summary>
	/// Resets the alarm flag to false.
	/// </summary>
	private void InitAlarm()
	{
		isAlarm = false;
	}
	#endregion


    #region second check function in method done brick remained 
    /// <summary>
    /// shows the alarm when a brick is on the row above the bottom, otherwise hides it
    /// </summary>
	private void CheckAlarm()
	{
		// Only colored bricks on the row just above the bottom (countOfRows - 2) raise the alarm;
		// items there do not.
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			GameObject objBrick = pair.Value;
			GeneralBrick brick = objBrick.GetComponent<GeneralBrick>();
			if (brick.tag == "brick" && 
				brick.x == (GameDirector.Instance.playgroundSetting.countOfRows - 2))
			{
                SetShowAlarm();
                return;
			}
		}
        HideAlarm();
	}
    #endregion

    #region third add alarm picture setting and draw method      
    /// <summary>
    /// show the alarm
    /// </summary>
    private void SetShowAlarm()
	{
		// With no alarm sprite assigned, the alarm never shows, and neither does the bag hint,
		// which depends on it.
		if (AlarmSprite == null)
			return;
		
		// The overlay and its bottom markers are built once and then only turned on and off.
		if (objAlarm == null)
		{
			objAlarm = new GameObject();
			objAlarm.name = "objAlarmBg";
			SpriteRenderer spr = objAlarm.AddComponent<SpriteRenderer>();
			spr.sprite = AlarmSprite;
			Color color = Color.red;
			color.a = 0.5f;
			spr.color = color;
			spr.drawMode = SpriteDrawMode.Sliced;
			// The overlay is centred on the full area, and its sliced sprite is sized to twice the
			// extents, so it covers the whole area exactly.
			objAlarm.transform.position = GameDirector.Instance.playgroundSetting.boundFullArea.center;
            spr.size = GameDirector.Instance.playgroundSetting.boundFullArea.extents * 2;
			
			//bottom row cells
			for (int i=0; i<GameDirector.Instance.playgroundSetting.countOfColumns; i++)
			{
				// One marker per column on the bottom row (countOfRows - 1), each parented under
				// the overlay so they show, hide and flash together.
				GameObject objBottom = new GameObject();
				objBottom.name = "objAlarmBottom" + i;
                objBottom.transform.SetParent(objAlarm.transform);
                Bounds cellBounds = GameDirector.Instance.playgroundSetting.getBoundsCell(GameDirector.Instance.playgroundSetting.countOfRows - 1, i);
                objBottom.transform.position = cellBounds.center;
				SpriteRenderer spr2 = objBottom.AddComponent<SpriteRenderer>();
				spr2.sprite = AlarmBottomSprite;
				Color color2 = Color.red;
				color2.a = 0.5f;
				spr2.color = color2;
				// Markers are scaled to 0.9 of the width and 0.9 × 0.866 of the height.
				objBottom.transform.localScale = (0.9f) * (new Vector3 (1, 1f * 0.866f, 1));
			}
		}
		// The bag hint check reads isAlarmShowing.
		objAlarm.SetActive(true);
        isAlarmShowing = true;
	}

    /// <summary>
    /// alarmDelta builds a 0.1 second tick; alarmStep and alarmStepDir step the alpha up and down.
    /// </summary>
    float alarmDelta = 0;
    int alarmStep = 0;
    const int alarmStepBound = 5;
    bool alarmStepDir = true;		//flickering of alarmStep 0 → 5 → 0
    /// <summary>
    /// Draws the alarm.
    /// </summary>
	private void DrawAlarm()
	{
		// Does nothing while the alarm is hidden, so the flash resumes from its last step the next
		// time it shows.
		if (isAlarmShowing)
		{
			if (objAlarm != null)
			{
                alarmDelta += Time.deltaTime;
                // The alpha changes every 0.1 seconds; a full 0→5→0 cycle is 10 ticks, about one
                // second.
                if (alarmDelta >= 0.1f)
                {
                    alarmDelta = 0.0f;

                    SpriteRenderer spr = objAlarm.GetComponent<SpriteRenderer>();
                    Color color = spr.color;
                    // The alpha is 0.5 + 0.5·step/5, ranging from 0.5 to 1.0. Step 3 gives 0.8.
                    // The multiplication happens first in float, so the division does not
                    // truncate.
                    color.a = 0.5f + 0.5f * alarmStep / alarmStepBound;
                    spr.color = color;

                    // GetComponentsInChildren includes the overlay's own renderer, so the overlay
                    // gets the same alpha twice along with every bottom marker.
                    SpriteRenderer[] sprs = objAlarm.GetComponentsInChildren<SpriteRenderer>();
                    foreach (SpriteRenderer s in sprs)
                    {
                        Color color2 = s.color;
                        color2.a = 0.5f + 0.5f * alarmStep / alarmStepBound;
                        s.color = color2;
                    }
                    //flickering of alarmStep 0 → 5 → 0
                    if (alarmStepDir)
                    {
                        alarmStep++;
                        if (alarmStep >= alarmStepBound)
                        {
                            alarmStepDir = false;
                        }
                    }
                    else
                    {
                        alarmStep--;
                        if (alarmStep <= 0)
                        {
                            alarmStepDir = true;
                        }
                    }
				}
			}
		}
	}
    #endregion
    
    #region fourth method when remove bricks (hide the alarm)      

    /// <summary>
    /// 아직 남은 브릭이 있는지 확인해서 알림
    /// </summary>
    public void CheckAndHideAlarm()
    {
        // Runs the alarm check after 0.2 seconds, so the check sees the board after the current
        // hit has settled.
        StartCoroutine(_HideAlarm());
    }

    /// <summary>
    /// after 0.2 secs, invoke method CheckAlarm
    /// </summary>
    private IEnumerator _HideAlarm()
    {
        // After the wait, CheckAlarm shows or hides the alarm depending on the bricks still on the
        // second-to-last row.
        yield return new WaitForSeconds(0.2f);
        CheckAlarm();
    }

    /// <summary>
	/// hide the alarm
	/// </summary>
	private void HideAlarm()
	{
		// Hiding keeps the object for reuse; only isAlarmShowing stops the flashing.
		if (objAlarm != null)
		{
			objAlarm.SetActive(false);
		}
        isAlarmShowing = false;
	}
    #endregion
	/// <summary>
	/// Gets the session score.
	/// </summary>
	public ISessionScore GetSessionScore()
	{
		// Both accessors return the same ScoreForStageMode instance, seen through different
		// interfaces.
		return Score;
	}
    
    /// <summary>
    /// Gets the session score events.
    /// </summary>
	public SessionScoreEvent GetSessionScoreEvent()
	{
		// Same object as GetSessionScore, exposed for its events.
		return Score;
	}

	/// <summary>
	/// new edge brick
	/// </summary>
	private GameObject NewBrickEdge(string tag, int x, int y, int duration = 0)
	{
		// x is the row and y the column, so callers pass (row, column) and the cell bounds follow
		// that order.
		Bounds objBounds = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject instanced = InstantiateBrickEdge (tag, objBounds.center);
		// Returns null when the tag is not one of the four edge kinds or its prefab is empty;
		// nothing is registered then.
		if (instanced == null)
			return null;
		
		var brick = instanced.GetComponent<Brick>();
		brick.x = x;
		brick.y = y;
		brick.duration = duration;
		// The random color level is 2 to 6, as in RestoreUnit.
		brick.SetColorLevel(2+(int)(UnityEngine.Random.value*0.999f*5));
		// The lambda captures the starting duration for the OnBrickCleared handler.
		brick.BrickCleared += (sender, e) => OnBrickCleared(sender, e, duration);
		brick.name = brick.name + "_" + brick.id;
		bricks.Add (brick.id, instanced);
		return instanced;
	}
	

	/// <summary>
	/// new item brick by tag name
	/// </summary>
	private GameObject NewItemEtcByTagName(int x, int y, string tag )
	{
		// Unlike NewBrickEdge, this does not return null for an unknown tag: any tag not matched,
		// "it_coin" included, spawns a coin.
		GameObject prefby = null;
		switch (tag) {
		case "it_ball": prefby = BrickItemBallPrefab; break;
		case "it_cross": prefby = BrickItemCrossPrefab; break;
		case "it_cross_v": prefby = BrickItemCrossVPrefab; break;
		case "it_cross_h": prefby = BrickItemCrossHPrefab; break;
		case "it_random": prefby = BrickItemRandomPrefab; break;
		case "it_bounce": prefby = BrickItemBouncePrefab; break;
		case "it_double": prefby = BrickItemDoublePrefab; break;
		case "it_hole": prefby = BrickItemHolePrefab; break;
		case "it_bomb": prefby = BrickItemBoomPrefab; break;
		case "it_coin":
		default:        prefby = BrickItemCoinPrefab; break;
		}
		Bounds objBounds = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject instanced = Instantiate(prefby , objBounds.center, Quaternion.identity) as GameObject;
		GeneralBrick item = instanced.GetComponent<GeneralBrick>();
		item.x = x;
		item.y = y;
		// Only items created here subscribe to the first-hit event; its handler currently does
		// nothing.
		item.BrickFirstHit += OnItemBrickFirstHit;
		bricks.Add (item.id, instanced);
		
		return instanced;
	}




  /// <summary>
  /// Handles event for item bricks   
  /// </summary>
	private void OnItemBrickFirstHit(object sender, EventArgs e)
	{
	}
	
	/// <summary>
	/// new ball item.
	/// </summary>
	private void NewItemBall(int x, int y)
	{
		// Places a ball item at row x, column y; it is tracked in the dictionary but not written
		// to the grid here.
		Bounds objBounds = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject instanced = Instantiate(BrickItemBallPrefab, objBounds.center, Quaternion.identity) as GameObject;
		GeneralBrick item = instanced.GetComponent<GeneralBrick>();
		item.x = x;
		item.y = y;
		bricks.Add (item.id, instanced);
	}
    
    /// <summary>
    /// new special item by probability (tuned by the installed ball skill)
    /// </summary>
	private void NewItemEtc(int x, int y)
	{
        // Picks a random special item: each kind's base chance is adjusted by the equipped ball's
        // skill, and the leftover probability goes to coins.
        GameObject prefab;
		
		//normal mod item 
		Bounds objBounds = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);

		// candi lies in [0, 0.99), so a total chance of 0.99 or more leaves no room for coins.
		float candi = UnityEngine.Random.value * 0.99f;
		float Prob_bounce = ITEMETC_BOUNCE_PROB;
		float Prob_cross = ITEMETC_CROSS_PROB;
		float Prob_double = ITEMETC_DOUBLE_PROB;
		float Prob_hole = ITEMETC_HOLE_PROB;
		float Prob_random = ITEMETC_RANDOM_PROB;


		//hole spawn    
		BlackBox blackbox = GetComponent<BlackBox>();
		// A BlackBox component on this object, if present, replaces the hole chance using the
		// current stage.
		if (blackbox != null) {
			Prob_hole = blackbox.GetSpawnItemHole(stage);
		}

		//1 - rebalance the prob per options and skillprobratio
		float p_bounce=0; //probability ratio tuned by options or skill
		float p_cross=0; float p_double=0; float p_hole=0; float p_random=0;
		// prob_standard_gen (0.15) scales the reductions in cases 4 and 5; prob_standard_spawn
		// (0.3) scales the boosts in cases 6 to 8.
		float prob_standard_gen = 0.15f;
		float prob_standard_spawn = 0.3f;
		int maxOptionCount = 5;
		float fraction_prob = 0f;
		float spacing_prob =0f;

		// Skill ids other than 4 to 8 leave all the adjustments at zero.
		switch (installedBallSkill) {
		case 4: //reduce generation
			// Case 4 shrinks every item chance equally. With the five defaults of 0.15, the coin
			// share 0.25 gives fraction 0.0375; each item loses 0.0075 to 0.1425, and the total
			// drops from 0.75 to 0.7125.
			fraction_prob = (1.0f - (Prob_bounce+Prob_cross+Prob_double+Prob_hole+Prob_random))*prob_standard_gen;
			spacing_prob = -1.0f*fraction_prob/(float)maxOptionCount;
			p_bounce= spacing_prob;
			p_cross= spacing_prob;
			p_double= spacing_prob;
			p_hole= spacing_prob;
			p_random= spacing_prob;
			break;
		
		case 5: //hole
			// Case 5 moves part of the hole chance to the others. With 0.15, hole loses 0.0225 to
			// 0.1275, and the four others gain 0.0045 each (divided by five) to 0.1545.
			fraction_prob = Prob_hole*prob_standard_gen;
			spacing_prob = fraction_prob/(float)maxOptionCount;
			p_hole = -1.0f*fraction_prob;
			p_bounce= spacing_prob;
			p_cross= spacing_prob;
			p_double= spacing_prob;
			p_random= spacing_prob;
			break;

		case 6: //bounce
			// Cases 6 to 8 boost one kind by 30% of its chance and take a fifth of that from each
			// of the other four. Bounce 0.15 rises to 0.195, the others fall to 0.141, and the
			// total becomes 0.759.
			fraction_prob = Prob_bounce*prob_standard_spawn;
			spacing_prob = -1.0f*fraction_prob/(float)maxOptionCount;
			p_bounce= fraction_prob;
			p_cross= spacing_prob;
			p_double= spacing_prob;
			p_hole= spacing_prob;
			p_random= spacing_prob;
			break;
		case 8: //cross
			fraction_prob = Prob_cross*prob_standard_spawn;
			spacing_prob = -1.0f*fraction_prob/(float)maxOptionCount;
			p_cross = fraction_prob;
			p_bounce= spacing_prob;
			p_double= spacing_prob;
			p_hole= spacing_prob;
			p_random= spacing_prob;
			break;
		
		case 7: //double
			fraction_prob = Prob_double*prob_standard_spawn;
			spacing_prob = -1.0f*fraction_prob/(float)maxOptionCount;
			p_double = fraction_prob;
			p_bounce= spacing_prob;
			p_cross= spacing_prob;
			p_hole= spacing_prob;
			p_random= spacing_prob;
			break;
		}

		// The adjusted chances are laid end to end as cumulative thresholds in the fixed order
		// bounce, cross, double, hole, random, then coin.
		Prob_bounce += p_bounce;
		Prob_cross += p_cross;
		Prob_double += p_double;
		Prob_hole += p_hole;
		Prob_random += p_random;

		//2 - random selection on item type
		if (candi < Prob_bounce) {
			// Example with the defaults and no skill: candi 0.2 falls after bounce (0.15) and
			// before 0.30, so it picks cross; candi 0.8 is past 0.75 and picks a coin.
			prefab = BrickItemBouncePrefab;
		} else if (candi < (Prob_bounce+Prob_cross)) {
			prefab = BrickItemCrossPrefab;
		} else if (candi < (Prob_bounce+Prob_cross+Prob_double)) {
			prefab = BrickItemDoublePrefab;
		} else if (candi < (Prob_bounce+Prob_cross+Prob_double+Prob_hole)) {
			prefab = BrickItemHolePrefab;
		} else if (candi < (Prob_bounce+Prob_cross+Prob_double+Prob_hole+Prob_random)) {
			prefab = BrickItemRandomPrefab;
		} else {
			prefab = BrickItemCoinPrefab;
		}
		// The item is tracked in the dictionary only; no grid entry is written here.
		GameObject instanced = Instantiate(prefab, objBounds.center, Quaternion.identity) as GameObject;
		GeneralBrick item = instanced.GetComponent<GeneralBrick>();
		item.x = x;
		item.y = y;
		bricks.Add (item.id, instanced);
	}

	/// <summary>
	/// general brick instantiate
	/// </summary>
	public GameObject InstantiateBrick(Vector2 position)
	{
		GameObject instanced;
		
		// The selected ball's solo prefab is used when set; otherwise the per-game random index
		// from InitGame is used.
		if(BrickPrefabSolo != null){
			instanced = Instantiate(BrickPrefabSolo, position, Quaternion.identity) as GameObject;
		}
		else {
			instanced = Instantiate(BrickPrefabs[brickIdx], position, Quaternion.identity) as GameObject;
		}

		return instanced;
	}

	/// <summary>
	/// Returns the prefab instance for one of the four edge tags, or null for a tag with no match
	/// or a missing prefab.
	/// </summary>
	public GameObject InstantiateBrickEdge(string tag, Vector2 position)
	{
		GameObject instanced = null;
		
		switch (tag) {
		case "brick_lt": {
			if (BrickPrefabLeftTop != null) {
				instanced = Instantiate (BrickPrefabLeftTop, position, Quaternion.identity) as GameObject;
			}
		}
			break;
		case "brick_rt": {
			if (BrickPrefabRightTop != null) {
				instanced = Instantiate (BrickPrefabRightTop, position, Quaternion.identity) as GameObject;
			}
		}
			break;
		case "brick_lb": {
			if (BrickPrefabLeftBottom != null) {
				instanced = Instantiate (BrickPrefabLeftBottom, position, Quaternion.identity) as GameObject;
			}
		}
			break;
		case "brick_rb": {
			if (BrickPrefabRightBottom != null) {
				instanced = Instantiate (BrickPrefabRightBottom, position, Quaternion.identity) as GameObject;
			}
		}
			break;
		}
		// Callers must handle the null result; NewBrickEdge checks for it.
		return instanced;
	}

	/// <summary>
	/// new general brick
	/// </summary>
	private GameObject NewBrick(int x, int y, int duration = 0)
	{
		// x is the row and y the column; the grid entry is added by the caller as [column][row].
		Bounds objBounds = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject instanced = InstantiateBrick (objBounds.center);

		var brick = instanced.GetComponent<Brick>();
		brick.x = x;
		brick.y = y;
		brick.duration = duration;
		// The random color level is 2 to 6, as in RestoreUnit.
		brick.SetColorLevel(2+(int)(UnityEngine.Random.value*0.999f*5));
		// Every plain brick reports clearing to OnBrickCleared, which scores it and checks for
		// stage clear.
		brick.BrickCleared += (sender, e) => OnBrickCleared(sender, e, duration);
		brick.name = brick.name + "_" + brick.id;
		bricks.Add (brick.id, instanced);
		return instanced;
	}

	/// <summary>
	/// remove a brick by id
	/// </summary>
	public bool RemoveBrick(int id)
	{
		// Returns false and changes nothing for an unknown id.
		bool removed = false;
		GameObject objBrick;
		if (bricks.TryGetValue(id, out objBrick))
		{
			GeneralBrick brick = objBrick.GetComponent<GeneralBrick>();
			brick.Remove();
			// Removed from the dictionary and grid after brick.Remove(), using the (column, row)
			// order the grid expects.
			bricks.Remove(id);
			RemoveBrickInMap(brick.y, brick.x);
			removed = true;
			// Only the removal of a colored brick can complete an all clear, so items skip the
			// check.
			if (brick.tag == "brick")
			{
				CheckAllClear();
			}
		}
		return removed;
	}

	/// <summary>
	/// reserve a brick to be hit when going to the next line
	/// </summary>
	public void RemoveBrickAtNextStage(int id)
	{
		// Ids are only queued here; _GoNextLine hits whichever are still live at the next row
		// advance.
		brickToRemove.Add(id);
	}

	public void RemoveAllBricks()
	{
		// Walks the dictionary without changing it, then clears it in one step. Grid entries are
		// not touched here.
		foreach (KeyValuePair<int, GameObject> pair in bricks)
		{
			GameObject objBrick = pair.Value;
			GeneralBrick brick = objBrick.GetComponent<GeneralBrick>();
			brick.Remove();
		}
		// The grid is rebuilt separately by InitializeBrickMapGenerator on a fresh start.
		bricks.Clear();
	}
	
	/// <summary>
	/// score 
	/// </summary>
	private void OnBrickCleared(object sender, EventArgs e, int dur)
	{
		// Items tagged otherwise are ignored, so only colored bricks affect the score and the
		// stage total.
		var brick = sender as GeneralBrick;
		//if brick state 일때에만 브릭카운트 줄이기
		if(brick.tag == "brick")
		{
			//score
			var scoreForStageMode = GetSessionScore() as ScoreForStageMode;
			// The combo is pre-incremented, so the first brick of a round scores with combo 1, the
			// second with 2, and so on until the next reset.
			int score = scoreForStageMode.CalcScore(ScoreForStageMode.SCORE_BRICK_DESTROYED, ScoreForStageMode.SCORE_BRICK_COMBO, ++brickCombo); 
			
			// Reaching 0 left here is what ends the stage as a success.
			allBrickCount--;
			sessionBrickCount++;
			GetSessionScore().ReportScore(score);
			
			//all clear check
			if (allBrickCount < 1)
			{ // Game Complete !
				// Set before OnGameClear, which reads it to grant stars.
				IsMissionSuccess = true;
				//localuser 에게도 알림
				ReportIamClear();

				OnGameClear();
			}
		}
	}

	/// <summary>
	/// Flags for this player's death and clear; isResultDialogShow blocks both reports when true.
	/// </summary>
	private bool isMeDie = false;
	private bool isMeClear = false;
	//resultIsShow add
	private bool isResultDialogShow = false;

	private void ReportIamDie()
	{
		// Once the result dialog is flagged as shown, further reports are ignored.
		if(isResultDialogShow)
			return;

		isMeDie = true;
		//remote 에게도 알림
		if (GameDirector.Instance.pvpgame != null) {
			// Forwarded only when a versus game object exists; otherwise only the local flag
			// changes.
			GameDirector.Instance.pvpgame.ReportIamDie();
		}
	}
	private void ReportIamClear()
	{
		if(isResultDialogShow)
			return;

		isMeClear = true;
		//remote 에게도 알림
		if (GameDirector.Instance.pvpgame != null) {
			GameDirector.Instance.pvpgame.ReportIamClear();
		}
	}

	// show pins on the bricks in the row above the last row
	protected void PinLastBricks()
	{
		// Row index of the second-to-last grid row. Each column's brick there, if the dictionary
		// still has it, shows its pin.
		int row_last = brickMapOri_LT_00[0].Length-2;
		//max col x
		for(int c=0 ; c<brickMapOri_LT_00.Length ; c++)
		{
			// Grid cells hold 0 for empty and a positive id otherwise.
			int id = GetBrickIdInMap(c, row_last);
			if(id > 0){
				GameObject brickObj;
				if(bricks.TryGetValue(id, out brickObj)){
					GeneralBrick brick = brickObj.GetComponent<GeneralBrick>();
					brick.ShowPin();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Shifts every grid entry one row down and moves each piece's object to match.
	/// </summary>
	protected void MoveAllBricksToBottom()
	{
		// The walk goes from the bottom row up, so a piece moved into row r+1 is never visited
		// again during this pass.
		int row_last = brickMapOri_LT_00[0].Length-1;
		for(int r=row_last ; r>=0 ; r--)
		{
			for(int c=0 ; c<brickMapOri_LT_00.Length ; c++)
			{
				int id = GetBrickIdInMap(c, r);
				if(id > 0){
					GameObject brickObj;
					if(bricks.TryGetValue(id, out brickObj)){
						GeneralBrick brick = brickObj.GetComponent<GeneralBrick>();
						
						// Every visited piece is moved, since MoveBrickInMap always returns true;
						// the tag only selects the item flag.
						if(MoveBrickInMap(brick.id, c, r, brick.tag != "brick") == true)
						{
							brick.MoveDown ();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Shifts every grid entry one row up, used by the line-up item.
	/// </summary>
	protected void MoveAllBricksToUp()
	{
		// The walk goes from the top row down, so a piece moved into row y-1 is never visited
		// again.
		for (int y= 0; y<(brickMapOri_LT_00[0].Length); y++) 	//row
		{
			for (int x= 0; x<(brickMapOri_LT_00.Length); x++) 	// col
			{
				int id = GetBrickIdInMap(x, y);
				if(id > 0){
					GameObject brickObj;
					if(bricks.TryGetValue(id, out brickObj)){
						GeneralBrick brick = brickObj.GetComponent<GeneralBrick>();
						
						// Direction 1 means up in MoveBrickInMap.
						if(MoveBrickInMap(brick.id, x, y, brick.tag != "brick", 1) == true)
							brick.MoveUp ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Must run before any brick is placed, because AddBrickInMap writes into the arrays created
	/// here.
	/// </summary>
	protected void InitializeBrickMapGenerator(int size_x, int size_y)
	{
		InitBrickMap (size_x, size_y);
		InitBrickPipeline (size_x);
	}
	/// <summary>
	/// Takes (column, row) and returns 0 for an empty cell.
	/// </summary>
	protected int GetBrickIdInMap(int cur_x, int cur_y)
	{
		return brickMapOri_LT_00[cur_x][cur_y];
	}
	protected bool IsExistBrickInMap(int cur_x, int cur_y)
	{
		// Ids are positive, so any non-zero entry means occupied.
		return brickMapOri_LT_00[cur_x][cur_y] > 0;
	}
	/// <summary>
	/// Takes (column, row), like the other grid helpers.
	/// </summary>
	protected void RemoveBrickInMap(int cur_x, int cur_y)
	{
		brickMapOri_LT_00[cur_x][cur_y] = 0;
	}

	/// <summary>
	/// Clears the source cell and writes the id into the neighbouring cell: 0 down, 1 up, 2 right,
	/// 3 left. It overwrites what was there and always returns true; isItem is not read here.
	/// </summary>
	protected bool MoveBrickInMap(int brick_id, int cur_x, int cur_y, bool isItem=false, int direction=0)
	{
		// The source is cleared first, so a piece moved onto its own old cell would not wipe
		// itself.
		RemoveBrickInMap (cur_x, cur_y);
		switch (direction) {
		case 0: //down
			AddBrickInMap (brick_id, cur_x, ++cur_y);
			break;
		case 1: //up
			AddBrickInMap (brick_id, cur_x, --cur_y);
			break;
		case 2: //right
			AddBrickInMap (brick_id, ++cur_x, cur_y);
			break;
		case 3: //left
			AddBrickInMap (brick_id, --cur_x, cur_y);
			break;
		}
		// Any other direction only clears the source cell and still returns true.
		return true;
	}

	/// <summary>
	/// Checks a move against the grid edges and occupancy, without changing anything.
	/// </summary>
	private bool IsPossibleToMoveInBrickmap(int brick_id, int cur_x, int cur_y, bool isItem=false, int direction=0)
	{
		int xmin = 0;
		int xmax = brickMapOri_LT_00.Length-1;
		int ymin = 0;
		int ymax = brickMapOri_LT_00[0].Length-1;

		switch (direction) {
		case 0: //down
			// Going down, items may reach the last row, but bricks must stop one row earlier. With
			// ymax 9, a brick at row 8 is refused, while an item at row 8 is checked against row
			// 9.
			if (isItem && cur_y >= ymax) {
				return false;
			} else if (!isItem && cur_y >= ymax-1) { /*-1: leave 2row when init bricks under normal crash*/
				return false;
			}
			// The pre-increment checks the target cell; the local copy does not affect the caller.
			return (brickMapOri_LT_00[cur_x][++cur_y] == 0) ? (true) : (false);
		case 1: //up
			if (cur_y <= ymin) {
				return false;
			}
			return (brickMapOri_LT_00[cur_x][--cur_y] == 0) ? (true) : (false);
		case 2: //right
			if (cur_x >= xmax) {
				return false;
			}
			return (brickMapOri_LT_00[++cur_x][cur_y] == 0) ? (true) : (false);
		case 3: //left
			if (cur_x <= xmin) {
				return false;
			}
			return (brickMapOri_LT_00[--cur_x][cur_y] == 0) ? (true) : (false);
		}
		// Any direction outside 0 to 3 is refused.
		return false; //false val out of 0-3 range
	}


	/// <summary>
	/// Grid of ids indexed [column][row], all 0 (empty) when created.
	/// </summary>
	private void InitBrickMap(int size_x, int size_y)
	{
		brickMapOri_LT_00 = null;
		// Each column gets its own row array, indexed from the top.
		brickMapOri_LT_00 = new int[size_x][];
		for (int i = 0; i < size_x; ++i) {
			brickMapOri_LT_00 [i] = new int[size_y];
		}
	}

	/// <summary>
	/// Discards any queues left from a previous stage before building one empty queue per column.
	/// </summary>
	private void InitBrickPipeline(int size_x)
	{
		RemoveBrickPipeline ();
		CreateBrickPipeline (size_x);
	}
	
	/// <summary>
	/// Each column gets a FIFO of (layer name, map row) entries waiting to enter that column.
	/// </summary>
	private void CreateBrickPipeline(int size_x)
	{
		pipeline_brick = new List<Queue<KeyValuePair<string,int>>> ();
		for (int i = 0; i < size_x; ++i) {
			pipeline_brick.Add (new Queue<KeyValuePair<string, int>> ());
		}
	}

	/// <summary>
	/// Safe when no pipeline exists yet.
	/// </summary>
	private void RemoveBrickPipeline()
	{
		if (pipeline_brick != null) {
			foreach (var q in pipeline_brick) {
				q.Clear();
			}
			pipeline_brick.Clear();
			pipeline_brick = null;
		}
	}


	/// <summary>
	/// enqueue a brick of the map file
	/// </summary>
	private void EnqueueBrickPipeline(int pos_x_mapfile, string layer, int pos_y_mapfile)
	{
		// Entries for columns outside the pipeline are dropped, so a map wider than the board
		// loses its extra columns.
		if (pipeline_brick == null || pos_x_mapfile < 0 || pos_x_mapfile >= pipeline_brick.Count)
			return;
		
		// The value stored is the map row index; the layer name tells GenerateNextBricks how to
		// read it.
		pipeline_brick [pos_x_mapfile] .Enqueue (new KeyValuePair<string, int> (layer, pos_y_mapfile));
	}

	/// <summary>
	/// dequeue a brick of the map file
	/// </summary>
	private KeyValuePair<string, int> DequeueBrickPipeline(int pos_x)
	{
		// An empty or missing queue returns ("empty", -1), which GenerateNextBricks treats as
		// nothing to place.
		if (pipeline_brick == null || pos_x < 0 || pos_x >= pipeline_brick.Count || pipeline_brick[pos_x].Count == 0)
			return new KeyValuePair<string, int>("empty", -1);
			
		// Entries come out in the order they went in, so a blocked column keeps its backlog in map
		// order.
		return pipeline_brick [pos_x].Dequeue ();
	}
	
	/// <summary>
	/// Feeds the next map row into the column queues and places one queued piece on row 1 of each
	/// column that is free there.
	/// </summary>
	private void GenerateNextBricks()
	{
		if (stagemap == null)
			return;
		
		// marker[c] records which columns got a real piece this row; the rest get an "empty"
		// entry, so every column's queue grows by one per row.
		bool[] marker = new bool[stagemap.size.x];	 // marker of bricks ahead when stagemap gen
		for (int i=0; i<marker.Length; ++i){ marker[i] = false; }
		
		//now get next map pieces 
		stagemapGenIndex--;

		// Layer 0 gives each cell's kind, and layer 1 gives its duration.
		SchemaMap.SchemaMapLayer lay0 = stagemap.layers[0];
		SchemaMap.SchemaMapLayer lay1 = stagemap.layers[1];
		// Once the index drops below 0, the map is used up and only "empty" entries are queued.
		if ( lay0.name == "kind" && lay0.map != null && stagemapGenIndex >= 0){
			// The width is the smaller of the map row length and the declared map width.
			int cnt_row = Mathf.Min(lay0.map[0].GetLength(0), stagemap.size.x);
			for(int c=0 ; c<cnt_row ; c++) {
				if (lay0.map[stagemapGenIndex][c] > 0) {
					// Only cells with a kind above 0 are queued.
					EnqueueBrickPipeline(c, lay0.name, stagemapGenIndex);
					marker[c] = true;
				}
			}
		}

		//not marked would be a vacant pipe (empty)
		for (int i=0; i<marker.Length; ++i){ 
			// An "empty" entry keeps columns in step; without it, one column's next brick would
			// arrive a row early.
			if (marker[i] == false)
				EnqueueBrickPipeline(i, "empty", -1);
		}

		//when top of brick map is clear, dequeue mapfile element and draw bricks of stagemap
		for(int x=0 ; x<marker.Length ; x++) {
			// A column whose row 1 is still occupied takes nothing, so its queue grows by one and
			// it stays behind the other columns.
			if( IsExistBrickInMap(x,1) == false ) {
				// Exactly one entry comes off per free column per row.
				var glyph = DequeueBrickPipeline(x);
				// An "empty" entry falls through here with nothing placed.
				if (glyph.Key == "kind" && lay0 != null && lay1 != null){
					SchemaMap.SchemaMapBrickKind kind = (SchemaMap.SchemaMapBrickKind) lay0.map[glyph.Value][x];
					GameObject instanced = null;
					switch (kind) {
					case SchemaMap.SchemaMapBrickKind.EMPTY:
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK:
						// Called as (row 1, column x, duration from layer 1), using the map row
						// stored with the queued entry.
						instanced = NewBrick(1, x, lay1.map[glyph.Value][x]);
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_LB:
						instanced = NewBrickEdge("brick_lb", 1, x, lay1.map[glyph.Value][x]);
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_RB:
						instanced = NewBrickEdge("brick_rb", 1, x, lay1.map[glyph.Value][x]);
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_LT:
						instanced = NewBrickEdge("brick_lt", 1, x, lay1.map[glyph.Value][x]);
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_RT:
						instanced = NewBrickEdge("brick_rt", 1, x, lay1.map[glyph.Value][x]);
						break;

					//item kinds
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS:
						instanced = NewItemEtcByTagName(1, x, "it_cross");
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_HORIZONTAL:
						instanced = NewItemEtcByTagName(1, x, "it_cross_h");
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_VERTICAL:
						instanced = NewItemEtcByTagName(1, x, "it_cross_v");
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_DOUBLE:
						instanced = NewItemEtcByTagName(1, x, "it_double");
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_COIN:
						instanced = NewItemEtcByTagName(1, x, "it_coin");
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BALL:
						instanced = NewItemEtcByTagName(1, x, "it_ball");
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_RANDOM:
						instanced = NewItemEtcByTagName(1, x, "it_random");
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOUNCE:
						instanced = NewItemEtcByTagName(1, x, "it_bounce");
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_HOLE:
						instanced = NewItemEtcByTagName(1, x, "it_hole");
						break;
					case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOMB:
						instanced = NewItemEtcByTagName(1, x, "it_bomb");
						break;
					}
					// Grid entry order is (column, row), the reverse of the NewBrick arguments.
					if (instanced != null)
						AddBrickInMap (instanced.GetComponent<GeneralBrick>().id, x, 1);
				}
			}
		} //for marker range
	}

	/// <summary>
	/// Fills the board at stage start with the last map rows, placed upward from the row above the
	/// bottom.
	/// </summary>
	private void GenerateInitBricks()
	{
		if (stagemap == null)
			return;
		
		//max row y
		int row_y = GameDirector.Instance.playgroundSetting.countOfRows;

		// Layer 0 gives each cell's kind, and layer 1 gives its duration.
		SchemaMap.SchemaMapLayer lay0 = stagemap.layers[0];
		SchemaMap.SchemaMapLayer lay1 = stagemap.layers[1];
		
		// Nothing is placed unless layer 0 is named "kind" and has data.
		if ( lay0.name == "kind" && lay0.map != null) {

			//end y is 2 rows above the bottom
			int cnt_layer = lay0.map.GetLength(0);
			// Map row cnt_layer-1-i goes to board row countOfRows-2-i. With 10 rows and 20 map
			// rows, map row 19 lands on row 8 and map row 12 on row 1; row 0 is never filled, so
			// stagemapGenIndex ends at 12.
			for (int i = 0; i < cnt_layer; ++i) {
				int pos_y = row_y - 2 - i;

				//stop when the rows reach the top
				if (pos_y <= 0){
					// Stops before row 0, leaving the remaining map rows for GenerateNextBricks.
					break;
				}

				// After the loop this holds the last placed map row, and GenerateNextBricks
				// decrements it before use.
				stagemapGenIndex = cnt_layer - 1 - i; //from the last sequence

				// The width is limited as in GenerateNextBricks, so a short map row is never read
				// past its end.
				int cnt_row = Mathf.Min(lay0.map[0].GetLength(0), stagemap.size.x); // in case of low width line
				for(int c=0 ; c<cnt_row; ++c)
				{
					// Kinds of 0 are skipped; the EMPTY case below only covers values that are
					// positive yet mean empty.
					if (lay0.map[stagemapGenIndex][c] > 0)
					{
						SchemaMap.SchemaMapBrickKind kind = (SchemaMap.SchemaMapBrickKind) lay0.map[stagemapGenIndex][c];
						GameObject instanced = null;
						switch (kind) {
						case SchemaMap.SchemaMapBrickKind.EMPTY:
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK:
							// Bricks take (board row, column, duration from layer 1 at the same
							// map cell).
							instanced = NewBrick(pos_y, c, lay1.map[stagemapGenIndex][c]);
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_LB:
							instanced = NewBrickEdge("brick_lb", pos_y, c, lay1.map[stagemapGenIndex][c]);
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_RB:
							instanced = NewBrickEdge("brick_rb", pos_y, c, lay1.map[stagemapGenIndex][c]);
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_LT:
							instanced = NewBrickEdge("brick_lt", pos_y, c, lay1.map[stagemapGenIndex][c]);
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_RT:
							instanced = NewBrickEdge("brick_rt", pos_y, c, lay1.map[stagemapGenIndex][c]);
							break;
						
						//item kinds
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS:
							instanced = NewItemEtcByTagName(pos_y, c, "it_cross");
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_HORIZONTAL:
							instanced = NewItemEtcByTagName(pos_y, c, "it_cross_h");
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_CROSS_VERTICAL:
							instanced = NewItemEtcByTagName(pos_y, c, "it_cross_v");
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_DOUBLE:
							instanced = NewItemEtcByTagName(pos_y, c, "it_double");
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_COIN:
							instanced = NewItemEtcByTagName(pos_y, c, "it_coin");
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BALL:
							instanced = NewItemEtcByTagName(pos_y, c, "it_ball");
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_RANDOM:
							instanced = NewItemEtcByTagName(pos_y, c, "it_random");
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOUNCE:
							instanced = NewItemEtcByTagName(pos_y, c, "it_bounce");
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_HOLE:
							instanced = NewItemEtcByTagName(pos_y, c, "it_hole");
							break;
						case SchemaMap.SchemaMapBrickKind.BRICK_ITEM_BOMB:
							instanced = NewItemEtcByTagName(pos_y, c, "it_bomb");
							break;
						}
						// Grid entry order is (column, board row).
						if (instanced != null)
							AddBrickInMap (instanced.GetComponent<GeneralBrick>().id, c, pos_y);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// ADD new bricks in map
	/// </summary>
	protected void AddBrickInMap(int brick_id, int cur_x, int cur_y)
	{
		// Overwrites whatever id was there; callers decide whether the cell is free.
		brickMapOri_LT_00[cur_x][cur_y] = brick_id;
	}

	/**********************************************************************
	 * balls
	 * 
	 * */

	/// <summary>
	/// owned balls count. setting it raises the balls count changed event
	/// </summary>
	public int countOfBalls
	{
		// Every write goes through the setter, which raises BallCountChanged with the new owned
		// count.
		get
		{
			return _countOfBalls;
		}
		set
		{
			// The count is stored before the event is built, so listeners read the new value.
			_countOfBalls = value;
			var ball = new EventBallCountChanged();
			ball.IsReadyToShoot = IsReadyToShoot();
			ball.ownedCounts = _countOfBalls;
			OnBallCountChanged(ball);
		}
	}

	/// <summary>
	/// Speed given to new balls; set from the min or max bound, times 1.2 when the speed skill is
	/// installed.
	/// </summary>
	public float velocityOfBalls { get; set; }

	/// <summary>
	/// True for the slower mode. It also decides the shooting interval: a full interval when true,
	/// a third of it when false.
	/// </summary>
	public bool bVelocityMin { get; set; }

	/// <summary>
	/// next ball id
	/// </summary>
	private int ballId
	{
		// Each read increments, so reading twice gives two ids. The first ball of a game session
		// gets 1.
		get
		{
			// Never reset within this object, so ids keep rising across rounds.
			_ballId++;
			return _ballId;
		}
	}

	/// <summary>
	/// Kept with shootingPosition for the saved game and the character movement.
	/// </summary>
	public Vector2 shootingDirection { get; private set; }

	/// <summary>
	/// shoot the balls from position to direction
	/// </summary>
	public void ShootBalls(Vector2 position, Vector2 direction, float delay = 0f)
	{
		// On the first stage this removes the tutorial hint objects.
		GameDirector.Instance.stagestage.TutorialProgress(1);
		// The snapshot is taken before any state changes, so undo returns to the board as it was
		// before this shot.
		SaveGameToUndo();
		tryCount++;
		// The count is captured now; doubling ends when bBallWaiting clears, but the balls already
		// queued still fire.
		int cnt = countOfBalls;
		CloseItemBagTutorial();
		// Both flags go up together: bShooting until the last ball is created, bBallWaiting until
		// all balls are back.
		bShooting = true;
		bBallWaiting = true;
		shootingPosition = position;
		shootingDirection = direction;
		// The balls are fired over many frames from here; the coroutine can stop early if
		// bShooting is cleared.
		StartCoroutine(ShootingBallOneByOne(cnt, interval, position, direction, delay));
	}

	/// <summary>
	/// Creates cnt balls, one per interval, and reports the remaining count after each one.
	/// </summary>
	private IEnumerator ShootingBallOneByOne(int cnt, float intervalTime, Vector2 position, Vector2 direction, float delay)
	{
		// A positive delay (0.5 seconds on restore) postpones the first ball.
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		for (int i = 0; i < cnt; i++)
		{
			// Each ball waits for a physics step, so it is created in step with physics.
			yield return new WaitForFixedUpdate();
			// RemoveAllBalls clears bShooting, which stops any remaining balls.
			if (!bShooting)
			{
				break;
			}
			CreateBall(position, direction);
			// Clearing the flag on the last ball lets CheckToGoNextLine advance once the in-flight
			// set is empty.
			if (i + 1 == cnt)
			{
				bShooting = false;
			}

			float _intervalTime = intervalTime;
			// Fast mode fires three times as often: an interval of 0.5 becomes about 0.167
			// seconds.
			if (!bVelocityMin)
			{
				_intervalTime = intervalTime / 3f;
			}

			var arg = new EventBallCountChanged();
			arg.IsReadyToShoot = IsReadyToShoot();
			// Example: with cnt 10, after the first ball remainedCounts is 9; after the last it is
			// 0.
			arg.remainedCounts = cnt - (i + 1);
			arg.ownedCounts = _countOfBalls;
			OnBallCountChanged(arg);

			// Another physics step passes before the interval wait, so consecutive balls are
			// always at least one step apart.
			yield return new WaitForFixedUpdate();
			yield return new WaitForSeconds(_intervalTime);
		}
		// Runs after the loop, whether it finished or stopped early; the move happens only if a
		// ball has already returned.
		TryMoveCharacter();
	}

	/// <summary>
	/// Spawns one ball and plays the shooting sound when a clip is set.
	/// </summary>
	public GameObject InstantiateBall(Vector2 position)
	{
		GameObject instanced;
		if (BallPrefabSolo != null)
		{
			instanced = Instantiate(BallPrefabSolo, position, Quaternion.identity) as GameObject;
			//skill 3 : double damage by chance
			if (IsInstalledBallSkill(3))
			{
				// Skill 3 gives each ball a 20% chance of dealing 2 damage instead of 1, rolled
				// once per ball.
				instanced.GetComponent<BallMovement>().damage = UnityEngine.Random.value * 0.999f < 0.2f ? 2 : 1;
			}
		}
		else
		{
			// The random array prefab, used when no ball is selected, never gets the damage skill.
			instanced = Instantiate(BallPrefabs[ballIdx], position, Quaternion.identity) as GameObject;
		}

		if (clipShooting != null)
		{
			GameDirector.Instance.PlaySound(clipShooting, 0f);
		}
		return instanced;
	}

	public GameObject CreateBall(Vector2 position, Vector2 direction)
	{
		// Balls are not created while RemoveAllBalls is clearing the set.
		if (bRemovingBall)
			return null;

		GameObject instanced = InstantiateBall(position);
		if (instanced != null)
		{
			BallMovement ball = instanced.GetComponent<BallMovement>();
			// Reads ballId once, since each read gives a new id.
			ball.id = ballId;
			ball.radius = radiusOfBall;
			ball.setInitMovement(position, direction);
			// Registered in flight, so BallReturnEnd or RemoveBall must later take it out before
			// the row can advance.
			ballsShooted.Add(ball.id, instanced);
		}
		return instanced;
	}

	public void RemoveBall(int id)
	{
		// Calls made while RemoveAllBalls is clearing are ignored.
		if (bRemovingBall)
			return;

		GameObject ball;
		if (ballsShooted.TryGetValue(id, out ball))
		{
			Destroy(ball);
			ballsShooted.Remove(id);
		}
		// Runs even for an unknown id, so a late call can still trigger the row advance.
		CheckToGoNextLine();
	}

	/// <summary>
	/// Destroys every ball and ends both the shot and the wait. Clearing bBallWaiting also undoes
	/// doubling.
	/// </summary>
	public void RemoveAllBalls()
	{
		// The guard stays up while the dictionary is walked, blocking CreateBall and RemoveBall
		// for that time.
		bRemovingBall = true;
		foreach (KeyValuePair<int, GameObject> pair in ballsShooted)
		{
			GameObject ball = pair.Value;
			Destroy(ball);
		}
		ballsShooted.Clear();
		// Clearing bShooting also stops ShootingBallOneByOne at its next check.
		bShooting = false;
		bBallWaiting = false;
		bRemovingBall = false;
	}

	/**********************************************************************
	 * settings
	 * 
	 * */

	public void setBalls(int balls)
	{
		// Goes through the property, so BallCountChanged is raised.
		countOfBalls = balls;
	}

	/// <summary>
	/// Changing a bound resets velocityOfBalls to the plain min or max, without the speed-skill
	/// multiplier.
	/// </summary>
	public void setMinV(float v)
	{
		MinVelocityOfBalls = v;
		if (bVelocityMin)
		{
			velocityOfBalls = MinVelocityOfBalls;
		}
		else
		{
			velocityOfBalls = MaxVelocityOfBalls;
		}
	}

	public void setMaxV(float v)
	{
		MaxVelocityOfBalls = v;
		if (bVelocityMin)
		{
			velocityOfBalls = MinVelocityOfBalls;
		}
		else
		{
			velocityOfBalls = MaxVelocityOfBalls;
		}
	}

	/// <summary>
	/// Updates every active object tagged "ball" and then rebuilds the shooter when the director
	/// and touch controller exist.
	/// </summary>
	public void setBallRadius(float val)
	{
		radiusOfBall = val;
		// Only active objects are found by tag, so inactive balls keep their old radius.
		GameObject[] balls = GameObject.FindGameObjectsWithTag("ball");
		foreach (GameObject ball in balls)
		{
			BallMovement movement = ball.GetComponent<BallMovement>();
			movement.radius = radiusOfBall;
		}
		if (GameDirector.Instance != null && GameDirector.Instance.touchController != null)
		{
			GameDirector.Instance.touchController.CreateShooter();
		}
	}

	/// <summary>
	/// Every active "brick"-tagged object takes the new relative radius; items under other tags are
	/// unaffected.
	/// </summary>
	public void setBrickRadius(float val)
	{
		radiusOfBrick = val;
		GameObject[] brickObjs = GameObject.FindGameObjectsWithTag("brick");
		foreach (GameObject objBrick in brickObjs)
		{
			Brick brick = objBrick.GetComponent<Brick>();
			brick.SetRelativeRadiusToReal(radiusOfBrick);
		}
	}

	public void setShootInterval(float val)
	{
		interval = val;
	}

	/// <summary>
	/// Writes the field directly, so no StageChanged event is raised and the stage index is not
	/// updated.
	/// </summary>
	public void setStage(int val)
	{
		_stage = val;
	}

	/// <summary>
	/// Only stores the value; none of these three fields is read elsewhere in this class.
	/// </summary>
	public void setProbGenBrick(float val)
	{
		GEN_BRICK_PROB = val;
	}

	public void setProb2xBrick(float val)
	{
		BRICK_X2_PROB = val;
	}

	public void setProb15xBrick(float val)
	{
		BRICK_X15_PROB = val;
	}

	/**********************************************************************
	 * ball skills
	 * 
	 * */

	public bool IsInstalledBallSkill(int skillId)
	{
		// Only one skill is active at a time, so this is a plain equality check.
		return installedBallSkill == skillId;
	}

	/// <summary>
	/// install the ball selected by the user
	/// </summary>
	public void InstallSelectedBall()
	{
		// Equips the user's chosen ball: removes the previous ball's skill and object, then
		// applies the new prefab, radius and skill. Nothing changes if the manager returns no
		// prefab.
		int selectedBallId = GameDirector.Instance.asset.selectedBallId;
		GameObject ballPref = BallsManager.Instance.GetBallPrefById(selectedBallId);
		BallsManager.BallInfo ballInfo = BallsManager.Instance.GetBallInfoById(selectedBallId);
		if (ballPref != null)
		{
			// The prefab object is moved to (100, 100) before it becomes the solo prefab.
			ballPref.transform.position = new Vector2(100f, 100f);
			// The previous skill is uninstalled before the object is destroyed, so its velocity or
			// ball count change is undone.
			if (ballSelectedPref != null)
			{
				BallMovement prevBall = ballSelectedPref.GetComponent<BallMovement>();
				if (prevBall != null)
				{
					UninstallBallSkill(prevBall.skillId);
				}
				Destroy(ballSelectedPref);
			}
			// From here on InstantiateBall clones this object for every shot.
			BallPrefabSolo = ballPref;
			ballSelectedPref = ballPref;
			// The radius comes from the ball's info; setBallRadius also rebuilds the shooter.
			setBallRadius(ballInfo.size);
			InstallBallSkill(ballInfo.skillId);
		}
	}

	/// <summary>
	/// Records the skill id. Only ids 1 and 2 change anything now; the rest take effect when balls
	/// or items are created.
	/// </summary>
	private void InstallBallSkill(int skillId)
	{
		installedBallSkill = skillId;
		switch (skillId)
		{
		case 1: //speed
			InstallBallSkillSpeed();
			break;
		case 2: //plus balls
			InstallBallSkillPlus();
			break;
		}
	}

	/// <summary>
	/// Clears the recorded skill and undoes the effects of skills 1 and 2.
	/// </summary>
	private void UninstallBallSkill(int skillId)
	{
		installedBallSkill = 0;
		switch (skillId)
		{
		case 1: //speed
			UninstallBallSkillSpeed();
			break;
		case 2: //plus balls
			UninstallBallSkillPlus();
			break;
		}
	}

	/// <summary>
	/// Multiplies the current bound by 1.2: a minimum of 14 becomes 16.8 and a maximum of 30
	/// becomes 36.
	/// </summary>
	public void InstallBallSkillSpeed()
	{
		if (bVelocityMin)
		{
			velocityOfBalls = MinVelocityOfBalls * BALLSKILL_SPEED;
		}
		else
		{
			velocityOfBalls = MaxVelocityOfBalls * BALLSKILL_SPEED;
		}
	}

	/// <summary>
	/// Restores the plain bound for the current speed mode.
	/// </summary>
	private void UninstallBallSkillSpeed()
	{
		if (bVelocityMin)
		{
			velocityOfBalls = MinVelocityOfBalls;
		}
		else
		{
			velocityOfBalls = MaxVelocityOfBalls;
		}
	}

	/// <summary>
	/// Adds 3 balls, or 6 while doubled, raising _ballsDoubled by 3 so that un-doubling leaves the
	/// +3. Example: 10 doubled to 20 becomes 26, and un-doubling gives 13.
	/// </summary>
	private void InstallBallSkillPlus()
	{
		if (isBallDouble)
		{
			_ballsDoubled += BALLSKILL_PLUS;
			countOfBalls += BALLSKILL_PLUS * 2;
		}
		else
		{
			countOfBalls += BALLSKILL_PLUS;
		}
		// The asset's starting ball total is also raised by 3.
		GameDirector.Instance.asset.StartBalls += BALLSKILL_PLUS;
	}

	/// <summary>
	/// The exact reverse of InstallBallSkillPlus, including the doubled case and the asset's
	/// starting total.
	/// </summary>
	private void UninstallBallSkillPlus()
	{
		if (isBallDouble)
		{
			_ballsDoubled -= BALLSKILL_PLUS;
			countOfBalls -= BALLSKILL_PLUS * 2;
		}
		else
		{
			countOfBalls -= BALLSKILL_PLUS;
		}
		GameDirector.Instance.asset.StartBalls -= BALLSKILL_PLUS;
	}

	/**********************************************************************
	 * character
	 * 
	 * */

	private void ChangeCharacter(Vector2 ball_pos)
	{
		// Replaces the character object with a fresh one from the manager and positions it from
		// the ball position.
		if (character != null)
		{
			Destroy(character);
		}
		character = CharacterManager.Instance.GetSelectCharGameObject();
		CharacterManager.Instance.SetCharacterPositionFromBall(character, ball_pos);
	}

	/// <summary>
	/// Creates the character only once and then just repositions it.
	/// </summary>
	private void DrawCharacter(Vector2 ball_pos)
	{
		if (character == null)
		{
			character = CharacterManager.Instance.GetSelectCharGameObject();
		}
		CharacterManager.Instance.SetCharacterPositionFromBall(character, ball_pos);
	}

	/// <summary>
	/// Resets the character's movement at a game start or row advance; does nothing if no character
	/// exists.
	/// </summary>
	private void TryInitMoveCharacter()
	{
		if (character != null)
		{
			GeneralCharacter generalCharacter = character.GetComponent<GeneralCharacter>();
			Debug.Log("TryInitMoveCharacter");
			generalCharacter.TryInitMove();
		}
	}

	/// <summary>
	/// The character moves only after the first ball has returned and shooting has ended. Both
	/// BallReturnStart and the end of ShootingBallOneByOne call this, so whichever event comes last
	/// triggers the move.
	/// </summary>
	private void TryMoveCharacter()
	{
		// The walk goes from the shot's origin to the new shoot position chosen by the first
		// returning ball.
		if (bFirstBallReturned && !bShooting)
		{
			GeneralCharacter generalCharacter = character.GetComponent<GeneralCharacter>();
			Debug.Log("TryMoveCharacter");
			generalCharacter.TryMove(shootingPosition, GameDirector.Instance.touchController.guidePosStartFrom);
		}
	}

	/// <summary>
	/// init use skill count to 0
	/// </summary>
	private void useSkillCountInit()
	{
		// Called only on a fresh stage start, so bag item counts carry through undo.
		SkillBallRemoveCount = 0;
		SkillBallDoubleCount = 0;
		SkillLineUpCount = 0;
		SkillAllClearCount = 0;
	}
	
}
