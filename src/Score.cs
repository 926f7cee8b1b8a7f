using System;
using UnityEngine;

/// <summary>
/// Base for score objects; raises ScoreChanged for UI listeners and ObjectDestroyed so owners can
/// detach their own handlers.
/// </summary>
public class SessionScoreEvent : UnityEngine.Object {
    public event EventHandler ScoreChanged;
    public virtual void OnScoreChanged(EventArgs e) {
        if (ScoreChanged != null) {
            ScoreChanged(this, e);
        }
    }

    public event EventHandler ObjectDestroyed;
    public virtual void OnObjectDestroyed(EventArgs e) {
        if (ObjectDestroyed != null) {
            ObjectDestroyed(this, e);
        }
    }

    /// <summary>
    /// Order matters: ScoreChanged is cleared first so no score listener fires during teardown,
    /// then ObjectDestroyed is raised once and cleared.
    /// </summary>
    public void OnDestroy() {
        ScoreChanged = null;
        OnObjectDestroyed(EventArgs.Empty);
        ObjectDestroyed = null;
    }
}

/// <summary>
/// 이 클래스는 게임의 Score를 구현한 클래스입니다.
/// Score는 게임의 시작할때 시작하여, 게임이 끝나야 하는점수를 최종점수로 반영합니다.
/// 해당 클래스는 ISessionScore를 Base로 구현합니다.
/// 2. Score를 Formula로 계산하여 최종 점수를 계산하는 것은 이 클래스의 책임이 아닙니다.
/// 
/// 사전 조건
/// (1) 게임의 시작할때 초기화:InitScore.
/// (2) 게임의 라운드가 끝날때 점수반환.(RecordRound, RestoreRound).
/// (3) 게임시작, 게임의 최종점수 발생할때 초기화(StartSession, EndSession).
/// (4) 게임의 최종점수에 스코어를 더해주는 것은 스코어 계산함수에 반영되지 않으며 해당 클래스의 책임입니다.
/// </summary>
public class ScoreFor99Balls : SessionScoreEvent, ISessionScore {
    private enum State { DEFAULT, INIT, START, END }

    public static int SCORE_BRICK_DESTROYED = 10;
    public static int SCORE_ITEM_FIRSTHIT = 10;
    public static float SCORE_MULTIPLE_ALLCLEAR = 2.0f;
    public static int SCORE_BOUND = 4000;

    private int _initScore;
    private int _sessionScore;

    private State sessionState;
    private bool isInitialized;

    public ScoreFor99Balls() {
    }

