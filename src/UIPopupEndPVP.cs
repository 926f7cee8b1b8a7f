/*
 * Builds the end-of-round PVP result popup and routes the player's choice back through its close
 * event. Start runs once: it fills both players' names, scores, avatars, flags and balls, and
 * decides win, lose or draw from the die and clear flags and the points. It then records that
 * result and the win tally on the shared GameDirector pvpgame object. For a signed-in player it
 * also reports to, or waits on, the shared stagepvp ranking object and fills the ranking panel
 * once it loads. The rematch button and the opponent-left message box are toggled together through
 * UpdateRematchState.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using RaldaNo.Lang;
using RaldaNo.Network.Packet;
using RaldaNo.Util;

using RaldaNo;
using RaldaNo.SocialNetwork;
using System;

/// <summary>
/// UI popup end pvp.
/// </summary>
public class UIPopupEndPVP : UIDialogBase
{
    /// <summary>
    /// Starts with the localized win string and is overwritten with the decided result text and
    /// colour near the end of Start.
    /// </summary>
    public Text TextResult;
    public Text TextWins;

    /// <summary>
    /// 내 인포
    /// </summary>
    public Text InfoMe_Name;
    public Text InfoMe_Score;
    public Image InfoMe_Avatar;
    public Image InfoMe_Flag;
    public Image InfoMe_Ball;

    /// <summary>
    /// 상대방 인포
    /// </summary>
    public Text InfoOp_Name;
    public Text InfoOp_Score;
    public Image InfoOp_Avatar;
    public Image InfoOp_Flag;
    public Image InfoOp_Ball;

    public GameObject MsgBox;

    /// <summary>
    /// Points needed for an all-clear; a score at or above this counts as cleared even when the
    /// clear flag was not set.
    /// </summary>
    public int MaxScore;
    /// <summary>
    /// These four outcome flags are read once in Start, so they must be set before Start runs to
    /// affect the result.
    /// </summary>
    public bool isMeDie = false;
    public bool isOpponentDie = false;
    public bool isMeClear = false;
    public bool isOpponentClear = false;

    public Button BtnRematch;
    public GameObject RankingAuth;
    public GameObject RankingLoading;

    /// <summary>
    /// Close arguments that tell the listener whether the popup closed plainly or asked for a
    /// rematch.
    /// </summary>
    public class EventArgsClosedGameEndPVP : UIDialogBase.EventArgsClosed
    {
        public ACTIONS action;

        public EventArgsClosedGameEndPVP(
            ACTIONS pAction = ACTIONS.ACTION_NONE,
            bool pIsAuto = false
            ) : base(pIsAuto)
        {
            this.action = pAction;
        }

    }

    /// <summary>
    /// actions to notify GameDirector for PVP
    /// </summary>
    public enum ACTIONS
    {
        ACTION_NONE,
        ACTION_GAME_PVP_REMATCH,            
    }//enum ACTIONS

    /// <summary>
    /// Localizes static labels, then, when a PVP game exists, fills both info panels, decides the
    /// outcome, updates win counts and starts the ranking display.
    /// </summary>
    private void Start()
    {
        // Any exception here, such as a missing child object, is swallowed, so the labels after
        // the failing step keep their prefab text and the rest of Start still runs.
        try
        {
            var pvpMeText = this.transform.Find("InfoSelf/TextName").GetComponent<Text>();
            var rankTitle = this.transform.Find("RankingPanel/TextRankTitle").GetComponent<Text>();
            var rankBest = this.transform.Find("RankingPanel/RankAuth/TextBest").GetComponent<Text>();

            TextResult.text = MText.GetStr("mode_pvp_win");
            pvpMeText.text = MText.GetStr("mode_pvp_me");
            rankTitle.text = MText.GetStr("mode_pvp_ranking");
            rankBest.text = MText.GetStr("mode_pvp_wins");

            // Korean and Japanese shrink both ranking labels to 80 percent, truncated to an int,
            // so a font size of 30 becomes 24.
            if (MText.GetLangCode() == "kr")
            {
                rankTitle.fontSize = (int)(0.8f * rankTitle.fontSize);
                rankBest.fontSize = (int)(0.8f * rankBest.fontSize);
            }
            else if (MText.GetLangCode() == "jp")
            {
                rankTitle.fontSize = (int)(0.8f * rankTitle.fontSize);
                rankBest.fontSize = (int)(0.8f * rankBest.fontSize);
            }
        }
        catch (Exception)
        {
        }

        if (GameDirector.Instance.pvpgame != null)
        {
            PVPGameABB pvpgame = GameDirector.Instance.pvpgame;
            // Copies the session score into pvpgame so that the later comparison and the shared
            // game state use the same value.
            pvpgame.myPoint = GameDirector.Instance.stagepvp.GetSessionScore().GetScore();

            InfoMe_Name.text = "ME";
            if (isMeDie)
            {
                InfoMe_Score.text = "DIE";
            }
            else if (isMeClear || pvpgame.myPoint >= MaxScore)
            {
                // Setting the flag here lets the result chain below treat reaching MaxScore as an
                // all-clear; with MaxScore 100 and a score of 100, the player wins by allclear
                // unless the opponent also cleared.
                isMeClear = true;
                InfoMe_Score.text = MText.GetStr("mode_common_allclear");
            }
            else
            {
                InfoMe_Score.text = pvpgame.myPoint.ToString() + " / " + MaxScore;
            }
            // Avatar and flag sprites arrive through callbacks, and a failed load leaves the
            // prefab image in place.
            pvpgame.me.avatarLI.Set(delegate(Sprite sprite, bool isSuccess)
            {
                if (isSuccess)
                {
                    InfoMe_Avatar.sprite = sprite;
                }
            });
            pvpgame.me.flagLF.Set(delegate(Sprite flagsprite, bool isSuccess)
            {
                if (isSuccess == false)
                    return;
                InfoMe_Flag.sprite = flagsprite;
                // Keeps the x scale and multiplies the current y scale by the sprite's height over
                // width, so a 64 by 48 flag with y scale 1 ends at 0.75.
                InfoMe_Flag.transform.localScale = new Vector2(InfoMe_Flag.transform.localScale.x, InfoMe_Flag.transform.localScale.y * flagsprite.textureRect.height / flagsprite.textureRect.width);
            });

            string opName = pvpgame.opponent.DisplayName;
            // Names longer than seven characters are cut to seven and get an ellipsis, so
            // "LongPlayerName" shows as "LongPla...".
            if (opName.Length > 7)
            {
                opName = opName.Substring(0, 7) + "...";
            }
            InfoOp_Name.text = opName;
            if (isOpponentDie)
            {
                InfoOp_Score.text = "DIE";
            }
            else if (isOpponentClear || pvpgame.opponentPoint >= MaxScore)
            {
                isOpponentClear = true;
                InfoOp_Score.text = MText.GetStr("mode_common_allclear");
            }
            else
            {
                InfoOp_Score.text = pvpgame.opponentPoint.ToString() + " / " + MaxScore;
            }
            pvpgame.opponent.avatarLI.Set(delegate(Sprite sprite, bool isSuccess)
            {
                if (isSuccess)
                {
                    InfoOp_Avatar.sprite = sprite;
                }
            });
            pvpgame.opponent.flagLF.Set(delegate(Sprite flagsprite, bool isSuccess)
            {
                if (isSuccess == false)
                    return;
                InfoOp_Flag.sprite = flagsprite;
                InfoOp_Flag.transform.localScale = new Vector2(InfoOp_Flag.transform.localScale.x, InfoOp_Flag.transform.localScale.y * flagsprite.textureRect.height / flagsprite.textureRect.width);
            });

            var meBallInfo = BallsManager.Instance.GetSelectedBallInfo();
            if (meBallInfo != null)
            {
                InfoMe_Ball.sprite = meBallInfo.image;
            }

            // The opponent's ball is looked up by its id, and the default image stays if the
            // lookup returns null.
            var opBallInfo = BallsManager.Instance.GetBallInfoById(GameDirector.Instance.pvpgame.opponentBallId);
            if (opBallInfo != null)
            {
                InfoOp_Ball.sprite = opBallInfo.image;
            }

            // The message box is prepared with the opponent-lost text here but is shown only when
            // UpdateRematchState disables the rematch button.
            Text msgText = MsgBox.transform.Find("TextMessage").GetComponent<Text>();
            if (msgText != null)
            {
                msgText.text = MText.GetStr("multiplay_popup_opponentlost");
            }


            PVPLogger.GameResult result = PVPLogger.GameResult.win;
            PVPLogger.GameReason reason = PVPLogger.GameReason.timeout;
            // Order sets precedence: any death decides first, with both dead giving a draw, then
            // all-clears, then a plain points comparison counted as a timeout.
            if (isMeDie && isOpponentDie)
            {
                result = PVPLogger.GameResult.draw;
                reason = PVPLogger.GameReason.die;
            }
            else if (isMeDie)
            {
                result = PVPLogger.GameResult.lose;
                reason = PVPLogger.GameReason.die;
            }
            else if (isOpponentDie)
            {
                result = PVPLogger.GameResult.win;
                reason = PVPLogger.GameReason.die;
            }
            else if (isMeClear && isOpponentClear)
            {
                result = PVPLogger.GameResult.draw;
                reason = PVPLogger.GameReason.allclear;
            }
            else if (isMeClear)
            {
                result = PVPLogger.GameResult.win;
                reason = PVPLogger.GameReason.allclear;
            }
            else if (isOpponentClear)
            {
                result = PVPLogger.GameResult.lose;
                reason = PVPLogger.GameReason.allclear;
            }
            else if (pvpgame.myPoint > pvpgame.opponentPoint)
            {
                result = PVPLogger.GameResult.win;
                reason = PVPLogger.GameReason.timeout;
            }
            else if (pvpgame.myPoint == pvpgame.opponentPoint)
            {
                result = PVPLogger.GameResult.draw;
                reason = PVPLogger.GameReason.timeout;
            }
            else
            {
                result = PVPLogger.GameResult.lose;
                reason = PVPLogger.GameReason.timeout;
            }

            string resultText = "WIN";
            switch (result)
            {
                case PVPLogger.GameResult.win:
                    // Only wins and losses change the running tally; a draw leaves both counters
                    // unchanged.
                    GameDirector.Instance.pvpgame.myWins++;
                    TextResult.color = Color.yellow;
                    resultText = MText.GetStr("mode_pvp_win");
                    break;
                case PVPLogger.GameResult.lose:
                    GameDirector.Instance.pvpgame.opponentWins++;
                    TextResult.color = Color.red;
                    resultText = MText.GetStr("mode_pvp_lose");
                    break;
                case PVPLogger.GameResult.draw:
                    TextResult.color = Color.white;
                    resultText = MText.GetStr("mode_pvp_draw");
                    break;
            }
            TextResult.text = resultText;
            GameDirector.Instance.pvpgame.lastGameResult = result;
            GameDirector.Instance.pvpgame.lastGameReason = reason;

            // Shows the cumulative series score kept on pvpgame, for example "2 : 1".
            TextWins.text = GameDirector.Instance.pvpgame.myWins + " : " + GameDirector.Instance.pvpgame.opponentWins;

            // Only a win is passed on, because a win changes the stored win count and needs a
            // fresh ranking report.
            UpdateRankUI(result == PVPLogger.GameResult.win);
        }
    }

    /// <summary>
    /// close
    /// </summary>
    public override void OnClickClose()
    {
        // Closing with ACTION_NONE tells the listener that no rematch was requested.
        this.Close(new EventArgsClosedGameEndPVP(ACTIONS.ACTION_NONE));
        BtnRematch.interactable = false;
    }

    /// <summary>
    /// 리매치
    /// </summary>
    public void OnClickRematch(){
        this.Close(new EventArgsClosedGameEndPVP(ACTIONS.ACTION_GAME_PVP_REMATCH));
        BtnRematch.interactable = false;
    }

    /// <summary>
    /// opponent left
    /// </summary>
    public void SetOpponentLeft(bool bLeft)
    {
        // A departed opponent disables rematch and brings up the message box.
        UpdateRematchState(!bLeft);
    }

    /// <summary>
    /// The transition mode is switched with the interactable state, and the message box is shown
    /// exactly when rematch is unavailable.
    /// </summary>
    public void UpdateRematchState(bool bEnable)
    {
        BtnRematch.interactable = bEnable;
        if (BtnRematch.interactable)
        {
            BtnRematch.transition = Selectable.Transition.SpriteSwap;
            MsgBox.SetActive(false);
        }
        else
        {
            BtnRematch.transition = Selectable.Transition.ColorTint;
            MsgBox.SetActive(true);
        }
    }

    /// <summary>
    /// Updates rank UI
    /// </summary>
    private void UpdateRankUI(bool bWin)
    {
        // Unauthenticated players get the ranking panel hidden and no ranking requests.
        if (RaldaNo.Auth.Auth.IsAuthenticated())
        {
            RankingAuth.SetActive(true);
            if (bWin)
            {
                // A win increments the stored PVP win count before the new report is sent.
                GameDirector.Instance.asset.pvp_wins++;

                // Shows the previous ranking straight away when it is loaded, before the ranking
                // object is replaced and a new report is started whose load event refreshes the
                // panel again.
                if (GameDirector.Instance.stagepvp.ranking.isLoaded)
                {
                    UpdateRankAuth();
                }
                GameDirector.Instance.stagepvp.ranking = new GameStagepvp.RankingStats();
                GameDirector.Instance.stagepvp.ranking.RankingLoaded += GameDirector_Instance_stagepvp_ranking_RankingLoaded;
                GameDirector.Instance.stagepvp.ranking.ReportScoreAndGetRecord();
            }
            else
            {
                // Without a win, a loaded ranking is shown at once, a load in progress is awaited,
                // and otherwise a report is started; both waiting cases show the loading
                // indicator.
                if (GameDirector.Instance.stagepvp.ranking.isLoaded)
                {
                    GameDirector_Instance_stagepvp_ranking_RankingLoaded(this, System.EventArgs.Empty);
                }
                else if (GameDirector.Instance.stagepvp.ranking.isLoading)
                {
                    RankingLoading.SetActive(true);
                    GameDirector.Instance.stagepvp.ranking.RankingLoaded += GameDirector_Instance_stagepvp_ranking_RankingLoaded;
                }
                else
                {
                    RankingLoading.SetActive(true);
                    GameDirector.Instance.stagepvp.ranking.RankingLoaded += GameDirector_Instance_stagepvp_ranking_RankingLoaded;
                    GameDirector.Instance.stagepvp.ranking.ReportScoreAndGetRecord();
                }
            }
        }
        else
        {
            RankingAuth.SetActive(false);
        }
    }

    /// <summary>
    /// Ranking load handler; it hides the loading indicator and redraws the ranking panel.
    /// </summary>
    void GameDirector_Instance_stagepvp_ranking_RankingLoaded(object sender, System.EventArgs e)
    {
        // The check against null also catches a destroyed Unity object, so a late load event does
        // nothing once the popup is gone.
        if (RankingLoading == null)
        {
            return;
        }

        RankingLoading.SetActive(false);

        UpdateRankAuth();
    }

    /// <summary>
    /// Guards ShiteRankText so that its 250 unit move is applied at most once per popup.
    /// </summary>
    bool bShift = false;
    /// <summary>
    /// rank 앞부분 툭 튀어나옴 수정
    /// </summary>
    void ShiteRankText()
    {
        // Moves the rank text right and centres it so that it sits well while the gap indicator is
        // hidden.
        if (!bShift)
        {
            var t = RankingAuth.transform.Find("TextMyRanking").GetComponent<Text>();
            t.transform.localPosition += new Vector3(250, 0, 0);
            t.alignment = TextAnchor.MiddleCenter;
            bShift = true;
        }
    }


    /// <summary>
    /// 랭킹 인증 메뉴 업데이트
    /// </summary>
    private void UpdateRankAuth()
    {
        // Editor and Windows player builds leave the ranking panel unchanged.
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return;
        }

        GameStagepvp.RankingStats ranking = GameDirector.Instance.stagepvp.ranking;
        if (ranking == null)
        {
            return;
        }

        var textMyRanking = RankingAuth.transform.Find("TextMyRanking").GetComponent<Text>();
        var rankingGapObject = RankingAuth.transform.Find("RankingGap").gameObject;
        var textRankPost = RankingAuth.transform.Find("RankingGap/TextRankPost").GetComponent<Text>();
        var imageGap = RankingAuth.transform.Find("RankingGap/ImageGap").GetComponent<Image>();
        var textBestScore = RankingAuth.transform.Find("TextBestScore").GetComponent<Text>();

        // With no recorded entry the panel shows the no-data text, hides the gap and returns
        // before anything is saved.
        if (!ranking.isRecorded)
        {
            textMyRanking.text = "NO DATA";
            rankingGapObject.SetActive(false);
            ShiteRankText();
            return;
        }

        // The gap is computed against the previous weekly rank before the new rank is saved below,
        // and a rank of 0 is shown as no data.
        int rank_gap = GameDirector.Instance.asset.GetRankGapPrevWeeklyPVP(ranking.ranking);
        if (ranking.ranking != 0)
            textMyRanking.text = ranking.ranking.ToString();
        else
            textMyRanking.text = "NO DATA"; // 데이터가 없는 상태 메세지

        // Only the magnitude is printed, so a gap of -3 shows "3)" and the arrow carries the sign.
        textRankPost.text = Mathf.Abs(rank_gap).ToString() + ")";
        textBestScore.text = ranking.bestScore.ToString();

        rankingGapObject.SetActive(true);

        // A zero gap hides the indicator and recentres the rank text; a positive gap shows a green
        // upright arrow and a negative gap a red arrow rotated by 180 degrees.
        if (rank_gap == 0)
        {
            rankingGapObject.SetActive(false);
            ShiteRankText();
        }
        else
        {
            if (rank_gap > 0)
            {
                imageGap.color = Color.green;
                imageGap.transform.localRotation = Quaternion.identity;
            }
            else
            {
                imageGap.color = Color.red;
                // The rotation is set outright, so repeated calls leave the arrow upside down.
                imageGap.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
            }
        }

        // Runs whenever a recorded ranking is shown, including when the gap is zero.
        GameDirector.Instance.asset.SaveRankPVP(ranking.ranking);
    }

    private void OnDestroy()
    {
        // Removes this popup's handler from the current ranking object so that a later load event
        // is not sent to it after it is destroyed.
        if (GameDirector.Instance.stagepvp != null && GameDirector.Instance.stagepvp.ranking != null)
        {
            GameDirector.Instance.stagepvp.ranking.RankingLoaded -= GameDirector_Instance_stagepvp_ranking_RankingLoaded;
        }
    }



}
