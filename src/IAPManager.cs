/*
 * IAPManager is a singleton that sells coin packs and ad removal. Start registers three consumable
 * coin packs and one non-consumable ad removal, and starts the store. The store later calls
 * OnInitialized, which keeps the controller and extensions. Until then BuyProduct and
 * RestorePurchases only log and return. The store calls ProcessPurchase for each purchase, which
 * grants the coins or ad removal, reports the sale and marks it complete.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Singleton that sells the store's products: coins packs and ad removal.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public const string PRODUCT_COINS_SMALL = "coins_small";
    public const string PRODUCT_COINS_MEDIUM = "coins_medium";
    public const string PRODUCT_COINS_LARGE = "coins_large";
    public const string PRODUCT_REMOVE_ADS = "remove_ads";

    public static IAPManager instance;

    public int smallCoins = 5000;
    public int mediumCoins = 15000;
    public int largeCoins = 40000;

    private IStoreController controller;
    private IExtensionProvider extensions;

    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start ()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(PRODUCT_COINS_SMALL, ProductType.Consumable);
        builder.AddProduct(PRODUCT_COINS_MEDIUM, ProductType.Consumable);
        builder.AddProduct(PRODUCT_COINS_LARGE, ProductType.Consumable);
        builder.AddProduct(PRODUCT_REMOVE_ADS, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProduct (string productId)
    {
        if (controller == null)
        {
            Debug.Log("IAP: store not initialized");
            return;
        }

        // The outcome arrives later, through ProcessPurchase or OnPurchaseFailed.
        controller.InitiatePurchase(productId);
    }

    public void RestorePurchases ()
    {
        if (extensions == null)
        {
            Debug.Log("IAP: store not initialized");
            return;
        }

        // Restore uses the Google Play store extension, and its callback only logs the result.
        extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result =>
        {
            Debug.Log("IAP: restore finished: " + result);
        });
    }

    public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed (InitializationFailureReason error)
    {
        Debug.Log("IAP: initialization failed: " + error);
    }

    /// <summary>
    /// A paid purchase: coins are added, or ads removed, and the sale is reported in cents.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args)
    {
        Product product = args.purchasedProduct;
        string productId = product.definition.id;
        // Coins returns 0 for any id that is not a coin pack, which is how the branch below tells
        // packs from other products.
        int coins = Coins(productId);

        if (coins > 0)
        {
            PlayerProfile.instance.AddCoins(coins);
            ReportManager.instance.CoinsBought(coins);
        }
        else if (productId == PRODUCT_REMOVE_ADS)
        {
            PlayerProfile.instance.SetAdsRemoved(true);
        }

        // A price of 1.99 gives 199 cents. The cast truncates, so 1.999 also gives 199.
        int cents = (int)(product.metadata.localizedPrice * 100);
        ReportManager.instance.ShopItemBought(product.metadata.isoCurrencyCode, cents,
            coins > 0 ? "coins" : "removeAds", productId, "shop", product.receipt);

        // Complete is returned only after the content above has been granted and the sale
        // reported.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed (Product product, PurchaseFailureReason reason)
    {
        Debug.Log("IAP: purchase of " + product.definition.id + " failed: " + reason);
    }

    private int Coins (string productId)
    {
        switch (productId)
        {
            // The pack sizes come from the public fields, so coin amounts can be changed per
            // instance.
            case PRODUCT_COINS_SMALL: return smallCoins;
            case PRODUCT_COINS_MEDIUM: return mediumCoins;
            case PRODUCT_COINS_LARGE: return largeCoins;
            default: return 0;
        }
    }
}
