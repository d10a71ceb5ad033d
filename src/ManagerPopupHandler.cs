/*
 * Runs the manager popup for three kinds of workplace: the basement, the elevator and a numbered
 * floor. It reads and writes the hire and assignment arrays kept in CloudVariables. An open method
 * sets the active mode, fills the assigned-manager panel and rebuilds the scroll list of hired,
 * unassigned managers for the selected tab. Update then refreshes the ability and cooldown
 * displays every frame until closeManagerPopup sets the mode back to NONE. Hiring, assigning and
 * unassigning first write the CloudVariables arrays, then notify the matching scene object and
 * animation controller, and then redraw the panel. Manager ids are 1-based: array slots use id -
 * 1, and an assigned value of 0 means no manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Start publishes the instance through the static Instance property. The mode, tab and floor
/// fields then decide which CloudVariables arrays each method reads, so every method after opening
/// depends on those three being set first.
/// </summary>
public class ManagerPopupHandler : MonoBehaviour
{
    #region PUBLIC_REFERENCES

    /// <summary>
    /// Asked to recheck the assignment count after each change that puts a manager on or takes one
    /// off a workplace: a first hire, an assign, an unassign, or a floor hire that fills an empty
    /// floor.
    /// </summary>
    [SerializeField] IdleTimer idleTimer;
    [SerializeField] UI_SFX_Manager uiSfxManager;

    #endregion

    #region PRIVATE_SERIALIZED_VARIABLES

    [Header("Managers Popup")]
    [SerializeField] Image img_AssignedAvatar;
    /// <summary>
    /// These labels, together with the effect, duration, description and multiplier labels below,
    /// are shown or hidden as a group by setActivatedStatusForManagerDescriptions.
    /// lbl_noManagerAssigned always takes the opposite state.
    /// </summary>
    [SerializeField] TextMeshProUGUI lbl_assignedName;
    [SerializeField] TextMeshProUGUI lbl_assignedTier;
    [SerializeField] TextMeshProUGUI lbl_assignedEffect;
    [SerializeField] TextMeshProUGUI lbl_assignedEffectDuration;
    [SerializeField] TextMeshProUGUI lbl_assignedEffectDescription;
    [SerializeField] TextMeshProUGUI lbl_assignedEffectMultiplier;
    /// <summary>
    /// Shows the assigned manager's remaining ability time or remaining cooldown. Update recolours
    /// it and sets its text each frame, and clears it when neither timer is running.
    /// </summary>
    [SerializeField] TextMeshProUGUI lbl_effectStatus;
    [SerializeField] TextMeshProUGUI lbl_unassignedManagerType;
    [SerializeField] TextMeshProUGUI lbl_noManagerAssigned;
    /// <summary>
    /// The same pair of bars shows both states. The foreground is tinted col_ActiveSkill while an
    /// ability runs and col_ActiveCooldown during cooldown, and both bars are hidden when neither
    /// timer is running.
    /// </summary>
    [SerializeField] Image img_progress_BG;
    [SerializeField] Image img_progress_FG;
    /// <summary>
    /// Update hides this each frame unless a manager is assigned and both its remaining and
    /// cooldown times are exactly 0.
    /// </summary>
    [SerializeField] Image img_tapToActivateManagerAbility;
    [SerializeField] Color col_NormalText;
    [SerializeField] Color col_ActiveSkill;
    [SerializeField] Color col_ActiveCooldown;
    /// <summary>
    /// Shown only while the current workplace has an assigned manager. Each set*ManagersGUIValues
    /// method toggles it.
    /// </summary>
    [SerializeField] GameObject unassignButton;
    [SerializeField] TextMeshProUGUI lbl_hireManagerCost;
    /// <summary>
    /// Parent of the list items. setHiredManagerItemProperties renames each item to its manager's
    /// name, and GUI_AssignManager and updateManagerActivityTimers find managers again through that
    /// name.
    /// </summary>
    [SerializeField] Transform hiredManagersContent;
    [SerializeField] GameObject hiredManagerPrefab;
    /// <summary>
    /// Indexed as 2 * tier + offset, where the offset is 1 when avatar is 2 and 0 otherwise. Tiers
    /// 0 to 2 therefore use entries 0 to 5.
    /// </summary>
    [SerializeField] Sprite[] sprManagerAvatars;
    /// <summary>
    /// Indexed directly by the manager's ability_type, which takes the values 0, 1 and 2 in this
    /// class.
    /// </summary>
    [SerializeField] Sprite[] sprManagerEffects;
    [SerializeField] Sprite sprManagerUnassignedAvatar;
    [SerializeField] Sprite sprManagerUnassignedEffect;
    /// <summary>
    /// Indexed by the ACTIVE_TAB value, so entry 0 is LEFT, entry 1 is MIDDLE and entry 2 is RIGHT.
    /// </summary>
    [SerializeField] GameObject[] obj_activatedTabs;
    /// <summary>
    /// The tab-image methods read entries 0 to 17: a block of six per mode, with basement at 0-5,
    /// elevator at 6-11 and floor at 12-17.
    /// </summary>
    [SerializeField] Sprite[] spr_tabIcons;
    /// <summary>
    /// Six images, refilled from spr_tabIcons each time a mode's GUI values are set.
    /// </summary>
    [SerializeField] Image[] img_tabImages;
    /// <summary>
    /// Update only tints this button's Image, white or the button's disabled colour. Whether a hire
    /// actually happens is decided again in GUI_HireManager.
    /// </summary>
    [SerializeField] Button btn_hireManager;

    [Header("Manager Animations Controllers")]
    [SerializeField] ManagerAnimationController groundFloorAnimationController;
    [SerializeField] ManagerAnimationController groundFloorAnimationController_new;
    [SerializeField] ManagerAnimationController elevatorAnimationController;
    [SerializeField] ManagerAnimationController elevatorAnimationController_new;
    /// <summary>
    /// Both floor arrays are indexed by m_activeFloor - 1, so they need at least as many entries as
    /// there are floor numbers passed to openFloorManagersPopup.
    /// </summary>
    [SerializeField] ManagerAnimationController[] floorAnimationController;
    [SerializeField] ManagerAnimationController[] floorAnimationController_new;

    #endregion

    #region GENERAL_VARIABLES

    /// <summary>
    /// The manager last loaded into the assigned panel. Update and
    /// GUI_ActivateCurrentAssignedManagerAbility use auxManager.id - 1 to index the per-manager
    /// cooldown arrays. It is replaced only when a set*ManagersGUIValues call finds an assigned
    /// manager.
    /// </summary>
    private Manager auxManager;

    /// <summary>
    /// NONE stops Update from doing anything. The other values pick which CloudVariables arrays,
    /// cost table and ManagerLoader type are used.
    /// </summary>
    private ACTIVE_MODE m_activeMode;
    /// <summary>
    /// The mode the list and panel were last built for. closeManagerPopup resets only m_activeMode,
    /// so reopening the same workplace type keeps the existing list and skips a rebuild.
    /// </summary>
    private ACTIVE_MODE m_lastActiveMode;

    /// <summary>
    /// The tab whose ability type the unassigned list currently shows.
    /// </summary>
    private ACTIVE_TAB m_activeTab;

    /// <summary>
    /// The 1-based floor number given to openFloorManagersPopup. Every floor array access subtracts
    /// 1 from it.
    /// </summary>
    private int m_activeFloor;

    /// <summary>
    /// Both values are in seconds, and Update resets them to 0 at the start of each frame before
    /// reading them from CloudVariables.
    /// </summary>
    private double abilityRemainingTime;
    private double abilityCooldownTime;

    //PROPERTIES
    public static ManagerPopupHandler Instance { get; private set; }

    //CONST
    private string durationTemplate = "{0}m";
    /// <summary>
    /// The slot receives the result of BigNumberFormatter.getTimeStringFromSeconds. The same
    /// template is used for the assigned panel and for every list item.
    /// </summary>
    private string cooldownTimeTemplate = "Ready in: {0}";
    private string remainingTimeTemplate = "Remaining: {0}";

    /// <summary>
    /// Hire costs are indexed by how many managers of the current kind are already hired. Basement
    /// and elevator each list 7 costs and floors list 25. For example, with 3 floor managers hired
    /// the next one costs floorCosts[3] = 800. When the count reaches the table length,
    /// getCostForNextManager falls back to 100.
    /// </summary>
    private double[] basementCosts = { 10, 70, 1400, 2100000, 4200000000, 21000000000000, 252000000000000000 };
    private double[] elevatorCosts = { 10, 50, 1250, 1250000, 3125000000, 23437500000000, 234375000000000000 };
    private double[] floorCosts = { 10, 20, 30, 800, 3200, 14400, 64800, 291600, 1312200, 5904900, 26572050, 119574225, 538084013, 2421378056, 10896201253, 108962012531, 1089620125313, 10896201253125, 108962012531250, 5448100626562500, 272405031328125000, 2.72405031328125e19, 2.72405031328125e21, 2.72405031328125e23, 2.72405031328125e25 };
    #endregion

    #region MONOBEHAVIOUR_METHODS

    /// <summary>
    /// Instance stays null until this Start runs, because its setter is private and this is the
    /// only place that assigns it.
    /// </summary>
    private void Start()
    {
        Instance = this;

        m_activeMode = ACTIVE_MODE.NONE;
        m_lastActiveMode = m_activeMode;

        m_activeTab = ACTIVE_TAB.LEFT;

        // A placeholder so that auxManager is never null before a manager has been loaded into the
        // panel.
        auxManager = new Manager();
    }

    /// <summary>
    /// Does nothing while the popup is closed. Otherwise, every frame it tints the hire button by
    /// affordability, reads the assigned manager's ability timers for the active mode, draws the
    /// panel state, and then refreshes each list item's cooldown.
    /// </summary>
    private void Update()
    {
        if (m_activeMode != ACTIVE_MODE.NONE)
        {
            //Init vars
            abilityRemainingTime = 0;
            abilityCooldownTime = 0;

            //Enable Hire Button when player can pay
            btn_hireManager.GetComponent<Image>().color = (PlayerManager.Instance.getPlayerMoney() >= this.getCostForNextManager()) ? Color.white : btn_hireManager.colors.disabledColor;

            //Init tap activation image
            img_tapToActivateManagerAbility.enabled = false;

            //Update remaining and cooldown time for current active ability
            switch (m_activeMode)
            {
                // Remaining ability time is stored once per workplace, while cooldown is stored
                // per manager id. A manager therefore keeps its own cooldown after being swapped
                // out.
                case ACTIVE_MODE.BASEMENT:
                    //Update remaining and cooldow time with active mode
                    if (CloudVariables.BasementAsignedManager > 0)
                    {
                        abilityRemainingTime = CloudVariables.BasementAbilityRemainingTime;
                        abilityCooldownTime = CloudVariables.BasementAbilityCooldownRemainingTime[auxManager.id - 1];

                        //Update Tap to activate image if the ability its not working or on cooldown
                        if (abilityRemainingTime == 0 && abilityCooldownTime == 0)
                        {
                            img_tapToActivateManagerAbility.enabled = true;
                        }
                    }
                    break;
                case ACTIVE_MODE.ELEVATOR:
                    //Update remaining and cooldow time with active mode
                    if (CloudVariables.ElevatorAsignedManager > 0)
                    {
                        abilityRemainingTime = CloudVariables.ElevatorAbilityRemainingTime;
                        abilityCooldownTime = CloudVariables.ElevatorAbilityCooldownRemainingTime[auxManager.id - 1];

                        //Update Tap to activate image if the ability its not working or on cooldown
                        if (abilityRemainingTime == 0 && abilityCooldownTime == 0)
                        {
                            img_tapToActivateManagerAbility.enabled = true;
                        }
                    }
                    break;
                case ACTIVE_MODE.FLOOR:
                    //Update remaining and cooldow time with active mode
                    if (CloudVariables.FloorAsignedManagers[m_activeFloor - 1] > 0)
                    {
                        // Remaining time is indexed by the floor slot, but cooldown is indexed by
                        // manager id, so these two lookups use different indices.
                        abilityRemainingTime = CloudVariables.FloorAbilitiesRemainingTime[m_activeFloor - 1];
                        abilityCooldownTime = CloudVariables.FloorAbilitiesCooldownRemainingTime[auxManager.id - 1];

                        //Update Tap to activate image if the ability its not working or on cooldown
                        if (abilityRemainingTime == 0 && abilityCooldownTime == 0)
                        {
                            img_tapToActivateManagerAbility.enabled = true;
                        }
                    }
                    break;
            }

            //Update all ui values with remaining and cooldown vars
            if (abilityRemainingTime > 0)
            {
                //Remaining time is greater than 0. We are processing a skill. Black cooldown and remaining time ui
                img_progress_BG.enabled = true;
                // Remaining time takes precedence. While an ability runs, the bar shows it even if
                // a cooldown value is also set.
                img_progress_FG.enabled = true;

                img_tapToActivateManagerAbility.enabled = false;

                img_progress_FG.color = col_ActiveSkill;
                lbl_effectStatus.color = col_ActiveSkill;
                // Fill is the remaining seconds over the full duration. ability_duration is in
                // minutes, so for a 5-minute ability with 150 s left: 150 / 300 = 0.5.
                img_progress_FG.fillAmount = (float)(abilityRemainingTime / (auxManager.ability_duration * 60));

                lbl_effectStatus.SetText(string.Format(remainingTimeTemplate, BigNumberFormatter.getTimeStringFromSeconds(abilityRemainingTime)));
            }
            else if (abilityCooldownTime > 0)
            {
                //Remaining time its 0 but cooldown time its greater than 0. We are in the manager cooldown time. Active cooldown and remaining time ui
                img_progress_BG.enabled = true;
                img_progress_FG.enabled = true;

                img_tapToActivateManagerAbility.enabled = false;

                img_progress_FG.color = col_ActiveCooldown;
                // Fill grows as cooldown runs down. With ability_cooldown 10 (600 s) and 150 s
                // left: (600 - 150) / 600 = 0.75.
                img_progress_FG.fillAmount = (float)((((auxManager.ability_cooldown * 60) - abilityCooldownTime) / (auxManager.ability_cooldown * 60)));

                lbl_effectStatus.color = col_ActiveCooldown;
                lbl_effectStatus.SetText(string.Format(cooldownTimeTemplate, BigNumberFormatter.getTimeStringFromSeconds(abilityCooldownTime)));
            }
            else
            {
                //Remaining and cooldown time are 0. The skill is not activated. Black cooldown and remaining time ui
                img_progress_BG.enabled = false;
                // Neither timer is running. The bars are hidden and the status text is cleared,
                // and the tap-to-activate image keeps whatever the switch above decided.
                img_progress_FG.enabled = false;

                lbl_effectStatus.SetText(string.Empty);
            }

            //Update hired managers activity ui should be positioned in last part of method beacause the update loops its invalidated
            updateManagerActivityTimers();
        }
    }

    #endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// Acts only when no other popup is showing. The panel and the list are rebuilt only when the
    /// previous mode differed; the same-mode case relies on the earlier build, which hire, assign
    /// and unassign keep current. The tutorial is notified even when the guard blocks the opening.
    /// </summary>
    public void openGroundFloorManagersPopup()
    {
        if (!GUI_Handler.Instance.IS_SHOWING_POPUP)
        {
            m_activeMode = ACTIVE_MODE.BASEMENT;

            if (m_lastActiveMode != m_activeMode)
            {
                // Old items must be cleared before populating, otherwise the previous mode's
                // managers would remain in the list.
                cleanUnassignedManagers();

                // Runs before populateUnassignedManagers, so the assigned id read there matches
                // the panel.
                this.setBasementManagersGUIValues();
                this.populateUnassignedManagers();

                m_lastActiveMode = m_activeMode;
            }

            GUI_Handler.Instance.GUI_OpenManagerPanel();
            uiSfxManager.GUI_PlayStandardClickSfx();
        }

        TutorialManager.Instance.playerOpenedManagerPopup();
    }

    public void openElevatorManagersPopup()
    {
        if (!GUI_Handler.Instance.IS_SHOWING_POPUP)
        {
            m_activeMode = ACTIVE_MODE.ELEVATOR;

            if (m_lastActiveMode != m_activeMode)
            {
                cleanUnassignedManagers();

                this.setElevatorManagersGUIValues();
                this.populateUnassignedManagers();

                m_lastActiveMode = m_activeMode;
            }

            GUI_Handler.Instance.GUI_OpenManagerPanel();
            uiSfxManager.GUI_PlayStandardClickSfx();
        }

        TutorialManager.Instance.playerOpenedManagerPopup();
    }

    /// <summary>
    /// Unlike the other two openers, it refreshes the panel on every call, because the same FLOOR
    /// mode can point at a different floor each time. The list is rebuilt only on a mode change,
    /// since it leaves out managers assigned on any floor and so does not depend on which floor is
    /// open.
    /// </summary>
    public void openFloorManagersPopup(int floorId)
    {
        if (!GUI_Handler.Instance.IS_SHOWING_POPUP)
        {
            m_activeMode = ACTIVE_MODE.FLOOR;

            // Must be set before setFloorManagersGUIValues, which indexes the floor arrays with
            // it.
            m_activeFloor = floorId;

            if (m_lastActiveMode != m_activeMode)
            {
                cleanUnassignedManagers();

                this.populateUnassignedManagers();

                m_lastActiveMode = m_activeMode;
            }

            this.setFloorManagersGUIValues();

            GUI_Handler.Instance.GUI_OpenManagerPanel();
            uiSfxManager.GUI_PlayStandardClickSfx();
        }

        TutorialManager.Instance.playerOpenedManagerPopup();
    }

    #endregion

    #region PRIVATE_METHODS

    /// <summary>
    /// Children are gathered into a list first and then destroyed. Unity's Destroy takes effect at
    /// the end of the frame, so the destroyed items still count as children of hiredManagersContent
    /// until then.
    /// </summary>
    private void cleanUnassignedManagers()
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in hiredManagersContent) children.Add(child.gameObject);
        children.ForEach(child => Destroy(child));
    }

    /// <summary>
    /// Fills the tab icons, the assigned-manager panel and the hire-cost label for the basement. It
    /// is called on opening, after a hire, and after each assign or unassign so the panel follows
    /// CloudVariables.BasementAsignedManager.
    /// </summary>
    private void setBasementManagersGUIValues()
    {
        //Tabs ui
        setBasementTabImages();

        //Assigned manager ui
        if (CloudVariables.BasementAsignedManager > 0)
        {
            //Manager prefab sprite
            Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, CloudVariables.BasementAsignedManager);
            // Keeping this manager in auxManager is what lets Update index the cooldown array with
            // its id.
            auxManager = tmpManager;

            // Avatar sprite index example: a tier 1 manager with avatar 2 gets offset 1 and uses
            // sprManagerAvatars[2 + 1] = entry 3. With any other avatar value it would use entry
            // 2.
            int sexIndex = (auxManager.avatar == 2) ? 1 : 0;

            // A tier outside 0 to 2 matches no case and leaves the avatar sprite unchanged.
            switch (tmpManager.tier)
            {
                case 0:
                    img_AssignedAvatar.sprite = sprManagerAvatars[0 + sexIndex];
                    break;
                case 1:
                    img_AssignedAvatar.sprite = sprManagerAvatars[2 + sexIndex];
                    break;
                case 2:
                    img_AssignedAvatar.sprite = sprManagerAvatars[4 + sexIndex];
                    break;
            }

            //Manager name
            lbl_assignedName.SetText(tmpManager.name);

            //Manager title
            lbl_assignedTier.SetText(this.getTierFromValue(tmpManager.tier));

            //Manager duration
            lbl_assignedEffectDuration.SetText(string.Format(durationTemplate, tmpManager.ability_duration));

            //Manager ability description
            lbl_assignedEffectDescription.SetText(this.getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, tmpManager.ability_type));

            //Manager ability multiplier
            lbl_assignedEffectMultiplier.SetText(this.getAbilityMultiplierFromValue(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, tmpManager.ability_type, tmpManager.ability_multiplier));

            // Shows the labels just filled and hides the no-manager label.
            this.setActivatedStatusForManagerDescriptions(true);
            unassignButton.SetActive(true);
        }
        else
        {
            // Only the avatar sprite is reset. The old label texts remain but are hidden by the
            // status call below.
            img_AssignedAvatar.sprite = sprManagerUnassignedAvatar;

            this.setActivatedStatusForManagerDescriptions(false);
            unassignButton.SetActive(false);
        }

        //Cost associated for the manager
        if (getHiredManagers() < CloudVariables.BasementHiredManager.Length)
        {
            // The label shows the cost only while a free hire slot remains. With every slot taken
            // it shows "--".
            lbl_hireManagerCost.SetText(BigNumberFormatter.shortNotation(getCostForNextManager()));
        }
        else
        {
            lbl_hireManagerCost.SetText("--");
        }
    }

    /// <summary>
    /// The elevator counterpart of setBasementManagersGUIValues. It reads ElevatorAsignedManager
    /// and ElevatorHiredManager and loads managers with the ELEVATOR type.
    /// </summary>
    private void setElevatorManagersGUIValues()
    {
        //Tabs ui
        setElevatorTabImages();

        //Assigned manager ui
        if (CloudVariables.ElevatorAsignedManager > 0)
        {
            //Manager prefab sprite
            Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, CloudVariables.ElevatorAsignedManager);
            // Keeping this manager in auxManager is what lets Update index the elevator cooldown
            // array with its id.
            auxManager = tmpManager;

            int sexIndex = (auxManager.avatar == 2) ? 1 : 0;

            switch (tmpManager.tier)
            {
                case 0:
                    img_AssignedAvatar.sprite = sprManagerAvatars[0 + sexIndex];
                    break;
                case 1:
                    img_AssignedAvatar.sprite = sprManagerAvatars[2 + sexIndex];
                    break;
                case 2:
                    img_AssignedAvatar.sprite = sprManagerAvatars[4 + sexIndex];
                    break;
            }

            //Manager name
            lbl_assignedName.SetText(tmpManager.name);

            //Manager title
            lbl_assignedTier.SetText(this.getTierFromValue(tmpManager.tier));

            //Manager duration
            lbl_assignedEffectDuration.SetText(string.Format(durationTemplate, tmpManager.ability_duration));

            //Manager ability description
            lbl_assignedEffectDescription.SetText(this.getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE.ELEVATOR, tmpManager.ability_type));

            //Manager ability multiplier
            lbl_assignedEffectMultiplier.SetText(this.getAbilityMultiplierFromValue(ManagerLoader.MANAGER_TYPE.ELEVATOR, tmpManager.ability_type, tmpManager.ability_multiplier));

            this.setActivatedStatusForManagerDescriptions(true);
            unassignButton.SetActive(true);
        }
        else
        {
            img_AssignedAvatar.sprite = sprManagerUnassignedAvatar;

            this.setActivatedStatusForManagerDescriptions(false);
            unassignButton.SetActive(false);
        }

        //Cost associated for the manager
        if (getHiredManagers() < CloudVariables.ElevatorHiredManager.Length)
        {
            lbl_hireManagerCost.SetText(BigNumberFormatter.shortNotation(getCostForNextManager()));
        }
        else
        {
            lbl_hireManagerCost.SetText("--");
        }
    }

    /// <summary>
    /// The floor counterpart. The assigned manager comes from FloorAsignedManagers at m_activeFloor
    /// - 1, so the floor number must already be set.
    /// </summary>
    private void setFloorManagersGUIValues()
    {
        //Tabs ui
        setFloorTabImages();

        //Assigned manager Ui
        if (CloudVariables.FloorAsignedManagers[m_activeFloor - 1] > 0)
        {
            //Manager prefab sprite
            Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, CloudVariables.FloorAsignedManagers[m_activeFloor - 1]);
            auxManager = tmpManager;

            int sexIndex = (auxManager.avatar == 2) ? 1 : 0;

            switch (tmpManager.tier)
            {
                case 0:
                    img_AssignedAvatar.sprite = sprManagerAvatars[0 + sexIndex];
                    break;
                case 1:
                    img_AssignedAvatar.sprite = sprManagerAvatars[2 + sexIndex];
                    break;
                case 2:
                    img_AssignedAvatar.sprite = sprManagerAvatars[4 + sexIndex];
                    break;
            }

            //Manager name
            lbl_assignedName.SetText(tmpManager.name);

            //Manager title
            lbl_assignedTier.SetText(this.getTierFromValue(tmpManager.tier));

            //Manager duration
            lbl_assignedEffectDuration.SetText(string.Format(durationTemplate, tmpManager.ability_duration));

            //Manager ability description
            lbl_assignedEffectDescription.SetText(this.getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE.FLOOR, tmpManager.ability_type));

            //Manager ability multiplier
            lbl_assignedEffectMultiplier.SetText(this.getAbilityMultiplierFromValue(ManagerLoader.MANAGER_TYPE.FLOOR, tmpManager.ability_type, tmpManager.ability_multiplier));

            this.setActivatedStatusForManagerDescriptions(true);
            unassignButton.SetActive(true);
        }
        else
        {
            img_AssignedAvatar.sprite = sprManagerUnassignedAvatar;

            this.setActivatedStatusForManagerDescriptions(false);
            unassignButton.SetActive(false);
        }

        //Cost associated for the manager
        if (getHiredManagers() < CloudVariables.FloorHiredManagers.Length)
        {
            lbl_hireManagerCost.SetText(BigNumberFormatter.shortNotation(getCostForNextManager()));
        }
        else
        {
            lbl_hireManagerCost.SetText("--");
        }
    }

    /// <summary>
    /// Instantiates one list item for each hired manager of the active mode who is not assigned
    /// here and whose ability type belongs to the active tab. It also sets the list heading to that
    /// tab's ability description. Callers clear the list first.
    /// </summary>
    private void populateUnassignedManagers()
    {
        GameObject tmpGameObject;

        switch (m_activeMode)
        {
            case ACTIVE_MODE.BASEMENT:
                // The heading uses the tab's ability type, mapped back through
                // getManagerTypeFromActiveTab.
                lbl_unassignedManagerType.SetText(getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, this.getManagerTypeFromActiveTab()));

                for (int i = 0; i < CloudVariables.BasementHiredManager.Length; i++)
                {
                    // Skips the manager assigned here. With no manager assigned the value is 0, so
                    // the comparison is against -1 and no slot is skipped.
                    if (i != CloudVariables.BasementAsignedManager - 1)
                    {
                        if (CloudVariables.BasementHiredManager[i] == 1)
                        {
                            Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, i + 1);

                            // The tab order differs from the ability numbering. Ability 0 shows on
                            // MIDDLE, 1 on LEFT, 2 on RIGHT. Keep this in step with
                            // getManagerTypeFromActiveTab and doesHiredManagerGoesInActiveTab.
                            if ((tmpManager.ability_type == 0 && m_activeTab == ACTIVE_TAB.MIDDLE) || (tmpManager.ability_type == 1 && m_activeTab == ACTIVE_TAB.LEFT) || (tmpManager.ability_type == 2 && m_activeTab == ACTIVE_TAB.RIGHT))
                            {
                                tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                                setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, (i + 1));
                            }
                        }
                    }
                }
                break;
            case ACTIVE_MODE.ELEVATOR:
                // The elevator heading is set from the tab's ability type in the same way as the
                // basement heading.
                lbl_unassignedManagerType.SetText(getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE.ELEVATOR, this.getManagerTypeFromActiveTab()));

                for (int i = 0; i < CloudVariables.ElevatorHiredManager.Length; i++)
                {
                    // Skips the manager assigned to the elevator. With none assigned the
                    // comparison is against -1 and nothing is skipped.
                    if (i != CloudVariables.ElevatorAsignedManager - 1)
                    {
                        if (CloudVariables.ElevatorHiredManager[i] == 1)
                        {
                            Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, i + 1);

                            if ((tmpManager.ability_type == 0 && m_activeTab == ACTIVE_TAB.MIDDLE) || (tmpManager.ability_type == 1 && m_activeTab == ACTIVE_TAB.LEFT) || (tmpManager.ability_type == 2 && m_activeTab == ACTIVE_TAB.RIGHT))
                            {
                                tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                                setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.ELEVATOR, (i + 1));
                            }
                        }
                    }
                }
                break;
            case ACTIVE_MODE.FLOOR:
                lbl_unassignedManagerType.SetText(getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE.FLOOR, this.getManagerTypeFromActiveTab()));

                for (int i = 0; i < CloudVariables.FloorHiredManagers.Length; i++)
                {
                    //Manager not assigned in current floor and the manager its hired and is displayed in active ui tab
                    if (CloudVariables.FloorHiredManagers[i] == 1)
                    {
                        // A floor manager may be assigned on any floor, so every floor's slot is
                        // searched for id i + 1. A manager placed on another floor is left out,
                        // not just the one on the open floor.
                        bool assignedToOtherFloor = false;
                        for (int j = 0; j < CloudVariables.FloorAsignedManagers.Length; j++)
                        {
                            if (CloudVariables.FloorAsignedManagers[j] == (i + 1))
                            {
                                assignedToOtherFloor = true;
                            }
                        }

                        if (!assignedToOtherFloor)
                        {
                            Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, i + 1);

                            if ((tmpManager.ability_type == 0 && m_activeTab == ACTIVE_TAB.MIDDLE) || (tmpManager.ability_type == 1 && m_activeTab == ACTIVE_TAB.LEFT) || (tmpManager.ability_type == 2 && m_activeTab == ACTIVE_TAB.RIGHT))
                            {
                                tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                                setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.FLOOR, (i + 1));
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Tier names for the numbers 0 to 2. Any other number gives an empty string.
    /// </summary>
    private string getTierFromValue(int tierNumber)
    {
        string txtValue = string.Empty;

        switch (tierNumber)
        {
            case 0:
                txtValue = "Junior";
                break;
            case 1:
                txtValue = "Senior";
                break;
            case 2:
                txtValue = "Executive";
                break;
        }
        return txtValue;
    }

    /// <summary>
    /// Ability 0 has the same text for every workplace. Abilities 1 and 2 are worded one way for
    /// the basement and elevator and another way for floors. An unknown type or ability gives an
    /// empty string.
    /// </summary>
    private string getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE type, int abilityType)
    {
        string txtValue = string.Empty;

        switch (type)
        {
            case ManagerLoader.MANAGER_TYPE.GROUND_FLOOR:
            case ManagerLoader.MANAGER_TYPE.ELEVATOR:
                switch (abilityType)
                {
                    case 0:
                        txtValue = "Upgrade Cost";
                        break;
                    case 1:
                        txtValue = "Speed";
                        break;
                    case 2:
                        txtValue = "Loading Speed";
                        break;
                }
                break;

            case ManagerLoader.MANAGER_TYPE.FLOOR:
                switch (abilityType)
                {
                    case 0:
                        txtValue = "Upgrade Cost";
                        break;
                    case 1:
                        txtValue = "Assembly Line Speed";
                        break;
                    case 2:
                        txtValue = "Production Value";
                        break;
                }
                break;
        }

        return txtValue;
    }

    /// <summary>
    /// Ability 0 is shown as a reduction and the others as a factor. For example, multiplier 0.5 on
    /// ability 0 gives (1 - 0.5) * 100 = 50, shown as "-50%"; multiplier 2 on ability 1 gives "2x".
    /// </summary>
    private string getAbilityMultiplierFromValue(ManagerLoader.MANAGER_TYPE type, int abilityType, float multiplier)
    {
        string txtValue = string.Empty;

        if (abilityType == 0)
        {
            txtValue = string.Format("-{0}%", (1 - multiplier) * 100);
        }
        else
        {
            txtValue = string.Format("{0}x", multiplier);
        }

        return txtValue;
    }

    /// <summary>
    /// Starts from 100 and replaces it with the table entry for the active mode when the hired
    /// count is still within the table. With mode NONE, or past the end of the table, the result
    /// stays 100.
    /// </summary>
    private double getCostForNextManager()
    {
        double hireCost = 100;

        int hiredManagers = getHiredManagers();
        switch (m_activeMode)
        {
            case ACTIVE_MODE.BASEMENT:
                if (hiredManagers < basementCosts.Length)
                {
                    hireCost = basementCosts[hiredManagers];
                }
                break;
            case ACTIVE_MODE.ELEVATOR:
                if (hiredManagers < elevatorCosts.Length)
                {
                    hireCost = elevatorCosts[hiredManagers];
                }
                break;
            case ACTIVE_MODE.FLOOR:
                if (hiredManagers < floorCosts.Length)
                {
                    hireCost = floorCosts[hiredManagers];
                }
                break;
        }

        return hireCost;
    }

    /// <summary>
    /// Counts the slots of the active mode's hire array that are greater than 0. The result is 0
    /// when the mode is NONE.
    /// </summary>
    private int getHiredManagers()
    {
        int count = 0;
        switch (m_activeMode)
        {
            case ACTIVE_MODE.BASEMENT:
                for (int i = 0; i < CloudVariables.BasementHiredManager.Length; i++)
                {
                    if (CloudVariables.BasementHiredManager[i] > 0)
                    {
                        count++;
                    }
                }
                break;
            case ACTIVE_MODE.ELEVATOR:
                for (int i = 0; i < CloudVariables.ElevatorHiredManager.Length; i++)
                {
                    if (CloudVariables.ElevatorHiredManager[i] > 0)
                    {
                        count++;
                    }
                }
                break;
            case ACTIVE_MODE.FLOOR:
                for (int i = 0; i < CloudVariables.FloorHiredManagers.Length; i++)
                {
                    if (CloudVariables.FloorHiredManagers[i] > 0)
                    {
                        count++;
                    }
                }
                break;
        }

        return count;
    }

    #endregion

    #region PUBLIC_CALLBACK_METHODS

    /// <summary>
    /// Button handler for the hire button. It uses the cost computed before any change, then
    /// charges the player and hires in the active mode.
    /// </summary>
    public void GUI_HireManager()
    {
        double cost = this.getCostForNextManager();

        switch (m_activeMode)
        {
            case ACTIVE_MODE.BASEMENT:
                // Needs both enough money and a free slot. If either is missing, the same branch
                // plays the negative sound and shows the not-enough-cash message.
                if (PlayerManager.Instance.getPlayerMoney() >= cost && getHiredManagers() < CloudVariables.BasementHiredManager.Length)
                {
                    // Coins are removed before hireBasementManager runs. That method checks
                    // capacity again, but this check has already passed.
                    PlayerManager.Instance.removeCoins(cost);

                    this.hireBasementManager();

                    FirebaseNotificationsHandler.Instance.OnPlayerHiredManager(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR);
                }
                else
                {
                    uiSfxManager.playNegativeSfx();
                    GUI_Handler.Instance.ShowNotEnoughCash();
                }
                break;
            // Same money and free-slot test for the elevator. The coins are removed before
            // hireElevatorManager runs.
            case ACTIVE_MODE.ELEVATOR:
                if (PlayerManager.Instance.getPlayerMoney() >= cost && getHiredManagers() < CloudVariables.ElevatorHiredManager.Length)
                {
                    PlayerManager.Instance.removeCoins(cost);

                    this.hireElevatorManager();

                    FirebaseNotificationsHandler.Instance.OnPlayerHiredManager(ManagerLoader.MANAGER_TYPE.ELEVATOR);
                }
                else
                {
                    uiSfxManager.playNegativeSfx();
                    GUI_Handler.Instance.ShowNotEnoughCash();
                }
                break;
            // Same test for floors. The hired count is shared across all floors, not counted per
            // floor.
            case ACTIVE_MODE.FLOOR:
                if (PlayerManager.Instance.getPlayerMoney() >= cost && getHiredManagers() < CloudVariables.FloorHiredManagers.Length)
                {
                    PlayerManager.Instance.removeCoins(cost);

                    this.hireFloorManager();

                    FirebaseNotificationsHandler.Instance.OnPlayerHiredManager(ManagerLoader.MANAGER_TYPE.FLOOR);
                }
                else
                {
                    uiSfxManager.playNegativeSfx();
                    GUI_Handler.Instance.ShowNotEnoughCash();
                }
                break;
        }
    }

    /// <summary>
    /// Marks one more basement manager as hired. The first hire overall is assigned and activated
    /// at once. A later hire is added to the list if its ability matches the active tab; otherwise
    /// the tab switches to the one where it belongs. The panel is then redrawn.
    /// </summary>
    private void hireBasementManager()
    {
        if (getHiredManagers() < CloudVariables.BasementHiredManager.Length)
        {
            // With nothing hired yet, slot 0 is taken without drawing, so the first basement
            // manager is always id 1.
            int randomManagerId = 0;
            if (getHiredManagers() > 0) //If there is at least 1 manager hired we ensure get a new available manager
            {
                // The draw repeats until it lands on an unhired slot. The capacity check above
                // guarantees at least one such slot exists, so the loop ends.
                while (CloudVariables.BasementHiredManager[randomManagerId] != 0)
                {
                    randomManagerId = UnityEngine.Random.Range(0, CloudVariables.BasementHiredManager.Length);
                }
            }

            // Set before the count is read again below, so a count of 1 means this was the first
            // hire.
            CloudVariables.BasementHiredManager[randomManagerId] = 1;

            //If the player hires the first one, assign it automatically and update GUI. Otherwise add it in the scroll view list with the lastest updates
            if (getHiredManagers() == 1)
            {
                // Ids are stored 1-based, so slot 0 becomes assigned id 1.
                CloudVariables.BasementAsignedManager = randomManagerId + 1;

                Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, randomManagerId + 1);
                this.activateGroundManager(tmpManager);

                //Update wallet skill information
                GroundFloor.Instance.assignManager(tmpManager);

                //Check new managers for idle engagement
                idleTimer.checkAtLeastThreeManagersAssigned();

                FirebaseNotificationsHandler.Instance.OnFtfFirstGroundFloorManager();
            }
            else
            {
                //Check manager animation type to verify if it should be created on active tab
                Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, randomManagerId + 1);
                // Uses the same ability-to-tab rule as populateUnassignedManagers, adding the item
                // to the visible list only when the tab matches.
                if ((tmpManager.ability_type == 0 && m_activeTab == ACTIVE_TAB.MIDDLE) || (tmpManager.ability_type == 1 && m_activeTab == ACTIVE_TAB.LEFT) || (tmpManager.ability_type == 2 && m_activeTab == ACTIVE_TAB.RIGHT))
                {
                    GameObject tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                    setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, (randomManagerId + 1));
                }
                else
                {
                    //Switch na aba ativa que tenha sido criado o novo personagem
                    int managerType = -1;
                    // Maps the ability to the tab index: 0 gives 1 (MIDDLE), 1 gives 0 (LEFT), 2
                    // gives 2 (RIGHT). GUI_ManagerTabSelected then rebuilds the list, which
                    // includes the new manager because it is already marked hired and not
                    // assigned.
                    switch (tmpManager.ability_type)
                    {
                        case 0:
                            managerType = 1;
                            break;
                        case 1:
                            managerType = 0;
                            break;
                        case 2:
                            managerType = 2;
                            break;
                    }

                    this.GUI_ManagerTabSelected(managerType);
                }
            }

            //Update gui
            this.setBasementManagersGUIValues();

            // The tutorial and the sound run only when a hire actually took place inside the
            // capacity guard.
            TutorialManager.Instance.playerHiredManager();

            uiSfxManager.GUI_PlayManagerOverview();
        }
    }

    /// <summary>
    /// The elevator counterpart of hireBasementManager. The first hire is assigned to the elevator
    /// and BasementMachine is notified.
    /// </summary>
    private void hireElevatorManager()
    {
        if (getHiredManagers() < CloudVariables.ElevatorHiredManager.Length)
        {
            int randomManagerId = 0;
            // With no elevator manager hired yet, slot 0 is used directly, so the first elevator
            // manager is id 1.
            if (getHiredManagers() > 0) //If there is at least 1 manager hired we ensure get a new available manager
            {
                while (CloudVariables.ElevatorHiredManager[randomManagerId] != 0)
                {
                    randomManagerId = UnityEngine.Random.Range(0, CloudVariables.ElevatorHiredManager.Length);
                }
            }

            CloudVariables.ElevatorHiredManager[randomManagerId] = 1;

            //If the player hires the first one, assign it automatically and update GUI. Otherwise add it in the scroll view list with the lastest updates
            if (getHiredManagers() == 1)
            {
                CloudVariables.ElevatorAsignedManager = randomManagerId + 1;

                Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, randomManagerId + 1);
                this.activateElevatorManager(tmpManager);

                //Update elevator skill information
                BasementMachine.Instance.assignManager(tmpManager);

                //Check new managers for idle engagement
                idleTimer.checkAtLeastThreeManagersAssigned();

                FirebaseNotificationsHandler.Instance.OnFtfFirstElevatorManager();
            }
            else
            {
                //Check manager animation type to verify if it should be created on active tab
                Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, randomManagerId + 1);
                // Same tab rule. If the new manager belongs to another tab, the else branch
                // switches to it.
                if ((tmpManager.ability_type == 0 && m_activeTab == ACTIVE_TAB.MIDDLE) || (tmpManager.ability_type == 1 && m_activeTab == ACTIVE_TAB.LEFT) || (tmpManager.ability_type == 2 && m_activeTab == ACTIVE_TAB.RIGHT))
                {
                    GameObject tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                    setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.ELEVATOR, (randomManagerId + 1));
                }
                else
                {
                    //Switch na aba ativa que tenha sido criado o novo personagem
                    int managerType = -1;
                    switch (tmpManager.ability_type)
                    {
                        case 0:
                            managerType = 1;
                            break;
                        case 1:
                            managerType = 0;
                            break;
                        case 2:
                            managerType = 2;
                            break;
                    }

                    this.GUI_ManagerTabSelected(managerType);
                }
            }

            //Update gui
            this.setElevatorManagersGUIValues();

            TutorialManager.Instance.playerHiredManager();

            uiSfxManager.GUI_PlayManagerOverview();
        }
    }

    /// <summary>
    /// The floor version. The first floor manager overall is assigned to the open floor. Later
    /// hires also fill the open floor if it has no manager; otherwise they go into the list or
    /// cause a tab switch.
    /// </summary>
    private void hireFloorManager()
    {
        if (getHiredManagers() < CloudVariables.FloorHiredManagers.Length)
        {
            int randomManagerId = 0;
            if (getHiredManagers() > 0) //If there is at least 1 manager hired we ensure get a new available manager
            {
                // The draw loop ends because of the capacity check at the top of the method.
                while (CloudVariables.FloorHiredManagers[randomManagerId] != 0)
                {
                    randomManagerId = UnityEngine.Random.Range(0, CloudVariables.FloorHiredManagers.Length);
                }
            }

            CloudVariables.FloorHiredManagers[randomManagerId] = 1;

            //If the player hires the first one, assign it automatically and update GUI. Otherwise add it in the scroll view list with the lastest updates
            if (getHiredManagers() == 1)
            {
                // m_activeFloor must be a valid floor number here, because the slot index is
                // m_activeFloor - 1.
                CloudVariables.FloorAsignedManagers[m_activeFloor - 1] = randomManagerId + 1;

                Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, randomManagerId + 1);
                this.activateFloorManager(tmpManager);

                //Update floors skill information
                FloorManager.Instance.assignManager(m_activeFloor - 1, tmpManager);

                //Check new managers for idle engagement
                idleTimer.checkAtLeastThreeManagersAssigned();

                FirebaseNotificationsHandler.Instance.OnFtfFirstFloorManager();
            }
            else
            {
                //Verify if the floor has active manager. If dont, assign it.
                if (CloudVariables.FloorAsignedManagers[m_activeFloor - 1] == 0)
                {
                    // A second or later hire still goes straight onto the open floor when that
                    // floor is empty, so it never enters the list.
                    CloudVariables.FloorAsignedManagers[m_activeFloor - 1] = randomManagerId + 1;

                    Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, randomManagerId + 1);
                    this.activateFloorManager(tmpManager);

                    //Update floors skill information
                    FloorManager.Instance.assignManager(m_activeFloor - 1, tmpManager);

                    //Check new managers for idle engagement
                    idleTimer.checkAtLeastThreeManagersAssigned();
                }
                else
                {
                    //Check manager animation type to verify if it should be created on active tab
                    Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, randomManagerId + 1);
                    if ((tmpManager.ability_type == 0 && m_activeTab == ACTIVE_TAB.MIDDLE) || (tmpManager.ability_type == 1 && m_activeTab == ACTIVE_TAB.LEFT) || (tmpManager.ability_type == 2 && m_activeTab == ACTIVE_TAB.RIGHT))
                    {
                        GameObject tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                        setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.FLOOR, (randomManagerId + 1));
                    }
                    else
                    {
                        //Switch na aba ativa que tenha sido criado o novo personagem
                        int managerType = -1;
                        switch (tmpManager.ability_type)
                        {
                            case 0:
                                managerType = 1;
                                break;
                            case 1:
                                managerType = 0;
                                break;
                            case 2:
                                managerType = 2;
                                break;
                        }

                        this.GUI_ManagerTabSelected(managerType);
                    }
                }
            }

            //Update gui
            this.setFloorManagersGUIValues();

            TutorialManager.Instance.playerHiredManager();

            uiSfxManager.GUI_PlayManagerOverview();
        }
    }

    /// <summary>
    /// Fills a list item. Child Images and labels are matched by their GameObject names, so a
    /// prefab child with a different name is left as it is. The item is then renamed to the
    /// manager's name, and its button is wired to GUI_AssignManager with this manager's id.
    /// </summary>
    private void setHiredManagerItemProperties(GameObject managerInstance, ManagerLoader.MANAGER_TYPE managerType, int managerId)
    {
        //Manager prefab sprite
        Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(managerType, managerId);
        // GetComponentsInChildren also returns an Image on the item's root object. That Image is
        // matched by name in the same way as the children.
        Image[] allImages = managerInstance.GetComponentsInChildren<Image>();
        for (int i = 0; i < allImages.Length; i++)
        {
            if (allImages[i].gameObject.name.CompareTo("Img_Avatar") == 0)
            {
                // Same sprite index rule as the assigned panel: 2 * tier, plus 1 when avatar is 2.
                int sexIndex = (tmpManager.avatar == 2) ? 1 : 0;

                switch (tmpManager.tier)
                {
                    case 0:
                        allImages[i].sprite = sprManagerAvatars[0 + sexIndex];
                        break;
                    case 1:
                        allImages[i].sprite = sprManagerAvatars[2 + sexIndex];
                        break;
                    case 2:
                        allImages[i].sprite = sprManagerAvatars[4 + sexIndex];
                        break;
                }
            }
            else if (allImages[i].gameObject.name.CompareTo("Img_Effect") == 0)
            {
                // The effect icon follows the ability type, so sprManagerEffects needs an entry
                // for each ability type used.
                allImages[i].sprite = sprManagerEffects[tmpManager.ability_type];
            }
        }

        //Manager name && ability description params
        TextMeshProUGUI[] allLabels = managerInstance.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < allLabels.Length; i++)
        {
            if (allLabels[i].gameObject.name.CompareTo("Lbl_Name") == 0)
            {
                allLabels[i].SetText(tmpManager.name);
            }
            else if (allLabels[i].gameObject.name.CompareTo("Lbl_Rank") == 0)
            {
                allLabels[i].SetText(this.getTierFromValue(tmpManager.tier));
            }
            else if (allLabels[i].gameObject.name.CompareTo("Lbl_EffectDuration") == 0)
            {
                allLabels[i].SetText(string.Format(durationTemplate, tmpManager.ability_duration));
            }
            else if (allLabels[i].gameObject.name.CompareTo("Lbl_EffectDescription") == 0)
            {
                allLabels[i].SetText(this.getAbilityDescriptionFromValue(managerType, tmpManager.ability_type));
            }
            else if (allLabels[i].gameObject.name.CompareTo("Lbl_EffectDescriptionMultiplier") == 0)
            {
                // Formats the multiplier in the same way as the assigned panel, so the list and
                // the panel show the same text for the same manager.
                allLabels[i].SetText(this.getAbilityMultiplierFromValue(managerType, tmpManager.ability_type, tmpManager.ability_multiplier));
            }
        }

        //Instance name
        managerInstance.name = tmpManager.name;

        //Button params
        managerInstance.GetComponentInChildren<Button>().onClick.AddListener(() => { this.GUI_AssignManager(tmpManager.id); });
    }

    /// <summary>
    /// Button handler wired to list items. The chosen manager replaces any current one. The
    /// previous manager goes back into the list if its tab is showing, the panel is redrawn, the
    /// animation is switched, and the chosen item is removed from the list by name.
    /// </summary>
    public void GUI_AssignManager(int managerId)
    {
        switch (m_activeMode)
        {
            case ACTIVE_MODE.BASEMENT:
                //Update wallet skill information
                Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, managerId);
                // The scene object receives the new manager before CloudVariables is updated,
                // while the old assigned id is still readable below.
                GroundFloor.Instance.assignManager(tmpManager);

                //Add to list the previous assigned manager before chance with the current assigned manager
                if (CloudVariables.BasementAsignedManager != 0 && doesHiredManagerGoesInActiveTab(m_activeMode, ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, CloudVariables.BasementAsignedManager).ability_type))
                {
                    // Re-adds the outgoing manager's item. This must happen before the assigned id
                    // is overwritten, because the id is read from it.
                    GameObject tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                    setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, CloudVariables.BasementAsignedManager);
                }

                //Set new manager as assigne manager and update gui
                CloudVariables.BasementAsignedManager = managerId;
                // Redraws the panel for the new manager, which also sets auxManager to the new
                // manager.
                this.setBasementManagersGUIValues();

                //Activate manager in floor and remove the gui element
                this.activateGroundManager(tmpManager);
                // Finds the list item by the manager's name, which setHiredManagerItemProperties
                // gave it. Unity's Destroy removes it at the end of the frame.
                Destroy(GameObject.Find(tmpManager.name));

                //Check for for idle engagement
                idleTimer.checkAtLeastThreeManagersAssigned();
                break;

            case ACTIVE_MODE.ELEVATOR:
                //Update elevator skill information
                tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, managerId);
                // The elevator case follows the same order: notify BasementMachine, re-add the
                // outgoing manager, store the new id, redraw the panel, switch the animation, and
                // remove the item.
                BasementMachine.Instance.assignManager(tmpManager);

                //Add to list the previous assigned manager before chance with the current assigned manager
                if (CloudVariables.ElevatorAsignedManager != 0 && doesHiredManagerGoesInActiveTab(m_activeMode, ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, CloudVariables.ElevatorAsignedManager).ability_type))
                {
                    GameObject tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                    setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.ELEVATOR, CloudVariables.ElevatorAsignedManager);
                }

                //Set new manager as assigne manager and update gui
                CloudVariables.ElevatorAsignedManager = managerId;
                this.setElevatorManagersGUIValues();

                //Activate manager in floor and remove the gui element
                this.activateElevatorManager(tmpManager);
                Destroy(GameObject.Find(tmpManager.name));

                //Check for for idle engagement
                idleTimer.checkAtLeastThreeManagersAssigned();
                break;

            case ACTIVE_MODE.FLOOR:
                //Update floors skill information
                tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, managerId);
                // FloorManager takes the 0-based floor index here.
                FloorManager.Instance.assignManager(m_activeFloor - 1, tmpManager);

                //Add to list the previous assigned manager before chance with the current assigned manager
                if (CloudVariables.FloorAsignedManagers[m_activeFloor - 1] != 0 && doesHiredManagerGoesInActiveTab(m_activeMode, ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, CloudVariables.FloorAsignedManagers[m_activeFloor - 1]).ability_type))
                {
                    // Re-adds the manager leaving this floor, using the floor slot before it is
                    // overwritten.
                    GameObject tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                    setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.FLOOR, CloudVariables.FloorAsignedManagers[m_activeFloor - 1]);
                }

                //Set new manager as assigne manager and update gui
                CloudVariables.FloorAsignedManagers[m_activeFloor - 1] = managerId;
                this.setFloorManagersGUIValues();

                //Activate manager in floor and remove the gui element
                this.activateFloorManager(tmpManager);
                // Items are looked up by name only, so two managers with the same name would make
                // the lookup ambiguous.
                Destroy(GameObject.Find(tmpManager.name));

                //Check for for idle engagement
                idleTimer.checkAtLeastThreeManagersAssigned();
                break;
        }

        uiSfxManager.GUI_PlayManagerOverview();
    }

    /// <summary>
    /// Turns off both ground-floor controllers and then turns on one, so at most one manager
    /// animation shows. Avatar 1 uses the first controller and any other avatar uses the _new one.
    /// </summary>
    private void activateGroundManager(Manager tmpManager)
    {
        groundFloorAnimationController.deactivateManager();
        groundFloorAnimationController_new.deactivateManager();

        if (tmpManager.avatar == 1)
        {
            groundFloorAnimationController.activateManager(tmpManager);
        }
        else
        {
            groundFloorAnimationController_new.activateManager(tmpManager);
        }
    }

    /// <summary>
    /// Same two-controller switch for the elevator.
    /// </summary>
    private void activateElevatorManager(Manager tmpManager)
    {
        elevatorAnimationController.deactivateManager();
        elevatorAnimationController_new.deactivateManager();

        if (tmpManager.avatar == 1)
        {
            elevatorAnimationController.activateManager(tmpManager);
        }
        else
        {
            elevatorAnimationController_new.activateManager(tmpManager);
        }
    }

    /// <summary>
    /// Same switch on the controllers for the open floor, at index m_activeFloor - 1.
    /// </summary>
    private void activateFloorManager(Manager tmpManager)
    {
        floorAnimationController[m_activeFloor - 1].deactivateManager();
        floorAnimationController_new[m_activeFloor - 1].deactivateManager();

        if (tmpManager.avatar == 1)
        {
            floorAnimationController[m_activeFloor - 1].activateManager(tmpManager);
        }
        else
        {
            floorAnimationController_new[m_activeFloor - 1].activateManager(tmpManager);
        }
    }

    /// <summary>
    /// Button handler for the unassign button, which is shown only while a manager is assigned. It
    /// notifies the scene object, returns the manager to the list if its tab is showing, clears the
    /// assigned id, redraws the panel, and turns off both animation controllers.
    /// </summary>
    public void GUI_UnassignManager()
    {
        switch (m_activeMode)
        {
            case ACTIVE_MODE.BASEMENT:
                //Update wallet skill based of new assigned manager
                Manager tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, CloudVariables.BasementAsignedManager);
                // The manager was loaded before this call, so the tab check below can still use
                // its ability type.
                GroundFloor.Instance.unassignManager();

                //Add to list the previous unassigned manager
                if (doesHiredManagerGoesInActiveTab(m_activeMode, tmpManager.ability_type))
                {
                    GameObject tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                    // The item is built from the id before it is cleared below.
                    setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.GROUND_FLOOR, CloudVariables.BasementAsignedManager);
                }

                //Set new manager as assigne manager and update gui
                CloudVariables.BasementAsignedManager = 0;
                // With the id now 0, the redraw shows the unassigned state and hides the unassign
                // button.
                this.setBasementManagersGUIValues();

                //Deactivate character animator from floor
                groundFloorAnimationController.deactivateManager();
                groundFloorAnimationController_new.deactivateManager();
                break;

            case ACTIVE_MODE.ELEVATOR:
                //Update wallet skill based of new assigned manager
                tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.ELEVATOR, CloudVariables.ElevatorAsignedManager);
                // Elevator version. It follows the same order as the basement case.
                BasementMachine.Instance.unassignManager();

                //Add to list the previous unassigned manager
                if (doesHiredManagerGoesInActiveTab(m_activeMode, tmpManager.ability_type))
                {
                    GameObject tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                    setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.ELEVATOR, CloudVariables.ElevatorAsignedManager);
                }

                //Set new manager as assigne manager and update gui
                CloudVariables.ElevatorAsignedManager = 0;
                this.setElevatorManagersGUIValues();

                //Deactivate element animator from floor
                elevatorAnimationController.deactivateManager();
                elevatorAnimationController_new.deactivateManager();
                break;

            case ACTIVE_MODE.FLOOR:
                //Update floor skill based of new assigned manager
                tmpManager = ManagerLoader.Instance.getManagerValuesForId(ManagerLoader.MANAGER_TYPE.FLOOR, CloudVariables.FloorAsignedManagers[m_activeFloor - 1]);
                // FloorManager takes the 0-based floor index, matching assignManager.
                FloorManager.Instance.unassignManager(m_activeFloor - 1);

                //Add to list the previous unassigned manager
                if (doesHiredManagerGoesInActiveTab(m_activeMode, tmpManager.ability_type))
                {
                    GameObject tmpGameObject = Instantiate(hiredManagerPrefab, hiredManagersContent);
                    setHiredManagerItemProperties(tmpGameObject, ManagerLoader.MANAGER_TYPE.FLOOR, CloudVariables.FloorAsignedManagers[m_activeFloor - 1]);
                }

                //Set new manager as assigne manager and update gui
                CloudVariables.FloorAsignedManagers[m_activeFloor - 1] = 0;
                // The floor slot is now 0, so the redraw shows the no-manager state for this
                // floor.
                this.setFloorManagersGUIValues();

                //Deactivate character animator from floor
                floorAnimationController[m_activeFloor - 1].deactivateManager();
                floorAnimationController_new[m_activeFloor - 1].deactivateManager();
                break;
        }

        //Check new managers for idle engagement
        idleTimer.checkAtLeastThreeManagersAssigned();
    }

    /// <summary>
    /// Only the active mode is cleared. m_lastActiveMode keeps its value, so reopening the same
    /// mode reuses the list and the panel as they were left.
    /// </summary>
    public void closeManagerPopup()
    {
        m_activeMode = ACTIVE_MODE.NONE;
        TutorialManager.Instance.playerClosedManagerPopup();
    }

    //General GUI
    public void GUI_ManagerTabSelected(int tabIndex)
    {
        // The index is cast directly to ACTIVE_TAB, so 0 is LEFT, 1 is MIDDLE and 2 is RIGHT. The
        // hire methods pass values in this range.
        m_activeTab = (ACTIVE_TAB)tabIndex;

        for (int i = 0; i < obj_activatedTabs.Length; i++)
        {
            obj_activatedTabs[i].SetActive(false);
        }

        // tabIndex must also be a valid index into obj_activatedTabs. Only that one entry ends up
        // active.
        obj_activatedTabs[tabIndex].SetActive(true);

        // Rebuilds the list for the new tab using the current mode.
        this.cleanUnassignedManagers();
        this.populateUnassignedManagers();

        uiSfxManager.GUI_PlayStandardClickSfx();
    }

    private void setBasementTabImages()
    {
        // Takes the basement block of icons (0-5). The first three images get entries 0, 2 and 4,
        // and the last three get 1, 3 and 5.
        img_tabImages[0].sprite = spr_tabIcons[0];
        img_tabImages[1].sprite = spr_tabIcons[2];
        img_tabImages[2].sprite = spr_tabIcons[4];
        img_tabImages[3].sprite = spr_tabIcons[1];
        img_tabImages[4].sprite = spr_tabIcons[3];
        img_tabImages[5].sprite = spr_tabIcons[5];
    }

    private void setElevatorTabImages()
    {
        // The elevator block, entries 6-11, uses the same even-then-odd order.
        img_tabImages[0].sprite = spr_tabIcons[6];
        img_tabImages[1].sprite = spr_tabIcons[8];
        img_tabImages[2].sprite = spr_tabIcons[10];
        img_tabImages[3].sprite = spr_tabIcons[7];
        img_tabImages[4].sprite = spr_tabIcons[9];
        img_tabImages[5].sprite = spr_tabIcons[11];
    }

    private void setFloorTabImages()
    {
        // The floor block, entries 12-17, uses the same order.
        img_tabImages[0].sprite = spr_tabIcons[12];
        img_tabImages[1].sprite = spr_tabIcons[14];
        img_tabImages[2].sprite = spr_tabIcons[16];
        img_tabImages[3].sprite = spr_tabIcons[13];
        img_tabImages[4].sprite = spr_tabIcons[15];
        img_tabImages[5].sprite = spr_tabIcons[17];
    }

    /// <summary>
    /// The inverse of the tab rule used for the list: MIDDLE gives ability 0, LEFT gives 1, RIGHT
    /// gives 2. The -1 default is returned only for a tab value outside the enum.
    /// </summary>
    private int getManagerTypeFromActiveTab()
    {
        int abilityType = -1;

        if (m_activeTab == ACTIVE_TAB.MIDDLE)
        {
            abilityType = 0;
        }
        else if (m_activeTab == ACTIVE_TAB.LEFT)
        {
            abilityType = 1;
        }
        else if (m_activeTab == ACTIVE_TAB.RIGHT)
        {
            abilityType = 2;
        }

        return abilityType;
    }

    /// <summary>
    /// Called every frame from Update. For each list item it looks up the manager by the item's
    /// name and draws that manager's cooldown bar and "Ready in" text, or hides them when the
    /// cooldown is 0.
    /// </summary>
    private void updateManagerActivityTimers()
    {
        // The count is read once. Items destroyed earlier in this frame are still children, so
        // they are processed too.
        int hiredManagers = hiredManagersContent.childCount;

        GameObject tmpChild;
        Manager tmpManager;
        ManagerLoader.MANAGER_TYPE managerType = ManagerLoader.MANAGER_TYPE.GROUND_FLOOR;

        switch (m_activeMode)
        {
            case ACTIVE_MODE.BASEMENT:
                managerType = ManagerLoader.MANAGER_TYPE.GROUND_FLOOR;
                break;
            case ACTIVE_MODE.ELEVATOR:
                managerType = ManagerLoader.MANAGER_TYPE.ELEVATOR;
                break;
            case ACTIVE_MODE.FLOOR:
                managerType = ManagerLoader.MANAGER_TYPE.FLOOR;
                break;
        }

        for (int i = 0; i < hiredManagers; i++)
        {
            tmpChild = hiredManagersContent.GetChild(i).gameObject;
            // Depends on the item having been renamed to the manager's name in
            // setHiredManagerItemProperties.
            tmpManager = ManagerLoader.Instance.getManagerValuesForName(managerType, tmpChild.name);
            double tmpManagercooldownTime = getCurrentAbilityCooldownTime(tmpManager.id);

            Image[] images = tmpChild.GetComponentsInChildren<Image>();
            for (int j = 0; j < images.Length; j++)
            {
                if (images[j].gameObject.name.CompareTo("Progress_FG") == 0)
                {
                    if (tmpManagercooldownTime > 0)
                    {
                        images[j].enabled = true;
                        // The same fill formula as the assigned panel's cooldown bar. For example,
                        // a cooldown of 10 minutes with 300 s left gives (600 - 300) / 600 = 0.5.
                        images[j].fillAmount = (float)(((tmpManager.ability_cooldown * 60) - tmpManagercooldownTime) / (tmpManager.ability_cooldown * 60));
                    }
                    else
                    {
                        images[j].enabled = false;
                    }
                }
                else if (images[j].gameObject.name.CompareTo("Progress_BG") == 0)
                {
                    if (tmpManagercooldownTime > 0)
                    {
                        images[j].enabled = true;
                    }
                    else
                    {
                        images[j].enabled = false;
                    }
                }
            }

            TextMeshProUGUI[] allLabels = tmpChild.GetComponentsInChildren<TextMeshProUGUI>();
            for(int j = 0; j < allLabels.Length; j++)
            {
                // Only this label is updated. The other labels keep the text set when the item was
                // created.
                if(allLabels[j].gameObject.name.CompareTo("Lbl_RemainingTime") == 0)
                {
                    if(tmpManagercooldownTime > 0)
                    {
                        allLabels[j].SetText(string.Format(cooldownTimeTemplate, BigNumberFormatter.getTimeStringFromSeconds(tmpManagercooldownTime)));
                    }
                    else
                    {
                        allLabels[j].SetText(string.Empty);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the remaining cooldown in seconds for manager id in the active mode, reading slot id
    /// - 1. An id of 0 or less, or mode NONE, returns 0.
    /// </summary>
    private double getCurrentAbilityCooldownTime(int id)
    {
        double cooldown = 0;

        if (id > 0)
        {
            switch (m_activeMode)
            {
                case ACTIVE_MODE.BASEMENT:
                    cooldown = CloudVariables.BasementAbilityCooldownRemainingTime[id - 1];
                    break;
                case ACTIVE_MODE.ELEVATOR:
                    cooldown = CloudVariables.ElevatorAbilityCooldownRemainingTime[id - 1];
                    break;
                case ACTIVE_MODE.FLOOR:
                    cooldown = CloudVariables.FloorAbilitiesCooldownRemainingTime[id - 1];
                    break;
            }
        }

        return cooldown;
    }

    /// <summary>
    /// Applies the same ability-to-tab rule in all three modes: 0 on MIDDLE, 1 on LEFT, 2 on RIGHT.
    /// Mode NONE returns false.
    /// </summary>
    private bool doesHiredManagerGoesInActiveTab(ACTIVE_MODE mode, int abilityType)
    {
        bool result = false;

        switch (mode)
        {
            case ACTIVE_MODE.BASEMENT:
                result = ((abilityType == 0 && m_activeTab == ACTIVE_TAB.MIDDLE) || (abilityType == 1 && m_activeTab == ACTIVE_TAB.LEFT) || (abilityType == 2 && m_activeTab == ACTIVE_TAB.RIGHT));
                break;
            case ACTIVE_MODE.ELEVATOR:
                result = ((abilityType == 0 && m_activeTab == ACTIVE_TAB.MIDDLE) || (abilityType == 1 && m_activeTab == ACTIVE_TAB.LEFT) || (abilityType == 2 && m_activeTab == ACTIVE_TAB.RIGHT));
                break;
            case ACTIVE_MODE.FLOOR:
                result = ((abilityType == 0 && m_activeTab == ACTIVE_TAB.MIDDLE) || (abilityType == 1 && m_activeTab == ACTIVE_TAB.LEFT) || (abilityType == 2 && m_activeTab == ACTIVE_TAB.RIGHT));
                break;
        }

        return result;
    }

    /// <summary>
    /// Shows or hides the six assigned-manager labels together, so the panel never shows only part
    /// of a manager's details.
    /// </summary>
    private void setActivatedStatusForManagerDescriptions(bool status)
    {
        lbl_assignedName.enabled = status;
        lbl_assignedTier.enabled = status;
        lbl_assignedEffect.enabled = status;
        lbl_assignedEffectDuration.enabled = status;
        lbl_assignedEffectDescription.enabled = status;
        lbl_assignedEffectMultiplier.enabled = status;

        // The no-manager message is visible exactly when the details are hidden.
        lbl_noManagerAssigned.enabled = !status;
    }

    /// <summary>
    /// Handler for the tap-to-activate image. It repeats Update's checks and starts the assigned
    /// manager's ability only when a manager is assigned and both its remaining and cooldown times
    /// are 0.
    /// </summary>
    public void GUI_ActivateCurrentAssignedManagerAbility()
    {
        switch (m_activeMode)
        {
            case ACTIVE_MODE.BASEMENT:
                if (CloudVariables.BasementAsignedManager > 0)
                {
                    abilityRemainingTime = CloudVariables.BasementAbilityRemainingTime;
                    // Uses auxManager, which the panel redraw set to the assigned manager, to
                    // index the cooldown array.
                    abilityCooldownTime = CloudVariables.BasementAbilityCooldownRemainingTime[auxManager.id - 1];

                    if (abilityRemainingTime == 0 && abilityCooldownTime == 0)
                    {
                        GroundFloor.Instance.GUI_ActivateManagerAbility();
                    }
                }
                break;
            case ACTIVE_MODE.ELEVATOR:
                if (CloudVariables.ElevatorAsignedManager > 0)
                {
                    abilityRemainingTime = CloudVariables.ElevatorAbilityRemainingTime;
                    abilityCooldownTime = CloudVariables.ElevatorAbilityCooldownRemainingTime[auxManager.id - 1];

                    if (abilityRemainingTime == 0 && abilityCooldownTime == 0)
                    {
                        BasementMachine.Instance.GUI_ActivateManagerAbility();
                    }
                }
                break;
            case ACTIVE_MODE.FLOOR:
                if (CloudVariables.FloorAsignedManagers[m_activeFloor - 1] > 0)
                {
                    abilityRemainingTime = CloudVariables.FloorAbilitiesRemainingTime[m_activeFloor - 1];
                    abilityCooldownTime = CloudVariables.FloorAbilitiesCooldownRemainingTime[auxManager.id - 1];

                    if (abilityRemainingTime == 0 && abilityCooldownTime == 0)
                    {
                        // Here the 1-based floor number is passed, whereas assignManager and
                        // unassignManager receive m_activeFloor - 1.
                        FloorManager.Instance.GUI_ActivateManagerAbility(m_activeFloor);
                    }
                }
                break;
        }
    }

    #endregion

    #region ENUMERATORS

    /// <summary>
    /// NONE means the popup is closed. Update and every mode switch treat it as "do nothing".
    /// </summary>
    private enum ACTIVE_MODE
    {
        NONE,
        BASEMENT,
        ELEVATOR,
        FLOOR
    }

    /// <summary>
    /// The underlying values 0, 1 and 2 are used as tab indices by GUI_ManagerTabSelected and
    /// obj_activatedTabs, and by the hire methods' tab mapping.
    /// </summary>
    private enum ACTIVE_TAB
    {
        LEFT,
        MIDDLE,
        RIGHT
    }
    #endregion
}