    public void InitScore(int initScore) {
        sessionState = State.INIT;
        _initScore = initScore;
        _sessionScore = 0;
        // Guard keeps repeated InitScore calls from subscribing the same handlers more than once.
        if (!isInitialized) {
            isInitialized = true;
            GameDirector.Instance.asset.Score99BallsChanged += OnScoreChangedFromUserAsset;
            ObjectDestroyed += OnSessionScoreEventDestroy;
        }

        OnScoreChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Undoes both subscriptions made in InitScore when the base OnDestroy raises ObjectDestroyed.
    /// </summary>
    private void OnSessionScoreEventDestroy(object sender, EventArgs e) {
        if (isInitialized) {
            GameDirector.Instance.asset.Score99BallsChanged -= OnScoreChangedFromUserAsset;
        }
        ObjectDestroyed -= OnSessionScoreEventDestroy;
    }

    private void OnScoreChangedFromUserAsset(object sender, EventArgs e) {
        // Expects e to be a Score99BallsChangedArgs; _initScore follows the asset total.
        UserAssets.Score99BallsChangedArgs scoreArgs = e as UserAssets.Score99BallsChangedArgs;
        _initScore = scoreArgs.after;
        OnScoreChanged(e);
    }

    public void StartSession() {
        // Only allowed from INIT or END, so a session can restart after it ended; _initScore is
        // kept.
        if (sessionState != State.INIT && sessionState != State.END) {
            Debug.Log("Score isn't initialized or ended.");
            return;
        }
        sessionState = State.START;
        _sessionScore = 0;
    }

    public void RecordRound() {
    }

    public void RestoreRound() {
        // Was left empty, so undo kept the undone shot's points. 99balls plays one round per
        // session (RecordRound is empty), so the session's points are the undone round's.
        _sessionScore = 0;
        OnScoreChanged(EventArgs.Empty);
    }

    /// <summary>
    /// 게임이 끝난후호출되어, Score값을 입력받습니다.
    /// OnScoreChanged를 호출하여 Listener에게 Score Session이 변경되었음을 알립니다.
    /// </summary>
    /// <param name="score"></param>
    public void ReportScore(int score) {
        if (sessionState != State.START) {
            return;
        }
        _sessionScore += score;
        OnScoreChanged(EventArgs.Empty);
    }

    public void MultiplySessionScore(float multiple) {
        if (sessionState != State.START) {
            return;
        }
        // Truncates toward zero, for example 125 * 1.5 gives 187.
        _sessionScore = (int)(_sessionScore * multiple);
        OnScoreChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Score Session이 끝나 최종결과를 반영합니다. 
    /// OnScoreChanged를 호출하여 Listener에게 Score Session이 변경되었음을 알립니다.
    /// </summary>
    public void EndSession() {
        if (sessionState != State.START) {
            return;
        }
        sessionState = State.END;
        // The session score is added to the asset total first, so listeners see the END totals.
        GameDirector.Instance.asset.Score99Balls += _sessionScore;
        OnScoreChanged(EventArgs.Empty);
    }

    /// <summary>
    /// 구현상의  규칙으로는 PlayManager에서는 ScoreFor99Balls를 참조하게 하지 않고,
    /// ScoreFormula(를 CalcScore(score, *) 형식으로)로 통해 GetScore()를 반영하도록 한다.
    /// StartSession 이후에 ReportScore를 계속 호출하면, 누적되는 Score입니다.
    /// </summary>
    /// <returns></returns>
    public int GetSessionScore() {
        return _sessionScore;
    }

    public int GetStartScore() {
        // In END, _initScore is taken to already include this session. Example: start 1000,
        // session 250; GetScore gives 1250 both during and after the session, and GetStartScore
        // gives 1000 after END.
        return sessionState == State.END ? _initScore - _sessionScore : _initScore;
    }

    /// <summary>
    /// 구현상의  규칙으로는 PlayManager에서는 ScoreFor99Balls를 참조하게 하지 않고,
    /// ScoreFormula(를 CalcScore(score, *) 형식으로)로 통해 GetScore()를 반영하도록 한다.
    /// </summary>
    /// <returns>InitScore + GetSessionScore()</returns>
    public int GetScore() {
        return sessionState == State.END ? _initScore : _initScore + _sessionScore;
    }
}

/// <summary>
/// 이 클래스는 게임의 Score를 구현한 클래스입니다.
/// Score는 게임의 시작할때 시작하여, 게임이 끝나야 하는점수를 최종점수로 반영합니다.
/// 해당 클래스는 ISessionScore를 Base로 구현합니다.
/// 2. Score를 Formula로 계산하여 최종 점수를 계산하는 것은 이 클래스의 책임이 아닙니다.
/// 
/// 사전 조건
/// (1) 게임의 시작할때 초기화:InitScore.
/// (2) 게임의 라운드가 끝날때 점수반환.(RecordRound, RestoreRound).
/// (3) 게임시작, 게임의 최종점수 발생할때 초기화(StartSession, EndSession).
/// (4) 게임의 최종점수에 스코어를 더해주는 것은 스코어 계산함수에 반영되지 않으며 해당 클래스의 책임입니다.
/// </summary>
public class ScoreForImageMode : SessionScoreEvent, ISessionScore
{
    private enum State { DEFAULT, INIT, START, END }
    public static int SCORE_BRICK_DESTROYED = 10;
    public static int SCORE_ITEM_FIRSTHIT = 10;
    int _score;
    int _recordScore;
    int _scoreGoal = 1;

    State sessionState;

    public ScoreForImageMode()
    {

    }
    /// <summary>
    /// stageIndex is zero-based. Stages 1..30 need 50/60/70, stages 31..100 need 60/70/80, and
    /// every other index, negative ones included, needs 70/80/90. Any star value other than 1 or 2
    /// returns the 3-star bound.
    /// </summary>
    public static int GetBound(int stageIndex, int star)
    {
        int index = stageIndex + 1;
        int star1 = 50;
        int star2 = 60;
        int star3 = 70;
		if (index >= 1 && index < 31) {
			star1 = 50;
			star2 = 60;
			star3 = 70;
		} else if (index >= 31 && index < 101) {
			star1 = 60;
			star2 = 70;
			star3 = 80;
		} else {
			star1 = 70;
			star2 = 80;
			star3 = 90;
		}

        if (star == 1)
        {
            return star1;
        }
        else if (star == 2)
        {
            return star2;
        }
        else
        {
            return star3;
        }
    }

    public static bool IsEnableNext(int stageIndex, int score)
    {

        // True only when a next stage file exists and the score earned at least one star.
        return (stageIndex + 1 < ConvertImageToBrick.NUM_OF_FILES && GetStarFromScore(stageIndex, score) > 0);
    }

    public static bool IsEnableReward(int stageIndex, int score)
    {
        return GetStarFromScore(stageIndex, score) >= 3;
    }

    public static int GetStarFromScore(int stageIndex, int score)
    {
        if (score >= GetBound(stageIndex, 3))
        {
            return 3;
        }
        else if (score >= GetBound(stageIndex, 2))
        {
            return 2;
        }
        else if (score >= GetBound(stageIndex, 1))
        {
            return 1;
        }
        return 0;
    }

    public void InitScore(int initScore)
    {
        sessionState = State.INIT;
        _score = 0;
        _scoreGoal = initScore;
        _recordScore = 0;

        OnScoreChanged(EventArgs.Empty);
    }

    public void StartSession()
    {
        if (sessionState != State.INIT && sessionState != State.END)
        {
            Debug.Log("Score isn't initialized or ended.");
            return;
        }
        sessionState = State.START;
        _score = 0;
    }

    public void ReportScore(int score)
    {
        if (sessionState != State.START)
        {
            Debug.Log("Score Session isn't started.");
            return;
        }
        // Points go into the current round only; RecordRound commits them and RestoreRound
        // discards them.
        _recordScore += score;
        OnScoreChanged(EventArgs.Empty);
    }

    public void MultiplySessionScore(float multiple)
    {
        if (sessionState != State.START)
        {
            Debug.Log("Score Session isn't started.");
            return;
        }
        OnScoreChanged(EventArgs.Empty);
    }

    public void EndSession()
    {
        if (sessionState != State.START)
        {
            Debug.Log("Score Session isn't started.");
            return;
        }
        sessionState = State.END;
        OnScoreChanged(EventArgs.Empty);
    }

    public int GetSessionScore()
    {
        // Score as a percentage of the goal. Example: goal 400 and 260 points gives 65, which is 2
        // stars on stages 1..30. _scoreGoal starts at 1 so this is defined before InitScore.
        int sessionScore = (int)(100.0f * (_recordScore + _score) / _scoreGoal);
        return sessionScore;
    }

    public int GetStartScore()
    {
        return _scoreGoal;
    }

    public int GetScore()
    {
        return GetSessionScore();
    }

    public void RecordRound()
    {
        _score += _recordScore;
        _recordScore = 0;
    }
    public void RestoreRound()
    {
        _recordScore = 0;

        OnScoreChanged(EventArgs.Empty);
    }
    public void OnDestroy()
    {
        base.OnDestroy();
    }
}
/// <summary>
/// Versus score. Every report stays in _recordScore because RecordRound does nothing here, and only
/// InitScore clears it; StartSession does not.
/// </summary>
public class ScoreForPVP : SessionScoreEvent, ISessionScore
{
    private enum State { DEFAULT, INIT, START, END }

    public static int SCORE_BRICK_DESTROYED = 1;
    public static int SCORE_ITEM_FIRSTHIT;
    int _score;

    int _recordScore;

    int _scoreGoal = 1;

    State sessionState;

    public void InitScore(int initScore)
    {
        sessionState = State.INIT;
        _score = 0;
        _scoreGoal = initScore;
        _recordScore = 0;

        OnScoreChanged(EventArgs.Empty);
    }

    public void StartSession()
    {
        if (sessionState != State.INIT && sessionState != State.END)
        {
            Debug.Log("Score isn't initialized or ended.");
            return;
        }
        sessionState = State.START;
        _score = 0;
    }

    public void ReportScore(int score)
    {
        if (sessionState != State.START)
        {
            Debug.Log("Score Session isn't started.");
            return;
        }
        _recordScore += score;
        OnScoreChanged(EventArgs.Empty);
    }

    public void MultiplySessionScore(float multiple)
    {
        if (sessionState != State.START)
        {
            Debug.Log("Score Session isn't started.");
            return;
        }
        OnScoreChanged(EventArgs.Empty);
    }

    public void EndSession()
    {
        if (sessionState != State.START)
        {
            Debug.Log("Score Session isn't started.");
            return;
        }
        sessionState = State.END;
        OnScoreChanged(EventArgs.Empty);
    }

    public int GetSessionScore()
    {
        int sessionScore = _recordScore;
        return sessionScore;
    }

    public int GetStartScore()
    {
        return 0;
    }

    public int GetScore()
    {
        return GetSessionScore();
    }

    public void RecordRound()
    {
    }
    public void RestoreRound()
    {
    }
    public void OnDestroy()
    {
        base.OnDestroy();
    }
}

/// <summary>
/// 이 클래스는 게임의 Score를 구현한 클래스입니다.
/// Score는 게임의 시작할때 시작하여, 게임이 끝나야 하는점수를 최종점수로 반영합니다.
/// 해당 클래스는 ISessionScore를 Base로 구현합니다.
/// 2. Score를 Formula로 계산하여 최종 점수를 계산하는 것은 이 클래스의 책임이 아닙니다.
/// 
/// 사전 조건
/// (1) 게임의 시작할때 초기화:InitScore.
/// (2) 게임의 라운드가 끝날때 점수반환.(RecordRound, RestoreRound).
/// (3) 게임시작, 게임의 최종점수 발생할때 초기화(StartSession, EndSession).
/// (4) 게임의 최종점수에 스코어를 더해주는 것은 스코어 계산함수에 반영되지 않으며 해당 클래스의 책임입니다.
/// </summary>
public class ScoreForStageMode : SessionScoreEvent, ISessionScore
{
    private enum State { DEFAULT, INIT, START, END }

    public static int SCORE_BRICK_DESTROYED = 10;
    public static int SCORE_ITEM_FIRSTHIT;

    public static int SCORE_BRICK_COMBO = 10;
    public const float STAR2_BOUND = 0.1f;
    public const float STAR3_BOUND = 0.2f;

    /// <summary>
    /// Both backing fields are kept in [0, MAX_SCORE); the setters silently ignore anything outside
    /// that range and keep the old value.
    /// </summary>
    private const int MAX_SCORE = 1000000;
    int __score, __recordScore;
    int _scoreGoal = 1;

    State sessionState;

    private int _score
    {
        get
        {
            return __score;
        }
        set
        {
            if (value >= MAX_SCORE || value < 0)
            {
                return;
            }
            __score = value;
        }
    }
    private int _recordScore
    {
        get
        {
            return __recordScore;
        }
        set
        {
            if (value >= MAX_SCORE || value < 0)
            {
                return;
            }
            __recordScore = value;
        }
    }
    public ScoreForStageMode()
    {

    }
    public static int GetBound(int stageIndex, int star)
    {
        int index = stageIndex + 1;
		int star1 = 50;
        int star2 = 60;
        int star3 = 70;
        if (star == 1)
        {
            return star1;
        }
        else if (star == 2)
        {
            return star2;
        }
        else
        {
            return star3;
        }
    }

    public static bool IsEnableNext(int stageIndex, int score, int goalScore)
    {
        // Unlocking stops at stage index 299.
        return (stageIndex + 1 < 300 && GetStarFromScore(stageIndex, score, goalScore) > 0);
    }

    public static bool IsEnableReward(int stageIndex, int score)
    {
        return false;
    }

    /// <summary>
    /// Thresholds are fractions of the goal. With goal 5000, a score of 1000 or more gives 3 stars,
    /// 500 or more gives 2, and any positive score gives 1.
    /// </summary>
    public static int GetStarFromScore(int stageIndex, int score, int goalScore)
    {
        if (score >= goalScore * STAR3_BOUND)
        {
            return 3;
        }
        else if (score >= goalScore * STAR2_BOUND)
        {
            return 2;
        }
        else if (score > 0)
        {
            return 1;
        }

        return 0;
    }

    public void InitScore(int initScore)
    {
        sessionState = State.INIT;
        _score = 0;
        _scoreGoal = initScore;
        _recordScore = 0;

        OnScoreChanged(EventArgs.Empty);
    }

    public void StartSession()
    {
        if (sessionState != State.INIT && sessionState != State.END)
        {
            Debug.Log("Score isn't initialized or ended.");
            return;
        }
        sessionState = State.START;
        _score = 0;
    }

    public void ReportScore(int score)
    {
        if (sessionState != State.START)
        {
            Debug.Log("Score Session isn't started.");
            return;
        }
        _recordScore += score;
        OnScoreChanged(EventArgs.Empty);
    }

    public void MultiplySessionScore(float multiple)
    {
        if (sessionState != State.START)
        {
            Debug.Log("Score Session isn't started.");
            return;
        }
        OnScoreChanged(EventArgs.Empty);
    }

    public void EndSession()
    {
        if (sessionState != State.START)
        {
            Debug.Log("Score Session isn't started.");
            return;
        }
        sessionState = State.END;
        OnScoreChanged(EventArgs.Empty);
    }

    public int GetSessionScore()
    {
        int sessionScore = _recordScore;
        return sessionScore;
    }

    public int GetStartScore()
    {
        return _scoreGoal;
    }

    /// <summary>
    /// Committed plus pending points; GetEndScore returns the committed part only.
    /// </summary>
    public int GetScore()
    {
        return _score + _recordScore;
    }

    public int GetEndScore()
    {
        return _score;
    }

    public void RecordRound()
    {
        // If the sum reaches MAX_SCORE, _score keeps its old value while the pending points are
        // still cleared.
        _score += _recordScore;
        _recordScore = 0;
    }
    public void RestoreRound()
    {
        _recordScore = 0;

        OnScoreChanged(EventArgs.Empty);
    }
    /// <summary>
    /// combo 1 adds nothing. Example: score 10, comboScore 10 and combo 4 give 40.
    /// </summary>
    public int CalcScore(int score, int comboScore, int combo = 1)
    {
        return score + (combo - 1) * comboScore;
    }

    public void OnDestroy()
    {
        base.OnDestroy();
    }
}
