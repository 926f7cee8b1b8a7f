/*
 * Holds the event names and parameter keys for the event log, and builds string-to-string
 * parameter sets from live game state. GetDefaultParam takes a snapshot of the player's assets.
 * GetBallInfo and GetBrickState turn one ball, or the current board, into JSON text assembled by
 * hand. All three helpers are static and read shared state through GameDirector.Instance, so that
 * instance and its asset, stage and playground objects must exist before any of them is called.
 * The Start and Update methods are empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventLog : MonoBehaviour {

	/// <summary>
	/// Sent under the "ver" key in every parameter set that GetDefaultParam builds.
	/// </summary>
	public const string ATT_VAL_VERSION = "1.7";

	/// <summary>
	/// Event names. Each constant is the string a caller passes as the event identifier.
	/// </summary>
	public const string EVENTLOG_APPSTART = "app_start";            // 게임시작
	public const string EVENTLOG_LOGIN = "login";                   // 로그인 정보
	public const string EVENTLOG_LOGINFAIL = "login_fail";          // 로그인 정보
	public const string EVENTLOG_REWARD_AD = "reward_ad";           // 광고시청 보상
	public const string EVENTLOG_CANCEL_AD = "cancel_ad";           // 광고시청 취소
	public const string EVENTLOG_REWARD_ELSE = "reward_else";     // 기타 이벤트?
	public const string EVENTLOG_REVIEW_STAR = "review_star";       // 리뷰(평가)
	public const string EVENTLOG_USE_SKILL = "use_skill";           // 옵션사용
	public const string EVENTLOG_STAGE_BEGIN = "stage_beg";         // 스테이지 시작
	public const string EVENTLOG_STAGE_CONTINUE = "stage_continue";
	public const string EVENTLOG_STAGE_END = "stage_end";           // 스테이지 종료
	public const string EVENTLOG_IAP = "iap";                       // IAP
	public const string EVENTLOG_FRAUD_IAP = "fraud_iap";           // Garbage IAP
	public const string EVENTLOG_GACHABALL = "gacha_ball";          // 가차볼
	public const string EVENTLOG_BUTTONCLICK = "button_click";      // 버튼 클릭
	public const string EVENTLOG_SCREEN_IMPRESSION = "screen_imp";
	public const string EVENTLOG_REQ_INTERSTITIAL_ADS = "req_interstitial";
	public const string EVENTLOG_STAGESTAR = "stage_star"; // 스테이지 클리어 후 별갯수

	/// <summary>
	/// Attribute keys. Two keys that share a string cannot both go into one Dictionary, because Add
	/// throws on a duplicate key.
	/// </summary>
	public const string ATT_NAME_VERSION = "ver";
	public const string ATT_NAME_USERID = "user_id";
	public const string ATT_NAME_LV = "lv";
	public const string ATT_NAME_EXP = "exp";
	public const string ATT_NAME_CASH1 = "cash1";
	/// <summary>
	/// rs1 to rs8 carry the running coin totals, one key for each source of coins.
	/// </summary>
	public const string ATT_NAME_CoinConsumed = "rs1";
	public const string ATT_NAME_CoinFromGame = "rs2";
	public const string ATT_NAME_CoinFromGift = "rs3";
	public const string ATT_NAME_CoinFromAds = "rs4";
	public const string ATT_NAME_CoinFromStore = "rs5";
	public const string ATT_NAME_CoinFromD7 = "rs6";
	public const string ATT_NAME_CoinFromBrickAds = "rs7";
	public const string ATT_NAME_CoinFromAdmin = "rs8";
	public const string ATT_NAME_CLR1 = "clr1";      // 현재 스테이지
	public const string ATT_NAME_POSTBACK = "postback";
	public const string ATT_NAME_ADINFO = "ad_info";  // 광고수신자 정보
	public const string ATT_NAME_SKILL_TYPE = "skill_type";      // 스킬 번호
	public const string ATT_NAME_ID = "id";     // guid
	public const string ATT_NAME_REWARD_TYPE = "reward_type";  // 보상 종류(커피/하트/메달)
	public const string ATT_NAME_BALLCNT = "ball_cnt";          // 시작볼
	public const string ATT_NAME_BRICKSTATE = "brick_stats";    // 배치되어있는 브릭 상태
	public const string ATT_NAME_BRICKSTATE_SUM = "brick_sum";    // 배치되어있는 브릭 상태
	public const string ATT_NAME_BRICKSTATE_CNT = "brick_cnt";    // 배치되어있는 브릭 상태
	public const string ATT_NAME_BRICKSTATE_SUM_B2 = "brick_sum_b2";    // 배치되어있는 브릭 상태
	public const string ATT_NAME_BRICKSTATE_CNT_B2 = "brick_cnt_b2";    // 배치되어있는 브릭 상태
	public const string ATT_NAME_STAGE_EARN_COINS = "inc_coin";
	public const string ATT_NAME_GAMECOUNT = "game_cnt";       // 몇판째 실행?
	public const string ATT_NAME_BALLSET = "ball_set";        // 선택된 볼번호
	public const string ATT_NAME_BALLGET = "ball_get";
	public const string ATT_NAME_BUTTONNAME = "button_name";
	public const string ATT_NAME_FROM_IN = "from_in";
	public const string ATT_NAME_POINT = "point";
	public const string ATT_NAME_RESULT = "result";
	public const string ATT_NAME_NAME = "name";             // 열린 팝업 정보
	public const string ATT_NAME_FIRST = "first";
	public const string ATT_NAME_CATEGORY = "category";
	public const string ATT_NAME_CATEGORY_SUB = "category_sub";
	public const string ATT_NAME_SCORE = "score";    // 점수
	public const string ATT_NAME_CHSCORE = "ch_score";    // 점수
	public const string ATT_NAME_STARS_TOTAL = "stars_gain"; // 획득한 별개수, 스테이지 클리어시
	/// <summary>
	/// ATT_NAME_STARS_REMAIN and ATT_NAME_STARS_GET are both "stars", so one parameter set can hold
	/// only one of them.
	/// </summary>
	public const string ATT_NAME_STARS_REMAIN = "stars";      // 남은 별개수
	public const string ATT_NAME_STARS_GET = "stars";      // 얻은 별개수
	public const string ATT_NAME_CHSTARS = "ch_stars";      // 변화량
	public const string ATT_NAME_CHCASH1 = "ch_cash1";      // 변화량
	public const string ATT_NAME_CHSCORE1 = "ch_score1";      // 변화량
	/// <summary>
	/// The ch_ keys mirror the total keys above and carry the change in each value rather than its
	/// total.
	/// </summary>
	public const string ATT_NAME_CHCoinConsumed = "ch_rs1";      // 변화량
	public const string ATT_NAME_CHCoinFromGame = "ch_rs2";
	public const string ATT_NAME_CHCoinFromGift = "ch_rs3";
	public const string ATT_NAME_CHCoinFromAds = "ch_rs4";
	public const string ATT_NAME_CHCoinFromStore = "ch_rs5";
	public const string ATT_NAME_CHCoinFromETC = "ch_rs6";
	public const string ATT_NAME_CHCoinFromBrickAds = "ch_rs7";
	public const string ATT_NAME_CHCoinFromAdmin = "ch_rs8";
	public const string ATT_NAME_CHHeartItem = "ch_rs9";      // 하트조각
	public const string ATT_NAME_BALLID = "ball_id";
	public const string ATT_NAME_BALLNAME = "ball_name";
	public const string ATT_NAME_BALLGRADE = "ball_grade";

	public const string ATT_NAME_IAP_TRANSID = "trans_id";
	public const string ATT_NAME_IAP_PRODUCT = "product";
	public const string ATT_NAME_IAP_REVENUE = "revenue";
	public const string ATT_NAME_IAP_ATTEMPTFROM = "attempt_from";
	public const string ATT_NAME_IAP_PRICE = "price";

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Returns a new dictionary on every call, so a caller can add its own event keys. A key that
	/// is already present must be set through the indexer, because Add would throw.
	/// </summary>
	public static Dictionary<string, string> GetDefaultParam()
	{
		// The asset is read with no null check, so GameDirector.Instance and its asset must
		// already be set.
		UserAssets asset = GameDirector.Instance.asset;
		Dictionary<string, string> ret = new Dictionary<string, string>();
		ret.Add(ATT_NAME_VERSION, ATT_VAL_VERSION);
		ret.Add(ATT_NAME_USERID, asset.UserId);
		// lv, exp and clr1 all take asset.MaxStage, so the three always carry the same value.
		ret.Add(ATT_NAME_LV, asset.MaxStage.ToString());
		ret.Add(ATT_NAME_EXP, asset.MaxStage.ToString());
		ret.Add(ATT_NAME_CASH1, asset.CoinRemained.ToString());
		ret.Add(ATT_NAME_CoinConsumed, asset.CoinConsumed.ToString());
		ret.Add(ATT_NAME_CoinFromGame, asset.CoinFromGame.ToString());
		ret.Add(ATT_NAME_CoinFromGift, asset.CoinFromGift.ToString());
		ret.Add(ATT_NAME_CoinFromAds, asset.CoinFromAds.ToString());
		ret.Add(ATT_NAME_CoinFromStore, asset.CoinFromStore.ToString());
		// The rs6 key is filled from CoinFromETC.
		ret.Add(ATT_NAME_CoinFromD7, asset.CoinFromETC.ToString());
		ret.Add(ATT_NAME_CoinFromBrickAds, asset.CoinFromBrickAds.ToString());
		ret.Add(ATT_NAME_CoinFromAdmin, asset.CoinFromAdmin.ToString());
		ret.Add(ATT_NAME_CLR1, asset.MaxStage.ToString());
		return ret;
	}

	/// <summary>
	/// Wraps one ball in a one-element JSON array. For example, id 3, name Fire and grade 2 give
	/// [{"ball_id":"3","ball_name":"Fire","ball_grade":"2"}]. Every value is written as a quoted
	/// string, whatever its type.
	/// </summary>
	public static string GetBallInfo(BallsManager.BallInfo info)
	{
		string attrData = string.Format("\"{0}\":\"{1}\",\"{2}\":\"{3}\",\"{4}\":\"{5}\"", ATT_NAME_BALLID, info.id, ATT_NAME_BALLNAME, info.name, ATT_NAME_BALLGRADE, info.grade);
		attrData = "[{" + attrData + "}]";
		return attrData;
	}

	/// <summary>
	/// Returns five entries: the JSON list of every placed object, then the count and summed
	/// duration of bricks on the whole board and of bricks in the last three rows.
	/// </summary>
	public static Dictionary<string, string> GetBrickState()
	{
		Dictionary<string, string> ret = new Dictionary<string, string>();
		string s = "[]";

		int sum = 0, cnt = 0, sum2 = 0, cnt2 = 0;

		Dictionary<int, GameObject> brickandobstacleandBoommariDic;

		// Picks the board by the GameMode string. Any mode other than classic, pvp or stage falls
		// through to stage99balls.
		if (GameDirector.Instance.GameMode == "classic")
		{
			brickandobstacleandBoommariDic = GameDirector.Instance.stage.GetBrickState();
		}
		else if (GameDirector.Instance.GameMode == "pvp")
		{
			brickandobstacleandBoommariDic = GameDirector.Instance.stagepvp.GetBrickState();
		}
		else if (GameDirector.Instance.GameMode == "stage")
		{
			brickandobstacleandBoommariDic = GameDirector.Instance.stagestage.GetBrickState();
		}
		else
		{
			brickandobstacleandBoommariDic = GameDirector.Instance.stage99balls.GetBrickState();
		}

		List<string> lst = new List<string>();

		foreach (KeyValuePair<int, GameObject> element in brickandobstacleandBoommariDic)
		{
			// Assumes every object in the board dictionary carries a GeneralBrick component.
			GeneralBrick brickScript = element.Value.GetComponent<GeneralBrick>();
			// type is "brick" only when the tag is exactly "brick" and "item" otherwise, while
			// item always repeats the raw tag.
			string attrData = string.Format("\"x\":\"{0}\",\"y\":\"{1}\",\"duration\":\"{2}\",\"type\":\"{3}\",\"item\":\"{4}\"", brickScript.x, brickScript.y, brickScript.duration, brickScript.tag == "brick" ? "brick" : "item", brickScript.tag);
			lst.Add("{" + attrData + "}");

			// Only objects tagged "brick" count toward cnt and sum. Items are listed in the JSON
			// but are not counted.
			if (brickScript.tag.Equals("brick"))
			{
				cnt++;
				sum += brickScript.duration;

				// Counts bricks whose x is within three of countOfRows. With countOfRows 10,
				// bricks at x 7, 8 and 9 add to cnt2 and sum2, but a brick at x 6 does not.
				if (brickScript.x >= GameDirector.Instance.playgroundSetting.countOfRows - 3)
				{
					cnt2++;
					sum2 += brickScript.duration;
				}
			}
		}

		// An empty board joins to "[]", which is the same value s started with.
		s = "[" + string.Join(",", lst.ToArray()) + "]";

		// The keys are distinct, so these Add calls cannot collide within this new dictionary.
		ret.Add(ATT_NAME_BRICKSTATE, s);
		ret.Add(ATT_NAME_BRICKSTATE_CNT, cnt.ToString());
		ret.Add(ATT_NAME_BRICKSTATE_SUM, sum.ToString());
		ret.Add(ATT_NAME_BRICKSTATE_CNT_B2, cnt2.ToString());
		ret.Add(ATT_NAME_BRICKSTATE_SUM_B2, sum2.ToString());

		return ret;
	}
}
