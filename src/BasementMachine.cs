/*
 * Computes an elevator's per-level stats and upgrade costs, shows them in an upgrade popup,
 * charges the player's money to raise the level, awards diamonds at milestone levels, holds a cash
 * store that other code adds to and takes from, and runs an assigned manager's timed ability and
 * cooldown. Awake publishes the single Instance. Start loads the level and stored cash from
 * CloudVariables, resolves the manager and milestones, fills the popup and pushes stats to the
 * elevator. A per-frame coroutine then keeps the arrows, costs and manager widgets current. The
 * level, the chosen upgrade step (m_lastUpgradesButton with POTENTIAL_UPGRADES) and the milestone
 * pair are shared by the display, cost and upgrade methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;

public class BasementMachine : MonoBehaviour
{
	[SerializeField] private GameObject BasementMachineLevelButton;
	[SerializeField] private GameObject Btn_ElevatorArrow;
	[SerializeField] private Image imgCurrentProgress;
	[SerializeField] private Image imgPotentialProgress;
	[SerializeField] private TextMeshProUGUI lblPopupTitle;
	[SerializeField] private TextMeshProUGUI lblCashBonus;
	[SerializeField] private TextMeshProUGUI lblCashBonusTip;
	[SerializeField] private TextMeshProUGUI lblOverallTransport;
	[SerializeField] private TextMeshProUGUI lblOverallTransportBonus;
	[SerializeField] private TextMeshProUGUI lblLoad;
	[SerializeField] private TextMeshProUGUI lblLoadBonus;
	[SerializeField] private TextMeshProUGUI lblMovementSpeed;
	[SerializeField] private TextMeshProUGUI lblMovementSpeedBonus;
	[SerializeField] private TextMeshProUGUI lblUpgradeCost;
	[SerializeField] private TextMeshProUGUI lblUpgradeTimes;
	[SerializeField] private TextMeshProUGUI lblLoadSpeed;
	[SerializeField] private TextMeshProUGUI lblLoadSpeedBonus;
	[SerializeField] private Image[] btnUpgrades;
	[SerializeField] private Image[] imgUpgradeArrows;
	[SerializeField] private Button btnUpgradeButton;
	[SerializeField] private Button btnManagerBoost;
	[SerializeField] private Image imgBasementMachineLevel;
	[SerializeField] private Sprite[] sprLevelButtons;
	[SerializeField] private TextMeshProUGUI lblBasementMachineLevel;
	[SerializeField] private Elevator elevator;
	[SerializeField] private SpineHandler basementPipeSpineHandler;
	[SpineAnimation] public string idleAnimationName;
	[SpineAnimation] public string activeAnimationName;

	[SerializeField] private TextMeshProUGUI lblCurrentAvailableCash;
	[SerializeField] private HorizontalLayoutGroup layoutGroup;
	[SerializeField] private UI_SFX_Manager uiSfxManager;

	[Header("Manager")]
	[Tooltip("Animation and boost button")]
	[SerializeField] private GameObject[] managerGameObjects;
	[SerializeField] private GameObject managerAura;
	[SerializeField] private GameObject managerOutline;
	[SerializeField] private GameObject managerShadow;

	[SerializeField] private BoxCollider2D boxCollider;
	[SerializeField] private TextMeshProUGUI lbl_AbilityTimer;
	[SerializeField] private ManagerAnimationController managerAnimController;

	[SerializeField] private ManagerAnimationController managerAnimController_new;

	[Header("Flash Effect")]
	[SerializeField] private SpriteRenderer flashSpriteRenderer;
	private IEnumerator flashRoutine;

	public static BasementMachine Instance { get; private set; }

	private int m_currentLevel = 1;
	
	/// <summary>
	/// Selected upgrade step: 0, 1 and 2 mean 1, 10 and 50 levels, and 3 means as many levels as
	/// the player's money covers.
	/// </summary>
	private int m_lastUpgradesButton;

	/// <summary>
	/// Diamonds granted per milestone crossed, passed to PlayerManager.addDiamonds.
	/// </summary>
	private int m_cashBonus = 15;
	/// <summary>
	/// Milestone levels in ascending order; getNextLevelForCashBonus and getDiamondMilestones both
	/// rely on this order.
	/// </summary>
	private int[] cashBonusMilestones = {10, 40, 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000};
	/// <summary>
	/// Milestone before m_currentMilestone, or 0 below the first one; together they bound the
	/// progress bar.
	/// </summary>
	private int m_lastMilestone;
	private int m_currentMilestone = 10;

	private int lastQueriedLevel = 1;
	private int lastQueriedIncrement = 1;

	private int MAX_LEVEL = 1000;

	private string popupTitle = "Elevator Level {0}";
	private string cashBonusTip = "Next bonus at level {0}";
	private double m_currentCash = 0;

	/// <summary>
	/// Number of levels the next upgrade would buy, already capped so the level never goes past
	/// MAX_LEVEL.
	/// </summary>
	public int POTENTIAL_UPGRADES { get; set; }

	private bool isFlashRoutineRunning = false;

	private Manager m_assignedManager;
	public bool HAS_MANAGER_ASSIGNED { get; set; }

	private Color transparent;
	private Color disabledColor;

	/// <summary>
	/// Used only as a counter: each activateBasementPipe call adds an entry and each
	/// deactivateBasementPipe call removes one, and the pipe animates while any remain.
	/// </summary>
	Queue<int> liftTruckWorkerQueue;

	private void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		transparent = new Color(0f, 0f, 0f, 0f);
		disabledColor = new Color(.78f, .78f, .78f, .5f);

		// checkManagers must run before the GUI fill below, because costs depend on the manager
		// discount. getDiamondMilestones must run before it too, because the progress bars read
		// the milestone pair.
		m_currentLevel = CloudVariables.ElevatorLevel;
		m_currentCash = BigNumberFormatter.getNumberFromString(CloudVariables.BasementMachineAvailableCash);

		liftTruckWorkerQueue = new Queue<int>();

		POTENTIAL_UPGRADES = 1;
		
		checkManagers();
		getDiamondMilestones();
		setGUIValuesForLevel(m_currentLevel, 1);
		activateElevator();

		StartCoroutine(updateUpgradeArrows());
		checkForAchievements();

		// The enumerator is created once and kept, so startFlashEffect and stopFlashEffect always
		// work on this same routine.
		flashRoutine = FlashRoutine();
		if(!HAS_MANAGER_ASSIGNED)
			startFlashEffect();

		BasementMachineLevelButton.SetActive(HAS_MANAGER_ASSIGNED);
		Btn_ElevatorArrow.SetActive(!HAS_MANAGER_ASSIGNED);
	}

	private void OnMouseUpAsButton()
    {
		// Clicks are ignored while any popup is open.
		if (!GUI_Handler.Instance.IS_SHOWING_POPUP)
			OnElevatorPressed();
	}

	public void OnElevatorPressed()
	{
		ManagerPopupHandler.Instance.openElevatorManagersPopup();
	}

	private IEnumerator updateUpgradeArrows()
	{
		// Runs once per frame for the object's lifetime, because money, the manager's timers and
		// the elevator state change without this class being told.
		while (true)
		{
			lblCurrentAvailableCash.SetText(BigNumberFormatter.shortNotation(m_currentCash));
			layoutGroup.spacing = .03f;

			// The collider stays off until the first floor reaches level 5. After that it is off
			// only while the elevator waits at the basement with no manager.
			if(CloudVariables.UnlockedFloorsLevels[0] >= 5){
				if(!elevator.isElevatorWaitingAtBasement() || (elevator.isElevatorWaitingAtBasement() && HAS_MANAGER_ASSIGNED))
					boxCollider.enabled = true;
				else if(elevator.isElevatorWaitingAtBasement() && !HAS_MANAGER_ASSIGNED)
					boxCollider.enabled = false;
			} else {
				boxCollider.enabled = false;
			}

			// Re-read every frame from CloudVariables, which is how unassignManager's change
			// reaches this flag.
			HAS_MANAGER_ASSIGNED = CloudVariables.ElevatorAsignedManager > 0; 
			managerOutline.SetActive(!HAS_MANAGER_ASSIGNED && !(CloudVariables.UnlockedFloorsLevels[0] < 5));

			if(liftTruckWorkerQueue.Count > 0) {
				basementPipeSpineHandler.SetAnimation(0, activeAnimationName, true);
			} else {
				basementPipeSpineHandler.SetAnimation(0, idleAnimationName, true);
			}

			managerAura.SetActive(CloudVariables.ElevatorAbilityRemainingTime > 0);			
			if(m_assignedManager != null)
			{
				// Cooldowns are stored per manager, indexed by id minus 1. Boosting needs both the
				// running ability and this manager's cooldown to be at zero.
				btnManagerBoost.interactable = CloudVariables.ElevatorAbilityRemainingTime == 0 && CloudVariables.ElevatorAbilityCooldownRemainingTime[m_assignedManager.id-1] == 0;
				managerShadow.SetActive(CloudVariables.ElevatorAbilityCooldownRemainingTime[m_assignedManager.id-1] > 0);
			} else
			{
				managerShadow.SetActive(false);
			}

			setAbilityTimer();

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
				if (PlayerManager.Instance.getPlayerMoney() >= getTotalUpgradeCost(m_currentLevel, POTENTIAL_UPGRADES) && m_currentLevel < MAX_LEVEL)
				{
					btnUpgradeButton.image.color = Color.white;
				} 
				else
				{
					btnUpgradeButton.image.color = disabledColor;
				}

				// Each arrow lights when the money covers that fixed step. For example, the 10
				// arrow compares money with the summed cost of the next ten levels.
				double upgrade1 = getTotalUpgradeCost(m_currentLevel, 1);
				double upgrade10 = getTotalUpgradeCost(m_currentLevel, 10);
				double upgrade50 = getTotalUpgradeCost(m_currentLevel, 50);

				imgUpgradeArrows[0].enabled = (PlayerManager.Instance.getPlayerMoney() >= upgrade1 && m_currentLevel < MAX_LEVEL);
				imgUpgradeArrows[1].enabled = (PlayerManager.Instance.getPlayerMoney() >= upgrade10 && m_currentLevel < MAX_LEVEL);
				imgUpgradeArrows[2].enabled = (PlayerManager.Instance.getPlayerMoney() >= upgrade50 && m_currentLevel < MAX_LEVEL);

				// The max step depends on current money, so it is recomputed and redrawn every
				// frame while it is selected.
				if(m_lastUpgradesButton == 3)
				{
					POTENTIAL_UPGRADES = getMaxPossibleUpgradeLevel() - m_currentLevel;

					if(m_currentLevel + POTENTIAL_UPGRADES > MAX_LEVEL)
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
	/// The running ability's remaining time takes priority over the cooldown. The label is blank
	/// when neither runs or no manager is set.
	/// </summary>
	void setAbilityTimer() {
		if(m_assignedManager != null) 
		{
			if(CloudVariables.ElevatorAbilityRemainingTime == 0 && CloudVariables.ElevatorAbilityCooldownRemainingTime[m_assignedManager.id-1] == 0) 
			{
				lbl_AbilityTimer.SetText(string.Empty);
			} else if(CloudVariables.ElevatorAbilityRemainingTime > 0) {
				lbl_AbilityTimer.SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.ElevatorAbilityRemainingTime));
			} else if(CloudVariables.ElevatorAbilityCooldownRemainingTime[m_assignedManager.id-1] > 0) {
				lbl_AbilityTimer.SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.ElevatorAbilityCooldownRemainingTime[m_assignedManager.id-1]));
			}
		} else {
			lbl_AbilityTimer.SetText(string.Empty);
		}
	}

	/// <summary>
	/// With level 0, the target comes from the selected step, capped at MAX_LEVEL. Callers passing
	/// explicit values must cap the increment themselves, as GUI_ActivateUpgradeSliderButton does.
	/// </summary>
	public void setGUIValuesForLevel(int level = 0, int increment = 0)
	{
		double currentValue, nextValue, currentIncrement;

		string statIncrementSign = "+{0}";
		string statSpeedIncrementSign = "{0}/s";
		string levelString = "LVL\n{0}";
		string upgradeString = "Upgrades x{0}";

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
					increment = getMaxPossibleUpgradeLevel() - m_currentLevel;
					break;
				default:
					break;
			}

			if (m_currentLevel + increment > MAX_LEVEL)
			{
				increment = MAX_LEVEL - m_currentLevel;
			}
		}

		lastQueriedLevel = level;
		lastQueriedIncrement = increment;

		// Badge sprite tiers: levels 1 to 50 use index 0, 51 to 200 index 1, 201 to 400 index 2,
		// and 401 and up index 3.
		if(m_currentLevel >= 401) {
			imgBasementMachineLevel.sprite = sprLevelButtons[3];
		} else if(m_currentLevel >= 201) {
			imgBasementMachineLevel.sprite = sprLevelButtons[2];
		} else if(m_currentLevel >= 51) {
			imgBasementMachineLevel.sprite = sprLevelButtons[1];
		} else {
			imgBasementMachineLevel.sprite = sprLevelButtons[0];
		}

		lblBasementMachineLevel.SetText(string.Format(levelString, m_currentLevel));

		int nextMilestone = getNextLevelForCashBonus();

		// Both fills measure distance past the last milestone. For example, with milestones 10 and
		// 40 at level 25, the current fill is 14/29, about 0.48. With a 10-level step the
		// potential fill is 24/29, about 0.83.
		float currentBonusProgress = (float)(m_currentLevel - m_lastMilestone - 1) / (float)(nextMilestone - m_lastMilestone - 1);
		float nextBonusProgress = (float)(level + increment - m_lastMilestone - 1) / (float)(nextMilestone - m_lastMilestone - 1);

		imgCurrentProgress.fillAmount = currentBonusProgress;
		imgPotentialProgress.fillAmount = nextBonusProgress;

		lblPopupTitle.SetText(string.Format(popupTitle, m_currentLevel));

		lblCashBonus.SetText(string.Format(statIncrementSign, m_cashBonus.ToString()));
		lblCashBonusTip.SetText(string.Format(cashBonusTip, nextMilestone));

		// Each stat pair shows the value at the current level and the gain from reaching level
		// plus increment, computed as a difference of the same function.
		currentValue = getElevatorOverallTransportForLevel(m_currentLevel);
		nextValue = getElevatorOverallTransportForLevel(level + increment);
		currentIncrement = nextValue - currentValue;

		lblOverallTransport.SetText(string.Format(statSpeedIncrementSign, BigNumberFormatter.shortNotation(currentValue)));
		lblOverallTransportBonus.SetText(string.Format(statIncrementSign, BigNumberFormatter.shortNotation(currentIncrement)));

		currentValue = getElevatorLoadForLevel(m_currentLevel);
		nextValue = getElevatorLoadForLevel(level + increment);
		currentIncrement = nextValue - currentValue;

		lblLoad.SetText(BigNumberFormatter.shortNotation(currentValue));
		lblLoadBonus.SetText(string.Format(statIncrementSign, BigNumberFormatter.shortNotation(currentIncrement)));

		currentValue = getElevatorSpeedForLevel(m_currentLevel);
		nextValue = getElevatorSpeedForLevel(level + increment);
		currentIncrement = nextValue - currentValue;

		lblMovementSpeed.SetText(currentValue.ToString("0.00"));
		lblMovementSpeedBonus.SetText(string.Format(statIncrementSign, currentIncrement.ToString("0.00")));

		currentValue = getElevatorLoadSpeedForLevel(m_currentLevel);
		nextValue = getElevatorLoadSpeedForLevel(level + increment);
		currentIncrement = nextValue - currentValue;

		lblLoadSpeed.SetText(string.Format(statSpeedIncrementSign, BigNumberFormatter.shortNotation(currentValue)));
		lblLoadSpeedBonus.SetText(string.Format(statIncrementSign, BigNumberFormatter.shortNotation(currentIncrement)));

		lblUpgradeTimes.SetText(string.Format(upgradeString, increment));

		if (m_currentLevel < MAX_LEVEL)
		{
			lblUpgradeCost.SetText(BigNumberFormatter.shortNotation(getTotalUpgradeCost(level, increment)));
		} else
		{
			lblUpgradeCost.SetText("---");
		}

		lblCurrentAvailableCash.SetText(BigNumberFormatter.shortNotation(m_currentCash));
		layoutGroup.spacing = .03f;
	}

	/// <summary>
	/// Returns the first milestone strictly above the current level, or MAX_LEVEL once every
	/// milestone is reached. For example, level 40 gives 100 and level 1000 gives 1000.
	/// </summary>
	private int getNextLevelForCashBonus()
	{
		int nextLevel = MAX_LEVEL;

		int i = 0;
		bool foundMilestone = false;

		while (!foundMilestone && i < cashBonusMilestones.Length)
		{
			if (m_currentLevel >= cashBonusMilestones[i])
			{
				i++;
			} else
			{
				nextLevel = cashBonusMilestones[i];
				foundMilestone = true;
			}
		}

		return nextLevel;
	}

	/// <summary>
	/// Load grows by 1.25 per level from 50 at level 1, so level 2 is 62.5. Level 100 instead takes
	/// level 99's value times 1.1, and from 101 on the 1.25 growth resumes from there.
	/// </summary>
	public double getElevatorLoadForLevel(int queriedLevel)
	{
		double load = 50;
		float mult = 1.25f;

		if (queriedLevel >= 101)
		{
			// 1.25f is exact as a float, but 1.1f widens to a double slightly above 1.1, so the
			// level-100 factor carries that small offset.
			double lvl99 = load * System.Math.Pow(mult, 98);
			float mult2 = 1.1f;

			double lvl100 = lvl99 * mult2;

			load = lvl100 * System.Math.Pow(mult, (queriedLevel - 100));
		} else if (queriedLevel == 100)
		{
			double lvl99 = load * System.Math.Pow(mult, 98);
			float mult2 = 1.1f;

			load = lvl99 * System.Math.Pow(mult2, (queriedLevel - 99));
		} else if (queriedLevel >= 2)
		{
			load *= System.Math.Pow(mult, (queriedLevel - 1));
		}

		return load;
	}

	/// <summary>
	/// Divides load by the sum of 2*floors/speed and load/loadSpeed. At level 1 with 3 unlocked
	/// floors: 50 / (6 + 5), about 4.55 per second. With zero floors this is just the load speed.
	/// </summary>
	public double getElevatorOverallTransportForLevel(int queriedLevel)
	{
		double bMTransport = 0;

		double bmLoad = getElevatorLoadForLevel(queriedLevel);
		float floorsUnlocked = getUnlockedFloors();
		float bmSpeed = getElevatorSpeedForLevel(queriedLevel);
		double bmLoadSpeed = getElevatorLoadSpeedForLevel(queriedLevel);

		bMTransport = bmLoad / ((2*floorsUnlocked/bmSpeed) + (bmLoad/bmLoadSpeed));

		return bMTransport;
	}

	/// <summary>
	/// Adds 0.008 once per level above 1, so level 1 gives 1 and level 101 gives about 1.8. Float
	/// summing makes later values drift slightly, and levels of 1 or below return 1.
	/// </summary>
	public float getElevatorSpeedForLevel(int queriedLevel)
	{
		float speed = 1;
		float mult = 0.008f;
		
		for (int i = 1; i < queriedLevel; i++)
			speed += mult;

		return speed;
	}

	/// <summary>
	/// 10 times 1.25 to the power of level minus 1. Level 2 gives 12.5 and level 3 gives 15.625.
	/// </summary>
	public double getElevatorLoadSpeedForLevel(int queriedLevel)
	{
		double loadSpeed = 10;
		float mult = 1.25f;
		
		if (queriedLevel >= 2)
			loadSpeed *= System.Math.Pow(mult, (queriedLevel - 1));

		return loadSpeed;
	}

	/// <summary>
	/// Sums the costs of levels currentLevel+1 through currentLevel+upgrades. From level 5 with 2
	/// upgrades: cost(6) + cost(7) = 103.68 + 124.416 = 228.096. Zero or negative upgrades give 0.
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
	/// Piecewise growth: level 2 costs 50, levels 3 to 19 grow by 1.2 each (level 3 is 60), levels
	/// 20 to 32 grow by 1.125 from the level-19 value, and from 33 on they grow by 1.11. Levels 1
	/// and below cost 0.
	/// </summary>
	public double getUpgradeCostForLevel(int queriedLevel)
	{
		double costForLevel = 0;

		float multCost = 1.2f;
		if (queriedLevel >= 33)
		{
			double lvl32Cost = 50 * System.Math.Pow(multCost, 17) * System.Math.Pow(1.125, 13);
			float multCost2 = 1.11f;

			costForLevel = lvl32Cost * System.Math.Pow(multCost2, (queriedLevel - 32));

		} else if (queriedLevel >= 20)
		{
			double lvl19Cost = 50 * System.Math.Pow(multCost, 17);
			costForLevel = lvl19Cost * System.Math.Pow(1.125, (queriedLevel - 19));

		} else if (queriedLevel > 2)
		{
			costForLevel = 50 * System.Math.Pow(multCost, (queriedLevel - 2));
		}

		if (queriedLevel == 2)
		{
			costForLevel = 50;
		}

		// While an upgrade-cost ability runs, every cost is scaled by the manager's multiplier,
		// including the totals, arrows and max-step search that use this method.
		if(m_assignedManager != null && CloudVariables.ElevatorAbilityRemainingTime > 0 && getManagerAbilityType() == (int)Manager.ELEVATOR_ABILITY_TYPE.UPGRADE_COST) {
			costForLevel *= m_assignedManager.ability_multiplier;
		}

		return costForLevel;
	}

	/// <summary>
	/// Highlights only the chosen step button, then sets and caps POTENTIAL_UPGRADES and redraws.
	/// An index outside 0 to 3 leaves the step unchanged but still highlights the button.
	/// </summary>
	public void GUI_ActivateUpgradeSliderButton(int index)
	{
		for (int i = 0; i < btnUpgrades.Length; i++)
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
	/// Spends a copy of the money level by level, and a level counts only when the money strictly
	/// exceeds its cost. From level 2 with 130 money: 130 &gt; 60 leaves 70, then 70 &gt; 72 fails,
	/// so the result is 3. If even the first level is unaffordable, the result is still
	/// currentLevel+1.
	/// </summary>
	public int getMaxPossibleUpgradeLevel()
	{
		int level = 1;
		int potLevel = m_currentLevel + 1;
		int potUpgrade = 1;
		double nUpgCost = getUpgradeCostForLevel(potLevel);
		double money = PlayerManager.Instance.getPlayerMoney();

		if (money > nUpgCost)
		{
			while (money > nUpgCost)
			{
				potLevel++;
				potUpgrade++;
				money -= nUpgCost;
				nUpgCost = getUpgradeCostForLevel(potLevel);
			}

			potLevel--;
		}

		level = potLevel;

		if (level < 1)
			level = 1;

		return level;
	}

	public bool isMoneyAvailableToRetrieve()
	{
		return (m_currentCash > 0);
	}

	/// <summary>
	/// This never removes more than is stored, and returns 0 when the store is empty. The amount is
	/// saved as full digits, and Start parses that same text back.
	/// </summary>
	public double ExtractCash(double amount)
	{
		double result = 0;

		if (m_currentCash > 0)
		{
			if (m_currentCash >= amount)
			{
				result = amount;
			} else
			{
				result = m_currentCash;
			}
		}

		// Takes at most what is stored. With 30 stored and 50 asked for, 30 is returned and the
		// store drops to 0.
		m_currentCash -= result;

		lblCurrentAvailableCash.SetText(BigNumberFormatter.shortNotation(m_currentCash));
		layoutGroup.spacing = .03f;
		CloudVariables.BasementMachineAvailableCash = m_currentCash.ToString(System.Globalization.CultureInfo.InvariantCulture);

		return result;
	}

	/// <summary>
	/// Must run after any level change so the elevator uses the new load, loading speed and
	/// movement speed.
	/// </summary>
	private void activateElevator()
	{
		elevator.MaxLoad = getElevatorLoadForLevel(m_currentLevel);
		elevator.LoadingSpeed = getElevatorLoadSpeedForLevel(m_currentLevel);
		elevator.MovementSpeed = getElevatorSpeedForLevel(m_currentLevel);
	}

	public void addCash(double amount)
	{
		m_currentCash += amount;

		lblCurrentAvailableCash.SetText(BigNumberFormatter.shortNotation(m_currentCash));
		layoutGroup.spacing = .03f;
		// InvariantCulture keeps '.' as the decimal separator whatever the device locale, so the
		// parse in Start reads the same number.
		CloudVariables.BasementMachineAvailableCash = m_currentCash.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public void GUI_UpgradeBasementMachine()
	{
		if (m_currentLevel < MAX_LEVEL)
		{
			// The whole selected step is bought at once or not at all. If the money falls short, a
			// negative sound and a not-enough-cash notice play and nothing changes.
			if (PlayerManager.Instance.getPlayerMoney() >= getTotalUpgradeCost(m_currentLevel, POTENTIAL_UPGRADES))
			{
				PlayerManager.Instance.removeCoins(getTotalUpgradeCost(m_currentLevel, POTENTIAL_UPGRADES));
				m_currentLevel += POTENTIAL_UPGRADES;
				FirebaseNotificationsHandler.Instance.OnPlayerUpgradedElevator(m_currentLevel);
				// Milestones are updated before the slider refresh below, so its redraw uses the
				// new milestone pair for the progress bars and bonus tip.
				checkForDiamondMilestones();

				// The saved level is only raised, never lowered.
				if (m_currentLevel > CloudVariables.ElevatorLevel)
				{
					CloudVariables.ElevatorLevel = m_currentLevel;
				}

				// Re-selecting the same step recomputes POTENTIAL_UPGRADES from the new level and
				// money.
				GUI_ActivateUpgradeSliderButton(m_lastUpgradesButton);

				// activateElevator pushes the new level's stats to the elevator. The achievements,
				// upgrade count and idle cash are updated after the level change.
				activateElevator();
				checkForAchievements();
				PlayerManager.Instance.addUpgrade();
				PlayerManager.Instance.updateIdleCash();			
			} else
			{
				uiSfxManager.playNegativeSfx();
				GUI_Handler.Instance.ShowNotEnoughCash();
			}
		} else
		{
			uiSfxManager.playNegativeSfx();
			GUI_Handler.Instance.GUI_ShowMaxLevelReachedMessage();
		}
	}

	/// <summary>
	/// Once the level reaches the pending milestone, every milestone from it up to the level
	/// counts. For example, jumping from 35 to 105 with 40 pending crosses 40 and 100, which gives
	/// 2 × 15 = 30 diamonds.
	/// </summary>
	private void checkForDiamondMilestones()
	{
		bool passedMilestone = false;
		int numberOfMilestonesReached = 0;

		if (m_currentLevel >= m_currentMilestone)
		{
			passedMilestone = true;

			for (int i = 0; i < cashBonusMilestones.Length; i++)
			{
				if (cashBonusMilestones[i] >= m_currentMilestone && m_currentLevel >= cashBonusMilestones[i])
				{
					numberOfMilestonesReached++;
				}
			}

			PlayerManager.Instance.addDiamonds(m_cashBonus * numberOfMilestonesReached);
		}

		if (passedMilestone)
		{
			getDiamondMilestones();
			uiSfxManager.GUI_PlayUpgradeBonusSfx();
			GUI_Handler.Instance.ShowAffirmativeSignal();            
		}
	}

	/// <summary>
	/// Each milestone at or below the level shifts the pair forward, the old current becoming last
	/// and the next array entry becoming current. Level 45 from the start ends with last 40 and
	/// current 100. Shifting stops once current is the final entry.
	/// </summary>
	private void getDiamondMilestones()
	{
		for (int i = 0; i < cashBonusMilestones.Length; i++)
		{
			if (m_currentLevel >= cashBonusMilestones[i])
			{
				if (m_currentMilestone != cashBonusMilestones[cashBonusMilestones.Length - 1])
				{
					m_lastMilestone = m_currentMilestone;
					m_currentMilestone = cashBonusMilestones[i + 1];
				}
			}
		}
	}

	private void checkManagers()
	{
		if(CloudVariables.ElevatorAsignedManager > 0) 
		{
			m_assignedManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, CloudVariables.ElevatorAsignedManager);
			
			// An avatar value of 1 uses the first animation controller, and any other value uses
			// the second. With no manager, only the first controller is deactivated.
			if(m_assignedManager.avatar == 1) {
				managerAnimController.activateManager(m_assignedManager);
			} else {
				managerAnimController_new.activateManager(m_assignedManager);
			}
		}
		else
		{
			managerAnimController.deactivateManager();
		}

		HAS_MANAGER_ASSIGNED = CloudVariables.ElevatorAsignedManager > 0;
	}

	public void assignManager(Manager newManager)
	{
		// Swapping managers mid-ability ends the running ability and starts the outgoing manager's
		// full cooldown in seconds. This relies on m_assignedManager being set whenever ability
		// time is above zero.
		if(CloudVariables.ElevatorAbilityRemainingTime > 0) {
			CloudVariables.ElevatorAbilityCooldownRemainingTime[m_assignedManager.id-1] = m_assignedManager.ability_cooldown * 60;
		}
		CloudVariables.ElevatorAbilityRemainingTime = 0;

		m_assignedManager = newManager;
		HAS_MANAGER_ASSIGNED = true;
		BasementMachineLevelButton.SetActive(HAS_MANAGER_ASSIGNED);
		Btn_ElevatorArrow.SetActive(!HAS_MANAGER_ASSIGNED);

		TutorialManager.Instance.playerHiredAssignedManager();
	}

	/// <summary>
	/// HAS_MANAGER_ASSIGNED is not cleared here; the per-frame loop resets it from CloudVariables.
	/// </summary>
	public void unassignManager()
	{
		if(CloudVariables.ElevatorAbilityRemainingTime > 0) {
			CloudVariables.ElevatorAbilityCooldownRemainingTime[m_assignedManager.id-1] = m_assignedManager.ability_cooldown * 60;
		}
		CloudVariables.ElevatorAbilityRemainingTime = 0;

		m_assignedManager = null;
		BasementMachineLevelButton.SetActive(false);
		Btn_ElevatorArrow.SetActive(true);
	}

	public void GUI_ActivateManagerAbility()
	{       
		if(CloudVariables.ElevatorAbilityRemainingTime == 0 && CloudVariables.ElevatorAbilityCooldownRemainingTime[m_assignedManager.id-1] == 0) {
			// Duration and cooldown are multiplied by 60 to turn minutes into seconds for the
			// timers, so a duration of 5 gives 300.
			CloudVariables.ElevatorAbilityRemainingTime = m_assignedManager.ability_duration * 60;
			uiSfxManager.GUI_PlayManagerBoostActivation();
			GUI_Handler.Instance.ShowMaxLevelReachedMessage(ManagerLoader.MANAGER_TYPE.ELEVATOR, m_assignedManager.ability_type, m_assignedManager.ability_multiplier);
		}
	}

	/// <summary>
	/// Starts the current manager's cooldown, and does nothing when no manager is assigned.
	/// </summary>
	public void activityDurationEnded()
	{
		if(m_assignedManager != null) {
			CloudVariables.ElevatorAbilityCooldownRemainingTime[m_assignedManager.id-1] = m_assignedManager.ability_cooldown * 60;
		} 
	}

	/// <summary>
	/// These three getters need an assigned manager, since they read m_assignedManager directly.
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

	public void activateBasementPipe() {
		// Entries are added only while cash is stored, so the pipe does not animate over an empty
		// store.
		if(isMoneyAvailableToRetrieve())
			liftTruckWorkerQueue.Enqueue(0);
	}

	public void deactivateBasementPipe() {
		if(liftTruckWorkerQueue.Count > 0)
			liftTruckWorkerQueue.Dequeue();
	}

	/// <summary>
	/// Counts floors whose level is above zero, wherever they sit in the array.
	/// </summary>
	private int getUnlockedFloors() {
		int unlockedFloors = 0;
		for(int i = 0; i < CloudVariables.UnlockedFloorsLevels.Length; i++) {
			if(CloudVariables.UnlockedFloorsLevels[i] > 0) {
				unlockedFloors++;
			}
		}
		return unlockedFloors;
	}

	/// <summary>
	/// Tiers are cumulative: reaching a higher level also unlocks every lower elevator achievement.
	/// </summary>
	private void checkForAchievements()
    {
        if(m_currentLevel >= 1000) {
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_100);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_200);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_400);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_800);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_1000);
		} else if (m_currentLevel >= 800) {
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_100);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_200);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_400);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_800);
		} else if (m_currentLevel >= 400) {
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_100);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_200);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_400);
		} else if (m_currentLevel >= 200) {
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_100);
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_200);
		} else if (m_currentLevel >= 100) {
			PlayGamesScript.Instance.UnlockAchievement(GPGSIds.achievement_mastered_elevator_upgrade_100); 
		}
    }

	/// <summary>
	/// Raises alpha by 0.02 per frame up to 0.5 and back to 0, which takes 25 frames each way, then
	/// pauses 0.75 seconds before the next pulse. The sprite's RGB from the first frame is kept.
	/// </summary>
	private IEnumerator FlashRoutine()
    {
		float fillSpeed = 0.02f;
		float alphaLimit = 0.5f;
		float delayDuration = 0.75f;

		bool isIncreasingFillPhase = true;
		bool activateDelayAfterCycle = false;

		Color flashColor = flashSpriteRenderer.color;
		float alpha = 0f;

		while (true)
        {
            if (isIncreasingFillPhase)
            {
				alpha += fillSpeed;
				if (alpha >= alphaLimit)
                {
					alpha = alphaLimit;
					isIncreasingFillPhase = false;
				}
			} 

			else
            {
				alpha -= fillSpeed;
				if (alpha <= 0)
                {
					alpha = 0;
					isIncreasingFillPhase = true;
					activateDelayAfterCycle = true;
				}
			}
			
			flashSpriteRenderer.color = new Color(flashColor.r, flashColor.g, flashColor.b, alpha);
			yield return Yielders.EndOfFrame;

			if (activateDelayAfterCycle)
            {
				activateDelayAfterCycle = false;
				yield return Yielders.WaitForSeconds(delayDuration);
			}
        }
    }

	private void resetAlpha()
    {
		Color flashColor = flashSpriteRenderer.color;
		flashSpriteRenderer.color = new Color(flashColor.r, flashColor.g, flashColor.b, 0f);
	}

	public void startFlashEffect()
    {
        // Runs only while tutorial step index 2 holds 1, and never twice at once.
        if (CloudVariables.TutorialSteps[2] != 1 || isFlashRoutineRunning)
            return;

		if (flashRoutine == null)
			flashRoutine = FlashRoutine();

		// Restarting the same enumerator resumes it from where stopFlashEffect paused it, with its
		// alpha and phase intact.
		StartCoroutine(flashRoutine);
		isFlashRoutineRunning = true;
	}

	public void stopFlashEffect()
    {
        if (!isFlashRoutineRunning)
            return;

		StopCoroutine(flashRoutine);
		// The sprite's alpha is zeroed here, but the paused routine keeps its own alpha and
		// continues from that value when restarted.
		resetAlpha();
		isFlashRoutineRunning = false;
    }
}
