/*
 * Shows the first screen and moves on to build index 1 once at least three seconds have passed and
 * its audio has stopped. The player ID appears as soon as it becomes available. isLoadingNextScene
 * ensures LoadScene runs only once, even though Update keeps checking.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenManager : MonoBehaviour {

	[SerializeField] private AudioSource m_audioSource;
	[SerializeField] private TextMeshProUGUI m_playerId;

	private bool delayReady = false;
	private bool isLoadingNextScene = false;
	private string playerId;


	private IEnumerator delayCoroutine;
	// Use this for initialization
	void Start () {
		m_playerId.SetText(string.Empty);
		delayCoroutine = audioDelay();
		StartCoroutine(delayCoroutine);
		FirebaseNotificationsHandler.Instance.OnUnityLogo();
	}
	
	// Update is called once per frame
	void Update () {
		if(PlayerPrefsManager.getPlayerId().Length > 0 && string.IsNullOrEmpty(playerId) == true)
		{
			playerId = PlayerPrefsManager.getPlayerId();
			m_playerId.SetText(playerId);
		}
		if(delayReady == true && m_audioSource.isPlaying == false && isLoadingNextScene == false)
		{
			SceneManager.LoadScene(1);
			isLoadingNextScene = true;
		}
	}

	IEnumerator audioDelay()
	{
		yield return Yielders.WaitForSeconds(3.0f);
		delayReady = true;
	}
}
