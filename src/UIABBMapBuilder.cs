using UnityEngine;
using UnityEngine.SceneManagement;
using MapBuilder;

public class UIABBMapBuilder : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Raises the click go to main event.
	/// </summary>
	public void OnClickGoToMain(){
		UIDialogBase.EventHandlerDialog callback = (sender, e) => {
			UIPopupConfirm.EventArgsClosed arg = e as UIPopupConfirm.EventArgsClosed;
			// Only OK loads the main scene. Close and Cancel leave the editor open.
			if(arg.action == UIPopupConfirm.ACTIONS.ACTION_OK){
				GameDirector.Instance.LoadScene("main");
			}
		};
		// The message and callback are attached only if the dialog exists. Otherwise the click
		// does nothing.
		UIPopupConfirm dlg = GameDirector.Instance.dialogs.ShowGameDialog<UIPopupConfirm>(MapBuilder.Constants.DLG_CONFIRM, true);
		if(dlg != null){
			dlg.Message = "Go to Main? \n you lost all changes.";
			dlg.Closed += callback;
		}
	}
}
