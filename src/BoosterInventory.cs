/*
 * Runs a booster inventory popup with three jobs: it lists the boosts that are running, with live
 * countdowns and a summed multiplier, it lists the boost bottles held in stock, and it lets the
 * player activate a bottle through a confirmation panel and then a short fanfare panel.
 * openInventoryPopup rebuilds both lists and starts UpdateRoutine, which ticks once a second while
 * the popup is open. On each tick it toggles the active and empty placeholders, rebuilds the
 * active rows when the multiplier sum changes, and writes remaining times into the cached Lbl_Time
 * labels. Boost timers and stock counts are read from CloudVariables, and activation decrements a
 * count there and extends a timer. A clicked stock row passes its id through m_selectedItem to
 * GUI_ConfirmActivation.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoosterInventory : MonoBehaviour
{
    #region Nested types
    /// <summary>
    /// Cast to int, these values index boostSprites and multipliers, so both arrays must follow the
    /// order BLUE, CYAN, YELLOW, PURPLE.
    /// </summary>
    public enum BOOST_TYPE
    {
        BLUE,
        CYAN,
        YELLOW,
        PURPLE
    }

    /// <summary>
    /// Cast to int, these values are the item ids used by the stock buttons and m_selectedItem, and
    /// they index descriptions, fanfareDescriptions and boostStockSprites, so those arrays must
    /// follow this order; BLUE3 and YELLOW3 are pack variants with their own stock counters and
    /// prefabs.
    /// </summary>
    private enum BOOST_ITEM
    {
        BLUE,
        BLUE3,
        CYAN,
        YELLOW,
        YELLOW3,
        PURPLE
    }
    
    #endregion
    [SerializeField] private UI_SFX_Manager sfxManager;
    /// <summary>
    /// Shown while any boost timer is positive and hidden otherwise; objNoActiveBoosts takes the
    /// opposite state.
    /// </summary>
    [SerializeField] private GameObject[] objActiveBoosts;
    [SerializeField] private GameObject objNoActiveBoosts;
    [SerializeField] private GameObject objActiveBoostPrefab;
    /// <summary>
    /// Parent of the instantiated active-boost rows; all of its children are destroyed before each
    /// rebuild.
    /// </summary>
    [SerializeField] private Transform activeBoostsContent;
    /// <summary>
    /// Parent of the instantiated stock rows; it is emptied before every repopulation.
    /// </summary>
    [SerializeField] private Transform stockBoostsContent;
    
    [SerializeField] private TextMeshProUGUI lblActiveBoostsMultiplier;

    [SerializeField] private Sprite[] boostSprites;
    [SerializeField] private Sprite[] boostStockSprites;
    [SerializeField] private string[] multipliers;

    [SerializeField] private Button[] BoostStockButtons;
    
    [SerializeField] private GameObject objBlueStock1Prefab;
    [SerializeField] private GameObject objBlueStock3Prefab;
    [SerializeField] private GameObject objCyanStockPrefab;
    [SerializeField] private GameObject objYellowStock1Prefab;
    [SerializeField] private GameObject objYellowStock3Prefab;
    [SerializeField] private GameObject objPurpleStockPrefab;

    [SerializeField] private Animator confirmationAnimator;
    [SerializeField] private Animator informationAnimator;
    [SerializeField] private string[] descriptions;
    [SerializeField] private string[] fanfareDescriptions;
    [SerializeField] private TextMeshProUGUI lbl_description;
    [SerializeField] private TextMeshProUGUI lbl_descriptionInfo;
    [SerializeField] private Image img_product;
    [SerializeField] private Image img_productInfo;

    private int m_selectedItem = 1;

    public static BoosterInventory Instance { get; private set; }

    /// <summary>
    /// Multiplier sum from the previous tick. UpdateRoutine rebuilds the active rows only when the
    /// current sum differs from this value.
    /// </summary>
    private int m_lastMultiplier = 0;
    /// <summary>
    /// A single enumerator is created once and reused, so the StopCoroutine call in
    /// closeInventoryPopup targets the same routine that openInventoryPopup started.
    /// </summary>
    private IEnumerator updateRoutine;
    /// <summary>
    /// Lbl_Time labels of the current active rows, captured in setActiveBoostItemProperties; each
    /// is null while its colour has no row, and UpdateRoutine skips null labels.
    /// </summary>
    private TextMeshProUGUI lblBlueRemainingTime;
    private TextMeshProUGUI lblCyanRemainingTime;
    private TextMeshProUGUI lblYellowRemainingTime;
    private TextMeshProUGUI lblPurpleRemainingTime;

    private string triggerShow = "Show";
    private string triggerHide = "Hide";

    private void Start()
    {
        Instance = this;
        // Calling an iterator method only builds the enumerator, so no code in UpdateRoutine runs
        // until openInventoryPopup passes it to StartCoroutine.
        updateRoutine = UpdateRoutine();
    }

    IEnumerator UpdateRoutine()
    {
        int currentMultiplier = 0;
        
        while(true)
        {
            if (!isBoosterActive())
            {
                for (int i = 0; i < objActiveBoosts.Length; i++)
                {
                    objActiveBoosts[i].SetActive(false);
                }
                objNoActiveBoosts.SetActive(true);
            }
            else
            {
                for (int i = 0; i < objActiveBoosts.Length; i++)
                {
                    objActiveBoosts[i].SetActive(true);
                }
                objNoActiveBoosts.SetActive(false);
            }

            // Each amount (2, 4, 10, 50) is larger than the sum of the smaller ones, so every
            // distinct set of running boosts gives a distinct sum. For example, with blue and
            // yellow running the sum is 12; when blue runs out it drops to 10, and the rebuild
            // removes the blue row and nulls lblBlueRemainingTime.
            currentMultiplier = getMultiplierSum();
            if (m_lastMultiplier != currentMultiplier)
            {
                handleActiveBoostItems();
                m_lastMultiplier = currentMultiplier;
            }
            
            // A label is null when its colour had no running timer at the last rebuild, so only
            // rows that exist get their countdown text.
            if (lblBlueRemainingTime != null)
            {
                lblBlueRemainingTime.SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.BlueBoosterRemainingTime));
            }
            if (lblCyanRemainingTime != null)
            {
                lblCyanRemainingTime.SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.CyanBoosterRemainingTime));
            }
            if (lblYellowRemainingTime != null)
            {
                lblYellowRemainingTime.SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.YellowBoosterRemainingTime));
            }
            if (lblPurpleRemainingTime != null)
            {
                lblPurpleRemainingTime.SetText(BigNumberFormatter.getTimeStringFromSeconds(CloudVariables.PurpleBoosterRemainingTime));
            }
            
            yield return Yielders.WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// The popup starts with every panel hidden and then shows exactly one of the two states, so
    /// placeholders left over from a previous opening cannot stay visible together.
    /// </summary>
    public void openInventoryPopup()
    {
        // Without this step, stock rows from a previous opening would remain and
        // populateStockBoosts would add duplicates beside them.
        clearBoostStocksItems();

        for (int i = 0; i < objActiveBoosts.Length; i++)
        {
            objActiveBoosts[i].SetActive(false);
        }
        objNoActiveBoosts.SetActive(false);
        
        if (!isBoosterActive())
        {
            objNoActiveBoosts.SetActive(true);
        }
        else
        {
            // Rows are built right away rather than on the routine's first tick, and building them
            // also captures the Lbl_Time labels the routine writes to.
            handleActiveBoostItems();
            for (int i = 0; i < objActiveBoosts.Length; i++)
            {
                objActiveBoosts[i].SetActive(true);
            }
        }
        
        populateStockBoosts();
        
        StartCoroutine(updateRoutine);
    }

    public void closeInventoryPopup()
    {
        StopCoroutine(updateRoutine);
    }
    
    /// <summary>
    /// True if at least one of the four colour timers is above zero.
    /// </summary>
    private bool isBoosterActive()
    {
        return CloudVariables.BlueBoosterRemainingTime > 0 || CloudVariables.CyanBoosterRemainingTime > 0
            || CloudVariables.YellowBoosterRemainingTime > 0 || CloudVariables.PurpleBoosterRemainingTime > 0;
    }
    
    /// <summary>
    /// Computes the same total as getMultiplierSum and formats it with an x suffix; for example,
    /// cyan and purple running give 4 + 50, shown as "54x".
    /// </summary>
    private string getMultiplierSumString()
    {
        int textValue = 0;
        string textFormat = "{0}x";
        
        if (CloudVariables.BlueBoosterRemainingTime > 0)
        {
            textValue += 2;
        }

        if (CloudVariables.CyanBoosterRemainingTime > 0)
        {
            textValue += 4;
        }
        
        if (CloudVariables.YellowBoosterRemainingTime > 0)
        {
            textValue += 10;
        }
        
        if (CloudVariables.PurpleBoosterRemainingTime > 0)
        {
            textValue += 50;
        }

        return string.Format(textFormat, textValue);
    }

    /// <summary>
    /// Adds a fixed amount for each colour whose timer is positive: blue 2, cyan 4, yellow 10,
    /// purple 50. The result is 0 when nothing is running and at most 66.
    /// </summary>
    public int getMultiplierSum()
    {
        int amount = 0;
        
        if (CloudVariables.BlueBoosterRemainingTime > 0)
        {
            amount += 2;
        }

        if (CloudVariables.CyanBoosterRemainingTime > 0)
        {
            amount += 4;
        }
        
        if (CloudVariables.YellowBoosterRemainingTime > 0)
        {
            amount += 10;
        }
        
        if (CloudVariables.PurpleBoosterRemainingTime > 0)
        {
            amount += 50;
        }

        return amount;
    }
    
    /// <summary>
    /// Destroys the existing rows and then instantiates one row per running colour, in the order
    /// blue, cyan, yellow, purple. Colours with no time left have their label reference cleared so
    /// UpdateRoutine stops writing to it, and the total multiplier label is refreshed at the end.
    /// </summary>
    private void handleActiveBoostItems()
    {
        clearActiveBoostItems();
        
        if (CloudVariables.BlueBoosterRemainingTime > 0)
        {
            var instance = Instantiate(objActiveBoostPrefab, activeBoostsContent);
            setActiveBoostItemProperties(instance, BOOST_TYPE.BLUE);
        }
        else
        {
            lblBlueRemainingTime = null;
        }

        if (CloudVariables.CyanBoosterRemainingTime > 0)
        {
            var instance = Instantiate(objActiveBoostPrefab, activeBoostsContent);
            setActiveBoostItemProperties(instance, BOOST_TYPE.CYAN);
        }
        else
        {
            lblCyanRemainingTime = null;
        }
        
        if (CloudVariables.YellowBoosterRemainingTime > 0)
        {
            var instance = Instantiate(objActiveBoostPrefab, activeBoostsContent);
            setActiveBoostItemProperties(instance, BOOST_TYPE.YELLOW);
        }
        else
        {
            lblYellowRemainingTime = null;
        }
        
        if (CloudVariables.PurpleBoosterRemainingTime > 0)
        {
            var instance = Instantiate(objActiveBoostPrefab, activeBoostsContent);
            setActiveBoostItemProperties(instance, BOOST_TYPE.PURPLE);
        }
        else
        {
            lblPurpleRemainingTime = null;
        }

        lblActiveBoostsMultiplier.SetText(getMultiplierSumString());
    }

    private void clearActiveBoostItems()
    {
        List<GameObject> children = new List<GameObject>();
        // Children are copied into a list before destroying them, so the destroy pass does not
        // walk the transform it is changing. Unity's Destroy takes effect at the end of the frame.
        foreach (Transform child in activeBoostsContent) children.Add(child.gameObject);
        children.ForEach(child => Destroy(child));
    }

    private void clearBoostStocksItems()
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in stockBoostsContent) children.Add(child.gameObject);
        children.ForEach(child => Destroy(child));
    }
    
    /// <summary>
    /// Finds the row's parts by exact GameObject name: Img_Boost gets the colour sprite, Lbl_Effect
    /// gets the colour's multipliers entry, and Lbl_Time is kept for the countdown. Renaming these
    /// children in the prefab means they are no longer matched.
    /// </summary>
    private void setActiveBoostItemProperties(GameObject instance, BOOST_TYPE type)
    {
        Image[] imgComps = instance.GetComponentsInChildren<Image>();
        for (int i = 0; i < imgComps.Length; i++)
        {
            if (imgComps[i].gameObject.name.CompareTo("Img_Boost") == 0)
            {
                imgComps[i].sprite = boostSprites[(int) type];
            }
        }

        TextMeshProUGUI[] txtComps = instance.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < txtComps.Length; i++)
        {
            if (txtComps[i].gameObject.name.CompareTo("Lbl_Effect") == 0)
            {
                txtComps[i].SetText(multipliers[(int) type]);
            }
            else if (txtComps[i].gameObject.name.CompareTo("Lbl_Time") == 0)
            {
                switch (type)
                {
                    case BOOST_TYPE.BLUE:
                        lblBlueRemainingTime = txtComps[i];
                        break;
                    case BOOST_TYPE.CYAN:
                        lblCyanRemainingTime = txtComps[i];
                        break;
                    case BOOST_TYPE.YELLOW:
                        lblYellowRemainingTime = txtComps[i];
                        break;
                    case BOOST_TYPE.PURPLE:
                        lblPurpleRemainingTime = txtComps[i];
                        break;
                }
            }
        }

        // Assumes this prefab layout by child index: 3 is blue, 4 is cyan, 5 is yellow and 6 is
        // purple. The three other effect children are deactivated, and the kept one has its
        // lightning loop started after one second. The cyan branch starts every loop control under
        // its child, while the others start the first one found.
        switch (type)
        {
            case BOOST_TYPE.BLUE:
                instance.transform.GetChild(4).gameObject.SetActive(false);
                instance.transform.GetChild(5).gameObject.SetActive(false);
                instance.transform.GetChild(6).gameObject.SetActive(false);
                // A bandaid solution due to the delay on BoosterInvemtory's prefab initialization and BoosterInventory.startRoutine()
                StartCoroutine(onStartLightning(instance.transform.GetChild(3).gameObject.GetComponentInChildren<BoosterLightningLoopControl>()));
                break;
            case BOOST_TYPE.CYAN:
                instance.transform.GetChild(3).gameObject.SetActive(false);
                instance.transform.GetChild(5).gameObject.SetActive(false);
                instance.transform.GetChild(6).gameObject.SetActive(false);
                StartCoroutine(onStartLightning(instance.transform.GetChild(4).gameObject.GetComponentsInChildren<BoosterLightningLoopControl>()));
                break;
            case BOOST_TYPE.YELLOW:
                instance.transform.GetChild(3).gameObject.SetActive(false);
                instance.transform.GetChild(4).gameObject.SetActive(false);
                instance.transform.GetChild(6).gameObject.SetActive(false);
                StartCoroutine(onStartLightning(instance.transform.GetChild(5).gameObject.GetComponentInChildren<BoosterLightningLoopControl>()));
                break;
            case BOOST_TYPE.PURPLE:
                instance.transform.GetChild(3).gameObject.SetActive(false);
                instance.transform.GetChild(4).gameObject.SetActive(false);
                instance.transform.GetChild(5).gameObject.SetActive(false);
                StartCoroutine(onStartLightning(instance.transform.GetChild(6).gameObject.GetComponentInChildren<BoosterLightningLoopControl>()));
                break;
        }
    }

    /// <summary>
    /// Adds one row for each stock kind with a positive count, in BOOST_ITEM order, with separate
    /// prefabs for single bottles and packs. When every count is 0, stockBoostsContent stays empty.
    /// </summary>
    private void populateStockBoosts()
    {
        GameObject instance;
        
        if (CloudVariables.BoostStockBlueBottles > 0)
        {
            instance = Instantiate(objBlueStock1Prefab, stockBoostsContent);
            setBoostStockItemProperties(instance, BOOST_ITEM.BLUE);
        }

        if (CloudVariables.BoostStockBlueBottlesPack > 0)
        {
            instance = Instantiate(objBlueStock3Prefab, stockBoostsContent);
            setBoostStockItemProperties(instance, BOOST_ITEM.BLUE3);
        }

        if (CloudVariables.BoostStockCyanBottles > 0)
        {
            instance = Instantiate(objCyanStockPrefab, stockBoostsContent);
            setBoostStockItemProperties(instance, BOOST_ITEM.CYAN);
        }

        if (CloudVariables.BoostStockYellowBottles > 0)
        {
            instance = Instantiate(objYellowStock1Prefab, stockBoostsContent);
            setBoostStockItemProperties(instance, BOOST_ITEM.YELLOW);
        }

        if (CloudVariables.BoostStockYellowBottlesPack > 0)
        {
            instance = Instantiate(objYellowStock3Prefab, stockBoostsContent);
            setBoostStockItemProperties(instance, BOOST_ITEM.YELLOW3);
        }

        if (CloudVariables.BoostStockPurpleBottles > 0)
        {
            instance = Instantiate(objPurpleStockPrefab, stockBoostsContent);
            setBoostStockItemProperties(instance, BOOST_ITEM.PURPLE);
        }
    }

    /// <summary>
    /// Writes "N left" into the Lbl_Stock child, so 3 blue bottles show "3 left". It then wires the
    /// Button on the row's root to open the confirmation for this item; the lambda captures type,
    /// so each row opens its own id.
    /// </summary>
    private void setBoostStockItemProperties(GameObject instance, BOOST_ITEM type)
    {
        int amount = 0;
        string count = "{0} left";
        switch (type)
        {
            case BOOST_ITEM.BLUE:
                amount = CloudVariables.BoostStockBlueBottles;
                break;
            case BOOST_ITEM.BLUE3:
                amount = CloudVariables.BoostStockBlueBottlesPack;
                break;
            case BOOST_ITEM.CYAN:
                amount = CloudVariables.BoostStockCyanBottles;
                break;
            case BOOST_ITEM.YELLOW:
                amount = CloudVariables.BoostStockYellowBottles;
                break;
            case BOOST_ITEM.YELLOW3:
                amount = CloudVariables.BoostStockYellowBottlesPack;
                break;
            case BOOST_ITEM.PURPLE:
                amount = CloudVariables.BoostStockPurpleBottles;
                break;
        }
        TextMeshProUGUI[] txtComps = instance.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < txtComps.Length; i++)
        {
            if (txtComps[i].gameObject.name.CompareTo("Lbl_Stock") == 0)
            {
                txtComps[i].SetText(string.Format(count, amount));
            }
        }
        instance.GetComponent<Button>().onClick.AddListener(() => { GUI_OpenConfirmationForItemId((int)type); });
    }

    /// <summary>
    /// Stores the id and fills the confirmation panel from the BOOST_ITEM-ordered arrays. While
    /// tutorial step 18 is 0, it marks that step done, calls the first-inventory-open handler only
    /// while the PlayerPrefs flag allows it, and re-evaluates the tutorial.
    /// </summary>
    public void GUI_OpenConfirmationForItemId(int id)
    {
        m_selectedItem = id;
        lbl_description.SetText(descriptions[id]);
        img_product.sprite = boostStockSprites[id];
        // A trigger stays set until an animator consumes it, so all four are cleared before one is
        // set; otherwise an unconsumed Hide or Show could fire later.
        resetTriggers();
        confirmationAnimator.SetTrigger(triggerShow);
        
        if (CloudVariables.TutorialSteps[18] == 0)
        {
            if (PlayerPrefsManager.getFirstInventoryInfo())
            {
                FirebaseNotificationsHandler.Instance.OnFtfFirstInventoryBoosterOpen();
                PlayerPrefsManager.setFirstInventoryInfo();
            }
            CloudVariables.TutorialSteps[18] = 1;
            TutorialManager.Instance.EvaluateTutorialSteps();
        }
        
        sfxManager.GUI_PlayStandardClickSfx();
    }

    /// <summary>
    /// Clears the selection and hides the panel. If the activation step (19) is not done yet, step
    /// 18 is set back to 0 so the tutorial evaluates the open step as not done.
    /// </summary>
    public void GUI_CloseConfirmationForItemId()
    {
        m_selectedItem = -1;
        resetTriggers();
        confirmationAnimator.SetTrigger(triggerHide);
        
        if (CloudVariables.TutorialSteps[19] == 0)
        {
            CloudVariables.TutorialSteps[18] = 0;
            TutorialManager.Instance.EvaluateTutorialSteps();
        }
    }

    /// <summary>
    /// Decrements the selected stock count and adds to that colour's timer. Single blue, yellow and
    /// purple add 3600 s (1 h), packs add 43200 s (12 h), and cyan adds 7*24*3600 = 604800 s (7
    /// days). Time accumulates, so blue with 1800 s left plus one bottle gives 5400 s.
    /// </summary>
    public void GUI_ConfirmActivation()
    {
        double pushTime = 0;
        switch (m_selectedItem)
        {
            case (int)BOOST_ITEM.BLUE:
                // Of the six items, only the single blue bottle advances tutorial step 19.
                if (CloudVariables.TutorialSteps[19] == 0)
                {
                    if (PlayerPrefsManager.getFirstInventoryActivation())
                    {
                        FirebaseNotificationsHandler.Instance.OnFtfFirstInventoryBoosterActivation();
                        PlayerPrefsManager.setFirstInventoryActivation();
                    }
                    CloudVariables.TutorialSteps[19] = 1;
                    TutorialManager.Instance.EvaluateTutorialSteps();
                }
                CloudVariables.BoostStockBlueBottles -= 1;
                CloudVariables.BlueBoosterRemainingTime += 3600;
                pushTime = CloudVariables.BlueBoosterRemainingTime;
                break;
            case (int)BOOST_ITEM.BLUE3:
                CloudVariables.BoostStockBlueBottlesPack -= 1;
                CloudVariables.BlueBoosterRemainingTime += 43200;
                pushTime = CloudVariables.BlueBoosterRemainingTime;
                break;
            case (int)BOOST_ITEM.CYAN:
                CloudVariables.BoostStockCyanBottles -= 1;
                CloudVariables.CyanBoosterRemainingTime += 7 * 24 * 3600;
                pushTime = CloudVariables.CyanBoosterRemainingTime;
                break;
            case (int)BOOST_ITEM.YELLOW:
                CloudVariables.BoostStockYellowBottles -= 1;
                CloudVariables.YellowBoosterRemainingTime += 3600;
                pushTime = CloudVariables.YellowBoosterRemainingTime;
                break;
            case (int)BOOST_ITEM.YELLOW3:
                CloudVariables.BoostStockYellowBottlesPack -= 1;
                CloudVariables.YellowBoosterRemainingTime += 43200;
                pushTime = CloudVariables.YellowBoosterRemainingTime;
                break;
            case (int)BOOST_ITEM.PURPLE:
                CloudVariables.BoostStockPurpleBottles -= 1;
                CloudVariables.PurpleBoosterRemainingTime += 3600;
                pushTime = CloudVariables.PurpleBoosterRemainingTime;
                break;
        }

        // Passes the new remaining time minus 120 seconds; for example, 5400 becomes 5280.
        OneSignalInitializer.Instance.RequestPushNotification(OneSignalInitializer.NOTIF_TYPE.BOOST, pushTime - 120);

        // The fanfare content is read before m_selectedItem is cleared on the next lines, because
        // it is indexed by that selection.
        img_productInfo.sprite = boostStockSprites[m_selectedItem];
        lbl_descriptionInfo.SetText(fanfareDescriptions[m_selectedItem]);
        m_selectedItem = -1;
        resetTriggers();
        
        confirmationAnimator.SetTrigger(triggerHide);
        informationAnimator.SetTrigger(triggerShow);
        // The fanfare hides itself after 3 seconds unless GUI_CancelFanfare hides it first.
        StartCoroutine(autoHideFanfareRoutine());
        sfxManager.GUI_PlayNewFloorFinish();

        // Rebuilding the stock list shows the decremented count, and a kind that reaches 0 loses
        // its row. The active rows are not rebuilt here; UpdateRoutine picks up the new sum on its
        // next tick.
        clearBoostStocksItems();
        populateStockBoosts();
    }

    private IEnumerator autoHideFanfareRoutine()
    {
        yield return Yielders.WaitForSeconds(3);
        resetTriggers();
        informationAnimator.SetTrigger(triggerHide);
    }

    public void GUI_CancelFanfare()
    {
        resetTriggers();
        informationAnimator.SetTrigger(triggerHide);
    }

    /// <summary>
    /// Clears both triggers on both animators so that only the trigger set right after this call is
    /// pending.
    /// </summary>
    private void resetTriggers()
    {
        confirmationAnimator.ResetTrigger(triggerShow);
        confirmationAnimator.ResetTrigger(triggerHide);
        informationAnimator.ResetTrigger(triggerShow);
        informationAnimator.ResetTrigger(triggerHide);
    }

    /// <summary>
    /// Waits one second and then starts the lightning loop of a single new active row.
    /// </summary>
    private IEnumerator onStartLightning(BoosterLightningLoopControl loop)
    {
        yield return Yielders.WaitForSeconds(1);
        loop.OnShopOpen();
    }

    /// <summary>
    /// Array overload used by the cyan row, which starts every loop control found under its effect
    /// child.
    /// </summary>
    private IEnumerator onStartLightning(BoosterLightningLoopControl[] loops)
    {
        yield return Yielders.WaitForSeconds(1);
        for (int i = 0; i < loops.Length; i++)
        {
            loops[i].OnShopOpen();
        }
    }
}
