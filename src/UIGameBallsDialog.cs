/*
 * Shows every ball from BallsManager as a sliding carousel, lets the player step through them, and
 * either selects an owned ball or offers ways to get the one shown. Start makes one Position slot
 * per ball and one Image per ball, then positionInit rotates the list until the newest unlocked
 * ball, or else the selected ball, sits in the centre slot. moveImage rotates the images list by
 * one step, wraps selectedId, recolours the old and new choice, updates buttons and starts a
 * delayed bounce. While isRender is set, Update calls updateView each frame to ease images toward
 * their slots and refresh the text and buttons until the images settle. Position holds one slot's
 * layout, and BallAnimation moves the chosen ball.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RaldaNo.Lang;
using RaldaNo.Graphic.Effect;
using RaldaNo.Graphic.Blur;

public class UIGameBallsDialog : MonoBehaviour
{
	/// <summary>
	/// One fixed slot per ball, in index order. Slot CNETER_ID is drawn at scale 1.1 with depth 1,
	/// and every other slot at 0.5 with depth 0. Images rotate through these slots while the slots
	/// stay put.
	/// </summary>
	private List < Position > positions = new List<Position> ();
	/// <summary>
	/// Ball images in display order: images[i] is drawn at positions[i]. moveImage rotates this
	/// list.
	/// </summary>
	private List<GameObject> images = new List<GameObject> ();
	/// <summary>
	/// Ball images keyed by ball index, unaffected by rotation, so selectedId can look up the
	/// chosen ball's image directly.
	/// </summary>
	private Dictionary<int, GameObject> staticImages = new Dictionary<int,GameObject> ();
	/// <summary>
	/// Last step direction (+1 next, -1 previous). updateView uses it to snap, rather than ease,
	/// the image that wrapped around to the far end.
	/// </summary>
	private int direction;
	private readonly int CNETER_ID = 2;
	private bool isRender;
	/// <summary>
	/// Fraction of the remaining gap closed each frame: at 0.2, an image 100 units away moves 20,
	/// then 16, then 12.8.
	/// </summary>
	public float speed = 0.2f;
	private string disableId;
	/// <summary>
	/// Index into GetBalls() of the ball in the centre slot. moveImage keeps it in 0..count-1.
	/// </summary>
	private int selectedId;
	private int image_w = 250;
	/// <summary>
	/// Reference size for scaling: images are scaled by selected size divided by this value.
	/// </summary>
	private float maxBallSize;
	private BallAnimation ballAnimation;
	private Transform _TextButtonConfirm, _TextButtonBalls;

	void Start()
	{
		for (int i=0; i<BallsManager.Instance.GetBalls().Count; i++) {
			float scale = 0.5f;
			int depth = 0;

			if (i == CNETER_ID) {
				scale = 1.1f;
				depth = 1;
			}
			positions.Add (new Position (i * image_w, 0, scale, depth, string.Empty));

			// The result is min(largest size, 0.35): sizes 0.2, 0.5 and 0.3 give 0.35, and sizes
			// 0.1 and 0.25 give 0.25.
			if (BallsManager.Instance.GetBalls () [i].size > maxBallSize) {
				maxBallSize = BallsManager.Instance.GetBalls () [i].size;
				if (maxBallSize > 0.35f) {
					maxBallSize = 0.35f;
				}
			}
		}
		createImage ();
		positionInit ();
		// positionInit's moves leave isRender set. Clearing it makes this updateView place every
		// image directly at its slot instead of easing in.
		isRender = false;
		updateView ();
		// Removed in OnDestroy.
		GameDirector.Instance.FBRewardShowFinished += OnFacebookRewardFinished;
	}

	void OnFacebookRewardFinished(object sender, System.EventArgs e) {
		// One step forward and one back ends on the same ball, but reruns moveImage's refresh of
		// colours, buttons and new badge for it.
		moveImage (1);
		moveImage (-1);
	}

	void Update()
	{
		// Easing continues every frame until updateView sees the images settle and clears
		// isRender.
		if (isRender) {
			updateView ();
		}

		if (ballAnimation != null)
			ballAnimation.Update ();

		if (Input.GetKeyDown (KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog (gameObject.name) &&
			!GameDirector.Instance.IsLoadingSomething())
			OnClickButtonClose ();
	}

	void Awake()
	{
		GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		_TextButtonConfirm = transform.Find ("ButtonConfirm/Text");
		_TextButtonBalls = transform.Find ("ButtonBalls/Text");
		_TextButtonConfirm.GetComponent<Text> ().text = MText.GetStr ("balls_popup_confirm_button");
		_TextButtonBalls.GetComponent<Text> ().text = MText.GetStr ("balls_popup_getball_button");
		// Japanese shrinks the ball name and get-ball labels to 70%, truncated: a size of 30
		// becomes 21.
		if (MText.GetLangCode () == "jp") {
			int fontSize = transform.Find ("Panel/Text_ball").GetComponent<Text> ().fontSize;
			transform.Find ("Panel/Text_ball").GetComponent<Text> ().fontSize = (int)(fontSize*0.7f);
			fontSize = _TextButtonBalls.GetComponent<Text> ().fontSize;
			_TextButtonBalls.GetComponent<Text> ().fontSize = (int)(fontSize*0.7f);
		}
	}

	void OnDestroy()
	{
		ballAnimation = null;
		GameDirector.Instance.FBRewardShowFinished -= OnFacebookRewardFinished;
	}

	private void createImage()
	{
		int max_x = 0, max_y = 0;
		for (int i=0; i<positions.Count; i++) {
			GameObject obj = new GameObject ("Image_ball" + (i + 1));
			obj.AddComponent <CanvasRenderer>();

			Image image = obj.AddComponent < Image >();
			image.sprite = BallsManager.Instance.GetBalls () [i].image;

			bool available = BallsManager.Instance.CheckOwnedBall(i);
			image.color = setActivateColor(available, false);
			obj.GetComponent<RectTransform>().sizeDelta = new Vector2(image_w, image_w);
			obj.transform.SetParent (this.transform.Find ("Panel/GameObject_balls"));
			obj.transform.localPosition = new Vector2(0, 0);
			if (i == 0) {
				// The offset is read once, from the first image after it is parented, and reused
				// for every slot.
				max_x =  (int)this.transform.Find ("Panel/GameObject_balls/Image_ball1").gameObject.transform.localPosition.x;
				max_y =  (int)this.transform.Find ("Panel/GameObject_balls/Image_ball1").gameObject.transform.localPosition.y;
			}

			// Shifts slots left by two image widths so the centre slot, index 2 at x = 500, lands
			// on max_x. With max_x 0, slots 0 to 4 sit at -500, -250, 0, 250 and 500.
			this.positions [i].x += max_x - image_w * 2;
			this.positions [i].y = max_y;
			obj.transform.localPosition = new Vector2(this.positions [i].x, this.positions [i].y);

			images.Add (obj);
			staticImages.Add (i, obj);
		}
		updateView ();
	}

	private void setNewImage(bool activate)
	{
		this.transform.Find ("Image_new").gameObject.SetActive (activate);
	}

	private void positionInit()
	{
		// Ball k starts in slot k, so selectedId starts at CNETER_ID. Two backward steps bring
		// ball 0 to the centre with selectedId 0. Forward steps then stop at the ball whose id
		// equals findId; if none matches, one step per ball wraps back to ball 0.
		selectedId = CNETER_ID;

		moveImage (-1);
		moveImage (-1);

		int findId;
		// The last entry of newBallId takes priority over the selected ball, so a newly obtained
		// ball is shown first.
		int size = GameDirector.Instance.asset.newBallId.Count;
		if (size > 0) {
			findId = GameDirector.Instance.asset.newBallId [size - 1];
		} else {
			findId = BallsManager.Instance.GetSelectedBallInfo ().id;
		}	

		for (int i=0; i<BallsManager.Instance.GetBalls().Count; i++) {
			if (BallsManager.Instance.GetBalls () [i].id == findId) {
				break;
			}
			moveImage (1);
		}
	}

	private void updateInfo()
	{
		string grade = BallsManager.Instance.GetBalls () [selectedId].grade;
		if (BallsManager.Instance.GetBalls () [selectedId].grade == "default") {
			grade = "normal";
		}
		// This upper-cased text is replaced by the switch below for every grade, so the label
		// always ends up as the localized string.
		this.transform.Find ("Panel/Text_grade").GetComponent<Text>().text = grade.ToUpper();
		this.transform.Find ("Panel/Text_ball").GetComponent<Text>().text = BallsManager.Instance.GetBalls () [selectedId].name;
		// Size is shown times ten, so 0.35 reads as "3.5CM".
		// "G7": Unity's runtime printed a float with 7 digits (1.8); .NET Core's plain ToString() prints 1.8000001.
		this.transform.Find ("Panel/Text_size").GetComponent<Text>().text = (BallsManager.Instance.GetBalls () [selectedId].size * 10).ToString ("G7") + "CM";
		this.transform.Find ("Panel/Text_skill").GetComponent<Text>().text = BallsManager.Instance.GetBalls () [selectedId].skill;

		// Unknown grades get the same white colour and text as "normal"; epic is purple, unique
		// yellow and legendary red-orange.
		Color32 gradeColor;
		switch (BallsManager.Instance.GetBalls () [selectedId].grade) {
			case "normal":
				gradeColor = new Color32 (255, 255, 255, 255);
			this.transform.Find ("Panel/Text_grade").GetComponent<Text>().text = MText.GetStr ("ball_grade_normal");
				break;
			case "epic":
				gradeColor = new Color32 (170, 100, 255, 255);
			this.transform.Find ("Panel/Text_grade").GetComponent<Text>().text = MText.GetStr ("ball_grade_epic");
				break;
			case "unique":
				gradeColor = new Color32 (255, 255, 0, 255);
			this.transform.Find ("Panel/Text_grade").GetComponent<Text>().text = MText.GetStr ("ball_grade_unique");
				break;
			case "legendary":
				gradeColor = new Color32 (255, 50, 0, 255);
			this.transform.Find ("Panel/Text_grade").GetComponent<Text>().text = MText.GetStr ("ball_grade_legendary");
				break;
			default:
				gradeColor = new Color32 (255, 255, 255, 255);
			this.transform.Find ("Panel/Text_grade").GetComponent<Text>().text = MText.GetStr ("ball_grade_normal");
				break;
		}
		this.transform.Find ("Panel/Text_grade").GetComponent<Text>().color = gradeColor;
		// All three acquire buttons are hidden first, then re-shown by rule. ButtonFB shows for an
		// unowned ball whose getWay is Ball.Way.FACEBOOK. ButtonShop shows for any legendary ball.
		// ButtonBalls shows whenever ButtonFB does not.
		disableAllWay ();

		bool available = BallsManager.Instance.CheckOwnedBall (BallsManager.Instance.GetBalls () [selectedId].id);
		bool enableFB = false;
		if (!available) {
			int getWay = BallsManager.Instance.GetBalls () [selectedId].getWay;
			switch (getWay) {
				case (int)Ball.Way.FACEBOOK:
				this.transform.Find ("ButtonFB").gameObject.SetActive (true);
					enableFB = true;
					break;
				case (int)Ball.Way.IAP:
				break;
			}
		}
		if (BallsManager.Instance.GetBalls () [selectedId].grade == "legendary") {
			this.transform.Find ("ButtonShop").gameObject.SetActive (true);
		}

		if (!enableFB) {
			this.transform.Find ("ButtonBalls").gameObject.SetActive (true);
		}
	}

	private void disableAllWay()
	{
		transform.Find ("ButtonBalls").gameObject.SetActive (false);
		transform.Find ("ButtonFB").gameObject.SetActive (false);
		transform.Find ("ButtonShop").gameObject.SetActive (false);
	}

	private void updateView() {
		for (int i=0; i<images.Count; i++) {
			int depth = positions [i].depth;
			int tempDepth = images [i].transform.GetSiblingIndex ();
			// Adding the slot depth to the current sibling index moves the centre image later in
			// sibling order on each call, so it draws above its neighbours; other slots add 0.
			images [i].transform.SetSiblingIndex (tempDepth + depth);


			float scale_x = positions [i].scale;
			float scale_y = positions [i].scale;
			// Every image is scaled by the selected ball's size, not its own. With maxBallSize
			// 0.35 and a selected size of 0.175, the centre slot scale becomes 1.1 × 0.5 = 0.55.
			// Sizes of 0.6 or more shrink a further 15%.
			float ballSize = BallsManager.Instance.GetBalls () [selectedId].size;
			scale_x *= ballSize/maxBallSize;
			scale_y *= ballSize/maxBallSize;

			if (ballSize >= 0.6f) {
				scale_x *= 0.85f;
				scale_y *= 0.85f;
			}

			// Snaps when not animating, and also snaps the image that wrapped to the opposite end
			// (last on a forward step, first on a backward one) so it does not glide across the
			// row.
			if (!isRender || (direction > 0 && i == images.Count - 1) || (direction < 0 && i == 0)) {
				images [i].transform.localPosition = new Vector2 (positions [i].x, positions [i].y);
				images [i].transform.localScale = new Vector2 (scale_x, scale_y);
			} else {
				images [i].transform.localPosition += new Vector3 ((positions [i].x - images [i].transform.localPosition.x) * speed, 0, 0);
				images [i].transform.localScale += new Vector3 ((scale_x - images [i].transform.localScale.x) * speed, (scale_y - images [i].transform.localScale.y) * speed, 0);
			}
		}
		updateInfo ();
		// Settling is judged on images[1] alone: once its rounded x equals its slot, isRender is
		// cleared and easing stops for all images. updateInfo above runs on every frame until
		// then.
		if (Mathf.Round(images [1].transform.localPosition.x) == positions [1].x) {
			completedMoveImage ();
		}
	}

	private void completedMoveImage()
	{
		this.isRender = false;
	}

	/// <summary>
	/// Owned balls are white and unowned ones black. Alpha is 255 for the selected ball and 51
	/// (20%) otherwise.
	/// </summary>
	private Color32 setActivateColor (bool owned, bool selected)
	{
		if (owned) {
			if (selected) {
				return new Color32 (255, 255, 255, 255);
			}
			return new Color32 (255, 255, 255, 51);
		} else {
			if (selected) {
				return new Color32 (0, 0, 0, 255);
			}
			return new Color32 (0, 0, 0, 51);
		}
	}

	private void moveImage(int direction)
	{
		this.direction = direction;
		if (direction < 0) {
			// Reversing around the same rotation makes -1 move the last image to the front, while
			// +1 moves the first image to the end.
			images.Reverse ();
		}
		Queue<GameObject> queue = new Queue<GameObject> (images);
		GameObject item = queue.Dequeue ();
		queue.Enqueue (item);

		images = new List<GameObject> (queue);
		if (direction < 0) {
			images.Reverse ();
		}

		bool available = BallsManager.Instance.CheckOwnedBall (BallsManager.Instance.GetBalls () [selectedId].id);
		GameObject gameObj;
		staticImages.TryGetValue (selectedId, out gameObj);
		if (gameObj != null) {
			gameObj.GetComponent<Image> ().color = setActivateColor(available, false);
		}
		// Stopping the previous bounce also returns that ball to its resting y.
		if (ballAnimation != null) {
			ballAnimation.Stop ();
		}

		// Adding the count before the modulo keeps the index non-negative. With 5 balls, 0 - 1 + 5
		// = 4 and 4 % 5 = 4; 4 + 1 + 5 = 10 gives 0.
		selectedId += direction + staticImages.Count;
		selectedId = selectedId % staticImages.Count;

		available = BallsManager.Instance.CheckOwnedBall (BallsManager.Instance.GetBalls () [selectedId].id);
		GameObject nextGameObj;
		staticImages.TryGetValue (selectedId, out nextGameObj);
		if (nextGameObj != null) {
			nextGameObj.GetComponent<Image> ().color = setActivateColor(available, true); 
		}

		setButtonApply (available);
		isRender = true;	

		// IsNewBall is read before LetOldBall is called for the same id.
		setNewImage (GameDirector.Instance.asset.IsNewBall (BallsManager.Instance.GetBalls () [selectedId].id));
		GameDirector.Instance.asset.LetOldBall (BallsManager.Instance.GetBalls () [selectedId].id);

		// The new animation captures the ball's current y as its rest height, and DelayBall starts
		// it one second later.
		ballAnimation = new BallAnimation (staticImages [selectedId]);
		// Small Delay
		StartCoroutine(DelayBall(ballAnimation));
	}

	IEnumerator DelayBall(BallAnimation ballAnimation) {
		yield return new WaitForSeconds(1f);
		if (ballAnimation != null)
			ballAnimation.Start ();
	}

	private void setButtonApply(bool owned)
	{
		// Confirm is hidden for unowned balls. It is shown but grey and not clickable when the
		// ball is already the selected one.
		GameObject go = transform.Find ("ButtonConfirm").gameObject;
		if (!owned) {
			go.SetActive (false);
		} else {
			go.GetComponent<Image> ().color = Color.white;
			go.GetComponent<Button> ().interactable = true;
			go.SetActive (true);

			if (BallsManager.Instance.GetSelectedBallInfo ().id == BallsManager.Instance.GetBalls () [selectedId].id) {
				go.GetComponent<Image> ().color = Color.gray;
				go.GetComponent<Button> ().interactable = false;
			}
		}
	}

	public void OnClickButtonNext()
	{
		GameDirector.Instance.PlaySoundButtonClick ();
		moveImage (1);
	}
	public void OnClickButtonPrev()
	{
		GameDirector.Instance.PlaySoundButtonClick ();
		moveImage (-1);
	}
	public void OnClickButtonConfirm()
	{
		GameDirector.Instance.PlaySoundButtonClick ();
		GameDirector.Instance.asset.SelectBallId (BallsManager.Instance.GetBalls () [selectedId].id);
		Close ();
	}

	public void OnClickButtonFB()
	{
		GameDirector.Instance.PlaySoundButtonClick ();
		// The page opens in the native app when the share service reports available, otherwise in
		// the browser.
		if (NativePlugins.Instance.IsFBShareServiceAvailable ()) {
			Application.OpenURL ("fb://page/" + "000000000000000");
		} else {
			Application.OpenURL ("https://www.facebook.com/" + "ExampleStudio-000000000000000/?fref=ts");
		}
		// The reward is flagged and queued only once. Its source is recorded as "change_ball", and
		// FBRewardShowFinished later triggers OnFacebookRewardFinished.
		if (!GameDirector.Instance.asset.isGetRewardFacebook) {
			GameDirector.Instance.asset.EventLogRewardFacebookFromIn = "change_ball";
			GameDirector.Instance.asset.isGetRewardFacebook = true;
			GameDirector.Instance.LetFBRewardShowOnNextResume();
		}
	}

	public void OnClickButtonGotoShop()
	{
		GameDirector.Instance.PlaySoundButtonClick ();
		GoToShop ();
	}

	void GoToShop() {
		GameObject dialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
		UIGameShopDialog shop = dialog.GetComponent<UIGameShopDialog>();
		shop.verticalScrollValue = 0.05f;
	}	

	public void OnClickButtonGetBallsRoulette() {
		GameDirector.Instance.PlaySoundButtonClick();

		// Logs a button_click event with the default parameters plus this button's name, then
		// opens the roulette.
		Dictionary<string, string> ad = EventLog.GetDefaultParam();
		ad.Add("button_name", "get_ball_change_ball");
		Sway.trackEvent("button_click", ad);

		TryRolletteBall ();
	}

	void TryRolletteBall() {
		// Opens the roulette dialog with its start allowed and its kind set to "ball".
		GameObject dialog = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteBallDialog", true);
		UIGameRouletteBall roulette = dialog.GetComponent<UIGameRouletteBall>();
		roulette.SetRouletteStartAvailable(true);
		roulette.rouletteKind = "ball";
	}

	public void OnClickButtonClose()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		Close();
	}

	void Close()
	{
		GameDirector.Instance.dialogs.ShowGameDialog(gameObject.name, false);
	}
}

/// <summary>
/// Layout of one carousel slot: local x and y in the balls panel, scale, and the depth added to the
/// image's sibling index.
/// </summary>
class Position {
	public int x, y;
	public float scale;
	public int depth;
	public string image;
	public Position(int x, int y, float scale, int depth, string image) {
		this.x = x;
		this.y = y;
		this.scale = scale;
		this.depth = depth;
		this.image = image;
	}
}
/// <summary>
/// Bounce for the selected ball. It falls from its rest y to a floor 140 units lower and rebounds
/// at 90% speed after each hit. Steps are per frame and not scaled by time.
/// </summary>
class BallAnimation {
	private GameObject ball;
	private float gravitySpeed;
	private float posY;
	public float height;
	private bool isUpdate;
	private float gravity = 1.5f;
	private float speedY = 0.5f;
	private float bounce = 0.9f;

	public BallAnimation(GameObject ball) {
		this.ball = ball;
		this.posY = ball.transform.localPosition.y;
		// Floor is 140 units below rest: a rest y of 0 gives a floor of -140.
		this.height = posY - 140;
	}

	public void Update() {
		if (!isUpdate) {
			return;
		}

		// Falling speed grows 1.5 per frame, and 0.5 more is added to every step, so the first
		// frames drop 2, 3.5 and 5 units.
		gravitySpeed += gravity;
		ball.transform.localPosition -= new Vector3 (0, speedY + gravitySpeed, 0);
		if(ball.transform.localPosition.y < height) {
			ball.transform.localPosition = new Vector2(ball.transform.localPosition.x, height);
			gravitySpeed *= (bounce * -1);
			// Stops once the rebound speed is under 0.7, that is, after a hit slower than about
			// 0.78.
			if (gravitySpeed > -0.7) {
				Stop ();
			}
		}
	}

	public void Start() {
		this.isUpdate = true;
	}

	public void Stop() {
		this.isUpdate = false;
		// Every stop returns the ball to the y captured when the animation was created.
		ball.transform.localPosition = new Vector2 (this.ball.transform.localPosition.x, posY);
	}
}
