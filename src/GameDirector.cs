/*
 * Boots one persistent director before the first scene loads and routes app-wide concerns through
 * it. It loads user assets, picks a game mode from the active scene name, plays one-shot sounds
 * under a concurrency cap, and manages a loading popup. It pauses the game by zeroing
 * Time.timeScale. Most state is read through the static Instance, so OnRuntimeMethodLoad must have
 * run before Start. Start waits for asset loading and then logs app start, guarded by a static
 * flag. Backgrounding pauses gameplay scenes and raises events whose handlers are cleared after
 * each firing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RaldaNo.Auth;
using RaldaNo.Customize.Heart;
using RaldaNo.Lang;
using RaldaNo.MPGame;
using RaldaNo.Ranking;

public class GameDirector : MonoBehaviour {

	/// <summary>
	/// Static guard set by OnAssetLoadingFinished, so the app_start event and the PVP loader setup
	/// happen only once even if that handler runs again.
	/// </summary>
	private static bool isAppStartLog = false;
	public static bool isShow99BallsTut = false;

	static string TAG = "SWAY";
	public static bool isPrintLog = true;

	public static Dictionary<string, string> setting99Balls;

	// 준비 씬에서 재생할 사운드들
	AudioClip buttonAudioClip;
	
	/// <summary>
	/// Counts sounds started but not yet finished. PlaySound refuses a clip only when the count is
	/// strictly above the max, so at most 26 can overlap: at 25 a clip is still allowed and raises
	/// the count to 26.
	/// </summary>
	static int concurrentSound = 0;
	const int CONCURRENT_SOUND_MAX = 25;

	// 로딩 인스턴스(UIPopupLoading) 원본
	public GameObject LoadingPref;
	/// <summary>
	/// Non-null means a popup is up; IsLoadingSomething, ShowLoadingView and EscapedKeyDown all
	/// rely on this field alone.
	/// </summary>
	public GameObject LoadingInstance;

	AsyncOperation async;

	// 재생되는 메인 음악
	bool isPlayMainSound = false;
	public AudioClip mainSound;

	public GameObject CongPref;
	GameObject CongInitiated;


	public event EventHandler SettingChanged;
	public virtual void OnSettingChanged(EventArgs e) {
		EventHandler handler = SettingChanged;
		if (handler != null) {
			handler(this, e);
		}
	}

	public event EventHandler FBRewardShowFinished;
	public virtual void OnFBRewardShowFinished(EventArgs e) {
		EventHandler handler = FBRewardShowFinished;
		if (handler != null) {
			handler(this, e);
		}
	}

	bool _IsPaused = false;
	/// <summary>
	/// Time scale that unpausing restores; captured by SetTimeScaleToRecover during boot.
	/// </summary>
	float _tempTimeScale;

	public PlaygroundSetting playgroundSetting { get; set; }
	
	public TouchController touchController { get; set; }

	public GameStage stage { get; set; }
	public GameStage99Balls stage99balls { get; set; }
	public GameStagepvp stagepvp { get; set; }
	public GameStagestage stagestage { get; set; }

	public static GameDirector Instance { get; private set; }
	public UserAssets asset { get; set; }
	public UIDialogManager dialogs { get; set; }

	public string GameMode { get; set; }
	public PVPGameABB pvpgame { get; set; }
	public PVPLogger pvplogger { get; set; }
	public PVPLogLoader pvplogloader { get; set; }
	public PVPPlayerListLoader pvpplayerlistloader { get; set; }
	public IOpponentProxy prevOpponentProxy { get; set; }
	
	/// <summary>
	/// Runs before the first scene loads. It reuses a GameDirector already present or creates one,
	/// then marks it persistent and publishes it as Instance.
	/// </summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	public static void OnRuntimeMethodLoad() {
		if (GetCurrentSceneNameToLower() == "test") {
			return;	// 테스트 씬인 경우, Director를 실행하지 않음.
		}

		GameDirector gd = FindObjectOfType<GameDirector>();
		if (gd == null) {
			gd = new GameObject("Game Director").AddComponent<GameDirector>();
		}
		DontDestroyOnLoad(gd);
		Instance = gd;
		// Snapshots the current timeScale before any pause can zero it, so the IsPaused setter has
		// a value to restore.
		Instance.SetTimeScaleToRecover();

		if (Instance.asset == null) {
			Instance.asset = new GameObject("UserAsset").AddComponent<UserAssets>();
			DontDestroyOnLoad(Instance.asset);
		}
		// Load runs even when an asset object already existed.
		UserAssets.Load(Instance.asset);

		// Maps the lowercased scene name to a mode, so a scene named "PlayPvp" gives "pvp". Any
		// other scene name leaves GameMode unchanged, which is null on first boot.
		string scn = GetCurrentSceneNameToLower();
		if (scn == "play") {
			Instance.GameMode = "classic";
		}
		else if (scn == "play99balls") {
			Instance.GameMode = "99balls";
		}
		else if (scn == "playbrickart") {
			Instance.GameMode = "brickart";
		}
		else if (scn == "playchallenge") {
			Instance.GameMode = "challenge";
		}
		else if (scn == "playpvp") {
			Instance.GameMode = "pvp";
		}
		else if (scn == "playstage") {
			Instance.GameMode = "stage";
		}

		MapLoader.Initialize();

		// The fake opponent proxy is installed when the flag is set, in either editor, or in a
		// Windows player, and it persists across scenes.
		if (OpponentProxy.isFake || (Application.platform == RuntimePlatform.WindowsEditor)
			|| (Application.platform == RuntimePlatform.OSXEditor) || (Application.platform == RuntimePlatform.WindowsPlayer)) {
			GameObject go = new GameObject("OpponentProxyFake");
			OpponentProxy.SetInstance(go.AddComponent<OpponentProxyFakeABB>());
			DontDestroyOnLoad(go);
		}

		MText.LoadStringMap(string.Empty);
		// The static handler is subscribed once here and records a login event with the account
		// details each time Auth raises Authenticated.
		Auth.Authenticated += RaldaNo_Auth_Auth_Authenticated;
		HeartLive.Initialize();
	}

	static void RaldaNo_Auth_Auth_Authenticated(object sender, EventArgs e) {
		// Google Play에서 자동 로그인 하여 접속 시, 로그인 로그를 기록한다.
		Dictionary<string, string> data = EventLog.GetDefaultParam();
		data.Add("kind", "google");
		data.Add("email", Auth.GetUserEmail());
		data.Add("google_id", Auth.GetUserId());
		data.Add("google_name", Auth.GetUserDisplayName());
		Sway.trackEvent("login", data);
	}

	void Awake() {
		buttonAudioClip = (AudioClip)Resources.Load("sounds/button");
	}

	/// <summary>
	/// Hooks the asset-load callback, captures whether an unfinished saved game exists, and starts
	/// the main music once per director. The music is marked played even if PlaySound dropped it
	/// because sound is off or the cap is reached.
	/// </summary>
	void Start() {
		isFBRewardShow = false;

		if (Instance.asset != null) {
			Instance.asset.RunAfterLoad(OnAssetLoadingFinished);
		}

		IsExistUnFinishedSavedGame = SavedGameManager.IsExistRecentlyUnfinishedGame();

		// 실제 재생
		if (isPlayMainSound == false && mainSound != null) {
			PlaySound(mainSound);
			isPlayMainSound = true;
		}
	}
	
	/// <summary>
	/// Reads isFirstRun into the event before clearing it, so "first" is reported on only one
	/// app_start. It then builds the two PVP loaders on the director's GameObject, calling Clean
	/// before Load.
	/// </summary>
	void OnAssetLoadingFinished(object sender, EventArgs e) {
		if (isAppStartLog) {
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		if (Instance.asset.isFirstRun) {
			data.Add("first", "1");
		}
		data.Add("postback", "1");
		data.Add("ver", "1.7");
		Sway.trackEvent("app_start", data);

		Instance.asset.Login();
		Instance.asset.RecordInterstitialAds();

		if (Instance.asset.isFirstRun) {
			Instance.asset.isFirstRun = false;
		}

		isAppStartLog = true;

		Instance.pvpplayerlistloader = new PVPPlayerListLoader(Instance.gameObject);
		Instance.pvpplayerlistloader.Clean();
		Instance.pvpplayerlistloader.Load();

		Instance.pvplogloader = new PVPLogLoader(Instance.gameObject);
		Instance.pvplogloader.Clean();
		Instance.pvplogloader.Load();
	}

	public bool IsExistUnFinishedSavedGame { get; set; }

	public static string GetCurrentSceneNameToLower() {
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower();
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			EscapedKeyDown();
		}
	}

	public static void Log(string msg) {
		if (isPrintLog) {
			Debug.Log(string.Format("[{0}] {1}", TAG, msg));
		}
	}

	// 버튼 클릭
	public void PlaySoundButtonClick() {
		if (Instance.asset.isSoundOff  == false) {
			PlaySound(buttonAudioClip);
		}
	}
	
	/// <summary>
	/// A null clip is ignored. With sound off nothing starts and the counter is untouched. delay is
	/// in seconds.
	/// </summary>
	public void PlaySound(AudioClip clip, float delay = 0) {
		if (clip == null) {
			return; //간혹 PVP에서 클립이 없는 로그를 받을 시, 에러가 발생하여 쿨쿨 잠들어 버림.
		}

		if (concurrentSound > CONCURRENT_SOUND_MAX) {
			return;
		}
		if (Instance.asset.isSoundOff  == false) {
			StartCoroutine(PlaySoundRemoveAfter(clip, delay));
		}
	}

	/// <summary>
	/// The counter rises before the delay, so delayed sounds already count toward the cap. Each
	/// clip gets its own temporary GameObject, destroyed after the clip length. WaitForSeconds uses
	/// scaled time, so while paused at timeScale 0 these objects and the counter stay until resume.
	/// </summary>
	IEnumerator PlaySoundRemoveAfter(AudioClip clip, float delay = 0) {
		concurrentSound++;
		if (delay > 0) {
			yield return new WaitForSeconds(delay);	
		}

		GameObject obj = new GameObject();
		obj.name = "SoundBrickCrash";
		AudioSource audio = obj.AddComponent<AudioSource>();	
		audio.clip = clip;
		audio.playOnAwake = false;
		audio.Play();

		yield return new WaitForSeconds(audio.clip.length);
		concurrentSound--;
		Destroy(obj);
	}

	/// <summary>
	/// A time of 0 means the Animator's playbackTime is used when it is positive; otherwise the
	/// spawned copy is removed after a zero wait.
	/// </summary>
	public void CreatePrefUntil(GameObject obj, Vector2 pos, float time, Action callback = null) {
		if (obj == null) {
			return;
		}
		if (time == 0) {
			Animator anim = obj.GetComponent<Animator>();
			if (anim != null && anim.playbackTime > 0) {
				time = anim.playbackTime;
			}
		}
		StartCoroutine(RemoveGameObjectAfter(obj, pos, time, callback));
	}
	
	/// <summary>
	/// Works on an instantiated copy at pos, never on the prefab itself. The callback runs before
	/// the copy is destroyed, so it can still read the effect.
	/// </summary>
	IEnumerator RemoveGameObjectAfter(GameObject obj, Vector2 pos, float time, Action callback = null) {
		GameObject effect = Instantiate(obj, pos, Quaternion.identity);
		AudioSource audio = effect.GetComponent<AudioSource>();
		if (audio != null && Instance.asset.isSoundOff == false) {
			audio.Play();
			if (time < audio.time) {
				time = audio.time;	// 오디오 플레이 시간보다 타이머 시간이 짧으면 오디오 시간을 사용.
			}
		}
		yield return new WaitForSeconds(time);

		if (callback != null) {
			callback();
		}
		Destroy(effect);
	}

	/// <summary>
	/// Does nothing when either the transform or its Text component is missing.
	/// </summary>
	public static void UpdateUIText(Transform trm, string txt) {
		if (trm != null) {
			var text = trm.GetComponent<Text>();
			if (text != null) {
				text.text = txt;
			}
		}
	}
	
	/// <summary>
	/// UI button hook; unrecognised messages are ignored. The toggles only flip flags on the asset
	/// object.
	/// </summary>
	public void OnClickButton(string msg) {
		switch (msg) {
		case "musicONOFF": gameMusicONOFF(); break;
		case "soundONOFF": gameSoundONOFF(); break;
		default: break;
		}
	}
	
	public void gameMusicONOFF() {
		Instance.asset.isMusicOff = !Instance.asset.isMusicOff;
	}
	
	public void gameSoundONOFF() {
		Instance.asset.isSoundOff = !Instance.asset.isSoundOff;
	}

	#region 로딩 인스턴스(UIPopupLoading)

	/// <summary>
	/// Any existing popup is destroyed first, so calling this always yields a fresh popup with the
	/// given options. If LoadingPref is null, no popup remains afterward. timeoutAction is attached
	/// to the popup's Timeout event.
	/// </summary>
	public void CreateLoadingInstance(bool isEnableClickCancel = true, float timeoutSeconds = 20, 
		EventHandler timeoutAction = null, bool isShowMessage = false, string message = "") {

		DestroyLoadingInstance();

		if (LoadingPref != null) {	// LoadingInstance가 생성되어 있는 경우에도 다시 생성한다.
			LoadingInstance = (GameObject)Instantiate(LoadingPref, Vector2.zero, Quaternion.identity);
			if (LoadingInstance != null) {
				UIPopupLoading view = LoadingInstance.GetComponent<UIPopupLoading>();
				view.isEnableClickCancel = isEnableClickCancel;
				view.timeoutSeconds = timeoutSeconds;
				view.isShowMessage = isShowMessage;
				view.message = message;
				if (timeoutAction != null) {
					view.Timeout += timeoutAction;
				}
			}
		}
	}

	public bool IsLoadingSomething() {
		return (LoadingInstance != null);
	}

	/// <summary>
	/// Unlike CreateLoadingInstance, this keeps an existing popup, whose earlier options and
	/// timeout handler stay in effect.
	/// </summary>
	public void ShowLoadingView(bool isEnableClickCancel = true, float timeoutSeconds = 20, 
		EventHandler timeoutAction = null, bool isShowMessage = false, string message = "") {

		if (IsLoadingSomething() == false)
			CreateLoadingInstance(isEnableClickCancel, timeoutSeconds, timeoutAction, isShowMessage, message);
	}

	public void HideLoadingView() {
		if (IsLoadingSomething())
			DestroyLoadingInstance();
	}

	/// <summary>
	/// A timer of 0 or less leaves the countdown alone, and null or empty text leaves the message
	/// alone.
	/// </summary>
	public void UpdateLoadingInstance(float timer, string text) {

		if (LoadingInstance == null)
			return;

		if (timer > 0) {
			LoadingInstance.GetComponent<UIPopupLoading> ().ResetTimerTo (timer);
		}
		if (text != null && text.Length > 0) {
			LoadingInstance.GetComponent<UIPopupLoading> ().ResetTextTo (text);
		}
	}

	IEnumerator DestroyLoadingInstanceAfter(GameObject instance, float sec) {
		yield return new WaitForSeconds(sec);
		if (instance != null) {
			DestroyObject(instance);
			instance = null;
		}
	}

	public void DestroyLoadingInstance() {      
        if (LoadingInstance != null) {
			DestroyObject(LoadingInstance);
			LoadingInstance = null;
		}
    }

	/// <summary>
	/// Spawns a separate copy of the loading prefab that removes itself after 3 seconds. It is not
	/// stored in LoadingInstance, so IsLoadingSomething stays false.
	/// </summary>
	public void CreateLoadingPref() {
		if (LoadingPref != null) {
			CreatePrefUntil(LoadingPref, new Vector2(0, 0), 3);
		}
	}

	#endregion	// 로딩 인스턴스(UIPopupLoading)

	/// <summary>
	/// Loads synchronously after showing the transient loading effect, then unpauses, which
	/// restores the saved time scale.
	/// </summary>
	public void LoadScene(string scene_name, UnityEngine.SceneManagement.LoadSceneMode mode = UnityEngine.SceneManagement.LoadSceneMode.Single, Action<AsyncOperation> completed = null) {
		Instance.CreateLoadingPref();
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene_name);
		SetPause(false);
	}

	/// <summary>
	/// Fills the congratulation object with the name and image of the ball that BallsManager
	/// returns for id 18.
	/// </summary>
	void SetCongPref(GameObject pref) {		
		var ball = BallsManager.Instance.GetBallInfoById(18);

		// CongText Setting	
		Transform trm1 = pref.transform.Find("Canvas/Text");
		float shadowPosition = 8;
		if (trm1 != null)
		{
			Text text = trm1.GetComponent<Text>();
			if (text != null)
			{
				var ballname = ball.name;
				text.text = ballname;
				// Font size and outline offset depend on name length: up to 7 chars gives 200/12,
				// up to 10 gives 140/10, and longer names give 100/8. Korean and Japanese then
				// scale both down, so a 9-char name becomes 84 and 3.
				if (ballname.Length <= 7)
				{
					text.fontSize = 200;
					shadowPosition = 12;
				}
				else if (ballname.Length <= 10)
				{
					text.fontSize = 140;
					shadowPosition = 10;
				}
				else
				{
					text.fontSize = 100;
					shadowPosition = 8;
				}
				if (MText.GetLangCode() == "kr" || MText.GetLangCode() == "jp") {
					text.fontSize = (int)(0.6f * text.fontSize);
					shadowPosition = 0.3f * shadowPosition;
				}

				if (ball.grade == "default" || ball.grade == "normal")
				{
					text.color = Color.white;
				}
				else if (ball.grade == "epic")
				{
					text.color = Color.magenta;
				}
				else if (ball.grade == "legendary")
				{
					text.color = Color.red;
				} else {
					text.color = Color.white;
				}
			}

			Outline shadow = trm1.GetComponent<Outline>();
			if (shadow != null)
			{
				Color tempcolor;
				if (ball.grade == "default" || ball.grade == "normal")
				{
					tempcolor = Color.black;
				}
				else if (ball.grade == "epic")
				{
					tempcolor = Color.black;
				}
				else if (ball.grade == "legendary")
				{
					tempcolor = Color.yellow;
				} else {
					tempcolor = Color.black;
				}
				// Alpha 100/128 is about 0.78, giving a slightly translucent outline.
				tempcolor.a = 100f / 128; 
				shadow.effectColor = tempcolor;
				shadow.effectDistance = new Vector2(shadowPosition, -shadowPosition);
			}
		}

		// CongBall Setting	
		Sprite tempBallSprite = ball.image;
		// Copies only the sprite's rect into a standalone texture, because the material maps the
		// whole texture and the sprite may sit inside a larger one. GetPixels requires the source
		// texture to be readable.
		Texture2D ballText = new Texture2D((int)tempBallSprite.rect.width, (int)tempBallSprite.rect.height);
		Color[] pixels = tempBallSprite.texture.GetPixels((int)tempBallSprite.rect.x, 
			(int)tempBallSprite.rect.y, (int)tempBallSprite.rect.width, (int)tempBallSprite.rect.height);
		ballText.SetPixels(pixels);
		ballText.Apply();

		Transform trm = pref.transform.Find("BallShapeGroup");
		Transform trm2 = pref.transform.Find("BallShapeGroup/BallShape");
		if (trm != null) 
		{
			Material mat = trm.gameObject.GetComponent<Renderer>().material;
			mat.mainTexture = ballText; 
		}
		if(trm2 != null)
		{
			Material mat = trm2.gameObject.GetComponent<Renderer>().material;
			mat.mainTexture = ballText; 
		}		
	}

	/// <summary>
	/// Waits 0.3 s, shows the effect for 3 s plus the audio position, then destroys it and raises
	/// FBRewardShowFinished. If CongPref is null, the event is never raised.
	/// </summary>
	IEnumerator ShowCong()
	{
		yield return new WaitForSeconds(0.3f);
		if(CongPref != null)
		{
			CongInitiated = Instantiate(CongPref, new Vector3(0, -0.5f, 0), 
				UnityEngine.Quaternion.identity) as GameObject;
			CongInitiated.transform.SetParent(null);
			SetCongPref(CongInitiated);
			AudioSource audio = CongInitiated.GetComponent<AudioSource>();
			float time = 3;
			if (audio != null && Instance.asset.isSoundOff == false) {
				audio.Play();
				time += audio.time;
			}
			yield return new WaitForSeconds(time);
			Destroy(CongInitiated);
			OnFBRewardShowFinished(new EventArgs());
		}
	}

	public bool isFBRewardShow { get; set; }

	// 다음 onedriver에서 게임 재개가 되면 다이얼로그를 보여주도록 변수를 설정.
	public void LetFBRewardShowOnNextResume() {
		isFBRewardShow = true;
	}

	#region Event's Handler and Handler

	/// <summary>
	/// Carries the new pause state; PauseChanged handlers must cast the EventArgs to read it.
	/// </summary>
	public class EventPauseChanged : EventArgs {
		public bool IsPaused;
	}

	public event EventHandler AppForegrounded;
	public event EventHandler AppBackgrounded;
	public event EventHandler PauseChanged;

	protected virtual void OnPauseChanged(EventArgs e) {
		EventHandler handler = PauseChanged;
		if (handler != null) {
			handler(this, e);
		}
	}

	protected virtual void OnAppForegrounded(EventArgs e) {
		EventHandler handler = AppForegrounded;
		if (handler != null) {
			handler(this, e);
		}
	}

	protected virtual void OnAppBackgrounded(EventArgs e) {
		EventHandler handler = AppBackgrounded;
		if (handler != null) {
			handler(this, e);
		}
	}

	#endregion

	public void SetTimeScaleToRecover() {
		_tempTimeScale = Time.timeScale;
	}

	public bool IsPaused {
		get {			
			return _IsPaused;
		}
		// timeScale is rewritten on every set, but PauseChanged fires only on a real change.
		// Setting true twice raises it once.
		set {
			bool bPrev = _IsPaused;
			_IsPaused = value;
			if (_IsPaused == true)
				Time.timeScale = 0;
			else
				Time.timeScale = _tempTimeScale;
			
			if (_IsPaused != bPrev) {
				var e = new EventPauseChanged();
				e.IsPaused = _IsPaused;
				OnPauseChanged(e);
			}
		}
	}

	/// <summary>
	/// Escape is ignored while a loading popup or any dialog is showing; otherwise it pauses and
	/// opens a dialog.
	/// </summary>
	void EscapedKeyDown() {
		// 로딩 팝업이 떠 있는 경우, 이벤트 처리하지 않음.
		if (IsLoadingSomething()) {
			return;
		}

		if (dialogs.IsDlgShowing()) {
			// 이미 어떤 팝업이 떠있다면, 다른 상호작용을 하지 않음.
		} else {
			Pause(true);
		}
	}
	
	/// <summary>
	/// Closes the pause or exit dialog if it is on top. The game stays paused while another dialog
	/// remains, unless the top one is the image-mode end dialog or the roulette.
	/// </summary>
	public void Resume() {
		if (dialogs.IsTopDialog("CanvasPauseDialog")) {
			GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
		} else if (dialogs.IsTopDialog("CanvasPopupExit")) {
			GameDirector.Instance.dialogs.ShowGameDialog("CanvasPopupExit", false);
		}

		if (dialogs.IsDlgShowing())
		{
			if(!dialogs.IsTopDialog("CanvasPopupGameEndImageMode")
			   && !dialogs.IsTopDialog("CanvasRouletteDialog")) {
				return;
			}
		}
		IsPaused = false;
	}

	/// <summary>
	/// Does nothing in the first loader scene. The game is paused before the loading check, so
	/// during loading it pauses without a dialog. The main scene gets the exit popup, and other
	/// scenes get the pause dialog.
	/// </summary>
	public void Pause(bool bShowDialog = false) {
		if (GameDirector.GetCurrentSceneNameToLower() == "firstloader") {
			return;
		}

		IsPaused = true;
		if (bShowDialog == true) {
			// 로딩중이면 팝업을 띄우지 않음.
			if (IsLoadingSomething()) {
				return;
			}

			if (GameDirector.GetCurrentSceneNameToLower() == "main") {
				GameDirector.Instance.dialogs.ShowGameDialog("CanvasPopupExit", true);
			} else if (GameDirector.Instance.dialogs != null) {
				GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", true);
			}
		}
	}

	//Application gets paused or unpaused
	void OnApplicationPause(bool pauseStatus) {
		// Going to background pauses with a dialog except in main, in the first loader, or while
		// the shop is on top.
		if (pauseStatus == true) {
			if ((GetCurrentSceneNameToLower() != "main")
				&& (GetCurrentSceneNameToLower() != "firstloader")
				&& (!Instance.dialogs.IsTopDialog ("CanvasShopDialog"))) {
				Pause (true);
			}
			OnAppBackgrounded (new EventArgs ());
			// Clearing after each raise makes every subscription one-shot, so listeners must
			// resubscribe for the next transition.
			AppBackgrounded = null;		// Remove all handler
		} else {
			if (isFBRewardShow) {
				Instance.StartCoroutine (ShowCong());
				isFBRewardShow = false;
			}
			OnAppForegrounded (new EventArgs ());
			AppForegrounded = null;	// Remove all handler
		}		
	}

	public void SetPause(bool bPause) {
		IsPaused = bPause;
	}

	/// <summary>
	/// Like Resume, but it unpauses only when no dialog at all remains after closing the pause
	/// dialog.
	/// </summary>
	public void TryClosePauseDialog() {		
		if (Instance.dialogs.IsTopDialog ("CanvasPauseDialog")) {
			Instance.dialogs.ShowGameDialog ("CanvasPauseDialog", false);
		}

		if (dialogs.IsDlgShowing()) {
			return;
		}
		IsPaused = false;
	}

	/// <summary>
	/// Shows any pending congratulation, and unpauses only in the main scene.
	/// </summary>
	void gameResume(bool pauseStatus) {
		if (isFBRewardShow) {
			Instance.StartCoroutine (ShowCong());
			isFBRewardShow = false;
		}
		if (GetCurrentSceneNameToLower() == "main") {
			Instance.SetPause(false);
		}
	}

	/// <summary>
	/// True when the screen is portrait or taller than wide and height/width is at least 16:9. For
	/// example, 750x1334 gives 1.7787 (true) and 768x1024 gives 1.333 (false).
	/// </summary>
	public static bool IsExpandHeight() {
		ScreenOrientation orien = Screen.orientation;
		if (orien.Equals(ScreenOrientation.Portrait)
		|| orien.Equals(ScreenOrientation.PortraitUpsideDown)
		|| (Screen.height == Math.Max(Screen.width, Screen.height))) {
			float ratio = (float)Screen.height / (float)Screen.width;
			return (ratio >= 1.7777778f);	// 16:9 비율
		}
		return false;
	}
}
