/*
 * Runs Unity IAP for the game's five store products as a persistent singleton that also acts as
 * the store listener. Start registers the products with the purchasing module, and OnInitialized
 * stores the controller and extension provider in static fields, which mark the store as ready.
 * Callers work with package numbers, which GetProductID maps to product ids, and ProcessPurchase
 * maps a purchased id back to a number for Shop.CompletedPurchase. Only NoAds is registered as
 * non-consumable.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppPurchaser : MonoBehaviour, IStoreListener
{
    public static InAppPurchaser instance;
    /// <summary>
    /// Static so that the initialized store survives even if this component is destroyed and
    /// re-created.
    /// </summary>
    private static IStoreController m_StoreController;     
    private static IExtensionProvider m_StoreExtensionProvider; 

    public static string kProductIDP1 = "SmallDiamondPack";
    public static string kProductIDP2 = "MediumDiamondPack";
    public static string kProductIDP3 = "LargeDiamondPack";
    public static string kProductIDP4 = "NoAds";
    public static string kProductIDP5 = "VIP";


    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != null)
        {
            Destroy(this.gameObject);
        }
    }  

    /// <summary>
    /// Skips setup when a controller already exists; InitializePurchasing repeats the check for
    /// direct callers.
    /// </summary>
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(kProductIDP1, ProductType.Consumable);
        builder.AddProduct(kProductIDP2, ProductType.Consumable);
        builder.AddProduct(kProductIDP3, ProductType.Consumable);
        builder.AddProduct(kProductIDP4, ProductType.NonConsumable);
        builder.AddProduct(kProductIDP5, ProductType.Consumable);

        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Does nothing when GetProduct returns null, meaning the store is not ready or the product
    /// cannot be bought, so the caller gets no signal.
    /// </summary>
    public void BuyProduct(int package)
    {
        Product product = GetProduct(package);
        if (product != null)
        {
            m_StoreController.InitiatePurchase(product);
        }
    }

    /// <summary>
    /// Packages 1-4 map to their matching ids; every other number, including 0 or negatives, falls
    /// through to the VIP product.
    /// </summary>
    public string GetProductID(int package)
    {
        string productId;
        switch (package)
        {
            case 1:
                productId = kProductIDP1;
                break;
            case 2:
                productId = kProductIDP2;
                break;
            case 3:
                productId = kProductIDP3;
                break;
            case 4:
                productId = kProductIDP4;
                break;
            default:
                productId = kProductIDP5;
                break;
        }
        return productId;
    }

    public Product GetProduct(int package)
    {
        string productId = GetProductID(package);
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase )
            {
                return product;
            }
        }
        return null;
    }

    public void RestorePurchases()
    {
        
        if (!IsInitialized())
        {
            return;
        }
        // Only Apple platforms have a restore step here, and it ignores the result callback.
        // Restored transactions still arrive through ProcessPurchase.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((result) => {

            });
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {

    }

    /// <summary>
    /// Compares ids ordinally and hands Shop the matching package number from 1 to 5. Returning
    /// Complete tells the store the purchase is finished right away, including for ids that match
    /// none of the five.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDP1, StringComparison.Ordinal))
        {
            Shop.instance.CompletedPurchase(1);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP2, StringComparison.Ordinal))
        {
            Shop.instance.CompletedPurchase(2);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP3, StringComparison.Ordinal))
        {
            Shop.instance.CompletedPurchase(3);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP4, StringComparison.Ordinal))
        {
            Shop.instance.CompletedPurchase(4);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDP5, StringComparison.Ordinal))
        {
            Shop.instance.CompletedPurchase(5);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
    }
    static System.Action<bool> dx;
}
