/*
 * Builds a scrollable, snake-ordered grid of numbered stage buttons for the brickart or challenge
 * game mode, one per ConvertImageToBrick.NUM_OF_FILES, and reports the chosen stage. GenerateMap
 * runs once at Start and lays the buttons out five per row with arrows between them. It also locks
 * stages past the saved challenge stage, colours earned stars and scrolls near the current stage.
 * A click goes through the per-button listener to OnClickStage, which hides this dialog and raises
 * Closed with the stage index; Escape or OnClickClose only hides it.
 */
using UnityEngine;

/// <summary>
/// This is scripts is to generate stage buttons, which refer to a specific level of the game.
/// </summary>
public class UIMapBrickArt : MonoBehaviour
{
	/// <summary> The straight line prefab button </summary>
	public UnityEngine.UI.Button StageButtonPref;
	/// <summary> The ScrollView object on the canvas window </summary>
	public RectTransform ScrollViewTran;
	public Sprite StarYellow;
	public Sprite ArrowRight;
	public Sprite ArrowTop;
	public UnityEngine.UI.Scrollbar VerticalScroll;

	void Awake ()
	{
		// Assigns the scene object named "Main Camera" as the canvas camera before Start builds
		// the map.
		this.GetComponent<Canvas> ().worldCamera = GameObject.Find ("Main Camera").GetComponent<Camera> ();
	}

	void Start ()
	{
		this.GenerateMap ();
	}

