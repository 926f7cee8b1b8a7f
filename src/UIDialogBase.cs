/*
 * Base behaviour for dialog canvases. On Awake it points the canvas at the camera named "Main
 * Camera", and Escape closes the dialog when it is the manager's top dialog. Close removes the
 * dialog through the manager before raising Closed. Subclasses may override OnClickClose, and they
 * may override ChangeEventArgsOnClosed to alter the args that handlers receive.
 */
using UnityEngine;
using System;

public class UIDialogBase : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

	private void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (!GameDirector.Instance.dialogs.IsTopDialog(gameObject.name))
			{
				return;
			}

			if (GameDirector.Instance.IsLoadingSomething())
			{
				return;
			}
			this.OnClickClose ();
		}
	}

	public delegate void EventHandlerDialog(object sender, EventArgsClosed e);

	public class EventArgsClosed : EventArgs
	{
		public bool isAuto;
		public EventArgsClosed(bool pIsAuto = false)
		{
			this.isAuto = pIsAuto;
		}
	}

	public event EventHandlerDialog Closed;

	protected void OnClosed(EventArgsClosed e)
	{
		EventArgsClosed newEv = this.ChangeEventArgsOnClosed(e);
		// Copying the delegate to a local keeps the null check and the call on the same handler
		// list.
		EventHandlerDialog handler = Closed;

		if(handler != null)
			handler(this, newEv);
	}

	protected virtual EventArgsClosed ChangeEventArgsOnClosed(EventArgsClosed e)
	{
		return e;
	}

	public virtual void OnClickClose()
	{
        this.Close(new EventArgsClosed ());
	}

	protected void Close(EventArgsClosed e)
	{
        GameDirector.Instance.PlaySoundButtonClick();
        // Handlers run after the manager has popped this dialog; Unity defers Destroy to the end
        // of the frame, so the component is still usable inside them.
        GameDirector.Instance.dialogs.ShowGameDialog(gameObject.name, false);

        OnClosed(e);
    }
}
