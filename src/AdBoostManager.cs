/*
 * Tracks the rewarded-ad boost and the colored booster timers held in CloudVariables, turns them
 * into idle and income multipliers, and shows them in the boost UI. Each frame, Update redraws the
 * ad boost bars and time labels and then calls checkMultipliers, which recomputes both multipliers
 * for other code to read through the two getters. GUI_ShowRewardedAd starts a rewarded video, and
 * HandleShowResult, the ad callback, adds ad boost time when the video finishes.
 * GUI_SetBoostInfoValues builds a text breakdown of the same multiplier math for the info panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using TMPro;

public class AdBoostManager : MonoBehaviour
{
	public static AdBoostManager Instance { get; private set; }

	[SerializeField] private UI_SFX_Manager uiSfxManager;
    [SerializeField] private Image imgBoostProgress;
	[SerializeField] private Image imgBoostNextProgress;
	[SerializeField] private Image imgBoostIdleInfo;
	[SerializeField] private Image imgBoostIncomeInfo;
    [SerializeField] private TextMeshProUGUI lblAdBoostPanelTime;
	[SerializeField] private TextMeshProUGUI lblIncomeBoostTime;
	[SerializeField] private TextMeshProUGUI lblIdleBoostTime;
	[SerializeField] private TextMeshProUGUI lblIncomeBoostMultiplier;
	[SerializeField] private TextMeshProUGUI lblIdleBoostMultiplier;
	[SerializeField] private TextMeshProUGUI lblBoostInfo;
	[SerializeField] private TextMeshProUGUI lblDurationInfo;

	/// <summary>
	/// True from the moment a video is shown until HandleShowResult receives any result, which
	/// blocks a second Show in the meantime.
	/// </summary>
	private bool showingAd = false;
	/// <summary>
	/// Cap on ad boost time in seconds: 115200 s is the 32 hours named in maximumTime.
	/// </summary>
	private double maxBoostTime = 115200;
	/// <summary>
	/// Seconds added per finished ad (14400 s, four hours). It is also the gap between the two
	/// progress bars.
	/// </summary>
	private double progressStep = 14400;

	/// <summary>
	/// Recomputed every frame by checkMultipliers and kept at 1 or more once it finishes, so
	/// callers can multiply by them directly.
	/// </summary>
	private int m_idleMultiplier = 1;
	private int m_incomeMultiplier = 1;

	private string maximumTime = "Maximum: 32 hours";

	void Awake()
	{
		Instance = this;
	}

	void Update () 
	{
		// The current fill is remaining/max clamped to 0..1, and the second bar previews the fill
		// after one more ad. For example, 14400 s remaining gives 0.125 and 0.25.
		imgBoostProgress.fillAmount = Mathf.Clamp01((float)(CloudVariables.AdBoostRemainingTime / maxBoostTime));
		imgBoostNextProgress.fillAmount = Mathf.Clamp01((float)((CloudVariables.AdBoostRemainingTime + progressStep) / maxBoostTime));
		string boostString = BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.AdBoostRemainingTime);
		if(CloudVariables.AdBoostRemainingTime > 0.0d)
		{
			lblAdBoostPanelTime.SetText(boostString);
		}
		else
		{
			lblAdBoostPanelTime.SetText(maximumTime);
		}
		// The shared time labels show the shortest remaining time among the five timers, or stay
		// blank when none is running.
		if(CloudVariables.AdBoostRemainingTime > 0.0d || CloudVariables.BlueBoosterRemainingTime > 0.0d 
		|| CloudVariables.CyanBoosterRemainingTime > 0.0d || CloudVariables.YellowBoosterRemainingTime > 0.0d
		|| CloudVariables.PurpleBoosterRemainingTime > 0.0d)
		{
			lblIncomeBoostTime.SetText(getMinimumBoostTimeString());
			lblIdleBoostTime.SetText(getMinimumBoostTimeString());
		}
		else
		{
			lblIncomeBoostTime.SetText(string.Empty);
			lblIdleBoostTime.SetText(string.Empty);
		}
		checkMultipliers();
	}

	/// <summary>
	/// Does nothing while an ad is already showing or when the rewarded placement isn't ready. The
	/// outcome arrives later in HandleShowResult.
	/// </summary>
	public void GUI_ShowRewardedAd()
	{
		if(showingAd == false)
		{
			if (Advertisement.IsReady("rewardedVideo"))
			{
				var options = new ShowOptions { resultCallback = HandleShowResult };
				Advertisement.Show("rewardedVideo", options);
				showingAd = true;
			}
		}
	}

	/// <summary>
	/// Only a finished video rewards the player. Skipped and failed results just release the
	/// showingAd guard so another ad can be requested.
	/// </summary>
	void HandleShowResult (ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:

				// Adds four hours and clamps to the cap: 108000 + 14400 = 122400 is cut back to
				// 115200.
				CloudVariables.AdBoostRemainingTime += progressStep;
				if(CloudVariables.AdBoostRemainingTime > maxBoostTime)
				{
					CloudVariables.AdBoostRemainingTime = maxBoostTime;
				}
				showingAd = false;
				// Passes the boost type and the new remaining time minus 120 seconds to the
				// notification request.
				OneSignalInitializer.Instance.RequestPushNotification(OneSignalInitializer.NOTIF_TYPE.BOOST, CloudVariables.AdBoostRemainingTime - 120);
				FirebaseNotificationsHandler.Instance.OnPlayerSawAdBoost();
				uiSfxManager.GUI_PlayNewFloorFinish();
				break;
			case ShowResult.Skipped:
				showingAd = false;
				break;
			case ShowResult.Failed:
				showingAd = false;
				break;
		}
   }

	/// <summary>
	/// Booster timers add to a base (2, 4, 10, 50). The ad boost and each purchase then double the
	/// running value, or set it to 2 when nothing else is active. For example, blue and yellow give
	/// 12, and the ad boost makes 24. The idle cash purchase then makes idle 48, and the
	/// income-and-idle purchase makes idle 96 and income 48.
	/// </summary>
	private void checkMultipliers()
	{
		string multiplierString = "{0}x";
		// Starts at 0 rather than 1 so that a final 0 means no boost at all, which blanks the
		// labels and hides the icons below.
		m_idleMultiplier = 0;
		m_incomeMultiplier = 0;
		if(CloudVariables.BlueBoosterRemainingTime > 0.0d)
		{
			m_incomeMultiplier += 2;
			m_idleMultiplier += 2;
		}
		if(CloudVariables.CyanBoosterRemainingTime > 0.0d)
		{
			m_incomeMultiplier += 4;
			m_idleMultiplier += 4;
		}
		if(CloudVariables.YellowBoosterRemainingTime > 0.0d)
		{
			m_incomeMultiplier += 10;
			m_idleMultiplier += 10;
		}
		if(CloudVariables.PurpleBoosterRemainingTime > 0.0d)
		{
			m_incomeMultiplier += 50;
			m_idleMultiplier += 50;
		}
		if(CloudVariables.AdBoostRemainingTime > 0.0d)
		{
			if(m_idleMultiplier > 0)
			{
				m_idleMultiplier *= 2;
			}
			else
			{
				m_idleMultiplier += 2;
			}
			if(m_incomeMultiplier > 0)
			{
				m_incomeMultiplier *= 2;
			}
			else
			{
				m_incomeMultiplier += 2;
			}
		}
		// Purchases count only while IAPManager exists. The idle cash purchase doubles idle only,
		// while the other purchase doubles both.
		if(IAPManager.Instance != null)
		{
			if(IAPManager.Instance.hasPlayerPurchasedDoubleIdleCash() == true)
			{
				if(m_idleMultiplier > 0)
				{
					m_idleMultiplier *= 2;
				}
				else
				{
					m_idleMultiplier += 2;
				}
			}
			if(IAPManager.Instance.hasPlayerPurchasedDoubleIncomeIdle() == true)
			{
				if(m_idleMultiplier > 0)
				{
					m_idleMultiplier *= 2;
				}
				else
				{
					m_idleMultiplier += 2;
				}
				if(m_incomeMultiplier > 0)
				{
					m_incomeMultiplier *= 2;
				}
				else
				{
					m_incomeMultiplier += 2;
				}
			}
		}

		if(m_idleMultiplier > 0)
		{
			lblIdleBoostMultiplier.SetText(string.Format(multiplierString, m_idleMultiplier));
		}
		else
		{
			lblIdleBoostMultiplier.SetText(string.Empty);
		}
		
		if(m_incomeMultiplier > 0)
		{
			lblIncomeBoostMultiplier.SetText(string.Format(multiplierString, m_incomeMultiplier));
		}
		else
		{
			lblIncomeBoostMultiplier.SetText(string.Empty);
		}
		imgBoostIdleInfo.enabled = m_idleMultiplier != 0;
		imgBoostIncomeInfo.enabled = m_incomeMultiplier != 0;
		// After the UI is set, a 0 becomes 1 so the getters give a neutral factor.
		if(m_idleMultiplier == 0)
		{
			m_idleMultiplier = 1;
		}
		if(m_incomeMultiplier == 0)
		{
			m_incomeMultiplier = 1;
		}
	}

	/// <summary>
	/// Returns the latest values from checkMultipliers as floats, which are 1 when no boost is
	/// active.
	/// </summary>
	public float getIdleCashMultiplier() { return m_idleMultiplier; }
	public float getIncomeCashMultiplier() { return m_incomeMultiplier; }

	/// <summary>
	/// Builds two columns for the info panel with one line per active source: boostTextR names each
	/// boost and boostTextL gives its remaining time or Always, so matching lines line up. Additive
	/// boosters are prefixed with + and doubling sources with x, and overallMultiplier follows
	/// checkMultipliers. isIdle 1 selects the idle breakdown, and any other value selects income.
	/// For example, idle with cyan, the ad boost and both purchases goes 4, 8, 16, 32.
	/// </summary>
	public void GUI_SetBoostInfoValues(int isIdle)
	{
		string boostTextR = "Boost:\n";
		string boostTextL = "Duration:\n";
		int overallMultiplier = 0;
		if(CloudVariables.BlueBoosterRemainingTime > 0)
		{
			if(overallMultiplier > 0)
			{
				boostTextR += "+\t";
			}
			else
			{
				boostTextR += "\t";
			}
			boostTextR += "2x Income Boost\n";
			overallMultiplier += 2;
			boostTextL += BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.BlueBoosterRemainingTime) + "\n";
		}
		if(CloudVariables.CyanBoosterRemainingTime > 0)
		{
			if(overallMultiplier > 0)
			{
				boostTextR += "+\t";
			}
			else
			{
				boostTextR += "\t";
			}
			boostTextR += "4x Income Boost\n";
			overallMultiplier += 4;
			boostTextL += BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.CyanBoosterRemainingTime) + "\n";
		}
		if(CloudVariables.YellowBoosterRemainingTime > 0)
		{
			if(overallMultiplier > 0)
			{
				boostTextR += "+\t";
			}
			else
			{
				boostTextR += "\t";
			}
			boostTextR += "10x Income Boost\n";
			overallMultiplier += 10;
			boostTextL += BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.YellowBoosterRemainingTime) + "\n";
		}
		if(CloudVariables.PurpleBoosterRemainingTime > 0)
		{
			if(overallMultiplier > 0)
			{
				boostTextR += "+\t";
			}
			else
			{
				boostTextR += "\t";
			}
			boostTextR += "50x Income Boost\n";
			overallMultiplier += 50;
			boostTextL += BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.PurpleBoosterRemainingTime) + "\n";
		}
		if(CloudVariables.AdBoostRemainingTime > 0)
		{
			if(overallMultiplier > 0)
			{
				boostTextR += "x\t";
			}
			else
			{
				boostTextR += "\t";
			}
			boostTextR += "2x Ad Boost\n";
			if(overallMultiplier == 0)
			{
				overallMultiplier += 2;
			}
			else
			{
				overallMultiplier *= 2;
			}
			boostTextL += BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.AdBoostRemainingTime) + "\n";
		}

		// For idle, each purchase owned shows a 2x line, as checkMultipliers doubles idle cash for
		// each.
		if(isIdle == 1)
		{
			// Either purchase adds the first 2x line, and owning both adds a second.
			if(IAPManager.Instance.hasPlayerPurchasedDoubleIdleCash() == true || IAPManager.Instance.hasPlayerPurchasedDoubleIncomeIdle() == true)
			{
				if(overallMultiplier > 0)
				{
					boostTextR += "x\t";
				}
				else
				{
					boostTextR += "\t";
				}
				boostTextR += "2x IAP Offer\n";
				if(overallMultiplier == 0)
				{
					overallMultiplier += 2;
				}
				else
				{
					overallMultiplier *= 2;
				}
				boostTextL += "Always\n";
				if(IAPManager.Instance.hasPlayerPurchasedDoubleIdleCash() == true && IAPManager.Instance.hasPlayerPurchasedDoubleIncomeIdle() == true)
				{
					boostTextR += "x\t2x IAP Offer\n";
					overallMultiplier *= 2;
					boostTextL += "Always\n";
				}
			}
		}
		else
		{
			// For income only the income-and-idle purchase counts, matching checkMultipliers.
			if(IAPManager.Instance.hasPlayerPurchasedDoubleIncomeIdle() == true)
			{
				if(overallMultiplier > 0)
				{
					boostTextR += "x\t";
				}
				else
				{
					boostTextR += "\t";
				}
				boostTextR += "2x IAP Offer\n";
				if(overallMultiplier == 0)
				{
					overallMultiplier += 2;
				}
				else
				{
					overallMultiplier *= 2;
				}
				boostTextL += "Always\n";
			}
		}

		// With no active source the labels keep their old text and the panel stays closed.
		if(overallMultiplier > 0)
		{
			if(isIdle == 1)
			{
				boostTextR += "=\t" + overallMultiplier + "x idle cash";
			}
			else
			{
				boostTextR += "=\t" + overallMultiplier + "x income";
			}
			lblBoostInfo.SetText(boostTextR);
			lblDurationInfo.SetText(boostTextL);
			GUI_Handler.Instance.GUI_OpenBoostInfoPanel();
		}
	}
    
    /// <summary>
    /// Finds the smallest positive timer among the ad boost and the four boosters, using 0 to mean
    /// none found yet. For example, ad 3600, blue 600 and purple 7200 give 600. With no positive
    /// timer it formats 0, but Update only calls it when at least one timer is positive.
    /// </summary>
    private string getMinimumBoostTimeString()
    {
        double minimumTime = 0.0d;
        if(CloudVariables.AdBoostRemainingTime > 0.0d)
        {
            minimumTime = CloudVariables.AdBoostRemainingTime;
        }
        if(CloudVariables.BlueBoosterRemainingTime > 0.0d)
        {
	        if(minimumTime == 0.0d)
	        {
	            minimumTime = CloudVariables.BlueBoosterRemainingTime;
	        }
	        else if(CloudVariables.BlueBoosterRemainingTime < minimumTime)
	        {
	            minimumTime = CloudVariables.BlueBoosterRemainingTime;
	        }
        }
        if(CloudVariables.CyanBoosterRemainingTime > 0.0d)
        {
	        if(minimumTime == 0.0d)
	        {
	            minimumTime = CloudVariables.CyanBoosterRemainingTime;
	        }
	        else if(CloudVariables.CyanBoosterRemainingTime < minimumTime)
	        {
	            minimumTime = CloudVariables.CyanBoosterRemainingTime;
	        }
        }
        if(CloudVariables.YellowBoosterRemainingTime > 0.0d)
        {
	        if(minimumTime == 0.0d)
	        {
	            minimumTime = CloudVariables.YellowBoosterRemainingTime;
	        }
	        else if(CloudVariables.YellowBoosterRemainingTime < minimumTime)
	        {
	            minimumTime = CloudVariables.YellowBoosterRemainingTime;
	        }
        }
        if(CloudVariables.PurpleBoosterRemainingTime > 0.0d)
        {
	        if(minimumTime == 0.0d)
	        {
	            minimumTime = CloudVariables.PurpleBoosterRemainingTime;
	        }
	        else if(CloudVariables.PurpleBoosterRemainingTime < minimumTime)
	        {
	            minimumTime = CloudVariables.PurpleBoosterRemainingTime;
	        }
        }
        return BigNumberFormatter.getTimeStringFromSeconds(minimumTime);
    }
}
