/*
 * Routes a completed purchase to the game by product type and ID substring: consumables whose ID
 * contains "gem" raise OnBuyedGem with a zero-based index, and non-consumables containing
 * "remove_ad" raise OnBuyedRemoveAd.
 */
using UnityEngine;
using UnityEngine.Purchasing;

using FENLEVIA.Data;
namespace FENLEVIA.Native
{
    public class BillingListener : MonoBehaviour
    {
        public System.Action<int> OnBuyedGem;
        public System.Action OnBuyedRemoveAd;
        public System.Action RestoreAction;

        public void OnBuyed(ProductType pt, string pID)
        {
            switch (pt)
            {
                case ProductType.Consumable:
                    if (pID.IndexOf("gem") >= 0)
                    {
                        if (OnBuyedGem != null)
                        {
                            // The index comes from the ID's last character, which must be a digit;
                            // an ID ending in 3 yields index 2.
                            OnBuyedGem((int.Parse(pID[pID.Length -1].ToString()) -1));
                        }
                    }
                    break;
                case ProductType.NonConsumable:
                    if (pID.IndexOf("remove_ad") >= 0)
                    {
                        if (OnBuyedRemoveAd != null)
                        {
                            OnBuyedRemoveAd();
                        }
                    }
                    break;
            }
        }
    }

}
