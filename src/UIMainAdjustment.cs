/*
 * Fits three UI images to the screen's aspect ratio once, at start: the child "ImageBg" in the
 * middle, "ImageBottom" below it and "BannerAds/Image" above it. Start first caches the three
 * transforms, the scene camera and their world and screen positions. GameDirector.IsExpandHeight
 * then picks one adjustment. Either all three widths are stretched, or the top and bottom images
 * are moved and resized to fill the space left above and below the middle image.
 */
using UnityEngine;

public class UIMainAdjustment : MonoBehaviour {

	private Transform trnTop;
	private Transform trnMiddle;
	private Transform trnBottom;

	private Camera MainCam;
	/// <summary>
	/// World positions are kept as Vector2, so z is dropped; WorldToScreenPoint later reads them
	/// with z = 0.
	/// </summary>
	private Vector2 wPosTop;
	private Vector2 wPosMiddle;
	private Vector2 wPosBottom;
	/// <summary>
	/// Screen-pixel positions at start; ExpandHeight offsets the top and bottom images from these,
	/// so they must be filled before it runs.
	/// </summary>
	private Vector2 sPosTop;
	private Vector2 sPosMiddle;
	private Vector2 sPosBottom;

	// Use this for initialization
	void Start () {
		// AssignObjectRef has to run first, because ResolutionAdjust reads MainCam and the cached
		// screen positions that it fills.
		AssignObjectRef();
		ResolutionAdjust();
	}

	private void AssignObjectRef(){
		trnMiddle = transform.Find("ImageBg");
		trnBottom = transform.Find("ImageBottom");
		trnTop = transform.Find("BannerAds/Image");

		MainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
		wPosTop = trnTop.position;
		wPosMiddle = trnMiddle.position;
		wPosBottom = trnBottom.position;

		sPosTop = MainCam.WorldToScreenPoint(wPosTop);
		sPosMiddle = MainCam.WorldToScreenPoint(wPosMiddle);
		sPosBottom = MainCam.WorldToScreenPoint(wPosBottom);
	}

	private void ResolutionAdjust(){
		if (GameDirector.IsExpandHeight()){
			ExpandHeight();
		} else {
			ExpandWidth();
		}
	}

	private void ExpandWidth(){
		RectTransform rectTop = trnTop.GetComponent<RectTransform>();
		RectTransform rectMiddle = trnMiddle.GetComponent<RectTransform>();
		RectTransform rectBottom = trnBottom.GetComponent<RectTransform>();

		// Canvas width for a 1920-unit-tall reference: a 1080x1920 screen gives 1080, and a
		// 1125x2436 screen about 887.
		float screenWidthRelative = ((float)Screen.width / (float)Screen.height) * 1920f;

		rectTop.sizeDelta = new Vector2(screenWidthRelative, rectTop.sizeDelta.y);
		rectMiddle.sizeDelta = new Vector2(screenWidthRelative, rectMiddle.sizeDelta.y);
		rectBottom.sizeDelta = new Vector2(screenWidthRelative, rectBottom.sizeDelta.y);
	}

	private void ExpandHeight(){
		RectTransform rectTop = trnTop.GetComponent<RectTransform>();
		RectTransform rectMiddle = trnMiddle.GetComponent<RectTransform>();
		RectTransform rectBottom = trnBottom.GetComponent<RectTransform>();

		float screenHeigthRelative = ((float)Screen.height / Screen.width) * Constants.defaultWidth;

		// The two gaps are the room above and below the middle image and always add up to
		// screenHeigthRelative minus its height; e.g. 2000 tall, middle 1600 high at
		// anchoredPosition.y 20 gives gapTop 180 and gapBottom 220.
		float gapTop = ((screenHeigthRelative - rectMiddle.sizeDelta.y) / 2) - rectMiddle.anchoredPosition.y;
		float gapBottom = ((screenHeigthRelative - rectMiddle.sizeDelta.y) / 2) + rectMiddle.anchoredPosition.y;

		// The canvas-unit offset is scaled to pixels by Screen.width / Constants.defaultWidth
		// before converting back to world space, and z is zeroed afterwards.
		Vector3 topNewPosition = MainCam.ScreenToWorldPoint(new Vector3(sPosTop.x, sPosTop.y + ((gapTop - rectTop.sizeDelta.y) /2) * (Screen.width / Constants.defaultWidth), 0));
		topNewPosition.z = 0;
		trnTop.position = topNewPosition;
		Vector3 bottomNewPosition = MainCam.ScreenToWorldPoint(new Vector3(sPosBottom.x, sPosBottom.y - ((gapBottom - rectBottom.sizeDelta.y) /2) * (Screen.width / Constants.defaultWidth), 0));
		bottomNewPosition.z = 0;
		trnBottom.position = bottomNewPosition;

		// Heights change only after repositioning, because the offsets above use the original
		// sizeDelta.y values.
		rectTop.sizeDelta = new Vector2(rectTop.sizeDelta.x, gapTop);
		rectBottom.sizeDelta = new Vector2(rectBottom.sizeDelta.x, gapBottom);
	}

	/// <summary>
	/// Writes the screen size, both relative sizes, the three rects and the cached positions to the
	/// log.
	/// </summary>
	private void printPosition(){
		RectTransform rectTop = trnTop.GetComponent<RectTransform>();
		RectTransform rectMiddle = trnMiddle.GetComponent<RectTransform>();
		RectTransform rectBottom = trnBottom.GetComponent<RectTransform>();

		float screenWidthRelative = ((float)Screen.width / (float)Screen.height) * 1920f;
		float screenHeigthRelative = ((float)Screen.height / Screen.width) * Constants.defaultWidth;

		Debug.Log(string.Format("Screen:w:{0} h:{1}", Screen.width, Screen.height));
		Debug.Log(string.Format("Screen:screenWidthRelative:{0} screenHeigthRelative:{1}", screenWidthRelative, screenHeigthRelative));

		Debug.Log(string.Format("rectTop.rect:{0} anchor:{1}", rectTop.sizeDelta, rectTop.anchoredPosition));
		Debug.Log(string.Format("rectMiddle.rect:{0} anchor:{1}", rectMiddle.sizeDelta, rectMiddle.anchoredPosition));
		Debug.Log(string.Format("rectBottom.rect:{0} anchor:{1}", rectBottom.sizeDelta, rectBottom.anchoredPosition));

		Debug.Log(string.Format("posTop:w{0}, s{1}", wPosTop, sPosTop));
		Debug.Log(string.Format("posMiddle:w{0}, s{1}", wPosMiddle, sPosMiddle));
		Debug.Log(string.Format("posBottom:w{0}, s{1}", wPosBottom, sPosBottom));
	}

}
