/*
 * Drives the on-screen display of a player-versus-player match. It lays out the playground sprites
 * and buttons inside the areas given by GameDirector.Instance.playgroundSetting. It also shows
 * both players' names, avatars, flags and brick scores, along with the ball count, the coin
 * balance and the match timer. Awake hides the settings canvas and subscribes to GameStarted,
 * Start subscribes to the remaining stage, asset, dialog, pause and setting events and paints the
 * first state, and OnDestroy removes every subscription. Most handlers lead into UpdateScoreUI,
 * checkButtonAvailable or UpdateSettings, and UpdateSettings scales widgets by the change in
 * screen aspect since its previous run.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Inspector fields hold the score and player widgets, and the offset fields tell UpdateSettings
/// where to place widgets inside the top and bottom play areas.
/// </summary>
public class UIGamePlayPVP : MonoBehaviour
{
    /// <summary>
    /// Shows the share of match time remaining and is written only by OnPVPTimerUpdated.
    /// </summary>
    public Slider ScoreTimer;
    public Text MyName;
    public Text MyScore;
    public Image MyAvatar;
    public Image MyFlag;

    public Text OpponentName;
    public Text OpponentScore;
    public Image OpponentAvatar;
    public Image OpponentFlag;

    public float offsetScoreX = 0;
    public float offsetScoreY = 0;
    private float accumulativeTime = 2;
    /// <summary>
    /// Holds the product of every ratioDefaultNormalized already multiplied into widget scales;
    /// starting at 1 makes the first UpdateSettings apply the full screen ratio.
    /// </summary>
    private float _appliedRatioNormalized = 1f;

    /// <summary>
    /// Child transforms cached in Start that stay null until then, so AssetUpdated,
    /// OnBallCountChanged and checkButtonAvailable depend on Start having run.
    /// </summary>
    private Transform _TextCoin;
    private Transform _TextBalls;
    private Transform _ButtonBag;
    private Transform _ButtonSpeed;
    private Transform _ButtonSkipNext;
    private Transform _ButtonUndo;
    private Transform _ButtonPause;

    /// <summary>
    /// Ball count color in normal mode, given as 0-255 channel values divided by 255.
    /// </summary>
    private Color _normalColor = new Color(102f / 255, 65f / 255, 39f / 255);
    /// <summary>
    /// Halfway between red (1,0,0) and yellow (1,1,0), which gives (1,0.5,0), used while balls are
    /// doubled.
    /// </summary>
    private Color _doubleColor = Color.Lerp(Color.red, Color.yellow, 0.5f);

	/// <summary>
	/// Horizontal fractions of the top area's width: a widget goes to min.x + width * fraction, so
	/// 0.125 on a 6-unit area starting at -3 lands at -2.25.
	/// </summary>
	public float offsetTop0 = 0.125f;
	public float offsetTop1 = 0.08f;
	public float offsetTop2 = 0.18f;

	public float offsetTop3 = (0.250f)/2;
	public float offsetTop4 = 0.4f;
	public float offsetTop5 = 0.4f;
	public float offsetTop6 = 0.4f;

	public float offsetTop7 = 0.570f+0.150f;
	public float offsetTop8 = 0.723f;
	public float offsetTop9 = 0.72f+0.22f;

	public float offsetTopY1 = 0.04f;
	public float offsetTopY2 = 0.037f;
	public float offsetTopY3 = -0.02f;
	public float offsetTopY5 = 0.04f;
	public float offsetTopY6 = -0.015f;

	/// <summary>
	/// offsetBottom0, 1, 2 and 4 are fractions of the bottom area's width for the buttons, while
	/// offsetBottom3 and offsetBottomY0 are world-unit shifts of the ball count text from the
	/// bottom area's center.
	/// </summary>
	public float offsetBottom0 = 0.11f;
	public float offsetBottom1 = 0.75f;
	public float offsetBottom2 = 0.9f;
	public float offsetBottom3 = -0.01f;
	public float offsetBottomY0 = 0.01f;
	public float offsetBottom4 = 0.26f;

    /// <summary>
    /// Both texts share one denominator, the stage's total brick count, so a score of 12 out of 40
    /// bricks reads "12/40".
    /// </summary>
    public void UpdateScoreUI() {
        MyScore.text = string.Format("{0}/{1}", GameDirector.Instance.stagepvp.GetSessionScore().GetScore(), GameDirector.Instance.stagepvp.allBrickCount);
        OpponentScore.text = string.Format("{0}/{1}", GameDirector.Instance.pvpgame.opponentPoint, GameDirector.Instance.stagepvp.allBrickCount);
    }

    public void UpdatePlayerUI() {
        MyName.text = RaldaNo.Lang.MText.GetStr("mode_pvp_me");
        // The callbacks may run after this method returns, once each image has loaded; on failure
        // the widget keeps its previous sprite.
        GameDirector.Instance.pvpgame.me.avatarLI.Set((Sprite sprite, bool isSuccess) => {
            if (isSuccess) {
                MyAvatar.sprite = sprite;
            }
        });

        GameDirector.Instance.pvpgame.me.flagLF.Set((Sprite flagsprite, bool isSuccess) => {
            if (isSuccess)
            {
                MyFlag.sprite = flagsprite;
                // Keeps the width at 1 and sets the height to the texture's height/width, so a
                // 60x40 flag rect gives scale (1, 0.667) and keeps its proportions.
                MyFlag.transform.localScale = new Vector2(1, flagsprite.textureRect.height / flagsprite.textureRect.width);
            }
        });

        string OpponentNameDisplay = GameDirector.Instance.pvpgame.opponent.DisplayName;
        // Names longer than 7 characters are cut to 7 plus an ellipsis, so "ABCDEFGHIJ" becomes
        // "ABCDEFG..."; a name of exactly 7 characters stays whole.
        if (OpponentNameDisplay.Length > 7)
        {
            OpponentNameDisplay = OpponentNameDisplay.Substring(0, 7) + "...";
        }
        OpponentName.text = OpponentNameDisplay;
        GameDirector.Instance.pvpgame.opponent.avatarLI.Set((Sprite sprite, bool isSuccess) => {
            if (isSuccess) {
                OpponentAvatar.sprite = sprite;
            }
        });

        GameDirector.Instance.pvpgame.opponent.flagLF.Set((Sprite flagsprite, bool isSuccess) => {
            if (isSuccess)
            {
                OpponentFlag.sprite = flagsprite;
                OpponentFlag.transform.localScale = new Vector2(1, flagsprite.textureRect.height / flagsprite.textureRect.width);
            }
        });
    }
    private void OnPVPTimerUpdated(object sender, System.EventArgs e)
    {
        var evtPVPTimerUpdated = e as GameStagepvp.EventArgsPVPTimerUpdated;
        // relativeRemained goes straight into Slider.value, which the slider clamps to its min/max
        // range.
        ScoreTimer.value = evtPVPTimerUpdated.relativeRemained;
    }

    void Awake() {

        // GameObject.Find sees only active objects, so this hides the settings canvas if it is
        // active and otherwise does nothing.
        var objCSC = GameObject.Find("CanvasSettingChange");
        if (objCSC != null) {
            objCSC.SetActive(false);
        }

        // Subscribed in Awake, which runs before Start, so it is in place before the other
        // handlers; OnDestroy removes it along with the rest.
        GameDirector.Instance.stagepvp.GameStarted += this.OnGameStarted;
    }

    // Use this for initialization
    void Start()
    {
		// transform.Find returns null for a missing child and GetComponent on it then throws; the
		// catch swallows that and leaves both labels with their existing text.
		try{
			Text labelME = transform.Find("InfoSelf/TextName").GetComponent<Text>();
	        Text labelSkipFree = transform.Find("ButtonSkipNext/TextFree").GetComponent<Text>();

	        labelME.text = RaldaNo.Lang.MText.GetStr("mode_pvp_me");
	        labelSkipFree.text = RaldaNo.Lang.MText.GetStr("mode_pvp_free");
		}catch(System.Exception){
		}

        GameDirector.Instance.SettingChanged += this.OnPlayGroundChanged;

        GameDirector.Instance.stagepvp.StateChanged += this.OnStateChanged;
        GameDirector.Instance.stagepvp.BallCountChanged += this.OnBallCountChanged;
        GameDirector.Instance.stagepvp.GetSessionScoreEvent().ScoreChanged += this.OnScoreChanged;
        GameDirector.Instance.stagepvp.BallShootStarted += this.OnBallShootStarted;
        GameDirector.Instance.stagepvp.PVPTimerUpdated += this.OnPVPTimerUpdated;

        GameDirector.Instance.asset.AssetChanged += this.OnAssetChanged;
        GameDirector.Instance.dialogs.DlgStateChanged += this.OnDlgStateChanged;
        GameDirector.Instance.PauseChanged += this.OnPauseChanged;

        // These lookups must come before AssetUpdated and checkButtonAvailable below, which read
        // the cached transforms.
        _TextCoin = transform.Find("TextCoin");
        _TextBalls = transform.Find("TextBalls");
        _ButtonBag = transform.Find("ButtonBag");
        _ButtonSpeed = transform.Find("ButtonSpeed");
        _ButtonSkipNext = transform.Find("ButtonSkipNext");
        _ButtonUndo = transform.Find("ButtonUndo");
        _ButtonPause = transform.Find("ButtonPause");

        // First paint of layout, coin text, ball count, score and button states, so the display is
        // filled before any event fires.
        UpdateSettings();
        AssetUpdated();
        GameDirector.UpdateUIText(_TextBalls, GameDirector.Instance.stagepvp.countOfBalls.ToString());
        this.OnScoreChanged(this, System.EventArgs.Empty);
        GameDirector.Instance.stagepvp.UIBallDurationTextSizeAdjust();
        checkButtonAvailable();
    }

    void Update()
    {
        accumulativeTime += Time.deltaTime;

        if (accumulativeTime > 1) {
            accumulativeTime = 0;
        }
    }

    void OnValidate()
    {
        // Runs in the editor whenever an inspector value changes, re-laying out with the new
        // offsets; UpdateSettings returns early while no director exists.
        UpdateSettings();
    }

    void OnDestroy() {
        // Every -= here mirrors a += in Awake or Start; it is skipped entirely once the director
        // instance is gone.
        if (GameDirector.Instance != null) {
            GameDirector.Instance.SettingChanged -= this.OnPlayGroundChanged;

            GameDirector.Instance.stagepvp.StateChanged -= this.OnStateChanged;
            GameDirector.Instance.stagepvp.BallCountChanged -= this.OnBallCountChanged;
            GameDirector.Instance.stagepvp.GetSessionScoreEvent().ScoreChanged -= this.OnScoreChanged;
            GameDirector.Instance.stagepvp.BallShootStarted -= this.OnBallShootStarted;
            GameDirector.Instance.stagepvp.PVPTimerUpdated -= this.OnPVPTimerUpdated;

            GameDirector.Instance.asset.AssetChanged -= this.OnAssetChanged;
            GameDirector.Instance.dialogs.DlgStateChanged -= this.OnDlgStateChanged;
            GameDirector.Instance.PauseChanged -= this.OnPauseChanged;

            GameDirector.Instance.stagepvp.GameStarted -= this.OnGameStarted;
        }
    }

    private void OnAssetChanged(object sender, System.EventArgs e)
    {
        AssetUpdated();
    }

    private void AssetUpdated()
    {
        // Format "n0" prints no decimals and uses the current culture's group separator, e.g.
        // 12345 as "12,345".
        GameDirector.UpdateUIText(_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString("n0"));
    }

    private void OnDlgStateChanged(object sender, System.EventArgs e)
    {
        this.checkButtonAvailable();
    }
    private void OnGameStarted(object sender, System.EventArgs e)
    {
        // Names, images and scores are filled only once the stage reports that the game has
        // started.
        UpdatePlayerUI();
		UpdateScoreUI();
    }
    void OnPauseChanged(object sender, System.EventArgs e)
    {
        this.checkButtonAvailable();
    }

    void OnScoreChanged(object sender, System.EventArgs e) {
        UpdateScoreUI();
    }

    void OnBallShootStarted(object sender, System.EventArgs e) {
    }

    void OnBallCountChanged(object sender, System.EventArgs e)
    {
        GameStagepvp.EventBallCountChanged evtBallCountChanged = (GameStagepvp.EventBallCountChanged)e;

        bool isDouble = GameDirector.Instance.stagepvp.isBallDouble;

        // Before the next shot is ready the text shows remainedCounts, and once ready it shows
        // ownedCounts.
        if (evtBallCountChanged.IsReadyToShoot == false)
        {
            _TextBalls.GetComponent<Text>().text = evtBallCountChanged.remainedCounts.ToString();
        }
        else
        {
            _TextBalls.GetComponent<Text>().text = evtBallCountChanged.ownedCounts.ToString();
        }

        // The color is reapplied on every count change, so it switches as soon as the doubled
        // state changes.
        if (isDouble) {
            _TextBalls.GetComponent<Text>().color = _doubleColor;
        }
        else {
            _TextBalls.GetComponent<Text>().color = _normalColor;
        }
    }

    void OnStateChanged(object sender, System.EventArgs e)
    {
        checkButtonAvailable();
    }

    /// <summary>
    /// Recomputes every button's state from stage, dialog and loading state without depending on
    /// earlier calls, which is why it runs after dialog, pause and state events and after each
    /// click.
    /// </summary>
    void checkButtonAvailable()
    {
        // The bag opens only while the stage is ready to shoot and no item is in use.
        _ButtonBag.GetComponent<Button>().interactable = GameDirector.Instance.stagepvp.IsReadyToShoot() && !GameDirector.Instance.stagepvp.bItemUsing;

        Button btnSkip = _ButtonSkipNext.GetComponent<Button>();
        // Exactly one of the two price labels is visible: TextFree when gathering balls is free,
        // TextCoin otherwise.
        if (GameDirector.Instance.stagepvp.isFreeGatherBalls)
        {
            btnSkip.transform.Find("TextFree").gameObject.SetActive(true);
            btnSkip.transform.Find("TextCoin").gameObject.SetActive(false);
        }
        else
        {
            btnSkip.transform.Find("TextFree").gameObject.SetActive(false);
            btnSkip.transform.Find("TextCoin").gameObject.SetActive(true);
        }

        bool bSkipInteractable = GameDirector.Instance.stagepvp.IsReadyToSkipNext();
        _ButtonSkipNext.GetComponent<Button>().interactable = bSkipInteractable;

        // An interactable button uses sprite swapping for its pressed look; when disabled it
        // switches to color tint so Unity applies the disabled color.
        if (bSkipInteractable == true)
        {
            btnSkip.transition = Selectable.Transition.SpriteSwap;
        }
        else
        {
            btnSkip.transition = Selectable.Transition.ColorTint;
        }

        // Pause stays disabled while any dialog is showing or something is loading.
        _ButtonPause.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing() && !GameDirector.Instance.IsLoadingSomething();
    }

    void OnPlayGroundChanged(object sender, System.EventArgs e)
    {
        UpdateSettings();
    }

    public void OnClickButton(string msg)
    {
        // A message that matches no case changes nothing here, but the buttons are still refreshed
        // and the click sound still plays.
        switch (msg)
        {
            case "pause": GameDirector.Instance.Pause(true); break;
            case "removeballs": gameRemoveBalls(); break;
            case "musicONOFF": GameDirector.Instance.gameMusicONOFF(); break;
            case "soundONOFF": GameDirector.Instance.gameSoundONOFF(); break;
        }

        checkButtonAvailable();
        GameDirector.Instance.PlaySoundButtonClick();
    }

    void gameRemoveBalls()
    {
        // Balls are gathered first, then the click is logged as button_click with button_name
        // skip_pvp and the stage id.
        GameDirector.Instance.stagepvp.GatherBallsAndGoNext();

        var dictParams = EventLog.GetDefaultParam();
        var levelid = GameDirector.Instance.stagepvp.stageid.ToString();
        dictParams.Add("button_name", "skip_pvp");
        dictParams.Add("id", levelid);
        Sway.trackEvent("button_click", dictParams);
    }
    void UpdateSettings()
    {
        // Returns without changes until both the director and its playground setting exist.
        if (GameDirector.Instance == null || GameDirector.Instance.playgroundSetting == null) return;
        Transform goPlayGround = transform.Find("PlayGround");
        Transform goPlayGroundOver = transform.Find("PlayGround_over");
        Transform goPlayGroundBottom = transform.Find("PlayGround_bottom");
        Transform goPlayGroundBottomBall = transform.Find("PlayGround_bottomball");
        Transform goTextBalls = transform.Find("TextBalls");
		Transform goButtonBag = transform.Find("ButtonBag");
		Transform goButtonSpeed = transform.Find("ButtonSpeed");
		Transform goButtonSkipNext = transform.Find("ButtonSkipNext");
        Transform goButtonUndo = transform.Find("ButtonUndo");
        Transform goPlayGroundTop = transform.Find("PlayGround_top");
        Transform goButtonPause = transform.Find("ButtonPause");

        float ratio = (float)Screen.width / (float)Screen.height;
        // The ratio always ends up as short side over long side: a landscape 2436x1125 screen is
        // inverted to 1125/2436, the same as portrait, and a square screen gives 1.
        if (Screen.width == System.Math.Max(Screen.width, Screen.height))
        {
            ratio = 1.0f / ratio;
        }
        // This normalizes against a 9:16 screen, so a 9:16 screen gives 1.0. A 1125x2436 screen
        // gives about 0.4618 * 1.778 = 0.821, which shrinks the widgets scaled below.
        // Only the change since the ratio last applied is multiplied in below, so repeated runs
        // keep the widgets at the scale for the current screen.
        float ratioDefaultNormalized = ratio * ((float)16f/(float)9) / _appliedRatioNormalized;
        _appliedRatioNormalized *= ratioDefaultNormalized;

        if (goPlayGround != null)
        {
            SpriteRenderer sr = goPlayGround.gameObject.GetComponent<SpriteRenderer>();
            Bounds bArea = GameDirector.Instance.playgroundSetting.boundFullArea;
            Vector2 fullAreaScale = new Vector2(bArea.extents.x * 2, bArea.extents.y * 2);
            // Stretches the sprite to fill the area, with each axis scale being area size over
            // sprite size, so a 6x10 area and a 2x2 sprite give scale (3, 5); the sprite is then
            // centered on the area.
            goPlayGround.localScale = new Vector2(fullAreaScale.x / (sr.sprite.bounds.extents.x * 2),
                                                fullAreaScale.y / (sr.sprite.bounds.extents.y * 2));
            goPlayGround.position = bArea.center;
        }
        if (goPlayGroundOver != null)
        {
            SpriteRenderer sr = goPlayGroundOver.gameObject.GetComponent<SpriteRenderer>();
            Bounds bArea = GameDirector.Instance.playgroundSetting.boundFullArea;
            Vector2 fullAreaScale = new Vector2(bArea.extents.x * 2, bArea.extents.y * 2);
            // Uses the width ratio on both axes, keeping the sprite's aspect; its center is placed
            // above the area's bottom edge by half of its scaled half-height.
            goPlayGroundOver.localScale =  new Vector2(fullAreaScale.x / (sr.sprite.bounds.extents.x * 2),
                                                fullAreaScale.x / (sr.sprite.bounds.extents.x * 2));
            Vector2 thePosition = new Vector2(bArea.center.x, bArea.min.y + sr.sprite.bounds.extents.y * goPlayGroundOver.localScale.y / 2);
            goPlayGroundOver.position = thePosition;
        }

        if (goPlayGroundBottom != null)
        {
            SpriteRenderer sr = goPlayGroundBottom.gameObject.GetComponent<SpriteRenderer>();
            Bounds bndbottom = GameDirector.Instance.playgroundSetting.boundBottomArea;
            Vector2 fullbottomareascale = new Vector2(bndbottom.extents.x * 2, bndbottom.extents.y * 2);
            // The bottom strip sprite is stretched to fill boundBottomArea and centered on it, in
            // the same way as the full playground.
            goPlayGroundBottom.localScale = new Vector2(fullbottomareascale.x / (sr.sprite.bounds.extents.x * 2),
                                                fullbottomareascale.y / (sr.sprite.bounds.extents.y * 2));
            goPlayGroundBottom.position = bndbottom.center;
        }
        if (goPlayGroundBottomBall != null)
        {
            SpriteRenderer sr = goPlayGroundBottomBall.gameObject.GetComponent<SpriteRenderer>();
            Bounds bndbottom = GameDirector.Instance.playgroundSetting.boundBottomArea;
            Vector2 fullbottomareascale = new Vector2(bndbottom.extents.x * 2, bndbottom.extents.y * 2);
            // Scaled uniformly from the bottom area's height, so it fills the strip vertically
            // without distortion.
            goPlayGroundBottomBall.localScale = new Vector2(fullbottomareascale.y / (sr.sprite.bounds.extents.y * 2),
                                                fullbottomareascale.y / (sr.sprite.bounds.extents.y * 2));
            goPlayGroundBottomBall.position = bndbottom.center;
        }

        if (goTextBalls != null) {
            Bounds bndbottom = GameDirector.Instance.playgroundSetting.boundBottomArea;
            // Offsets are added in world units, so they do not follow the area's size.
            goTextBalls.position = new Vector2(
                bndbottom.center.x + offsetBottom3,
                bndbottom.center.y + offsetBottomY0
            );
        }

        if (goButtonBag != null)
        {
            Bounds bndbottom = GameDirector.Instance.playgroundSetting.boundBottomArea;

            // Buttons sit on the bottom strip's center line at a fraction of its width; with width
            // 6 starting at -3, offsetBottom0 of 0.11 gives x = -2.34.
            Vector2 thePosition = new Vector2(bndbottom.min.x + bndbottom.extents.x * 2 * offsetBottom0, bndbottom.center.y);
            goButtonBag.position = thePosition;
            goButtonBag.localScale = goButtonBag.localScale * ratioDefaultNormalized;
        }

        if (goButtonSpeed != null)
        {
            Bounds bndbottom = GameDirector.Instance.playgroundSetting.boundBottomArea;

            Vector2 thePosition = new Vector2(bndbottom.min.x + bndbottom.extents.x * 2 * offsetBottom1, bndbottom.center.y);
            goButtonSpeed.position = thePosition;
            goButtonSpeed.localScale = goButtonSpeed.localScale * ratioDefaultNormalized;

        }

        if (goButtonSkipNext != null)
        {
            Bounds bndbottom = GameDirector.Instance.playgroundSetting.boundBottomArea;

            Vector2 thePosition = new Vector2(bndbottom.min.x + bndbottom.extents.x * 2 * offsetBottom2, bndbottom.center.y);
            goButtonSkipNext.position = thePosition;
            goButtonSkipNext.localScale = goButtonSkipNext.localScale * ratioDefaultNormalized;
        }

        if (goButtonUndo != null)
        {
            Bounds bndbottom = GameDirector.Instance.playgroundSetting.boundBottomArea;
            
            Vector2 thePosition = new Vector2(bndbottom.min.x + bndbottom.extents.x * 2 * offsetBottom4, bndbottom.center.y);
            goButtonUndo.position = thePosition;
            goButtonUndo.localScale = goButtonUndo.localScale * ratioDefaultNormalized;
        }

        if (goPlayGroundTop != null)
        {
            SpriteRenderer sr = goPlayGroundTop.gameObject.GetComponent<SpriteRenderer>();
            Bounds bndTop = GameDirector.Instance.playgroundSetting.boundTopArea;
            Vector2 fullTopScale = new Vector2(bndTop.extents.x * 2, bndTop.extents.y * 2);
            // The top strip sprite is stretched to fill boundTopArea and centered on it.
            goPlayGroundTop.localScale = new Vector2(fullTopScale.x / (sr.sprite.bounds.extents.x * 2),
                                                fullTopScale.y / (sr.sprite.bounds.extents.y * 2));
            goPlayGroundTop.position = bndTop.center;
        }

        Transform goSelfInfo = transform.Find("InfoSelf");
        if (goSelfInfo != null)
        {
            Bounds bndTop = GameDirector.Instance.playgroundSetting.boundTopArea;

            // Top widgets follow the same rule as the bottom buttons, but on the top area's center
            // line.
            Vector2 thePosition = new Vector2(bndTop.min.x + bndTop.extents.x * 2 * offsetTop0, bndTop.center.y);
            goSelfInfo.transform.position = thePosition;
            goSelfInfo.localScale = goSelfInfo.localScale * ratioDefaultNormalized;
        }

        Transform goOpponentInfo = transform.Find("InfoOpponent");
        if (goOpponentInfo != null)
        {
            Bounds bndTop = GameDirector.Instance.playgroundSetting.boundTopArea;

            Vector2 thePosition = new Vector2(bndTop.min.x + bndTop.extents.x * 2 * offsetTop1, bndTop.center.y);
            goOpponentInfo.transform.position = thePosition;
            goOpponentInfo.localScale = goOpponentInfo.localScale * ratioDefaultNormalized;
        }

        if (ScoreTimer != null)
        {
            Bounds bndTop = GameDirector.Instance.playgroundSetting.boundTopArea;

            // The timer slider is placed and scaled like the other top widgets; the null check
            // covers an unassigned inspector field.
            Vector2 thePosition = new Vector2(bndTop.min.x + bndTop.extents.x * 2 * offsetTop2, bndTop.center.y);
            ScoreTimer.transform.position = thePosition;
            ScoreTimer.transform.localScale = ScoreTimer.transform.localScale * ratioDefaultNormalized;
        }

        if (goButtonPause != null)
        {
            Bounds bndTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			
            // offsetTop9 of 0.94 on a 6-unit top area starting at -3 puts the pause button at x =
            // 2.64.
            Vector2 thePosition = new Vector2(bndTop.min.x + bndTop.extents.x * 2 * offsetTop9, bndTop.center.y);
            goButtonPause.position = thePosition;
            goButtonPause.localScale = goButtonPause.localScale * ratioDefaultNormalized;
        }
    }
}
