/*
 * A persistent singleton that probes a fixed web address to decide whether the device is online.
 * One coroutine repeats the probe until it succeeds once and then initializes Unity Ads. The other
 * runs forever, updating hasInternetConnection about every five seconds plus the request time. A
 * second instance in a later scene destroys its own object.
 */
using System.Collections;
using UnityEngine;

public class InternetChecker: MonoBehaviour
{
    public static InternetChecker Instance { get; private set; }

    private bool unityAdsInitialized = false;
    private string GameID = "YOUR_UNITY_ADS_GAME_ID";

    /// <summary>
    /// Stays false until the first successful probe.
    /// </summary>
    public bool hasInternetConnection { get; private set; }

    void Start()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            Instance = this;
            hasInternetConnection = false;
            DontDestroyOnLoad(this.gameObject);
            StartCoroutine(initializeUnityAds());
            StartCoroutine(checkInternetConnection());
        }
    }

	/// <summary>
	/// Retries at most about once per second: when a request fails quickly, it waits out the rest
	/// of that second. For example, a failure after 0.3 s waits 0.7 s more. The second argument to
	/// Initialize is the test-mode flag.
	/// </summary>
	public IEnumerator initializeUnityAds()
    {
        string serverScriptUrl =  "https://wttr.in/?format=0";
        float timeCheck = 1.0f;

        while(!unityAdsInitialized)
        {
            if(Application.internetReachability != NetworkReachability.NotReachable)
            {
                WWW www = new WWW(serverScriptUrl);
                float timeStart = Time.fixedTime;
                yield return www;
                if (www.error == null)
                {
                    //if successfull, start listening for unity ads
                    UnityEngine.Advertisements.Advertisement.Initialize(GameID, false);
                    unityAdsInitialized = true;
                    break;
                }
                else
                {
                    //if unsuccessfull, try again in x seconds
                    float timeStartEnd = Time.fixedTime - timeStart;
                    //if the www.call actually ended faster than in one second, wait at least one second
                    if(timeStartEnd < timeCheck)
                    {
                        yield return Yielders.WaitForSeconds(timeCheck - timeStartEnd);
                    }
                }
            }
            else
            {
                //if NO internet connection detected, check again in x seconds
                yield return Yielders.WaitForSeconds(timeCheck);
            }
        }
    }

    public IEnumerator checkInternetConnection()
    {
        string urlCheck = "https://wttr.in/?format=0";
        float timeCheck = 5.0f;

        while(true)
        {
            // When the device reports no network at all, the connection is marked offline without
            // sending a request. Otherwise the probe's error decides.
            if(Application.internetReachability != NetworkReachability.NotReachable)
            {
                WWW www = new WWW(urlCheck);
                yield return www;
                if (www.error == null)
                {
                    hasInternetConnection = true;
                }
                else
                {
                    hasInternetConnection = false;
                }

            }
            else
            {
                hasInternetConnection = false;
            }
            yield return Yielders.WaitForSeconds(timeCheck);
        }
    }
}
