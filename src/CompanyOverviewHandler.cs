/*
 * Drives a company overview popup that shows the manager assigned to the basement, the elevator
 * and each unlocked floor, along with their transport or production rates and ability state.
 * Opening the popup fills the fixed basement and elevator panels from CloudVariables and
 * ManagerLoader, instantiates one prefab row per unlocked floor into a container, and starts a
 * coroutine that refreshes progress bars and timers. Floor rows are found again only by object
 * name: assigned rows are renamed to their manager id, unassigned rows are named Empty, and fixed
 * layout children are listed so they survive cleanup. Closing destroys the generated rows and
 * stops the coroutine, so opening and closing must alternate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompanyOverviewHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than on creation, so other scripts can reach the handler through
    /// this property only once Start has run; a second instance would overwrite it.
    /// </summary>
    public static CompanyOverviewHandler Instance { get; private set; }

    [SerializeField]
    private UI_SFX_Manager uiSfxManager = null;

    [SerializeField]
    private GameObject FloorManagerPrefab;

    [SerializeField]
    private Transform CompanyOverviewContainer;

    [SerializeField]
    private Sprite sprUnassignedAvatar;

    [SerializeField]
    private Sprite sprTransparent;

    /// <summary>
    /// Read in pairs per tier: indices 0 and 1 for tier 0, 2 and 3 for tier 1, 4 and 5 for tier 2,
    /// with the second of each pair used for avatar value 2. The array therefore needs at least six
    /// entries to cover all three tiers.
    /// </summary>
    [SerializeField]
    private Sprite[] sprManagerAvatars;

    /// <summary>
    /// Indexed directly by a manager's ability_type, so it needs one entry for every ability type
    /// that managers can have.
    /// </summary>
    [SerializeField]
    private Sprite[] sprManagerEffects;

    [SerializeField]
    private Color col_NormalText;

    /// <summary>
    /// Tints the progress bar and the description label while an ability is running;
    /// col_ActiveCooldown tints the bar while the ability recharges.
    /// </summary>
    [SerializeField]
    private Color col_ActiveSkill;

    [SerializeField]
    private Color col_ActiveCooldown;

    [SerializeField]
    private Color col_abilityProgressBG;

    /// <summary>
    /// Used to hide floor progress bars for idle or unassigned managers by tint, without
    /// deactivating their objects.
    /// </summary>
    [SerializeField]
    private Color col_Transparent;

    #region BasementVariables

    /// <summary>
    /// Widgets of the fixed basement panel, written by openCompanyOverviewPopup or
    /// setBasementNotAssigned and refreshed each pass by the update coroutine.
    /// </summary>
    [Header("Basement")]
    [SerializeField]
    private Image imgBasementManagerAvatar = null;

    [SerializeField]
    private TextMeshProUGUI lblBasementTotalTransportation = null;

    [SerializeField]
    private TextMeshProUGUI lblBasementManagerName = null;

    [SerializeField]
    private TextMeshProUGUI lblBasementManagerTier = null;

    [SerializeField]
    private TextMeshProUGUI lblBasementManagerEffectDuration = null;

    [SerializeField]
    private TextMeshProUGUI lblBasementManagerEffectDescription = null;

    [SerializeField]
    private TextMeshProUGUI lblBasementManagerEffectMultiplier = null;

    [SerializeField]
    private TextMeshProUGUI lblBasementManagerAbilityTime = null;

    [SerializeField]
    private Image imgBasementManagerEffect = null;

    [SerializeField]
    private GameObject objBasementAbilityButtonImage = null;

    [SerializeField]
    private GameObject objBasementAbilityProgressBG = null;

    [SerializeField]
    private GameObject objBasementAbilityProgressFG = null;

    [SerializeField]
    private Image imgBasementAbilityProgressFG = null;

    #endregion

    #region ElevatorVariables

    /// <summary>
    /// Elevator panel widgets, handled exactly like the basement ones but with elevator data.
    /// </summary>
    [Header("Elevator")]
    [SerializeField]
    private Image imgElevatorManagerAvatar = null;

    [SerializeField]
    private TextMeshProUGUI lblElevatorTotalTransportation = null;

    [SerializeField]
    private TextMeshProUGUI lblElevatorManagerName = null;

    [SerializeField]
    private TextMeshProUGUI lblElevatorManagerTier = null;

    [SerializeField]
    private TextMeshProUGUI lblElevatorManagerEffectDuration = null;

    [SerializeField]
    private TextMeshProUGUI lblElevatorManagerEffectDescription = null;

    [SerializeField]
    private TextMeshProUGUI lblElevatorManagerEffectMultiplier = null;

    [SerializeField]
    private TextMeshProUGUI lblElevatorManagerAbilityTime = null;

    [SerializeField]
    private Image imgElevatorManagerEffect = null;

    [SerializeField]
    private GameObject objElevatorAbilityButtonImage = null;

    [SerializeField]
    private GameObject objElevatorAbilityProgressBG = null;

    [SerializeField]
    private GameObject objElevatorAbilityProgressFG = null;

    [SerializeField]
    private Image imgElevatorAbilityProgressFG = null;

    #endregion

    #region FloorVariables

    /// <summary>
    /// Shows the summed production of all unlocked floors, whether or not a manager is assigned to
    /// them.
    /// </summary>
    [Header("Floor")]
    [SerializeField]
    private TextMeshProUGUI lblFloorsTotalProduction = null;

    #endregion

    #region GlobalVariables

    private Color disabledColor;
    private int assignedManagers = 0;

    /// <summary>
    /// One enumerator for the component's lifetime, created in Start and reused by every open and
    /// close, so StopCoroutine receives the same object that StartCoroutine was given.
    /// </summary>
    IEnumerator updateRoutine = null;
    private string basementLevelTemplate = "Basement level {0}";
    private string elevatorLevelTemplate = "Elevator level {0}";
    /// <summary>
    /// Filled with the one-based floor number and the floor's level, so floor index 0 at level 4
    /// reads Floor 1 level 4.
    /// </summary>
    private string floorLevelTemplate = "Floor {0} level {1}";
    /// <summary>
    /// Ability durations are stored in minutes; a duration of 5 renders as (5m).
    /// </summary>
    private string durationTemplate = "({0}m)";
    private string transportationPerSecondTemplate = "{0}/s";
    private string cooldownTimeTemplate = "Ready in: {0}";

    /// <summary>
    /// Names of the fixed layout children of the container. cleanUnassignedManagers keeps these and
    /// the update coroutine skips them, so any new fixed child must be added here or it will be
    /// destroyed on close and treated as a floor row.
    /// </summary>
    private string[] elementsToAvoidDeleting =
        {"Basement Divider", "Basement Manager", "Elevator Divider", "Elevator Manager", "Floor Divider", "DarkPanelHeader", "Separator"};

    #endregion

    #region UnityMethods

    /// <summary>
    /// Only prepares state; nothing in the popup is drawn until openCompanyOverviewPopup is called.
    /// </summary>
    private void Start()
    {
        Instance = this;
        disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);
        // Calling the iterator method only creates the enumerator; none of its body runs until
        // StartCoroutine drives it.
        updateRoutine = UpdateAbilitiesProgress();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Loops until stopped, with the first pass running as soon as the coroutine starts. For each
    /// panel the ability is shown in one of three states checked in order: running, recharging,
    /// ready. Only panels with an assigned manager (id above zero) are touched, so an unassigned
    /// panel keeps what the not-assigned setters wrote.
    /// </summary>
    private IEnumerator UpdateAbilitiesProgress()
    {
        while (true)
        {
            Manager manager;
            if (CloudVariables.BasementAsignedManager > 0)
            {
                // Manager ids start at 1 and zero means nobody is assigned, which is why the
                // cooldown arrays are indexed with the id minus one.
                manager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, CloudVariables.BasementAsignedManager);
                if (CloudVariables.BasementAbilityRemainingTime > 0)
                {
                    objBasementAbilityButtonImage.SetActive(false);
                    objBasementAbilityProgressBG.SetActive(true);
                    objBasementAbilityProgressFG.SetActive(true);
                    imgBasementAbilityProgressFG.color = col_ActiveSkill;
                    // The bar empties as the ability runs: remaining seconds over the whole
                    // duration, which is stored in minutes and converted, so a 5-minute ability
                    // spans 300 seconds.
                    imgBasementAbilityProgressFG.fillAmount = (float) (CloudVariables.BasementAbilityRemainingTime / (manager.ability_duration * 60));
                    lblBasementManagerEffectDescription.color = col_ActiveSkill;
                    lblBasementManagerAbilityTime.SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.BasementAbilityRemainingTime));
                }
                else if (CloudVariables.BasementAbilityCooldownRemainingTime[CloudVariables.BasementAsignedManager - 1] > 0)
                {
                    objBasementAbilityButtonImage.SetActive(false);
                    objBasementAbilityProgressBG.SetActive(true);
                    objBasementAbilityProgressFG.SetActive(true);
                    imgBasementAbilityProgressFG.color = col_ActiveCooldown;
                    // The bar fills as the cooldown elapses: elapsed seconds (full cooldown minus
                    // remaining) over the full cooldown, so it is empty when the remaining time
                    // equals the full cooldown and full as the remaining time reaches zero.
                    imgBasementAbilityProgressFG.fillAmount =
                        (float) ((manager.ability_cooldown * 60 - CloudVariables.BasementAbilityCooldownRemainingTime[CloudVariables.BasementAsignedManager - 1]) /
                                 (manager.ability_cooldown * 60));
                    lblBasementManagerAbilityTime.SetText(string.Format(cooldownTimeTemplate,
                        BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.BasementAbilityCooldownRemainingTime[CloudVariables.BasementAsignedManager - 1])));
                }
                else
                {
                    // This branch re-enables the button and hides the progress objects.
                    objBasementAbilityButtonImage.SetActive(true);
                    objBasementAbilityProgressBG.SetActive(false);
                    objBasementAbilityProgressFG.SetActive(false);
                    lblBasementManagerEffectDescription.color = col_NormalText;
                    lblBasementManagerAbilityTime.SetText(string.Format(durationTemplate, manager.ability_duration));
                }
            }

            // Same three-state logic as the basement, applied to the elevator's assignment, timers
            // and widgets.
            if (CloudVariables.ElevatorAsignedManager > 0)
            {
                manager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, CloudVariables.ElevatorAsignedManager);
                if (CloudVariables.ElevatorAbilityRemainingTime > 0)
                {
                    objElevatorAbilityButtonImage.SetActive(false);
                    objElevatorAbilityProgressBG.SetActive(true);
                    objElevatorAbilityProgressFG.SetActive(true);
                    imgElevatorAbilityProgressFG.color = col_ActiveSkill;
                    imgElevatorAbilityProgressFG.fillAmount = (float)(CloudVariables.ElevatorAbilityRemainingTime / (manager.ability_duration * 60));
                    lblElevatorManagerEffectDescription.color = col_ActiveSkill;
                    lblElevatorManagerAbilityTime.SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.ElevatorAbilityRemainingTime));
                }
                else if (CloudVariables.ElevatorAbilityCooldownRemainingTime[CloudVariables.ElevatorAsignedManager-1] > 0)
                {
                    objElevatorAbilityButtonImage.SetActive(false);
                    objElevatorAbilityProgressBG.SetActive(true);
                    objElevatorAbilityProgressFG.SetActive(true);
                    imgElevatorAbilityProgressFG.color = col_ActiveCooldown;
                    imgElevatorAbilityProgressFG.fillAmount = (float) ((manager.ability_cooldown * 60 - CloudVariables.ElevatorAbilityCooldownRemainingTime[CloudVariables.ElevatorAsignedManager-1]) /(manager.ability_cooldown * 60));
                    lblElevatorManagerAbilityTime.SetText(string.Format(cooldownTimeTemplate, BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.ElevatorAbilityCooldownRemainingTime[CloudVariables.ElevatorAsignedManager-1])));
                }
                else
                {
                    objElevatorAbilityButtonImage.SetActive(true);
                    objElevatorAbilityProgressBG.SetActive(false);
                    objElevatorAbilityProgressFG.SetActive(false);
                    lblElevatorManagerEffectDescription.color = col_NormalText;
                    lblElevatorManagerAbilityTime.SetText(string.Format(durationTemplate, manager.ability_duration));
                }
            }

            // Floor rows are recognised only by name: fixed children and Empty rows are skipped,
            // and every other row name is parsed as the manager id that
            // setFloorManagerItemProperties wrote.
            foreach (Transform floorManager in CompanyOverviewContainer)
            {
                if (!elementsToAvoidDeleting.Contains(floorManager.gameObject.name) && floorManager.gameObject.name.CompareTo("Empty") != 0)
                {
                    manager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, int.Parse(floorManager.gameObject.name));
                    // Child widgets are matched by object name, so renaming Progress_FG,
                    // Img_BtnEffect or Lbl_AbilityTime in the prefab makes these updates stop
                    // without any error.
                    Image[] managerImages = floorManager.gameObject.GetComponentsInChildren<Image>();
                    
                    for (int j = 0; j < managerImages.Length; j++)
                    {
                        if (managerImages[j].gameObject.name.CompareTo("Progress_FG") == 0)
                        {
                            // Running time is kept per floor index, found by searching which floor
                            // holds this manager, while cooldown is kept per manager id.
                            if (CloudVariables.FloorAbilitiesRemainingTime[getFloorOfManagerByManagerId(manager.id)] > 0)
                            {
                                managerImages[j].color = col_ActiveSkill;
                                managerImages[j].fillAmount = (float) (CloudVariables.FloorAbilitiesRemainingTime[getFloorOfManagerByManagerId(manager.id)] / (manager.ability_duration * 60));
                            }
                            else if (CloudVariables.FloorAbilitiesCooldownRemainingTime[manager.id-1] > 0)
                            {
                                managerImages[j].color = col_ActiveCooldown;
                                managerImages[j].fillAmount = (float) ((manager.ability_cooldown * 60 - CloudVariables.FloorAbilitiesCooldownRemainingTime[manager.id-1]) / (manager.ability_cooldown * 60));
                            }
                            else
                            { 
                                // An idle ability hides the bar by tint instead of deactivating
                                // it, since floor rows have no separate show or hide step.
                                managerImages[j].color = col_Transparent;
                            }
                        }
                        else if (managerImages[j].gameObject.name.CompareTo("Img_BtnEffect") == 0)
                        {
                            if (CloudVariables.FloorAbilitiesRemainingTime[getFloorOfManagerByManagerId(manager.id)] > 0)
                            {
                                managerImages[j].enabled = false;
                            }
                            else if (CloudVariables.FloorAbilitiesCooldownRemainingTime[manager.id-1] > 0)
                            {
                                managerImages[j].enabled = false;
                            }
                            else
                            { 
                                managerImages[j].enabled = true;
                            }
                        }
                    }

                    TextMeshProUGUI[] managerTexts = floorManager.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
                    for (int j = 0; j < managerTexts.Length; j++)
                    {
                        if (managerTexts[j].gameObject.name.CompareTo("Lbl_AbilityTime") == 0)
                        {
                            if (CloudVariables.FloorAbilitiesRemainingTime[getFloorOfManagerByManagerId(manager.id)] > 0)
                            {
                                managerTexts[j].SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.FloorAbilitiesRemainingTime[getFloorOfManagerByManagerId(manager.id)]));
                            }
                            else if (CloudVariables.FloorAbilitiesCooldownRemainingTime[manager.id-1] > 0)
                            {
                                managerTexts[j].SetText(string.Format(cooldownTimeTemplate, BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.FloorAbilitiesCooldownRemainingTime[manager.id-1])));
                            }
                            else
                            {
                                // In the ready state the label shows the ability length in
                                // minutes, for example (5m).
                                managerTexts[j].SetText(string.Format(durationTemplate, manager.ability_duration));
                            }
                        }
                    }
                }
            }
            // Yields Yielders.WaitForSeconds(1f) between passes. All timers are read from
            // CloudVariables, so this loop counts nothing down itself.
            yield return Yielders.WaitForSeconds(1f);
        }
    }
    
    #region External Entries
    /// <summary>
    /// Builds the popup contents from the current saved state. The basement and elevator panels are
    /// filled in place, while floor rows are new prefab instances appended to the container, one
    /// per floor whose unlocked level is above zero, in floor order.
    /// </summary>
    public void openCompanyOverviewPopup()
    {
        if (CloudVariables.BasementAsignedManager > 0)
        {
            Manager basementManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, CloudVariables.BasementAsignedManager);
            // Avatar value 2 selects the second sprite of the tier pair and any other value the
            // first. With tier 1 and avatar 2 the index is 2 + 1 = 3. A tier outside 0 to 2 leaves
            // the previous sprite in place.
            int avatarIndex = basementManager.avatar == 2 ? 1 : 0;

            switch (basementManager.tier)
            {
                case 0:
                    imgBasementManagerAvatar.sprite = sprManagerAvatars[avatarIndex];
                    break;
                case 1:
                    imgBasementManagerAvatar.sprite = sprManagerAvatars[2 + avatarIndex];
                    break;
                case 2:
                    imgBasementManagerAvatar.sprite = sprManagerAvatars[4 + avatarIndex];
                    break;
            }

            // The transport rate comes from the ground floor at the current basement level and
            // does not depend on the manager.
            lblBasementTotalTransportation.SetText(string.Format(transportationPerSecondTemplate,
                BigNumberFormatter.shortNotation(GroundFloor.Instance.getOverallTransportPerSecondForLevel(CloudVariables.BasementLevel))));
            lblBasementManagerName.SetText(basementManager.name);
            lblBasementManagerTier.SetText(getTierFromValue(basementManager.tier));
            lblBasementManagerEffectDuration.SetText(string.Format(durationTemplate, basementManager.ability_duration));
            lblBasementManagerEffectDescription.SetText(getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, basementManager.ability_type));
            lblBasementManagerEffectMultiplier.SetText(getAbilityMultiplierFromValue(basementManager.ability_type, basementManager.ability_multiplier));
            imgBasementManagerEffect.sprite = sprManagerEffects[basementManager.ability_type];
        }
        else
        {
            setBasementNotAssigned();
        }

        if (CloudVariables.ElevatorAsignedManager > 0)
        {
            Manager elevatorManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, CloudVariables.ElevatorAsignedManager);
            int avatarIndex = elevatorManager.avatar == 2 ? 1 : 0;

            switch (elevatorManager.tier)
            {
                case 0:
                    imgElevatorManagerAvatar.sprite = sprManagerAvatars[avatarIndex];
                    break;
                case 1:
                    imgElevatorManagerAvatar.sprite = sprManagerAvatars[2 + avatarIndex];
                    break;
                case 2:
                    imgElevatorManagerAvatar.sprite = sprManagerAvatars[4 + avatarIndex];
                    break;
            }

            lblElevatorTotalTransportation.SetText(string.Format(transportationPerSecondTemplate,
                BigNumberFormatter.shortNotation( BasementMachine.Instance.getElevatorOverallTransportForLevel(CloudVariables.ElevatorLevel))));
            lblElevatorManagerName.SetText(elevatorManager.name);
            lblElevatorManagerTier.SetText(getTierFromValue(elevatorManager.tier));
            lblElevatorManagerEffectDuration.SetText(string.Format(durationTemplate, elevatorManager.ability_duration));
            lblElevatorManagerEffectDescription.SetText(getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE.ELEVATOR, elevatorManager.ability_type));
            lblElevatorManagerEffectMultiplier.SetText(getAbilityMultiplierFromValue(elevatorManager.ability_type, elevatorManager.ability_multiplier));
            imgElevatorManagerEffect.sprite = sprManagerEffects[elevatorManager.ability_type];
        }
        else
        {
            setElevatorNotAssigned();
        }

        // The total comes already formatted from getSumOfAllFloorsTotalProduction and only gets
        // the per-second suffix here.
        lblFloorsTotalProduction.SetText(string.Format(transportationPerSecondTemplate, getSumOfAllFloorsTotalProduction()));

        for (var i = 0; i < CloudVariables.UnlockedFloorsLevels.Length; i++)
        {
            if (CloudVariables.UnlockedFloorsLevels[i] > 0)
            {
                // The floor index i is passed on so that the row's labels, production and
                // activation button all refer to this floor.
                GameObject floorManagerInstance = Instantiate(FloorManagerPrefab, CompanyOverviewContainer);
                setFloorManagerItemProperties(floorManagerInstance, i);
                assignedManagers++;
            }
        }

        // This starts the single shared enumerator created in Start. The popup must be closed
        // through closeCompanyOverviewPopup before it is opened again, or rows are duplicated.
        StartCoroutine(updateRoutine);
    }

    /// <summary>
    /// Reverses openCompanyOverviewPopup: the generated floor rows are destroyed and the refresh
    /// coroutine is stopped, leaving its enumerator to be started again on the next open.
    /// </summary>
    public void closeCompanyOverviewPopup()
    {
        cleanUnassignedManagers();
        StopCoroutine(updateRoutine);
    }
    #endregion

    /// <summary>
    /// Removes every container child not named in elementsToAvoidDeleting, which covers both
    /// assigned and Empty rows. Children are collected first and destroyed afterwards, so the
    /// transform list is not changed while it is being enumerated; Unity's Destroy takes effect at
    /// the end of the frame.
    /// </summary>
    private void cleanUnassignedManagers()
    {
        List<GameObject> childList = new List<GameObject>();
        foreach (Transform tr in CompanyOverviewContainer)
        {
            if (!elementsToAvoidDeleting.Contains(tr.gameObject.name))
            {
                childList.Add(tr.gameObject);
            }
        }
        childList.ForEach(child => Destroy(child));
    }

    /// <summary>
    /// Fills one floor row from that floor's assignment. An assigned row gets an avatar, labels, an
    /// effect sprite and a button that activates this floor, and is renamed to the manager id so
    /// the update coroutine can find the manager again. An unassigned row gets placeholder text,
    /// hidden progress bars and the name Empty, so the coroutine skips it.
    /// </summary>
    private void setFloorManagerItemProperties(GameObject managerInstance, int floorIndex)
    {
        if (CloudVariables.FloorAsignedManagers[floorIndex] > 0)
        {
            Manager manager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, CloudVariables.FloorAsignedManagers[floorIndex]);

            Image[] managerImages = managerInstance.GetComponentsInChildren<Image>();
            for (var i = 0; i < managerImages.Length; i++)
            {
                // Widgets are found by child object name, so these names must match the prefab
                // exactly.
                if (managerImages[i].gameObject.name.CompareTo("Img_Avatar") == 0)
                {
                    int avatarIndex = manager.avatar == 2 ? 1 : 0;
                    switch (manager.tier)
                    {
                        case 0:
                            managerImages[i].sprite = sprManagerAvatars[avatarIndex];
                            break;
                        case 1:
                            managerImages[i].sprite = sprManagerAvatars[2 + avatarIndex];
                            break;
                        case 2:
                            managerImages[i].sprite = sprManagerAvatars[4 + avatarIndex];
                            break;
                    }
                }
                else if (managerImages[i].gameObject.name.CompareTo("Img_Effect") == 0)
                {
                    managerImages[i].sprite = sprManagerEffects[manager.ability_type];
                }
            }

            TextMeshProUGUI[] managerTexts = managerInstance.GetComponentsInChildren<TextMeshProUGUI>();
            for (var i = 0; i < managerTexts.Length; i++)
            {
                // The label named Lbl_Elevator_Level holds the floor number and level text in this
                // row.
                if (managerTexts[i].gameObject.name.CompareTo("Lbl_Elevator_Level") == 0)
                {
                    managerTexts[i].SetText(string.Format(floorLevelTemplate, floorIndex + 1, CloudVariables.UnlockedFloorsLevels[floorIndex]));
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_Name") == 0)
                {
                    managerTexts[i].SetText(manager.name);
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_Rank") == 0)
                {
                    managerTexts[i].SetText(getTierFromValue(manager.tier));
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_EffectDuration") == 0)
                {
                    managerTexts[i].SetText(string.Format(durationTemplate, manager.ability_duration));
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_EffectDescription") == 0)
                {
                    managerTexts[i].SetText(getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE.FLOOR, manager.ability_type));
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_EffectMultiplier") == 0)
                {
                    managerTexts[i].SetText(getAbilityMultiplierFromValue(manager.ability_type, manager.ability_multiplier));
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_Floor_Production") == 0)
                {
                    managerTexts[i].SetText(string.Format(transportationPerSecondTemplate,
                        BigNumberFormatter.shortNotation(FloorManager.Instance.getFloorExtractionForLevel(floorIndex, CloudVariables.UnlockedFloorsLevels[floorIndex]))));
                }
            }

            Button btnEffect = managerInstance.GetComponentInChildren<Button>();
            // The lambda captures this call's floorIndex, so each row's button activates its own
            // floor; the floor number is passed one-based.
            btnEffect.onClick.AddListener(() => GUI_ActivateFloorManager(floorIndex+1));

            // The row name becomes the manager id, which UpdateAbilitiesProgress reads back with
            // int.Parse.
            managerInstance.name = manager.id.ToString();
        }
        else
        {
            Image[] managerImages = managerInstance.GetComponentsInChildren<Image>();
            for (var i = 0; i < managerImages.Length; i++)
            {
                if (managerImages[i].gameObject.name.CompareTo("Img_Avatar") == 0)
                {
                    managerImages[i].sprite = sprUnassignedAvatar;
                }
                else if (managerImages[i].gameObject.name.CompareTo("Progress_BG") == 0)
                {
                    managerImages[i].color = col_Transparent;
                }
                else if (managerImages[i].gameObject.name.CompareTo("Progress_FG") == 0)
                {
                    managerImages[i].color = col_Transparent;
                }
            }

            TextMeshProUGUI[] managerTexts = managerInstance.GetComponentsInChildren<TextMeshProUGUI>();
            for (var i = 0; i < managerTexts.Length; i++)
            {
                if (managerTexts[i].gameObject.name.CompareTo("Lbl_Elevator_Level") == 0)
                {
                    managerTexts[i].SetText(string.Format(floorLevelTemplate, floorIndex + 1, CloudVariables.UnlockedFloorsLevels[floorIndex]));
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_Name") == 0)
                {
                    managerTexts[i].SetText("Manager not assigned");
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_Rank") == 0)
                {
                    managerTexts[i].SetText(string.Empty);
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_EffectDuration") == 0)
                {
                    managerTexts[i].SetText(string.Empty);
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_EffectDescription") == 0)
                {
                    managerTexts[i].SetText(string.Empty);
                }
                else if (managerTexts[i].gameObject.name.CompareTo("Lbl_Floor_Production") == 0)
                {
                    managerTexts[i].SetText(string.Format(transportationPerSecondTemplate,
                        BigNumberFormatter.shortNotation(FloorManager.Instance.getFloorExtractionForLevel(floorIndex, CloudVariables.UnlockedFloorsLevels[floorIndex]))));
                }
            }

            // Empty is the marker UpdateAbilitiesProgress uses to skip rows that have no manager.
            managerInstance.name = "Empty";
        }
    }

    /// <summary>
    /// Adds the extraction of each floor with an unlocked level above zero, at that level, then
    /// formats the sum with BigNumberFormatter.shortNotation. With no unlocked floor the sum is 0.
    /// </summary>
    private string getSumOfAllFloorsTotalProduction()
    {
        double totalProduction = 0;
        for (var i = 0; i < CloudVariables.UnlockedFloorsLevels.Length; i++)
        {
            if (CloudVariables.UnlockedFloorsLevels[i] > 0)
            {
                totalProduction += FloorManager.Instance.getFloorExtractionForLevel(i, CloudVariables.UnlockedFloorsLevels[i]);
            }
        }

        return BigNumberFormatter.shortNotation(totalProduction);
    }

    /// <summary>
    /// Maps tier 0, 1 and 2 to Junior, Senior and Executive; any other value gives an empty string.
    /// </summary>
    private string getTierFromValue(int tierNumber)
    {
        string tier = string.Empty;

        switch (tierNumber)
        {
            case 0:
                tier = "Junior";
                break;
            case 1:
                tier = "Senior";
                break;
            case 2:
                tier = "Executive";
                break;
        }

        return tier;
    }

    /// <summary>
    /// Basement and elevator share one set of labels and floors use another, the two sets differing
    /// for ability types 1 and 2. An unknown ability type or manager type gives an empty string.
    /// </summary>
    private string getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE type, int abilityType)
    {
        string description = string.Empty;
        switch (type)
        {
            case ManagerLoader.MANAGER_TYPE.GROUND_FLOOR:
            case ManagerLoader.MANAGER_TYPE.ELEVATOR:
                switch (abilityType)
                {
                    case 0: // Cost Reduction
                        description = "Upgrade Cost:";
                        break;
                    case 1: // Speed increase
                        description = "Movement Speed:";
                        break;
                    case 2: // Transportation Multiplier
                        description = "Loading Speed:";
                        break;
                }

                break;
            case ManagerLoader.MANAGER_TYPE.FLOOR:
                switch (abilityType)
                {
                    case 0: // Cost Reduction
                        description = "Upgrade Cost:";
                        break;
                    case 1: // Speed increase
                        description = "Assembly Speed:";
                        break;
                    case 2: // Transportation Multiplier
                        description = "Prodution Value:";
                        break;
                }

                break;
        }

        return description;
    }

    /// <summary>
    /// Type 0 is shown as a percentage reduction computed from how far the multiplier is below 1,
    /// so 0.75 becomes -25%. Every other type shows the raw multiplier with an x, so 2 becomes 2x.
    /// </summary>
    private string getAbilityMultiplierFromValue(int abilityType, float multiplier)
    {
        string abilityMultiplier = string.Empty;

        if (abilityType == 0) //cost reduction
        {
            abilityMultiplier = string.Format("-{0}%", (1 - multiplier) * 100);
        }
        else
        {
            abilityMultiplier = string.Format("{0}x", multiplier);
        }

        return abilityMultiplier;
    }

    #region Button Methods

    /// <summary>
    /// Starts every assigned ability that is able to start. Basement and elevator abilities start
    /// only when no running time is left and the manager's cooldown is zero, by setting their
    /// running time to the full duration in seconds. Floor abilities are handed to FloorManager
    /// with one-based floor numbers. The boost sound plays once per call, even when nothing was
    /// started.
    /// </summary>
    public void activateAllAssignedManagers()
    {
        Manager manager;

        if (CloudVariables.BasementAsignedManager > 0)
        {
            manager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, CloudVariables.BasementAsignedManager);
            if (CloudVariables.BasementAbilityRemainingTime == 0 && CloudVariables.BasementAbilityCooldownRemainingTime[manager.id-1] == 0)
            {
                // Duration is stored in minutes, so a 3-minute ability sets 180 seconds; the
                // update coroutine then shows it as running.
                CloudVariables.BasementAbilityRemainingTime = manager.ability_duration * 60;
            }
        }

        if (CloudVariables.ElevatorAsignedManager > 0)
        {
            manager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, CloudVariables.ElevatorAsignedManager);
            if (CloudVariables.ElevatorAbilityRemainingTime == 0 && CloudVariables.ElevatorAbilityCooldownRemainingTime[manager.id-1] == 0)
            {
                CloudVariables.ElevatorAbilityRemainingTime = manager.ability_duration * 60;
            }
        }

        for (var i = 0; i < CloudVariables.FloorAsignedManagers.Length; i++)
        {
            if (CloudVariables.FloorAsignedManagers[i] > 0)
            {
                FloorManager.Instance.ActivateManagerAbility(i + 1);
            }
        }

        uiSfxManager.GUI_PlayManagerBoostActivation();
    }
    
    /// <summary>
    /// Linear search for the first floor index whose assigned manager equals id, returning -1 when
    /// none does. With assignments {0, 7, 3} and id 3 the result is 2.
    /// </summary>
    private int getFloorOfManagerByManagerId(int id)
    {
        int index = -1;
        int i = 0;
        while (i < CloudVariables.FloorAsignedManagers.Length && index == -1)
        {
            if (CloudVariables.FloorAsignedManagers[i] == id)
            {
                index = i;
            }
            i++;
        }

        return index;
    }
    
    /// <summary>
    /// Placeholder state for the basement panel. The transport rate is still shown because it does
    /// not depend on a manager.
    /// </summary>
    private void setBasementNotAssigned()
    {
        imgBasementManagerAvatar.sprite = sprUnassignedAvatar;
        lblBasementTotalTransportation.SetText(string.Format(transportationPerSecondTemplate,
            BigNumberFormatter.shortNotation(GroundFloor.Instance.getOverallTransportPerSecondForLevel(CloudVariables.BasementLevel))));
        lblBasementManagerName.SetText("Manager not assigned");
        lblBasementManagerTier.SetText(string.Empty);
        lblBasementManagerEffectDuration.SetText(string.Empty);
        lblBasementManagerEffectDescription.SetText(string.Empty);
        lblBasementManagerEffectMultiplier.SetText(string.Empty);
    }

    /// <summary>
    /// Same placeholder state for the elevator panel, again keeping its transport rate.
    /// </summary>
    private void setElevatorNotAssigned()
    {
        imgElevatorManagerAvatar.sprite = sprUnassignedAvatar;
        lblElevatorTotalTransportation.SetText(string.Format(transportationPerSecondTemplate,
            BigNumberFormatter.shortNotation(BasementMachine.Instance.getElevatorOverallTransportForLevel(CloudVariables.ElevatorLevel))));
        lblElevatorManagerName.SetText("Manager not assigned");
        lblElevatorManagerTier.SetText(string.Empty);
        lblElevatorManagerEffectDuration.SetText(string.Empty);
        lblElevatorManagerEffectDescription.SetText(string.Empty);
        lblElevatorManagerEffectMultiplier.SetText(string.Empty);
    }
    
    /// <summary>
    /// Takes a one-based floor number, as passed by the row buttons, and forwards it to
    /// FloorManager.
    /// </summary>
    public void GUI_ActivateFloorManager(int floorId)
    {
        FloorManager.Instance.GUI_ActivateManagerAbility(floorId);
    }
    
    #endregion
    
    #endregion
}
