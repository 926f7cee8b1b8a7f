/*
 * Shows a localized popup that links to the game's Facebook page and grants a one-time reward for
 * opening it. Start fills the texts and records in the shared asset that the popup has been shown.
 * The Like button opens the page, raises GetReward only while the asset's reward flag is still
 * false, and then hides the dialog. Escape and the close button hide the dialog the same way,
 * through the dialog manager, keyed by this object's name.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using RaldaNo;
using DG.Tweening;
using RaldaNo.Lang;

public class UIGameFacebookLike : MonoBehaviour {

	public Text title;
	public Text description;
	public Text ballName;

	private Transform _TextButtonLike;

	// Use this for initialization
	void Start () {

		this.title.text = MText.GetStr("facebook_popup_title");
		this.description.text = MText.GetStr("facebook_popup_des");
		this.ballName.text = MText.GetStr("facebook_popup_ball");

		// The prefab must have a child at ButtonLike/Text, because the found transform is used
		// directly for its Text component.
		this._TextButtonLike = this.transform.Find("ButtonLike/Text");
		this._TextButtonLike.GetComponent<Text>().text = MText.GetStr("balls_popup_confirm_button");

		// Only the Japanese language code changes the title size; every other language keeps the
		// prefab's font size.
		if (MText.GetLangCode() == "jp") 
		{
			this.title.fontSize = 65;
		}

		GameDirector.Instance.asset.isShowFacebookPopup = true;

	}
	
	// Update is called once per frame
	void Update () {

		bool bExitPopup = false;
			
		// Escape acts only when this popup is the top dialog and nothing is loading, so the back
		// key never closes a dialog hidden underneath.
		if (Input.GetKeyDown(KeyCode.Escape)
			&& GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name) == true
			&& GameDirector.Instance.IsLoadingSomething() == false)
		{
			bExitPopup = true;
		}
		
		if (bExitPopup)
		{
			this.OnClickButtonClose();
		}

	}

	public void OnClickButtonFacebook()
	{

		if( NativePlugins.Instance.IsFBShareServiceAvailable() ){
			Application.OpenURL("fb://page/000000000000000");
		} else {
			Application.OpenURL("https://www.facebook.com/ExampleStudio-000000000000000/?fref=ts");
		}

		// The flag is set before the event is raised, so later clicks skip this block and the
		// reward is granted once; the source tag is stored first so listeners can log it.
		if( !GameDirector.Instance.asset.isGetRewardFacebook ){
			GameDirector.Instance.asset.EventLogRewardFacebookFromIn = "popup";
			GameDirector.Instance.asset.isGetRewardFacebook = true;
			OnGetReward(System.EventArgs.Empty);
		}

		this.Close();

	}


	public void OnClickButtonClose()
	{
		
		GameDirector.Instance.PlaySoundButtonClick();
		this.Close();
	}

	private void Close()
	{
		GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);
	}

	public event EventHandler GetReward;

	public virtual void OnGetReward(EventArgs e)
	{
		// The handler is copied to a local so an unsubscribe between the null check and the call
		// cannot leave a null delegate.
		EventHandler handler = GetReward;
		if (handler != null)
			handler(this, e);
	}
	
}
