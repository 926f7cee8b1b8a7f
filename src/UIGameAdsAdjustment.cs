/*
 * On start, fits the banner-ad graphics into GameDirector's playgroundSetting.boundAdsArea when
 * IsExpandHeight is true, and deactivates the whole object otherwise. The child paths in
 * AssignObjectRef must exist, or ExpandHeight fails on a null transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameAdsAdjustment: MonoBehaviour {
	private Transform trnBannerAds;
	private Transform trnBannerAdsIcon;
	private Transform trnBannerAdsText;
	void Start () {
		AssignObjectRef ();
		ResolutionAdjust ();
	}
	
	void AssignObjectRef()
	{
		trnBannerAds = transform.Find ("BannerAds/Image");
		trnBannerAdsText = transform.Find ("BannerAds/banner_text");
		trnBannerAdsIcon = transform.Find ("BannerAds/banner_icon");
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
		this.gameObject.SetActive (false);
	}

	private void ExpandHeight()
	{
		Vector2 leftBottom = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));

		RectTransform rt = trnBannerAds.GetComponent<RectTransform> ();
		Bounds boundAdArea = GameDirector.Instance.playgroundSetting.boundAdsArea;
		float height = ((float)Screen.height / Screen.width) * Constants.defaultWidth;

		// Scales the reference height by the ad area's world height over twice the world y of the
		// screen's bottom edge. Example: height 2340, extents.y 0.5 and leftBottom.y -5 give 2340
		// * 1 / 10 = 234.
		float height_adj = height*(2*boundAdArea.extents.y)/Mathf.Abs(2*leftBottom.y);

		trnBannerAds.position = boundAdArea.center;
		// On screens taller than 16:9, such as 1080x2340 with a ratio of about 2.17, the text and
		// icon move up by 80% of the area's half-height.
		if ((float)Screen.height / Screen.width > Constants.defaultRatio) {
			trnBannerAdsText.position = trnBannerAdsText.position + new Vector3 (0, boundAdArea.extents.y * 8f / 10);
			trnBannerAdsIcon.position = trnBannerAdsIcon.position + new Vector3 (0, boundAdArea.extents.y * 8f / 10);
		}

		rt.sizeDelta = new Vector2(1080, height_adj);
	}
}
