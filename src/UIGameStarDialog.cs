/*
 * Shows the five-star rating dialog: star taps set ratingNum, and confirm or close logs a
 * review_star event with that rating and a result of o or x. A five-star confirm also opens the
 * store page. Close marks isShowStarPopup in the asset data before hiding the dialog, whichever
 * button led there.
 */
using RaldaNo.Lang;
using UnityEngine;
using UnityEngine.UI;


public class UIGameStarDialog : MonoBehaviour
{
    /// <summary>
    /// Number of stars selected, 0 to 5; 0 means none chosen or the selection was cleared.
    /// </summary>
    private int ratingNum;
    public Text title;
    public Text description;

    public readonly string star_off_path = UIImagePath.star_off_path;
    public readonly string star_on_path = UIImagePath.star_on_path;
    public readonly string rating_url = "https://play.google.com/store/apps/details?id=com.example.app";


    void Start()
    {
        title.text = MText.GetStr("rating_popup_title");
        description.text = MText.GetStr("rating_popup_des");
        // Korean text gets a fixed title size of 60; other languages keep the scene's size.
        if (MText.GetLangCode() == "kr")
        {
            title.fontSize = 60;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)
        && GameDirector.Instance.dialogs.IsTopDialog(gameObject.name)
        && !GameDirector.Instance.IsLoadingSomething())
        {
            var _param = EventLog.GetDefaultParam();
            _param.Add("point", ratingNum.ToString());
            _param.Add("result", "x");
            _param.Add("from_in", GameDirector.Instance.asset.EventLogReviewStarFromIn);
            Sway.trackEvent("review_star", _param);

            OnClickButtonClose();
        }
    }

    void Awake()
    {
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

    void OnEnable()
    {
    }

    public void OnClickButtonConfirm()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        Debug.Log("ratingNum : " + ratingNum);
        // Only a full five-star rating opens the store page; any lower rating is just logged with
        // result o.
        if (ratingNum == 5)
        {
            Application.OpenURL(rating_url);
        }

        var _param = EventLog.GetDefaultParam();
        _param.Add("point", ratingNum.ToString());
        _param.Add("result", "o");
        _param.Add("from_in", GameDirector.Instance.asset.EventLogReviewStarFromIn);
        Sway.trackEvent("review_star", _param);

        Close();

    }


    public void OnClickButtonClose()
    {
        GameDirector.Instance.PlaySoundButtonClick();
        var _param = EventLog.GetDefaultParam();
        _param.Add("point", ratingNum.ToString());
        _param.Add("result", "x");
        _param.Add("from_in", GameDirector.Instance.asset.EventLogReviewStarFromIn);
        Sway.trackEvent("review_star", _param);
        Close();
    }

    /// <summary>
    /// Tapping the star that matches the current rating clears it: with ratingNum 3, tapping id 2
    /// turns every star off and resets ratingNum to 0, while tapping id 4 sets ratingNum to 5. id
    /// is zero-based; the star objects are ButtonStar1 to ButtonStar5.
    /// </summary>
    public void OnClickButtonStar(int id)
    {
        GameDirector.Instance.PlaySoundButtonClick();
        bool isAllOff = false;
        if (id + 1 == ratingNum)
        {
            isAllOff = true;
        }
        setStar(id, isAllOff);
        if (isAllOff)
        {
            ratingNum = 0;
        }
    }
    private void setStar(int id, bool isAllOff)
    {
        int maxStarNum = 5;

        // Set to id + 1 even when clearing; OnClickButtonStar zeroes it afterwards.
        ratingNum = id + 1;


        Sprite starOn = Resources.Load<Sprite>(star_off_path);
        Sprite starOff = Resources.Load<Sprite>(star_on_path);

        // Each star first gets the sprite from star_off_path, then stars 1 to ratingNum get the
        // sprite from star_on_path unless isAllOff is set.
        for (int i = 1; i <= maxStarNum; i++)
        {
            transform.Find("ButtonStar" + (i)).GetComponent<Image>().sprite = starOn;
            if (i <= ratingNum && isAllOff == false)
            {
                transform.Find("ButtonStar" + (i)).GetComponent<Image>().sprite = starOff;
            }

        }

    }
    private void Close()
    {
        // Set before hiding, so the flag is stored whether the player rated or dismissed the
        // dialog.
        GameDirector.Instance.asset.isShowStarPopup = true;
        GameDirector.Instance.dialogs.ShowGameDialog(gameObject.name, false);
    }
}
