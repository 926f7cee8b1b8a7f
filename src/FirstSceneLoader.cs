using System.Collections;
using RaldaNo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FirstSceneLoader : MonoBehaviour {
    public Slider slider;
    private AsyncOperation async;
    private ThreadPriority defaultPrior;
    private float progressFake;

    // 실제 씬로딩과 로딩바를 비교해서 체크하는 방식은 비추천. 로딩바가 멈추거나 오바쉬팅할 가능성이 있음.
    // 로딩바가 fake라면, 연출을 위해 무한 보정해서 쓰는건 상관없으나. 로딩바의 값은 실제 값과 커플링되어있어 오바쉬팅시키면 오류 가능성 존재.
    void Start() {
        defaultPrior = Application.backgroundLoadingPriority;
        // Restored in Async_completed.
        Application.backgroundLoadingPriority = ThreadPriority.High;

        StartCoroutine(_LoadScene());
    }

    IEnumerator _LoadScene() {
        if (GameDirector.Instance.asset.isTutorial) {
            GameDirector.Instance.GameMode = "stage";

            async = SceneManager.LoadSceneAsync("playstage");
        } else {
            async = SceneManager.LoadSceneAsync("main");
        }

        // Unity holds progress at 0.9 until activation is allowed.
        async.allowSceneActivation = false;
        async.completed += Async_completed; // 로딩바 보정용도
        yield return async;
    }

    private void Async_completed(AsyncOperation obj) {
        slider.value = 1;
        Application.backgroundLoadingPriority = defaultPrior;
    }

    private void Update() {
        if (async != null) {
            slider.value = progressFake;
        }

        if (progressFake < 0.95f) {
            // Adds 0.1 per frame, so the bar passes 0.9 after about nine frames.
            progressFake += 0.1f;
        }

        // Activation waits for both the real load and the bar, so the bar never lags far behind.
        if (async.progress >= 0.9f && progressFake >= 0.9f) {
            slider.value = 1;
            async.allowSceneActivation = true;
        }
    }

}
