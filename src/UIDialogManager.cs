/*
 * Keeps a stack of live dialog canvases cloned by name from the GameDialogs prefabs, and registers
 * itself as GameDirector.Instance.dialogs so other scripts can reach it. Showing a dialog pushes a
 * clone with a sortingOrder of 100 times the stack depth. Hiding acts only on the top dialog: it
 * destroys the clone and may resume the game. DlgStateChanged fires after each successful push or
 * pop and after InitGameDialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIDialogManager : MonoBehaviour {

	public GameObject[] GameDialogs;

	/// <summary>
	/// The top of this stack is the only dialog that reacts to Escape or can be hidden; clone names
	/// carry the "(Clone)" suffix that Instantiate appends.
	/// </summary>
	private Stack<GameObject> activeDlgs = new Stack<GameObject>();

	public event EventHandler DlgStateChanged;

	// Use this for initialization
	void Awake() {
        // If GameDirector.Instance is null at Awake, nothing is registered and every
        // GameDirector.Instance.dialogs call fails.
        if(GameDirector.Instance!=null) GameDirector.Instance.dialogs = this;
  	}

	void Start () {
		InitGameDialog();
	}

	void Update() {
	}

	public virtual void OnDlgStateChanged(EventArgs e)
	{
		if (DlgStateChanged != null)
			DlgStateChanged (this, e);
	}

	public bool IsDlgShowing()
	{
		return activeDlgs.Count > 0;
	}

	/// dialog relative default
	/// 
	public void InitGameDialog() {

		// With an empty prefab list, this returns before destroying any stacked clones and without
		// raising DlgStateChanged.
		if (GameDialogs.Length <= 0) {
			return;
		}
		foreach (var dlg in activeDlgs) {
			dlg.SetActive (false);
			Destroy (dlg);
		}
		activeDlgs.Clear ();
        OnDlgStateChanged(EventArgs.Empty);
    }

	/// <summary>
	/// These lookups pop the top and push the same object back, so the stack is unchanged; an empty
	/// stack gives false.
	/// </summary>
	public bool IsOnlyOneDialog(string canvasDlgName)
	{
		bool bRes = false;
		if (activeDlgs.Count == 1)
		{
			GameObject dlgActive = activeDlgs.Pop();

			if (dlgActive.name == canvasDlgName || dlgActive.name == (canvasDlgName + "(Clone)"))
			{
				bRes = true;
			}
			activeDlgs.Push(dlgActive);
		}

		return bRes;
	}
	public bool IsTopDialog (string canvasDlgName) {
		bool bRes = false;
		if (activeDlgs.Count > 0) {
			GameObject dlgActive = activeDlgs.Pop ();

			if (dlgActive.name == canvasDlgName || dlgActive.name == (canvasDlgName + "(Clone)")) {
				bRes = true;
			}
			activeDlgs.Push (dlgActive);
		}

		return bRes;
	}

	/// <summary>
	/// Returns null when the stack is empty or the top doesn't match; dialogs below the top are
	/// never searched.
	/// </summary>
	public GameObject GetTopDialog (string canvasDlgName) {
		GameObject go = null;

		if (activeDlgs.Count > 0) {
			GameObject dlgActive = activeDlgs.Pop ();

			if (dlgActive.name == canvasDlgName || dlgActive.name == (canvasDlgName + "(Clone)")) {
				go = dlgActive;
			}
			activeDlgs.Push (dlgActive);
		}

		return go;
	}

	public T ShowGameDialog<T>(string canvasDlgName, bool active = true) where T : MonoBehaviour {
		if (!active) {
			if (activeDlgs.Count > 0) {
				GameObject dlgActive = activeDlgs.Pop ();

				// A name that doesn't match the top leaves the stack as it was and only logs.
				if (dlgActive.name == canvasDlgName || dlgActive.name == (canvasDlgName + "(Clone)")) {
					dlgActive.SetActive (active);
					Destroy (dlgActive);
					OnDlgStateChanged(EventArgs.Empty);
				} else {
					activeDlgs.Push (dlgActive);
					Debug.Log (string.Format ("Can't set active {1} to '{0}', it's not top.", canvasDlgName, active));
				}

				//720 성 맞추기.. 클리어보상 3개터치하고 한개만 이동했을 때 RandomBoxes가 없어질 때 pause 풀리버림..
				if (activeDlgs.Count <= 0 || IsTopDialog (Constants.CANVAS_NAME_GAMEENDIMAGEMODEDIALOG) 
					|| IsTopDialog(Constants.CANVAS_NAME_ROULETTEDIALOG)) {
					// The resume check runs after every hide attempt, even a refused one, whenever
					// the stack is empty or the exposed top is the image-mode end dialog or the
					// roulette dialog.
					GameDirector.Instance.Resume ();
				}
			} else {
				Debug.Log ("No Dialog to be deactivate.");
			}
			return null;
		} 
        else 
        {
            // Only a copy already on top is refused; a dialog deeper in the stack can be shown
            // again.
            if(IsTopDialog(canvasDlgName))
            {
                Debug.Log(string.Format("dlg '{0}' is already on the top.", canvasDlgName));
                return null;
            }

			T gameDlgComp = null;
			int idxFound = 0;
			for (int idx = 0; idx < GameDialogs.Length; idx++) {
				if (GameDialogs [idx].name == canvasDlgName) {
					idxFound = idx;
					// If the matching prefab lacks a T component, the search still stops here, and
					// the method logs "Can't find dialog" and returns null.
					gameDlgComp = GameDialogs [idx].GetComponent<T> ();
					break;
				}
			}
            if (gameDlgComp != null)
            {
                T dlgInst = (T)Instantiate(gameDlgComp, new Vector2(0, 0), Quaternion.identity);
				activeDlgs.Push (dlgInst.gameObject);
				// Set after the push so Count includes the new dialog: the third dialog gets 300
				// and draws above 100 and 200. The prefab root needs a Canvas.
				dlgInst.GetComponent<Canvas> ().sortingOrder = 100*activeDlgs.Count;
                dlgInst.gameObject.SetActive(active);
                OnDlgStateChanged(EventArgs.Empty);
                return dlgInst;
            }

			Debug.Log (string.Format("Can't find dialog with name '{0}'.", canvasDlgName));
		}

		return null;
	}

	public GameObject ShowGameDialog(string canvasDlgName, bool active = true) {
		if (!active) {
			if (activeDlgs.Count > 0) {
				GameObject dlgActive = activeDlgs.Pop ();

				if (dlgActive.name == canvasDlgName || dlgActive.name == (canvasDlgName + "(Clone)")) {
					dlgActive.SetActive (active);
					Destroy (dlgActive);
					OnDlgStateChanged(EventArgs.Empty);
				} else {
					activeDlgs.Push (dlgActive);
					Debug.Log (string.Format ("Can't set active {1} to '{0}', it's not top.", canvasDlgName, active));
				}

				//720 성 맞추기.. 클리어보상 3개터치하고 한개만 이동했을 때 RandomBoxes가 없어질 때 pause 풀리버림..
                if (activeDlgs.Count <= 0 || IsTopDialog(Constants.CANVAS_NAME_GAMEENDIMAGEMODEDIALOG)
                    || IsTopDialog(Constants.CANVAS_NAME_ROULETTEDIALOG)){
                    GameDirector.Instance.Resume ();
				}
			} else {
				Debug.Log ("No Dialog to be deactivate.");
			}
			return null;
		} 
        else 
        {
            if(IsTopDialog(canvasDlgName))
            {
                Debug.Log(string.Format("dlg '{0}' is already on the top.", canvasDlgName));
                return null;
            }

			GameObject gameDlgComp = null;
			int idxFound = 0;
			for (int idx = 0; idx < GameDialogs.Length; idx++) {
				if (GameDialogs [idx].name == canvasDlgName) {
					idxFound = idx;
					gameDlgComp = GameDialogs [idx];
					break;
				}
			}

			if (gameDlgComp != null)
            {
                GameObject dlgInst = (GameObject)Instantiate(gameDlgComp, new Vector2(0, 0), Quaternion.identity);
				activeDlgs.Push (dlgInst);
				dlgInst.GetComponent<Canvas> ().sortingOrder = 100*activeDlgs.Count;
                dlgInst.SetActive(active);
                OnDlgStateChanged(EventArgs.Empty);
                return dlgInst;
            }
			
			Debug.Log (string.Format("Can't find dialog with name '{0}'.", canvasDlgName));
		}

		return null;
	}
}
