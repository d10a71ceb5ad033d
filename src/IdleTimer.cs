/*
 * Turns the time the app spent closed or paused into idle cash, and keeps the shared
 * CloudVariables timers counting down. On start and on every resume, measureTimeAway reads the
 * last stamped time and takes the gap off the construction, ability, cooldown and booster timers.
 * After at least a minute away, with the required managers in place, it prices the gap through
 * getTotalIdleCash and opens the idle cash panel. The player then collects newCoins plainly, or
 * doubled after a finished rewarded ad, and giveCoinsToPlayer pays it out in slices over frames. A
 * single saving loop stamps the time, adds play time and ticks the timers once per second.
 */
using Spine.Unity;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class IdleTimer : MonoBehaviour
{
    /// <summary>
    /// Placement id passed to each Unity Ads readiness check and to Advertisement.Show, so all of
    /// them must name the same placement.
    /// </summary>
    private const string rewardedVideoAdvertisementPlacementID = "rewardedVideo";

    [SerializeField]
    private TextMeshProUGUI lblIdleCashTotal;
    [SerializeField]
    private TextMeshProUGUI lblTimeText;
    [SerializeField]
    private Button btnRedeemWithAds;
    [SerializeField]
    private GUI_Handler guiHandler;
    [SerializeField]
    private Animator idleCashAnimator;
    [SerializeField]
    private GameObject IdleCashTopBar;

    [SerializeField]
    private UI_SFX_Manager sfxManager;

	[Header("Redeemable Coins")]
	[SerializeField]
	private RedeemableCoin redeemableCoins;

	/// <summary>
	/// currentTime and lastSavedTime are the two ends of the gap measured by measureTimeAway, and
	/// dateTimeNow holds the latest stamp written by saveLocalTime.
	/// </summary>
	private System.DateTime currentTime;
    private System.DateTime lastSavedTime;
    private System.DateTime dateTimeNow;
    /// <summary>
    /// Idle payout for the last measured gap. It is doubled by a finished ad and read again on
    /// every pass of giveCoinsToPlayer, so a change while a payout runs alters the remaining
    /// slices.
    /// </summary>
    private double newCoins;
    /// <summary>
    /// Also read by OnApplicationPause, which skips measuring time away while it is set.
    /// </summary>
    private bool showingAd;

    /// <summary>
    /// Set when the idle cash panel opens; from then on Update keeps the ad button in step with ad
    /// readiness.
    /// </summary>
    private bool m_isPopupOpen = false;
    /// <summary>
    /// measureTimeAway runs again on each resume, and this flag keeps it from starting a second
    /// saving loop.
    /// </summary>
    private bool m_isSavingTime = false;

	/// <summary>
	/// dateTimeNow starts at the default DateTime until the first saving pass. The manager check
	/// sets the top bar's visibility even on a launch where measureTimeAway never reaches its own
	/// call of the check (gap under a minute or no coins).
	/// </summary>
	void Start()
    {
        dateTimeNow = new System.DateTime();
        checkAtLeastThreeManagersAssigned();
        measureTimeAway();
    }

    /// <summary>
    /// Polled every frame because ad readiness can change while the panel is on screen.
    /// </summary>
    private void Update()
    {
        if (m_isPopupOpen)
        {
            btnRedeemWithAds.interactable = Advertisement.isInitialized && Advertisement.IsReady(rewardedVideoAdvertisementPlacementID);
        }
    }

    private void measureTimeAway()
    {
        currentTime = System.DateTime.Now;
        string lastSavedTimeAsString = PlayerPrefsManager.getLastSavedTimeString();
        // An empty string, as before the first save, sets lastSavedTime to now and gives a zero
        // gap.
        if (lastSavedTimeAsString.Length < 1)
        {
            lastSavedTime = currentTime;
        }
        else
        {
            lastSavedTime = getDateTimeFromString(lastSavedTimeAsString);
        }
        System.TimeSpan diff = currentTime - lastSavedTime;
        // A negative gap, from the device clock moving backwards, fails the reduction >= 0 guard
        // inside and changes no timer.
        ReduceCloudTimers(diff.TotalSeconds);

        // Shorter gaps still advance the timers above but pay nothing. Example: 3725.8 s away
        // truncates to 3725 s for both the payout and the label, and the label reads "1h2m".
        if (diff.TotalMinutes >= 1)
        {
            newCoins = getTotalIdleCash(System.Math.Truncate(diff.TotalSeconds)) * AdBoostManager.Instance.getIdleCashMultiplier();
            newCoins *= AdBoostManager.Instance.getIncomeCashMultiplier();
            // The label folds both multipliers into the seconds, so it shows the newCoins value.
            lblIdleCashTotal.SetText(getTotalIdleCashFormatted(System.Math.Truncate(diff.TotalSeconds) * AdBoostManager.Instance.getIdleCashMultiplier() * AdBoostManager.Instance.getIncomeCashMultiplier()));
            lblTimeText.SetText(getTimeStringFromSeconds(System.Math.Truncate(diff.TotalSeconds)));
            // The panel needs a positive payout and the managers the check requires; the check is
            // reached only when newCoins is above 0.
            if (newCoins > 0 && checkAtLeastThreeManagersAssigned())
            {
                idleCashAnimator.SetTrigger("OpenPanel");
                GUI_Handler.Instance.GUI_OpenIdleCashPanel();
                m_isPopupOpen = true;
            }
        }
        if (!m_isSavingTime)
        {
            StartCoroutine(saveLocalTime());
        }
    }

    /// <summary>
    /// Loops forever once started, one pass per second. Each pass grants diamonds queued by
    /// notifications once no popup is showing, stamps the time, adds one to TotalPlayTime and ticks
    /// the timers. secondsToSave counts down after each wait and reaches 0 on the sixth pass, which
    /// calls SaveData and resets it to 5, so the cloud save runs about every five seconds.
    /// </summary>
    private IEnumerator saveLocalTime()
    {
        m_isSavingTime = true;
        int secondsToSave = 5;
        while (true)
        {
            
            if (!GUI_Handler.Instance.IS_SHOWING_POPUP && FirebaseNotificationsHandler.Instance.pendingDiamondsReward != 0)
            {
                PlayerManager.Instance.addDiamonds(FirebaseNotificationsHandler.Instance.pendingDiamondsReward);
                sfxManager.GUI_PlayUpgradeBonusSfx();
                // Cleared only after the diamonds are added, so the next pass does not grant the
                // same reward again.
                FirebaseNotificationsHandler.Instance.pendingDiamondsReward = 0;

            }
            
            dateTimeNow = System.DateTime.Now;
            // ToString writes the current culture's format, and getDateTimeFromString reads it
            // back with DateTime.Parse under the same culture. Changing the format on one side
            // alone breaks the next measureTimeAway.
            CloudVariables.LastSavedTime = dateTimeNow.ToString();
            CloudVariables.TotalPlayTime++;
            PlayerPrefsManager.setLastSavedTimeString(CloudVariables.LastSavedTime);
            if (secondsToSave == 0)
            {
                secondsToSave = 5;
                PlayGamesScript.Instance.SaveData();
            }  
            ReduceCloudTimers();
            yield return Yielders.WaitForSeconds(1);
            secondsToSave--;
        }
    }

    /// <summary>
    /// One-second tick. A call with no argument binds to this overload and not to the double one,
    /// because C# prefers the candidate that needs no default filled in. Single timers step down
    /// only while at least 1 and are otherwise set to 0. Cooldown slots are decremented every time
    /// and clamped at 0. An ability whose value drops to 0 or below calls its owner's
    /// activityDurationEnded; later ticks see a value under 1 and take the reset branch.
    /// </summary>
    private void ReduceCloudTimers()    
    {
        if (CloudVariables.CurrentConstructionTime >= 1)
        {
            CloudVariables.CurrentConstructionTime--;
        }
        else
        {
            CloudVariables.CurrentConstructionTime = 0;
        }
        if (CloudVariables.BasementAbilityRemainingTime >= 1)
        {
            CloudVariables.BasementAbilityRemainingTime--;
            if(CloudVariables.BasementAbilityRemainingTime <= 0)
            {
                // The BasementAbility timer ends the ability on GroundFloor, while the
                // ElevatorAbility timer further down ends it on BasementMachine.
                GroundFloor.Instance.activityDurationEnded();
            }
        }
        else
        {
            CloudVariables.BasementAbilityRemainingTime = 0;
        } 
        for (int i = 0; i < CloudVariables.BasementAbilityCooldownRemainingTime.Length; i++)
        {
            CloudVariables.BasementAbilityCooldownRemainingTime[i]--;
            if (CloudVariables.BasementAbilityCooldownRemainingTime[i] <= 0)
            {
                CloudVariables.BasementAbilityCooldownRemainingTime[i] = 0;
            }
        }
        if (CloudVariables.ElevatorAbilityRemainingTime >= 1)
        {
            CloudVariables.ElevatorAbilityRemainingTime--;
            if(CloudVariables.ElevatorAbilityRemainingTime <= 0)
            {
                BasementMachine.Instance.activityDurationEnded();
            }
        }
        else
        {
            CloudVariables.ElevatorAbilityRemainingTime = 0;
        }
        for (int i = 0; i < CloudVariables.ElevatorAbilityCooldownRemainingTime.Length; i++)
        {
            CloudVariables.ElevatorAbilityCooldownRemainingTime[i]--;
            if (CloudVariables.ElevatorAbilityCooldownRemainingTime[i] <= 0)
            {
                CloudVariables.ElevatorAbilityCooldownRemainingTime[i] = 0;
            }
        }
        // Floor abilities are kept per floor index, and i is passed on so only that floor's
        // ability ends.
        for (int i = 0; i < CloudVariables.FloorAbilitiesRemainingTime.Length; i++)
        {
            if(CloudVariables.FloorAbilitiesRemainingTime[i] >= 1)
            {
                CloudVariables.FloorAbilitiesRemainingTime[i]--;
                if(CloudVariables.FloorAbilitiesRemainingTime[i] <= 0)
                {
                    FloorManager.Instance.activityDurationEnded(i);
                }
            }
            else
            {
                CloudVariables.FloorAbilitiesRemainingTime[i] = 0;
            }
        }
        for (int i = 0; i < CloudVariables.FloorAbilitiesCooldownRemainingTime.Length; i++)
        {
            CloudVariables.FloorAbilitiesCooldownRemainingTime[i]--;
            if (CloudVariables.FloorAbilitiesCooldownRemainingTime[i] <= 0)
            {
                CloudVariables.FloorAbilitiesCooldownRemainingTime[i] = 0;
            }
        }
        if (CloudVariables.AdBoostRemainingTime >= 1)
        {
            CloudVariables.AdBoostRemainingTime--;
        }
        else
        {
            CloudVariables.AdBoostRemainingTime = 0;
        }

        if (CloudVariables.BlueBoosterRemainingTime >= 1)
        {
            CloudVariables.BlueBoosterRemainingTime--;
        }
        else
        {
            CloudVariables.BlueBoosterRemainingTime = 0;
        }
        if (CloudVariables.CyanBoosterRemainingTime >= 1)
        {
            CloudVariables.CyanBoosterRemainingTime--;
        }
        else
        {
            CloudVariables.CyanBoosterRemainingTime = 0;
        }
        if (CloudVariables.YellowBoosterRemainingTime >= 1)
        {
            CloudVariables.YellowBoosterRemainingTime--;
        }
        else
        {
            CloudVariables.YellowBoosterRemainingTime = 0;
        }
        if (CloudVariables.PurpleBoosterRemainingTime >= 1)
        {
            CloudVariables.PurpleBoosterRemainingTime--;
        }
        else
        {
            CloudVariables.PurpleBoosterRemainingTime = 0;
        }
    }

    /// <summary>
    /// Applies a whole gap in seconds in one subtraction, following the same pattern as the tick.
    /// Single timers are not clamped here, so a value of 100 reduced by 250 holds -150 until the
    /// next tick, which finds it below 1 and sets it to 0. Cooldown slots are clamped at once.
    /// </summary>
    private void ReduceCloudTimers(double reduction = 0)
    {
        if(reduction >= 0)
        {
            if (CloudVariables.CurrentConstructionTime >= 1)
            {
                CloudVariables.CurrentConstructionTime -= reduction;
            }
            else
            {
                CloudVariables.CurrentConstructionTime = 0;
            }
            if (CloudVariables.BasementAbilityRemainingTime >= 1)
            {
                CloudVariables.BasementAbilityRemainingTime -= reduction;
                if (CloudVariables.BasementAbilityRemainingTime <= 0)
                {
                    GroundFloor.Instance.activityDurationEnded();
                }
            }
            else
            {
                CloudVariables.BasementAbilityRemainingTime = 0;
            }
            for (int i = 0; i < CloudVariables.BasementAbilityCooldownRemainingTime.Length; i++)
            {
                CloudVariables.BasementAbilityCooldownRemainingTime[i] -= reduction;
                if (CloudVariables.BasementAbilityCooldownRemainingTime[i] <= 0)
                {
                    CloudVariables.BasementAbilityCooldownRemainingTime[i] = 0;
                }
            }
            if (CloudVariables.ElevatorAbilityRemainingTime >= 1)
            {
                CloudVariables.ElevatorAbilityRemainingTime -= reduction;
                if (CloudVariables.ElevatorAbilityRemainingTime <= 0)
                {
                    BasementMachine.Instance.activityDurationEnded();
                }
            }
            else
            {
                CloudVariables.ElevatorAbilityRemainingTime = 0;
            }
            for (int i = 0; i < CloudVariables.ElevatorAbilityCooldownRemainingTime.Length; i++)
            {
                CloudVariables.ElevatorAbilityCooldownRemainingTime[i] -= reduction;
                if (CloudVariables.ElevatorAbilityCooldownRemainingTime[i] <= 0)
                {
                    CloudVariables.ElevatorAbilityCooldownRemainingTime[i] = 0;
                }
            }
            for (int i = 0; i < CloudVariables.FloorAbilitiesRemainingTime.Length; i++)
            {
                if (CloudVariables.FloorAbilitiesRemainingTime[i] >= 1)
                {
                    CloudVariables.FloorAbilitiesRemainingTime[i] -= reduction;
                    if (CloudVariables.FloorAbilitiesRemainingTime[i] <= 0)
                    {
                        FloorManager.Instance.activityDurationEnded(i);
                    }
                }
                else
                {
                    CloudVariables.FloorAbilitiesRemainingTime[i] = 0;
                }
            }
            for (int i = 0; i < CloudVariables.FloorAbilitiesCooldownRemainingTime.Length; i++)
            {
                CloudVariables.FloorAbilitiesCooldownRemainingTime[i] -= reduction;
                if (CloudVariables.FloorAbilitiesCooldownRemainingTime[i] <= 0)
                {
                    CloudVariables.FloorAbilitiesCooldownRemainingTime[i] = 0;
                }
            }
            if (CloudVariables.AdBoostRemainingTime >= 1)
            {
                CloudVariables.AdBoostRemainingTime -= reduction;
            }
            else
            {
                CloudVariables.AdBoostRemainingTime = 0;
            }

            if (CloudVariables.BlueBoosterRemainingTime >= 1)
            {
                CloudVariables.BlueBoosterRemainingTime -= reduction;
            }
            else
            {
                CloudVariables.BlueBoosterRemainingTime = 0;
            }
            if (CloudVariables.CyanBoosterRemainingTime >= 1)
            {
                CloudVariables.CyanBoosterRemainingTime -= reduction;
            }
            else
            {
                CloudVariables.CyanBoosterRemainingTime = 0;
            }
            if (CloudVariables.YellowBoosterRemainingTime >= 1)
            {
                CloudVariables.YellowBoosterRemainingTime -= reduction;
            }
            else
            {
                CloudVariables.YellowBoosterRemainingTime = 0;
            }
            if (CloudVariables.PurpleBoosterRemainingTime >= 1)
            {
                CloudVariables.PurpleBoosterRemainingTime -= reduction;
            }
            else
            {
                CloudVariables.PurpleBoosterRemainingTime = 0;
            }
        }
    }

    /// <summary>
    /// Parses with the current culture. DateTime.Parse throws FormatException on text it cannot
    /// read, and that exception leaves measureTimeAway before any timer is reduced.
    /// </summary>
    private System.DateTime getDateTimeFromString(string dateTimeString)
    {
        return System.DateTime.Parse(dateTimeString);
    }
    /// <summary>
    /// Uses the same rate as getTotalIdleCash but returns short-notation text, so a change to the
    /// rate must be made in both methods.
    /// </summary>
    private string getTotalIdleCashFormatted(double seconds)
    {
        double manufacturingValue;

        string result;
        double minElevatorProductionValue = BasementMachine.Instance.getElevatorOverallTransportForLevel(CloudVariables.ElevatorLevel);
        double minGroundProductionValue = GroundFloor.Instance.getOverallTransportPerSecondForLevel(CloudVariables.BasementLevel);
        double floorsTotalManufacturingValue = FloorManager.Instance.getSumOfAllFloorsTotalProduction();

        
        // The rate follows the slowest of three stages: elevator transport, ground transport and
        // the summed floor production.
        manufacturingValue = minElevatorProductionValue;
        if (manufacturingValue > minGroundProductionValue)
        {
            manufacturingValue = minGroundProductionValue;
        }
        if (manufacturingValue > floorsTotalManufacturingValue)
        {
            manufacturingValue = floorsTotalManufacturingValue;
        }

        double idleValuePerSecond = manufacturingValue * 0.1;

        result = BigNumberFormatter.shortNotation(seconds * idleValuePerSecond);


        return result;
    }
    /// <summary>
    /// Pays a tenth of the slowest stage per second. Example: elevator 100, ground 50 and floors 80
    /// give a bottleneck of 50, so 5 per second, and 3600 seconds return 18000 before any
    /// multiplier. A zero in any stage gives zero, and then measureTimeAway opens no panel.
    /// </summary>
    public double getTotalIdleCash(double seconds)
    {
        double productionValue;

        double minElevatorProductionValue = BasementMachine.Instance.getElevatorOverallTransportForLevel(CloudVariables.ElevatorLevel);
        double minGroundProductionValue = GroundFloor.Instance.getOverallTransportPerSecondForLevel(CloudVariables.BasementLevel);
        double floorsTotalProductionValue = FloorManager.Instance.getSumOfAllFloorsTotalProduction();


        productionValue = minElevatorProductionValue;
        if (productionValue > minGroundProductionValue)
        {
            productionValue = minGroundProductionValue;
        }
        if (productionValue > floorsTotalProductionValue)
        {
            productionValue = floorsTotalProductionValue;
        }

        double idleValuePerSecond = productionValue * 0.1;


        return seconds * idleValuePerSecond;
    }
    /// <summary>
    /// Builds a label of at most two units, counted by contador. The cascade fills only the largest
    /// unit that fits, and each unit written then computes the next smaller one from the remainder.
    /// Example: 90061 s fits a day but not a week. Days 1.04 give "1d", the 3661 s left give hours
    /// 1.02 and "1h", and contador stops the rest, so the result is "1d1h". Input under a minute
    /// gives seconds only, such as "45s"; zero gives an empty string.
    /// </summary>
    private string getTimeStringFromSeconds(double seconds)
    {
        string timeString = string.Empty;
        int contador = 0;
        double secondsPerMinute = 60;
        double secondsPerHour = 3600;
        double secondsPerDay = 86400;
        double secondsPerWeek = 604800;
        double secondsPerMonth = 2629743;
        double secondsPerYear = 31556926;
        double remainingYears = 0;
        double remainingMonths = 0;
        double remainingWeeks = 0;
        double remainingDays = 0;
        double remainingHours = 0;
        double remainingMinutes = 0;

        if(seconds >= secondsPerYear)
        {
            remainingYears = seconds / secondsPerYear;
        }
        else if(seconds >= secondsPerMonth)
        {
            remainingMonths = seconds / secondsPerMonth;
        }
        else if (seconds >= secondsPerWeek)
        {
            remainingWeeks = seconds / secondsPerWeek;
        }
        else if(seconds >= secondsPerDay)
        {
            remainingDays = seconds / secondsPerDay;
        }
        else if(seconds >= secondsPerHour)
        {
            remainingHours = seconds / secondsPerHour;
        }
        else if(seconds >= secondsPerMinute)
        {
            remainingMinutes = seconds / secondsPerMinute;
        }

        if (contador < 2 && remainingYears > 0)
        {
            // Drops the fraction by splitting the text on '.', the invariant culture's decimal
            // mark. A later unit is written only when at least one whole unit remains.
            string[] split = remainingYears.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeString = timeString + split[0] + "y";
            contador++;
            remainingMonths = (seconds % secondsPerYear) / secondsPerMonth;
        }
        if (contador < 2 && remainingMonths >= 1)
        {
            string[] split = remainingMonths.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeString = timeString + split[0] + "M";
            contador++;
            remainingWeeks = (seconds % secondsPerMonth) / secondsPerWeek;
        }
        if (contador < 2 && remainingWeeks >= 1)
        {
            string[] split = remainingWeeks.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeString = timeString + split[0] + "w";
            contador++;
            remainingDays = (seconds % secondsPerWeek) / secondsPerDay;
        }
        // When a unit below the first comes out under 1, nothing smaller is computed. The seconds
        // branch also needs seconds already under 60, so 604830 s gives just "1w".
        if (contador < 2 && remainingDays >= 1)
        {
            string[] split = remainingDays.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeString = timeString + split[0] + "d";
            contador++;
            remainingHours = (seconds % secondsPerDay) / secondsPerHour;
        }
        if (contador < 2 && remainingHours >= 1)
        {
            string[] split = remainingHours.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeString = timeString + split[0] + "h";
            contador++;
            remainingMinutes = (seconds % secondsPerHour) / secondsPerMinute;
        }
        if (contador < 2 && remainingMinutes >= 1)
        {
            string[] split = remainingMinutes.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeString = timeString + split[0] + "m";
            contador++;
            seconds %= secondsPerMinute;
        }
        if (contador < 2 && seconds > 0 && seconds < secondsPerMinute)
        {
            timeString = timeString + System.Math.Truncate(seconds) + "s";
        }

        return timeString;
    }

    /// <summary>
    /// Does nothing when the placement is not ready; the outcome arrives later through
    /// HandleShowResult.
    /// </summary>
    public void GUI_ShowRewardedAd()
    {
        // showingAd blocks a second show while an ad is already running. It is cleared when the ad
        // finishes, is skipped or fails.
        if (!showingAd)
        {
            if (Advertisement.IsReady(rewardedVideoAdvertisementPlacementID))
            {
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResult;
                Advertisement.Show(rewardedVideoAdvertisementPlacementID, options);
                showingAd = true;
            }
        }
    }
	/// <summary>
	/// Unboosted collection: redeemCoins(false) runs, then newCoins is paid in 20 slices.
	/// </summary>
	public void GUI_PopulateRedeemableCoins()
	{
		redeemableCoins.redeemCoins(false);
        StartCoroutine(giveCoinsToPlayer());
	}
	/// <summary>
	/// Boosted collection, reached from HandleShowResult after newCoins has been doubled; it pays
	/// in 40 slices.
	/// </summary>
	public void GUI_PopulateRedeemableCoinsBoosted()
	{
		redeemableCoins.redeemCoins(true);
        StartCoroutine(giveCoinsToPlayer(true));
	}
    /// <summary>
    /// Only a finished ad doubles newCoins and closes the panel; for example, 1000 becomes 2000 and
    /// is paid as 40 slices of 50. A skip or failure only clears showingAd and leaves the panel
    /// open.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            //WATCH Completed
            case ShowResult.Finished:
                {
                    newCoins = newCoins + newCoins;
                    GUI_PopulateRedeemableCoinsBoosted();
                guiHandler.GUI_CloseIdleCashPanel();
                    sfxManager.GUI_PlayIdleCashBoostedSfx();
                    showingAd = false;
                    FirebaseNotificationsHandler.Instance.OnPlayerSawAdBoostIdle();
                    break;
                }
            //Skip
            case ShowResult.Skipped:
                {
                    showingAd = false;
                    break;
                }
            //Error
            case ShowResult.Failed:
                {
                    showingAd = false;
                    break;
                }
        }
    }
    /// <summary>
    /// Pausing reports the session length. Resuming restarts the session timer and measures time
    /// away again, unless an ad is showing or sign-in is under way. In that case the saving loop's
    /// next stamp replaces the old time, so that gap is neither paid nor taken off the timers.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            FirebaseNotificationsHandler.Instance.OnSessionEnded(TimeHandler.Instance.getSessionTime());
        }
        else
        {
            TimeHandler.Instance.restartSessionTimer();
            if (!showingAd && !PlayGamesScript.Instance.isSigningIn)
            {
                measureTimeAway();
            }
        }
    }
    /// <summary>
    /// After the delay, adds newCoins / iterations once per frame, so the total equals newCoins
    /// only if it does not change meanwhile. Example: 1000 unboosted pays 50 on each of 20 frames.
    /// </summary>
    IEnumerator giveCoinsToPlayer(bool wasBoosted = false)
    {
        int iterations = wasBoosted == true ? 40 : 20;
        yield return Yielders.WaitForSeconds(wasBoosted == true ? 1.16f : 0.8f); //Time for idle Cash Panel to close then start coins animation
        for(int i = 0; i < iterations; i++)
        {
            PlayerManager.Instance.addCoins(newCoins / iterations);
            yield return Yielders.EndOfFrame;
        }
    }

    /// <summary>
    /// True only with a basement manager, an elevator manager and at least one floor manager, each
    /// counted when its stored value is above 0. The loop stops at the first floor that has one,
    /// and an empty floor array yields false. Each call also shows or hides IdleCashTopBar to match
    /// the result.
    /// </summary>
    public bool checkAtLeastThreeManagersAssigned()
    {
        bool condition = false;
        bool floorManagerAssigned = false;
        int counter = 0;
        while(floorManagerAssigned == false && counter < CloudVariables.FloorAsignedManagers.Length)
        {
            if(CloudVariables.FloorAsignedManagers[counter] > 0)
            {
                floorManagerAssigned = true;
            }
            counter++;
        }
        condition = (CloudVariables.BasementAsignedManager > 0) && (CloudVariables.ElevatorAsignedManager > 0) && floorManagerAssigned;
        IdleCashTopBar.SetActive(condition);
        return condition;
    }
}
