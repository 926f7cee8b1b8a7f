/*
 * Drives the in-game pause popup: it shows the sound and music toggle states, handles Escape, and
 * either resumes play or abandons the current game and returns to the main scene. Both resume and
 * leave pick an interstitial ad slot by GameMode. The ad is skipped for pvp, and for classic or
 * stage when the asset store reports no interstitial is ready. Leaving a pvp match waits for
 * either the match's leave callback or a loading timeout before loading main.
 */
using UnityEngine;
using System;

public class UIPopupPause : MonoBehaviour {
    public Sprite btn_bgm_on;
    public Sprite btn_bgm_off;

    public Sprite btn_effect_on;
    public Sprite btn_effect_off;

    // Use this for initialization
    void Start () {
        // Sprites are chosen from the saved off flags, so the buttons match the current settings
        // when the popup opens.
        if (!(GameDirector.Instance.asset.isSoundOff))
        {
            this.transform.Find("ButtonSound").GetComponent<UnityEngine.UI.Image>().sprite = btn_effect_on;
        }
        else
        {
            this.transform.Find("ButtonSound").GetComponent<UnityEngine.UI.Image>().sprite = btn_effect_off;
        }
        if (!(GameDirector.Instance.asset.isMusicOff))
        {
            this.transform.Find("ButtonSoundBgm").GetComponent<UnityEngine.UI.Image>().sprite = btn_bgm_on;
        }
        else
        {
            this.transform.Find("ButtonSoundBgm").GetComponent<UnityEngine.UI.Image>().sprite = btn_bgm_off;
        }

		// Only an unfinished classic game swaps the Main button for Save.
		if (GameDirector.Instance.GameMode == "classic" && !GameDirector.Instance.stage.bGameEnd)
		{
			this.transform.Find("ButtonSave").gameObject.SetActive(true);
			this.transform.Find("ButtonMain").gameObject.SetActive(false);
		}

		// Any loading overlay present when the popup opens is destroyed.
		if (GameDirector.Instance.IsLoadingSomething())
		{
			GameDirector.Instance.DestroyLoadingInstance();
		}
	}

