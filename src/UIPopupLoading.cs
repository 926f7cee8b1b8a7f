/*
 * Runs a loading overlay that counts down a timeout on unscaled time. On timeout, or on a tap or
 * Escape when cancelling is enabled, it raises Timeout and asks GameDirector to destroy the
 * loading instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIPopupLoading : MonoBehaviour {

	public bool isEnableClickCancel = true;
	public bool isShowMessage;

	public string message = string.Empty;

	private float accTime;
	
	public float timeoutSeconds = 60.0f;

	private bool bTimeout = false;

    public event EventHandler Timeout;

	public virtual void OnTimeout(EventArgs e)
	{
		EventHandler handler = Timeout;
		if (handler != null)
		{
			handler(this, e);
		}
	}

    void Awake()
    {
        this.GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

	// Use this for initialization
	void Start () {
		UpdateText(message, isShowMessage);
	}

	void UpdateText(string text, bool isShow)
	{
		this.transform.Find("Message").gameObject.SetActive(isShow);
		this.transform.Find("Message/Text").GetComponent<Text>().text = text;

	}
	
	// Update is called once per frame
	void Update () {
		// Unscaled time keeps the countdown running while the time scale is zero. Accumulated time
		// is subtracted roughly every half second, so 60 seconds takes about 120 such steps.
		accTime += Time.unscaledDeltaTime;
		if (accTime > 0.5f)
		{
			timeoutSeconds -= accTime;

			if(timeoutSeconds <= 0 && !bTimeout)
			{
				Debug.Log("timeoutFire");
                FireTimeout();
			}		

			accTime = 0;
		}

		if (isEnableClickCancel) {
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(0))
			{
				Cancel();
			}
		}
	}

	public void FireTimeout()
	{
		OnTimeout(EventArgs.Empty);

		// Listeners run before this flag is set; the flag only guards the call made from Update.
		bTimeout = true;
		GameDirector.Instance.DestroyLoadingInstance();
	}

	public void Cancel()
    {
		AdsManager.Instance.Hide();
        FireTimeout();
    }

	public void ResetTimerTo(float seconds)
	{
		timeoutSeconds = seconds;
	}

	public void ResetTextTo(string text)
	{
		UpdateText(text, true);
	}
}
