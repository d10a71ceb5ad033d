/*
 * Drives the game's popup panels, floating messages, celebratory signals, settings toggles and
 * shop buttons from one scene object. Popups share one flag and one numeric code for the open
 * popup. Each open method does nothing while a popup is showing, each close method clears both
 * without checking. Opening or closing also fires an animator trigger and reports the step to the
 * tutorial manager, which may read or advance the shared tutorial step array. A toggle sequence
 * entered in settings is compared against a stored pattern when the company overview is opened.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUI_Handler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than Awake, so it stays null until this object's Start has run;
    /// other scripts must not read it earlier.
    /// </summary>
    public static GUI_Handler Instance { get; private set; }
    /// <summary>
    /// Only one popup may be open at a time. Open methods return early while this is true, and
    /// every close method sets it back to false.
    /// </summary>
    public bool IS_SHOWING_POPUP { get; private set; }

    //Panel Animation Parameters
    private string triggerShow = "Show";
    /// <summary>
    /// The "Show" and "Hide" triggers drive the floating message and signal animators. "OpenPanel"
    /// and "ClosePanel" drive the popup panels.
    /// </summary>
    private string triggerHide = "Hide";
    private string triggerOpen = "OpenPanel";
    private string triggerClose = "ClosePanel";

    [SerializeField] private Animator settingsPanelAnimator;
    [SerializeField] private Animator idleCashPanelAnimator;
    [SerializeField] private Animator shopPanelAnimator;
    [SerializeField] private Animator groundFloorPanelAnimator;
    [SerializeField] private Animator elevatorPanelAnimator;
    [SerializeField] private Animator floorPanelAnimator;
    [SerializeField] private Animator managerPanelAnimator;
    [SerializeField] private Animator adboostPanelAnimator;
    [SerializeField] private Animator companyOverviewPanelAnimator;
    [SerializeField] private Animator maxLevelReachedAnimator;
    [SerializeField] private Animator boostInfoAnimator;
    [SerializeField] private Animator boostInventoryAnimator;

    [SerializeField] private UI_SFX_Manager sfxManager;
    [SerializeField] private BasementMachine basementMachine;

    [SerializeField] BoosterLightningAnimSpeed boosterLightningAnimSpeed;
    [SerializeField] BoosterLightningAnimSpeed boosterInventoryLightningAnimSpeed;
    [SerializeField] private ScrollRect scrollRect;

    [SerializeField]
    private RectTransform normalBooster, contentPanel;
    [SerializeField] private TextMeshProUGUI lbl_firstBoosterPrice;

    [SerializeField]
    private GameObject redeemDiamondAnimationObj;

    [SerializeField]
    private Transform topBarTransform, diamondAnimParentTransform;

    //Minimap
    [SerializeField] private GameObject mapElements;

    //Floating Message
    [SerializeField] private TextMeshProUGUI HoverMessage;

    //Shop
    [SerializeField] private BoostShopHandler boostShopHandler;

    //Settings Buttons
    [Header("Settings Buttons")]
    [SerializeField] private Sprite blueButton;
    [SerializeField] private Sprite greenButton;
    [SerializeField] private Image settingsSfxButton, settingsMusicButton;
    [SerializeField] private TextMeshProUGUI settingsSfxLabel, settingsMusicLabel, settingsVersionLabel;
    [SerializeField] private Button btnFacebook, btnInstagram;
    [SerializeField] private GameObject PlayServicesLoggedIn, PlayServicesLoggedOut;
    [SerializeField] private TextMeshProUGUI lblPlayServicesUserName;

    //Affirmative Signals
    [Header("Affirmative Signals")]
    [SerializeField] private Animator affirmativeSignalsAnimator;
    [SerializeField] private Image affirmativeImage;
    [SerializeField] private Sprite[] affirmativeImages;

    /// <summary>
    /// Time of the latest ShowAffirmativeSignal call. The signal coroutine measures its wait from
    /// this value, so each new call pushes the signal back.
    /// </summary>
    private float m_startTime;
    /// <summary>
    /// Stops a second signal coroutine from starting while one is already waiting.
    /// </summary>
    private bool m_isRoutineRunning;
    /// <summary>
    /// Shared by every floating message method. While a message is up, further requests are
    /// dropped, not queued.
    /// </summary>
    private bool isShowingFloatMessage;

    /// <summary>
    /// Code of the open popup, -1 for none: 0 idle cash, 1 settings, 2 shop, 3 ground floor, 4
    /// elevator, 5 floor, 6 manager, 7 ad boost, 8 company overview, 9 boost info, 10 boost
    /// inventory, 11 map.
    /// </summary>
    private int lastOpenedPopup = -1;
    /// <summary>
    /// Floor index recorded when the floor panel opens. The close handler reads it to pick a
    /// tutorial branch, then resets it to -1.
    /// </summary>
    private int lastFloorIndex = -1;

    /// <summary>
    /// Delay in seconds between the last signal request and the signal appearing.
    /// </summary>
    private float m_maxWaitingTime = 0.4f;

    [Header("IAP Offers")]
    [SerializeField] private GameObject diamondsIAPContainer;
    [SerializeField] private GameObject doubleIdleCashOffer;
    [SerializeField] private GameObject doubleIncomeIdleOffer;
    [SerializeField] private GameObject shopConnectionError;

    /// <summary>
    /// Publishes the singleton, starts with no popup open, and shows the app version in settings.
    /// </summary>
    private void Start()
    {
        Instance = this;

        IS_SHOWING_POPUP = false;

        // If either offer has been bought, both offer objects are hidden, not just the one that
        // was bought.
        bool hasPurchasedOffer = IAPManager.Instance.hasPlayerPurchasedDoubleIdleCash()
            || IAPManager.Instance.hasPlayerPurchasedDoubleIncomeIdle();

        doubleIdleCashOffer.SetActive(!hasPurchasedOffer);
        doubleIncomeIdleOffer.SetActive(!hasPurchasedOffer);

        settingsVersionLabel.SetText(Application.version);
    }

    #region Settings Panel

    /// <summary>
    /// Refreshes every settings control from the current state before playing the open animation,
    /// so the panel never shows stale values.
    /// </summary>
    public void GUI_OpenSettingsPanel()
    {
        // The entered toggle sequence is cleared on opening, so a cheat sequence must be entered
        // within a single visit to settings.
        if (!IS_SHOWING_POPUP)
        {
            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 1;

            resetCheatCode();

            // Each social button stays clickable only until its achievement is unlocked.
            btnFacebook.interactable = !PlayGamesScript.Instance.isAchievementUnlocked("YOUR_FACEBOOK_ACHIEVEMENT_ID");
            btnInstagram.interactable = !PlayGamesScript.Instance.isAchievementUnlocked("YOUR_INSTAGRAM_ACHIEVEMENT_ID");

            // The signed-in view needs three things: Play Games initialized, an internet
            // connection, and an authenticated local user. If any one fails, the signed-out view
            // and an empty name are shown.
            if (PlayGamesScript.Instance.isPlayGamesInitialized && InternetChecker.Instance.hasInternetConnection && Social.localUser.authenticated)
            {
                lblPlayServicesUserName.SetText(Social.localUser.userName);
                PlayServicesLoggedIn.SetActive(true);
                PlayServicesLoggedOut.SetActive(false);
            }
            else
            {
                lblPlayServicesUserName.SetText(string.Empty);
                PlayServicesLoggedIn.SetActive(false);
                PlayServicesLoggedOut.SetActive(true);
            }

            string onString = "On";
            string offString = "Off";

            if (!sfxManager.isMuted())
            {
                settingsSfxButton.sprite = greenButton;
                settingsSfxLabel.SetText(onString);
            }
            else
            {
                settingsSfxButton.sprite = blueButton;
                settingsSfxLabel.SetText(offString);
            }

            if (!MusicManager.Instance.IsMuted())
            {
                settingsMusicButton.sprite = greenButton;
                settingsMusicLabel.SetText(onString);
            }
            else
            {
                settingsMusicButton.sprite = blueButton;
                settingsMusicLabel.SetText(offString);
            }

            TutorialManager.Instance.playerOpenedSettingsPopup();

            settingsPanelAnimator.SetTrigger(triggerOpen);

        }

    }

    /// <summary>
    /// Runs without checking which popup is open, and clears the shared popup state.
    /// </summary>
    public void GUI_CloseSettingsPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        settingsPanelAnimator.SetTrigger(triggerClose);

        TutorialManager.Instance.playerClosedSettingsPopup();

        // The entered sequence survives for 3 seconds after closing. That is the window in which
        // opening the company overview can still match it.
        Invoke("resetCheatCode", 3);
    }

    #endregion


    #region Basement Panel

    /// <summary>
    /// Unlike the other open methods, this one does not refuse while a popup is showing. It closes
    /// whichever popup the code names, then marks idle cash as open. It fires no open trigger here.
    /// </summary>
    public void GUI_OpenIdleCashPanel()
    {
        if (IS_SHOWING_POPUP)
        {
            // For example, with code 2 it runs GUI_CloseShopPanel, including that method's
            // tutorial logic. Code 11 fades out the map instead of calling CloseMap.
            switch (lastOpenedPopup)
            {
                case 0:
                    GUI_CloseIdleCashPanel();
                    break;
                case 1:         //Settings
                    GUI_CloseSettingsPanel();
                    break;
                case 2:         //Shop
                    GUI_CloseShopPanel();
                    break;
                case 3:
                    GUI_CloseGroundFloorPanel();
                    break;
                case 4:
                    GUI_CloseElevatorPanel();
                    break;
                case 5:
                    GUI_CloseFloorPanel();
                    break;
                case 6:
                    GUI_CloseManagerPanel();
                    break;
                case 7:
                    GUI_CloseAdBoostPanel();
                    break;
                case 8:
                    GUI_CloseCompanyOverviewPanel();
                    break;
                case 9:
                    GUI_CloseBoostInfoPanel();
                    break;
                case 10:
                    GUI_CloseBoostInventoryPanel();
                    break;
                case 11:
                    MapHandler.Instance.GUI_FadeOut();
                    break;
                default:
                    break;
            }
        }

        // Set after the switch because every close method resets the code to -1 and the flag to
        // false.
        lastOpenedPopup = 0;
        IS_SHOWING_POPUP = true;
    }

    public void GUI_CloseIdleCashPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        idleCashPanelAnimator.SetTrigger(triggerClose);
    }

    #endregion


    #region Shop

    /// <summary>
    /// Before the panel opens, the method sets the price labels, the first booster label and the
    /// visibility of the IAP sections.
    /// </summary>
    public void GUI_OpenShopPanel()
    {
        if(!IS_SHOWING_POPUP)
        {
            boostShopHandler.setLocalizedPriceLabels();
            // The first booster costs "0" until tutorial step 14 is nonzero, after which it shows
            // "200". playerPurchasedFirstBooster applies the same switch while the shop is open.
            if (CloudVariables.TutorialSteps[14] == 0) {
                lbl_firstBoosterPrice.SetText("0");
            } else {
                lbl_firstBoosterPrice.SetText("200");
            }

            bool hasPurchasedOffer = IAPManager.Instance.hasPlayerPurchasedDoubleIdleCash()
                || IAPManager.Instance.hasPlayerPurchasedDoubleIncomeIdle();

            // The error object and the diamond container are exact opposites. Offline or with
            // purchasing not initialized, only the error shows.
            shopConnectionError.SetActive(!InternetChecker.Instance.hasInternetConnection || !IAPManager.Instance.isPurchasingInitialized());
            diamondsIAPContainer.SetActive(InternetChecker.Instance.hasInternetConnection && IAPManager.Instance.isPurchasingInitialized());
            doubleIdleCashOffer.SetActive(!hasPurchasedOffer && InternetChecker.Instance.hasInternetConnection && IAPManager.Instance.isPurchasingInitialized());
            doubleIncomeIdleOffer.SetActive(!hasPurchasedOffer && InternetChecker.Instance.hasInternetConnection && IAPManager.Instance.isPurchasingInitialized());
            scrollRect.vertical = true;

            TutorialManager.Instance.playerOpenedShop();

            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 2;

            shopPanelAnimator.SetTrigger(triggerOpen);
        }
    }

    /// <summary>
    /// Besides closing, this method advances the shop tutorial. Step 16 is set when step 15 is
    /// done. Otherwise, step 13 done with step 14 not done counts as the player not buying a
    /// booster.
    /// </summary>
    public void GUI_CloseShopPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        boosterLightningAnimSpeed.OnShopClosed();
        shopPanelAnimator.SetTrigger(triggerClose);

        if (CloudVariables.TutorialSteps[15] == 1)
        {
            // The first-shop-closed event is sent only while the stored preference getter returns
            // true, and the setter is called right after. Together they limit it to one send.
            if(PlayerPrefsManager.getFirstShopClosed())
            {
                FirebaseNotificationsHandler.Instance.OnFtfFirstShopClosed();
                PlayerPrefsManager.setFirstShopClosed();
            }

            CloudVariables.TutorialSteps[16] = 1;
            TutorialManager.Instance.EvaluateTutorialSteps();
        }
        else if (CloudVariables.TutorialSteps[13] == 1 && CloudVariables.TutorialSteps[14] == 0)
        {
            TutorialManager.Instance.playerDidNotBuyBooster();
        }

        TutorialManager.Instance.playerClosedShop();
    }

    /// <summary>
    /// Called when the first booster is bought, so the label changes without reopening the shop.
    /// </summary>
    public void playerPurchasedFirstBooster()
    {
        lbl_firstBoosterPrice.SetText("200");
    }

    #endregion


    #region Ground Floor

    /// <summary>
    /// Fills the ground floor panel's values before the open animation, so the first frame already
    /// shows current data.
    /// </summary>
    public void GUI_OpenGroundFloorPanel()
    {
        if (!IS_SHOWING_POPUP)
        {
            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 3;

            GroundFloor.Instance.setGUIValuesForLevel(0, 0);

            groundFloorPanelAnimator.SetTrigger(triggerOpen);
            sfxManager.GUI_PlayGroundFloorMenu();

            TutorialManager.Instance.playerOpenedBasementPopup();
        }
    }

    public void GUI_CloseGroundFloorPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        groundFloorPanelAnimator.SetTrigger(triggerClose);

        TutorialManager.Instance.playerClosedBasementPopup();
    }

    #endregion


    #region Elevator

    public void GUI_OpenElevatorPanel()
    {
        if (!IS_SHOWING_POPUP)
        {
            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 4;

            basementMachine.setGUIValuesForLevel(0, 0);

            elevatorPanelAnimator.SetTrigger(triggerOpen);
            sfxManager.GUI_PlayElevator();

            TutorialManager.Instance.playerOpenedElevatorPopup();
        }
    }

    public void GUI_CloseElevatorPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        elevatorPanelAnimator.SetTrigger(triggerClose);

        TutorialManager.Instance.playerClosedElevatorPopup();
    }

    #endregion


    #region Floors

    /// <summary>
    /// The floor index is passed on to FloorManager to fill the panel and is kept for the close
    /// handler.
    /// </summary>
    public void GUI_OpenFloorPanel(int floorIndex)
    {
        if (!IS_SHOWING_POPUP)
        {
            lastFloorIndex = floorIndex;
            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 5;

            FloorManager.Instance.setFloorPanelValues(floorIndex, 0, 1);

            floorPanelAnimator.SetTrigger(triggerOpen);

            TutorialManager.Instance.openedFloorUpgradePanel();
        }
    }

    /// <summary>
    /// Closing floor 0 while tutorial step 7 is done and step 8 is not counts as not upgrading. Any
    /// other close reports a normal close.
    /// </summary>
    public void GUI_CloseFloorPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        floorPanelAnimator.SetTrigger(triggerClose);

        if (lastFloorIndex == 0 && CloudVariables.TutorialSteps[7] == 1 && CloudVariables.TutorialSteps[8] == 0)
        {
            TutorialManager.Instance.playerDidNotUpgradeFloor();
        }
        else
        {
            TutorialManager.Instance.closedFloorUpgradePanel();
        }

        // Reset after the check so a later close without a matching open reads -1.
        lastFloorIndex = -1;
    }

    #endregion


    #region Managers

    public void GUI_OpenManagerPanel()
    {
        if (!IS_SHOWING_POPUP)
        {
            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 6;

            managerPanelAnimator.SetTrigger(triggerOpen);
        }
    }

    /// <summary>
    /// The manager popup handler is told to close as well, so its own state ends together with the
    /// panel.
    /// </summary>
    public void GUI_CloseManagerPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        managerPanelAnimator.SetTrigger(triggerClose);

        ManagerPopupHandler.Instance.closeManagerPopup();
    }

    #endregion


    #region Ad Boost

    public void GUI_OpenAdBoostPanel()
    {
        if (!IS_SHOWING_POPUP)
        {
            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 7;

            adboostPanelAnimator.SetTrigger(triggerOpen);
        }
    }

    public void GUI_CloseAdBoostPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        adboostPanelAnimator.SetTrigger(triggerClose);
    }

    #endregion


    #region Company Overview

    /// <summary>
    /// The cheat check runs before the popup guard, so it is evaluated, and the sequence cleared,
    /// even when this popup cannot open.
    /// </summary>
    public void GUI_OpenCompanyOverviewPanel()
    {
        checkCheatCode();

        if (!IS_SHOWING_POPUP)
        {
            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 8;

            CompanyOverviewHandler.Instance.openCompanyOverviewPopup();
            companyOverviewPanelAnimator.SetTrigger(triggerOpen);

            TutorialManager.Instance.playerOpenedCompanyOverviewPopup();
        }
    }

    public void GUI_CloseCompanyOverviewPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        companyOverviewPanelAnimator.SetTrigger(triggerClose);
        CompanyOverviewHandler.Instance.closeCompanyOverviewPopup();
       
        TutorialManager.Instance.playerClosedCompanyOverviewPopup();
    }

    public void GUI_ActivateAllAssignedManagers()
    {
        CompanyOverviewHandler.Instance.activateAllAssignedManagers();
    }

    #endregion

    #region Floating Messages

    /// <summary>
    /// The floating message methods share one label, one animator and one 2.5 second hide timer.
    /// They differ only in the text.
    /// </summary>
    public void GUI_ShowMaxLevelReachedMessage()
    {
        if (!isShowingFloatMessage)
        {
            string maxLevelReached = "Max level reached";

            HoverMessage.SetText(maxLevelReached);
            maxLevelReachedAnimator.SetTrigger(triggerShow);
            // Invoke looks the method up by name, so renaming GUI_HideMaxLevelReachedMessage
            // breaks every hide timer silently.
            Invoke("GUI_HideMaxLevelReachedMessage", 2.5f);
            isShowingFloatMessage = true;
        }
    }

    /// <summary>
    /// Despite its name, this method shows a manager ability description built from the three
    /// values, not the max level text.
    /// </summary>
    public void ShowMaxLevelReachedMessage(ManagerLoader.MANAGER_TYPE type, int abilityType, float multiplier)
    {
        if (!isShowingFloatMessage)
        {
            HoverMessage.SetText(getAbilityDescriptionFromValue(type,abilityType,multiplier));
            maxLevelReachedAnimator.SetTrigger(triggerShow);
            Invoke("GUI_HideMaxLevelReachedMessage", 2.5f);
            isShowingFloatMessage = true;
        }
    }

    public void ShowNotEnoughCash()
    {
        if (!isShowingFloatMessage)
        {
            string notEnoughCash = "Not Enough Cash";

            HoverMessage.SetText(notEnoughCash);
            maxLevelReachedAnimator.SetTrigger(triggerShow);
            Invoke("GUI_HideMaxLevelReachedMessage", 2.5f);
            isShowingFloatMessage = true;
        }
    }

    public void ShowNotEnoughDiamonds()
    {
        if (!isShowingFloatMessage)
        {
            string notEnoughDiamonds = "Not Enough Diamonds";

            HoverMessage.SetText(notEnoughDiamonds);
            maxLevelReachedAnimator.SetTrigger(triggerShow);
            Invoke("GUI_HideMaxLevelReachedMessage", 2.5f);
            isShowingFloatMessage = true;
        }
    }

    public void ShowFloorInConstruction()
    {
        if (!isShowingFloatMessage)
        {
            string floorInConstructionText = "floor in construction";

            HoverMessage.SetText(floorInConstructionText);
            maxLevelReachedAnimator.SetTrigger(triggerShow);
            Invoke("GUI_HideMaxLevelReachedMessage", 2.5f);
            isShowingFloatMessage = true;
        }
    }

    public void ShowAllManagersActivatedMessage()
    {
        if (!isShowingFloatMessage)
        {
            string allManagersActivated = "All Managers Activated";

            HoverMessage.SetText(allManagersActivated);
            maxLevelReachedAnimator.SetTrigger(triggerShow);
            Invoke("GUI_HideMaxLevelReachedMessage", 2.5f);
            isShowingFloatMessage = true;
        }
    }

    /// <summary>
    /// Clearing the flag here is what allows the next floating message. Calling it early ends the
    /// current message ahead of its timer.
    /// </summary>
    public void GUI_HideMaxLevelReachedMessage()
    {
        isShowingFloatMessage = false;
        maxLevelReachedAnimator.SetTrigger(triggerHide);
    }

    /// <summary>
    /// Builds a label from the manager type and ability index, then appends a suffix from the
    /// multiplier. Ability 0 with multiplier 0.5 gives "Upgrade Cost -50%", since (1 - 0.5) * 100 =
    /// 50. Ability 1 with multiplier 2 gives "Speed 2x".
    /// </summary>
    private string getAbilityDescriptionFromValue(ManagerLoader.MANAGER_TYPE type, int abilityType, float multiplier)
    {
        string description = string.Empty;

        // A type or ability index with no case leaves the label empty, and only the suffix is
        // returned.
        switch (type)
        {
            case ManagerLoader.MANAGER_TYPE.GROUND_FLOOR:
            case ManagerLoader.MANAGER_TYPE.ELEVATOR:
                switch (abilityType)
                {
                    case 0:
                        description = "Upgrade Cost";
                        break;
                    case 1:
                        description = "Speed";
                        break;
                    case 2:
                        description = "Loading Speed";
                        break;
                }
                break;
            case ManagerLoader.MANAGER_TYPE.FLOOR:
                switch (abilityType)
                {
                    case 0:
                        description = "Upgrade Cost";
                        break;
                    case 1:
                        description = "Assembly Line Speed";
                        break;
                    case 2:
                        description = "Production Value";
                        break;
                }
                break;
        }

        // The suffix depends only on abilityType, not on the manager type. Index 0 is shown as a
        // percentage reduction, any other index as a factor.
        if (abilityType == 0)
        {
            description += string.Format(" -{0}%", (1f - multiplier) * 100f);
        }
        else
        {
            description += string.Format(" {0}x", multiplier);
        }

        return description;
    }

    #endregion


    #region Boost Info

    public void GUI_OpenBoostInfoPanel()
    {
        if (!IS_SHOWING_POPUP)
        {
            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 9;

            boostInfoAnimator.SetTrigger(triggerOpen);
        }
    }

    public void GUI_CloseBoostInfoPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        boostInfoAnimator.SetTrigger(triggerClose);
    }

    #endregion


    #region Boost Inventory
    /// <summary>
    /// The first opening marks tutorial step 17 and re-evaluates the tutorial. The first-inventory
    /// event is sent under the same once-only preference rule as the shop event.
    /// </summary>
    public void GUI_OpenBoostInventoryPanel()
    {
        if (!IS_SHOWING_POPUP)
        {
            IS_SHOWING_POPUP = true;
            lastOpenedPopup = 10;

            BoosterInventory.Instance.openInventoryPopup();
            boostInventoryAnimator.SetTrigger(triggerOpen);

            if (CloudVariables.TutorialSteps[17] == 0)
            {
                if (PlayerPrefsManager.getFirstInventoryOpen())
                {
                    FirebaseNotificationsHandler.Instance.OnFtfFirstInventoryOpen();
                    PlayerPrefsManager.setFirstInventoryOpen();
                }

                CloudVariables.TutorialSteps[17] = 1;
                TutorialManager.Instance.EvaluateTutorialSteps();
            }
        }
    }

    /// <summary>
    /// Calls the inventory's own close before the tutorial check, so the inventory state is closed
    /// whichever tutorial branch follows.
    /// </summary>
    public void GUI_CloseBoostInventoryPanel()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        boosterInventoryLightningAnimSpeed.OnShopClosed();
        boostInventoryAnimator.SetTrigger(triggerClose);

        BoosterInventory.Instance.closeInventoryPopup();

        //Player did not boost, go back into the inventory button hover tutorial
        if (CloudVariables.TutorialSteps[18] == 0)
        {
            CloudVariables.TutorialSteps[17] = 0;
            TutorialManager.Instance.EvaluateTutorialSteps();
        }
    }

    #endregion

    #region Settings
    /// <summary>
    /// Records the press in the cheat sequence before toggling, then shows the mute state read back
    /// from the manager rather than flipping the label blindly.
    /// </summary>
    public void GUI_ToggleSfx()
    {
        string onString = "On";
        string offString = "Off";

        // A sound toggle writes 0 into the entered sequence.
        addSoundToCheatCode();

        sfxManager.ToggleSfx();

        if (sfxManager.isMuted())
        {
            settingsSfxButton.sprite = blueButton;
            settingsSfxLabel.SetText(offString);
        }
        else
        {
            settingsSfxButton.sprite = greenButton;
            settingsSfxLabel.SetText(onString);
        }

        sfxManager.GUI_PlayStandardClickSfx();
    }

    /// <summary>
    /// Same flow as GUI_ToggleSfx, but for music. A music toggle writes 1 into the entered
    /// sequence.
    /// </summary>
    public void GUI_ToggleMusic()
    {
        string onString = "On";
        string offString = "Off";

        addMusicToCheatCode();

        MusicManager.Instance.ToggleMusic();

        if (MusicManager.Instance.IsMuted())
        {
            settingsMusicButton.sprite = blueButton;
            settingsMusicLabel.SetText(offString);
        }
        else
        {
            settingsMusicButton.sprite = greenButton;
            settingsMusicLabel.SetText(onString);
        }

        sfxManager.GUI_PlayStandardClickSfx();
    }

    #endregion

    #region Affirmative Signals
    /// <summary>
    /// Requests arriving close together merge into one signal. Calls at 1.0 s and 1.3 s both reset
    /// the start time, and the single signal appears about 0.4 s after the second call, near 1.7 s.
    /// </summary>
    public void ShowAffirmativeSignal()
    {
        m_startTime = Time.time;
        if (!m_isRoutineRunning)
        {
            StartCoroutine(showSignal());
        }
    }

    /// <summary>
    /// Picks a random sprite and the matching voice line. Case n uses sprite index n, so the sprite
    /// array order must match the order of the sound calls below.
    /// </summary>
    private void setRandomSignal()
    {
        // The integer overload of Random.Range excludes its upper bound, so the result lies in 0
        // to Length-1.
        int nextSignal = UnityEngine.Random.Range(0, affirmativeImages.Length);
        // Only indices 0 to 20 have cases. An index with no case leaves the previous sprite in
        // place and plays no sound, but the show trigger still fires.
        switch (nextSignal)
        {
            case 0:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playAccomplishedSfx();
                break;
            case 1:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playAmazingSfx();
                break;
            case 2:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playBrilliantSfx();
                break;
            case 3:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playExcellentSfx();
                break;
            case 4:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playFabulousSfx();
                break;
            case 5:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playFactorytasticSfx();
                break;
            case 6:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playGorgeousSfx();
                break;
            case 7:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playImpressiveSfx();
                break;
            case 8:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playIncredibleSfx();
                break;
            case 9:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playLegendarySfx();
                break;
            case 10:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playMagnificentSfx();
                break;
            case 11:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playMarvellousSfx();
                break;
            case 12:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playOutstandingSfx();
                break;
            case 13:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playPerfectSfx();
                break;
            case 14:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playPhenomenalSfx();
                break;
            case 15:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playSavageSfx();
                break;
            case 16:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playSpectacularSfx();
                break;
            case 17:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playSplendidSfx();
                break;
            case 18:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playSuperawesomeSfx();
                break;
            case 19:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playToTheMoonSfx();
                break;
            case 20:
                affirmativeImage.sprite = affirmativeImages[nextSignal];
                sfxManager.playWonderfulSfx();
                break;
        }
    }

    /// <summary>
    /// Waits frame by frame rather than for a fixed delay, so a later request that moves
    /// m_startTime extends the wait.
    /// </summary>
    IEnumerator showSignal()
    {
        m_isRoutineRunning = true;

        // Re-reads m_startTime every frame. Each new request restarts the 0.4 second countdown.
        while (Time.time - m_startTime < m_maxWaitingTime)
        {
            yield return Yielders.EndOfFrame;
        }

        // The sprite and sound are chosen only after the wait, so exactly one signal plays for a
        // burst of requests.
        setRandomSignal();
        affirmativeSignalsAnimator.SetTrigger(triggerShow);

        m_isRoutineRunning = false;
    }

    #endregion


    #region IAP Buttons

    /// <summary>
    /// Each button handler forwards straight to the matching IAPManager purchase method.
    /// </summary>
    public void GUI_BuyProductDiamondPile()
    {
        IAPManager.Instance.buyProductDiamondPile();
    }
    
    public void GUI_BuyProductDiamondBag()
    {
        IAPManager.Instance.buyProductDiamondBag();
    }

    public void GUI_BuyProductDiamondCrate()
    {
        IAPManager.Instance.buyProductDiamondCrate();
    }

    public void GUI_BuyProductDiamondBarrel()
    {
        IAPManager.Instance.buyProductDiamondBarrel();
    }

    public void GUI_BuyProductDiamondLifttruck()
    {
        IAPManager.Instance.buyProductDiamondLifttruck();
    }

    public void GUI_BuyProductDiamondSafe()
    {
        IAPManager.Instance.buyProductDiamondSafe();
    }

    public void GUI_BuyProductDoubleIdleCash()
    {
        IAPManager.Instance.buyProductDoubleIdleCash();
    }

    public void GUI_BuyProductDoubleIncomeAndIdleCash()
    {
        IAPManager.Instance.buyProductDoubleIncomeAndIdleCash();
    }

    /// <summary>
    /// Hides both offers together, matching the rule in Start and in the shop that buying either
    /// offer removes both.
    /// </summary>
    public void hideIAPOffers()
    {
        doubleIdleCashOffer.SetActive(false);
        doubleIncomeIdleOffer.SetActive(false);
    }

    #endregion

    #region Google Play Services

    public void GUI_PlayServicesSignIn()
    {
        PlayGamesScript.Instance.SignIn();
    }

    public void GUI_PlayServicesSignOut()
    {
        PlayGamesScript.Instance.SignOut();
    }

    /// <summary>
    /// Called when sign-in finishes. It applies the same signed-in view the settings panel picks
    /// when it opens.
    /// </summary>
    public void PlayServicesHasLoggedIn()
    {
        lblPlayServicesUserName.SetText(Social.localUser.userName);
        PlayServicesLoggedIn.SetActive(true);
        PlayServicesLoggedOut.SetActive(false);
    }

    public void PlayServicesHasLoggedOut()
    {
        PlayServicesLoggedIn.SetActive(false);
        PlayServicesLoggedOut.SetActive(true);
        lblPlayServicesUserName.SetText(string.Empty);
    }

    #endregion

    #region Utils

    /// <summary>
    /// A normalized position of (0, 0) is the bottom of a ScrollRect. Vertical scrolling is then
    /// allowed only once tutorial step 14 equals 1.
    /// </summary>
    public void ScrollShopToBottom()
    {
        scrollRect.normalizedPosition = new Vector2(0, 0);
        scrollRect.vertical = CloudVariables.TutorialSteps[14] == 1;
    }

    /// <summary>
    /// Reparents the diamond animation object. SetParent keeps its world position by default, so
    /// only the parent it follows and its place in the hierarchy change.
    /// </summary>
    public void ShowDiamondAnimation()
    {
        redeemDiamondAnimationObj.transform.SetParent(diamondAnimParentTransform);
    }

    public void HideDiamondAnimation()
    {
        redeemDiamondAnimationObj.transform.SetParent(topBarTransform);
    }

    #endregion

    #region Mini Map

    /// <summary>
    /// Sets the popup state without checking it, so the map opens even over another popup and takes
    /// over the open popup code.
    /// </summary>
    public void GUI_GoToMap()
    {
        IS_SHOWING_POPUP = true;
        lastOpenedPopup = 11;

        mapElements.SetActive(true);

        MapHandler.Instance.OnMapOpened();

        TutorialManager.Instance.playerOpenedMapPopup();
    }

    /// <summary>
    /// Hides the map objects and clears the popup state. GUI_OpenIdleCashPanel uses the map
    /// handler's fade-out instead when it replaces the map.
    /// </summary>
    public void CloseMap()
    {
        IS_SHOWING_POPUP = false;
        lastOpenedPopup = -1;

        mapElements.SetActive(false);

        TutorialManager.Instance.playerClosedMapPopup();
    }

    #endregion

    #region Cheat Code
    /// <summary>
    /// Shown only when the entered sequence matches the stored one. GUI_HideCheats hides it again.
    /// </summary>
    [SerializeField] private GameObject cheatsObject;
    /// <summary>
    /// Next position in the entered sequence to write. It wraps back to 0 after the last slot.
    /// </summary>
    private int currentCheatCodeIndex = 0;

    /// <summary>
    /// The sequence to match, with 0 for a sound toggle and 1 for a music toggle, compared position
    /// by position.
    /// </summary>
    private int[] cheatCode = new int[12]
    {
        0,0,1,1,0,1,0,1,0,0,1,1
    };

    /// <summary>
    /// Toggles entered by the player, at most twelve. Starts as all zeros and is zeroed again by
    /// every reset.
    /// </summary>
    private int[] playerCode = new int[12];

    /// <summary>
    /// Writes a 0 at the current slot and advances. After the twelfth entry the index wraps, so a
    /// thirteenth press overwrites slot 0.
    /// </summary>
    private void addSoundToCheatCode()
    {
        playerCode[currentCheatCodeIndex] = 0;
        currentCheatCodeIndex++;

        // Index 11 advances to 12, which is past the last slot, so it returns to 0.
        if (currentCheatCodeIndex > playerCode.Length - 1)
        {
            currentCheatCodeIndex = 0;
        }
    }

    private void addMusicToCheatCode()
    {
        playerCode[currentCheatCodeIndex] = 1;
        currentCheatCodeIndex++;

        if (currentCheatCodeIndex > playerCode.Length - 1)
        {
            currentCheatCodeIndex = 0;
        }
    }

    /// <summary>
    /// Compares every slot without stopping early. A single mismatch anywhere blocks the match.
    /// </summary>
    private void checkCheatCode()
    {
        bool isCheatCode = true;
        for (int i = 0; i < playerCode.Length; i++)
        {
            if (playerCode[i] != cheatCode[i])
            {
                isCheatCode = false;
            }
        }

        // A match only activates the cheats object. A failed check changes nothing besides the
        // reset below.
        if (isCheatCode)
        {
            cheatsObject.SetActive(true);
        }

        // Resets after every check, matched or not, so each opening of the overview consumes the
        // entered sequence.
        resetCheatCode();
    }

    /// <summary>
    /// Zeroes all slots and restarts at slot 0. The settings panel calls it on opening, and again 3
    /// seconds after closing through Invoke by name.
    /// </summary>
    private void resetCheatCode()
    {
        for (int i = 0; i < playerCode.Length; i++)
        {
            playerCode[i] = 0;
        }

        currentCheatCodeIndex = 0;
    }

    public void GUI_HideCheats()
    {
        cheatsObject.SetActive(false);
    }
    #endregion
}
