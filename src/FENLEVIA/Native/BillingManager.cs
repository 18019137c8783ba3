/*
 * Sets up Unity IAP with the product IDs configured on this component and forwards completed
 * purchases to billingListener. InitBillingManager lowercases the IDs, registers them for the
 * Apple and Google stores and starts initialization; OnInitialized then stores the controller and
 * extension provider, and the query and purchase methods return early until both are set. A
 * purchase shows the loading popup before InitiatePurchase, and ProcessPurchase or
 * OnPurchaseFailed hides it again. Single-price lookups fall back to the text "unknown" when the
 * store or product isn't available.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using FENLEVIA.Libraries;

using UI.Popup;
namespace FENLEVIA.Native
{
    public class BillingManager : Singleton<BillingManager>,IStoreListener
    {
        /// <summary>
        /// Static, so they are shared by every instance and outlive a replaced BillingManager;
        /// IsInitialized requires both.
        /// </summary>
        private static IStoreController storeController;
        private static IExtensionProvider extensionProvider;

        #region ID
        public BillingListener billingListener = null;

        public string[] consumableProductsID;
        public string[] nonConsumableProductsID;
        #endregion

        public void InitBillingManager()
        {
            // Because the state is static, a second call or a second instance after success skips
            // setup entirely.
            if (IsInitialized())
            {
                return;
            }

            // IDs are lowercased in place before registration, so ProcessPurchase's exact
            // comparison and the keyword search run against lowercase IDs; keywords passed in must
            // be lowercase to match.
            for (int i = 0; i < consumableProductsID.Length; i++)
            {
                consumableProductsID[i] = consumableProductsID[i].ToLower();
            }

            for (int i = 0; i < nonConsumableProductsID.Length; i++)
            {
                nonConsumableProductsID[i] = nonConsumableProductsID[i].ToLower();
            }

            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);

            InitProducts(builder, ProductType.Consumable, consumableProductsID);
            InitProducts(builder, ProductType.NonConsumable, nonConsumableProductsID);

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Returned instead of a price whenever the store isn't ready or the product or its
        /// localized price is missing.
        /// </summary>
        string unloadText = "unknown";

        public string GetPriceByIdentifier(ProductType productType, string id)
        {
            if (!IsInitialized())
            {
                return unloadText;
            }

            Product product = storeController.products.WithID(id);
            if (product == null)
            {
                return unloadText;
            }

            // An empty localized price counts as not loaded and gives unloadText.
            if (product.metadata.localizedPriceString != string.Empty)
            {
                return product.metadata.localizedPriceString;
            }

            return unloadText;
        }

        /// <summary>
        /// id must be one of the registered lowercase IDs or the call does nothing; the product
        /// type argument doesn't affect the purchase.
        /// </summary>
        public void BuyItem(string id, ProductType pt)
        {
            if (!IsInitialized())
            {
                return;
            }

            Product product = storeController.products.WithID(id);
            if (product == null)
            {
                return;
            }

            BuyProductID(id);
        }

        public void RestorePurchase()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Restore only runs on iOS and macOS; the loading popup is hidden in the callback
            // whatever the result.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");
                PopupManager.Instance.ShowLoadingPopup();
                var apple = extensionProvider.GetExtension<IAppleExtensions>();

                apple.RestoreTransactions((result) =>
                {
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                    PopupManager.Instance.HideLoadingPopup();
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        /// <summary>
        /// Case-sensitive substring match over the stored IDs; keyword "gem" over {"gem_1",
        /// "gem_2", "remove_ad"} returns the first two, and a type other than consumable or
        /// non-consumable gives null.
        /// </summary>
        public string[] GetProductIdsByKeywords(ProductType pt,string keyWord)
        {
            string[] targetArr;

            switch (pt)
            {
                case ProductType.Consumable:
                    targetArr = consumableProductsID;
                    break;
                case ProductType.NonConsumable:
                    targetArr = nonConsumableProductsID;
                    break;
                default:
                    targetArr = null;
                    break;
            }

            if (targetArr == null) return null;
            List<string> productIdList = new List<string>();

            for (int i = 0; i < targetArr.Length; i++)
            {
                if (targetArr[i].IndexOf(keyWord) >= 0)
                {
                    productIdList.Add(targetArr[i]);
                }
            }

            return productIdList.ToArray();
        }

        /// <summary>
        /// Prices follow the order of the matching IDs, but IDs the store doesn't know are skipped
        /// so positions can shift; an empty localized price is added as is, unlike
        /// GetPriceByIdentifier.
        /// </summary>
        public string[] GetPriceByKeyword(ProductType productType, string keyWord)
        {
            if (!IsInitialized())
            {
                return null;
            }
            List<string> priceList = new List<string>();

            string[] foundIDs = GetProductIdsByKeywords(productType, keyWord);
            if (foundIDs == null)
            {
                return null;
            }

            for (int i = 0; i < foundIDs.Length; i++)
            {
                Product product = storeController.products.WithID(foundIDs[i]);
                if (product != null)
                {
                    priceList.Add(product.metadata.localizedPriceString);
                }
            }

            return priceList.ToArray();
        }

        static System.Action<bool> jj;

        #region interface_member

        public void OnInitialized(IStoreController sc, IExtensionProvider ep)
        {
            Debug.Log("OnInitialized : PASS");
            storeController = sc;
            extensionProvider = ep;
        }

        /// <summary>
        /// Only logs, leaving the static state unset, so every method that checks IsInitialized
        /// keeps returning early.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        /// <summary>
        /// Called by Unity IAP for each purchase to deliver, including restored ones; the ID is
        /// matched against both lists and sent to billingListener, which must be assigned.
        /// Returning Complete tells Unity IAP the purchase is finished.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PopupManager.Instance.HideLoadingPopup();
            string productId = args.purchasedProduct.definition.id;

            for (int i = 0; i < consumableProductsID.Length; i++)
            {
                if (consumableProductsID[i] == productId)
                {
                    billingListener.OnBuyed(ProductType.Consumable, productId);
                }
            }

            for (int i = 0; i < nonConsumableProductsID.Length; i++)
            {
                if (nonConsumableProductsID[i] == productId)
                {
                    billingListener.OnBuyed(ProductType.NonConsumable, productId);
                }
            }

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
            PopupManager.Instance.HideLoadingPopup();
        }
        #endregion

        bool IsInitialized()
        {
            return storeController != null && extensionProvider != null;
        }

        /// <summary>
        /// Registers each ID as its own store-specific ID for both the App Store and Google Play.
        /// </summary>
        void InitProducts(ConfigurationBuilder builder, ProductType productType, string[] productIDs)
        {
            for (int i = 0; i < productIDs.Length; i++)
            {
                string productID = productIDs[i];

                builder.AddProduct(productID, productType, new IDs
                    {
                        { productID, AppleAppStore.Name},
                        { productID, GooglePlay.Name},
                    });
            }
        }

        /// <summary>
        /// Maps a product type to its configured ID array, null for any other type.
        /// </summary>
        string[] GetProductIdsByType(ProductType pt)
        {
            switch (pt)
            {
                case ProductType.Consumable:
                    return consumableProductsID;
                case ProductType.NonConsumable:
                    return nonConsumableProductsID;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The loading popup is shown only when a purchase actually starts; an exception from the
        /// store call hides it again.
        /// </summary>
        void BuyProductID(string productId)
        {
            Debug.Log("ProductID: "+ productId);
            try
            {
                if (IsInitialized())
                {
                    Product product = storeController.products.WithID(productId);

                    if (product != null && product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        PopupManager.Instance.ShowLoadingPopup();
                        storeController.InitiatePurchase(product);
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
            catch (System.Exception e)
            {
                Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
                PopupManager.Instance.HideLoadingPopup();
            }
        }
    }
}