	void Update ()
	{
		// Escape closes the map only when it is the topmost dialog by this object's name and
		// nothing is loading.
		if (Input.GetKeyDown (KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog (gameObject.name) && !GameDirector.Instance.IsLoadingSomething ()) {
			this.OnClickClose ();
		}
	}

	public void OnClickStage (int stageIndex)
	{		
		GameDirector.Instance.PlaySoundButtonClick ();
		
		var args = new MapBrickArtEventArgs ();
		args.SelectedStageIndex = stageIndex;
		// The dialog is hidden before Closed is raised, so subscribers handle the selection with
		// the map already closed.
		this.Close ();
		this.OnClosed (args);
	}

	public void OnClickClose ()
	{
		GameDirector.Instance.PlaySoundButtonClick ();
		this.Close ();
	}

	private void Close ()
	{
		// Hides the dialog through the dialog manager under this object's name.
		GameDirector.Instance.dialogs.ShowGameDialog (gameObject.name, false);
	}

	/// <summary> Event is emitted when Closed. </summary>
	public event System.EventHandler Closed;

	/// <summary> Routine to emit the loaded event. </summary>
	public virtual void OnClosed (System.EventArgs e)
	{
		// Checked because raising an event with no subscribers would throw.
		if (this.Closed != null)
			this.Closed (this, e);
	}

	private void GenerateMap ()
	{
		if (this.StageButtonPref != null) {
			// Buttons are arranged in form of grids, 5 stages in a row.
			var numInRow = 5;
			// Rounds the row count up: 12 files give 2 full rows plus a partial one, so
			// numInColumn is 3.
			var remain = (ConvertImageToBrick.NUM_OF_FILES % numInRow) == 0 ? 0 : 1;
			var numInColumn = Mathf.FloorToInt (ConvertImageToBrick.NUM_OF_FILES / (float)numInRow) + remain;
			var originalScale = this.StageButtonPref.GetComponent<RectTransform> ().localScale;
			var width = this.StageButtonPref.GetComponent<RectTransform> ().sizeDelta.x * originalScale.x;
			var height = this.StageButtonPref.GetComponent<RectTransform> ().sizeDelta.y * originalScale.y;
			// Set up the distance between boxes.
			// The distance horizontal and vertical is equally.
			// And the total distance must be equal for both sides.
			// Let distance = d
			// (Total with of box) = numInRow * width
			// (Distance) = (Screen width) - (Total width of box)
			// Distance is divided in to (numInRow + 1) sub-distances, = d * (numInRow + 1)
			float screenWidth = 1076;
			// With a prefab 150 units wide at scale 1, distance = (1076 - 750) / 6 ≈ 54.3, and the
			// same gap is used vertically.
			var distance = (screenWidth - (numInRow * width)) / (numInRow + 1);
			var offsetSpace = distance;
			// Content height holds every row plus one gap below, between and above them.
			this.ScrollViewTran.sizeDelta = new Vector2 (0, numInColumn * height + (numInColumn + 1) * offsetSpace);

			// Modes other than "brickart" and "challenge" keep 1 as the current stage.
			int currentChallengeStage = 1;
			if (GameDirector.Instance.GameMode == "brickart") {
				currentChallengeStage = GameDirector.Instance.asset.BrickArtChallengeStage;
			} else if (GameDirector.Instance.GameMode == "challenge") {
				currentChallengeStage = GameDirector.Instance.asset.ChallengeChallengeStage;
			}
			// Integer division already floors, so stage 12 gives currentChallengeColumn 3.
			int currentChallengeColumn = Mathf.FloorToInt (currentChallengeStage / numInRow) + 1;
			float posYTop = 0;
			// Within the first three rows the scroll value stays just above 0, and near the last
			// rows it becomes 1. Otherwise it is the offset of three rows below the current one
			// divided by the content height.
			if (currentChallengeColumn <= 3) {
				posYTop = 0.0001f;
			} else if (currentChallengeColumn >= numInColumn - 3) {
				posYTop = ScrollViewTran.sizeDelta.y;
			} else {
				posYTop = ((currentChallengeColumn - 3) * (height + offsetSpace));
			}
			var progress = (float)posYTop / ScrollViewTran.sizeDelta.y;

			for (int i = 0; i < ConvertImageToBrick.NUM_OF_FILES; i++) {

				UnityEngine.UI.Button bt = Instantiate (this.StageButtonPref, ScrollViewTran) as UnityEngine.UI.Button;
				// Rows snake: odd columnId runs left to right, even right to left, so i = 4 sits
				// at rowId 5 and i = 5 directly above it, also at rowId 5.
				var columnId = Mathf.FloorToInt (i / numInRow) + 1;
				var isLeftToRight = (columnId % 2) == 1;
				var rowId = isLeftToRight ? ((i % numInRow) + 1) : (numInRow - (i % numInRow));
				// rowId 1 to 5 maps to -2..2 steps of width + distance, centring the row on x = 0;
				// with the figures above, rowId 1 sits at about -408.7.
				var posx = (rowId - numInRow / 2f - 0.5f) * (width + distance);
				// Rows start at the bottom of the content (-sizeDelta.y), and each higher columnId
				// adds one button height and one gap.
				var posy = (1f * -ScrollViewTran.sizeDelta.y) + ((columnId - 0.5f) * height) + (columnId * offsetSpace);
				bt.transform.localPosition = new Vector2 (posx, posy);
				bt.name = bt.name + i;
				bt.transform.Find ("TextStage").GetComponent<UnityEngine.UI.Text> ().text = (i + 1).ToString ();
				// Labels from 100 upward get a fixed font size of 100.
				if (i >= 99) {
					bt.transform.Find ("TextStage").GetComponent<UnityEngine.UI.Text> ().fontSize = 100;
				}
				// Every button starts locked; indices 0 through currentChallengeStage inclusive
				// are then unlocked and show their stars.
				bt.transform.Find ("ImageLock").gameObject.SetActive (true);
				if (i > currentChallengeStage) {
					bt.transform.Find ("TextStage").gameObject.SetActive (false);
					bt.interactable = false;
				} else if (i <= currentChallengeStage) {
					bt.transform.Find ("ImageLock").gameObject.SetActive (false);
					int starNum = 0;
					if (GameDirector.Instance.GameMode == "brickart") {
						starNum = ScoreForImageMode.GetStarFromScore (i, GameDirector.Instance.asset.GetBrickArtScore (i));
					} else if (GameDirector.Instance.GameMode == "challenge") {
						starNum = ScoreForImageMode.GetStarFromScore (i, GameDirector.Instance.asset.GetChallengeScore (i));
					}
					// Star sprites fill cumulatively, so any count above 3 still shows three
					// yellow stars.
					if (starNum >= 1) {
						bt.transform.Find ("ImageStar1").GetComponent<UnityEngine.UI.Image> ().sprite = StarYellow;
					}
					if (starNum >= 2) {
						bt.transform.Find ("ImageStar2").GetComponent<UnityEngine.UI.Image> ().sprite = StarYellow;
					}
					if (starNum >= 3) {
						bt.transform.Find ("ImageStar3").GetComponent<UnityEngine.UI.Image> ().sprite = StarYellow;
					}
				}

				// Passing i as a parameter gives each listener its own copy of the index instead
				// of sharing the loop variable.
				this.AddListener (bt, i);
				if (this.ArrowRight != null) {
					// A right arrow sits halfway to the next button at every position but the
					// last, and is turned 180° on right-to-left rows so it follows the play order.
					if (rowId < numInRow) {
						GameObject imgRight = new GameObject();
						imgRight.name = "imgRight";
						imgRight.AddComponent<UnityEngine.UI.Image>().sprite = ArrowRight;
						imgRight.transform.SetParent(ScrollViewTran);
						imgRight.transform.localPosition = new Vector2 (posx + (width + distance) / 2, posy);
						imgRight.transform.localScale = new Vector3 (originalScale.x * 0.5f, originalScale.y, originalScale.z);
						if(!isLeftToRight) {
							imgRight.transform.Rotate (new Vector3(0, 0, 180));
						}
					}
				}
				if (this.ArrowTop != null) {
					
					var endToEntRow = isLeftToRight ? numInRow : 1;
					// The up arrow goes above the button that ends each row in play order, except
					// on the last row.
					if (rowId == endToEntRow) {
						if (columnId < numInColumn) {
							GameObject imgTop = new GameObject();
							imgTop.name = "imgTop";
							imgTop.AddComponent<UnityEngine.UI.Image>().sprite = ArrowTop;
							imgTop.transform.SetParent(ScrollViewTran);
							imgTop.transform.localPosition = new Vector2 (posx, posy + (height + offsetSpace) / 2);
							imgTop.transform.localScale = new Vector3 (originalScale.x, originalScale.y * 0.5f, originalScale.z);
						}
					}
				}

			}
			if (this.VerticalScroll != null) {
				this.VerticalScroll.value = progress;
			}
		}
	}

	private void AddListener (UnityEngine.UI.Button btn, int id)
	{
		btn.onClick.AddListener (() => {
			ClickStageBtn (id);
		});
	}

	/**
	 * Click action on StageButton
	 */
	void ClickStageBtn (int id)
	{
		OnClickStage (id);
	}

	/// <summary>
	/// Carries the zero-based index of the clicked stage to Closed subscribers.
	/// </summary>
	public class MapBrickArtEventArgs : System.EventArgs
	{
		/// <summary> name of the selected stage. </summary>
		public int SelectedStageIndex;
	}
}