	// support popup back key 
	void Update()
	{
		// Escape only acts when this popup is the top dialog, matched by GameObject name, and
		// nothing is loading.
		if (Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name))
		{
			if(!GameDirector.Instance.IsLoadingSomething())
				this.OnClickResume();
		}        
	}


	// Awake
    void Awake() {
        this.GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

    public void OnClickMain()
	{
		OnMoveMain(this, EventArgs.Empty);
	}

	private void OnMoveMain(object sender, EventArgs e)
	{
		// These defaults apply when GameMode matches none of the branches: no game is ended, the
		// classic slot is used and the ad location is empty.
		AdsPosition position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CLASSIC;
		string adLocation = string.Empty;

		if (GameDirector.Instance.GameMode == "classic")
		{
			GameDirector.Instance.stage.EndGame("abandon");
			position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CLASSIC;
			adLocation = "normal_pause";
		}
		else if (GameDirector.Instance.GameMode == "99balls")
		{
			GameDirector.Instance.stage99balls.EndGame("abandon");
			position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_99BALLS;
			adLocation = "99balls_pause";
		}
		else if (GameDirector.Instance.GameMode == "brickart")
		{
			GameDirector.Instance.stage99balls.EndGame("abandon");
			position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_BRICKART;
			adLocation = "brickart_pause";
		}
		else if (GameDirector.Instance.GameMode == "challenge")
		{
			GameDirector.Instance.stage99balls.EndGame("abandon");
			position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CHALLENGE;
			adLocation = "challenge_pause";
		}
		else if (GameDirector.Instance.GameMode == "pvp")
		{
			GameDirector.Instance.stagepvp.EndGame("abandon");
			position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_PVP;
			adLocation = "pvp_pause";
		}
		else if (GameDirector.Instance.GameMode == "stage")
		{
			GameDirector.Instance.stagestage.EndGame("abandon");
			position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_STAGE;
			adLocation = "stage_pause";
		}

		// For 99balls, brickart and challenge there is no readiness check, so those modes always
		// go through ShowInterstitial with GoToMain as the callback.
		if (GameDirector.Instance.GameMode == "pvp" || 
			(GameDirector.Instance.GameMode == "classic" && !GameDirector.Instance.asset.IsReadyToInterstitialAds()) ||	// classic 에서 interstitial 카운트가 모자른 경우 광고 중지
			(GameDirector.Instance.GameMode == "stage" && !GameDirector.Instance.asset.IsReadyToInterstitialAds())      // stage 에서 interstitial 카운트가 모자른 경우 광고 중지
		    )
		{
			// The skip path resumes and then loads main directly; otherwise GoToMain runs as the
			// ad's completion callback.
			GameDirector.Instance.Resume();

            GoToMain();
        }
        else
        {
            AdsManager.Instance.ShowInterstitial(position, adLocation, this.GoToMain);
        }
	}

	private void GoToMain()
	{
		if (GameDirector.Instance.GameMode == "pvp" && GameDirector.Instance.pvpgame != null)
		{
			// Shared by both callbacks below so that only the first to arrive, leave-complete or
			// the 20-second loading timeout, loads the main scene.
			bool isCallback = false;

			GameDirector.Instance.HideLoadingView();
			GameDirector.Instance.Pause(false);
			// Shows a loading overlay with a 20-second timeout and a processing message while the
			// match is left.
			GameDirector.Instance.CreateLoadingInstance(false, 20.0f, new EventHandler(
			(sender, e) => {
				if (isCallback) return;
				isCallback = true;

				GameDirector.Instance.Resume();
				GameDirector.Instance.LoadScene("main");
			}
			), true, RaldaNo.Lang.MText.GetStr("multiplay_popup_processing"));

			GameDirector.Instance.pvpgame.LeftGame(() => 
			{
				if (isCallback) return;
				isCallback = true;

				GameDirector.Instance.HideLoadingView();
				GameDirector.Instance.LoadScene("main");
			});
		}
		else
		{
			// Outside pvp, or when there is no pvpgame, main is loaded at once.
			GameDirector.Instance.LoadScene("main");
		}
	}	

	public void OnClickResume () {
        // Uses the same mode-to-slot mapping as OnMoveMain, but no game is ended.
        AdsPosition position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CLASSIC;
        string adLocation = string.Empty;

        if (GameDirector.Instance.GameMode == "classic")
        {
            position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CLASSIC;
            adLocation = "normal_pause";
        }
        else if (GameDirector.Instance.GameMode == "99balls")
        {
            position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_99BALLS;
            adLocation = "99balls_pause";
        }
        else if (GameDirector.Instance.GameMode == "brickart")
        {
            position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_BRICKART;
            adLocation = "brickart_pause";
        }
        else if (GameDirector.Instance.GameMode == "challenge")
        {
            position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_CHALLENGE;
            adLocation = "challenge_pause";
        }
        else if (GameDirector.Instance.GameMode == "pvp")
        {
            position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_PVP;
            adLocation = "pvp_pause";
        }
        else if (GameDirector.Instance.GameMode == "stage")
        {
            position = AdsPosition.INTERSTITIAL_DIALOG_PAUSE_STAGE;
            adLocation = "stage_pause";
        }

        if (GameDirector.Instance.GameMode == "pvp" || 
			(GameDirector.Instance.GameMode == "classic" && !GameDirector.Instance.asset.IsReadyToInterstitialAds()) ||	// classic 에서 interstitial 카운트가 모자른 경우 광고 중지
			(GameDirector.Instance.GameMode == "stage" && !GameDirector.Instance.asset.IsReadyToInterstitialAds())      // stage 에서 interstitial 카운트가 모자른 경우 광고 중지
        )
        {
            GameDirector.Instance.Resume();
        }
        else
        {
            // On the ad path, RecordInterstitialAds is the completion callback and Resume is not
            // called here.
            AdsManager.Instance.ShowInterstitial(position, adLocation, GameDirector.Instance.asset.RecordInterstitialAds);
        }
    }

    public void OnClickSound()
    {
        GameDirector.Instance.gameSoundONOFF();

        // The flag is read after the toggle, so the sprite shows the new state.
        if (!(GameDirector.Instance.asset.isSoundOff))
        {
            this.transform.Find("ButtonSound").GetComponent<UnityEngine.UI.Image>().sprite = btn_effect_on;
        }
        else
        {
            this.transform.Find("ButtonSound").GetComponent<UnityEngine.UI.Image>().sprite = btn_effect_off;
        }
    }

    public void OnClickSoundBgm()
    {
        GameDirector.Instance.gameMusicONOFF();

        if (!(GameDirector.Instance.asset.isMusicOff))
        {
            this.transform.Find("ButtonSoundBgm").GetComponent<UnityEngine.UI.Image>().sprite = btn_bgm_on;

            // Background music plays on the StageManager object's AudioSource; if that object is
            // absent, only the sprite changes.
            GameObject stageManager = GameObject.Find("StageManager");

            if (stageManager != null)
            {
                stageManager.GetComponent<AudioSource>().Play();
            }
        }
        else
        {
            this.transform.Find("ButtonSoundBgm").GetComponent<UnityEngine.UI.Image>().sprite = btn_bgm_off;

            GameObject stageManager = GameObject.Find("StageManager");

            if (stageManager != null)
            {
                stageManager.GetComponent<AudioSource>().Pause();
            }
        }
    }
}
