/*
 * Builds, once at startup, a fixed catalogue of 46 ball definitions and serves it to the rest of
 * the game through the static Instance. OnRuntimeMethodLoad runs before the first scene loads and
 * creates the manager when none exists. It then calls Initilize, which has FillBallInfo fill the
 * id-indexed balls array and copies every entry into a dictionary keyed by id and a list in id
 * order. Lookups, the sorted list and the GameObject factory read those collections. Questions
 * about selection, ownership and new balls are passed on to GameDirector.Instance.asset.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using RaldaNo.Lang;

public class BallsManager : MonoBehaviour
{
	/// <summary>
	/// Set to true at the start of Initilize, before FillBallInfo fills the catalogue; nothing in
	/// this class sets it back to false.
	/// </summary>
	public bool isInitilized;

	/// <summary>
	/// The private constructor stops other code from using new; instances come from AddComponent,
	/// as in OnRuntimeMethodLoad, or from an object already in a scene.
	/// </summary>
	private BallsManager() { }

	/// <summary>
	/// Assigned in OnRuntimeMethodLoad, whether the manager was found or newly created.
	/// </summary>
	public static BallsManager Instance { get; private set; }
	/// <summary>
	/// FillBallInfo stores each definition at the index equal to its id, so balls[i].id == i for i
	/// from 0 to 45.
	/// </summary>
	private BallInfo[] balls;
	/// <summary>
	/// Holds the same definitions in id order; GetBalls sorts a copy and leaves this list
	/// unchanged.
	/// </summary>
	private List<BallInfo> ordered_balls_info = new List<BallInfo>();
	/// <summary>
	/// Sets the array size and the bound of the copy loop in Initilize, so it has to equal the
	/// number of definition blocks in FillBallInfo.
	/// </summary>
	int ball_total = 46;

	/// <summary>
	/// Keyed by the loop index in Initilize, which equals the ball id.
	/// </summary>
	private Dictionary<int, BallInfo> balls_info = new Dictionary<int, BallInfo>();

	/// <summary>
	/// Unity calls this static method once at startup, before the first scene is loaded, so the
	/// manager exists without being placed in any scene.
	/// </summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void OnRuntimeMethodLoad()
	{
		BallsManager ballsManager = GameObject.FindObjectOfType<BallsManager>();
		// Only a newly created manager is initialised here; an instance found by FindObjectOfType
		// is used as it is, without a call to Initilize.
		if (ballsManager == null)
		{
			ballsManager = new GameObject("BallsManager").AddComponent<BallsManager>();
			ballsManager.Initilize();
		}
		// Keeps the manager's GameObject alive across scene loads so Instance keeps pointing at a
		// live object.
		DontDestroyOnLoad(ballsManager);
		BallsManager.Instance = ballsManager;
	}
	public void Initilize()
	{
		// Clearing both collections first lets Initilize run again: Dictionary.Add would otherwise
		// throw on an id already present, and the list would collect duplicates.
		balls_info.Clear();
		ordered_balls_info.Clear();
		isInitilized = true;
		// Must run before the loop, which reads the array FillBallInfo allocates and fills.
		FillBallInfo();

		for( int i = 0; i <ball_total; i++)
		{
			balls_info.Add(i, balls[i]);
			ordered_balls_info.Add(balls[i]);
		}
	}
	/// <summary>
	/// Builds a new GameObject on every call from one definition: a sprite, a circle collider sized
	/// by info.size, and a BallMovement set up from the skill and the render ratio.
	/// </summary>
	GameObject CreateBallPrefab(BallInfo info)
	{
		GameObject prefab = new GameObject();
		// Names the object from the uppercased display name and the id; ball 9 with display name X
		// becomes ballPref_X_9.
		prefab.name = string.Format( "ballPref_{0}_{1}", info.name, info.id );
		// The "ball" tag has to be defined in the project's tag list, because Unity throws when an
		// unknown tag is assigned.
		prefab.tag = "ball";
		var spriteRen = prefab.AddComponent<SpriteRenderer>();
		spriteRen.sprite = info.image;
		// Sorting order 1 draws the ball above sprites left at the default order 0 in the same
		// sorting layer.
		spriteRen.sortingOrder = 1;
		var circleCol = prefab.AddComponent<CircleCollider2D>();
		// The collider radius is the catalogue size in local units, e.g. 0.25 for the basketball
		// (id 3) and 1.0 for id 40.
		circleCol.radius = info.size;
		var movement = prefab.AddComponent<BallMovement>();
		// Only SKILL_POWER (ball 26) gets damage 2; every other ball, including those with no
		// skill, deals 1.
		movement.damage = info.skillId == BallInfo.SKILL_POWER ? 2 : 1;
		// Copied from the value FillBallInfo derives as size * 2.2, e.g. 0.15 * 2.2 = 0.33 for a
		// standard ball.
		movement.relativeRenderRatio = info.relativeRenderRatio;
		movement.skillId = info.skillId;
		return prefab;
	}
	/// <summary>
	/// Returns null for an id with no entry, because TryGetValue leaves the out value at its
	/// default.
	/// </summary>
	public BallInfo GetBallInfoById( int id )
	{
		BallInfo ret = null;
		balls_info.TryGetValue(id, out ret);
		return ret;
	}
	/// <summary>
	/// Returns null for an unknown id; otherwise returns a fresh GameObject from CreateBallPrefab,
	/// so two calls with the same id give two separate objects.
	/// </summary>
	public GameObject GetBallPrefById( int id )
	{
		GameObject ret = null;
		BallInfo info = null;
		balls_info.TryGetValue(id, out info);
		if( info != null )
		{
			ret = CreateBallPrefab(info);
		}
		return ret;
	}
	/// <summary>
	/// Unlike GetSelectedBallInfo this has no guard, so GameDirector.Instance and its asset must
	/// already be set.
	/// </summary>
	public bool CheckNewballs()
	{
		return GameDirector.Instance.asset.isNewBall;
	}
	static System.Func<BallsManager.BallInfo, int> kp;
	/// <summary>
	/// Returns a new list sorted by order, highest first. Balls 0 to 30 have orders 31 down to 1
	/// and balls 31 to 45 have -1 down to -15, so the result runs from id 0 to id 45. The list
	/// itself is new, but its BallInfo objects are the shared catalogue entries.
	/// </summary>
	public List<BallInfo> GetBalls()
	{

		return ordered_balls_info.OrderByDescending(o=> o.order).ToList();
	}
	/// <summary>
	/// Falls back to ball 0 straight from the array when the director or its asset is missing,
	/// which needs Initilize to have filled balls. Otherwise it looks up the selected id and
	/// returns null if that id is unknown.
	/// </summary>
	public BallInfo GetSelectedBallInfo()
	{
		if( GameDirector.Instance == null || GameDirector.Instance.asset == null)
		{
			return balls[0];
		}
		return GetBallInfoById( GameDirector.Instance.asset.selectedBallId );
	}
	/// <summary>
	/// Ownership is decided by GameDirector's asset; the same non-null precondition as
	/// CheckNewballs applies.
	/// </summary>
	public bool CheckOwnedBall( int id ){
		return GameDirector.Instance.asset.IsOwnedBall(id);
	}
	void OnDestroy()
	{
	}

	/// <summary>
	/// Plain data for one ball; FillBallInfo creates one instance per id, and every other method
	/// shares those instances. The string constants are the grade values, the SKILL_ constants are
	/// skillId values and the WAY_ constants are getWay values.
	/// </summary>
	public class BallInfo
	{
		public int id;
		public int order;
		public string name;
		public string description;
		public string grade;
		/// <summary>
		/// Defaults to 0, which is WAY_GACHA_BALL; ball 18 is the only entry set to WAY_FB_LIKE.
		/// </summary>
		public int getWay;
		/// <summary>
		/// Defaults to 0, which matches no SKILL_ constant; balls that never set it have no skill
		/// and an empty skill string.
		/// </summary>
		public int skillId;
		public string skill;
		public float size;
		/// <summary>
		/// FillBallInfo replaces this default for every catalogue entry with size * 2.2.
		/// </summary>
		public float relativeRenderRatio = 0.35f;
		public Sprite image;
		public const string DEFAULT = "default";
		public const string NORMAL = "normal";
		public const string UNIQUE = "unique";
		public const string EPIC = "epic";
		public const string LEGENDARY = "legendary";
		public const int SKILL_SPEED = 1;
		public const int SKILL_PLUS = 2;
		public const int SKILL_POWER = 3;
		public const int SKILL_ITM_COIN = 4;
		public const int SKILL_ITM_HOLE = 5;
		public const int SKILL_ITM_BOUNCE = 6;
		public const int SKILL_ITM_DOUBLE = 7;
		public const int SKILL_ITM_CROSS = 8;
		public const int WAY_GACHA_BALL = 0;
		public const int WAY_FB_LIKE = 1;
	}
	/// <summary>
	/// Builds the whole catalogue. Each brace block creates one definition from literals, localized
	/// text from MText.GetStr and a sprite from Resources.Load, then stores it at balls[info.id]. A
	/// duplicate id overwrites a slot, and an id of 46 or more throws. A skipped id leaves a null
	/// slot that makes the final loop throw.
	/// </summary>
	void FillBallInfo()
	{
		MText.LoadStringMap("");
		// Allocated fresh on each call, so running Initilize again replaces every definition
		// object.
		balls = new BallInfo[ball_total];
		{	// 0
			var info = new BallInfo();
			info.id = 0;
			info.order = 31;
			info.name = MText.GetStr("ball_name_simple");
			info.description = "";
			info.grade = BallInfo.DEFAULT;
			info.skill = "";
			info.size = 0.15f;
			// Sprite file numbers are not ids: this ball uses ball_0 and ball 1 uses ball_3. Ids
			// 0, 19 and 29 share ball_0 and differ only in size.
			info.image = Resources.Load<Sprite>("balls/ball_0");
			balls[info.id] = info;
		}
		{	// 1
			var info = new BallInfo();
			info.id = 1;
			info.order = 30;
			info.name = MText.GetStr("ball_name_ring");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_3");
			balls[info.id] = info;
		}
		{	// 2
			var info = new BallInfo();
			info.id = 2;
			info.order = 29;
			info.name = MText.GetStr("ball_name_apple");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_4");
			balls[info.id] = info;
		}
		{	// 3
			var info = new BallInfo();
			info.id = 3;
			info.order = 28;
			info.name = MText.GetStr("ball_name_basketball");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.25f;
			info.image = Resources.Load<Sprite>("balls/ball_14");
			balls[info.id] = info;
		}
		{	// 4
			var info = new BallInfo();
			info.id = 4;
			info.order = 27;
			info.name = MText.GetStr("ball_name_billiard");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.13f;
			info.image = Resources.Load<Sprite>("balls/ball_15");
			balls[info.id] = info;
		}
		{	// 5
			var info = new BallInfo();
			info.id = 5;
			info.order = 26;
			info.name = MText.GetStr("ball_name_blackhole");
			info.description = "";
			info.grade = BallInfo.EPIC;
			// Balls with a skill set skillId and take their skill text from a localized key.
			info.skillId = BallInfo.SKILL_ITM_HOLE;
			info.skill = MText.GetStr("ball_des_hole");
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_22");
			balls[info.id] = info;
		}
		{	// 6
			var info = new BallInfo();
			info.id = 6;
			info.order = 25;
			info.name = MText.GetStr("ball_name_bounce");
			info.description = "";
			info.grade = BallInfo.LEGENDARY;
			info.skillId = BallInfo.SKILL_ITM_BOUNCE;
			info.skill = MText.GetStr("ball_des_bounce");
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_19");
			balls[info.id] = info;
		}
		{	// 7
			var info = new BallInfo();
			info.id = 7;
			info.order = 24;
			info.name = MText.GetStr("ball_name_bowling");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.22f;
			info.image = Resources.Load<Sprite>("balls/ball_21");
			balls[info.id] = info;
		}
		{	// 8
			var info = new BallInfo();
			info.id = 8;
			info.order = 23;
			info.name = MText.GetStr("ball_name_globe");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.3f;
			info.image = Resources.Load<Sprite>("balls/ball_24");
			balls[info.id] = info;
		}
		{	// 9
			var info = new BallInfo();
			info.id = 9;
			info.order = 22;
			info.name = MText.GetStr("ball_name_golf");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.13f;
			info.image = Resources.Load<Sprite>("balls/ball_13");
			balls[info.id] = info;
		}
		{	// 10
			var info = new BallInfo();
			info.id = 10;
			info.order = 21;
			info.name = MText.GetStr("ball_name_hamburger");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.18f;
			info.image = Resources.Load<Sprite>("balls/ball_28");
			balls[info.id] = info;
		}
		{	// 11
			var info = new BallInfo();
			info.id = 11;
			info.order = 20;
			info.name = MText.GetStr("ball_name_coin");
			info.description = "";
			info.grade = BallInfo.EPIC;
			info.skillId = BallInfo.SKILL_ITM_COIN;
			info.skill = MText.GetStr("ball_des_coin");
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_12");
			balls[info.id] = info;
		}
		{	// 12
			var info = new BallInfo();
			info.id = 12;
			info.order = 19;
			info.name = MText.GetStr("ball_name_laser");
			info.description = "";
			info.grade = BallInfo.LEGENDARY;
			info.skillId = BallInfo.SKILL_ITM_CROSS;
			info.skill = MText.GetStr("ball_des_cross");
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_18");
			balls[info.id] = info;
		}
		{	// 13
			var info = new BallInfo();
			info.id = 13;
			info.order = 18;
			info.name = MText.GetStr("ball_name_kiwi");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_7");
			balls[info.id] = info;
		}
		{	// 14
			var info = new BallInfo();
			info.id = 14;
			info.order = 17;
			info.name = MText.GetStr("ball_name_lemon");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.17f;
			info.image = Resources.Load<Sprite>("balls/ball_2");
			balls[info.id] = info;
		}
		{	// 15
			var info = new BallInfo();
			info.id = 15;
			info.order = 16;
			info.name = MText.GetStr("ball_name_orange");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.2f;
			info.image = Resources.Load<Sprite>("balls/ball_5");
			balls[info.id] = info;
		}
		{	// 16
			var info = new BallInfo();
			info.id = 16;
			info.order = 15;
			info.name = MText.GetStr("ball_name_pizza");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.25f;
			info.image = Resources.Load<Sprite>("balls/ball_9");
			balls[info.id] = info;
		}
		{	// 17
			var info = new BallInfo();
			info.id = 17;
			info.order = 14;
			info.name = MText.GetStr("ball_name_pumpkin");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.17f;
			info.image = Resources.Load<Sprite>("balls/ball_10");
			balls[info.id] = info;
		}
		{	// 18
			var info = new BallInfo();
			info.id = 18;
			info.order = 13;
			info.name = MText.GetStr("ball_name_lighting");
			info.description = "";
			info.grade = BallInfo.UNIQUE;
			info.skillId = BallInfo.SKILL_SPEED;
			info.skill = MText.GetStr("ball_des_lightening");
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_17");
			info.getWay = BallInfo.WAY_FB_LIKE;
			balls[info.id] = info;
		}
		{	// 19
			var info = new BallInfo();
			info.id = 19;
			info.order = 12;
			info.name = MText.GetStr("ball_name_nano");
			info.description = "";
			info.grade = BallInfo.LEGENDARY;
			info.skill = "";
			info.size = 0.05f;
			info.image = Resources.Load<Sprite>("balls/ball_0");
			balls[info.id] = info;
		}
		{	// 20
			var info = new BallInfo();
			info.id = 20;
			info.order = 11;
			info.name = MText.GetStr("ball_name_baseball");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.18f;
			info.image = Resources.Load<Sprite>("balls/ball_23");
			balls[info.id] = info;
		}
		{	// 21
			var info = new BallInfo();
			info.id = 21;
			info.order = 10;
			info.name = MText.GetStr("ball_name_soccer");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.22f;
			info.image = Resources.Load<Sprite>("balls/ball_25");
			balls[info.id] = info;
		}
		{	// 22
			var info = new BallInfo();
			info.id = 22;
			info.order = 9;
			info.name = MText.GetStr("ball_name_strawberry");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.17f;
			info.image = Resources.Load<Sprite>("balls/ball_1");
			balls[info.id] = info;
		}
		{	// 23
			var info = new BallInfo();
			info.id = 23;
			info.order = 8;
			info.name = MText.GetStr("ball_name_tennis");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.14f;
			info.image = Resources.Load<Sprite>("balls/ball_26");
			balls[info.id] = info;
		}
		{	// 24
			var info = new BallInfo();
			info.id = 24;
			info.order = 7;
			info.name = MText.GetStr("ball_name_tomato");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_8");
			balls[info.id] = info;
		}
		{	// 25
			var info = new BallInfo();
			info.id = 25;
			info.order = 6;
			info.name = MText.GetStr("ball_name_plus");
			info.description = "";
			info.grade = BallInfo.EPIC;
			info.skillId = BallInfo.SKILL_PLUS;
			info.skill = MText.GetStr("ball_des_plus");
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_11");
			balls[info.id] = info;
		}
		{	// 26
			var info = new BallInfo();
			info.id = 26;
			info.order = 5;
			info.name = MText.GetStr("ball_name_power");
			info.description = "";
			info.grade = BallInfo.LEGENDARY;
			// The one SKILL_POWER entry, which CreateBallPrefab turns into damage 2.
			info.skillId = BallInfo.SKILL_POWER;
			info.skill = MText.GetStr("ball_des_power");
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_27");
			balls[info.id] = info;
		}
		{	// 27
			var info = new BallInfo();
			info.id = 27;
			info.order = 4;
			info.name = MText.GetStr("ball_name_volleyball");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.25f;
			info.image = Resources.Load<Sprite>("balls/ball_20");
			balls[info.id] = info;
		}
		{	// 28
			var info = new BallInfo();
			info.id = 28;
			info.order = 3;
			info.name = MText.GetStr("ball_name_waffle");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.19f;
			info.image = Resources.Load<Sprite>("balls/ball_6");
			balls[info.id] = info;
		}
		{	// 29
			var info = new BallInfo();
			info.id = 29;
			info.order = 2;
			info.name = MText.GetStr("ball_name_small");
			info.description = "";
			info.grade = BallInfo.EPIC;
			info.skill = "";
			info.size = 0.1f;
			info.image = Resources.Load<Sprite>("balls/ball_0");
			balls[info.id] = info;

		}
		{	// 30
			var info = new BallInfo();
			info.id = 30;
			info.order = 1;
			info.name = MText.GetStr("ball_name_triple");
			info.description = "";
			info.grade = BallInfo.LEGENDARY;
			info.skillId = BallInfo.SKILL_ITM_DOUBLE;
			info.skill = MText.GetStr("ball_des_double"); 
			info.size = 0.15f;
			info.image = Resources.Load<Sprite>("balls/ball_16");
			balls[info.id] = info;
		}
		{	// my star
			var info = new BallInfo();
			info.id = 31;
			// Ids 31 to 45 have negative orders, -1 down to -15, which place them after every ball
			// with orders 31 to 1 in GetBalls.
			info.order = -1;
			info.name = MText.GetStr("ball_name_bear");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.35f;
			info.image = Resources.Load<Sprite>("balls/ball_29");
			balls[info.id] = info;
		}
		{	// my star
			var info = new BallInfo();
			info.id = 32;
			info.order = -2;
			info.name = MText.GetStr("ball_name_cat");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.22f;
			info.image = Resources.Load<Sprite>("balls/ball_30");
			balls[info.id] = info;
		}
		{	// my star
			var info = new BallInfo();
			info.id = 33;
			info.order = -3;
			info.name = MText.GetStr("ball_name_chick");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.22f;
			info.image = Resources.Load<Sprite>("balls/ball_31");
			balls[info.id] = info;
		}
		{	// my star
			var info = new BallInfo();
			info.id = 34;
			info.order = -4;
			info.name = MText.GetStr("ball_name_dog");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.27f;
			info.image = Resources.Load<Sprite>("balls/ball_32");
			balls[info.id] = info;
		}
		{	// my star
			var info = new BallInfo();
			info.id = 35;
			info.order = -5;
			info.name = MText.GetStr("ball_name_monkey");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.22f;
			info.image = Resources.Load<Sprite>("balls/ball_33");
			balls[info.id] = info;
		}
		{	// my star
			var info = new BallInfo();
			info.id = 36;
			info.order = -6;
			info.name = MText.GetStr("ball_name_panda");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.35f;
			info.image = Resources.Load<Sprite>("balls/ball_34");
			balls[info.id] = info;
		}
		{	// my star
			var info = new BallInfo();
			info.id = 37;
			info.order = -7;
			info.name = MText.GetStr("ball_name_pig");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.3f;
			info.image = Resources.Load<Sprite>("balls/ball_35");
			balls[info.id] = info;
		}
		{	// my star
			var info = new BallInfo();
			info.id = 38;
			info.order = -8;
			info.name = MText.GetStr("ball_name_rat");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.22f;
			info.image = Resources.Load<Sprite>("balls/ball_36");
			balls[info.id] = info;
		}
		{	// my star
			var info = new BallInfo();
			info.id = 39;
			info.order = -9;
			info.name = MText.GetStr("ball_name_seal");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.25f;
			info.image = Resources.Load<Sprite>("balls/ball_37");
			balls[info.id] = info;
		}
		{	// jupiter
			var info = new BallInfo();
			info.id = 40;
			info.order = -10;
			info.name = MText.GetStr("ball_name_jupiter");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			// The largest size in the catalogue: collider radius 1.0 and render ratio 1.0 * 2.2 =
			// 2.2.
			info.size = 1.0f;
			info.image = Resources.Load<Sprite>("balls/ball_38");
			balls[info.id] = info;
		}
		{	// saturn
			var info = new BallInfo();
			info.id = 41;
			info.order = -11;
			info.name = MText.GetStr("ball_name_saturn");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.6f;
			info.image = Resources.Load<Sprite>("balls/ball_39");
			balls[info.id] = info;
		}
		{	// uranus
			var info = new BallInfo();
			info.id = 42;
			info.order = -12;
			info.name = MText.GetStr("ball_name_uranus");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.5f;
			info.image = Resources.Load<Sprite>("balls/ball_40");
			balls[info.id] = info;
		}
		{	// neptune
			var info = new BallInfo();
			info.id = 43;
			info.order = -13;
			info.name = MText.GetStr("ball_name_neptune");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.4f;
			info.image = Resources.Load<Sprite>("balls/ball_41");
			balls[info.id] = info;
		}
		{	// venus
			var info = new BallInfo();
			info.id = 44;
			info.order = -14;
			info.name = MText.GetStr("ball_name_venus");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.3f;
			info.image = Resources.Load<Sprite>("balls/ball_42");
			balls[info.id] = info;
		}
		{	// mars
			var info = new BallInfo();
			info.id = 45;
			info.order = -15;
			info.name = MText.GetStr("ball_name_mars");
			info.description = "";
			info.grade = BallInfo.NORMAL;
			info.skill = "";
			info.size = 0.2f;
			info.image = Resources.Load<Sprite>("balls/ball_43");
			balls[info.id] = info;
		}
		// Runs after every slot is filled. It uppercases each display name and derives
		// relativeRenderRatio from size, e.g. 0.15 gives 0.33 and 0.05 (id 19) gives 0.11. A null
		// slot, or a null name from MText.GetStr, would throw here.
		foreach (var info in balls)
		{
			info.name = info.name.ToUpper();
			info.relativeRenderRatio = info.size * 2.2f;
		}
	}
}
