/*
 * On start, stretches this dialog's RectTransform along the axis GameDirector.IsExpandHeight
 * selects and leaves the other axis unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogAdjustment : MonoBehaviour {

	void Start () {
		AssignObjectRef ();
		ResolutionAdjust ();
	}
	
	void AssignObjectRef()
	{
	}
		
	private void ResolutionAdjust()
	{
		if (GameDirector.IsExpandHeight ()) {
			ExpandHeight ();
		} else {
			ExpandWidth ();
		}
	}
		
	private void ExpandWidth()
	{
		RectTransform rt = transform.GetComponent<RectTransform> ();
		// Example: a 1536x2048 screen gives 0.75 * 1920 = 1440 units wide.
		float width = ((float)Screen.width / Screen.height) * Constants.defaultHeight;

		rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
	}

	private void ExpandHeight()
	{
		RectTransform rt = transform.GetComponent<RectTransform> ();
		// Example: a 1080x2340 screen gives about 2.167 * 1080 = 2340 units tall.
		float height = ((float)Screen.height / Screen.width) * Constants.defaultWidth;

		rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
	}
}
