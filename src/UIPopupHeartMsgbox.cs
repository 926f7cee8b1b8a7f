/*
 * Shows a message popup with localized heart title and description text. It closes with
 * ACTION_NONE, and its main button closes the popup first and then raises MoveMain for any
 * subscribers.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIPopupHeartMsgbox : UIDialogBase 
{
	public enum ACTIONS
	{
		ACTION_NONE = 0,
	}

	public Text TextResult;

	public Transform _TextTitle;
	public Transform _TextMsg;

    public string Message;
    void Start()
    {
		TextResult.text = Message;

		// Title and message objects are looked up by child name here, replacing any references set
		// in the Inspector, before the localized strings are written into them.
		this._TextTitle = this.transform.Find("TextTitle");
		this._TextMsg = this.transform.Find("TextMsg");

		GameDirector.UpdateUIText(this._TextTitle, RaldaNo.Lang.MText.GetStr("heart_msg_popup_title"));
		GameDirector.UpdateUIText(this._TextMsg, RaldaNo.Lang.MText.GetStr("heart_msg_popup_desc"));
    }

    public override void OnClickClose()
    {
		this.Close(new EventArgsClosedMsgbox(ACTIONS.ACTION_NONE));
    }

	// move main
	public void OnClickMain()
	{
		this.Close(new EventArgsClosedMsgbox(ACTIONS.ACTION_NONE));
		OnMoveMain(System.EventArgs.Empty);
	}

	public event EventHandler MoveMain;
	protected void OnMoveMain(EventArgs e)
	{
		EventHandler handler = MoveMain;
		if (handler != null)
		{
			handler(this, e);
		}
	}

    private void ExitGame()
    {
        GameDirector.Instance.LoadScene("main");
    }

	public class EventArgsClosedMsgbox : EventArgsClosed 
	{
		public ACTIONS action;

		public EventArgsClosedMsgbox(ACTIONS pAction = ACTIONS.ACTION_NONE, bool pIsAuto = false) : base(pIsAuto) 
		{
			this.action = pAction;
		}
	}
}
