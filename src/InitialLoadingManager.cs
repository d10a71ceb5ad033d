/*
 * Runs the loading screen. It plays a loading clip on the persistent music source and keeps a
 * terms popup up until the player accepts. After that it switches to looping music and loads the
 * gameplay scene asynchronously behind a progress bar. Both the already-accepted path in Start and
 * GUI_Continue lead to checkForAudioClip, which starts the stored loading coroutine only after the
 * clip ends. A random tip is shown meanwhile, and the player ID once it is known.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class InitialLoadingManager : MonoBehaviour {
	
	[SerializeField] private Image imgLoadingProgress;
	[SerializeField] private TextMeshProUGUI lblLoadingProgress;
	[SerializeField] private TextMeshProUGUI lblTips;
	[SerializeField] private TextMeshProUGUI lblPlayerId;

	[SerializeField] private GameObject TOSPopup;

	[SerializeField] private Button btnContinue;
	[SerializeField] private Image imgCheckbox;
	/// <summary>
	/// Tracks the checkbox state. The continue button is usable only while the box is ticked.
	/// </summary>
	private bool toggleCheckbox;

	[SerializeField] private GameObject tipsBar;
	[SerializeField] private GameObject loadingBar;
	
	[Header("Audio")]
	private AudioSource audioSource;
	[SerializeField] private AudioClip loadingClip;
	[SerializeField] private AudioClip musicClip;

	private string playerId;

	private string gameplayScene = "02_Gameplay";
	private string progressTemplate = "{0}%";
	/// <summary>
	/// Created in Start but started only by checkForAudioClip, after the loading clip has finished.
	/// </summary>
	private IEnumerator asyncLoading;

	// Tips
	private string[] tips = {   "Visit us on the social networks and win 500 diamonds!",
								"Try to increase the shafts to level 1000 and become a club member of the richest tycoons!",
								"Would you like more diamonds? Then take a look at the menu!",
								"You need help? Join our community on social media or write us at support@game-studio.example!",
								"Would you like to be even richer? Then get the store permanently 2x income & Idle Cash!",
								"Did you know that you can boost your production with boosters?",
								"Improve your floors and increase your tycoon cash income!",
								"Use diamonds to build departments faster!",
								"Click on the boost symbol to get twice as much cash!",
								"Take a look at the leaderboards and beat the high scores of your friends!"
	};
	
	private string privacyPolicyUrl = "http://game-studio.example/privacy-policy/";
	private string termsOfUseUrl = "http://game-studio.example/terms-and-conditions/";


	// Use this for initialization
	void Start ()
	{
		lblPlayerId.SetText(string.Empty);
		Physics2D.autoSimulation = false;
		Physics.autoSimulation = false;
		asyncLoading = LoadAsynchronously();
		setTipLabelText();
		// Borrows MusicManager's AudioSource, so that singleton must already exist when this scene
		// starts.
		audioSource = MusicManager.Instance.GetComponent<AudioSource>();
		audioSource.clip = loadingClip;
		audioSource.loop = false;
		audioSource.Play();
		FirebaseNotificationsHandler.Instance.OnMunchkinLogo();
		// If the terms were accepted earlier, loading goes straight on. Otherwise the popup is
		// shown and the bars stay hidden until GUI_Continue.
		if(PlayerPrefsManager.hasPlayerAcceptedTOS() == true)
		{
			TOSPopup.SetActive(false);
			StartCoroutine(checkForAudioClip());
			tipsBar.SetActive(true);
			loadingBar.SetActive(true);
		}
		else
		{
			TOSPopup.SetActive(true);
			tipsBar.SetActive(false);
			loadingBar.SetActive(false);
		}
	}

		// Update is called once per frame
	void Update ()
	{
		// Shows the player ID once it becomes non-empty. Caching it in playerId stops any further
		// label updates.
		if(PlayerPrefsManager.getPlayerId().Length > 0 && string.IsNullOrEmpty(playerId) == true)
		{
			playerId = PlayerPrefsManager.getPlayerId();
			lblPlayerId.SetText(playerId);
		}
	}

	IEnumerator checkForAudioClip()
	{
		// Waits briefly before polling isPlaying, then checks once per frame until the clip ends.
		yield return Yielders.WaitForSeconds(0.1f);
		while(audioSource.isPlaying == true)
		{
			yield return Yielders.EndOfFrame;
		}
		audioSource.clip = musicClip;
		audioSource.loop = true;
		audioSource.Play();
		StartCoroutine(asyncLoading);
	}

	IEnumerator LoadAsynchronously()
	{
		AsyncOperation operation = SceneManager.LoadSceneAsync(gameplayScene);
		
		float progress = 0.0f;
		float progressPercent = 0.0f;

		while(operation.isDone == false)
		{
			// Unity reports scene-load progress only up to 0.9 before activation, so dividing by
			// 0.9 maps it to 0..1. For example, 0.45 becomes 0.5, shown as 50%.
			progress = Mathf.Clamp01(operation.progress / 0.9f);
			progressPercent = Mathf.CeilToInt(progress * 100);
			imgLoadingProgress.fillAmount = progress;
			lblLoadingProgress.SetText(string.Format(progressTemplate, progressPercent.ToString()));
			yield return Yielders.EndOfFrame;
		}
	}
	
	private void setTipLabelText()
	{
		// The integer upper bound is exclusive, so any index from 0 to Length-1 can be picked.
		int rndTip = UnityEngine.Random.Range(0, tips.Length);
		lblTips.SetText(tips[rndTip]);
	}

	public void GUI_AcceptTOS()
	{
		// Each tap flips the checkbox, and the continue button's state follows it.
		toggleCheckbox = !toggleCheckbox;
		imgCheckbox.enabled = toggleCheckbox;
		btnContinue.interactable = toggleCheckbox;
	}

	/// <summary>
	/// Stores acceptance so later launches skip the popup, records consent, and starts the same
	/// audio-then-load sequence as Start.
	/// </summary>
	public void GUI_Continue()
	{
		PlayerPrefsManager.setPlayerAcceptedTOS(true);
		FirebaseNotificationsHandler.Instance.OnPlayerAcceptedTOSAndPrivacy();
		OneSignalInitializer.Instance.UserProvidedConsent(true);
		TOSPopup.SetActive(false);
		tipsBar.SetActive(true);
		loadingBar.SetActive(true);
		StartCoroutine(checkForAudioClip());
	}

	public void GUI_OpenPrivacyPolicy()
	{
		FirebaseNotificationsHandler.Instance.OnPlayerReadPrivacy();
		Application.OpenURL(privacyPolicyUrl);
	}

	public void GUI_OpenTOS()
	{
		FirebaseNotificationsHandler.Instance.OnPlayerReadTOS();
		Application.OpenURL(termsOfUseUrl);
	}
}
