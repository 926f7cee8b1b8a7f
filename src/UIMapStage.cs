/*
 * Runs the stage-mode map dialog: a 300-button snake grid like the brickart map, plus a
 * star-reward bar and a button that trades saved stars for coins. Start builds the grid, reads the
 * star-to-coin table through CryptoUtil.DecryptFromBase64 and CsvData, and finds the current
 * reward tier with the button disabled. Update enables the button once RemainStar reaches the
 * tier's starMax, while FixedUpdate animates the slider toward RemainStar / starMax.
 * OnClickGetCoin exchanges the stars, moves to the next tier and shows a coin effect. Choosing a
 * stage needs at least one heart; otherwise a heart popup opens, and the map closes after a
 * purchase.
 */
using System;
using UnityEngine;
using System.Collections;
using RaldaNo.Lang;
using RaldaNo.Customize.Heart;
using System.Collections.Generic;
using RaldaNo.Util;

/// <summary>
/// This is scripts is to generate stage buttons, which refer to a specific level of the game.
/// </summary>
public class UIMapStage : MonoBehaviour
{
	private Transform _ButtonReward;
	private Transform _TextCoin;
	/// <summary>
	/// Set once the table has no next tier; Update then stops checking the reward button.
	/// </summary>
	private bool isEndRewardStar = false;
	private int starCoin;
	/// <summary>
	/// Stars needed for the current tier: nextKey minus prevKey from the table row, e.g. 30 - 10 =
	/// 20.
	/// </summary>
	private int starMax;
	private CsvData starCoinData;
	public UnityEngine.UI.Slider slider;
	/// <summary>
	/// Slider fill shown so far, raised by progressDelta each fixed step and capped at targetValue.
	/// </summary>
	private float progress;
	private float targetValue;
	/// <summary>
	/// Set once progress reaches targetValue, and cleared after each reward so FixedUpdate writes
	/// the slider again.
	/// </summary>
	private bool IsProgressDone = false;
	private bool IsProgressStopped = false;
	/// <summary>
	/// Seconds since the slider was last written; starting at UPDATE_SPEED lets the first
	/// FixedUpdate write at once.
	/// </summary>
	private float delta = UPDATE_SPEED;
	private float progressDelta = DEFAULT_DELTA;
	private float speed = UPDATE_SPEED;
	/// <summary>
	/// Fill added per fixed step, so an empty bar reaches 1 after 25 steps.
	/// </summary>
	private const float DEFAULT_DELTA = 0.04f;
	/// <summary>
	/// Minimum number of seconds between two slider writes.
	/// </summary>
	private const float UPDATE_SPEED = 0.03f;

	/// <summary> The straight line prefab button </summary>
	public UnityEngine.UI.Button StageButtonPref;
	/// <summary> The ScrollView object on the canvas window </summary>
	public RectTransform ScrollViewTran;
	public Sprite StarYellow;
	public Sprite ArrowRight;
	public Sprite ArrowTop;
	public UnityEngine.UI.Scrollbar VerticalScroll;
	public GameObject AchivementEffectPref;
	public GameObject RewardEffectPref;

