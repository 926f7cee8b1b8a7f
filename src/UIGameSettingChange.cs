/*
 * Provides handlers for a debug settings panel that edits player data directly. In "stage" mode,
 * Update refreshes four skill counters from the current stage each frame. Each button handler
 * first checks that GameDirector's asset exists. It then changes the score, coins, owned balls,
 * hearts, unlocked stages or stars. The heart handlers check the asset but act on the HeartLive
 * singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using RaldaNo.Customize.Heart;
using UnityEngine.UI;

public class UIGameSettingChange : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		// Outside "stage" mode the counters are not refreshed and keep their last text; in stage
		// mode the four child lookups repeat on every frame.
		if( GameDirector.Instance.GameMode == "stage" ){

			transform.Find("Panel_ProbabilityItem/Text_skillBallRemove_count").GetComponent<Text>().text = GameDirector.Instance.stagestage.SkillBallRemoveCount.ToString();
			transform.Find("Panel_ProbabilityItem/Text_skillBallDouble_count").GetComponent<Text>().text = GameDirector.Instance.stagestage.SkillBallDoubleCount.ToString();
			transform.Find("Panel_ProbabilityItem/Text_skillLineUp_count").GetComponent<Text>().text = GameDirector.Instance.stagestage.SkillLineUpCount.ToString();
			transform.Find("Panel_ProbabilityItem/Text_skillAllClear_count").GetComponent<Text>().text = GameDirector.Instance.stagestage.SkillAllClearCount.ToString();

		}
	}

	public void OnClickButton_GETSCORECOIN(){

		if( GameDirector.Instance.asset != null ){

			// Each click adds a fixed 1000 to the score.
			GameDirector.Instance.asset.Score99Balls += 1000;

		}
	}

	public void OnClickButton_ADMINCOIN(){
		
		if( GameDirector.Instance.asset != null ){
			
			GameDirector.Instance.asset.AdminCoin(100);

		}
	}

	public void OnClickButton_ADMINCOINSET0(){
		
		if( GameDirector.Instance.asset != null ){
			
			GameDirector.Instance.asset.AdminCoinSet0();

		}
	}

	public void OnClickButton_ADMINGETBALLALL(){

		if( GameDirector.Instance.asset != null ){

			List<BallsManager.BallInfo> balls = BallsManager.Instance.GetBalls();

			// Every ball that BallsManager lists is passed to AddBallId in turn.
			foreach( BallsManager.BallInfo ball in balls ){

				GameDirector.Instance.asset.AddBallId(ball.id);

			}

		}
	}

	public void OnClickButton_ADMINGETHEART(){

		if( GameDirector.Instance.asset != null ){

			HeartLive.GetInstance().Fill(5);

		}
	}

	public void OnClickButton_ADMINHEARTZERO(){

		if( GameDirector.Instance.asset != null ){

			// The remaining count is negated, e.g. 3 remaining becomes Fill(-3).
			HeartLive.GetInstance().Fill(HeartLive.GetInstance().GetRemain() * -1);

		}
	}

	public void OnClickButton_ADMINOPENALLSTAGE(){

		if( GameDirector.Instance.asset != null ){

			int index = 299;

			GameDirector.Instance.asset.SetStageStar(0, 0);
			// The fixed index from above is written as the highest unlocked stage after
			// SetStageStar(0, 0).
			GameDirector.Instance.asset.StageMaxStageIndex = index;

		}
	}

	public void OnClickButton_ADMINSTARRESET(){
		
		if( GameDirector.Instance.asset != null ){
			
			// The current RemainStar value is consumed in full before RewardedStarMax is reset to
			// 0.
			GameDirector.Instance.asset.ConsumeRewardStar(GameDirector.Instance.asset.RemainStar);

			GameDirector.Instance.asset.RewardedStarMax = 0;

		}
	}

	public void OnClickButton_ADMINGETSTAR(){
		
		if( GameDirector.Instance.asset != null ){
			
			// Each click passes 15 to SaveRewardStar.
			GameDirector.Instance.asset.SaveRewardStar(15);

		}
	}
}
