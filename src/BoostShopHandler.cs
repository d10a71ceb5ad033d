using TMPro;
using UnityEngine;

/// <summary>
/// The shop: localized prices of the in-app products and boosters bought with diamonds.
/// </summary>
public class BoostShopHandler : MonoBehaviour
{
    // In IAPManager's product order: six diamond packs, then the two offers.
    [SerializeField] private TextMeshProUGUI[] lblIAPPrices;
    // Diamond prices in BoosterInventory's BOOST_ITEM order: BLUE, BLUE3, CYAN, YELLOW, YELLOW3, PURPLE.
    [SerializeField] private int[] boosterPrices;
    [SerializeField] private UI_SFX_Manager sfxManager;

    public void setLocalizedPriceLabels()
    {
        for (int i = 0; i < lblIAPPrices.Length; i++)
        {
            lblIAPPrices[i].SetText(IAPManager.Instance.getLocalizedPrice(i));
        }
    }

    /// <summary>
    /// The first blue bottle is free while tutorial step 14 (first booster bought) is not done.
    /// </summary>
    public void GUI_BuyBooster(int item)
    {
        bool isFirstBooster = CloudVariables.TutorialSteps[14] == 0;
        int price = (item == 0 && isFirstBooster) ? 0 : boosterPrices[item];

        if (PlayerManager.Instance.getPlayerDiamonds() < price)
        {
            sfxManager.playNegativeSfx();
            GUI_Handler.Instance.ShowNotEnoughDiamonds();
            return;
        }

        PlayerManager.Instance.removeDiamonds(price);
        switch (item)
        {
            case 0:
                CloudVariables.BoostStockBlueBottles++;
                break;
            case 1:
                CloudVariables.BoostStockBlueBottlesPack++;
                break;
            case 2:
                CloudVariables.BoostStockCyanBottles++;
                break;
            case 3:
                CloudVariables.BoostStockYellowBottles++;
                break;
            case 4:
                CloudVariables.BoostStockYellowBottlesPack++;
                break;
            case 5:
                CloudVariables.BoostStockPurpleBottles++;
                break;
        }
        sfxManager.GUI_PlayStandardClickSfx();

        if (isFirstBooster)
        {
            CloudVariables.TutorialSteps[14] = 1;
            GUI_Handler.Instance.playerPurchasedFirstBooster();
            TutorialManager.Instance.EvaluateTutorialSteps();
        }
    }
}
