using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases: six diamond packs and two permanent offers.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager Instance { get; private set; }

    // Order used by getLocalizedPrice and BoostShopHandler's price labels.
    private const string productDiamondPile = "diamond_pile";
    private const string productDiamondBag = "diamond_bag";
    private const string productDiamondCrate = "diamond_crate";
    private const string productDiamondBarrel = "diamond_barrel";
    private const string productDiamondLifttruck = "diamond_lifttruck";
    private const string productDiamondSafe = "diamond_safe";
    private const string productDoubleIdleCash = "double_idle_cash";
    private const string productDoubleIncomeAndIdleCash = "double_income_and_idle_cash";

    private string[] productIds = { productDiamondPile, productDiamondBag, productDiamondCrate, productDiamondBarrel,
                                    productDiamondLifttruck, productDiamondSafe, productDoubleIdleCash, productDoubleIncomeAndIdleCash };
    // Diamonds per pack, same order as the first six product ids.
    private int[] packDiamonds = { 100, 550, 1200, 2500, 6500, 14000 };

    private IStoreController controller;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < productIds.Length; i++)
        {
            builder.AddProduct(productIds[i], i < packDiamonds.Length ? ProductType.Consumable : ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public bool isPurchasingInitialized()
    {
        return controller != null;
    }

    public void buyProductDiamondPile() { buyProduct(productDiamondPile); }
    public void buyProductDiamondBag() { buyProduct(productDiamondBag); }
    public void buyProductDiamondCrate() { buyProduct(productDiamondCrate); }
    public void buyProductDiamondBarrel() { buyProduct(productDiamondBarrel); }
    public void buyProductDiamondLifttruck() { buyProduct(productDiamondLifttruck); }
    public void buyProductDiamondSafe() { buyProduct(productDiamondSafe); }
    public void buyProductDoubleIdleCash() { buyProduct(productDoubleIdleCash); }
    public void buyProductDoubleIncomeAndIdleCash() { buyProduct(productDoubleIncomeAndIdleCash); }

    public bool hasPlayerPurchasedDoubleIdleCash()
    {
        return hasReceipt(productDoubleIdleCash);
    }

    public bool hasPlayerPurchasedDoubleIncomeIdle()
    {
        return hasReceipt(productDoubleIncomeAndIdleCash);
    }

    public string getLocalizedPrice(int productIndex)
    {
        if (!isPurchasingInitialized())
        {
            return "";
        }
        return controller.products.WithID(productIds[productIndex]).metadata.localizedPriceString;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        int index = System.Array.IndexOf(productIds, e.purchasedProduct.definition.id);
        if (index < packDiamonds.Length)
        {
            PlayerManager.Instance.addDiamonds(packDiamonds[index]);
        }
        else
        {
            GUI_Handler.Instance.hideIAPOffers();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
    }

    private void buyProduct(string productId)
    {
        if (isPurchasingInitialized())
        {
            controller.InitiatePurchase(productId);
        }
    }

    private bool hasReceipt(string productId)
    {
        return isPurchasingInitialized() && controller.products.WithID(productId).hasReceipt;
    }
}
