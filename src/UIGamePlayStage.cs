/*
 * Drives the stage-mode in-game HUD by listening to events from GameDirector.Instance and its
 * stagestage, asset and dialogs objects, then refreshing texts, buttons, stars and a score slider
 * when they fire. Score changes are not shown at once: OnScoreChanged sets a new target, Update
 * advances a counter each frame through UpdateScoreEffect, and that counter is drawn by
 * UpdateScore. Update also runs CheckSpeedUp roughly once a second, which spends paid speed-up
 * time or drops the balls back to low speed. UpdateSettings places the playground sprites and
 * buttons in world space from the playground bounds and the screen aspect, caching each element's
 * first scale in _baseScales. Handlers are attached in Awake and Start and all of them are
 * detached in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UIGamePlayStage : MonoBehaviour
{
  /// <summary>
  /// Shows the brick count as "x" plus a formatted number; set by UpdateTargetBrick, which skips it
  /// when unassigned.
  /// </summary>
  public Text MissionBrick;
  /// <summary>
  /// Receives the formatted score in UpdateScore; unlike MissionBrick it has no null check there.
  /// </summary>
  public Text MissionScore;
  /// <summary>
  /// Each star Image takes its sprite from a child Image named "inactive" or "active", so those
  /// children must exist under every star.
  /// </summary>
  public Image Star1;
  public Image Star2;
  public Image Star3;
  /// <summary>
  /// Spawned at a star's position when that star is earned; if unassigned the star flag is still
  /// set but the sprite is never switched to active.
  /// </summary>
  public GameObject StarEffectPref;

  /// <summary>
  /// Set once the effect for that star has been started, so each rank-up spawns one effect;
  /// UpdateScore clears the flag when the rank falls below the star again.
  /// </summary>
  private bool Star1Effect = false;
  private bool Star2Effect = false;
  private bool Star3Effect = false;

  /// <summary>
  /// Found by child name in Awake and Start; later methods use them without null checks, so the
  /// named children must be present.
  /// </summary>
  private Transform _TextMissionBrick, _TextStage, _TextCoin, _TextBalls, _TextMissionTitle;
  private Transform _ButtonBag, _ButtonSpeed, _ButtonSkipNext, _ButtonUndo, _ButtonPause;
  /// <summary>
  /// Text colour for the ball count in normal play; _doubleColor, halfway between red and yellow,
  /// replaces it while stagestage.isBallDouble is set.
  /// </summary>
  private Color _normalColor = new Color (102f / 256, 65f / 256, 39f / 256);
  private Color _doubleColor = Color.Lerp(Color.red, Color.yellow, 0.5f);

  /// <summary>
  /// The offset values are fractions of the top or bottom area's width, counted from its left edge,
  /// read by UpdateSettings. Example: a bottom area from x = -3 to x = 3 with offsetBottom1 = 0.75
  /// places the speed button at -3 + 6 * 0.75 = 1.5.
  /// </summary>
  public float offsetTop0 = 0.125f;
  public float offsetTop1 = 0.08f;
  public float offsetTop2 = 0.18f;
  public float offsetTop3 = 0.125f;
  public float offsetTop4 = 0.4f;
  public float offsetTop5 = 0.4f;
  public float offsetTop6 = 0.4f;
  public float offsetTop7 = 0.72f;
  public float offsetTop8 = 0.723f;
  public float offsetTop9 = 0.94f;
  public float offsetTopY1 = 0.04f;
  public float offsetTopY2 = 0.037f;
  public float offsetTopY3 = -0.02f;
  public float offsetTopY5 = 0.04f;
  public float offsetTopY6 = -0.015f;
  public float offsetBottom0 = 0.11f;
  public float offsetBottom1 = 0.75f;
  public float offsetBottom2 = 0.9f;
  /// <summary>
  /// offsetBottom3 and offsetBottomY0 are not fractions but world-unit shifts added to the bottom
  /// area's centre for the ball count text.
  /// </summary>
  public float offsetBottom3 = -0.01f;
  public float offsetBottomY0 = 0.01f;
  public float offsetBottom4 = 0.26f;
  
  /// <summary>
  /// Starts above the one-second threshold, so the first Update already runs CheckSpeedUp.
  /// </summary>
  private float accumulativeTime = 2.0f;
  //
  // Score Effect
  //
  private int CurrentEffectScore;
  /// <summary>
  /// TargetEffectScore is the last score read from the session; CurrentEffectScore is the value on
  /// screen; IncrementEffectScore is the per-frame step.
  /// </summary>
  private int TargetEffectScore;
  private int IncrementEffectScore;
  /// <summary>
  /// Maps each laid-out transform to the localScale it had when BaseScale first saw it.
  /// </summary>
  private Dictionary<Transform, Vector3> _baseScales = new Dictionary<Transform, Vector3> ();
  

  /// <summary>
  /// When unassigned, UpdateScore does nothing at all, including the star and text updates.
  /// </summary>
  public Slider ScoreSlider;
  /// <summary>
  /// "n0" adds the culture's group separators with no decimals, e.g. a count of 1234 shows as
  /// "x1,234" under an English culture.
  /// </summary>
  private void UpdateTargetBrick ()
  {
    if (MissionBrick == null)
      return;
    MissionBrick.text = "x" + GameDirector.Instance.stagestage.allBrickCount.ToString("n0");
  }
  /// <summary>
  /// The counter restarts at the previous target, not at the value on screen, so a count still in
  /// progress jumps to that target before counting toward the new score.
  /// </summary>
  private void StartScoreEffect ()
  {
    int score = GameDirector.Instance.stagestage.GetSessionScore ().GetScore ();
    CurrentEffectScore = TargetEffectScore;
    TargetEffectScore = score;
    // The step is a tenth of the gap, using integer division, so the counter takes about ten
    // frames to reach the target. Example: going from 0 to 95 uses a step of 9. If the gap is
    // under 10 the step is 0, and the counter then moves by 1 each frame.
    IncrementEffectScore = (TargetEffectScore - CurrentEffectScore) / 10;
  }
  /// <summary>
  /// Runs every frame from Update and only counts upward; when the target is at or below the shown
  /// value it returns, so lower scores reach the screen only through direct UpdateScore calls such
  /// as the undo handler.
  /// </summary>
  private void UpdateScoreEffect ()
  {
    if (CurrentEffectScore >= TargetEffectScore)
      return;

    // The step is at least 1 and the counter stops at the target, so the bar and text never show
    // more than was earned.
    CurrentEffectScore = Mathf.Min (CurrentEffectScore + Mathf.Max (IncrementEffectScore, 1), TargetEffectScore);
    UpdateScore (CurrentEffectScore);
  }
  /// <summary>
  /// Maps the score onto the slider in two halves: the first 10% of StartScore fills 0 to 0.5, the
  /// next 10% fills 0.5 to 1. Example with StartScore 1000: score 50 gives 0.25, score 150 gives
  /// 0.5 + 0.5 * 0.5 = 0.75, score 200 gives 1. Larger results are passed to the slider as they
  /// are.
  /// </summary>
  public void UpdateScore (int score)
  {
    if (ScoreSlider != null)
    {
      int StartScore = GameDirector.Instance.stagestage.GetSessionScore().GetStartScore();
      float scoreFloat = 0;
      float firstRate = score / ( StartScore * 0.1f );
      float increasedScore = score - StartScore * 0.1f;
      float deltaScore = StartScore * 0.1f;
      float deltaRate = increasedScore / deltaScore; 
      // Both comparisons fail only when firstRate is NaN, which happens when score and StartScore
      // are both 0; that case sets the slider to 1.
      if (firstRate <= 1)
        scoreFloat = firstRate * 0.5f;
      else if (firstRate > 1)
        scoreFloat = 0.5f + deltaRate * 0.5f;
      else
        scoreFloat = 1;

      ScoreSlider.value = scoreFloat;  
      
      // Stars above the current rank are reset, so a drop from 3 to 1 turns stars 2 and 3 off.
      int currentRank = ScoreForStageMode.GetStarFromScore(0, score, StartScore);
      if (currentRank < 1)
      {
        Star1.sprite = Star1.transform.Find("inactive").gameObject.GetComponent<Image>().sprite;
        Star1Effect = false;
      }
      if (currentRank < 2)
      {
        Star2.sprite = Star2.transform.Find("inactive").gameObject.GetComponent<Image>().sprite;
        Star2Effect = false;
      }
      if (currentRank < 3)
      {
        Star3.sprite = Star3.transform.Find("inactive").gameObject.GetComponent<Image>().sprite;
        Star3Effect = false;
      }
      // A star switches to its active sprite only inside the callback handed to CreatePrefUntil,
      // not here.
      if (currentRank >= 1 && !Star1Effect)
      {
        Star1Effect = true;
        if (StarEffectPref != null)
        {
          // The scale is set on the referenced prefab object itself before each spawn.
          StarEffectPref.transform.localScale = Vector3.one * 0.7f;
          GameDirector.Instance.CreatePrefUntil(StarEffectPref, Star1.transform.position , 0.5f, () => { Star1.sprite = Star1.transform.Find("active").gameObject.GetComponent<Image>().sprite; });
        }
      }
      if (currentRank >= 2 && !Star2Effect)
      {
        Star2Effect = true;
        if (StarEffectPref != null)
        {
          StarEffectPref.transform.localScale = Vector3.one * 0.7f;
          GameDirector.Instance.CreatePrefUntil(StarEffectPref, Star2.transform.position, 0.5f, () => { Star2.sprite = Star2.transform.Find("active").gameObject.GetComponent<Image>().sprite; });
        }
      }
      if (currentRank >= 3 && !Star3Effect)
      {
        Star3Effect = true;
        if (StarEffectPref != null)
        {
          StarEffectPref.transform.localScale = Vector3.one * 0.7f;
          GameDirector.Instance.CreatePrefUntil(StarEffectPref, Star3.transform.position, 0.5f, () => { Star3.sprite = Star3.transform.Find("active").gameObject.GetComponent<Image>().sprite; });
        }
      }

      MissionScore.text = score.ToString("n0");
    }
  }
  /// <summary>
  /// Only sets the new count target; the slider, stars and score text catch up over the following
  /// frames in Update.
  /// </summary>
  void OnScoreChanged (object sender, System.EventArgs e)
  {
    UpdateTargetBrick ();
    StartScoreEffect ();
  }

  /// <summary>
  /// Hides any scene object named CanvasSettingChange, attaches the stage and ball-count handlers,
  /// caches the text transforms and sets the localized mission title. Awake handlers are attached
  /// before those added in Start; OnDestroy removes both sets.
  /// </summary>
  void Awake ()
  {
    GameObject obj =   GameObject.Find ("CanvasSettingChange");
    if (obj != null)
    {
      obj.SetActive (false);
    }

    GameDirector.Instance.stagestage.StageChanged += new System.EventHandler (OnStageChanged);
    
    GameDirector.Instance.stagestage.BallCountChanged += new System.EventHandler (OnBallCountChanged);

    _TextMissionBrick = transform.Find ("TextMaxStage");
    _TextMissionBrick = transform.Find ("TextMaxStage");
    _TextStage = transform.Find ("TextStage");
    _TextBalls = transform.Find ("TextBalls");
    _TextMissionTitle = transform.Find ("TargetPanel/TextMissionTitle");
    // Looks up the localized string for the key "gamestage_mission"; the
    // TargetPanel/TextMissionTitle child must have a Text component.
    _TextMissionTitle.GetComponent<Text> ().text = RaldaNo.Lang.MText.GetStr ("gamestage_mission");
  }

  // Use this for initialization
  private void Start ()
  {
    // Attaches the remaining handlers, caches the buttons and coin text, lays out the HUD and
    // draws its first values.
    GameDirector.Instance.SettingChanged += new System.EventHandler (OnPlayGroundChanged);
    GameDirector.Instance.stagestage.StateChanged += new System.EventHandler (OnStateChanged);
    GameDirector.Instance.asset.AssetChanged += new System.EventHandler (OnAssetChanged);
    GameDirector.Instance.dialogs.DlgStateChanged += new System.EventHandler (OnDlgStateChanged);
    GameDirector.Instance.PauseChanged += new System.EventHandler (OnPauseChanged);
    GameDirector.Instance.stagestage.GetSessionScoreEvent ().ScoreChanged += new System.EventHandler (OnScoreChanged);
    GameDirector.Instance.stagestage.UndoRestored += GameDirector_Instance_stagestage_UndoRestored;

    _TextCoin = transform.Find ("TextCoin");
    _ButtonBag = transform.Find ("ButtonBag");
    _ButtonSpeed = transform.Find ("ButtonSpeed");
    _ButtonSkipNext = transform.Find ("ButtonSkipNext");
    _ButtonUndo = transform.Find ("ButtonUndo");
    _ButtonPause = transform.Find ("ButtonPause");

    // Layout runs before the coin and ball texts are filled in, and UpdateScore(0) then resets the
    // slider and stars.
    UpdateSettings ();

    AssetUpdated ();
    GameDirector.UpdateUIText (_TextBalls, GameDirector.Instance.stagestage.countOfBalls.ToString ());

    GameDirector.Instance.stagestage.UIBallDurationTextSizeAdjust();
    
    AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_STAGE);

    UpdateTargetBrick();
    UpdateScore(0);
  }

  /// <summary>
  /// Draws the restored end score at once, bypassing the count animation. The session score must be
  /// a ScoreForStageMode here, since the as cast yields null for any other type.
  /// </summary>
  private void GameDirector_Instance_stagestage_UndoRestored (object sender, System.EventArgs e)
  {
    ScoreForStageMode score = GameDirector.Instance.stagestage.GetSessionScore() as ScoreForStageMode;
    UpdateScore(score.GetEndScore());
  }

  /// <summary>
  /// The remainder past one second is dropped on reset, so CheckSpeedUp runs roughly once per
  /// second whatever the frame rate.
  /// </summary>
  void Update ()
  {
    accumulativeTime += Time.deltaTime;
    if (accumulativeTime > 1f)
    {
      accumulativeTime = 0f;
      CheckSpeedUp ();
    }

    UpdateScoreEffect ();
  }

  /// <summary>
  /// Called by the Unity editor when inspector values change, so edited offsets re-lay the HUD;
  /// UpdateSettings returns early while GameDirector.Instance is null.
  /// </summary>
  void OnValidate ()
  {
    UpdateSettings ();
  }

  /// <summary>
  /// Removing a freshly built EventHandler works because delegate equality compares target and
  /// method. The banner is hidden even when GameDirector.Instance is already gone.
  /// </summary>
  void OnDestroy ()
  {
    if (GameDirector.Instance != null)
    {
      GameDirector.Instance.stagestage.UndoRestored -= GameDirector_Instance_stagestage_UndoRestored;

      GameDirector.Instance.SettingChanged -= new System.EventHandler (OnPlayGroundChanged);
      GameDirector.Instance.stagestage.StateChanged -= new System.EventHandler (OnStateChanged);

      GameDirector.Instance.stagestage.StageChanged -= new System.EventHandler (OnStageChanged);
      GameDirector.Instance.stagestage.BallCountChanged -= new System.EventHandler (OnBallCountChanged);
      GameDirector.Instance.stagestage.GetSessionScoreEvent ().ScoreChanged -= new System.EventHandler (OnScoreChanged);

      GameDirector.Instance.asset.AssetChanged -= new System.EventHandler (OnAssetChanged);
      GameDirector.Instance.dialogs.DlgStateChanged -= new System.EventHandler (OnDlgStateChanged);
      GameDirector.Instance.PauseChanged -= new System.EventHandler (OnPauseChanged);


    }

    AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_STAGE);
  }

  void OnAssetChanged (object sender, System.EventArgs e)
  {
    AssetUpdated ();
  }

  /// <summary>
  /// Shows the remaining coins with group separators, e.g. 25000 as "25,000" under an English
  /// culture.
  /// </summary>
  void AssetUpdated ()
  {
    GameDirector.UpdateUIText (_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString ("n0"));
  }

  /// <summary>
  /// Resets the slider and stars directly to 0; the effect counters keep their values until the
  /// next score change.
  /// </summary>
  void OnStageChanged (object sender, System.EventArgs e)
  {
    UpdateScore (0);
    UpdateTargetBrick ();
  }

  /// <summary>
  /// The top banner is hidden while any dialog shows and shown again once none does.
  /// </summary>
  void OnDlgStateChanged (object sender, System.EventArgs e)
  {
    checkButtonAvailable ();

    if (GameDirector.Instance.dialogs.IsDlgShowing())
    {
      AdsManager.Instance.Hide(AdsPosition.BANNER_INGAME_TOP_STAGE);
    }
    else
    {
      AdsManager.Instance.Show(AdsPosition.BANNER_INGAME_TOP_STAGE);
    }


  }

  /// <summary>
  /// The event args must be GameStagestage.EventBallCountChanged, as the cast throws otherwise. The
  /// remaining count is shown while balls are in play and the owned count once ready to shoot.
  /// </summary>
  void OnBallCountChanged (object sender, System.EventArgs e)
  {
    GameStagestage.EventBallCountChanged eBallCountChanged = (GameStagestage.EventBallCountChanged)e;
    bool isDoubleBall = GameDirector.Instance.stagestage.isBallDouble;

    if (!eBallCountChanged.IsReadyToShoot)
    {
      _TextBalls.GetComponent<Text>().text = eBallCountChanged.remainedCounts.ToString ();
    }
    else
    {
      _TextBalls.GetComponent<Text>().text = eBallCountChanged.ownedCounts.ToString ();
    }

    if (isDoubleBall)
    {
      _TextBalls.GetComponent<Text>().color = _doubleColor;
    }
    else
    {
      _TextBalls.GetComponent<Text>().color = _normalColor;
    }
  }

  void OnStateChanged (object sender, System.EventArgs e)
  {
    checkButtonAvailable ();
  }

  /// <summary>
  /// Because CheckSpeedUp runs here, every state, dialog or pause change and every button click
  /// also performs the same speed-up step Update runs once a second.
  /// </summary>
  void checkButtonAvailable ()
  {
    // The bag opens only when the stage is ready to shoot, is not moving to the next stage and no
    // item is in use.
    _ButtonBag.GetComponent<Button> ().interactable = GameDirector.Instance.stagestage.IsReadyToShoot () && !GameDirector.Instance.stagestage.isGoingNext && !GameDirector.Instance.stagestage.bItemUsing;
    CheckSpeedUp ();
    _ButtonSkipNext.GetComponent<Button> ().interactable = GameDirector.Instance.stagestage.IsReadyToSkipNext ();
    _ButtonUndo.GetComponent<Button> ().interactable = GameDirector.Instance.stagestage.IsReadyToUndo ();
    if (_ButtonUndo.GetComponent<Button> ().interactable == false)
    {
      // Disabled undo gets a dark grey tint, enabled undo is reset to white.
      _ButtonUndo.GetComponent<Image> ().color = new Color (50f / 256, 50f / 256, 50f / 256);

    }
    else
    {
      _ButtonUndo.GetComponent<Image> ().color = Color.white;
    }
    _ButtonPause.GetComponent<Button> ().interactable = !GameDirector.Instance.dialogs.IsDlgShowing ();
  }

  void OnPlayGroundChanged (object sender, System.EventArgs e)
  {
    UpdateSettings ();
  }

  /// <summary>
  /// Takes the message string set on a UI button; unknown strings skip the switch but still refresh
  /// the buttons and play the click sound.
  /// </summary>
  public void OnClickButton (string msg)
  {
    switch (msg)
    {
      case "pause":
        GameDirector.Instance.Pause (true);
        break;
      case "speed":
        gameSpeedToggle ();
        break;
      case "undo":
        gameUndo ();
        break;
      case "removeballs":
        gameRemoveBalls ();
        break;
      case "musicONOFF":
        GameDirector.Instance.gameMusicONOFF ();
        break;
      case "soundONOFF":
        GameDirector.Instance.gameSoundONOFF ();
        break;
      case "bagDialog":
        // Advances the tutorial to step 1, opens the bag dialog and logs a button_click event with
        // the stage index and "skill".
        GameDirector.Instance.stagestage.TutorialProgress (1);
        GameDirector.Instance.dialogs.ShowGameDialog ("CanvasBagDialog", true);
        Dictionary<string, string> param = EventLog.GetDefaultParam();
        param.Add("id", GameDirector.Instance.stagestage.CurrentStageModeStageIndex.ToString());
        param.Add("button_name", "skill");
        Sway.trackEvent("button_click", param);
        break;
    }

    checkButtonAvailable ();
    GameDirector.Instance.PlaySoundButtonClick ();
  }

  void gameStart ()
  {
    GameDirector.Instance.stagestage.InitGame ();
  }

  /// <summary>
  /// While no dialog shows and high speed is on, each call spends speed-up time; when none is left
  /// it drops to low speed. At low speed or behind a dialog the timer is not touched.
  /// </summary>
  void CheckSpeedUp ()
  {
    if (GameDirector.Instance.dialogs.IsDlgShowing () == false &&
      GameDirector.Instance.stagestage.bVelocityMin == false)
    {
      if (GameDirector.Instance.asset.IsExistSpeedUpSeconds ())
      {
        GameDirector.Instance.asset.MinusSpeedUpSeconds ();
      }
      else
      {
        TurnGameSpeedDown ();
      }
    }

    //
    // Update Button display state
    //
    UpdateSpeedUpButton ();
  }

  /// <summary>
  /// Colours: grey when the button is disabled, white at low speed, yellow at high speed. The local
  /// _TextCoin is the button's own child and hides the field of the same name.
  /// </summary>
  void UpdateSpeedUpButton ()
  {
    Button btnSpeed = _ButtonSpeed.GetComponent<Button> ();
    Image imgSpeed = _ButtonSpeed.GetComponent<Image>();
    if (!btnSpeed.interactable) {
      imgSpeed.color = Color.grey;
    } else {
      if (GameDirector.Instance.stagestage.bVelocityMin) {
        imgSpeed.color = Color.white;
      } else {
        imgSpeed.color = Color.yellow;
      }
    }

    Transform _TextTime = _ButtonSpeed.Find("TextTime");
    Transform _TextCoin = _ButtonSpeed.Find ("TextCoin");
    if (GameDirector.Instance.asset.IsExistSpeedUpSeconds ())
    {
      _TextTime.gameObject.SetActive (true);
      int remainedSeconds = GameDirector.Instance.asset.SpeedUpRemainedSeconds;
      // Only minutes and seconds are shown: 125 seconds gives "02:05", and 3725 seconds (1 h 2 min
      // 5 s) also shows "02:05" because the hours are dropped.
      System.TimeSpan t = new System.TimeSpan (0, 0, remainedSeconds);
      GameDirector.UpdateUIText (_TextTime, string.Format ("{0:00}:{1:00}", t.Minutes, t.Seconds));
      _TextCoin.gameObject.SetActive (false);
    }
    else
    {
      _TextTime.gameObject.SetActive (false);
      _TextCoin.gameObject.SetActive (true);
    }
  }

  /// <summary>
  /// Acts only from low speed. With paid time left it switches straight to high speed; otherwise
  /// ConsumeCoin("speedup", 0) decides between starting a new period and calling Pause(false) and
  /// opening the shop dialog.
  /// </summary>
  void TurnGameSpeedUp ()
  {

    if (GameDirector.Instance.stagestage.bVelocityMin == false)
      return;

    Dictionary<string, string> param = EventLog.GetDefaultParam();
    param.Add("id", GameDirector.Instance.stagestage.CurrentStageModeStageIndex.ToString());
    param.Add("button_name", "speedup");
    Sway.trackEvent("button_click", param);

    if (GameDirector.Instance.asset.IsExistSpeedUpSeconds ())
    {
      _TurnGameSpeedUp ();
    }
    else
    {
      bool bCoin = GameDirector.Instance.asset.ConsumeCoin ("speedup", 0);
      if (bCoin)
      {
              _TurnGameSpeedUpFirst ();
      }
      else
      {
        GameDirector.Instance.Pause (false);

          GameObject ShopDlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
      }
    }
  }

  /// <summary>
  /// Sets the speed-up time before switching so the countdown has time to spend, then logs a
  /// reward_ad event with ad_info "gamespeedup".
  /// </summary>
  void _TurnGameSpeedUpFirst ()
  {
    GameDirector.Instance.asset.SetSpeedUpSeconds ();
    _TurnGameSpeedUp ();


    Dictionary<string, string> param = EventLog.GetDefaultParam();
    param.Add("ad_info", "gamespeedup");
    Sway.trackEvent("reward_ad", param);
  }

  /// <summary>
  /// bVelocityMin is cleared before the speed is applied. A selected ball with skillId 1 gets its
  /// speed from InstallBallSkillSpeed instead of MaxVelocityOfBalls.
  /// </summary>
  void _TurnGameSpeedUp ()
  {
    GameDirector.Instance.stagestage.bVelocityMin = false;
    BallsManager.BallInfo info = BallsManager.Instance.GetSelectedBallInfo();
    if (info.skillId == 1) {
      GameDirector.Instance.stagestage.InstallBallSkillSpeed();
    } else {
      GameDirector.Instance.stagestage.velocityOfBalls = GameDirector.Instance.stagestage.MaxVelocityOfBalls;
    }
    UpdateSpeedUpButton ();
  }

  /// <summary>
  /// Mirror of _TurnGameSpeedUp for low speed; it does not redraw the button itself, which
  /// CheckSpeedUp does right after in both calling paths.
  /// </summary>
  void TurnGameSpeedDown ()
  {
    if (GameDirector.Instance.stagestage.bVelocityMin != false)
      return;
    GameDirector.Instance.stagestage.bVelocityMin = true;
    BallsManager.BallInfo info = BallsManager.Instance.GetSelectedBallInfo();
    if (info.skillId == 1) {
      GameDirector.Instance.stagestage.InstallBallSkillSpeed();
    } else {
      GameDirector.Instance.stagestage.velocityOfBalls = GameDirector.Instance.stagestage.MinVelocityOfBalls;
    }
  }

  void OnPauseChanged (object sender, System.EventArgs e)
  {
    checkButtonAvailable ();

  }

  /// <summary>
  /// Logs the click and asks ConsumeCoin("undo", 0); on success the stage undoes, and the score
  /// display is refreshed later by the UndoRestored handler.
  /// </summary>
  void gameUndo ()
  {
    Dictionary<string, string> param = EventLog.GetDefaultParam();
    param.Add("id", GameDirector.Instance.stagestage.CurrentStageModeStageIndex.ToString());
    param.Add("button_name", "undo");
    Sway.trackEvent("button_click", param);

    bool bEnoughCoin = GameDirector.Instance.asset.ConsumeCoin ("undo", 0);
    if (bEnoughCoin)
    {
      _gameUndoAction ();
    }
    else
    {
      GameDirector.Instance.Pause (false);
        GameObject ShopDlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);

    }
  }

  void _gameUndoAction ()
  {
    GameDirector.Instance.stagestage.UndoGame ();
  }

  void gameSpeedToggle ()
  {
    if (GameDirector.Instance.stagestage.bVelocityMin)
    {
      TurnGameSpeedUp ();
    }
    else
    {
      TurnGameSpeedDown ();
    }
  }

  void gameRemoveBalls ()
  {
    GameDirector.Instance.stagestage.GatherBallsAndGoNext ();
  }

  /// <summary>
  /// Shows the speed button only from stage 30 on, enables it when no dialog is showing and colours
  /// it like UpdateSpeedUpButton.
  /// </summary>
  void CheckBtnSpeedUp ()
  {
    if (GameDirector.Instance.stagestage.stage >= 30)
    {
      _ButtonSpeed.gameObject.SetActive (true);
    }
    else
    {
      _ButtonSpeed.gameObject.SetActive (false);
    }
    _ButtonSpeed.GetComponent<Button> ().interactable = !GameDirector.Instance.dialogs.IsDlgShowing ();
    if (!_ButtonSpeed.GetComponent<Button> ().interactable)
    {
      _ButtonSpeed.GetComponent<Image> ().color = Color.gray;
    }
    else if (GameDirector.Instance.stagestage.bVelocityMin)
    {
      _ButtonSpeed.GetComponent<Image> ().color = Color.white;
    }
    else
    {
      _ButtonSpeed.GetComponent<Image> ().color = Color.yellow;
    }
  }


  /// <summary>
  /// The first call for a transform records its current localScale; later calls return that value
  /// even if the scale has changed since, so repeated layouts do not compound.
  /// </summary>
  private Vector3 BaseScale (Transform t)
  {
    Vector3 s;
    if (!_baseScales.TryGetValue (t, out s))
    {
      s = t.localScale;
      _baseScales[t] = s;
    }
    return s;
  }

  /// <summary>
  /// Each element is looked up by child name and skipped when missing; sprite backgrounds are sized
  /// to the playground bounds and UI elements are placed along them and scaled by ratioFactor.
  /// </summary>
  void UpdateSettings ()
  {
    if (GameDirector.Instance == null ||
      GameDirector.Instance.playgroundSetting == null)
      return;

    Transform _PlayGroundT = transform.Find ("PlayGround");
    Transform _PlayGroundOT = transform.Find ("PlayGround_over");
    Transform _PlayGroundBT = transform.Find ("PlayGround_bottom");
    Transform _PlayGroundBBT = transform.Find ("PlayGround_bottomball");
    Transform _TextBallsT = transform.Find ("TextBalls");
    Transform _ButtonBagT = transform.Find ("ButtonBag");
    Transform _ButtonSpeedT = transform.Find ("ButtonSpeed");
    Transform _ButtonSkipNextT = transform.Find ("ButtonSkipNext");
    Transform _ButtonUndoT = transform.Find ("ButtonUndo");
    Transform _TopT = transform.Find ("PlayGround_top");
    Transform _GoldT = transform.Find ("PlayGround_gold");
    Transform _ScorePanelT = transform.Find ("ScorePanel");
    Transform _TargetPanelT = transform.Find ("TargetPanel");
    Transform _TextCoinT = transform.Find ("TextCoin");
    Transform _ButtonPauseT = transform.Find ("ButtonPause");
    //
    // Apply Screen ratio while preserving
    //

    float ratioCurr = (float)Screen.width / (float)Screen.height;
    // ratioCurr becomes short side over long side in either orientation: 1080x1920 and 1920x1080
    // both give 0.5625. A square screen has width equal to the maximum, so the ratio stays 1.
    if (Screen.width == Mathf.Max (Screen.width, Screen.height))
      ratioCurr = 1/ratioCurr;	
    // Equals 1 on a 9:16 screen; a 1080x2400 screen gives 0.45 * 16/9 = 0.8, shrinking the scaled
    // elements to 80% of their base size.
    float ratioFactor = ratioCurr * (16f/9f);

    //
    // Play Ground, to fit the whole screen
    //
    if (_PlayGroundT != null)
    {
      // Stretches the sprite on each axis separately to cover the full area, e.g. a 6-unit-wide
      // area over a 3-unit-wide sprite gives x scale 2.
      SpriteRenderer spr = _PlayGroundT.gameObject.GetComponent<SpriteRenderer> ();
      Bounds bFullArea = GameDirector.Instance.playgroundSetting.boundFullArea;
      Vector2 v = new Vector2 (2*bFullArea.extents.x, 2*bFullArea.extents.y);
      Vector2 vScale = new Vector2 (v.x / (2*spr.sprite.bounds.extents.x), v.y / (2*spr.sprite.bounds.extents.y));
      _PlayGroundT.localScale = vScale;
      _PlayGroundT.position = bFullArea.center;
    }
    // Play Ground Over
    if (_PlayGroundOT != null)
    {
      // Scales uniformly by width only. The centre sits a quarter of the scaled height above the
      // area's bottom edge: sprite extents.y of 1 and scale 2 give a 4-unit height and a 1-unit
      // lift.
      SpriteRenderer spr = _PlayGroundOT.gameObject.GetComponent<SpriteRenderer> ();
      Bounds bFullArea = GameDirector.Instance.playgroundSetting.boundFullArea;
      Vector2 v = new Vector2 (2*bFullArea.extents.x, 2*bFullArea.extents.y);
      Vector2 vScale = new Vector2 (v.x / (2*spr.sprite.bounds.extents.x), v.x / (2*spr.sprite.bounds.extents.x));
      _PlayGroundOT.localScale = vScale;
      Vector2 p = new Vector2 (bFullArea.center.x, bFullArea.min.y + spr.sprite.bounds.extents.y * vScale.y / 2);
      _PlayGroundOT.position = p;
    }
    //
    // Play Ground, for Bottom
    //
    if (_PlayGroundBT != null)
    {
      // Stretches the sprite on both axes to the bottom area, centred on it.
      SpriteRenderer spr = _PlayGroundBT.gameObject.GetComponent<SpriteRenderer> ();
      Bounds bBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
      Vector2 v = new Vector2 (2*bBottomArea.extents.x, 2*bBottomArea.extents.y);
      Vector2 vScale = new Vector2 (v.x / (2*spr.sprite.bounds.extents.x), v.y / (2*spr.sprite.bounds.extents.y));
      _PlayGroundBT.localScale = vScale;
      _PlayGroundBT.position = bBottomArea.center;
    }
    //
    // Play Ground, for Bottom collider check
    //
    if (_PlayGroundBBT != null)
    {
      // Scales uniformly so the sprite's height matches the bottom area's height, centred on it.
      SpriteRenderer spr = _PlayGroundBBT.gameObject.GetComponent<SpriteRenderer> ();
      Bounds bBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
      Vector2 v = new Vector2 (2*bBottomArea.extents.x, 2*bBottomArea.extents.y);
      Vector2 vScale = new Vector2 (v.y / (2*spr.sprite.bounds.extents.y), v.y / (2*spr.sprite.bounds.extents.y));
      _PlayGroundBBT.localScale = vScale;
      _PlayGroundBBT.position = bBottomArea.center;      
    }
    //
    // TextBalls UI
    //
    if (_TextBallsT != null)
    {
      Bounds bBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
      _TextBallsT.position = new Vector2 (bBottomArea.center.x + this.offsetBottom3, bBottomArea.center.y + this.offsetBottomY0);
        // These scale from the size first seen, so repeated calls through OnValidate or a settings
        // change give the same result.
        _TextBallsT.localScale = BaseScale (_TextBallsT) * ratioFactor;
    }

    //
    // ButtonBag UI
    //
    if (_ButtonBagT != null)
    {
      Bounds bBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
      // Buttons sit at a fraction of the bottom area's width from its left edge and at its
      // vertical centre.
      Vector2 p = new Vector2 (bBottomArea.min.x + 2 * bBottomArea.extents.x * this.offsetBottom0, bBottomArea.center.y);
      _ButtonBagT.position = p;
      _ButtonBagT.localScale = BaseScale (_ButtonBagT) * ratioFactor;
    }
    //
    // Speed Button UI
    //
    if (_ButtonSpeedT != null)
    {
      Bounds bBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
      Vector2 p = new Vector2 (bBottomArea.min.x + 2 * bBottomArea.extents.x * this.offsetBottom1, bBottomArea.center.y);
      _ButtonSpeedT.position = p;
      _ButtonSpeedT.localScale = BaseScale (_ButtonSpeedT) * ratioFactor;
    }
    //
    // Skip Next Button UI
    //
    if (_ButtonSkipNextT != null)
    {
      Bounds bBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
      Vector2 p = new Vector2 (bBottomArea.min.x + 2 * bBottomArea.extents.x * this.offsetBottom2, bBottomArea.center.y);
      _ButtonSkipNextT.position = p;
      _ButtonSkipNextT.localScale = BaseScale (_ButtonSkipNextT) * ratioFactor;
    }
    //
    // Undo Button UI
    //
    if (_ButtonUndoT != null)
    {
      Bounds bBottomArea = GameDirector.Instance.playgroundSetting.boundBottomArea;
      Vector2 p = new Vector2 (bBottomArea.min.x + 2 * bBottomArea.extents.x * this.offsetBottom4, bBottomArea.center.y);
      _ButtonUndoT.position = p;
      _ButtonUndoT.localScale = BaseScale (_ButtonUndoT) * ratioFactor;
    }

    //
    // Play Ground, for Top
    //
    if (_TopT != null)
    {
      SpriteRenderer spr = _TopT.gameObject.GetComponent<SpriteRenderer> ();
      Bounds bTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
      Vector2 v = new Vector2 (2*bTopArea.extents.x, 2*bTopArea.extents.y);
      Vector2 vScale = new Vector2 (v.x / (2*spr.sprite.bounds.extents.x), v.y / (2*spr.sprite.bounds.extents.y));
      _TopT.localScale = vScale;
      _TopT.position = bTopArea.center;
    }
    //
    // Top Target Panel UI
    //
    if (_TargetPanelT != null)
    {
      Bounds bTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
      Vector2 p = new Vector2 (bTopArea.min.x + 2 * bTopArea.extents.x * this.offsetTop0, bTopArea.center.y);
      _TargetPanelT.position = p;
      // Panels are scaled by ratioFactor on x only; their height keeps the base scale.
      _TargetPanelT.localScale = new Vector2 (BaseScale (_TargetPanelT).x * ratioFactor, BaseScale (_TargetPanelT).y);
    }
    //
    // Top Score Panel UI
    //
    if (_ScorePanelT != null)
    {
      Bounds bTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
      Vector2 p = new Vector2 (bTopArea.min.x + 2 * bTopArea.extents.x * this.offsetTop4, bTopArea.center.y);
      _ScorePanelT.position = p;
      _ScorePanelT.localScale = new Vector2 (BaseScale (_ScorePanelT).x * ratioFactor, BaseScale (_ScorePanelT).y);
      
    }
    //
    // Top Gold UI
    //
    if (_GoldT != null)
    {
      Bounds bTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
      Vector2 p = new Vector2 (bTopArea.min.x + 2 * bTopArea.extents.x * this.offsetTop7, bTopArea.center.y);
      _GoldT.position = p;
        _GoldT.localScale = new Vector2 (BaseScale (_GoldT).x * ratioFactor, BaseScale (_GoldT).y);
    }
    //
    // TextCoin UI
    //
    if (_TextCoinT != null)
    {
      Bounds bTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
      Vector2 p = new Vector2 (bTopArea.min.x + 2 * bTopArea.extents.x * this.offsetTop8, bTopArea.center.y);
      _TextCoinT.position = p;
      _TextCoinT.localScale = BaseScale (_TextCoinT) * ratioFactor;
    }
    //
    // Top Pause Button UI
    //
    if (_ButtonPauseT != null)
    {
      Bounds bTopArea = GameDirector.Instance.playgroundSetting.boundTopArea;
      Vector2 p = new Vector2 (bTopArea.min.x + 2 * bTopArea.extents.x * this.offsetTop9, bTopArea.center.y);
      _ButtonPauseT.position = p;
      _ButtonPauseT.localScale = BaseScale (_ButtonPauseT) * ratioFactor;
    }

  }

}
