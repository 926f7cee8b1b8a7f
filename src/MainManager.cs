/*
 * Keeps background music paused until assets load, then plays it unless music is off.
 */
using UnityEngine;

public class MainManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		GetComponent<AudioSource>().Pause();
		GameDirector.Instance.asset.RunAfterLoad((a, b) => {
			if(GameDirector.Instance.asset.isMusicOff==false)
			{
				GetComponent<AudioSource>().Play();
			}
		});
	}
}
