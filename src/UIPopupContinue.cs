/*
 * Asks whether to start a new classic game or continue one, closing through UIDialogBase.Close
 * with an EventArgsClosedContinue whose action records the choice; the close button reports
 * ACTION_NONE.
 */
using RaldaNo.Lang;
using System;

using UnityEngine;
using UnityEngine.UI;

public class UIPopupContinue : UIDialogBase {
    private void Start()
    {
        // Any exception while finding or labelling the buttons is swallowed, leaving any labels
        // not yet set with their scene text.
        try
        {
            Text tNew = transform.Find("ButtonNew/Text").GetComponent<Text>();
            Text tContinue = transform.Find("ButtonContinue/Text").GetComponent<Text>();

            tNew.text = MText.GetStr("mode_classic_start_newgame");
            tContinue.text = MText.GetStr("mode_classic_start_continue");
            if(MText.GetLangCode() == "jp")
            {
                // Japanese shrinks the new-game label to 80 percent, truncated: size 40 becomes
                // 32.
                tNew.fontSize = (int)(0.8f*tNew.fontSize);
            }
        }catch(Exception)
        {
            
        }

    }
    public enum ACTIONS
    {
        ACTION_NONE = 0,
        ACTION_GAME_CLASSIC_NEW = 1,
        ACTION_GAME_CLASSIC_CONTINUE = 2,

    }

    public override void OnClickClose()
    {
        Close(new EventArgsClosedContinue(ACTIONS.ACTION_NONE));
    }

    public void OnClickNew()
    {
        Close(new EventArgsClosedContinue(ACTIONS.ACTION_GAME_CLASSIC_NEW));
    }

    public void OnClickContinue()
    {
        Close(new EventArgsClosedContinue(ACTIONS.ACTION_GAME_CLASSIC_CONTINUE));
    }

    /// <summary>
    /// Carries the chosen action; pIsAuto passes straight to the EventArgsClosed base.
    /// </summary>
    public class EventArgsClosedContinue : EventArgsClosed
    {
        public ACTIONS action;
        public EventArgsClosedContinue(ACTIONS pAction = ACTIONS.ACTION_NONE, bool pIsAuto = false) : base(pIsAuto)
        {
            action = pAction;
        }
    }
}