	void Awake ()
	{
		this.GetComponent<Canvas> ().worldCamera = GameObject.Find ("Main Camera").GetComponent<Camera> ();
	}
	// Use this for initialization
	void Start ()
	{
		_ButtonReward = transform.Find ("RewardCoinContainer/ButtonReward");
		_TextCoin = transform.Find ("RewardCoinContainer/TextCoin");
		GameDirector.UpdateUIText (_ButtonReward.Find ("Text"), MText.GetStr ("stagemap_button"));

		this.GenerateMap ();
		// The table is read from Resources/TableData/tablestarCoin, passed through
		// CryptoUtil.DecryptFromBase64 and parsed as one-dimensional CSV data.
		TextAsset csvAsset = (TextAsset)Resources.Load ("TableData/tablestarCoin");
		string starCoinString = CryptoUtil.DecryptFromBase64 (csvAsset.text);
		starCoinData = CsvData.GetTable1DDataFromCsv (starCoinString);

		// Looks up the tier around the stars already rewarded; a nextKey of 0 is treated as no
		// further tier, showing 0 coins and ending the reward checks.
		Dictionary <string, string> csv1DData = starCoinData.GetWrapKey (GameDirector.Instance.asset.RewardedStarMax.ToString ());
		if (int.Parse (csv1DData ["nextKey"]) == 0) {
			GameDirector.UpdateUIText (_TextCoin, "0");
			this.isEndRewardStar = true;
		} else {
			// Otherwise the tier needs nextKey - prevKey stars and pays the coins stored under
			// nextKey.
			starMax = int.Parse (csv1DData ["nextKey"]) - int.Parse (csv1DData ["prevKey"]);
			GameDirector.UpdateUIText (_TextCoin, "x" + starCoinData.GetValue (csv1DData ["nextKey"]));
		}
		// The reward button starts disabled and grey until Update sees enough stars.
		_ButtonReward.GetComponent<UnityEngine.UI.Button> ().interactable = false;
		(_ButtonReward.Find ("Text").GetComponent<UnityEngine.UI.Text> ()).color = Color.grey;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Escape closes the map only when it is the topmost dialog by this object's name and
		// nothing is loading.
		if (Input.GetKeyDown (KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog (gameObject.name) && !GameDirector.Instance.IsLoadingSomething ()) {
			this.OnClickClose ();
		}
		if (!isEndRewardStar) {
			// Enables the button only on the change, so the colour is not reassigned every frame;
			// getCoinFromStarReward disables it again.
			if (GameDirector.Instance.asset.RemainStar >= starMax && !_ButtonReward.GetComponent<UnityEngine.UI.Button> ().interactable) {
				_ButtonReward.GetComponent<UnityEngine.UI.Button> ().interactable = true;
				(_ButtonReward.Find ("Text").GetComponent<UnityEngine.UI.Text> ()).color = Color.white;
			}
		}
	}

	void FixedUpdate ()
	{
		// IncreaseProgress runs every fixed step, even after IsProgressDone, so a lower target
		// after a reward pulls progress down at once.
		IncreaseProgress ();
		if (!IsProgressDone) {
			// The slider is written at most once per UPDATE_SPEED seconds; e.g. RemainStar 6 and
			// starMax 20 give a target of 0.3, reached after 8 steps, and the write at that value
			// sets IsProgressDone.
			if (delta >= speed && progress <= targetValue) {
				delta = 0;
				if (progress >= targetValue) {
					IsProgressDone = true;
				}
				if (slider != null) {
					slider.value = progress;
				}
			}
		}
		delta += Time.deltaTime;
	}

	private void IncreaseProgress ()
	{
		progress += progressDelta;
		// Recomputed every step from the saved RemainStar, so stars gained or spent while the map
		// is open move the target.
		targetValue = (float)GameDirector.Instance.asset.RemainStar / starMax;
		if (progress >= targetValue) {
			progress = targetValue;
		}
	}

	public void OnClickStage (int stageIndex)
	{		
		GameDirector.Instance.PlaySoundButtonClick ();
		
		var args = new MapStageEventArgs ();
		args.SelectedStageIndex = stageIndex;
		// With no heart left the stage does not open: the heart popup is shown, and a handler
		// capturing stageIndex closes the map once BuyHeart fires.
		if (HeartLive.GetInstance ().GetRemain () < 1) {
			GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog ("CanvasPopupHeartbox", true);
			UIPopupHeartbox ctrl = obj.GetComponent<UIPopupHeartbox> ();
			ctrl.BuyHeart += new EventHandler ((object sender, EventArgs e) => {
				OnBuyHeart (sender, e, stageIndex);
			});
		} else {
			Close ();
			OnClosed (args);
		}
	}

	/// <summary>
	/// Completes the selection that OnClickStage deferred, ignoring the sender and event data.
	/// </summary>
	private void OnBuyHeart (object sender, EventArgs e, int stageIndex)
	{		

		var args = new MapStageEventArgs ();
		args.SelectedStageIndex = stageIndex;
		Close ();
		OnClosed (args);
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
			// Buttons are arranged in form of grids.
			// With the size of grid is 5x60 stages in a grid, consist of 60x5=300 stages
			var numInRow = 5;
			// Fixed at 300 stages: 60 rows of 5 with no partial row, so the content is 60 button
			// heights plus 61 gaps tall.
			var remain = (300 % numInRow) == 0 ? 0 : 1;
			var numInColumn = Mathf.FloorToInt (300 / (float)numInRow) + remain;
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
			var distance = (screenWidth - (numInRow * width)) / (numInRow + 1);
			var offsetSpace = distance;
			this.ScrollViewTran.sizeDelta = new Vector2 (0, numInColumn * height + (numInColumn + 1) * offsetSpace);

			int currentChallengeStage = 1;
			// The initial 1 is overwritten by the saved stage-mode progress.
			currentChallengeStage = GameDirector.Instance.asset.StageChallengeStage;

			// For stage 50 this is row 11, which falls in the middle branch, so the scroll starts
			// at 8 row steps over the content height.
			int currentChallengeColumn = Mathf.FloorToInt (currentChallengeStage / (float)numInRow) + 1;
			float posYTop = 0;
			if (currentChallengeColumn <= 3) {
				posYTop = 0.0001f;
			} else if (currentChallengeColumn >= numInColumn - 3) {
				posYTop = ScrollViewTran.sizeDelta.y;
			} else {
				posYTop = ((currentChallengeColumn - 3) * (height + offsetSpace));
			}
			var progress = (float)posYTop / ScrollViewTran.sizeDelta.y;

			for (int i = 0; i < 300; i++) {

				UnityEngine.UI.Button bt = Instantiate (this.StageButtonPref, ScrollViewTran) as UnityEngine.UI.Button;
				// Same snake layout as the brickart map: odd rows run left to right, even rows
				// right to left, starting from the bottom row.
				var columnId = Mathf.FloorToInt (i / (float)numInRow) + 1;
				var isLeftToRight = (columnId % 2) == 1;
				var rowId = isLeftToRight ? ((i % numInRow) + 1) : (numInRow - (i % numInRow));
				var posx = (rowId - numInRow / 2f - 0.5f) * (width + distance);
				var posy = (1f * -ScrollViewTran.sizeDelta.y) + ((columnId - 0.5f) * height) + (columnId * offsetSpace);
				bt.transform.localPosition = new Vector2 (posx, posy);
				bt.name = bt.name + i;
				bt.transform.Find ("TextStage").GetComponent<UnityEngine.UI.Text> ().text = (i + 1).ToString ();
				// Labels 100 to 300 get a font size of 100.
				if (i >= 99) {
					bt.transform.Find ("TextStage").GetComponent<UnityEngine.UI.Text> ().fontSize = 100;
				}
				bt.transform.Find ("ImageLock").gameObject.SetActive (true);
				// Indices 0 through currentChallengeStage inclusive are unlocked; later ones keep
				// the lock and hide their label.
				if (i > currentChallengeStage) {
					bt.transform.Find ("TextStage").gameObject.SetActive (false);
					bt.interactable = false;
				} else if (i <= currentChallengeStage) {
					bt.transform.Find ("ImageLock").gameObject.SetActive (false);
					// Stars come straight from the save data for stage mode, not from a score.
					int starNum = GameDirector.Instance.asset.GetStageStar (i);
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

				this.AddListener (bt, i);
				if (this.ArrowRight != null) {
					if (rowId < numInRow) {
						GameObject imgRight = new GameObject ();
						imgRight.name = "imgRight";
						imgRight.AddComponent<UnityEngine.UI.Image> ().sprite = ArrowRight;
						imgRight.transform.SetParent (ScrollViewTran);
						imgRight.transform.localPosition = new Vector2 (posx + (width + distance) / 2, posy);
						imgRight.transform.localScale = new Vector3 (originalScale.x * 0.5f, originalScale.y, originalScale.z);
						if (!isLeftToRight) {
							imgRight.transform.Rotate (new Vector3 (0, 0, 180));
						}
					}
				}
				if (this.ArrowTop != null) {
					
					// The up arrow goes above the button that ends each row in play order, except
					// on the last row.
					var endToEntRow = isLeftToRight ? numInRow : 1;
					if (rowId == endToEntRow) {
						if (columnId < numInColumn) {
							GameObject imgTop = new GameObject ();
							imgTop.name = "imgTop";
							imgTop.AddComponent<UnityEngine.UI.Image> ().sprite = ArrowTop;
							imgTop.transform.SetParent (ScrollViewTran);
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

	private void getCoinFromStarReward ()
	{
		// Coins are read at RewardedStarMax + starMax, which equals the tier's nextKey when
		// RewardedStarMax equals its prevKey.
		int prevKey = GameDirector.Instance.asset.RewardedStarMax + starMax;
		// A coin value below 1, or one that fails to parse, ends the call with no stars exchanged
		// and the button unchanged; only the parse failure is logged.
		try {
			starCoin = int.Parse (starCoinData.GetValue (prevKey.ToString ()));
			if (starCoin < 1) {
				return;
			}
		} catch (Exception) {
			Debug.LogWarningFormat ("Fail to parse csv coindata in:{0}", prevKey);
			return;
		}
		// Stops unless the save data accepts trading starMax stars for starCoin coins under the
		// "star_reward" tag.
		if (!GameDirector.Instance.asset.ExchangeStageStarToCoin (this.starCoin, this.starMax, "star_reward")) {
			return;
		}
		_ButtonReward.GetComponent<UnityEngine.UI.Button> ().interactable = false;
		(_ButtonReward.Find ("Text").GetComponent<UnityEngine.UI.Text> ()).color = Color.grey;
		// Lets FixedUpdate animate the slider toward the next tier's ratio.
		IsProgressDone = false;
		// Rereads the tier from RewardedStarMax after the exchange, the same way Start does.
		Dictionary <string, string> csv1DData = starCoinData.GetWrapKey (GameDirector.Instance.asset.RewardedStarMax.ToString ());
		if (int.Parse (csv1DData ["nextKey"]) == 0) {
			GameDirector.UpdateUIText (_TextCoin, "0");
			this.isEndRewardStar = true;
			return;
		}
		starMax = int.Parse (csv1DData ["nextKey"]) - int.Parse (csv1DData ["prevKey"]);
		GameDirector.UpdateUIText (_TextCoin, "x" + starCoinData.GetValue (csv1DData ["nextKey"]));
	}

	/// <summary>
	/// Plays the achievement effect in two bursts, each at random spots with x within ±80% of the
	/// play area's x extent and y between 0 and 80% of its y extent, with up to 0.3 s between
	/// bursts.
	/// </summary>
	private IEnumerator AsyncShowEffect ()
	{
		if (AchivementEffectPref != null) {
			for (int i = 0; i < 2; i++) {
				// The sorting layer is set on the prefab itself and on all its child particle
				// systems, so every instance made from it draws on "OverDialogs".
				AchivementEffectPref.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "OverDialogs";
				ParticleSystem[] sysList = AchivementEffectPref.GetComponentsInChildren<ParticleSystem> ();
				foreach (ParticleSystem system in sysList) {
					system.GetComponent<Renderer> ().sortingLayerName = "OverDialogs";
				}
				int countSametime = UnityEngine.Random.Range (2, 3);
				for (int n = 0; n < countSametime; n++) {
					Vector2 pos = new Vector2 (GameDirector.Instance.playgroundSetting.boundPlayArea.extents.x * (UnityEngine.Random.value * 2f - 1f),
						                  GameDirector.Instance.playgroundSetting.boundPlayArea.extents.y * (UnityEngine.Random.value)) * 0.8f;
					CreatePrefUntil (AchivementEffectPref, pos, 1);
				}
				yield return new WaitForSeconds (UnityEngine.Random.value * 0.3f);
			}
		}
	}

	/// <summary>
	/// Spawns obj at pos and removes it after time seconds; a null obj does nothing, and a time of
	/// 0 falls back to the prefab Animator's playbackTime when that is positive.
	/// </summary>
	public void CreatePrefUntil (GameObject obj, Vector2 pos, float time)
	{
		if (obj == null) {
			return;
		} 
		if (time == 0) {
			Animator animator = obj.GetComponent<Animator> ();
			if (animator != null && animator.playbackTime > 0) {
				time = animator.playbackTime;
			}
		}
		StartCoroutine (RemoveGameObjectAfter (obj, pos, time));
	}

	IEnumerator RemoveGameObjectAfter (GameObject obj, Vector2 pos, float time)
	{
		// Sound plays unless muted in the save data, and the lifetime is raised to the audio's
		// playback position when that is longer.
		GameObject effect = Instantiate (obj, pos, Quaternion.identity) as GameObject;
		AudioSource audio = effect.GetComponent<AudioSource> ();
		if (audio != null && !GameDirector.Instance.asset.isSoundOff) {
			audio.Play ();
			if (time < audio.time) {
				time = audio.time;
			}
		}
		yield return new WaitForSeconds (time);
		Destroy (effect);
	}

	/// <summary>
	/// Plays the reward effect with the starCoin value left by getCoinFromStarReward.
	/// </summary>
	public void OnClickGetCoin ()
	{
		getCoinFromStarReward ();
		StartCoroutine (ShowRewardEffect (this.starCoin));
	}

	/// <summary>
	/// Passing id as a parameter gives each listener its own copy of the index instead of sharing
	/// the loop variable.
	/// </summary>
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
	/// After 0.3 s, shows the reward prefab at (0, 0.3, 0) with the coin count formatted by "n0"
	/// (e.g. 12345 as 12,345 under an English culture). It destroys the prefab 3 s later, plus the
	/// audio position when sound plays.
	/// </summary>
	private IEnumerator ShowRewardEffect (int coinRewarded)
	{
		yield return new WaitForSeconds (0.3f);
		if (RewardEffectPref != null) {
			GameObject RewardEffectInitiated = Instantiate (RewardEffectPref, new Vector3 (0f, 0.3f, 0f), Quaternion.identity) as GameObject;
			RewardEffectInitiated.transform.Find ("Canvas").Find ("Text").GetComponent<UnityEngine.UI.Text> ().text = coinRewarded.ToString ("n0");
			AudioSource audio = RewardEffectInitiated.GetComponent<AudioSource> ();
			float time = 3f;
			if (audio != null && !GameDirector.Instance.asset.isSoundOff) {
				audio.Play ();
				time += audio.time;
			}
			yield return new WaitForSeconds (time);
			Destroy (RewardEffectInitiated);
		}
	}

	/// <summary>
	/// Carries the zero-based index of the clicked stage to Closed subscribers.
	/// </summary>
	public class MapStageEventArgs : System.EventArgs
	{
		/// <summary> name of the selected stage. </summary>
		public int SelectedStageIndex;
	}
}
