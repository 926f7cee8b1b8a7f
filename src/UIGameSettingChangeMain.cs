/*
 * Each button switches the game language by loading the string map for its code and
 * re-initializing BallsManager. It then reloads the "main" scene in single mode, so screens that
 * read their texts in Start fetch them again.
 */
using UnityEngine;
using RaldaNo.Lang;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIGameSettingChangeMain : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClickButton_lang_en(){
		
		MText.LoadStringMap("en");
		BallsManager.Instance.Initilize();
		// Single mode unloads the current scenes, so no UI built in the old language remains.
		GameDirector.Instance.LoadScene("main", LoadSceneMode.Single, null);

	}

	public void OnClickButton_lang_kr(){
		
		MText.LoadStringMap("kr");
		BallsManager.Instance.Initilize();
		GameDirector.Instance.LoadScene("main", LoadSceneMode.Single, null);
		
	}

	public void OnClickButton_lang_jp(){

		MText.LoadStringMap("jp");
		BallsManager.Instance.Initilize();
		GameDirector.Instance.LoadScene("main", LoadSceneMode.Single, null);
		
	}
}
