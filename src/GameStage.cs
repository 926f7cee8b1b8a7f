/*
 * Runs one session of a turn-based ball-and-brick game as a single Unity component. It spawns rows
 * of bricks and items, fires a volley of balls, waits for them to return, then shifts the board
 * down and rolls the next row. A turn flows ShootBalls → ShootingBallOneByOne →
 * BallReturnStart/BallReturnEnd or RemoveBall → CheckToGoNextStage → _GoNextStage. That last step
 * either saves the game or, when a brick reaches the last row, opens the continue and game-over
 * dialogs. The bricks and ballsShooted dictionaries and the bShooting, bBallWaiting and bItemUsing
 * flags are the shared state, and each flag setter raises StateChanged so the UI can re-evaluate
 * IsReadyToShoot. Saving, undo, bag items, ball skills, tutorial hints and the danger alarm all
 * read and edit this same board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RaldaNo.Auth;

public class GameStage : MonoBehaviour, ISavedGame
{
	/// <summary>
	/// Holds the result of one leaderboard round trip started at game end: isLoading covers the
	/// request, and isLoaded, ranking and bestScore are filled only on success.
	/// </summary>
	public class RankingStats
	{
		public event System.EventHandler RankingLoaded;

		public virtual void OnRankingLoaded(System.EventArgs e)
		{
			// The delegate is copied to a local before the null check, so an unsubscribe between
			// the check and the call cannot leave a null handler.
			System.EventHandler handler = RankingLoaded;
			if(handler != null)
				handler(this, e);
		}

		public bool isLoaded = false;
		public bool isLoading = false;
		public int ranking = 0;
		public long bestScore = 0;
		/// <summary>
		/// Starts true and is cleared only when the score load returns null.
		/// </summary>
		public bool isRecorded = true;

		/// <summary>
		/// Chains three asynchronous calls: authenticate, report the current stage as the score,
		/// then load one player-centred public weekly entry. A failed authentication returns with
		/// every field unchanged. The load runs whatever bSuccess the report callback receives.
		/// </summary>
		public void ReportScoreAndGetRecord()
		{
			Auth.Authenticate((bool isSuccess)=>
			{
				if(!isSuccess)
					return;
				
				isLoading = true;
				Auth.ReportScore(GameDirector.Instance.asset.CurrentStage, "YOUR_LEADERBOARD_ID", (bool bSuccess)=>
				{
					Auth.LoadScores("YOUR_LEADERBOARD_ID", GooglePlayGames.BasicApi.LeaderboardStart.PlayerCentered, 1, GooglePlayGames.BasicApi.LeaderboardCollection.Public, GooglePlayGames.BasicApi.LeaderboardTimeSpan.Weekly
						, (GooglePlayGames.BasicApi.LeaderboardScoreData obj)=>
					{
						// With no result, isLoaded stays false and RankingLoaded is never raised,
						// so listeners must read isRecorded to tell a failed load from a pending
						// one.
						if(obj == null)
						{
							isRecorded = false;
							isLoading = false;
							return;
						}

						// The fields are filled before the event is raised, so handlers see the
						// new rank and value.
						ranking = obj.PlayerScore.rank;											
						bestScore = obj.PlayerScore.value;
						isLoaded = true;
						isLoading = false;
						OnRankingLoaded(System.EventArgs.Empty);
					}
					);
				});
			}, true);
		}
	}

	/// <summary>
	/// Raw backing field; setStage writes it directly and skips the asset mirror and StageChanged.
	/// </summary>
	public int _stage = 0;
	public int stage
	{ 
		get	{ return _stage; } 
		// Each assignment, even one to the same value, builds the args from the old and new stage,
		// mirrors the stage into asset.CurrentStage when an asset exists, then raises
		// StageChanged. For example, stage = stage + 1 from 4 gives prevStage 4 and currentStage
		// 5.
		protected set
		{
			EventStageChanged e = new EventStageChanged();
			e.prevStage = _stage;
			e.currentStage = value;
			
			_stage = value;
			if(GameDirector.Instance.asset!=null)
			{
				GameDirector.Instance.asset.CurrentStage = _stage;
			}

			OnStageChanged(e);
		} 
	}

	public class EventStageChanged : System.EventArgs
	{
		public int prevStage;
		public int currentStage;
	}

	void Awake()
	{
		// Registers this component as the director's stage during Awake, so other objects reach it
		// through GameDirector.Instance.stage, and the methods here call GatherBallsAndGoNext
		// through it too.
		GameDirector.Instance.stage				= this;		// !!!!! You Should be careful when stage changed in Editor. Reload!!!!! 
		GameDirector.Instance.SettingChanged  	+= SettingChangedToGameStage;
		bVelocityMin							= true;
		velocityOfBalls 						= MinVelocityOfBalls;
		StateChanged 							+= OnStateChanged;
		// These method-group subscriptions resolve to the empty (object, EventArgs) overloads; the
		// same-named one-argument methods are the ones that raise the events.
		StageChanged 							+= OnStageChanged;

		// Without a real asset, a temporary UserAssets is created so the later code that
		// dereferences asset (the stage setter, Start, the tutorials, StartGame) still runs.
		if(GameDirector.Instance.asset==null)
		{
			GameDirector.Instance.asset = new GameObject("TemporaryUserAsset").AddComponent<UserAssets>();
		}
	}

	void SettingChangedToGameStage(object sender, System.EventArgs e)
	{
		SettingsUpdated();
	}

	/// <summary>
	/// A settings change wipes balls and board through InitGame, then pushes radiusOfBall to live
	/// balls and rebuilds the shooter.
	/// </summary>
	void SettingsUpdated()
	{
		InitGame();
		setBallRadius(radiusOfBall);
	}
	
	void OnStateChanged(object sender, System.EventArgs e)
	{		
	}

	void OnStageChanged(object sender, System.EventArgs e)
	{		
	}

	void OnDestroy()
	{
		StageChanged 		-= OnStageChanged;
		StateChanged 		-= OnStateChanged;		
		// During teardown the director may already be destroyed, so its event is unsubscribed only
		// when Instance is non-null.
		if(GameDirector.Instance!=null)
		{
			GameDirector.Instance.SettingChanged  -= SettingChangedToGameStage;
		}
	}

	/// <summary>
	/// Runs on inspector edits: it reapplies both radii to tagged objects in the scene and picks
	/// velocity again from bVelocityMin, without the speed-skill factor.
	/// </summary>
	void OnValidate()
	{
		setBallRadius(radiusOfBall);
		setBrickRadius(radiusOfBrick);
		if(bVelocityMin)
			velocityOfBalls = MinVelocityOfBalls;
		else
			velocityOfBalls = MaxVelocityOfBalls;
	}

	void Start()
	{
		// The character is placed before StartGame, and RestoreGame or the new-game path may then
		// move it.
		DrawCharacter(GameDirector.Instance.playgroundSetting.boundInitShoot.center);
		if(GameDirector.Instance.asset.isMusicOff)
		{
			GetComponent<AudioSource>().Pause();
		}
		StartGame();
	}

	/// <summary>
	/// Every assignment, self-assignment included, raises BallCountChanged with the owned count and
	/// the ready flag; remainedCounts stays 0 outside a volley.
	/// </summary>
	public int countOfBalls 
	{ 
		get { return _countOfBalls; } 
		set 
		{ 
			_countOfBalls = value; 

			EventBallCountChanged e = new EventBallCountChanged();
			e.IsReadyToShoot = IsReadyToShoot();
			e.ownedCounts = _countOfBalls;
			OnBallCountChanged(e);
		} 
	}
	public int _countOfBalls = 1;
	public float MinVelocityOfBalls = 14;
	public float MaxVelocityOfBalls = 30;
	/// <summary>
	/// Current ball speed: either MinVelocityOfBalls or MaxVelocityOfBalls, scaled by
	/// BALLSKILL_SPEED while skill 1 is installed.
	/// </summary>
	public float velocityOfBalls { get; set; }
	public bool bVelocityMin { get; set; }

	public float radiusOfBall = 0.3f;
	public float radiusOfBrick = 0.35f;	
	/// <summary>
	/// Seconds between balls of a volley; divided by three when bVelocityMin is false.
	/// </summary>
	public float interval = 0.5f;

	/// <summary>
	/// Set when a brick reaches the last row; while true, SaveGame writes nothing, and GameRelay
	/// clears it.
	/// </summary>
	public bool bGameEnd = false;
	/// <summary>
	/// JSON snapshot taken at the start of each shot; it stays null until the first shot, which
	/// keeps IsReadyToUndo false.
	/// </summary>
	private string gamejsonToUndo;
	/// <summary>
	/// Remembers whether the last StartGame was an undo, so RestoreGame doesn't replay the saved
	/// shot during one.
	/// </summary>
	private bool _isUndo;

	#region Tutorial
	public GameObject AllClearPref;

	private bool _isGoingNext;
	/// <summary>
	/// True while the board advances and during the game-end delay; each set raises StateChanged.
	/// </summary>
	public bool isGoingNext 
	{
		get { return _isGoingNext; }
		set { _isGoingNext = value; OnStateChanged(System.EventArgs.Empty); }
	}
	

	public Sprite tut_hand;
	public Sprite tut_guideline;
	public RuntimeAnimatorController tut_aniController;
	private GameObject obj_tut_hand;
	private GameObject obj_tut_guideline;

	private GameObject obj_tut_hand_itemBag;
	private bool isItemBagTutorialClosed;

	public RuntimeAnimatorController tut_aniController_gathering;
	public Sprite tut_hand_gathering;
	private GameObject obj_tut_hand_gathering;
	public Vector2 tut_itemBag_pos = new Vector2(-3.5f, -4.6f);
	public Vector2 tut_gathering_pos = new Vector2(3.5f, -4.6f);

	public RankingStats ranking;
	
	/// <summary>
	/// Builds the guideline sprite at (0,-1.5) and an animated hand. The hand sprite sits on a
	/// child offset 0.5 above a root at (0,-2.5), and the Animator is on the root, so animation
	/// moves child and sprite together.
	/// </summary>
	private void TutorialStep0()
	{
		// init guideline
		obj_tut_guideline = new GameObject();
		obj_tut_guideline.name = "obj_tut_guideline";
		SpriteRenderer _sr_guideline = obj_tut_guideline.AddComponent<SpriteRenderer>();
		_sr_guideline.sprite = tut_guideline;
		obj_tut_guideline.transform.position = new Vector2(0.0f, -1.5f);
		
		// add hand
		obj_tut_hand = new GameObject();
		obj_tut_hand.name = "obj_tut_hand";
		GameObject child = new GameObject();
		child.name = "obj_tut_hand_child";
		SpriteRenderer _sr = child.AddComponent<SpriteRenderer>();
		_sr.sprite = tut_hand;
		child.transform.position = new Vector2(0.0f, 0.5f);
		child.transform.SetParent(obj_tut_hand.transform);
		obj_tut_hand.transform.position = new Vector2(0.0f, -2.5f);
		Animator animator = obj_tut_hand.AddComponent<Animator>();
		animator.runtimeAnimatorController = tut_aniController;
	}
	/// <summary>
	/// Acts only while asset.isTutorial is set. Step 0 runs after each new row is generated; step 1
	/// removes both tutorial objects, ends the tutorial and reports the achievement at 100 percent.
	/// </summary>
	public void TutorialProgress(int step)
	{
		if(GameDirector.Instance.asset.isTutorial)
		{
			if(step == 0)
			{
				TutorialStep0();				
			}
			else if(step == 1)
			{
				if(obj_tut_hand != null)
					Destroy(obj_tut_hand);
				if(obj_tut_guideline != null)
					Destroy(obj_tut_guideline);
				GameDirector.Instance.asset.isTutorial = false;

				Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_TUTORIAL_CLEAR", 100.0, null);
			}
		}
	}

	public bool isItemBagTutorialShowing { get; set; }

	private void CheckItemBagTutorial()
	{
		// The bag hint appears only while the alarm is on, no continue effect is running, and it
		// has neither shown nor been closed in this turn.
		if(!isAlarmShowing)
			return;
		if(isGameRelayEffect)
			return;
		if(isItemBagTutorialShowing)
			return;
		if(isItemBagTutorialClosed)
			return;

		// The flag is set before building, so the next once-per-second poll returns early instead
		// of stacking another hand.
		isItemBagTutorialShowing = true;
		obj_tut_hand_itemBag = new GameObject();
		obj_tut_hand_itemBag.name = "obj_tut_hand_itemBag";
		obj_tut_hand_itemBag.transform.position = tut_itemBag_pos;
		GameObject child = new GameObject();
		child.name = "obj_tut_hand_itemBag_child";
		SpriteRenderer _sr = child.AddComponent<SpriteRenderer>();
		_sr.sprite = tut_hand_gathering;
		_sr.sortingOrder = 2;
		child.transform.SetParent(obj_tut_hand_itemBag.transform);
		Animator animator = child.AddComponent<Animator>();
		animator.runtimeAnimatorController = tut_aniController_gathering;

		// The hint closes itself after 3 seconds unless a shot closes it first.
		StartCoroutine(_CloseItemBagTutorial());
	}
	private IEnumerator _CloseItemBagTutorial()
	{
		yield return new WaitForSeconds(3f);
		CloseItemBagTutorial();
	}
	/// <summary>
	/// Does nothing unless the hint is showing. Otherwise it marks the hint closed for the rest of
	/// the turn, so it isn't shown again until ClearItemBagTutorial runs at the next stage.
	/// </summary>
	private void CloseItemBagTutorial()
	{
		if(!isItemBagTutorialShowing)
			return;
		
		isItemBagTutorialClosed = true;
		if(obj_tut_hand_itemBag != null)
		{
			Destroy(obj_tut_hand_itemBag);
			obj_tut_hand_itemBag = null;
		}
		
		isItemBagTutorialShowing = false;
	}
	private void ClearItemBagTutorial()
	{
		isItemBagTutorialClosed = false;		
	}
	public bool isGatheringTutorialShowing { get; set; }
	public int countOfCageBound  { get; set; }
	private void CheckGatheringTutorial()
	{
		// The gathering hint appears once countOfCageBound reaches 8 and stays until
		// ClearGatheringTutorial; the flag keeps it to a single instance.
		if(countOfCageBound>=8 && !isGatheringTutorialShowing)
		{
			isGatheringTutorialShowing = true;

			obj_tut_hand_gathering = new GameObject();
			obj_tut_hand_gathering.name = "obj_tut_hand_gathering";
			obj_tut_hand_gathering.transform.position = tut_gathering_pos;
			GameObject child = new GameObject();
			child.name = "obj_tut_hand_gathering_child";
			SpriteRenderer _sr = child.AddComponent<SpriteRenderer>();
			_sr.sprite = tut_hand_gathering;
			_sr.sortingOrder = 2;
			child.transform.SetParent(obj_tut_hand_gathering.transform);
			Animator animator = child.AddComponent<Animator>();
			animator.runtimeAnimatorController = tut_aniController_gathering;
		}		
	}
	public void ClearGatheringTutorial()
	{
		if(obj_tut_hand_gathering != null)
		{
			Destroy(obj_tut_hand_gathering);
			obj_tut_hand_gathering = null;
		}
		isGatheringTutorialShowing = false;

		// The counter resets with the hint, so the count of 8 restarts every stage.
		countOfCageBound = 0;
	}

	float updateDelta = 0;
	void Update()
	{
		// The hint checks are throttled to once per second; resetting to 0 drops the overshoot, so
		// polls drift slightly later than exact seconds. The alarm runs every frame on its own
		// timer.
		updateDelta += Time.deltaTime;
		if(updateDelta>=1.0f)
		{
			updateDelta = 0;
			CheckGatheringTutorial();
			CheckItemBagTutorial();
		}

		DrawAlarm();
	}

	public void UIBallDurationTextSizeAdjust()
	{
		float pixelsPerUnit = 700f;
		float ratio = 1.356429f;
		// Pixels per unit vary inversely with cell size: 700 × 1.356429 / lengthOfCell, so a cell
		// length of 0.5 gives about 1899.
		float UI_ppu = pixelsPerUnit * ratio / GameDirector.Instance.playgroundSetting.lengthOfCell;

		GameObject obj = GameObject.Find("CanvasBrickDuration");
		if(obj!=null)
			obj.GetComponent<UnityEngine.UI.CanvasScaler>().dynamicPixelsPerUnit = UI_ppu;
	}
	#endregion

	public bool IsEnableRelay 
	{
		get { return _IsEnableRelay; }
		protected set	{ _IsEnableRelay = value; }
	}
	/// <summary>
	/// Set only by RestoreGame and EndGame in this component.
	/// </summary>
	private bool _IsEnableRelay = true;
	int _countOfRelay = 0;
	/// <summary>
	/// Incremented on each accepted continue and passed to the relay popup; EndGame resets it to 0.
	/// </summary>
	public int countOfRelay
	{
		get { return _countOfRelay; }
		protected set
		{
			_countOfRelay = value;
		}
	}

	/// <summary>
	/// True while the continue clearing runs; it suppresses the item bag hint.
	/// </summary>
	bool isGameRelayEffect = false;

	#region Brick
	/// <summary>
	/// Every brick and item on the board, keyed by GeneralBrick id. Dictionary.Add throws on a
	/// duplicate key, so each id must be unique.
	/// </summary>
	Dictionary<int, GameObject> bricks = new Dictionary<int, GameObject>();
	public GameObject[] BrickPrefabs;
	public GameObject BrickPrefabSolo;
	public GameObject BrickPrefabLeftTop;
	public GameObject BrickPrefabRightTop;
	public GameObject BrickPrefabLeftBottom;
	public GameObject BrickPrefabRightBottom;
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
	/// Chosen at random in InitGame and used only when BrickPrefabSolo is unassigned.
	/// </summary>
	int brickIdx { get; set; }
	const int PROB_CHANGE_BOUND10 = 10;
	const int PROB_CHANGE_BOUND20 = 20;
	const int PROB_CHANGE_BOUND30 = 30;
	const int PROB_CHANGE_BOUND40 = 40;
	const int PROB_CHANGE_BOUND50 = 50;
	const int PROB_CHANGE_BOUND60 = 60;
	const int PROB_CHANGE_BOUND70 = 70;
	const int PROB_CHANGE_BOUND80 = 80;
	const int PROB_CHANGE_BOUND90 = 90;
	const int PROB_CHANGE_BOUND100 = 100;
	const int PROB_CHANGE_BOUND120 = 120;
	const int PROB_CHANGE_BOUND140 = 140;
	const int PROB_CHANGE_BOUND160 = 160;
	const int PROB_CHANGE_BOUND180 = 180;
	const int PROB_CHANGE_BOUND200 = 200;

	/// <summary>
	/// Per-cell chance of a brick in each new row; when a BlackBox component exists,
	/// GetSpawnBrick(stage) replaces it.
	/// </summary>
	public float GEN_BRICK_PROB = 0.6f;
	public float BRICK_X2_PROB = 0.33f;
	public float BRICK_X15_PROB = 0.33f;
	public float BRICK_UNKNOWN_PROB = 0.1f;
	/// <summary>
	/// Independent chances per row for one extra-ball item and one other item, each taking its own
	/// column.
	/// </summary>
	public float GEN_ITEMBALL_PROB = 0.5f;
	public float GEN_ITEMETC_PROB = 0.5f;
	/// <summary>
	/// Widths of consecutive bands in NewItemEtc. The defaults sum to 0.75, and the rest of the
	/// roll becomes a coin.
	/// </summary>
	public float ITEMETC_HOLE_PROB = 0.15f;
	public float ITEMETC_BOUNCE_PROB = 0.12f;
	public float ITEMETC_CROSS_PROB = 0.12f;
	public float ITEMETC_DOUBLE_PROB = 0.12f;
	public float ITEMETC_RANDOM_PROB = 0.12f;
	public float ITEMETC_BOOM_PROB = 0.12f;
	/// <summary>
	/// Stage from which NewBrick may roll a hidden-count brick.
	/// </summary>
	public int unKnownBrickWhen = 20;
	/// <summary>
	/// Ids queued by RemoveBrickAtNextStage and hit at the start of the next advance.
	/// </summary>
	List<int> brickToRemove = new List<int>();

	/// <summary>
	/// Appends to bricks without clearing it, so the board must already be empty, as it is at Start
	/// or after InitGame.
	/// </summary>
	private void RestoreBrickFromSavedData(SavedDataABB saved)
	{
		foreach(GameUnit unit in saved.gameUnits)
		{
			RestoreUnit(unit);
		}
	}
	/// <summary>
	/// Coordinates and duration come from strings through int.Parse. Each brick gets a random
	/// colour level from 2 to 6; for example, Random.value 0.5 gives 2 + (int)2.4975 = 4.
	/// Unrecognised unit types are ignored.
	/// </summary>
	private void RestoreUnit(GameUnit unit)
	{
		switch(unit.type)
		{
			case "brick":
				RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration)
					, 2 + (int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick");
				break;
			case "brick_lb":
				RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration)
					, 2 + (int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick_lb");
				break;
			case "brick_lt":
				RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration)
					, 2 + (int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick_lt");
				break;
			case "brick_rb":
				RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration)
					, 2 + (int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick_rb");
				break;
			case "brick_rt":
				RestoreBrick(int.Parse(unit.x), int.Parse(unit.y), int.Parse(unit.duration)
					, 2 + (int)(UnityEngine.Random.value * 0.999f * 5), unit.clr, "brick_rt");
				break;
			case "item":
			RestoreItem(int.Parse(unit.x), int.Parse(unit.y), unit.item);
				break;
		}
	}
	private void RestoreBrick(int x, int y, int duration, int colorLevel, string clrformat, string tag = "brick")
	{
		GameObject obj;
		if (tag == "brick")
		{
			// Saved units are created at the origin, and only x, y, duration and colour come from
			// the save.
			obj = InstantiateBrick(Vector2.zero);
		}
		else
		{
			obj = InstantiateBrickEdge(tag, Vector2.zero);
		}
		Brick brick = obj.GetComponent<Brick>();
		brick.x = x;
		brick.y = y;
		brick.duration = duration;
		brick.SetColorLevel(colorLevel);
		// The colour string holds 0–255 channels split by '#' and divided by 255; "255#128#0#255"
		// gives about (1, 0.502, 0, 1). Any exception from parsing is swallowed, leaving the level
		// colour.
		try
		{
			if (clrformat != null && clrformat.Length > 0)
			{
				string[] clr = clrformat.Split('#');
				if (clr != null && clr.Length >= 3)
				{
					Color clrModified = new Color((float.Parse(clr[0])) / 255.0f, (float.Parse(clr[1])) / 255.0f, (float.Parse(clr[2])) / 255.0f, (float.Parse(clr[3])) / 255.0f);
						brick.SetBrickColorExtern(clrModified);
				}
			}
		}
		catch (System.Exception)
		{
		}
		// The id suffix makes each brick's name distinct in the hierarchy.
		brick.name += "_" + brick.id;
		bricks.Add(brick.id, obj);
	}
	/// <summary>
	/// Unknown or missing item names fall back to the extra-ball item.
	/// </summary>
	private void RestoreItem(int x, int y, string item_name)
	{
		GameObject prefab = BrickItemBallPrefab;
		switch(item_name)
		{
			case "it_coin":
				prefab = BrickItemCoinPrefab;
				break;
			case "it_cross":
				prefab = BrickItemCrossPrefab;
				break;
			case "it_cross_v":
				prefab = BrickItemCrossVPrefab;
				break;
			case "it_cross_h":
				prefab = BrickItemCrossHPrefab;
				break;
			case "it_random":
				prefab = BrickItemRandomPrefab;
				break;
			case "it_bounce":
				prefab = BrickItemBouncePrefab;
				break;
			case "it_double":
				prefab = BrickItemDoublePrefab;
				break;
			case "it_hole":
				prefab = BrickItemHolePrefab;
				break;
			case "it_bomb":
				prefab = BrickItemBoomPrefab;
				break;
			default:
				prefab = BrickItemBallPrefab;
				break;
		}
		// A missing prefab leaves the saved item out of the board silently.
		if(prefab != null)
		{
			GameObject obj = Instantiate<GameObject>(prefab, Vector2.zero, Quaternion.identity);
			GeneralBrick gb = obj.GetComponent<GeneralBrick>();
			gb.x = x;
			gb.y = y;			
			bricks.Add(gb.id, obj);
		}
	}

	/// <summary>
	/// Returns the live dictionary instance, so edits by a caller change the board.
	/// </summary>
	public Dictionary<int, GameObject> GetBrickState()
	{
		return bricks;
	}
	#endregion

	#region Internal Ball Generation Method
	
	/// <summary>
	/// Fills a new row at x = 1, where x is the row index and y the column. The column pool loses
	/// each cell an item takes; every remaining cell then rolls for a brick, and one brick is
	/// forced if none won.
	/// </summary>
	private void GenerateBricks()
	{
		// Generate Next Row
		var cols = GameDirector.Instance.playgroundSetting.countOfColumns;
		List<int> idxCell = new List<int>();
		for(int j = 0; j < cols; j++)
		{
			idxCell.Add(j);
		}

		if(GameDirector.Instance.asset.isTutorial)
		{
			// In the tutorial the row is fixed: one ball item in column 0 and a brick of duration
			// 1 in column 1.
			NewItemBall(1, 0);
			NewBrick(1, 1, 1);
		}
		else
		{
			// ball
			if(UnityEngine.Random.value < GEN_ITEMBALL_PROB)
			{
				// Scaling by 0.99 keeps the index below Count even when Random.value returns 1.0;
				// for example, Count 7 and value 1 give 6.93, which truncates to 6.
				int idx = idxCell[(int)(UnityEngine.Random.value * 0.99f * idxCell.Count)];
				NewItemBall(1, idx);
				// Remove works by value, and each column number appears once, so this takes
				// exactly that column out of the pool.
				idxCell.Remove(idx);
			}
			// etc
			if(UnityEngine.Random.value < GEN_ITEMETC_PROB)
			{
				int idx = idxCell[(int)(UnityEngine.Random.value * 0.99f * idxCell.Count)];
				NewItemEtc(1, idx);
				idxCell.Remove(idx);
			}
			// brick
			float GEN_BRICK_PROB2 = GEN_BRICK_PROB;
			{
				BlackBox bb = GetComponent<BlackBox>();
				if(bb!=null)
				{
					// A BlackBox component, when present, supplies the per-stage brick chance
					// instead of the field.
					GEN_BRICK_PROB2 = bb.GetSpawnBrick(stage);
				}
			}
			bool bGen = false;
			foreach(var idx in idxCell)
			{
				if(UnityEngine.Random.value < GEN_BRICK_PROB2)
				{
					var dice = UnityEngine.Random.value;
					// Half of the spawned bricks are plain; each of the four edge shapes gets 12.5
					// percent.
					if(dice < 0.5f)
						NewBrick(1, idx);
					else if(dice < 0.625f)
						NewBrickEdge("brick_lb", 1, idx);
					else if(dice < 0.75f)
						NewBrickEdge("brick_rb", 1, idx);
					else if(dice < 0.875f)
						NewBrickEdge("brick_lt", 1, idx);
					else if(dice <= 1.0f)
						NewBrickEdge("brick_rt", 1, idx);
					// The row counts as generated even if NewBrickEdge returned null because an
					// edge prefab is unassigned.
					bGen = true;
				}
			}
			// Guarantees at least one plain brick in every non-tutorial row.
			if(!bGen)
				NewBrick(1, idxCell[(int)(UnityEngine.Random.value * 0.99f * idxCell.Count)]);
		}
	}
	private void NewItemBall(int x, int y)
	{
		Bounds bounds = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject obj = Instantiate<GameObject>(BrickItemBallPrefab, bounds.center, Quaternion.identity);
		GeneralBrick item = obj.GetComponent<GeneralBrick>();
		item.x = x;
		item.y = y;
		bricks.Add(item.id, obj);
	}

	/// <summary>
	/// Chooses one non-ball item by laying the six item probabilities end to end against a single
	/// roll, after the installed ball skill shifts some of those probabilities.
	/// </summary>
	private void NewItemEtc(int x, int y)
	{
		Bounds bounds = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);

		GameObject prefab;
		// The roll lies in [0, 0.99], so with the default bands a coin comes from [0.75, 0.99), a
		// share of about 24 percent.
		float dice = UnityEngine.Random.value * 0.99f;
		float ITEMETC_BOUNCE_PROB2 = ITEMETC_BOUNCE_PROB;
		float ITEMETC_CROSS_PROB2 = ITEMETC_CROSS_PROB;
		float ITEMETC_DOUBLE_PROB2 = ITEMETC_DOUBLE_PROB;
		float ITEMETC_HOLE_PROB2 = ITEMETC_HOLE_PROB;
		float ITEMETC_RANDOM_PROB2 = ITEMETC_RANDOM_PROB;
		float ITEMETC_BOOM_PROB2 = ITEMETC_BOOM_PROB;
		{
			BlackBox bb = GetComponent<BlackBox>();
			if(bb!=null)
			{
				// A BlackBox component overrides only the hole probability; the other bands keep
				// their field values.
				ITEMETC_HOLE_PROB2 = bb.GetSpawnItemHole(stage);
			}
		}
		
		float __rBOUNCE = 0f;
		float __rCROSS = 0f;
		float __rDOUBLE = 0f;
		float __rHOLE = 0f;
		float __rRANDOM = 0f;

		float __rCount = 6.0f;

		float __rTarget = 0f;
		float __rDelta = 0f;

		switch(installedBallSkill)
		{
			// Skill 4 shrinks five item bands to widen the coin band. With the defaults, the
			// target is (1 − 0.75) × 0.15 = 0.0375 and the delta is −0.0075 on each of bounce,
			// cross, double, hole and random, so the coin band grows by 0.0375.
			case 4:	
				__rTarget = (1.0f - (ITEMETC_BOUNCE_PROB2 + ITEMETC_CROSS_PROB2 + ITEMETC_DOUBLE_PROB2 + ITEMETC_HOLE_PROB2 + ITEMETC_RANDOM_PROB2 + ITEMETC_BOOM_PROB2)) * 0.15f;
				__rDelta = -1.0f * __rTarget / (__rCount-1);
				__rBOUNCE = __rDelta;
				__rCROSS = __rDelta;
				__rDOUBLE = __rDelta;
				__rHOLE = __rDelta;
				__rRANDOM = __rDelta;
				break;
			// Skill 5 narrows the hole band. With hole at 0.15, the target is 0.0225: hole drops
			// by 0.0225 and four bands gain 0.0045 each (0.018), so the net 0.0045 goes to the
			// coin band.
			case 5:
				__rTarget = ITEMETC_HOLE_PROB2 * 0.15f;
				__rDelta = __rTarget / (__rCount-1);
				__rHOLE = -1.0f * __rTarget;
				__rBOUNCE = __rDelta;
				__rCROSS = __rDelta;
				__rDOUBLE = __rDelta;
				__rRANDOM = __rDelta;
				break;				
			// Skills 6, 8 and 7 widen bounce, cross and double respectively by 30 percent of their
			// width. For 0.12 that is +0.036, with −0.0072 on each of the four others, so the net
			// 0.0072 comes out of the coin band. The boom band is never adjusted.
			case 6:
				__rTarget = ITEMETC_BOUNCE_PROB2 * 0.3f;
				__rDelta = -1.0f * __rTarget / (__rCount-1);
				__rBOUNCE = __rTarget;
				__rCROSS = __rDelta;
				__rDOUBLE = __rDelta;
				__rHOLE = __rDelta;
				__rRANDOM = __rDelta;
				break;				
			case 8:
				__rTarget = ITEMETC_CROSS_PROB2 * 0.3f;
				__rDelta = -1.0f * __rTarget / (__rCount-1);
				__rBOUNCE = __rDelta;
				__rCROSS = __rTarget;
				__rDOUBLE = __rDelta;
				__rHOLE = __rDelta;
				__rRANDOM = __rDelta;
				break;
			case 7:
				__rTarget = ITEMETC_DOUBLE_PROB2 * 0.3f;
				__rDelta = -1.0f * __rTarget / (__rCount-1);
				__rBOUNCE = __rDelta;
				__rCROSS = __rDelta;
				__rDOUBLE = __rTarget;
				__rHOLE = __rDelta;
				__rRANDOM = __rDelta;
				break;					
			default:
				__rBOUNCE = 0f;
				__rCROSS = 0f;
				__rDOUBLE = 0f;
				__rRANDOM = 0f;
				__rHOLE = 0f;	
				break;
		}

		ITEMETC_BOUNCE_PROB2 +=  __rBOUNCE;
		ITEMETC_CROSS_PROB2 += __rCROSS;
		ITEMETC_DOUBLE_PROB2 += __rDOUBLE;
		ITEMETC_HOLE_PROB2 += __rHOLE;
		ITEMETC_RANDOM_PROB2 += __rRANDOM;

		// The bands are checked cumulatively in a fixed order. With the defaults, a roll of 0.30
		// passes bounce (0.12) and cross (0.24) and lands in double (0.36).
		if(dice < ITEMETC_BOUNCE_PROB2)
			prefab = BrickItemBouncePrefab;
		else if(dice < ITEMETC_BOUNCE_PROB2 + ITEMETC_CROSS_PROB2)
		{
			// A cross item is split evenly between the vertical and horizontal variants.
			float f = UnityEngine.Random.value;
			if(f <= 0.5f)
			{
				prefab = BrickItemCrossVPrefab;
			}
			else
			{
				prefab = BrickItemCrossHPrefab;
			}
		}
		else if(dice < ITEMETC_BOUNCE_PROB2 + ITEMETC_CROSS_PROB2 + ITEMETC_DOUBLE_PROB2)
			prefab = BrickItemDoublePrefab;
		else if(dice < ITEMETC_BOUNCE_PROB2 + ITEMETC_CROSS_PROB2 + ITEMETC_DOUBLE_PROB2 + ITEMETC_HOLE_PROB2)
			prefab = BrickItemHolePrefab;
		else if(dice < ITEMETC_BOUNCE_PROB2 + ITEMETC_CROSS_PROB2 + ITEMETC_DOUBLE_PROB2 + ITEMETC_HOLE_PROB2 + ITEMETC_RANDOM_PROB2)
			prefab = BrickItemRandomPrefab;
		else if(dice < ITEMETC_BOUNCE_PROB2 + ITEMETC_CROSS_PROB2 + ITEMETC_DOUBLE_PROB2 + ITEMETC_HOLE_PROB2 + ITEMETC_RANDOM_PROB2 + ITEMETC_BOOM_PROB2)
			prefab = BrickItemBoomPrefab;
		else				
			prefab = BrickItemCoinPrefab;
		GameObject obj = Instantiate<GameObject>(prefab, bounds.center, Quaternion.identity);
		GeneralBrick item = obj.GetComponent<GeneralBrick>();
		item.x = x;
		item.y = y;
		bricks.Add(item.id, obj);
	}

	/// <summary>
	/// BrickPrefabSolo takes precedence; otherwise the prefab comes from BrickPrefabs at the index
	/// picked in InitGame.
	/// </summary>
	public GameObject InstantiateBrick(Vector2 position)
	{
		GameObject obj;
		if (BrickPrefabSolo != null)
		{
			obj = Instantiate<GameObject>(BrickPrefabSolo, position, Quaternion.identity);
		}
		else
		{
			obj = Instantiate<GameObject>(BrickPrefabs[brickIdx], position, Quaternion.identity);
		}

		return obj;
	}

	/// <summary>
	/// Returns null for an unknown tag or an unassigned edge prefab; callers must check.
	/// </summary>
	public GameObject InstantiateBrickEdge(string tag, Vector2 position)
	{
		GameObject obj = null;
		switch (tag)
		{
			case "brick_lt":
				if (BrickPrefabLeftTop != null)
				{
					obj = Instantiate<GameObject>(BrickPrefabLeftTop, position, Quaternion.identity);
				}
				break;
			case "brick_rt":
				if (BrickPrefabRightTop != null)
				{
					obj = Instantiate<GameObject>(BrickPrefabRightTop, position, Quaternion.identity);
				}
				break;
			case "brick_lb":
				if (BrickPrefabLeftBottom != null)
				{
					obj = Instantiate<GameObject>(BrickPrefabLeftBottom, position, Quaternion.identity);
				}
				break;
			case "brick_rb":
				if (BrickPrefabRightBottom != null)
				{
					obj = Instantiate<GameObject>(BrickPrefabRightBottom, position, Quaternion.identity);
				}
				break;
			default:
				break;	
		}
		return obj;
	}

	/// <summary>
	/// A duration of 0 or less means "roll from the stage"; a positive one is used as given with
	/// colour level 4.
	/// </summary>
	private void NewBrick(int x, int y, int duration = 0)
	{
		Bounds bounds = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
		GameObject obj = InstantiateBrick(bounds.center);

		Brick brick = obj.GetComponent<Brick>();
		brick.x = x;
		brick.y = y;
		if(duration <= 0)
		{
			float BRICK_X2_PROB2 = BRICK_X2_PROB;
			float BRICK_X15_PROB2 = BRICK_X15_PROB;
			{
				BlackBox bb = GetComponent<BlackBox>();
				if(bb!=null)
				{
					BRICK_X15_PROB2 = bb.GetSpawnBrickCountX15(stage);
					BRICK_X2_PROB2 = bb.GetSpawnBrickCountX2(stage);
				}
			}
			// With stage 5 and default probabilities, a roll below 0.33 gives duration 10 (level
			// 7), below 0.66 gives 7 (level 6), and any other roll gives 5 (level 4).
			var dice = UnityEngine.Random.value * 0.999f;
			if(dice < BRICK_X2_PROB2)
			{
				brick.duration = stage*2;
				brick.SetColorLevel(7);
			}
			else if(dice < BRICK_X2_PROB2 + BRICK_X15_PROB2)
			{
				brick.duration = (int)(stage*1.5f);
				brick.SetColorLevel(6);
			}
			else
			{
				brick.duration = stage;
				brick.SetColorLevel(4);
			}
		}
		else
		{
			brick.duration = duration;
			brick.SetColorLevel(4);
		}
		var dice2 = UnityEngine.Random.value;
		// From stage unKnownBrickWhen on, 10 percent of plain bricks are hidden-count bricks whose
		// duration is re-rolled independently of the colour chosen above.
		if(stage>=unKnownBrickWhen && dice2 < BRICK_UNKNOWN_PROB)
		{
			brick.isUnKnown = true;
			// The count is uniform in [0, 2 × stage]; for example, stage 20 and Random.value 0.01
			// give 0, which becomes 1, so a brick never starts with 0.
			int cnt = (int)(UnityEngine.Random.value * stage * 2);
			brick.duration = cnt == 0 ? 1 : cnt;
		}
		brick.name += "_" + brick.id;
		bricks.Add(brick.id, obj);
	}

	/// <summary>
	/// Same duration rules as NewBrick, with three differences: it returns null without registering
	/// anything when no prefab exists, an explicit duration gets a random colour level from 2 to 6,
	/// and edge bricks are never hidden-count.
	/// </summary>
	private GameObject NewBrickEdge(string tag, int x, int y, int duration = 0)
	{
		Bounds bounds = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);

		GameObject obj = InstantiateBrickEdge(tag, bounds.center);
		if(obj == null)
			return null;

		Brick brick = obj.GetComponent<Brick>();
		brick.x = x;
		brick.y = y;
		if(duration <= 0)
		{
			float BRICK_X2_PROB2 = BRICK_X2_PROB;
			float BRICK_X15_PROB2 = BRICK_X15_PROB;
			{
				BlackBox bb = GetComponent<BlackBox>();
				if(bb!=null)
				{
					BRICK_X15_PROB2 = bb.GetSpawnBrickCountX15(stage);
					BRICK_X2_PROB2 = bb.GetSpawnBrickCountX2(stage);
				}
			}
			var dice = UnityEngine.Random.value * 0.999f;
			if(dice < BRICK_X2_PROB2)
			{
				brick.duration = stage*2;
				brick.SetColorLevel(7);
			}
			else if(dice < BRICK_X2_PROB2 + BRICK_X15_PROB2)
			{
				brick.duration = (int)(stage*1.5f);
				brick.SetColorLevel(6);
			}
			else
			{
				brick.duration = stage;
				brick.SetColorLevel(4);
			}
		}
		else
		{
			brick.duration = duration;
			brick.SetColorLevel(2 + (int)(UnityEngine.Random.value * 0.999f * 5));
		}
		brick.name += "_" + brick.id;
		bricks.Add(brick.id, obj);

		return obj;
	}

	
	/// <summary>
	/// Returns false for an id not on the board, such as a brick already taken out by an item
	/// coroutine before its hit.
	/// </summary>
	public bool RemoveBrick(int id)
	{
		bool bRet = false;

		GameObject obj;
		if(bricks.TryGetValue(id, out obj))
		{
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			brick.Remove();
			bricks.Remove(id);

			bRet = true;

			// Only removing a plain brick can complete an all-clear; removing an item never
			// triggers the reward.
			if(brick.tag == "brick")
			{
				CheckAllClear();
			}
		}

		return bRet;
	}

	/// <summary>
	/// Queued ids are hit with their full duration at the next advance, before bricks move down;
	/// ids gone by then are skipped.
	/// </summary>
	public void RemoveBrickAtNextStage(int id)
	{
		brickToRemove.Add(id);
	}

	/// <summary>
	/// Unlike RemoveBrick, this doesn't run CheckAllClear, so wiping the board never grants the
	/// all-clear reward.
	/// </summary>
	public void RemoveAllBricks()
	{
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			brick.Remove();
		}
		bricks.Clear();
	}
	#endregion

	#region Ball Control	
	/// <summary>
	/// Each read of ballId increments it, so ids start at 1 and must be read exactly once per ball.
	/// </summary>
	private int _ballId = 0;
	private int ballId 
	{ 
		get { _ballId++; return _ballId; } 
	}

	/// <summary>
	/// Kept so the character can walk from the shot origin to the return point.
	/// </summary>
	private Vector2 shootingPosition;
	public Vector2 shootingDirection { get; private set; }

	private bool bRemovingBall = false;
	public AudioClip clipShooting;

	/// <summary>
	/// The undo snapshot is taken before any flag changes, so it holds the pre-shot board. The save
	/// comes after the shot state is set, so it is captured while bShooting and bBallWaiting are
	/// true.
	/// </summary>
	public void ShootBalls(Vector2 position, Vector2 direction, float delay=0)
	{
		SaveGameToUndo();

		// The volley size is fixed now, so later changes to countOfBalls don't alter this volley.
		int _cnt = countOfBalls;
		CloseItemBagTutorial();		// item bag tutorial off
		bShooting = true;
		bBallWaiting = true;
		shootingPosition = position;
		shootingDirection = direction;

		SaveGame();
		StartCoroutine(ShootingBallOneByOne(_cnt, interval, position, direction, delay));
	}
	private IEnumerator ShootingBallOneByOne(int cnt, float intervalTime, Vector2 position, Vector2 direction, float delay)
	{
		if(delay>0)
			yield return new WaitForSeconds(delay);

		for(int i = 0; i < cnt; i++)
		{
			// Each ball is created on a physics step; bShooting cleared by RemoveAllBalls stops
			// the rest of the volley.
			yield return new WaitForFixedUpdate();

			if(!bShooting)		// to escape if game stage is moving on next stage
				break;

			CreateBall(position, direction);
			// bShooting is cleared before the last event, so once every ball is back
			// CheckToGoNextStage can pass.
			if(i+1==cnt)
			{
				bShooting = false;
			}

			// In fast mode the gap is a third: the default 0.5 s becomes about 0.167 s.
			float _intervalTime = intervalTime;
			if(!bVelocityMin)
				_intervalTime = intervalTime / 3.0f;
			
			EventBallCountChanged e = new EventBallCountChanged();
			e.IsReadyToShoot = IsReadyToShoot();
			e.remainedCounts = cnt - (i+1);
			e.ownedCounts = _countOfBalls;
			OnBallCountChanged(e);

			yield return new WaitForFixedUpdate();
			yield return new WaitForSeconds(_intervalTime);
		}

		// If the first ball came back before the volley ended, this call is the one that moves the
		// character.
		TryMoveCharacter();
	}

	private int ballIdx { get; set; }
	public GameObject[] BallPrefabs;
	public GameObject BallPrefabSolo;
	public GameObject InstantiateBall(Vector2 position)
	{
		GameObject obj;
		if(BallPrefabSolo!=null)
		{
			obj = Instantiate<GameObject>(BallPrefabSolo, position, Quaternion.identity);

			// With skill 3, about 20 percent of balls deal damage 2 instead of 1; only the solo
			// prefab path applies it.
			if(IsInstalledBallSkill(3))
			{
				obj.GetComponent<BallMovement>().damage = ((UnityEngine.Random.value*0.999f) < 0.2f) ? 2 : 1;   // lucky 2 times at stable skill
			}
		}
		else
			obj = Instantiate<GameObject>(BallPrefabs[ballIdx], position, Quaternion.identity);
		
		if(clipShooting != null)
		{
			GameDirector.Instance.PlaySound(clipShooting);
		}
			
		return obj;
	}

	public GameObject CreateBall(Vector2 position, Vector2 direction)
	{
		// While RemoveAllBalls is clearing, no new ball is made and null is returned.
		if(bRemovingBall)
			return null;

		GameObject obj = InstantiateBall(position);
		if(obj!=null)
		{
			BallMovement script = obj.GetComponent<BallMovement>();
			script.id = ballId;
			script.radius = radiusOfBall;
			script.setInitMovement(position, direction);
			ballsShooted.Add(script.id, obj);	
		}
		
		return obj;
	}
	/// <summary>
	/// CheckToGoNextStage runs even for an unknown id, so a late report still lets the turn finish.
	/// </summary>
	public void RemoveBall(int id)
	{
		if(bRemovingBall)
			return;

		GameObject obj;
		if(ballsShooted.TryGetValue(id, out obj))
		{
			Destroy(obj);
			ballsShooted.Remove(id);
		}
			
		CheckToGoNextStage();
	}
	public void RemoveAllBalls()
	{
		// The flag stops RemoveBall and CreateBall from touching ballsShooted or advancing the
		// stage while it is cleared.
		bRemovingBall = true;
		foreach(KeyValuePair<int, GameObject> kv in ballsShooted)
		{
			GameObject obj = kv.Value;
			Destroy(obj);
		}
		ballsShooted.Clear();
		bShooting = false;
		bBallWaiting = false;
		bRemovingBall = false;
	}
	#endregion

	#region Ball Return
	private bool _bFirstBallReturned = false;
	/// <summary>
	/// Marks that the turn's return point is fixed; it resets when the stage advances.
	/// </summary>
	private bool bFirstBallReturned 
	{ 
		get { return _bFirstBallReturned; } 
		set 
		{ 
			_bFirstBallReturned = value; 
			OnStateChanged(System.EventArgs.Empty);
		} 
	}

	/// <summary>
	/// Only the first returning ball sets the next shot origin, clamped inside the walls by one
	/// ball radius plus 0.01. For example, min.x −3, cell length 1 and radius 0.3 give −2.69. Later
	/// balls get the same stored point.
	/// </summary>
	public Vector2 BallReturnStart(int ballId, Vector2 pos)
	{
		if(!bFirstBallReturned)
		{
			// controlling guidepos for the wall
			float min_bounds = GameDirector.Instance.playgroundSetting.boundFullArea.min.x
							+ GameDirector.Instance.playgroundSetting.lengthOfCell * radiusOfBall
							+ 0.01f;
			float max_bounds = GameDirector.Instance.playgroundSetting.boundFullArea.max.x
							- GameDirector.Instance.playgroundSetting.lengthOfCell * radiusOfBall
							- 0.01f;
			if(pos.x < min_bounds)
				pos.x = min_bounds;
			else if(pos.x > max_bounds)
				pos.x = max_bounds;
			GameDirector.Instance.touchController.guidePosStartFrom = pos;
			// end

			bFirstBallReturned = true;
			
			TryMoveCharacter();			
		}
		
		return GameDirector.Instance.touchController.guidePosStartFrom;
	}
	/// <summary>
	/// An unknown id is ignored, but the advance check still runs.
	/// </summary>
	public void BallReturnEnd(int ballId)
	{
		if(ballsShooted.ContainsKey(ballId))
		{
			ballsShooted.Remove(ballId);
		}

		CheckToGoNextStage();
	}
	#endregion

	#region game control
	private void CheckToGoNextStage()
	{
		// Advances only when no ball is in flight and the volley has finished, so it runs once per
		// turn, on the last return.
		if(ballsShooted.Count == 0 && !bShooting)
		{
			bFirstBallReturned = false;
			bBallWaiting = false;
			GoNextStage();
		}
	}

	public void GoNextStage()
	{
		StartCoroutine(_GoNextStage());
		TryInitMoveCharacter();
	}
	
	/// <summary>
	/// Advances one turn: it clears the hints, raises the stage, fires stage achievements, applies
	/// queued hits, moves everything down, checks the alarm, rolls a new row, then resolves items
	/// or bricks on the bottom line before saving or ending the game.
	/// </summary>
	public IEnumerator _GoNextStage()
	{
		isGoingNext = true;
		yield return new WaitForSeconds(0.1f);

		InitBrickCrashSound();

		ClearItemBagTutorial();	// tutorial control
		ClearGatheringTutorial();  // tutorial control

		// The stage rises before GenerateBricks, so the new row's durations use the new stage.
		stage = stage + 1;

		//----------------------------------------------------
		// Max Pass Clear Achievement
		switch(GameDirector.Instance.asset.MaxStage)
		{
			case 10:
			Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_TENTH", 100.0, null);
			break;

			case 100:
			Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_HUNDREDTH", 100.0, null);
			break;

			case 777:
			Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_GODSERVANT", 100.0, null);
			break;

			case 1000:
			Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_KILO", 100.0, null);
			break;

			case 10000:
			Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_GODNURSE", 100.0, null);
			break;
		}

		// may be not reached here
		// if already exist, then remove
		foreach(int id in brickToRemove)
		{
			GameObject obj;
			if(bricks.TryGetValue(id, out obj))
			{
				GeneralBrick brick = obj.GetComponent<GeneralBrick>();
				brick.Hit(brick.duration);
			}
		}
		brickToRemove.Clear();

		// move Down
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			brick.MoveDown();
		}

		// The alarm is evaluated after the move and before the new row appears.
		CheckAlarm();
		yield return new WaitForSeconds(0.2f);
		
		GenerateBricks();

		List<GeneralBrick> ItemToRemove = new List<GeneralBrick>();
		// check if brick exist under bound
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();

			// The test box runs from the full area's minimum corner to the right edge and bottom
			// of the play area, which is the strip below the playfield.
			Bounds bounds = new Bounds();
			Bounds b = obj.GetComponentInChildren<SpriteRenderer>().bounds;
			bounds.SetMinMax(GameDirector.Instance.playgroundSetting.boundFullArea.min
						,new Vector2(GameDirector.Instance.playgroundSetting.boundPlayArea.max.x, GameDirector.Instance.playgroundSetting.boundPlayArea.min.y));
						
			// A unit touching that strip or standing in the last row is either an item, which is
			// collected, or a brick, which ends the game.
			if(bounds.Intersects(b) || brick.x >= GameDirector.Instance.playgroundSetting.countOfRows - 1)
			{
				if(brick.tag != "brick")
				{
					ItemToRemove.Add(brick);
				}
				else
				{	
					bGameEnd = true;                        // game end when any bricks intersected with lowest line of bound
				}
			}
		}
		// auto hit the items which are intersected with bound
		foreach(var item in ItemToRemove)
		{
			item.Hit(item.duration);
		}

		TutorialProgress(0);
		isGoingNext = false;
		// The game is saved only when it continues; otherwise the end sequence starts.
		if(!bGameEnd)
		{
			SaveGame();
		}
		else
		{
			OnGameEnd();
		}
	}

	/// <summary>
	/// Goes through the setter, so BallCountChanged fires for each gained ball.
	/// </summary>
	public void GetBall()
	{
		countOfBalls = countOfBalls + 1;
	}
	#endregion

	#region On State	
	/// <summary>
	/// Shooting needs the game unpaused, no dialog, no volley or wait in progress, and no item
	/// effect running.
	/// </summary>
	public bool IsReadyToShoot()
	{
		return 	!GameDirector.Instance.IsPaused 
				&& !bShooting 
				&& !bBallWaiting 
				&& !GameDirector.Instance.dialogs.IsDlgShowing() 
				&& !bItemUsing
				;
	}
	
	/// <summary>
	/// Skipping is possible only mid-turn, that is while shooting or while balls are still out.
	/// </summary>
	public bool IsReadyToSkipNext()
	{
		return !GameDirector.Instance.IsPaused 
				&& !GameDirector.Instance.dialogs.IsDlgShowing() 
				&& (bShooting || bBallWaiting);
	}

	/// <summary>
	/// Same as skip, plus a snapshot must exist.
	/// </summary>
	public bool IsReadyToUndo()
	{
		return !GameDirector.Instance.IsPaused 
				&& !GameDirector.Instance.dialogs.IsDlgShowing() 
				&& (bShooting || bBallWaiting)
				&& gamejsonToUndo != null;
	}

	public bool IsShooting()
	{
		return bShooting;
	}

	private bool _bShooting = false;
	/// <summary>
	/// Each set raises StateChanged, which also re-sends the ball count with the new ready flag.
	/// </summary>
	private bool bShooting 
	{ 
		get { return _bShooting; } 
		set 
		{ 
			_bShooting = value; 
			OnStateChanged(System.EventArgs.Empty);
		} 
	}
	private bool _bBallWaiting = false;
	/// <summary>
	/// Ending the wait also ends a ball-doubling, so doubling lasts exactly one turn.
	/// </summary>
	private bool bBallWaiting 
	{
		get { return _bBallWaiting; } 
		set
		{
			_bBallWaiting = value;
			if(!_bBallWaiting && isBallDouble)
			{
				isBallDouble = false;
			}
			OnStateChanged(System.EventArgs.Empty);
		}
	}

	private bool _bItemUsing = false;
	/// <summary>
	/// True while an item or continue effect hits bricks one by one; it blocks shooting and the
	/// all-clear reward.
	/// </summary>
	public bool bItemUsing
	{
		get { return _bItemUsing; } 
		private set 
		{ 
			_bItemUsing = value; 
			OnStateChanged(System.EventArgs.Empty);
		} 
	}

	bool _isBallDouble = false;
	int _ballsDoubled = 0;
	/// <summary>
	/// Turning on stores the current count and adds it again; turning off subtracts the stored
	/// amount. For example, 7 balls become 14 with _ballsDoubled 7, and later drop back to 7.
	/// </summary>
	public bool isBallDouble
	{
		get { return _isBallDouble; }
		private set
		{
			_isBallDouble = value;
			if(_isBallDouble)
			{
				_ballsDoubled = countOfBalls;
				countOfBalls += _ballsDoubled;
			}
			else
			{				
				countOfBalls -= _ballsDoubled;
			}
		}
	}
	#endregion

	#region UI Events
	public event System.EventHandler StateChanged;

	/// <summary>
	/// Every state change first re-sends the ball count with a fresh IsReadyToShoot, then raises
	/// StateChanged.
	/// </summary>
	public virtual void OnStateChanged(System.EventArgs e)
	{
		EventBallCountChanged be = new EventBallCountChanged();
		be.IsReadyToShoot = IsReadyToShoot();
		be.ownedCounts = _countOfBalls;
		OnBallCountChanged(be);

		System.EventHandler handler = StateChanged;
		if(handler != null)
			handler(this, e);
	}

	public event System.EventHandler StageChanged;

	public virtual void OnStageChanged(System.EventArgs e)
	{		
		System.EventHandler handler = StageChanged;
		if(handler != null)
			handler(this, e);
	}

	public event System.EventHandler BallCountChanged;

	public virtual void OnBallCountChanged(System.EventArgs e)
	{	
		System.EventHandler handler = BallCountChanged;
		if(handler != null)
			handler(this, e);
	}

	public class EventBallCountChanged : System.EventArgs
	{
		/// <summary>
		/// remainedCounts is set only during a volley and is 0 in every other event.
		/// </summary>
		public bool IsReadyToShoot;
		public int remainedCounts;
		public int ownedCounts;
	}
	#endregion

	#region save
	public AudioClip clipGameEnd;
	public AudioClip clipGameStart;

	private void PauseGame()
	{
		StartCoroutine(_PauseGame());
	}
	/// <summary>
	/// Used after loading a saved game; the game pauses half a second later.
	/// </summary>
	private IEnumerator _PauseGame()
	{
		yield return new WaitForSeconds(0.5f);
		GameDirector.Instance.Pause(true);
	}
	/// <summary>
	/// An undo is a restart in undo mode, which clears the board and restores the snapshot.
	/// </summary>
	public void UndoGame()
	{
		StartGame(true);		
	}

	public void SaveGameToUndo()
	{
		gamejsonToUndo = CaptureGame().ToJson();
	}
	/// <summary>
	/// Returns false when no shot has been taken yet. The caller must clear the board first, since
	/// restoring appends bricks.
	/// </summary>
	public bool LoadGameFromUndo()
	{
		if(gamejsonToUndo==null)
			return false;

		SavedData _data;
		bool _retval = false;
		_data = SavedData.FromJson<SavedDataABB>(gamejsonToUndo);
		_retval = RestoreGame(_data);

		return _retval;
	}
	/// <summary>
	/// Skipped once the game has ended; otherwise the game is flagged as unfinished and saved
	/// asynchronously.
	/// </summary>
	public void SaveGame()
	{
		if(!bGameEnd)
		{
			GameDirector.Instance.IsExistUnFinishedSavedGame = true;
			SavedGameManager.SaveUnFinishedGameAsync(this);
		}
	}
	private bool LoadGame()
	{
		return SavedGameManager.LoadUnFinishedGame<SavedDataABB>(this);
	}
	private void DeleteSavedGame()
	{
		SavedGameManager.FinishGame();
		GameDirector.Instance.IsExistUnFinishedSavedGame = false;
	}
	/// <summary>
	/// Restores the stage (raising StageChanged), relay state, balls, bricks, shot origin and
	/// character. Returns false when the data is not the SavedDataABB type.
	/// </summary>
	public bool RestoreGame(SavedData data)
	{
		SavedDataABB saved = data as SavedDataABB;
		if(saved!=null)
		{
			stage = saved.stage;
			IsEnableRelay = saved.isEnableRelay;
			countOfRelay = saved.countOfRelay;
			countOfBalls = saved.countOfBalls;
			// A doubled count is halved and then doubled again, rebuilding _ballsDoubled; a saved
			// 14 gives 7, then 14 with _ballsDoubled 7.
			if (saved.isBallDouble)
			{
				countOfBalls = countOfBalls / 2;
				isBallDouble = true;
			}

			RestoreBrickFromSavedData(saved);

			GameDirector.Instance.touchController.guidePosStartFrom = saved.shootPos;
			DrawCharacter(saved.shootPos);

			// A normal load replays the interrupted shot after 0.5 seconds; an undo leaves the
			// player to shoot again.
			if(!_isUndo)
			{
				if(saved.isShoot)
				ShootBalls(saved.shootPos, saved.shootDir, 0.5f);
			}
			
			return true;
		}
		return false;
	}
	public SavedData CaptureGame()
	{
		return SavedDataABB.FromGameStage(this);
	}
	private bool IsExistSaveGame()
	{
		return GameDirector.Instance.IsExistUnFinishedSavedGame;
	}

	/// <summary>
	/// An undo clears the board and restores the snapshot. Otherwise a new game starts when asked,
	/// or when no save exists or loading fails, and a successful load pauses the game.
	/// </summary>
	void StartGame(bool isUndo = false)
	{
		GameDirector.Instance.PlaySound(clipGameStart);

		_isUndo = isUndo;
		if(isUndo)
			InitGame();
		if(isUndo && LoadGameFromUndo())
			SaveGame();
		else if(GameDirector.Instance.asset.StartSkip 
			|| GameDirector.Instance.asset.StartNew
			|| !IsExistSaveGame()
			|| !LoadGame())
		{	
			InitGame();

			// The stage is set one below the start because GoNextStage adds one; StartStage 10
			// gives 9, then 10, and StartStage 0 or less gives stage 1.
			stage = GameDirector.Instance.asset.StartStage > 0 ? GameDirector.Instance.asset.StartStage - 1 : 0;
			GameDirector.Instance.asset.StartSkip = false;
			countOfBalls = GameDirector.Instance.asset.StartBalls;
			GoNextStage();

			GameDirector.Instance.asset.gameCount++;
			GameDirector.Instance.asset.stage_earned_coins = 0;
		}
		else
			PauseGame();

		#region track event
		if(!isUndo)
		{
			// stage_beg
			Dictionary<string, string> param = EventLog.GetDefaultParam();

			// The coroutine hasn't run its increment yet, so stage + 1 equals the stage about to
			// be played.
			param.Add("id", (stage + 1).ToString());

			// 스테이지점프여부 (0/1)
			param.Add("is_jump", (stage == 0 ? "0" : "1"));

			if(stage != 0)
			{
				int skipCoin = GameDirector.Instance.asset.GetSkipCoin();
				param.Add("ch_cash1", (-1 * skipCoin).ToString());
				param.Add("ch_rs1", skipCoin.ToString());
			}

			param.Add("game_cnt", GameDirector.Instance.asset.gameCount.ToString());
			param.Add("ball_set", EventLog.GetBallInfo(BallsManager.Instance.GetSelectedBallInfo()));
			param.Add("category", "normal");

			Sway.trackEvent("stage_beg", param);


			// stage_end start
			Dictionary<string, string> param2 = EventLog.GetDefaultParam();
			param2.Add("game_cnt", GameDirector.Instance.asset.gameCount.ToString());
			param2.Add("ball_set", EventLog.GetBallInfo(BallsManager.Instance.GetSelectedBallInfo()));
			param2.Add("category", "normal");

			Sway.trackTimedEventBegin("stage_end", param2, true);


			// stage_continue start
			Dictionary<string, string> param3 = EventLog.GetDefaultParam();
			param3.Add("game_cnt", GameDirector.Instance.asset.gameCount.ToString());
			param3.Add("ball_set", EventLog.GetBallInfo(BallsManager.Instance.GetSelectedBallInfo()));
			param3.Add("category", "normal");

			Sway.trackTimedEventBegin("stage_continue", param3, true);
		}
		#endregion track event
	}
	/// <summary>
	/// Resets the relay state; only "gameover" deletes the save. The timed stage_end event is
	/// closed with the result and coins earned.
	/// </summary>
	public void EndGame(string result)
	{
		countOfRelay = 0;
		IsEnableRelay = true;

		if(result=="gameover")
		{
			DeleteSavedGame();
		}

		// stage_end finish		
		{
			Dictionary<string, string> param = EventLog.GetDefaultParam();

			param.Add("id", this.stage.ToString());
			if (GameDirector.Instance.asset.IsNewRecord())
			{
				param.Add("first", "1");
			}
			param.Add("result", result);
			param.Add("category", "normal");

			param.Add("inc_coin", GameDirector.Instance.asset.stage_earned_coins.ToString());

			Sway.trackTimedEventEnd("stage_end", param);
		}

		if(GameDirector.Instance.asset.stage_earned_coins>0)
		{
			Dictionary<string, string> param = EventLog.GetDefaultParam();

			param.Add("reward_type", "item");
			param.Add("ch_cash1", GameDirector.Instance.asset.stage_earned_coins.ToString());
			param.Add("ch_rs6", GameDirector.Instance.asset.stage_earned_coins.ToString());

			Sway.trackEvent("reward_else", param);
		}
	}
	public void InitGame()
	{
		stage = 0;
		// Counts skill 2's bonus, which InstallSelectedBall then takes off and adds back for the
		// same ball.
		countOfBalls = 1 + (IsInstalledBallSkill(2) ? BALLSKILL_PLUS : 0);
		bShooting = false;
		bBallWaiting = false;

		RemoveAllBalls();
		RemoveAllBricks();

		// Random.Range with int arguments excludes the maximum, so the index stays within the
		// array.
		brickIdx = UnityEngine.Random.Range(0, BrickPrefabs.Length);
		int _pre = ballIdx;
		ballIdx = UnityEngine.Random.Range(0, BallPrefabs.Length);
		
		// The shooter is rebuilt only when a different ball prefab was picked.
		if(ballIdx != _pre)
			GameDirector.Instance.touchController.CreateShooter();		

		// With skill 2 kept: count 4, uninstall gives 1, install gives 4, and StartBalls goes down
		// 3 and up 3.
		InstallSelectedBall();
	}

	void OnGameEnd()
	{
		CloseItemBagTutorial();
		// isGoingNext stays true until the relay popup opens, which blocks input during the
		// grey-out delay.
		isGoingNext = true;
		GameDirector.Instance.PlaySound(clipGameEnd);
		StartCoroutine(_OnGameEnd());

		// Each game end replaces the previous ranking result with a fresh request.
		ranking = new RankingStats();
		ranking.ReportScoreAndGetRecord();
	}

	IEnumerator _OnGameEnd()
	{
		HideAlarm();	

		// Bricks turn grey for 1.5 seconds before the continue popup.
		ChangeBrickToGrey(true);
		yield return new WaitForSeconds(1.5f);

		GameObject dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasPopupGameRelay");
		UIPopupRelay popup = dlg.GetComponent<UIPopupRelay>();

		if(popup!=null)
		{
			popup.relaycount = countOfRelay;
			popup.Closed += OnGameRelayClosed;
		}

		isGoingNext = false;
	}

	void ChangeBrickToGrey(bool bGrey)
	{
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			GeneralBrick gb = obj.GetComponent<GeneralBrick>();
			if(gb!=null)
				gb.ChangeColorToGrey(bGrey);
		} 
	}

	/// <summary>
	/// A continue adds to the relay count and clears rows; a refusal opens the final game-over
	/// popup.
	/// </summary>
	void OnGameRelayClosed(object sender, System.EventArgs e)
	{
		UIPopupRelay.EventArgAutoClosed _ev = (UIPopupRelay.EventArgAutoClosed)e;
		if(_ev.isRelay)
		{
			countOfRelay++;
			GameRelay();
		}
		else
		{
			ShowGameEnd();
		}
	}

	void ShowGameEnd()
	{
		GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasPopupGameEnd");

		UIPopupEnd end = obj.GetComponent<UIPopupEnd>();
		end.Closed += OnGameEndClosed;
	}

	void OnGameEndClosed(object sender, System.EventArgs e)
	{
		// The save is deleted before StartGame, so the restart can't load the lost game.
		EndGame("gameover");
		StartGame();		
	}

	void GameRelay()
	{
		// bGameEnd is cleared first so saves resume during the continue.
		bGameEnd = false;
		isGameRelayEffect = true;
		// The self-assignment only re-raises BallCountChanged for the UI.
		countOfBalls = countOfBalls;   // recalculate with duplications items

		StartCoroutine(_GameRelay());
	}
	IEnumerator _GameRelay()
	{
		// change brick to original color
		ChangeBrickToGrey(false);

		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			// Continuing clears the bottom three rows (x is the row index).
			if(brick.x >= GameDirector.Instance.playgroundSetting.countOfRows - 3
				 && brick.x <= GameDirector.Instance.playgroundSetting.countOfRows - 1)
			{
				bricksToRemove.Add(obj);
			}
		}

		bItemUsing = true;					// Pause state changed

		// Units leave the dictionary before the save, so the saved game already excludes them, and
		// their later hits find nothing to remove in RemoveBrick.
		foreach(GameObject obj in bricksToRemove)
		{
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			bricks.Remove(brick.id);
		}

		SaveGame();
		// hit
		foreach(GameObject obj in bricksToRemove)
		{
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			brick.Hit(brick.duration);

			yield return new WaitForSeconds(0.25f);
		}

		CloseItemBagTutorial();  // tutorial control
		HideAlarm();

		bItemUsing = false;					// Pause state changed
		isGameRelayEffect = false;
		// If the clear emptied the board, the turn advances at once; otherwise the player shoots
		// again.
		if(isAllClear())
			CheckToGoNextStage();
	}
	#endregion

	#region character
	private GameObject character = null;
	private void ChangeCharacter(Vector2 ball_pos)
	{
		if(character != null)
		{
			Destroy(character);
		}

		// Any previous character is destroyed first, so only one is ever kept.
		character = CharacterManager.Instance.GetSelectCharGameObject();	
		CharacterManager.Instance.SetCharacterPositionFromBall(character, ball_pos);	
	}
	private void DrawCharacter(Vector2 ball_pos)
	{
		// Creates the character lazily on first use, then only repositions it.
		if(character == null)
		{
			character = CharacterManager.Instance.GetSelectCharGameObject();
		}

		CharacterManager.Instance.SetCharacterPositionFromBall(character, ball_pos);
	}
	private void TryInitMoveCharacter()
	{
		if(character!=null)
		{
			GeneralCharacter script = character.GetComponent<GeneralCharacter>();
			Debug.Log("TryInitMoveCharacter");
			script.TryInitMove();
		}
	}
	private void TryMoveCharacter()
	{
		// Called both at the end of a volley and on the first return; whichever happens later
		// satisfies both conditions and moves the character.
		if(bFirstBallReturned && !bShooting)
		{
			GeneralCharacter script = character.GetComponent<GeneralCharacter>();
			Debug.Log("TryMoveCharacter");
			script.TryMove(shootingPosition, GameDirector.Instance.touchController.guidePosStartFrom);
		}
	}

	/// <summary>
	/// Ends the turn early: it removes every ball, then advances without waiting for returns.
	/// </summary>
	public void GatherBallsAndGoNext()
	{
		GameDirector.Instance.stage.RemoveAllBalls();
		TryMoveCharacter();
		bFirstBallReturned = false;
		bBallWaiting = false;
		GameDirector.Instance.stage.GoNextStage();
	}
	#endregion

	#region ball planted 
	/// <summary>
	/// Balls in flight keyed by id; an empty dictionary is one of the two conditions for ending a
	/// turn.
	/// </summary>
	private Dictionary<int, GameObject> ballsShooted = new Dictionary<int, GameObject>();
	#endregion

	#region BrickCrashSole
	public List<AudioClip> soundBrickCrash = new List<AudioClip>();
	private int soundBrickCrashIdx = 0;
	private void InitBrickCrashSound()
	{
		soundBrickCrashIdx = 0;
	}
	/// <summary>
	/// Each crash in a turn gets the next clip, and the last one repeats; with three clips the
	/// order is 0, 1, 2, 2. The index resets every advance.
	/// </summary>
	public AudioClip GetBrickCrashSound()
	{
		int ret = soundBrickCrashIdx;

		if(soundBrickCrashIdx < soundBrickCrash.Count - 1)
		{
			soundBrickCrashIdx++;
		}

		return soundBrickCrash[ret];
	}
	#endregion

	#region Alarm
	private bool isAlarm = false;
	public Sprite AlarmSprite;
	public Sprite AlarmBottomSprite;
	private GameObject objAlarm;
	private bool isAlarmShowing = false;
	private float alarmDelta = 0;
	private int alarmStep = 0;
	/// <summary>
	/// Number of fade steps each way.
	/// </summary>
	private const int alarmStepBound = 5;
	private bool alarmStepDir = true;
	private void InitAlarm()
	{
		isAlarm = false;
	}
	/// <summary>
	/// Shows the alarm when any plain brick sits in the second-to-last row, one move before the
	/// game would end.
	/// </summary>
	private void CheckAlarm()
	{
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			if(brick.tag == "brick" && brick.x == GameDirector.Instance.playgroundSetting.countOfRows - 2 )
			{
				SetShowAlarm();
				return;
			}
		}
		HideAlarm();
	}
	private void SetShowAlarm()
	{
		if(AlarmSprite == null)
			return;

		// The overlay is built once and only toggled afterwards.
		if(objAlarm == null)
		{
			objAlarm = new GameObject();
			objAlarm.name = "objAlarmBg";
			SpriteRenderer sr = objAlarm.AddComponent<SpriteRenderer>();
			sr.sprite = AlarmSprite;
			Color _clr = Color.red;
			_clr.a = 0.5f;
			sr.color = _clr;
			sr.drawMode = SpriteDrawMode.Sliced;
			objAlarm.transform.position = GameDirector.Instance.playgroundSetting.boundFullArea.center;
			// Sliced drawing makes the sprite cover the whole play area.
			sr.size =  2.0f * GameDirector.Instance.playgroundSetting.boundFullArea.extents;

			for(int i = 0; i < GameDirector.Instance.playgroundSetting.countOfColumns; i++)
			{
				GameObject obj = new GameObject();
				obj.name = "objAlarmBottom" + i;
				obj.transform.SetParent(objAlarm.transform);

				// Adds one marker per column on the last row.
				Bounds bounds = GameDirector.Instance.playgroundSetting.getBoundsCell(GameDirector.Instance.playgroundSetting.countOfRows - 1, i);
				obj.transform.position = bounds.center;
				SpriteRenderer sr_b = obj.AddComponent<SpriteRenderer>();
				sr_b.sprite = AlarmBottomSprite;
				Color _clr_b = Color.red;
				_clr_b.a = 0.5f;
				sr_b.color = _clr_b;					
				obj.transform.localScale = 0.9f * new Vector3(1.0f, 0.866f, 1.0f);
			}
		}

		objAlarm.SetActive(true);
		isAlarmShowing = true;
	}

	/// <summary>
	/// Every 0.1 seconds the alpha becomes 0.5 + 0.5 × step / 5, and step walks up and down between
	/// 0 and 5; step 3 gives 0.8, and a full pulse takes about a second.
	/// </summary>
	void DrawAlarm()
	{
		if(isAlarmShowing)
		{
			if(objAlarm!=null)
			{
				alarmDelta += Time.deltaTime;
				if(alarmDelta >= 0.1f)
				{
					alarmDelta = 0;

					// main bg
					SpriteRenderer sr = objAlarm.GetComponent<SpriteRenderer>();
					Color _clr = sr.color;
					_clr.a = 0.5f + (0.5f * alarmStep / alarmStepBound);
					sr.color = _clr;

					// bottom
					SpriteRenderer[] srAlarmBottom = objAlarm.GetComponentsInChildren<SpriteRenderer>();
					foreach(SpriteRenderer bottom in srAlarmBottom)
					{
						Color _clr_b = bottom.color;	
						_clr_b.a = 0.5f + (0.5f * alarmStep / alarmStepBound);
						bottom.color = _clr_b;
					}

					if(alarmStepDir)        // fade in
					{
						alarmStep++;
						if(alarmStep >= alarmStepBound)
							alarmStepDir = false;
					}
					else
					{
						alarmStep--;
						if(alarmStep <= 0)
							alarmStepDir = true;
					}
				}
			}
		}	
	}

	public void CheckAndHideAlarm()
	{
		// Re-checks after 0.2 seconds, giving hits time to remove bricks first.
		StartCoroutine(_HideAlarm());
	}
	IEnumerator _HideAlarm()
	{
		yield return new WaitForSeconds(0.2f);
		CheckAlarm();
	}

	private void HideAlarm()
	{
		if(objAlarm != null)
		{
			// The object is kept and deactivated for reuse.
			objAlarm.SetActive(false);
		}

		isAlarmShowing = false;
	}
	#endregion

	#region Item Core method
	// Check Item Item should be having the common attribute : Check[ITEM_NAME]
	// Use Item should be having the common attribute : UseBagItem_[ITEM_NAME]
	// -----------------------------------------------
	// CheckBagRemove5
	public bool CheckBagRemove5()
	{
		// Usable while any plain brick remains.
		return !isBricksClear();
	}
	public void UseBagItem_Remove5()
	{
		Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_ITEM", 100.0, null);
		StartCoroutine(_UseBagItem_Remove5());
	}
	/// <summary>
	/// Picks up to five random plain bricks, then works like the other item effects: it blocks
	/// input, removes and saves, hits each in turn, and advances if the board becomes empty.
	/// </summary>
	private IEnumerator _UseBagItem_Remove5()
	{
		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			if(obj.tag == "brick")
				bricksToRemove.Add(obj);
		}
		while(bricksToRemove.Count > 5)
		{
			// The int overload of Random.Range excludes the maximum, so the index is always valid.
			bricksToRemove.RemoveAt((int)UnityEngine.Random.Range(0, bricksToRemove.Count)); 
		}

		bItemUsing = true;					// Pause state changed

		foreach(GameObject obj in bricksToRemove)
		{
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			bricks.Remove(brick.id);
		}

		SaveGame();
		// hit
		foreach(GameObject obj in bricksToRemove)
		{
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			brick.Hit(brick.duration);

			yield return new WaitForSeconds(0.25f);
		}

		bItemUsing = false;					// Pause state changed
		if(isAllClear())
			CheckToGoNextStage();
	}

	// CheckBagBallsX2
	public bool CheckBagBallsX2()
	{
		// Usable only once per turn, since the doubling ends when the turn does.
		return !isBallDouble;
	}
	public void UseBagItem_BallsX2()
	{
		if(!isBallDouble)
		{
			Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_ITEM", 100.0, null);
			isBallDouble = true;
			SaveGame();
		}
	}


	// CheckBagLineUp
	public bool CheckBagLineUp()
	{
		// Usable while anything, brick or item, is on the board.
		return !isAllClear();
	}
	public void UseBagItem_LineUp()
	{
		Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_ITEM", 100.0, null);
		StartCoroutine(_UseBagItem_LineUp());
	}
	private IEnumerator _UseBagItem_LineUp()
	{
		// remove bricks in the bottom (x=1)
		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			// Units at x 1 or less, the row where GenerateBricks places new units, are removed;
			// MoveUp still runs on every unit, removed ones included.
			if(brick.x <= 1)
			{
				bricksToRemove.Add(obj);
			}
			brick.MoveUp();
		}

		bItemUsing = true;					// Pause state changed		
		foreach(GameObject obj in bricksToRemove)
		{
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			bricks.Remove(brick.id);
		}
		SaveGame();
		// hit
		foreach(GameObject obj in bricksToRemove)
		{
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			brick.Hit(brick.duration);

			yield return new WaitForSeconds(0.25f);
		}

		HideAlarm();
		bItemUsing = false;					// Pause state changed
		if(isAllClear())
			CheckToGoNextStage();
	}

	// CheckBagAllClear
	public bool CheckBagAllClear()
	{
		// Usable while any plain brick remains.
		return !isBricksClear();
	}
	public void UseBagItem_AllClear()
	{
		Auth.ReportProgress("YOUR_ACHIEVEMENT_ID_ITEM", 100.0, null);
		StartCoroutine(_UseBagItem_AllClear());		
	}
	private IEnumerator _UseBagItem_AllClear()
	{
		// remove all bricks
		List<GameObject> bricksToRemove = new List<GameObject>();
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			// Only plain bricks are removed; items stay on the board, so the turn advances only if
			// none remain.
			if(obj.tag == "brick")
				bricksToRemove.Add(obj);
		}

		bItemUsing = true;					// Pause state changed
		foreach(GameObject obj in bricksToRemove)
		{
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			bricks.Remove(brick.id);
		}
		SaveGame();
		// hit
		foreach(GameObject obj in bricksToRemove)
		{
			GeneralBrick brick = obj.GetComponent<GeneralBrick>();
			brick.Hit(brick.duration);

			yield return new WaitForSeconds(0.25f);
		}
		bItemUsing = false;					// Pause state changed

		if(isAllClear())
			CheckToGoNextStage();
	}
	#endregion Item Core method

	#region InternalUtils
	/// <summary>
	/// Counts items too, whereas isBricksClear looks only at plain bricks.
	/// </summary>
	private bool isAllClear()
	{
		return bricks.Count == 0;
	}

	private bool isBricksClear()
	{
		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			if(kv.Value.tag == "brick")
				return false;
		}
		return true;
	}

	/// <summary>
	/// Rewards only when the prefab is assigned, no plain brick remains and no item effect is
	/// running, so item clears earn no coin.
	/// </summary>
	private void CheckAllClear()
	{
		if(AllClearPref==null)
			return;

		foreach(KeyValuePair<int, GameObject> kv in bricks)
		{
			GameObject obj = kv.Value;
			if(obj.tag == "brick")
				return;
		}
		if(!bItemUsing)
		{
			GameDirector.Instance.CreatePrefUntil(AllClearPref, new Vector2(0, 0), 2.0f);
			GameDirector.Instance.asset.EarnClearAllCoin();
		}
	}
	#endregion

	#region setting control
	public void setBalls(int balls)
	{
		// Goes through the setter, so the UI updates.
		countOfBalls = balls;
	}

	/// <summary>
	/// Both velocity setters recompute the speed from bVelocityMin without the speed-skill factor.
	/// </summary>
	public void setMinV(float v)
	{
		MinVelocityOfBalls = v;
		if(bVelocityMin)
			velocityOfBalls = MinVelocityOfBalls;
		else
			velocityOfBalls = MaxVelocityOfBalls;
	}
	public void setMaxV(float v)
	{
		MaxVelocityOfBalls = v;
		if(bVelocityMin)
			velocityOfBalls = MinVelocityOfBalls;
		else
			velocityOfBalls = MaxVelocityOfBalls;
	}
	/// <summary>
	/// Updates every ball tagged "ball" and rebuilds the shooter when the director and touch
	/// controller exist.
	/// </summary>
	public void setBallRadius(float val)
	{
		radiusOfBall = val;
		// set to ball		
		GameObject[] objs = GameObject.FindGameObjectsWithTag("ball");
		foreach(var obj in objs)
		{
			BallMovement script = obj.GetComponent<BallMovement>();
			script.radius = radiusOfBall;
		}

		if(GameDirector.Instance!=null && GameDirector.Instance.touchController != null)
		{
			GameDirector.Instance.touchController.CreateShooter();		
		}
	}
	public void setBrickRadius(float val)
	{
		radiusOfBrick = val;
		// set to brick		
		GameObject[] objs = GameObject.FindGameObjectsWithTag("brick");
		foreach(var obj in objs)
		{
			Brick script = obj.GetComponent<Brick>();
			// Applies the radius to each object tagged "brick" through Brick.
			script.SetRelativeRadiusToReal(radiusOfBrick);
		}
	}

	public void setShootInterval(float val)
	{
		interval = val;
	}

	/// <summary>
	/// Skips the asset mirror and StageChanged, unlike the stage property.
	/// </summary>
	public void setStage(int val)
	{
		_stage = val;
	}

	// prob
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
	#endregion	

	#region Skills
	/// <summary>
	/// Holds the current ball's skill id; 0 means none. Skills 3 to 8 act only through checks
	/// elsewhere in this class.
	/// </summary>
	private int installedBallSkill = 0;
	public bool IsInstalledBallSkill(int skillId) { return installedBallSkill == skillId; }
	private GameObject ballSelectedPref = null;

	public void InstallSelectedBall()
	{
		int id = GameDirector.Instance.asset.selectedBallId;
		GameObject pref = BallsManager.Instance.GetBallPrefById(id);
		BallsManager.BallInfo ballInfo = BallsManager.Instance.GetBallInfoById(id);
		if(pref!=null)
		{	
			// The prefab is placed at (100,100).
			pref.transform.position = new Vector2(100,100);

			// The previous selection's skill is undone before the new one is installed, so its
			// bonuses are not applied twice.
			if(ballSelectedPref != null)
			{
				BallMovement unboxing = ballSelectedPref.GetComponent<BallMovement>();
				if(unboxing != null)
				{
					UninstallBallSkill(unboxing.skillId);
				}
				Destroy(ballSelectedPref);
			}
			BallPrefabSolo = pref;
			ballSelectedPref = pref;	

			setBallRadius(ballInfo.size);

			InstallBallSkill(ballInfo.skillId);
		}
	}
	/// <summary>
	/// Only skills 1 and 2 change state immediately; every other id is just recorded.
	/// </summary>
	private void InstallBallSkill(int skillId)
	{
		installedBallSkill = skillId;
		switch(skillId)
		{
			case 1:
				InstallBallSkillSpeed();
				break;
			case 2:
				InstallBallSkillPlus();
				break;
			default:
				break;
		}
	}
	private void UninstallBallSkill(int skillId)
	{
		// The skill is cleared before undoing its effects.
		installedBallSkill = 0;
		switch(skillId)
		{
			case 1:
				UninstallBallSkillSpeed();
				break;
			case 2:
				UninstallBallSkillPlus();
				break;
			default:
				break;
		}
	}

	const float BALLSKILL_SPEED = 1.2f;
	/// <summary>
	/// Speed becomes 1.2 times the chosen base; for example, 14 gives 16.8.
	/// </summary>
	public void InstallBallSkillSpeed()
	{
		if(bVelocityMin)
			velocityOfBalls = MinVelocityOfBalls * BALLSKILL_SPEED;
		else
			velocityOfBalls = MaxVelocityOfBalls * BALLSKILL_SPEED;
	}
	private void UninstallBallSkillSpeed()
	{
		if(bVelocityMin)
			velocityOfBalls = MinVelocityOfBalls;
		else
			velocityOfBalls = MaxVelocityOfBalls;
	}

	const int BALLSKILL_PLUS = 3;
	private void InstallBallSkillPlus()
	{
		// While doubled, the bonus counts twice: 7 doubled to 14 becomes 20, and _ballsDoubled
		// becomes 10, so ending the doubling leaves 10.
		if(isBallDouble)
		{
			_ballsDoubled += BALLSKILL_PLUS;
			countOfBalls += (BALLSKILL_PLUS * 2);
		}
		else
		{			
			countOfBalls += BALLSKILL_PLUS;
		}

		// StartBalls also rises, so new games start with the bonus included.
		GameDirector.Instance.asset.StartBalls += BALLSKILL_PLUS;
	}
	private void UninstallBallSkillPlus()
	{
		// Mirrors InstallBallSkillPlus exactly, including the doubled case and StartBalls.
		if(isBallDouble)
		{
			_ballsDoubled -= BALLSKILL_PLUS;
			countOfBalls -= (BALLSKILL_PLUS * 2);
		}
		else
		{			
			countOfBalls -= BALLSKILL_PLUS;
		}

		GameDirector.Instance.asset.StartBalls -= BALLSKILL_PLUS;
	}

	#endregion
}
