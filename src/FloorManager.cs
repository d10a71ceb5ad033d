/*
 * Runs the stack of production floors in an idle game. It restores floors and their levels from
 * CloudVariables at start, prices and builds new floors, upgrades the selected floor, and computes
 * the production figures shown in the upgrade panel. Start calls readPlayerData once to activate
 * saved floors and register them with the elevator. addNewFloor charges the player and starts the
 * raiseRoof coroutine, which marks the new floor level 1 and hands off to checkForWaitingTimes;
 * that either starts a timed construction, finished later through onConstructionFinished, or adds
 * the floor to the elevator at once. The upgrade panel shares state through m_activeFloorIndex,
 * m_lastUpgradesButton and POTENTIAL_UPGRADES: setFloorPanelValues and
 * GUI_ActivateUpgradeSliderButton write them, and Update reads them every frame to refresh the
 * cost text and button tint.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TMPro;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class FloorManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke last; other scripts reach the manager through this
    /// property.
    /// </summary>
    public static FloorManager Instance { get; private set; }

    [SerializeField] private Elevator elevator;
    /// <summary>
    /// Index i of floorList matches index i of CloudVariables.UnlockedFloorsLevels,
    /// conveyorManagers, spineHandler, lblFloorLevels and imgFloorLevels; the code indexes all of
    /// them in parallel.
    /// </summary>
    [SerializeField] private GameObject[] floorList;
    [SerializeField] private ConveyorAnimationsManager[] conveyorManagers;
    [SerializeField] private Transform roofTransform;
    /// <summary>
    /// newFloorTemplates and constructionTemplates are picked by templateIndex (0 to 2) in
    /// addNewFloor, and raiseRoof hides them all again once the roof stops.
    /// </summary>
    [SerializeField] private GameObject[] newFloorTemplates;
    [SerializeField] private GameObject[] constructionTemplates;
    [SerializeField] private TextMeshProUGUI lblNewFloorPriceCoins;
    [SerializeField] private TextMeshProUGUI lblNewFloorPriceDiamonds;
    /// <summary>
    /// Enabled by Update only while the first floor is at level 5 or higher.
    /// </summary>
    [SerializeField] private BoxCollider2D boxCollider;

    [Header("Spine")]
    [SerializeField] private SpineHandler[] spineHandler;
    /// <summary>
    /// Animation names played through spineHandler; lean plays when the elevator arrives at a floor
    /// with cash, and return plays when it leaves.
    /// </summary>
    public string idleAnimationName;
    public string dropAnimationName;
    public string leanAnimationName;
    public string returnAnimationName;

    [Header("Floor Upgrade Panel")]
    [SerializeField] private Image imgCurrentProgress;
    [SerializeField] private Image imgPotentialProgress;
    [SerializeField] private TextMeshProUGUI lblPopupTitle;
    [SerializeField] private TextMeshProUGUI lblCashBonus;
    [SerializeField] private TextMeshProUGUI lblCashBonusTip;
    [SerializeField] private TextMeshProUGUI lblTotalExtraction;
    [SerializeField] private TextMeshProUGUI lblTotalExtractionBonus;
    [SerializeField] private TextMeshProUGUI lblWorkers;
    [SerializeField] private TextMeshProUGUI lblWorkersBonus;
    [SerializeField] private TextMeshProUGUI lblWorkingSpeed;
    [SerializeField] private TextMeshProUGUI lblWorkingSpeedBonus;
    [SerializeField] private TextMeshProUGUI lblWorkerCapacity;
    [SerializeField] private TextMeshProUGUI lblWorkerCapacityBonus;
    [SerializeField] private TextMeshProUGUI lblUpgradeCost;
    [SerializeField] private TextMeshProUGUI lblUpgradeTimes;
    /// <summary>
    /// The multiplier buttons x1, x10, x50 and max, at indices 0 to 3 to match
    /// m_lastUpgradesButton; the selected one is white and the rest are transparent.
    /// </summary>
    [SerializeField] private Image[] btnUpgrades;
    [SerializeField] private Image[] imgUpgradeArrows;
    [SerializeField] private Button btnUpgradeButton;
    [SerializeField] private Image[] imgFloorLevels;
    /// <summary>
    /// Four badge sprites chosen by level band: index 0 below 51, 1 for 51 to 200, 2 for 201 to
    /// 400, 3 from 401 up.
    /// </summary>
    [SerializeField] private Sprite[] sprLevelButtons;
    [SerializeField] private TextMeshProUGUI[] lblFloorLevels;
    [SerializeField] private UI_SFX_Manager uiSfxManager;


    /// <summary>
    /// Count of floors that are built or under construction. It indexes newFloorCosts,
    /// newFloorDiamondCosts and floorList for the next floor, so after raiseRoof increments it, the
    /// newest floor sits at m_currentAvailableFloors - 1.
    /// </summary>
    public int m_currentAvailableFloors = 1;
    private int templateIndex;

    private Vector3 m_currentRoofPosition;
    private Vector3 m_targetRoofPosition;

    /// <summary>
    /// Recomputed by calculateFloorPrices in Start and on every Update.
    /// </summary>
    public double nextFloorPrice;
    public int nextFloorPriceDiamonds;
    /// <summary>
    /// Floor whose upgrade panel is shown; the upgrade and production helpers without a floor
    /// parameter read it instead.
    /// </summary>
    private int m_activeFloorIndex;
    /// <summary>
    /// Milestone just below the active floor's level, 0 below level 10; setFloorPanelValues uses it
    /// as the lower bound of the progress bars.
    /// </summary>
    private int m_lastMilestone;
    private double m_lastQueriedUpgradeCost;

    /// <summary>
    /// Number of levels the next upgrade buys. The multiplier buttons set it, and it is capped so
    /// the current level plus this count never exceeds MAX_LEVEL.
    /// </summary>
    public int POTENTIAL_UPGRADES {  get; set; }

    /// <summary>
    /// Indexed by the number of existing floors, so with one floor built the second costs
    /// newFloorCosts[1] = 100 coins.
    /// </summary>
    private double[] newFloorCosts = {1,100,8e3,440e3,17.6e6,4.4e9, 88e10,44e12,2.2e15,1.65e17,33e19,66e22,7.92e25,4.356e27, 52.272e29 };
    /// <summary>
    /// Upper bound on the diamond price of each new floor; see getNewFloorDiamondPrice.
    /// </summary>
    private int[] newFloorDiamondCosts = { 200, 300, 500, 700, 1000, 1400, 2000, 2800, 4000, 5600, 7900, 11100, 15600, 21900, 30700 };

    private int MAX_LEVEL = 1000;
    private int m_cashBonus = 15;
    /// <summary>
    /// Levels at which an upgrade pays m_cashBonus diamonds; they are also the targets of the
    /// panel's progress bar.
    /// </summary>
    private int[] cashBonusMilestones =  {10, 40, 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000 };

    private int m_currentMilestone = 10;
    private int m_lastUpgradesButton;
    private int lastQueriedLevel = 1;
    private int lastQueriedIncrement = 1;

    /// <summary>
    /// Per-floor factors. The helpers below multiply entries 0..floorIndex together, so floor 2
    /// gets a production value multiple of 1 × 50 × 10 = 500.
    /// </summary>
    private double[] productionValueMultiples = { 1, 50, 10,10,10,350,10,10,10,10,10,10,10,10,10};
    private double[] productionAddMultiples =   { 1, 85, 40,25,15,350,18,15,22,25,1800,1500,60,15,800 };
    private double[] upgradeCostMultiples =     { 1, 100,50,100,80,1000,100,80,80,80,8000,200,200,80,80 };
    /// <summary>
    /// Construction wait per floor index. checkForWaitingTimes writes a non-zero entry into
    /// CurrentConstructionTime; a zero entry makes the floor usable as soon as the roof stops.
    /// </summary>
    private double[] floorWaitingTimes = { 0,    0,      0, 59*60 + 59,0 , 2 * 60*60 + 59*60 + 59, 0, 0, 3*60*60 + 59*60 + 59,0, 5*60*60 + 59*60 +59,0,11*60*60 + 59*60+59, 15*60*60 + 59*60 +59,23*60*60 + 59*60 +59};

    /// <summary>
    /// Filled with the 1-based floor number and the floor's current level.
    /// </summary>
    private string popupTitle = "Floor {0} Level {1}";
    private string cashBonusTip = "Next bonus at level {0}";

    private Color transparent;
    private Color disabledColor;

    /// <summary>
    /// Set only when an arrival plays the lean animation, so that leaving plays the return
    /// animation only after a lean.
    /// </summary>
    private bool m_isBoxLeaned = false;
    /// <summary>
    /// True while raiseRoof runs; exposed through isRoofMoving.
    /// </summary>
    private bool m_isRoofMoving = false;

    void Awake()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        // Money changes continuously, so each frame this redraws the pending upgrade cost,
        // recomputes the max-mode count, retints the upgrade button and reprices floors.
        int activeFloorLevel = CloudVariables.UnlockedFloorsLevels[m_activeFloorIndex];

        boxCollider.enabled = CloudVariables.UnlockedFloorsLevels[0] >= 5;

        if(activeFloorLevel < MAX_LEVEL)
        {
            lblUpgradeCost.SetText(BigNumberFormatter.shortNotation(getTotalUpgradeCost(activeFloorLevel, POTENTIAL_UPGRADES)));
        }
        else
        {
            lblUpgradeCost.SetText("---");
        }

        // In max mode the affordable count follows the cash. For example, at level 40 with cash
        // enough to reach level 45, POTENTIAL_UPGRADES becomes 5 and the panel is redrawn.
        if (m_lastUpgradesButton == 3)
        {
            POTENTIAL_UPGRADES = getMaxPossibleUpgradeLevel() - activeFloorLevel;
            if (activeFloorLevel + POTENTIAL_UPGRADES > MAX_LEVEL)
            {
                POTENTIAL_UPGRADES = MAX_LEVEL - activeFloorLevel;
            }
            setFloorPanelValues(m_activeFloorIndex, activeFloorLevel, POTENTIAL_UPGRADES);
        }

        if(PlayerManager.Instance != null)
        {
            // White only when money covers the whole pending upgrade and the floor is below
            // MAX_LEVEL; otherwise the button gets the half-transparent grey.
            if(PlayerManager.Instance.getPlayerMoney() >= getTotalUpgradeCost(activeFloorLevel, POTENTIAL_UPGRADES) && activeFloorLevel < MAX_LEVEL)
            {
                btnUpgradeButton.image.color = Color.white;
            }
            else
            {
                btnUpgradeButton.image.color = disabledColor;
            }

            // The diamond price depends on idle cash, so floor prices are refreshed every frame
            // rather than only after purchases.
            calculateFloorPrices();
        }
    }

    void Start()
    {
        // Starts at 1 to match button 0. readPlayerData must run before calculateFloorPrices
        // because it sets m_currentAvailableFloors, which indexes the price tables.
        POTENTIAL_UPGRADES = 1;
        transparent = new Color(0, 0, 0, 0);
        disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);
        readPlayerData();
        calculateFloorPrices();
        setLevelLabels();
    }


    /*Reads all levels from player*/
    private void readPlayerData()
    {
        // Floor 0 is always registered with the elevator and given its saved cash; the roof starts
        // at its roof point and moves up as later floors are found.
        roofTransform.position = floorList[0].GetComponent<Floor>().getRoofPosition();
        elevator.addFloor(floorList[0].GetComponent<Floor>());
        floorList[0].GetComponent<Floor>().setAvailableCash(CloudVariables.AvailableCashOnFloors[0]);
        conveyorManagers[0].activateAnimation(getWorkersForLevel(CloudVariables.UnlockedFloorsLevels[0]));

        for (int i = 1; i < CloudVariables.UnlockedFloorsLevels.Length; i++)
        {

            // A saved level of -1 marks a floor whose construction was running when the data was
            // saved.
            if (CloudVariables.UnlockedFloorsLevels[i] == -1)
            {
                floorList[i].SetActive(true);

                roofTransform.position = floorList[i].GetComponent<Floor>().getRoofPosition();

                // With time left, construction resumes and the floor counts as available but is
                // not added to the elevator. Otherwise the level is set to 1, so the next branch
                // treats it as built in this same pass.
                if (CloudVariables.CurrentConstructionTime > 0.01)
                {
                    floorList[i].GetComponent<Floor>().startConstruction();
                    m_currentAvailableFloors++;
                }
                else
                {
                    CloudVariables.UnlockedFloorsLevels[i] = 1;
                }
            }

            // Floors with a positive level are activated, animated with the worker count for their
            // level, registered with the elevator and given their saved cash; the roof ends at the
            // highest such floor.
            if (CloudVariables.UnlockedFloorsLevels[i] > 0)
            {
                floorList[i].SetActive(true);
                conveyorManagers[i].activateAnimation(getWorkersForLevel(CloudVariables.UnlockedFloorsLevels[i]));
                elevator.addFloor(floorList[i].GetComponent<Floor>());
                floorList[i].GetComponent<Floor>().setAvailableCash(CloudVariables.AvailableCashOnFloors[i]);
                roofTransform.position = floorList[i].GetComponent<Floor>().getRoofPosition();
                m_currentAvailableFloors++;
            }

        }

        // Achievements for exactly 2, 10 or 15 floors; the 15 and 10 branches also unlock the
        // lower tiers.
        if (m_currentAvailableFloors == 15)
        {
            /*Game has been complete 15 floors*/
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_GROWTH_600");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_GROWTH_300");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_GROWTH_100");

        }
        else if(m_currentAvailableFloors == 10)
        {
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_GROWTH_300");
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_GROWTH_100");

        }
        else if(m_currentAvailableFloors == 2)
        {
            PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_GROWTH_100");
        }

        // Called only after every saved floor has been added.
        elevator.initialize();
    }


    private void calculateFloorPrices()
    {
        // Does nothing once every floor in floorList exists. For example, with 3 floors the coin
        // price is newFloorCosts[3] = 440e3.
        if(m_currentAvailableFloors < floorList.Length)
        {
            nextFloorPrice = newFloorCosts[m_currentAvailableFloors];

            nextFloorPriceDiamonds = getNewFloorDiamondPrice();

            lblNewFloorPriceCoins.SetText(BigNumberFormatter.shortNotation(nextFloorPrice));
            lblNewFloorPriceDiamonds.SetText(BigNumberFormatter.shortNotation(nextFloorPriceDiamonds));
        }
    }
        
    public void addNewFloor(bool useDiamonds)
    {
        // These first-time events are sent before the guard below, so they fire even when the
        // purchase is then refused.
        if (m_currentAvailableFloors == 1)
        {
            FirebaseNotificationsHandler.Instance.OnFtfFirstNewFloor();
        }
        else if(m_currentAvailableFloors == 2)
        {
            FirebaseNotificationsHandler.Instance.OnFtfSecondNewFloor();
        }

        // Refused when all floors exist, or while a construction timer of 1 or more is still
        // running.
        if(m_currentAvailableFloors < floorList.Length && CloudVariables.CurrentConstructionTime < 1.0)
        {
            if (useDiamonds == true)
            {
                PlayerManager.Instance.removeDiamonds(nextFloorPriceDiamonds);
                FirebaseNotificationsHandler.Instance.OnPlayerBuiltWithDiamonds();
            }
            else
            {
                PlayerManager.Instance.removeCoins(nextFloorPrice);
            }


            FirebaseNotificationsHandler.Instance.OnPlayerUnlockedFloor(m_currentAvailableFloors + 1);

            // templateIndex equals the floor count modulo 3: counts 1, 2, 3, 4 give 1, 2, 0, 1.
            switch (m_currentAvailableFloors)
            {
                case 3:
                case 6:
                case 9:
                case 12: templateIndex = 0; break;
                case 1:
                case 4:
                case 7:
                case 10:
                case 13: templateIndex = 1;break;
                case 2:
                case 5:
                case 8:
                case 11:
                case 14: templateIndex = 2;break;
               
            }

            // For these counts the construction template is shown while the roof rises; other
            // counts show the plain new-floor template.
            if (m_currentAvailableFloors == 3
                    || m_currentAvailableFloors == 5
                    || m_currentAvailableFloors == 8
                    || m_currentAvailableFloors == 10
                    || m_currentAvailableFloors == 12
                    || m_currentAvailableFloors == 13
                    || m_currentAvailableFloors == 14)
            {
                constructionTemplates[templateIndex].SetActive(true);
            }
            else
            {
                newFloorTemplates[templateIndex].SetActive(true);
            }

            // The count is still the value from before the purchase, so 14 here means the 15th
            // floor is being built.
            if (m_currentAvailableFloors == 14)
            {
                PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_GROWTH_600");
            }
            else if (m_currentAvailableFloors == 9)
            {
                PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_GROWTH_300");
            }
            else if (m_currentAvailableFloors == 1)
            {
                PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_GROWTH_100");
            }


            // The roof moves from where it is now to the roof point of
            // floorList[m_currentAvailableFloors], the floor being added.
            m_currentRoofPosition = roofTransform.position;
            m_targetRoofPosition = floorList[m_currentAvailableFloors].GetComponent<Floor>().getRoofPosition();
            StartCoroutine(raiseRoof());
        }
        
    }

   /// <summary>
   /// Lerps the roof over m_lerpTime = 1 second of frame time. Clamping the timer makes progress
   /// reach exactly 1, so the last frame lands on the target and the equality test ends the loop.
   /// </summary>
   private IEnumerator raiseRoof()
    {
        bool isRoofInTargetPosition = false;
        float m_currentLerpTime = 0;
        float m_lerpTime = 1;
        float progress = 0;

        m_isRoofMoving = true;

        while(isRoofInTargetPosition == false)
        {
            m_currentLerpTime += Time.deltaTime;

            if (m_currentLerpTime > m_lerpTime)
            {
                m_currentLerpTime = m_lerpTime;
            }

            progress = m_currentLerpTime / m_lerpTime;

            roofTransform.position = Vector3.Lerp(m_currentRoofPosition, m_targetRoofPosition, progress);

            if(roofTransform.position == m_targetRoofPosition)
            {
                isRoofInTargetPosition = true;
            }

            yield return Yielders.EndOfFrame;
        }

        // Written before the increment below, so the old count indexes the new floor.
        CloudVariables.UnlockedFloorsLevels[m_currentAvailableFloors] = 1;

        setLevelLabels();

        for (int i = 0; i < constructionTemplates.Length; i++)
        {
            newFloorTemplates[i].SetActive(false);
            constructionTemplates[i].SetActive(false);
        }

        floorList[m_currentAvailableFloors].SetActive(true);

        // From here on, checkForWaitingTimes reaches the new floor as m_currentAvailableFloors -
        // 1.
        m_currentAvailableFloors++;

        m_isRoofMoving = false;

        TutorialManager.Instance.playerBoughtFloor();

        checkForWaitingTimes();
    }


    private void setLevelLabels()
    {
        // Redraws every floor's badge from its stored level. For example, level 250 gets
        // sprLevelButtons[2] and the text "LVL\n250"; unbuilt floors show their stored value too.
        string popup = "LVL\n{0}";
        for(int i = 0; i < lblFloorLevels.Length; i++)
        {
            if (CloudVariables.UnlockedFloorsLevels[i] >= 401)
            {
                imgFloorLevels[i].sprite = sprLevelButtons[3];
            }
            else if (CloudVariables.UnlockedFloorsLevels[i] >= 201)
            {
                imgFloorLevels[i].sprite = sprLevelButtons[2];
            }
            else if (CloudVariables.UnlockedFloorsLevels[i] >=  51)
            {
                imgFloorLevels[i].sprite = sprLevelButtons[1];
            }
            else
            {
                imgFloorLevels[i].sprite = sprLevelButtons[0];
            }

            lblFloorLevels[i].SetText(string.Format(popup, CloudVariables.UnlockedFloorsLevels[i]));
        }
    }
    

    /// <summary>
    /// Fills the upgrade panel by comparing the floor's stored level with level + increment. level
    /// 0 means use the stored level and take the increment from the last multiplier button. It sets
    /// m_activeFloorIndex, which the cost and production helpers read, so it must run for a floor
    /// before they do.
    /// </summary>
    public void setFloorPanelValues(int floorIndex, int level = 0, int increment = 1)
    {
        double prev;
        double post;
        double dif;

        string diffFormat = "+{0}";
        string diffFormatNeg = "-{0}";
        string timePerSec = "{0}/s";
        string popup = "LVL\n{0}";
        string upgradeTimes = "Upgrade x{0}";

        int currentLevel = CloudVariables.UnlockedFloorsLevels[floorIndex];

        lastQueriedLevel = level;
        lastQueriedIncrement = increment;

        m_activeFloorIndex = floorIndex;


        if (level == 0)
        {
            level = currentLevel;
            switch (m_lastUpgradesButton)
            {
                case 0: increment = 1; break;
                case 1: increment = 10; break;
                case 2: increment = 50; break;
                case 3: increment = getMaxPossibleUpgradeLevel() - currentLevel; break;
            }

            // For example, level 980 in x50 mode gets an increment of 20.
            if (currentLevel + increment > MAX_LEVEL)
            {
                increment = MAX_LEVEL - currentLevel;
            }
        }

        if (currentLevel >= 401)
        {
            imgFloorLevels[floorIndex].sprite = sprLevelButtons[3];
        }
        else if (currentLevel >= 201)
        {
            imgFloorLevels[floorIndex].sprite = sprLevelButtons[2];
        }
        else if (currentLevel >= 51)
        {
            imgFloorLevels[floorIndex].sprite = sprLevelButtons[1];
        }
        else
        {
            imgFloorLevels[floorIndex].sprite = sprLevelButtons[0];
        }

        lblFloorLevels[floorIndex].SetText(string.Format(popup, currentLevel));


        // Refreshes m_lastMilestone first, since both progress bars below depend on it.
        getDiamondMilestones();

        int nextLevel = getNextLevelForCashBonus(floorIndex);

        // Fill is (level - last - 1) / (next - last - 1). For level 25, between milestones 10 and
        // 40, that is (25 - 10 - 1) / (40 - 10 - 1) = 14/29 ≈ 0.48. The potential bar uses the
        // target level instead.
        float progress = ((float)currentLevel - (float)m_lastMilestone - 1) / ((float)nextLevel - (float)m_lastMilestone - 1);
        float potentialProgress = ((float)(level + increment) - (float)m_lastMilestone - 1) / ((float)nextLevel - (float)m_lastMilestone - 1);

        imgCurrentProgress.fillAmount = progress;
        imgPotentialProgress.fillAmount = potentialProgress;

        lblPopupTitle.SetText(string.Format(popupTitle, m_activeFloorIndex + 1, currentLevel));
        lblCashBonus.SetText(string.Format(diffFormat, m_cashBonus.ToString()));
        lblCashBonusTip.SetText(string.Format(cashBonusTip, nextLevel.ToString()));

        /*Extraction value calculations*/

        prev = getFloorExtractionForLevel(currentLevel);
        // Extraction per second at the stored level against the target level; the difference is
        // shown as the bonus.
        post = getFloorExtractionForLevel(level + increment);
        dif = post - prev;

        lblTotalExtraction.SetText(string.Format(timePerSec, BigNumberFormatter.shortNotation(prev)));
        lblTotalExtractionBonus.SetText(string.Format(diffFormat, BigNumberFormatter.shortNotation(dif)));

        prev = getWorkersForLevel(currentLevel);
        post = getWorkersForLevel(level + increment);
        dif = post - prev;

        lblWorkers.SetText(prev.ToString());
        lblWorkersBonus.SetText(string.Format(diffFormat, dif));

        prev = getVAssemblyLinevalueForLevel(currentLevel);
        post = getVAssemblyLinevalueForLevel(level + increment);
        dif = post - prev;

        lblWorkingSpeed.SetText(((int)prev).ToString());
        lblWorkingSpeedBonus.SetText(((int)dif).ToString());

        // Duration falls as the level rises, so the bonus is prev - post shown with a minus sign.
        // For example, 74 to 75 gives 6 - 4.5 = 1.5.
        prev = getProcessDurationForLevel(currentLevel);
        post = getProcessDurationForLevel(level + increment);

        dif = prev - post;

        lblWorkerCapacity.SetText(prev.ToString());
        lblWorkerCapacityBonus.SetText(string.Format(diffFormatNeg, dif));
        lblUpgradeTimes.SetText(string.Format(upgradeTimes, increment));

        // Sums the cost of each level from level + 1 through level + increment.
        m_lastQueriedUpgradeCost = getTotalUpgradeCost(level, increment);

        if (currentLevel < MAX_LEVEL)
        {
            lblUpgradeCost.SetText(BigNumberFormatter.shortNotation(m_lastQueriedUpgradeCost));
        }
        else
        {
            lblUpgradeCost.SetText("---");
        }
    }


    private int getNextLevelForCashBonus(int index)
    {
        // Returns the first milestone above the floor's stored level, or MAX_LEVEL if all are
        // passed. Level 40 returns 100, because 40 >= 40 skips that entry.
        int nextLevel = MAX_LEVEL;
        int i = 0;
        bool exit = false;

        while(exit == false && i < cashBonusMilestones.Length)
        {
            if(CloudVariables.UnlockedFloorsLevels[index] >= cashBonusMilestones[i])
            {
                i++;
            }
            else
            {
                nextLevel = cashBonusMilestones[i];
                exit = true;
            }
        }

        return nextLevel;
    }

    public double getFloorExtractionForLevel(int queriedLevel)
    {
        // Production × line value × workers × boost / duration. Level 1 on floor 0 gives 2.5 × 1 ×
        // 1 × 1 / 6 ≈ 0.42 per second.
        double extraction = getProductionValueForLevel(queriedLevel) * getVAssemblyLinevalueForLevel(queriedLevel) * getWorkersForLevel(queriedLevel)  * getBoostForLevel(queriedLevel) / getProcessDurationForLevel(queriedLevel);


        return extraction;
    }

    public double getFloorExtractionForLevel(int floorIndex, int queriedLevel)
    {
        // Same formula, but the production value uses the given floor instead of
        // m_activeFloorIndex.
        double extraction = getProductionValueForLevel(floorIndex, queriedLevel) * getVAssemblyLinevalueForLevel(queriedLevel) * getWorkersForLevel(queriedLevel) * getBoostForLevel(queriedLevel) / getProcessDurationForLevel(queriedLevel);


        return extraction;
    }


    public int getWorkersForLevel(int queriedLevel)
    {
        // 1 worker up to level 9, 2 from level 10, 3 from 100, 4 from 500.
        int workers = 1;

        if(queriedLevel > 499)
        {
            workers = 4;
        }
        else if(queriedLevel > 99)
        {
            workers = 3;
        }
        else if(queriedLevel > 9)
        {
            workers = 2;
        }

        return workers;
    }

    public double getProductionValueForLevel(int queriedLevel)
    {
        // Base 2.5 times the active floor's value multiple, plus the per-level step for each level
        // from 1 to queriedLevel - 1 times the floor's add multiple. On floor 0, level 3 gives 2.5
        // + 2 × 0.0375 = 2.575.
        double productionValue = 2.5;

        double addValue = 0.0375;
        int level = 1;
        double sum = 0;

        // Runs queriedLevel - 1 times. Levels 1 to 9 keep the initial 0.0375, and each later level
        // takes the step of its band. A queried level of 1 or less leaves the sum at 0.
        for (; level < queriedLevel; ++level)
        {
            if (level > 999)
            {
                addValue = 2.47500000099217e13;
            }
            else if (level > 899)
            {
                addValue = 2.47500000099217e12;
            }
            else if (level > 799)
            {
                addValue = 4.5000000018039e10;
            }
            else if (level > 699)
            {
                addValue = 1.500000000601e9;
            }
            else if (level > 599)
            {
                addValue = 5.000000002e7;
            }
            else if (level > 499)
            {
                addValue = 1.2000000004e7;
            }
            else if (level > 399)
            {
                addValue = 800000; 
            }
            else if (level > 299)
            {
                addValue = 3000;
            }
            else if(level > 199)
            {
                addValue = 300;
            }
            else if(level > 99)
            {
                addValue = 3;
            }
            else if(level > 49)
            {               
                addValue = 0.04;
            }
            else if(level > 19)
            {
                addValue = 0.034;
            }
            else if(level > 9)
            {
                addValue = 0.039;
            }

            sum += addValue * getProductionAddMultiplesForLevel(m_activeFloorIndex);
        }

        productionValue = productionValue * getProductionValueMultiplesForLevel(m_activeFloorIndex) + sum;

        return productionValue;
    }

    public double getProductionValueForLevel(int floorIndex, int queriedLevel)
    {
        // Same curve as the overload above, but with an explicit floor;
        // getSumOfAllFloorsTotalProduction uses it for every floor.
        double productionValue = 2.5;

        double addValue = 0.0375;
        int level = 1;
        double sum = 0;

        for (; level < queriedLevel; ++level)
        {
            if (level > 999)
            {
                addValue = 2.47500000099217e13;
            }
            else if (level > 899)
            {
                addValue = 2.47500000099217e12;
            }
            else if (level > 799)
            {
                addValue = 4.5000000018039e10;
            }
            else if (level > 699)
            {
                addValue = 1.500000000601e9;
            }
            else if (level > 599)
            {
                addValue = 5.000000002e7;
            }
            else if (level > 499)
            {
                addValue = 1.2000000004e7;
            }
            else if (level > 399)
            {
                addValue = 800000; 
            }
            else if (level > 299)
            {
                addValue = 3000;
            }
            else if(level > 199)
            {
                addValue = 300;
            }
            else if(level > 99)
            {
                addValue = 3;
            }
            else if(level > 49)
            {               
                addValue = 0.04;
            }
            else if(level > 19)
            {
                addValue = 0.034;
            }
            else if(level > 9)
            {
                addValue = 0.039;
            }

            sum += addValue * getProductionAddMultiplesForLevel(floorIndex);
        }

        productionValue = productionValue * getProductionValueMultiplesForLevel(floorIndex) + sum;

        return productionValue;
    }



    public int getVAssemblyLinevalueForLevel(int queriedLevel)
    {
        // 1 up to level 74, 2 from level 75, 3 from level 400.
        int vAssemblyLineValue = 1;

        if(queriedLevel > 399)
        {
            vAssemblyLineValue = 3;
        }
        else if(queriedLevel > 74)
        {
            vAssemblyLineValue = 2;
        }

        return vAssemblyLineValue;
    }

    private double getBoostForLevel(int queriedLevel)
    {
        // Step multiplier by level band; for example, level 150 falls in the band above 99 and
        // gets 4.5.
        double boost = 1;

        if(queriedLevel > 999)
        {
            boost = 450000.0;
        }
        else if(queriedLevel > 899)
        {
            boost = 45000.0;
        }
        else if(queriedLevel > 799)
        {
            boost = 15000.0;
        }
        else if(queriedLevel > 699)
        {
            boost = 3000.0;
        }
        else if(queriedLevel > 599)
        {
            boost = 1000.0;
        }
        else if(queriedLevel > 499)
        {
            boost = 120.0;
        }
        else if(queriedLevel > 399)
        {
            boost = 30.0;
        }
        else if(queriedLevel > 299)
        {
            boost = 18.0;
        }
        else if (queriedLevel > 199)
        {
            boost = 12.0;
        }
        else if(queriedLevel > 99)
        {
            boost = 4.5;
        }
        else if (queriedLevel > 49)
        {
            boost = 3.5;
        }
        else if (queriedLevel > 19)
        {
            boost = 1.5;
        }
        else if(queriedLevel > 9)
        {
            boost = 1.2;
        }

        return boost;
    }

    public double getProcessDurationForLevel(int queriedLevel)
    {
        // Seconds per cycle: 6 up to level 74, 4.5 from 75, 3.5 from 400, 2.5 from 1000.
        double duration = 6;

        if(queriedLevel > 999)
        {
            duration = 2.5;
        }
        else if (queriedLevel > 399)
        {
            duration = 3.5;
        }
        else if(queriedLevel > 74)
        {
            duration = 4.5;
        }
        
        return duration;
    }

    private double getTotalUpgradeCost(int currentLevel, int upgrades)
    {
        // For level 10 and 3 upgrades, adds the costs of levels 11, 12 and 13; zero or negative
        // upgrades give 0. Uses the active floor and its manager discount.
        double totalCost = 0;

        for (int i = 0; i < upgrades; i++)
        {
            totalCost += getUpgradeCostForLevel(currentLevel + i + 1);
        }

        return totalCost;
    }

    public double getTotalUpgradeCost(int floorId, int currentLevel, int upgrades)
    {
        // Same sum for an explicit floor; it uses the overload that applies no manager discount.
        double totalCost = 0;

        for (int i = 0; i < upgrades; i++)
        {
            totalCost += getUpgradeCostForLevel(floorId, currentLevel + i + 1);
        }

        return totalCost;
    }

    private double getUpgradeCostForLevel(int queriedLevel)
    {
        // Level 1 or less costs 1, level 2 costs initialCost, and higher levels cost initialCost ×
        // 1.065^level. On floor 0, level 3 costs 1.25 × 1.065³ ≈ 1.51. Floor 1 uses 100 × 1.065² ≈
        // 113.4 as initialCost.
        double cost = 1;

        double raiseFactor = 1.065;
        double initialCost = 5.0 / 4.0;

        

        if(m_activeFloorIndex == 0)
        {
            initialCost = 5.0 / 4.0;
        }
        else
        {
            initialCost = getUpgradeCostMultiplesForLevel(m_activeFloorIndex) * System.Math.Pow(raiseFactor, 2);
        }

        if (queriedLevel > 1)
        {
            if (queriedLevel == 2)
            {
                cost = initialCost;
            }
            else
            {
                cost = initialCost * System.Math.Pow(raiseFactor, queriedLevel);
            }           
        }

        // A manager assigned to the floor, still within its ability time and with the UPGRADE_COST
        // ability, scales the cost by its ability_multiplier.
        if (CloudVariables.FloorAsignedManagers[m_activeFloorIndex] > 0)
        {
            var foundManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, CloudVariables.FloorAsignedManagers[m_activeFloorIndex]);

            if (foundManager != null && CloudVariables.FloorAbilitiesRemainingTime[m_activeFloorIndex] > 0)
            {
                /*An active ability is being applied*/
                if (foundManager.ability_type == (int)Manager.FLOOR_ABILITY_TYPE.UPGRADE_COST) /*Upgrade discount*/
                {
                    cost *= foundManager.ability_multiplier;
                }
            }
        }

        return cost;
    }

    public double getUpgradeCostForLevel(int floorId, int queriedLevel)
    {
        // Same curve for an explicit floor, without the manager discount.
        double cost = 1;

        double raiseFactor = 1.065;
        double initialCost = 5.0 / 4.0;


        if (floorId == 0)
        {
            initialCost = 5.0 / 4.0;
        }
        else
        {
            initialCost = getUpgradeCostMultiplesForLevel(floorId) * System.Math.Pow(raiseFactor, 2);
        }

        if (queriedLevel > 1)
        {
            if (queriedLevel == 2)
            {
                cost = initialCost;
            }
            else
            {
                cost = initialCost * System.Math.Pow(raiseFactor, queriedLevel);
            }
        }

        return cost;
    }

    private double getProductionValueMultiplesForLevel(int floorIndex)
    {
        // Product of entries 0..floorIndex, so floor 1 gives 1 × 50 = 50. The two helpers below
        // work the same way on their own tables.
        double multiple = 1;

        for (int i = 0; i <= floorIndex; i++)
        {
            multiple *= productionValueMultiples[i];
        }

        return multiple;
    }

    private double getProductionAddMultiplesForLevel(int floorIndex)
    {
        double multiple = 1;

        for (int i = 0; i <= floorIndex; i++)
        {
            multiple *= productionAddMultiples[i];
        }

        return multiple;
    }

    private double getUpgradeCostMultiplesForLevel(int floorIndex)
    {
        double multiple = 1;

        for (int i = 0; i <= floorIndex; i++)
        {
            multiple *= upgradeCostMultiples[i];
        }

        return multiple;
    }


    public void GUI_UpgradeFloor()
    {
        // Buys POTENTIAL_UPGRADES levels when money covers their summed cost. It then stores the
        // new level, updates the conveyor workers, pays any milestone diamonds and redraws the
        // panel. If money is short or the floor is at MAX_LEVEL, it plays a negative sound and
        // shows a message.
        int floorCurrentLevel = CloudVariables.UnlockedFloorsLevels[m_activeFloorIndex];

        if (floorCurrentLevel < MAX_LEVEL)
        {
            if (PlayerManager.Instance.getPlayerMoney() >= getTotalUpgradeCost(floorCurrentLevel, POTENTIAL_UPGRADES))
            {
                PlayerManager.Instance.removeCoins(getTotalUpgradeCost(floorCurrentLevel, POTENTIAL_UPGRADES));

                floorCurrentLevel += POTENTIAL_UPGRADES;


                CloudVariables.UnlockedFloorsLevels[m_activeFloorIndex] = floorCurrentLevel;

                FirebaseNotificationsHandler.Instance.OnPlayerUpgradedFloor(m_activeFloorIndex + 1, floorCurrentLevel);

                conveyorManagers[m_activeFloorIndex].activateAnimation(getWorkersForLevel(CloudVariables.UnlockedFloorsLevels[m_activeFloorIndex]));

                // Checked against the new level, so every milestone crossed in a multi-level
                // purchase is counted.
                checkForDiamondMilestones(floorCurrentLevel);

                // Reselects the current multiplier button so the panel and the count recompute for
                // the new level.
                GUI_ActivateUpgradeSliderButton(m_lastUpgradesButton);

                // Depends on floor 0's level, whichever floor was upgraded.
                if (CloudVariables.UnlockedFloorsLevels[0] >= 10)
                {
                    PlayGamesScript.Instance.UnlockAchievement("ACHIEVEMENT_ID_FLOOR_UPGRADER");
                }

                PlayerManager.Instance.addUpgrade();
                PlayerManager.Instance.updateIdleCash();

                TutorialManager.Instance.playerUpgradedFloor(floorCurrentLevel);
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


    private void checkForDiamondMilestones(int currentLevel)
    {
        // m_currentMilestone holds the next unpaid milestone from the last getDiamondMilestones
        // call. Going from level 5 to 45 with it at 10 counts milestones 10 and 40, paying 2 × 15
        // = 30 diamonds. getDiamondMilestones then moves it to 100 so neither is paid again.
        bool reachedLevel = false;
        int milestonesReached = 0;

        if (currentLevel >= m_currentMilestone)
        {
            reachedLevel = true;
            for (int i = 0; i < cashBonusMilestones.Length; i++)
            {
                if (cashBonusMilestones[i] >= m_currentMilestone && currentLevel >= cashBonusMilestones[i])
                {
                    milestonesReached++;
                }
            }

            PlayerManager.Instance.addDiamonds(m_cashBonus * milestonesReached);
        }

        if (reachedLevel)
        {
            getDiamondMilestones();
            uiSfxManager.GUI_PlayUpgradeBonusSfx();
            GUI_Handler.Instance.ShowAffirmativeSignal();
        }
    }

    public void GUI_ActivateUpgradeSliderButton(int index)
    {
        // Highlights one multiplier button, records it in m_lastUpgradesButton, sets
        // POTENTIAL_UPGRADES (index 3 uses the affordable maximum), caps it at MAX_LEVEL and
        // redraws the panel.
        int floorCurrentLevel = CloudVariables.UnlockedFloorsLevels[m_activeFloorIndex];


        for (int i = 0; i < btnUpgrades.Length; i++)
        {
            btnUpgrades[i].color = transparent;
        }
        
        btnUpgrades[index].color = Color.white;
        switch (index)
        {
            case 0: POTENTIAL_UPGRADES = 1; m_lastUpgradesButton = 0; break;
            case 1: POTENTIAL_UPGRADES = 10; m_lastUpgradesButton = 1; break;
            case 2: POTENTIAL_UPGRADES = 50; m_lastUpgradesButton = 2;  break;
            case 3: POTENTIAL_UPGRADES = getMaxPossibleUpgradeLevel() - floorCurrentLevel; m_lastUpgradesButton = 3; break;
        }

        if(floorCurrentLevel + POTENTIAL_UPGRADES > MAX_LEVEL)
        {
            POTENTIAL_UPGRADES = MAX_LEVEL - floorCurrentLevel;
        }

        setFloorPanelValues(m_activeFloorIndex, floorCurrentLevel, POTENTIAL_UPGRADES);
    }

    /*Gets the maximum upgrade level that can be achived with the current amount of cash*/
    public int getMaxPossibleUpgradeLevel()
    {
        // Returns an absolute level, not a count; callers subtract the current level. It buys
        // levels one by one from the current level + 1 while cash strictly exceeds the next cost.
        // If the first level is not affordable, it returns current + 1, so the count is still 1.
        int result = 1; /*if not enough for a level*/
        int initLevel = CloudVariables.UnlockedFloorsLevels[m_activeFloorIndex];
        int maxLevel = initLevel + 1;
        int maxPurchasedLevel = 1;
        double currentCost = getUpgradeCostForLevel(maxLevel);
        double myCash = PlayerManager.Instance.getPlayerMoney();

        // With cash for exactly one level: maxLevel goes to current + 2, the next cost exceeds the
        // remaining cash, and the decrement returns current + 1.
        if (myCash > currentCost)
        {
            while (myCash > currentCost)
            {
                maxLevel++;
                maxPurchasedLevel++;
                myCash -= currentCost;
                currentCost = getUpgradeCostForLevel(maxLevel);
            }
            maxLevel--;
        }
        else
        {
            /*Not enough cash for a level*/
        }

        result = maxLevel;

        if(result < 1)
        {
            result = 1;
        }

        return result;
    }


    private void getDiamondMilestones()
    {
        // Sets m_currentMilestone to the first milestone above the active floor's level and
        // m_lastMilestone to the one before. Level 150 gives 200 and 100; below level 10 they stay
        // 10 and 0. Advancing stops once m_currentMilestone is the last entry.
        int floorCurrentLevel = CloudVariables.UnlockedFloorsLevels[m_activeFloorIndex];
        m_currentMilestone = 10;
        m_lastMilestone = 0;

        for (int i = 0; i < cashBonusMilestones.Length; i++)
        {
            if(floorCurrentLevel >= cashBonusMilestones[i] && m_currentMilestone != cashBonusMilestones[cashBonusMilestones.Length - 1])
            {
                m_lastMilestone = m_currentMilestone;
                m_currentMilestone = cashBonusMilestones[i + 1];
            }
        }
    }

    public void elevatorArrivedToFloor(int floorId)
    {
        // Leans only if the floor has cash to collect. The flag is a single value for all floors.
        if (floorList[floorId].GetComponent<Floor>().getAvailableCash() > 0)
        {
            m_isBoxLeaned = true;
            spineHandler[floorId].SetAnimation(0, leanAnimationName, false);
        }
    }

    public void elevatorLeavingFloor(int floorId)
    {
        if (m_isBoxLeaned)
        {
            m_isBoxLeaned = false;
            spineHandler[floorId].SetAnimation(0, returnAnimationName, false);

        }
    }

    private void checkForWaitingTimes()
    {
        // Acts on the newest floor. A non-zero wait saves its level as -1 so readPlayerData can
        // resume it, writes the timer, starts construction and schedules a push notification; the
        // elevator gets the floor later in onConstructionFinished. A zero wait adds the floor to
        // the elevator at once.
        if(floorWaitingTimes[m_currentAvailableFloors-1] > 0)
        {
            CloudVariables.UnlockedFloorsLevels[m_currentAvailableFloors - 1] = -1;
            CloudVariables.CurrentConstructionTime = floorWaitingTimes[m_currentAvailableFloors - 1];


            floorList[m_currentAvailableFloors - 1].GetComponent<Floor>().startConstruction();
            OneSignalInitializer.Instance.RequestPushNotification(OneSignalInitializer.NOTIF_TYPE.FLOOR, CloudVariables.CurrentConstructionTime);
        }
        else
        {
            elevator.addFloor(floorList[m_currentAvailableFloors - 1].GetComponent<Floor>());
            PlayerManager.Instance.updateIdleCash();
        }
    }

    public void onConstructionFinished()
    {
        // Takes the newest floor as the one that finished, since addNewFloor refuses a purchase
        // while a timer of 1 or more is running.
        elevator.addFloor(floorList[m_currentAvailableFloors - 1].GetComponent<Floor>());
        uiSfxManager.GUI_PlayNewFloorFinish();
        setLevelLabels();
        PlayerManager.Instance.updateIdleCash();
    }

    private DateTime getDateTimeFromString(string dateTimeString)
    {
        // Parses with the current culture; DateTime.Parse throws FormatException on unreadable
        // text.
        return System.DateTime.Parse(dateTimeString);
    }

    public bool isRoofMoving()
    {
        return m_isRoofMoving;
    }

    public void activityDurationEnded(int floorIndex)
    {
        // Forwards to the Floor component at a 0-based index.
        Floor auxFloor = floorList[floorIndex].GetComponent<Floor>();
        auxFloor.activityDurationEnded();
    }


    /*Calls assignManager method of specific Floor with specified Managerlevel*/
    public void assignManager(int floorIndex, Manager manager)
    {
        // Forwards to the floor at a 0-based index, then tells the tutorial that a manager was
        // assigned.
        Floor auxFloor = floorList[floorIndex].GetComponent<Floor>();
        auxFloor.assignManager(manager);
        TutorialManager.Instance.playerHiredAssignedManager();
    }

    public void unassignManager(int floorIndex)
    {
        Floor auxFloor = floorList[floorIndex].GetComponent<Floor>();
        auxFloor.unassignManager();
    }

    /*This call will be received by GUI_Handler and redirected to Floor*/
    public void GUI_ActivateManagerAbility(int floorId)
    {
        // floorId is 1-based here, unlike the 0-based floorIndex of assignManager.
        Floor auxFloor = floorList[floorId - 1].GetComponent<Floor>();
        auxFloor.GUI_ActivateManagerAbility();
        uiSfxManager.GUI_PlayManagerBoostActivation();
    }

    public void ActivateManagerAbility(int floorId)
    {
        // Also 1-based; same forwarding and sound as GUI_ActivateManagerAbility, but calls the
        // floor's non-GUI activation.
        Floor auxFloor = floorList[floorId - 1].GetComponent<Floor>();
        auxFloor.ActivateManagerAbility();
        uiSfxManager.GUI_PlayManagerBoostActivation();
    }

    public bool isManagerAssignedOnFloor(int floorId)
    {
        // 1-based floor number.
        if(floorList[floorId - 1].GetComponent<Floor>().HAS_MANAGER_ASSIGNED == true)
        {
            return true;
        }
        return false;
    }

    private int getNewFloorDiamondPrice()
    {
        // 84 × idle cash, capped by the table entry for the next floor, then rounded. Idle cash 2
        // gives 168, under the 200 cap for the second floor; idle cash 10 gives 840, capped to
        // 200.
        double diamondprice = 84 * PlayerManager.Instance.getIdleCash();

        if(diamondprice > newFloorDiamondCosts[m_currentAvailableFloors])
        {
            diamondprice = newFloorDiamondCosts[m_currentAvailableFloors];
        }

        return (int)System.Math.Round(diamondprice);
    }

    public double getSumOfAllFloorsTotalProduction()
    {
        // Adds the extraction of every floor with a positive level, using each floor's own
        // multipliers; floors at -1 (under construction) or 0 are skipped.
        double value = 0;
        for (int i = 0; i < CloudVariables.UnlockedFloorsLevels.Length; i++)
        {
            if (CloudVariables.UnlockedFloorsLevels[i] > 0)
            {
                value += getFloorExtractionForLevel(i, CloudVariables.UnlockedFloorsLevels[i]);
            }
        }

        return value;
    }
}
