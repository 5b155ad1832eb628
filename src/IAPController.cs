using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPController : MonoBehaviour, IStoreListener
{
    private static IAPController instance;

    public IStoreController m_StoreController;          // The Unity Purchasing system.
    public IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    internal string[] kCoinIAPStoreIDs = new string[] { "com.telsavel.c150", "com.telsavel.c300", "com.telsavel.c800", "com.telsavel.c1650", "com.telsavel.c2500", "com.telsavel.c5555", "com.telsavel.c10000" };
    internal string[] kCoinIAPIDs = new string[] { "C_150", "C_300", "C_800", "C_1650", "C_2500", "C_5555", "C_10000" };

    internal string m_SecKey = string.Empty;

    public static IAPController Instance
    {
        get
        {
            if (instance == null)
                CreateInstance();

            return instance;
        }
    }

    public static void CreateInstance()
    {
        if (instance == null)
        {
            GameObject go = GameObject.Find("IAPController");
            if (go == null)
            {
                go = new GameObject("IAPController");
                go.AddComponent<IAPController>();
            }

            instance = go.GetComponent<IAPController>();
        }
    }

    public void Init()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(m_SecKey);

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        for (int i = 0; i < kCoinIAPStoreIDs.Length; i++)
        {
            builder.AddProduct(kCoinIAPIDs[i], ProductType.Consumable,
                                new IDs
                                {
                        { kCoinIAPStoreIDs[i], AppleAppStore.Name },
                        { kCoinIAPStoreIDs[i], GooglePlay.Name },
                        { kCoinIAPStoreIDs[i], WinRT.Name }
                                });
        }

        UnityPurchasing.Initialize(this, builder);
    }

    // Determine whether initialization is still valid 
    private bool IsInitialized()
    {
        return (m_StoreController != null && m_StoreExtensionProvider != null);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        //pass controller
        m_StoreController = controller;
        //pass extension provider
        m_StoreExtensionProvider = extensions;

        Global.uiController.InitShop();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Global.uiController.EnableShopLoading(false);

        // Purchasing set-up has not succeeded. Check error for reason.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void BuyConsumable (int _ID)
    {
        Global.uiController.EnableShopLoading(true);
        BuyProductID(kCoinIAPIDs[_ID]);
    }

    // Called when the user starts the purchase process. 
    private void BuyProductID(string productId)
    {
        Debug.Log("IAP Clicked " + productId);

        try
        {
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product iden
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    m_StoreController.InitiatePurchase(product);

                }
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    Global.uiController.EnableShopLoading(false);
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
                Global.uiController.EnableShopLoading(false);
            }
        }
        // Complete the unexpected exception handling ...
        catch (Exception e)
        {
            // ... by reporting any unexpected exception for later diagnosis.
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            Global.uiController.EnableShopLoading(false);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        Debug.Log("Process Purchase " + args.purchasedProduct.definition.id);

        string[] split = args.purchasedProduct.definition.id.Split('_');

        if (split[0] == "C")
        {
            Global.uiController.AddCoins(int.Parse(split[1]), true);
        }

        else Debug.Log("Undefined IAP Bought");
        Global.uiController.EnableShopLoading(false);

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Global.uiController.EnableShopLoading(false);
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    public void GetIAP(out string[] coinPrices)
    {
        if (m_StoreController == null || m_StoreController.products == null)
        {
            coinPrices = new string[0];
            return;
        }

        Product[] allItems = m_StoreController.products.all;

        coinPrices = new string[kCoinIAPIDs.Length];

        for (int i = 0; i < kCoinIAPIDs.Length; i++)
        {
            Debug.Log("IAP " + i + " price is " + allItems[i].metadata.localizedPriceString);
            coinPrices[i] = allItems[i].metadata.localizedPriceString;
        }
    }
}
