/*
 * Fills the pre-stage popup with the localized stage number, the brick count to clear and the
 * stars already earned on the starting stage. It then waits for the start button. OnClickGame
 * hides the popup and raises Closed for any subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIPopupBeginStage : MonoBehaviour
{
    private Transform _TextStage;
    private Transform _TextMissionTitle;
    private Transform _TextMission;
    private Transform _TextButtonStart;
    private Transform _UnitStar1;
    private Transform _UnitStar2;
    private Transform _UnitStar3;

    /// <summary>
    /// Filled-star sprite, loaded in Start and applied by showStar to each earned star.
    /// </summary>
    private Sprite starOn;

    void Awake()
    {
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

    void Start()
    {
        starOn = Resources.Load<Sprite>("images/popup/common/star_1");

        // These lookups run in Start, so showStar works only after Start has filled the star
        // fields.
        _TextStage = transform.Find("TextStage");
        _TextMission = transform.Find("TextMission");
        _TextMissionTitle = transform.Find("TextMissionTitle");
        _TextButtonStart = transform.Find("ButtonStart/Text");
        _UnitStar1 = transform.Find("UnitStar1/ImageStar1");
        _UnitStar2 = transform.Find("UnitStar2/ImageStar2");
        _UnitStar3 = transform.Find("UnitStar3/ImageStar3");

        _TextStage.GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("main_button_stage")+" "+GameDirector.Instance.asset.StartStage;
        _TextMissionTitle.GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("gamestart_popup_desc");
        // Mission line reads x followed by allBrickCount, for example x 42.
        _TextMission.GetComponent<Text>().text = "x " + GameDirector.Instance.stagestage.allBrickCount;
        _TextButtonStart.GetComponent<Text>().text = RaldaNo.Lang.MText.GetStr("gamestart_popup_btn");


        // The star lookup uses StartStage minus one: starting stage 5 asks GetStageStar for 4.
        int stage = GameDirector.Instance.asset.StartStage - 1;
        int score = GameDirector.Instance.stagestage.GetSessionScore().GetStartScore();
		
        int iStar = GameDirector.Instance.asset.GetStageStar(stage);
		showStar(iStar);

    }
    void Update()
    {
    }
    /// <summary>
    /// Values other than 1, 2 or 3, including the default 0, change no sprite, so the stars keep
    /// whatever image the scene gives them.
    /// </summary>
    private void showStar(int num = 0)
    {
        if (num == 1)
        {
            _UnitStar1.GetComponent<Image>().sprite = starOn;
        }
        else if (num == 2)
        {
            _UnitStar1.GetComponent<Image>().sprite = starOn;
            _UnitStar2.GetComponent<Image>().sprite = starOn;
        }
        else if (num == 3)
        {
            _UnitStar1.GetComponent<Image>().sprite = starOn;
            _UnitStar2.GetComponent<Image>().sprite = starOn;
            _UnitStar3.GetComponent<Image>().sprite = starOn;
        }
    }

    /// <summary>
    /// The popup is hidden before Closed is raised, so handlers find it already closed.
    /// </summary>
    private void CloseAndStart()
    {
        GameDirector.Instance.dialogs.ShowGameDialog(gameObject.name, false);
        OnClosed(EventArgs.Empty);
    }

    public void OnClickGame()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        CloseAndStart();
    }

    public event EventHandler Closed;
    public virtual void OnClosed(EventArgs e)
    {
        if (Closed != null)
            Closed(this, e);
    }

    private void ExitGame()
    {
        GameDirector.Instance.LoadScene("main");
    }
}
