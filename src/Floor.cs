/*
 * Tracks one building floor: its uncollected cash, the manager assigned to it, its construction
 * timer and the on-screen controls for all three. Production cycles add cash through
 * claimProductionValue and ExtractCash takes it away, and each change is copied into
 * CloudVariables as an invariant-culture string. A coroutine started in Start refreshes the cash
 * label, manager outline, boost button, ability timer and upgrade arrows once per frame, but only
 * for unlocked floors. Manager ability state lives in CloudVariables as seconds: the remaining
 * ability time is stored per floor and the cooldown per manager id. startConstruction runs a
 * one-second polling loop until CurrentConstructionTime reaches zero, then sets the floor to level
 * 1 and notifies FloorManager.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Floor : MonoBehaviour
{
    /// <summary>
    /// ID is 1-based and limited to 1..15 in the inspector; every per-floor CloudVariables array is
    /// indexed with ID - 1, so floor 1 reads slot 0.
    /// </summary>
    [Range(1, 15)]
    [SerializeField] private int ID;
    [SerializeField] private Transform elevatorWaitingSpot, roofPosition;
    [SerializeField] private TextMeshProUGUI lblCurrentAvailableCash;
    [SerializeField] private Image[] imgUpgradeArrows;
    [Header("Waiting Time")]
    [SerializeField] private GameObject underConstructionAnimation;
    [SerializeField] private TextMeshProUGUI lbl_waitingTime, lbl_diamondsForQuickConstruction;

    /// <summary>
    /// Cash produced here but not yet collected; it is a double, so very large values keep only
    /// their leading digits of precision.
    /// </summary>
    [SerializeField] private double m_currentCash=0;
    [Header("Manager")]
    [Tooltip("Animation and boost button")]
    [SerializeField] private GameObject[] managerGameObjects;
    [SerializeField] private GameObject managerAura, managerOutline, managerShadow;
    [SerializeField] private TextMeshProUGUI lbl_AbilityTimer;
    [SerializeField] private ManagerAnimationController managerAnimController, managerAnimController_new;
    [SerializeField] private Button btnManagerBoost;

    private Animator m_managerOutlineAnimator;
    private Manager m_assignedManager;
    private UI_SFX_Manager uiSfxManager;

    private double diamondsForConstruction;
    /// <summary>
    /// Once the floor's level reaches this value, the upgrade arrows stay hidden whatever the
    /// player's money.
    /// </summary>
    private int MAX_LEVEL = 1000;
    /// <summary>
    /// Factor applied to each production cycle; it is 1 except while a production-value ability is
    /// running, see setProductionBonusValue.
    /// </summary>
    private float productionMultiplier=1;
    private string triggerShow = "Show", triggerHide = "Hide";
    
    public bool HAS_MANAGER_ASSIGNED { get; set; }

    private Color transparent;
    // Start is called before the first frame update
    void Start()
    {
        transparent = new Color(0, 0, 0, 0);
        m_managerOutlineAnimator = managerOutline.GetComponent<Animator>();
        // The label starts at zero and the three arrows start hidden; the coroutine fills in real
        // values from its first pass, and only once the floor is unlocked.
        lblCurrentAvailableCash.SetText(BigNumberFormatter.shortNotation(0));
        imgUpgradeArrows[0].enabled = false;
        imgUpgradeArrows[1].enabled = false;
        imgUpgradeArrows[2].enabled = false;
        // Runs once, to show the avatar of a manager already saved for this floor; later changes
        // go through assignManager and unassignManager.
        checkManagers();
        StartCoroutine(updateUpgradeArrows());
        
    }

    private IEnumerator updateUpgradeArrows()
    {
        // Loops for as long as the component is enabled; a locked floor (level 0) skips every
        // refresh, so its labels keep their start values.
        while (true)
        {
            if (CloudVariables.UnlockedFloorsLevels[ID-1] > 0)
            {
                HAS_MANAGER_ASSIGNED = CloudVariables.FloorAsignedManagers[ID - 1] > 0 ;
                // The hire outline appears only on a floor with no manager, and only after floor 1
                // has reached level 5.
                managerOutline.SetActive(!HAS_MANAGER_ASSIGNED && CloudVariables.UnlockedFloorsLevels[0]>=5);
                if(CloudVariables.UnlockedFloorsLevels[1] > 0 && managerOutline.activeSelf)
                {
                    // Both triggers are cleared before one is set, so a trigger still pending from
                    // an earlier frame cannot fire after the state has changed.
                    m_managerOutlineAnimator.ResetTrigger(triggerShow);
                    m_managerOutlineAnimator.ResetTrigger(triggerHide);
                    if (HAS_MANAGER_ASSIGNED)
                    {
                        m_managerOutlineAnimator.SetTrigger(triggerHide);
                    }
                    else
                    {
                        m_managerOutlineAnimator.SetTrigger(triggerShow);
                    }
                }
                lblCurrentAvailableCash.SetText(BigNumberFormatter.shortNotation(m_currentCash));
                setProductionBonusValue();

                managerAura.SetActive(CloudVariables.FloorAbilitiesRemainingTime[ID - 1] > 0);
                if (m_assignedManager != null)
                {
                    // The boost button works only when no ability is running on this floor and the
                    // manager's cooldown is over. The cooldown is read by manager id, not floor
                    // id.
                    btnManagerBoost.interactable = CloudVariables.FloorAbilitiesRemainingTime[ID - 1] == 0 &&
                            CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id-1] == 0;

                    managerShadow.SetActive(CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id - 1] > 0);
                }
                else
                {
                    managerShadow.SetActive(false);
                }
                
                setAbilityTimer();

                if (PlayerManager.Instance != null)
                {
                    // Costs for buying 1, 10 and 50 levels from the current level. Each arrow
                    // lights when TutorialSteps[7] is 1, money covers that cost and the level is
                    // below MAX_LEVEL; with money 500 and costs 100, 1,200 and 9,000, only the
                    // first arrow shows.
                    double upgrade1 = FloorManager.Instance.getTotalUpgradeCost(ID - 1, CloudVariables.UnlockedFloorsLevels[ID - 1], 1);
                    double upgrade10 = FloorManager.Instance.getTotalUpgradeCost(ID - 1, CloudVariables.UnlockedFloorsLevels[ID - 1], 10);
                    double upgrade50 = FloorManager.Instance.getTotalUpgradeCost(ID - 1, CloudVariables.UnlockedFloorsLevels[ID - 1], 50);
                    
                    imgUpgradeArrows[0].enabled = CloudVariables.TutorialSteps[7]==1 && PlayerManager.Instance.getPlayerMoney() >= upgrade1 && CloudVariables.UnlockedFloorsLevels[ID-1] < MAX_LEVEL;
                    imgUpgradeArrows[1].enabled = CloudVariables.TutorialSteps[7]==1 && PlayerManager.Instance.getPlayerMoney() >= upgrade10 && CloudVariables.UnlockedFloorsLevels[ID - 1] < MAX_LEVEL;
                    imgUpgradeArrows[2].enabled = CloudVariables.TutorialSteps[7]==1 && PlayerManager.Instance.getPlayerMoney() >= upgrade50 && CloudVariables.UnlockedFloorsLevels[ID - 1] < MAX_LEVEL;
                }
                
            }
            yield return Yielders.EndOfFrame;
        }
    }

    /// <summary>
    /// While a PRODUCTION_VALUE ability runs, the manager's multiplier applies; a multiplier of 2
    /// doubles the cash of each cycle. Any other ability type, an ability that is not running, or
    /// no manager leaves the multiplier at 1.
    /// </summary>
    private void setProductionBonusValue()
    {
        if (m_assignedManager != null)
        {
            if (CloudVariables.FloorAbilitiesRemainingTime[ID - 1] > 0 && m_assignedManager.ability_type==(int)Manager.FLOOR_ABILITY_TYPE.PRODUCTION_VALUE)
            {
                productionMultiplier = m_assignedManager.ability_multiplier;
            }
            else
            {
                productionMultiplier = 1;
            }
        }
        else
        {
            productionMultiplier = 1;
        }
        
    }

    /// <summary>
    /// The running ability's time takes priority. After it ends, the manager's cooldown is shown
    /// instead; with neither, or with no manager, the label is empty.
    /// </summary>
    private void setAbilityTimer()
    {
        if (m_assignedManager != null)
        {
            if (CloudVariables.FloorAbilitiesRemainingTime[ID - 1] == 0 &&
                CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id - 1] == 0)
            {
                lbl_AbilityTimer.SetText(string.Empty);
            }
            else if (CloudVariables.FloorAbilitiesRemainingTime[ID - 1] > 0)
            {
                lbl_AbilityTimer.SetText( BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.FloorAbilitiesRemainingTime[ID - 1]));
            }
            else if (CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id - 1] > 0)
            {
                lbl_AbilityTimer.SetText( BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id - 1]));
            }
        }
        else
        {
            lbl_AbilityTimer.SetText(string.Empty);
        }
        
    }

    private IEnumerator underConstructionTimer()
    {
        // Costs half the remaining minutes, rounded with Math.Round's default round-half-to-even
        // rule. 600 s gives 10 / 2 = 5 diamonds and 300 s gives 2.5, which rounds to 2; 30 s gives
        // 0.25, rounds to 0 and is raised to the minimum of 1. The cost is set once here and does
        // not fall as time passes.
        diamondsForConstruction = System.Math.Round((CloudVariables.CurrentConstructionTime / 60)/2);
        if (diamondsForConstruction < 1)
        {
            diamondsForConstruction = 1;
        }
        lbl_waitingTime.SetText(getTimeStringFromSeconds(CloudVariables.CurrentConstructionTime));
        lbl_diamondsForQuickConstruction.SetText(((int)diamondsForConstruction).ToString());

        // The loop only reads CurrentConstructionTime once a second and never lowers it; it ends
        // when the value reaches 0, for example when GUI_PayWithDiamonds sets it to 0.
        while (CloudVariables.CurrentConstructionTime > 0)
        {
            yield return Yielders.WaitForSeconds(1);
            lbl_waitingTime.SetText(getTimeStringFromSeconds(CloudVariables.CurrentConstructionTime));
        }
        CloudVariables.CurrentConstructionTime = 0;
        // Level 1 marks the floor as unlocked, which turns on its per-frame refresh, production
        // and manager popup.
        CloudVariables.UnlockedFloorsLevels[ID-1] = 1;
        underConstructionAnimation.SetActive(false);
        FloorManager.Instance.onConstructionFinished();
    }


    public int getId()
    {
        return ID;
    }

    public Vector3 getRoofPosition()
    {
        return roofPosition.position;
    }
    public Vector3 getElevatorWaitingSpot()
    {
        return elevatorWaitingSpot.position;
    }

    public void setAvailableCash(string numberString)
    {
        // Reads back the saved digit string, for example when loading the floor's stored cash.
        m_currentCash = BigNumberFormatter.getNumberFromString(numberString);
    }

    public double getAvailableCash()
    {
        return m_currentCash;
    }

    /// <summary>
    /// Returns at most what the floor holds and lowers the balance by that much. With 30 on hand,
    /// asking for 50 returns 30 and leaves 0; with 0 or less on hand, it returns 0. The new balance
    /// is saved either way.
    /// </summary>
    public double ExtractCash(double amount)
    {
        double result = 0;
        if (m_currentCash > 0)
        {
            if (m_currentCash >= amount)
            {
                result = amount;
            }
            else
            {
                result = m_currentCash;
            }
        }
        m_currentCash -= result;
        CloudVariables.AvailableCashOnFloors[ID - 1] = m_currentCash.ToString(System.Globalization.CultureInfo.InvariantCulture);
        return result;
    }

    /// <summary>
    /// The caller is expected to have set CloudVariables.CurrentConstructionTime already, since the
    /// timer reads it at once to price the diamond skip.
    /// </summary>
    public void startConstruction()
    {
        underConstructionAnimation.SetActive(true);
        StartCoroutine(underConstructionTimer());
    }


    /// <summary>
    /// Writes at most two units, from largest to smallest, each truncated to a whole number. For
    /// 90061 s it picks days (1.04) for "1d", then the remainder 3661 s gives 1.02 hours for "1h",
    /// and the limit stops it: "1d1h". 45 s gives "45s", and 0 gives an empty string.
    /// </summary>
    public static string getTimeStringFromSeconds(double seconds)
    {
        string timeLabel = string.Empty;
        int timeDepth = 0;
        double minInSeconds = 60;
        double hourInSeconds = minInSeconds * 60;
        double dayInSeconds = hourInSeconds * 24;
        double weekInSeconds = dayInSeconds * 7;
        double monthInSeconds = 2629743;
        double yearInSeconds = 31556926;
        var years = 0.0;
        var months = 0.0;
        var weeks = 0.0;
        var days = 0.0;
        var hours = 0.0;
        var minutes = 0.0;

        // Only the largest unit that fits is filled here; the smaller units stay 0 until the block
        // for the unit above computes them from its remainder.
        if (seconds >= yearInSeconds)
        {
            years = seconds / yearInSeconds;
        }
        else if (seconds >= monthInSeconds)
        {
            months = seconds / monthInSeconds;
        }
        else if (seconds >= weekInSeconds)
        {
            weeks = seconds / weekInSeconds;
        }
        else if (seconds >= dayInSeconds)
        {
            days = seconds / dayInSeconds;
        }
        else if (seconds >= hourInSeconds)
        {
            hours = seconds / hourInSeconds;
        }
        else if (seconds >= minInSeconds)
        {
            minutes = seconds / minInSeconds;
        }

        if (timeDepth < 2 && years > 0)
        {
            // Splitting the invariant-culture string on '.' keeps the whole part, so 1.04 becomes
            // "1".
            string[] splitTime = years.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeLabel = timeLabel + splitTime[0] + "y";
            timeDepth++;

            // The remainder after whole years feeds the next unit, written only when at least one
            // whole unit remains. Each following block does the same for its own unit.
            months = (seconds % yearInSeconds) / monthInSeconds;
        }

        // A unit is reached only through the one just above it, so a remainder below one month
        // stops the chain: one year and three days yields only "1y".
        if (timeDepth < 2 && months >= 1)
        {
            string[] splitTime = months.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeLabel = timeLabel + splitTime[0] + "M";
            timeDepth++;

            weeks = (seconds % monthInSeconds) / weekInSeconds;
        }

        if (timeDepth < 2 && weeks >= 1)
        {
            string[] splitTime = weeks.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeLabel = timeLabel + splitTime[0] + "w";
            timeDepth++;

            days = (seconds % weekInSeconds) / dayInSeconds;
        }


        if (timeDepth < 2 && days >= 1)
        {
            string[] splitTime = days.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeLabel = timeLabel + splitTime[0] + "d";
            timeDepth++;

            hours = (seconds % dayInSeconds) / hourInSeconds;
        }

        if (timeDepth < 2 && hours >= 1)
        {
            string[] splitTime = hours.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeLabel = timeLabel + splitTime[0] + "h";
            timeDepth++;

            minutes = (seconds % hourInSeconds) / minInSeconds;
        }

        if (timeDepth < 2 && minutes >= 1)
        {
            string[] splitTime = minutes.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');
            timeLabel = timeLabel + splitTime[0] + "m";
            timeDepth++;

            seconds = seconds % minInSeconds;
        }

        // Seconds are shown only when a second unit is still free and the value is already below a
        // minute, which holds for inputs under 60 s or after a minutes remainder.
        if (timeDepth < 2 && seconds > 0 && seconds < minInSeconds)
        {
            timeLabel = timeLabel + System.Math.Truncate(seconds) + "s";
        }

        return timeLabel;
    }

    public void GUI_PayWithDiamonds()
    {
        // The player must hold more diamonds than the cost; holding exactly the cost goes to the
        // refusal branch. Setting the time to 0 lets underConstructionTimer finish on its next
        // one-second check.
        if (PlayerManager.Instance.getPlayerDiamonds() > diamondsForConstruction && CloudVariables.CurrentConstructionTime > 0)
        {
            PlayerManager.Instance.removeDiamonds(diamondsForConstruction);
            CloudVariables.CurrentConstructionTime = 0;
            FirebaseNotificationsHandler.Instance.OnPlayerSkippedWithDiamonds();
        }
        else
        {
            if(uiSfxManager == null)
            {
                // Looked up once, on the first refusal, and reused after that.
                uiSfxManager = FindObjectOfType<UI_SFX_Manager>();
            }
            uiSfxManager.playNegativeSfx();
            GUI_Handler.Instance.ShowNotEnoughDiamonds();
        }
    }

    private void checkManagers()
    {
        if (CloudVariables.FloorAsignedManagers[ID - 1] > 0)
        {
            m_assignedManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, CloudVariables.FloorAsignedManagers[ID - 1]);
            // An avatar value of 1 uses the first animation controller; any other value uses the
            // second.
            if(m_assignedManager.avatar == 1)
            {
                managerAnimController.activateManager(m_assignedManager);
            }
            else
            {
                managerAnimController_new.activateManager(m_assignedManager);
            }
        }
        else
        {
            managerAnimController.deactivateManager();
        }
    }

    /// <summary>
    /// Unity calls this when a mouse press and release both land on this object's collider. The
    /// manager popup opens only for unlocked floors and while no other popup is showing.
    /// </summary>
    private void OnMouseUpAsButton()
    {
        if (CloudVariables.UnlockedFloorsLevels[ID-1]>0 && GUI_Handler.Instance.IS_SHOWING_POPUP == false)
        {
            ManagerPopupHandler.Instance.openFloorManagersPopup(ID);
        }
    }

    public void assignManager(Manager newManager)
    {
        // This must run before m_assignedManager is replaced: if an ability was running, the
        // outgoing manager's cooldown starts now, at ability_cooldown minutes × 60 seconds.
        if (CloudVariables.FloorAbilitiesRemainingTime[ID - 1] > 0)
        {
            CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id - 1] = m_assignedManager.ability_cooldown * 60;
        }
        CloudVariables.FloorAbilitiesRemainingTime[ID - 1] = 0;
        m_assignedManager = newManager;
        HAS_MANAGER_ASSIGNED = true;
    }

    public void unassignManager()
    {
        // Cuts any running ability short in the same way as assignManager, putting the outgoing
        // manager into cooldown before the floor is left without one.
        if (CloudVariables.FloorAbilitiesRemainingTime[ID - 1] > 0)
        {
            CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id - 1] = m_assignedManager.ability_cooldown * 60;
        }
        CloudVariables.FloorAbilitiesRemainingTime[ID - 1] = 0;
        m_assignedManager = null;
        HAS_MANAGER_ASSIGNED = false;
    }

    public void GUI_ActivateManagerAbility()
    {
        if (CloudVariables.FloorAbilitiesRemainingTime[ID - 1] == 0 &&
                CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id-1] == 0)
        {
            // Ability duration is stored in minutes and kept here in seconds, so 5 becomes 300.
            CloudVariables.FloorAbilitiesRemainingTime[ID - 1] = (m_assignedManager.ability_duration * 60);
            GUI_Handler.Instance.ShowMaxLevelReachedMessage(ManagerLoader.MANAGER_TYPE.FLOOR,m_assignedManager.ability_type,  m_assignedManager.ability_multiplier);
        }
    }

    /// <summary>
    /// Uses the same checks and duration as GUI_ActivateManagerAbility, but shows the
    /// all-managers-activated message instead of the per-ability one.
    /// </summary>
    public void ActivateManagerAbility()
    {
        if (CloudVariables.FloorAbilitiesRemainingTime[ID - 1] == 0 &&
                CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id - 1] == 0)
        {
            CloudVariables.FloorAbilitiesRemainingTime[ID - 1] = (m_assignedManager.ability_duration * 60);
            GUI_Handler.Instance.ShowAllManagersActivatedMessage();
        }

    }

    /// <summary>
    /// Starts the manager's cooldown, in seconds, once the ability time has run out; with no
    /// manager nothing is written.
    /// </summary>
    public void activityDurationEnded()
    {
        if (m_assignedManager!=null)
        {
            CloudVariables.FloorAbilitiesCooldownRemainingTime[m_assignedManager.id - 1] = m_assignedManager.ability_cooldown * 60;
        }
    }

    public int getManagerId()
    {
        // This getter and the two below read m_assignedManager directly, so they need a manager to
        // be assigned.
        return m_assignedManager.id;
    }

    public int getManagerAbilityType()
    {
        return m_assignedManager.ability_type;
    }

    public float getManagerAbilityMultiplier()
    {
        return m_assignedManager.ability_multiplier;
    }

    /// <summary>
    /// Adds one production cycle of cash: extraction × duration × productionMultiplier. For
    /// example, extraction 10 and a 6 s duration give 10 × 6 × 1 = 60; a speed boost runs the cycle
    /// faster and keeps this pay. Locked floors earn nothing.
    /// </summary>
    public void claimProductionValue()
    {
        // 6 s is the cycle length used when FloorManager has no instance.
        float duration = 6;
        if (CloudVariables.UnlockedFloorsLevels[ID -1] > 0 && FloorManager.Instance != null)
        {
            // The speed boost shortens the cycle through the belt's animation speed; the cash per
            // cycle stays that of the whole process duration.
            duration = (float)FloorManager.Instance.getProcessDurationForLevel(CloudVariables.UnlockedFloorsLevels[ID - 1]);
        }
        if (CloudVariables.UnlockedFloorsLevels[ID - 1] > 0)
        {
            
            m_currentCash +=
                FloorManager.Instance.getFloorExtractionForLevel(ID-1, CloudVariables.UnlockedFloorsLevels[ID - 1]) * duration * productionMultiplier;
            // Cash is saved as a string of full digits. setAvailableCash parses that form back
            // into a number.
            CloudVariables.AvailableCashOnFloors[ID - 1] = m_currentCash.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Only floor 1 reports finished cycles to the tutorial.
            if(ID==1)
            {
                TutorialManager.Instance.conveyorProductionCycleCompleted();
            }
        }

    }

    public int getWorkersQuantity()
    {
        // This and the two getters below look up values for the floor's current level, which is 0
        // while the floor is locked.
        return FloorManager.Instance.getWorkersForLevel(CloudVariables.UnlockedFloorsLevels[ID - 1]);
    }

    public int getWorkingSpeed()
    {
        return FloorManager.Instance.getVAssemblyLinevalueForLevel(CloudVariables.UnlockedFloorsLevels[ID - 1]);
    }

    public float getProcessDuration()
    {
        return (float)FloorManager.Instance.getProcessDurationForLevel(CloudVariables.UnlockedFloorsLevels[ID - 1]);
    }
}
