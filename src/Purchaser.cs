/*
 * Wraps Unity IAP for six consumable coin products. Init starts store setup once, and the static
 * controller and extension provider are filled in by OnInitialized, which Unity IAP calls back.
 * They are shared across all Purchaser instances. BuyProductID starts a purchase, and Unity IAP
 * then calls ProcessPurchase or OnPurchaseFailed, which pass the outcome on through
 * purchaseSucceedAct or purchaseFailedAct. Outside the editor, receipts go through
 * CrossPlatformValidator before the success action runs.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using UnityEngine.Purchasing.Security;


public class Purchaser : IStoreListener
{
    /// <summary>
    /// Static, so a store initialized by one Purchaser is seen by every other instance; both fields
    /// stay null until OnInitialized runs.
    /// </summary>
    public static IStoreController m_StoreController;
    public static IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Built from the Google Play and Apple tangle data plus Application.identifier. Validate
    /// throws IAPSecurityException when a receipt does not pass.
    /// </summary>
    private CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
    public Action<string> purchaseSucceedAct;
    public Action purchaseFailedAct;
    private static Action<bool> ld;

    public void Init()
    {
        // This checks only the controller, while InitializePurchasing checks both statics, so a
        // second call before the callback arrives starts setup again.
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

        // Registers all six product IDs as Consumable. Initialization is asynchronous, and its
        // result arrives in OnInitialized or OnInitializeFailed.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct("com.talrezo.coin1", ProductType.Consumable);
        builder.AddProduct("com.talrezo.coin2", ProductType.Consumable);
        builder.AddProduct("com.talrezo.coin3", ProductType.Consumable);
        builder.AddProduct("com.talrezo.coin4", ProductType.Consumable);
        builder.AddProduct("com.talrezo.coin5", ProductType.Consumable);
        builder.AddProduct("com.talrezo.coin6", ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID returns null for an ID that was not registered. Both that case and an
            // unavailable product are only logged, and no failure action is raised.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restores are only attempted on iOS and macOS players, through IAppleExtensions; every
        // other platform just logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result +
                          ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Only logs, so the statics stay null and every later BuyProductID call fails the
    /// IsInitialized check.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Starts true, so in the editor every purchase counts as valid without a receipt check.
        bool validPurchase = true;
        if (!Application.isEditor)
        {
            try
            {
                // Validate throws on a bad receipt, so reaching the logging loop means the receipt
                // passed. Each contained receipt's ID, date and transaction ID are logged.
                var result = validator.Validate(args.purchasedProduct.receipt);
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;
            }
        }

        // The success action receives the product ID, for example "...coin3", and runs only when
        // validation passed and an action is assigned.
        if (purchaseSucceedAct != null && validPurchase)
        {
            purchaseSucceedAct(args.purchasedProduct.definition.id);
        }
        // Returns Complete in every case, including an invalid receipt, so the store marks the
        // transaction as finished.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // The failure action runs before the log line and receives no reason; the reason appears
        // only in the log.
        if (purchaseFailedAct != null)
            purchaseFailedAct();
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
