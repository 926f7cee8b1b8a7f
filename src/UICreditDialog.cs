/*
 * Closes the credits dialog through the dialog manager, either from its close button or when
 * Escape, the Android back key, is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UICreditDialog : MonoBehaviour {

	private Transform _ButtonAds;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) {
            // Only the topmost dialog reacts, and not while something is loading.
            if (!GameDirector.Instance.dialogs.IsTopDialog(gameObject.name))
            {
                return;
            }

            if (GameDirector.Instance.IsLoadingSomething())
            {
                return;
            }
            OnClickButtonClose ();
		}
	}

	public void OnClickButtonClose()
	{
		GameDirector.Instance.PlaySoundButtonClick ();
		Close ();
	}
		
	private void Close()
	{
        GameDirector.Instance.dialogs.ShowGameDialog(gameObject.name, false);
	}
}
