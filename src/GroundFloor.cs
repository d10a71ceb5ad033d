/*
 * Runs one upgradeable base level: it keeps the current level, loaded from CloudVariables and
 * written back there, prices upgrades, works out worker stats for each level and fills the upgrade
 * popup. Start restores the level, the manager and the milestone state, then starts a coroutine
 * that runs every frame and refreshes affordability, the cost label, the manager visuals and the
 * ability timer. The selected upgrade tab sets POTENTIAL_UPGRADES, which both the preview
 * (setGUIValuesForLevel) and the purchase (GUI_UpgradeBasement) read. A purchase charges the
 * summed cost, raises the level, awards diamonds for milestones crossed and reconfigures the
 * lift-truck workers. Manager ability timers live in CloudVariables, with cooldown slots indexed
 * by manager id minus 1, and an active UPGRADE_COST ability scales the price of every level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Purchasing;
using Firebase.Analytics;
using Stores;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GroundFloor : MonoBehaviour
{
    [SerializeField]
    private Image imgCurrentProgress;
    [SerializeField]
    private Image imgPotentialProgress;
    [SerializeField]
    private TextMeshProUGUI lblPopupTitle;
    [SerializeField]
    private TextMeshProUGUI lblCashBonus;
    [SerializeField]
    private TextMeshProUGUI lblCashBonusTip;
    [SerializeField]
    private TextMeshProUGUI lblTotalTransport;
    [SerializeField]
    private TextMeshProUGUI lblTotalTransportBonus;
    [SerializeField]
    private TextMeshProUGUI lblTransporters;
    [SerializeField]
    private TextMeshProUGUI lblTransportersBonus;
    [SerializeField]
    private TextMeshProUGUI lblLoadPerTransporter;
    [SerializeField]
    private TextMeshProUGUI lblLoadPerTransporterBonus;
    [SerializeField]
    private TextMeshProUGUI lblLoadSpeed;
    [SerializeField]
    private TextMeshProUGUI lblLoadSpeedBonus;
    [SerializeField]
    private TextMeshProUGUI lblWalkSpeed;
    [SerializeField]
    private TextMeshProUGUI lblWalkSpeedBonus;
    [SerializeField]
    private TextMeshProUGUI lblUpgradeCost;
    [SerializeField]
    private TextMeshProUGUI lblUpgradeTimes;
    [SerializeField]
    private Button btnManagerBoost;
    /// <summary>
    /// Tab highlight images for the four upgrade amounts, indexed like m_lastUpgradesButton: 0 is
    /// x1, 1 is x10, 2 is x50 and 3 is the most the player can afford.
    /// </summary>
    [SerializeField]
    private Image[] btnUpgrades;
    /// <summary>
    /// Arrows for the x1, x10 and x50 amounts, in that order; the coroutine enables each one only
    /// while the player's money covers that amount.
    /// </summary>
    [SerializeField]
    private Image[] imgUpgradeArrows;
    [SerializeField]
    private Button btnUpgradeButton;
    [SerializeField]
    private Image imgUpgradeButtonCoin;
    [SerializeField]
    private Image imgBasementLevel;
    /// <summary>
    /// Badge sprites chosen by level tier: index 0 up to level 50, 1 from 51, 2 from 201 and 3 from
    /// 401.
    /// </summary>
    [SerializeField]
    private Sprite[] sprLevelButtons;
    [SerializeField]
    private TextMeshProUGUI lblBasementLevel;
    /// <summary>
    /// Workers are enabled from the front of this array, so it needs at least four entries, the
    /// most that getTransportersForLevel returns.
    /// </summary>
    [SerializeField]
    private LiftTruckWorker[] m_liftTruckWorkers;
    [SerializeField]
    private GameObject[] managerGameObjects;
    [SerializeField]
    private GameObject managerAura;
    [SerializeField]
    private GameObject managerOutline;
    [SerializeField]
    private GameObject managerShadow;
    [SerializeField]
    private BoxCollider2D boxCollider;
    [SerializeField]
    private UI_SFX_Manager uiSfxManager;
    /// <summary>
    /// checkManagers activates this controller for managers whose avatar is 1 and
    /// managerAnimController_new for any other avatar; deactivation goes through this one only.
    /// </summary>
    [SerializeField]
    private ManagerAnimationController managerAnimController;
    [SerializeField]
    private ManagerAnimationController managerAnimController_new;
    [SerializeField]
    TextMeshProUGUI lbl_AbilityTimer;

    private int m_currentLevel = 1;
    /// <summary>
    /// Upgrade amounts are clamped so m_currentLevel does not pass this cap; at the cap, cost
    /// labels show "---" and purchases are refused.
    /// </summary>
    private int MAX_LEVEL = 1000;
    /// <summary>
    /// Amount passed to PlayerManager.addDiamonds for each milestone crossed;
    /// checkForDiamondMilestones multiplies it by the number of milestones reached in one purchase.
    /// </summary>
    private int m_cashBonus = 15;
    /// <summary>
    /// Ascending milestone levels; the progress bar spans from the last reached milestone to the
    /// next one, and getDiamondMilestones stops advancing at the last entry.
    /// </summary>
    private int[] cashBonusMilestones = { 10, 40, 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000 };
    /// <summary>
    /// Next milestone not yet rewarded, with m_lastMilestone holding the one before it; they start
    /// at 10 and 0, and getDiamondMilestones rebuilds them from the level.
    /// </summary>
    private int m_currentMilestone = 10;
    /// <summary>
    /// Selected upgrade tab: 0 for x1, 1 for x10, 2 for x50, 3 for the maximum affordable; defaults
    /// to 0.
    /// </summary>
    private int m_lastUpgradesButton;
    /// <summary>
    /// Record the level and increment last passed into, or derived by, setGUIValuesForLevel.
    /// </summary>
    private int lastQueriedLevel = 1;
    private int lastQueriedIncrement = 1;
    private int m_lastMilestone;
    private Manager m_assignedManager;

    private Color transparent;
    /// <summary>
    /// Tint for the upgrade button while the selected amount is unaffordable or the cap is reached;
    /// white is used otherwise.
    /// </summary>
    private Color disabledColor;

    /// <summary>
    /// Format strings filled with the current level and the next milestone level.
    /// </summary>
    private string popupTitle = "Base Level {0}";
    private string cashBonusTip = "Next bonus at level {0}";

    // Start is called before the first frame update
    void Start()
    {
        transparent = new Color(0, 0, 0, 0);
        disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);

        // The saved level is loaded first because every later step in Start reads m_currentLevel.
        m_currentLevel = CloudVariables.BasementLevel;
        POTENTIAL_UPGRADES = 1;
        // Managers are resolved before the first GUI refresh because upgrade costs read
        // m_assignedManager, and milestones are rebuilt before it because the progress bar uses
        // m_lastMilestone.
        checkManagers();
        getDiamondMilestones();
        setGUIValuesForLevel(m_currentLevel, 1);

        // Workers start only once this tutorial flag is 1; until then they stay inactive until a
        // purchase calls activateWorkers.
        if (CloudVariables.TutorialSteps[4] == 1)
        {
            activateWorkers();
        }

        // Runs for the lifetime of this component, refreshing the indicators once per frame.
        StartCoroutine(updateUpgradeArrows());

        // Achievements are sent again on each start, so tiers the saved level has already reached
        // are unlocked from it.
        checkForAchievements();
    }

    private void Awake()
    {
        // Static access point used by other scripts; if several instances exist, the last one to
        // run Awake replaces the others.
        Instance = this;
    }

    public static GroundFloor Instance { get; private set; }

    /// <summary>
    /// Number of levels the next purchase buys; set by the upgrade tabs, clamped so the level does
    /// not pass MAX_LEVEL, and read by both the cost preview and GUI_UpgradeBasement.
    /// </summary>
    public int POTENTIAL_UPGRADES { get; set; }

    /// <summary>
    /// Mirrors whether CloudVariables holds a manager id above 0; checkManagers and the coroutine
    /// recompute it from there, and assignManager sets it to true directly.
    /// </summary>
    public bool HAS_MANAGER_ASSIGNED { get; set; }

    /// <summary>
    /// Clicks arrive only while boxCollider is enabled, which the coroutine allows once the first
    /// unlocked floor level reaches 5.
    /// </summary>
    private void OnMouseUpAsButton()
    {
        if (!GUI_Handler.Instance.IS_SHOWING_POPUP)
        {
            ManagerPopupHandler.Instance.openGroundFloorManagersPopup();
        }
    }

    /// <summary>
    /// Polls shared state once per frame instead of reacting to events, so changes to money,
    /// ability timers or the assigned manager made elsewhere show up within a frame.
    /// </summary>
    private IEnumerator updateUpgradeArrows()
    {
        while (true)
        {
            HAS_MANAGER_ASSIGNED = CloudVariables.BasementAsignedManager > 0;

            // The aura marks a running ability and turns off as soon as the remaining time reaches
            // 0.
            if (CloudVariables.BasementAbilityRemainingTime > 0)
            {
                managerAura.SetActive(true);
            }
            else
            {
                managerAura.SetActive(false);
            }

            // The hiring outline appears only while no manager is assigned and the first floor has
            // reached level 5.
            if (!HAS_MANAGER_ASSIGNED && CloudVariables.UnlockedFloorsLevels[0] >= 5)
            {
                managerOutline.SetActive(true);
            }
            else
            {
                managerOutline.SetActive(false);
            }

            if (m_assignedManager != null)
            {
                // Boost is usable only when no ability is running and this manager's cooldown
                // slot, indexed by id minus 1, is empty; during cooldown the shadow covers the
                // manager.
                btnManagerBoost.interactable =
                    CloudVariables.BasementAbilityRemainingTime == 0 
                    && CloudVariables.BasementAbilityCooldownRemainingTime[m_assignedManager.id-1] == 0;
                if(CloudVariables.BasementAbilityCooldownRemainingTime[m_assignedManager.id - 1] > 0)
                {
                    managerShadow.SetActive(true);
                }
                else
                {
                    managerShadow.SetActive(false);
                }
            }
            else
            {
                managerShadow.SetActive(false);
            }

            setAbilityTimer();

            // The collider that gates clicks uses the same level-5 condition as the outline, so
            // the manager popup cannot open before then.
            if (CloudVariables.UnlockedFloorsLevels[0] >= 5)
            {
                boxCollider.enabled = true;
            }
            else
            {
                boxCollider.enabled = false;
            }
            // The cost is recomputed every frame because an active UPGRADE_COST ability changes
            // the price of each level.
            if (m_currentLevel < MAX_LEVEL)
            {
                lblUpgradeCost.SetText(BigNumberFormatter.shortNotation(getTotalUpgradeCost(m_currentLevel, POTENTIAL_UPGRADES)));
            }
            else
            {
                lblUpgradeCost.SetText("---");
            }

            if (PlayerManager.Instance != null)
            {
                // The button tint compares live money with the summed cost of the selected amount;
                // at MAX_LEVEL the button is greyed regardless of money.
                if (PlayerManager.Instance.getPlayerMoney() >= getTotalUpgradeCost(m_currentLevel, POTENTIAL_UPGRADES)
                && m_currentLevel < MAX_LEVEL)
                {
                    btnUpgradeButton.image.color = Color.white;
                }
                else
                {
                    btnUpgradeButton.image.color = disabledColor;
                    
                }



                // The three fixed amounts are priced separately, so each arrow shows its own
                // affordability whichever tab is selected.
                double upgrade1 = getTotalUpgradeCost(m_currentLevel,  1);
                double upgrade10 = getTotalUpgradeCost(m_currentLevel, 10);
                double upgrade50 = getTotalUpgradeCost(m_currentLevel, 50);

                imgUpgradeArrows[0].enabled = PlayerManager.Instance.getPlayerMoney() >= upgrade1 && m_currentLevel < MAX_LEVEL;

                imgUpgradeArrows[1].enabled = PlayerManager.Instance.getPlayerMoney() >= upgrade10 && m_currentLevel < MAX_LEVEL;

                imgUpgradeArrows[2].enabled = PlayerManager.Instance.getPlayerMoney() >= upgrade50 && m_currentLevel < MAX_LEVEL;

                // In max mode the affordable amount shifts as money changes, so it is recomputed
                // and the preview refreshed every frame; the other tabs keep a fixed amount.
                if (m_lastUpgradesButton == 3)
                {
                    POTENTIAL_UPGRADES = getMaxPossibleUpgradeLevel() - m_currentLevel;

                    if (m_currentLevel + POTENTIAL_UPGRADES > MAX_LEVEL)
                    {
                        POTENTIAL_UPGRADES = MAX_LEVEL - m_currentLevel;
                    }

                    setGUIValuesForLevel(m_currentLevel, POTENTIAL_UPGRADES);
                }
            }

            yield return Yielders.EndOfFrame;
        }
    }
    /// <summary>
    /// Shows the running ability's remaining seconds first, otherwise this manager's remaining
    /// cooldown, and stays blank when neither runs or no manager is assigned.
    /// </summary>
    private void setAbilityTimer()
    {
        if (m_assignedManager != null)
        {
            //Reset.
            if (CloudVariables.BasementAbilityRemainingTime == 0 &&
                CloudVariables.BasementAbilityCooldownRemainingTime[m_assignedManager.id - 1] == 0)
            {
                lbl_AbilityTimer.SetText(string.Empty);
            }
            //Activity Time left.
            else if (CloudVariables.BasementAbilityRemainingTime > 0)
            {
                lbl_AbilityTimer.SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.BasementAbilityRemainingTime));
            }
            //Cooldown time left.
            else if (CloudVariables.BasementAbilityCooldownRemainingTime[m_assignedManager.id - 1] > 0)
            {
                lbl_AbilityTimer.SetText(
                    BigNumberFormatter.getTimeStringFromSeconds(
                        CloudVariables.BasementAbilityCooldownRemainingTime[m_assignedManager.id - 1]));
            }
        }
        else
        {
            lbl_AbilityTimer.SetText(string.Empty);
        }
    }


    /// <summary>
    /// Previews buying increment levels starting from level. Passing level 0 (the default) derives
    /// the increment from the selected tab and clamps it to MAX_LEVEL. Each stat row shows the
    /// value at m_currentLevel and the gain at level plus increment, while the badge, title, bonus
    /// and progress fill always use m_currentLevel.
    /// </summary>
    public void setGUIValuesForLevel(int level = 0, int increment = 0)
    {
        
        double currentValue;
        double nextValue;
        double increase;

        string positiveBaseString = "+{0}";
        string coinsPerSecondString = "{0}/s";
        string upgradesString = "Upgrades x{0}";
        string lvlString = "LVL\n{0}";

        
        if (level == 0)
        {
            level = m_currentLevel;
            switch (m_lastUpgradesButton)
            {
                case 0:
                    increment = 1;
                    break;
                case 1:
                    increment = 10;
                    break;
                case 2:
                    increment = 50;
                    break;
                case 3:
                    // For example, at level 1 with 30 money getMaxPossibleUpgradeLevel returns 3,
                    // which gives an increment of 2.
                    increment = getMaxPossibleUpgradeLevel() - m_currentLevel;
                    break;
            }

            if (m_currentLevel + increment > MAX_LEVEL)
            {
                increment = MAX_LEVEL - m_currentLevel;
            }
        }

        lastQueriedLevel = level;
        lastQueriedIncrement = increment;

        // Badge tiers follow the current level, not the previewed one.
        if(m_currentLevel >= 401)
        {
            imgBasementLevel.sprite = sprLevelButtons[3];
        }
        else if(m_currentLevel >= 201)
        {
            imgBasementLevel.sprite = sprLevelButtons[2];
        }
        else if(m_currentLevel >= 51)
        {
            imgBasementLevel.sprite = sprLevelButtons[1];
        }
        else
        {
            imgBasementLevel.sprite = sprLevelButtons[0];
        }

        lblBasementLevel.SetText(string.Format(lvlString, m_currentLevel));

        // The fill runs from the level after m_lastMilestone up to nextMilestone. At level 45 the
        // last milestone is 40 and the next is 100, so the denominator is 59 and the current fill
        // is (45-40-1)/59 = 4/59; at level 1 it is (1-0-1)/9 = 0.
        int nextMilestone = getNextLevelForCashBonus();
        int denominator = nextMilestone - m_lastMilestone - 1;

        float currentPercentage = (float)(m_currentLevel - m_lastMilestone - 1) / (float)denominator;
        // The potential fill adds the previewed increment and can go above 1 when the preview
        // passes the next milestone.
        float potentialPercentage = (float)(level + increment - m_lastMilestone - 1) / (float)denominator;

        imgCurrentProgress.fillAmount = currentPercentage;
        imgPotentialProgress.fillAmount = potentialPercentage;

        lblPopupTitle.SetText(string.Format(popupTitle, m_currentLevel));
        lblCashBonus.SetText(string.Format(positiveBaseString, m_cashBonus.ToString()));

        lblCashBonusTip.SetText(string.Format(cashBonusTip, nextMilestone));

        //Total Coins Per Transport.
        currentValue = getOverallTransportPerSecondForLevel(m_currentLevel);
        // With level equal to m_currentLevel, each bonus label below shows exactly what the
        // purchase adds.
        nextValue = getOverallTransportPerSecondForLevel(level + increment);
        increase = nextValue - currentValue;
        lblTotalTransport.SetText(string.Format(coinsPerSecondString, BigNumberFormatter.shortNotation(currentValue)));
        lblTotalTransportBonus.SetText(string.Format(positiveBaseString, BigNumberFormatter.shortNotation(increase)));

        //Transporters
        currentValue = getTransportersForLevel(m_currentLevel);
        nextValue = getTransportersForLevel(level + increment);
        increase = nextValue - currentValue;
        lblTransporters.SetText(currentValue.ToString());
        // Transporter counts are whole numbers, so the difference is formatted raw rather than
        // through shortNotation.
        lblTransportersBonus.SetText(string.Format(positiveBaseString, increase));

        //Load Per Transporter
        currentValue = getMaxLoadPerTransporterForLevel(m_currentLevel);
        nextValue = getMaxLoadPerTransporterForLevel(level + increment);
        increase = nextValue - currentValue;
        lblLoadPerTransporter.SetText(BigNumberFormatter.shortNotation(currentValue));
        lblLoadPerTransporterBonus.SetText(string.Format(positiveBaseString, BigNumberFormatter.shortNotation(increase)));

        //Load Speed
        currentValue = getMaxLoadingSpeedPerSecondForLevel(m_currentLevel);
        nextValue = getMaxLoadingSpeedPerSecondForLevel(level + increment);
        increase = nextValue - currentValue;
        lblLoadSpeed.SetText(string.Format(coinsPerSecondString, BigNumberFormatter.shortNotation(currentValue)));
        lblLoadSpeedBonus.SetText(string.Format(positiveBaseString, BigNumberFormatter.shortNotation(increase)));

        //Walk Speed
        currentValue = getTransportersWalkingSpeedForLevel(m_currentLevel);
        nextValue = getTransportersWalkingSpeedForLevel(level + increment);
        increase = nextValue - currentValue;
        lblWalkSpeed.SetText(currentValue.ToString());
        lblWalkSpeedBonus.SetText(string.Format(positiveBaseString, BigNumberFormatter.shortNotation(increase)));

        lblUpgradeTimes.SetText(string.Format(upgradesString, increment));

        if(m_currentLevel < MAX_LEVEL)
        {
            // This is the price of the increment levels above level, which matches what
            // GUI_UpgradeBasement charges when level is m_currentLevel.
            lblUpgradeCost.SetText(BigNumberFormatter.shortNotation(getTotalUpgradeCost(level,increment)));
        }
        else
        {
            lblUpgradeCost.SetText("---");
        }
    }


    /// <summary>
    /// Enables the first N workers for the current level, gives each the level's load, loading
    /// speed and walking speed, then calls initialize; workers beyond N are left as they are.
    /// </summary>
    public void activateWorkers()
    {
        int workers = getTransportersForLevel(m_currentLevel);

        for(int i = 0; i < workers; i++)
        {
            if(!m_liftTruckWorkers[i].gameObject.activeInHierarchy)
            {
                m_liftTruckWorkers[i].gameObject.SetActive(true);
            }
            // Stats come from m_currentLevel, so every active worker receives the same values.
            m_liftTruckWorkers[i].MaxLoad = getMaxLoadPerTransporterForLevel(m_currentLevel);
            m_liftTruckWorkers[i].LoadingSpeed = getMaxLoadingSpeedPerSecondForLevel(m_currentLevel);
            m_liftTruckWorkers[i].WalkingSpeed = getTransportersWalkingSpeedForLevel(m_currentLevel);
            m_liftTruckWorkers[i].initialize();
        }
    }

    /// <summary>
    /// One transporter below level 20, two from 20, three from 100 and four from 400.
    /// </summary>
    private int getTransportersForLevel(int queriedLevel)
    {
        int transporters = 1;

        if (queriedLevel >= 400)
        {
            transporters = 4;
        }
        else if(queriedLevel >= 100)
        {
            transporters = 3;
        }
        else if (queriedLevel >= 20)
        {
            transporters = 2;
        }

        return transporters;
    }
    /// <summary>
    /// Sums the per-level prices of levels currentLevel+1 through currentLevel+upgrades. From level
    /// 1, two upgrades cost 12 + 14.4 = 26.4; zero upgrades cost 0.
    /// </summary>
    private double getTotalUpgradeCost(int currentLevel, int upgrades)
    {
        double cost = 0;

        for (int i = 0; i < upgrades; i++)
        {
            cost += getUpgradeCostForLevel(currentLevel + i + 1);
        }

        return cost;

    }

    /// <summary>
    /// Cost = Initial*(Multiplier^Exponent)
    /// </summary>
    /// <param name="queriedLevel"></param>
    /// <returns></returns>
    private double getUpgradeCostForLevel(int queriedLevel)
    {
        // Three geometric segments joined end to end: 10 for level 1, 10*1.2^(L-1) for levels 2-20
        // (level 2 costs 12), 10*1.2^19*1.1^(L-20) for 21-100, and the level-100 price times
        // 1.3^(L-100) after that.
        double cost = 10;
        double initialMult = 1.2f;

        if (queriedLevel >= 101)
        {
            double baseValue = System.Math.Pow(initialMult, 19);
            baseValue *= 10f;
            float multiplier = 1.1f;

            // prevCost equals the level-100 price, so level 101 costs that amount times 1.3.
            double prevCost = baseValue * System.Math.Pow(multiplier ,80);

            multiplier = 1.3f;

            cost = prevCost * System.Math.Pow(multiplier, queriedLevel - 100);
        }
        else if(queriedLevel >= 21)
        {
            double baseValue = System.Math.Pow(initialMult, 19);
            baseValue *= 10f;
            double multiplier = 1.1f;

            cost = baseValue * System.Math.Pow(multiplier, (queriedLevel - 20));
        }
        else if (queriedLevel >= 2)
        {
            cost = System.Math.Pow(initialMult, (queriedLevel - 1));
            cost *= 10f;
        }

        // A manager changes the cost only while its ability runs and only for the UPGRADE_COST
        // type, by multiplying it by ability_multiplier.
        if (m_assignedManager != null)
        {
            if (CloudVariables.BasementAbilityRemainingTime > 0)
            {
                if (getManagerAbilityType() == (int)Manager.GROUND_ABILITY_TYPE.UPGRADE_COST)
                {
                    cost *= m_assignedManager.ability_multiplier;
                }
            }
        }

        return cost;
    }

    /// <summary>
    /// Walking speed is 2 below level 400 and 3 from 400.
    /// </summary>
    private float getTransportersWalkingSpeedForLevel(int queriedLevel)
    {
        float speed = 2f;

        if (queriedLevel >= 400)
        {
            speed = 3f;
        }

        return speed;
    }

    private double getMaxLoadPerTransporterForLevel(int queriedLevel)
    {
        // 13 at level 1; 10*1.3^L for levels 2-20 (level 2 gives 16.9); from 21 the level-20 value
        // 10*1.3^20 grows by a factor of 1.1 per level.
        double load = 13f;
        float multiplier = 1.3f;

        if (queriedLevel >= 21)
        {
            double baseValue = System.Math.Pow(multiplier, 20);
            baseValue *= 10f;
            multiplier = 1.1f;

            load = baseValue * System.Math.Pow(multiplier, queriedLevel - 20);
        }
        else if(queriedLevel >= 2)
        {
            load = System.Math.Pow(multiplier, (queriedLevel));
            load *= 10f;
        }

        return load;
    }

    private double getMaxLoadingSpeedPerSecondForLevel(int queriedLevel)
    {
        // 3.25 at level 1 and 4.225 at level 2; 4.225*1.3^(L-2) for 3-20; from 21 the level-20
        // value grows by 1.1 per level up to 99, and from 100 the level-99 value grows by 1.22 per
        // level.
        double speed = 3.25f;
        float multiplier = 1.3f;
        
        if(queriedLevel >= 100)
        {
            double baseValue = 4.225f * (System.Math.Pow(multiplier, 18));
            multiplier = 1.1f;
            
            // level99Value is the 21-99 formula evaluated at 99 (exponent 79 = 99 - 20), so the
            // curve has no jump at level 100.
            double level99Value = baseValue * System.Math.Pow(multiplier, 79);

            multiplier = 1.22f;
            speed = level99Value * System.Math.Pow(multiplier, queriedLevel - 99);
        }
        else if(queriedLevel >= 21)
        {
            double baseValue = 4.225f * (System.Math.Pow(multiplier, 18));
            multiplier = 1.1f;

            speed = baseValue * System.Math.Pow(multiplier , queriedLevel - 20);
        }
        else if(queriedLevel >= 3)
        {
            speed = 4.225 * System.Math.Pow(multiplier, queriedLevel - 2);
        }
        else if(queriedLevel == 2)
        {
            speed = 4.225f;
        }

        return speed;
    }

    /// <summary>
    /// Throughput estimate: the total load of all transporters divided by a round-trip time of
    /// 2*4/walking speed plus a fixed 4. At level 1 this is 1*13 / (8/2 + 4) = 1.625 per second.
    /// </summary>
    public double getOverallTransportPerSecondForLevel(int queriedLevel)
    {
        double averagePerSecond;

        int transporters = getTransportersForLevel(queriedLevel);

        double maxLoad = getMaxLoadPerTransporterForLevel(queriedLevel);

        double loadSpeed = getMaxLoadingSpeedPerSecondForLevel(queriedLevel);

        int maxFloor = 4;

        float walkingSpeedPerFloor = getTransportersWalkingSpeedForLevel(queriedLevel);

        averagePerSecond = (transporters * maxLoad) / ((2 * maxFloor / walkingSpeedPerFloor) + 4);

        return averagePerSecond;
    }

    /// <summary>
    /// Next nextLevel for cash bonus.
    /// </summary>
    /// <returns></returns>
    private int getNextLevelForCashBonus()
    {
        // Returns the first milestone above the current level, or MAX_LEVEL when all have been
        // reached; at level 40 the answer is 100, and at 1000 it is 1000.
        int nextLevel = MAX_LEVEL;
        int count = 0;
        bool nextMilestoneFound = false;

        while (!nextMilestoneFound && count < cashBonusMilestones.Length)
        {
            if(m_currentLevel >= cashBonusMilestones[count])
            {
                ++count;
            }
            else
            {
                nextLevel = cashBonusMilestones[count];
                nextMilestoneFound = true;
            }
        }

        return nextLevel;
    }


    /// <summary>
    /// Called by the tab buttons: highlights only the chosen tab, sets POTENTIAL_UPGRADES for it,
    /// clamps to MAX_LEVEL and refreshes the preview. At level 980 the x50 tab becomes 20.
    /// </summary>
    public void GUI_ActivateUpgradeSliderButton(int index)
    {
        for(int i = 0; i < btnUpgrades.Length; i++)
        {
            btnUpgrades[i].color = transparent;
        }

        btnUpgrades[index].color = Color.white;

        switch (index)
        {
            case 0:
                POTENTIAL_UPGRADES = 1;
                m_lastUpgradesButton = 0;
                break;

            case 1:
                POTENTIAL_UPGRADES = 10;
                m_lastUpgradesButton = 1;
                break;
            case 2:
                POTENTIAL_UPGRADES = 50;
                m_lastUpgradesButton = 2;
                break;
            case 3:
                POTENTIAL_UPGRADES = getMaxPossibleUpgradeLevel() - m_currentLevel;
                m_lastUpgradesButton = 3;
                break;
        }

        if (m_currentLevel + POTENTIAL_UPGRADES > MAX_LEVEL)
        {
            POTENTIAL_UPGRADES = MAX_LEVEL - m_currentLevel;
        }

        setGUIValuesForLevel(m_currentLevel, POTENTIAL_UPGRADES);
    }

    
    /// <summary>
    /// Walks up level by level from m_currentLevel+1, subtracting each price while money is
    /// strictly greater than it, then steps back one. With level 1 and 30 money: 12 leaves 18, 14.4
    /// leaves 3.6, 17.28 stops it, result 3. If even the first level is unaffordable it returns
    /// m_currentLevel+1, so max mode still previews one upgrade.
    /// </summary>
    private int getMaxPossibleUpgradeLevel()
    {
        int maxPossibleLevel = 1;
        int currentLevel = m_currentLevel + 1;
        int potentialUpgrades = 1;

        double cost = getUpgradeCostForLevel(currentLevel);

        double money = PlayerManager.Instance.getPlayerMoney();

        if (money > cost)
        {
            while (money> cost)
            {
                currentLevel++;
                potentialUpgrades++;
                money -= cost;
                cost = getUpgradeCostForLevel(currentLevel);
            }
            currentLevel--;

        }

        maxPossibleLevel = currentLevel;

        if (maxPossibleLevel < 1)
        {
            maxPossibleLevel = 1;
        }

        return maxPossibleLevel;
    }


    /// <summary>
    /// Charges the summed price of POTENTIAL_UPGRADES levels. The level rises before milestones are
    /// checked so that crossed milestones are counted; afterwards the tab, achievements, workers
    /// and player totals are refreshed from the new level.
    /// </summary>
    public void GUI_UpgradeBasement()
    {
        if (m_currentLevel < MAX_LEVEL)
        {
            if (PlayerManager.Instance.getPlayerMoney() >= getTotalUpgradeCost(m_currentLevel, POTENTIAL_UPGRADES))
            {
                PlayerManager.Instance.removeCoins(getTotalUpgradeCost(m_currentLevel, POTENTIAL_UPGRADES));

                m_currentLevel += POTENTIAL_UPGRADES;

                FirebaseNotificationsHandler.Instance.OnPlayerUpgradedBasement(m_currentLevel);

                checkForDiamondMilestones();

                // The saved level is only ever raised, never lowered, by this method.
                if (m_currentLevel > CloudVariables.BasementLevel)
                {
                    CloudVariables.BasementLevel = m_currentLevel;
                }

                // Reselects the button the player chose, which recomputes POTENTIAL_UPGRADES at
                // the new level.
                GUI_ActivateUpgradeSliderButton(m_lastUpgradesButton);

                checkForAchievements();

                activateWorkers();

                PlayerManager.Instance.addUpgrade();
                PlayerManager.Instance.updateIdleCash();
            }
            else
            {
                uiSfxManager.playNegativeSfx();
                GUI_Handler.Instance.ShowNotEnoughCash();
            }
        }
        else
        {
            uiSfxManager.playNegativeSfx();
            GUI_Handler.Instance.GUI_ShowMaxLevelReachedMessage();
        }

    }

    /// <summary>
    /// Should check the current level against the diamond award milestones.
    /// </summary>
    private void checkForDiamondMilestones()
    {
        bool notify = false;
        int milestonesReached = 0;

        // Counts every milestone from m_currentMilestone up to the new level, so a multi-level
        // purchase pays for each one crossed: going from 5 to 45 with m_currentMilestone at 10
        // counts 10 and 40 and awards 2 × 15 = 30 diamonds.
        if(m_currentLevel >= m_currentMilestone)
        {
            notify = true;

            for(int i = 0; i < cashBonusMilestones.Length; i++)
            {
                if(cashBonusMilestones[i] >= m_currentMilestone
                    && m_currentLevel >= cashBonusMilestones[i])
                {
                    milestonesReached++;
                }
            }

            PlayerManager.Instance.addDiamonds(m_cashBonus * milestonesReached);
        }

        if (notify)
        {
            // The milestone pointers advance after the award so the same milestones are not
            // counted again.
            getDiamondMilestones();
            uiSfxManager.GUI_PlayUpgradeBonusSfx();
            GUI_Handler.Instance.ShowAffirmativeSignal();

        }

    }

    /// <summary>
    /// Rebuilds m_lastMilestone and m_currentMilestone from the level by stepping through each
    /// reached milestone, ending with the highest reached milestone and the one after it. At level
    /// 45 that gives 40 and 100; at 1000 the last entry stops the stepping, leaving 900 and 1000.
    /// </summary>
    private void getDiamondMilestones()
    {
        for(int i = 0; i < cashBonusMilestones.Length; i++)
        {
            if(m_currentLevel >= cashBonusMilestones[i])
            {
                if(m_currentMilestone != cashBonusMilestones[cashBonusMilestones.Length-1])
                {
                    m_lastMilestone = m_currentMilestone;
                    m_currentMilestone = cashBonusMilestones[i + 1];

                }
            }
        }
    }

    /// <summary>
    /// Loads the saved manager's data by id and shows it with the controller that matches its
    /// avatar; with no id above 0 it hides the first controller.
    /// </summary>
    private void checkManagers()
    {
        if(CloudVariables.BasementAsignedManager > 0)
        {
            m_assignedManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR ,
                CloudVariables.BasementAsignedManager);

            if (m_assignedManager.avatar == 1)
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
        
        HAS_MANAGER_ASSIGNED = CloudVariables.BasementAsignedManager > 0;
    }

    /// <summary>
    /// Before the swap, an ability still running for the old manager is ended and its cooldown
    /// starts as ability_cooldown * 60 seconds; the active time is then cleared so the new manager
    /// starts idle.
    /// </summary>
    public void assignManager(Manager newManager)
    {
        //Register cooldown for ability.
        if (CloudVariables.BasementAbilityRemainingTime > 0)
        {
            CloudVariables.BasementAbilityCooldownRemainingTime[m_assignedManager.id - 1] = m_assignedManager.ability_cooldown * 60;
        }
        CloudVariables.BasementAbilityRemainingTime = 0;

        m_assignedManager = newManager;
        HAS_MANAGER_ASSIGNED = true;

        TutorialManager.Instance.playerHiredAssignedManager();
    }

    /// <summary>
    /// Same cooldown handling as assignManager; HAS_MANAGER_ASSIGNED is left for the coroutine to
    /// recompute from CloudVariables.
    /// </summary>
    public void unassignManager()
    {
        //Register cooldown for ability.
        if (CloudVariables.BasementAbilityRemainingTime > 0)
        {
            CloudVariables.BasementAbilityCooldownRemainingTime[m_assignedManager.id - 1] = m_assignedManager.ability_cooldown * 60;
        }
        CloudVariables.BasementAbilityRemainingTime = 0;

        m_assignedManager = null;
    }

    /// <summary>
    /// Requires an assigned manager. Starts the ability only when neither it nor this manager's
    /// cooldown is running, sets the active time to ability_duration * 60 seconds and announces it
    /// through GUI_Handler.
    /// </summary>
    public void GUI_ActivateManagerAbility()
    {
        if (CloudVariables.BasementAbilityRemainingTime == 0 
            && CloudVariables.BasementAbilityCooldownRemainingTime[m_assignedManager.id - 1] == 0)
        {
            CloudVariables.BasementAbilityRemainingTime = m_assignedManager.ability_duration * 60;
            uiSfxManager.GUI_PlayManagerBoostActivation();
            GUI_Handler.Instance.ShowMaxLevelReachedMessage(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, m_assignedManager.ability_type,
                m_assignedManager.ability_multiplier);
        }
    }

    /// <summary>
    /// Starts the current manager's cooldown of ability_cooldown * 60 seconds; with no manager
    /// assigned nothing changes.
    /// </summary>
    public void activityDurationEnded()
    {
        //Register cooldown for ability.
        if (m_assignedManager != null)
        {
            CloudVariables.BasementAbilityCooldownRemainingTime[m_assignedManager.id - 1] =
                m_assignedManager.ability_cooldown * 60;
        }

    }

    /// <summary>
    /// These accessors require an assigned manager.
    /// </summary>
    public int getManagerId()
    {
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
    /// Tiers are cumulative: levels 100, 200, 400, 800 and 1000 unlock one to five IDs, and each
    /// tier sends all the lower ones again.
    /// </summary>
    private void checkForAchievements()
    {
        if (m_currentLevel >= 1000)
        {
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_1");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_2");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_3");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_4");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_5");
        }else if(m_currentLevel >= 800){
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_1");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_2");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_3");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_4");
        }else if(m_currentLevel >= 400){
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_1");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_2");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_3");
        } else if(m_currentLevel >= 200) {
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_1");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_2");
        } else if(m_currentLevel >= 100) {
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_1");
        }
    }
}
