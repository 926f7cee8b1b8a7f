using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI popup confirm.
/// </summary>
public class UIPopupConfirm: UIDialogBase {
	/// <summary>
	/// The text result.
	/// </summary>
	public Text TextResult;
	/// <summary>
	/// The message.
	/// </summary>
	public string Message;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		// Message is read only once, in Start. Callers must set it right after showing the dialog,
		// because later changes are not displayed.
		TextResult.text = Message;
	}

	/// <summary>
	/// Raises the close dialog event.
	/// </summary>
	public override void OnClickClose(){
		// Closing without a choice reports ACTION_NONE, which is distinct from an explicit Cancel.
		this.Close(new EventArgsClosed(ACTIONS.ACTION_NONE));
	}

	/// <summary>
	/// Raises the click ok event.
	/// </summary>
	public virtual void OnClickOK(){
		this.Close(new EventArgsClosed(ACTIONS.ACTION_OK));
	}

	/// <summary>
	/// Raises the click cancel event.
	/// </summary>
	public virtual void OnClickCancel(){
		this.Close(new EventArgsClosed(ACTIONS.ACTION_CANCEL));
	}

	/// <summary>
	/// Actions.
	/// </summary>
	public enum ACTIONS : int {
		ACTION_NONE	= 0,
		ACTION_OK 	= 1,
		ACTION_CANCEL = 2,
	}

	/// <summary>
	/// Event arguments closed.
	/// </summary>
	public class EventArgsClosed: UIDialogBase.EventArgsClosed {
		/// <summary>
		/// The action.
		/// </summary>
		public ACTIONS	action;
		/// <summary>
		/// Initializes a new instance of the <see cref="UIPopupConfirm+EventArgsClosed"/> class.
		/// </summary>
		/// <param name="pAction">P action.</param>
		/// <param name="pIsAuto">If set to <c>true</c> p is automatic.</param>
		public EventArgsClosed(ACTIONS pAction = ACTIONS.ACTION_NONE, bool pIsAuto = false): base(pIsAuto){
			// pIsAuto goes to the base arguments. With no arguments, action is ACTION_NONE.
			action = pAction;
		}
	}
}
