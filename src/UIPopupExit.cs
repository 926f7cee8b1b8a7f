/*
 * Runs the exit-confirmation popup. It shows a banner ad on wake, fills in its localized texts in
 * Start, and closes on Escape when it is the top dialog and nothing is loading. Confirming
 * abandons any running stage, hides the banner, saves and quits; closing hides the banner and
 * resumes play.
 */
using RaldaNo.Customize.Heart;
using RaldaNo.Lang;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupExit : MonoBehaviour
{
    public UIPopupExit()
    {
    }

    private void Awake()
    {
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        AdsManager.Instance.Show(AdsPosition.BANNER_DIALOG_EXIT);
    }
    
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)
            && GameDirector.Instance.dialogs.IsTopDialog(gameObject.name) 
            && GameDirector.Instance.IsLoadingSomething() == false)
        {
            OnClickClose();
        }
    }

    private void Start()
    {
        try
        {
            Text popupTitle = transform.Find("TextTitle").GetComponent<Text>();
            Text popupDescript = transform.Find("TextDescription").GetComponent<Text>();
            popupTitle.text = MText.GetStr("gameexit_popup_exit");
            popupDescript.text = MText.GetStr("gameexit_popup_descript");
            // Korean and Japanese titles are shrunk to 60% of the designed size, so 50 becomes 30;
            // lookup errors are swallowed so the popup still opens.
            if (MText.GetLangCode() == "kr")
            {
                popupTitle.fontSize = (int)((float)popupTitle.fontSize * 0.6f);
            }
            else if (MText.GetLangCode() == "jp")
            {
                popupTitle.fontSize = (int)((float)popupTitle.fontSize * 0.6f);
            }
        }
        catch (Exception)
        {
        }
    }

    public void OnClickExitConfirm()
    {
        try
        {
            // Errors while abandoning are only logged, so saving and quitting still happen.
            if (GameDirector.Instance.stage != null)
            {
                GameDirector.Instance.stage.EndGame("abandon");
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

        AdsManager.Instance.Hide(AdsPosition.BANNER_DIALOG_EXIT);

        GameDirector.Instance.PlaySoundButtonClick();
        bool saved = GameDirector.Instance.asset.Save();
        StartCoroutine(Quit());
    }

    private IEnumerator Quit()
    {
        Application.Quit();
        return null;
    }

    public void OnClickClose()
    {
        AdsManager.Instance.Hide(AdsPosition.BANNER_DIALOG_EXIT);

        GameDirector.Instance.PlaySoundButtonClick();
        GameDirector.Instance.Resume();
    }
}
