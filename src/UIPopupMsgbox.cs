/*
 * Shows a plain message popup; Message is copied into TextResult in Start, so it must be assigned
 * before then, and closing sends ACTION_NONE.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupMsgbox : UIDialogBase 
{
	public enum ACTIONS
	{
		ACTION_NONE = 0,
	}

	public Text TextResult;

    public string Message;
    void Start()
    {
		TextResult.text = Message;
    }

    public override void OnClickClose()
    {
		this.Close(new EventArgsClosedMsgbox(ACTIONS.ACTION_NONE));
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
