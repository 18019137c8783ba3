/*
 * Shows one store product as an icon, name and price, and turns a buy press into a billing
 * request. A list creates the cell through PreInitShopCell, which sets its type, product id and
 * icon. The list may later call SetPrice once store prices arrive. Until then the price text holds
 * the placeholder "unknown", and OnPressedBuyButton refuses to buy while that placeholder is
 * shown.
 */
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace FENLEVIA.BoomThrow.UI
{
    public class StoreCell : MonoBehaviour
    {
        [SerializeField] Image _cellIcon;
        [SerializeField] Text _cellProductName;
        [SerializeField] Text _cellPriceText;
        [SerializeField] Sprite _removeIconSprite;
        [SerializeField] Sprite[] _coinIconSprite;

        string _cellProductId;
        StoreCellType _myCellType;

        public void PreInitShopCell(StoreCellType cellType, string productName, string price, string productId, int cellIdx)
        {
            _myCellType = cellType;

            _cellProductName.text = productName;
            _cellProductId = productId;
            // A missing price is shown as "unknown". The buy handler compares against this exact
            // text, so both places must keep the same string.
            _cellPriceText.text = string.IsNullOrEmpty(price) ? "unknown" : price; 

            _cellIcon.SetNativeSize();

            switch (cellType)
            {
                case StoreCellType.AdRemove:

                    SetStoreCell(_removeIconSprite);
                    break;
                case StoreCellType.Gem:
                    // Gem icons are picked by the cell's position in the list, clamped so that a
                    // list longer than the sprite array reuses the last sprite. For example, index
                    // 5 with 3 sprites uses sprite 2.
                    SetStoreCell(_coinIconSprite[Mathf.Clamp(cellIdx,0,_coinIconSprite.Length-1)]);
                    break;
                default:
                Debug.LogError("It's not impl..:" + cellType.ToString());
                    break;
            }
        }

        void SetStoreCell(Sprite iconSource)
        {
            _cellIcon.sprite = iconSource;
        }

        public void SetPrice(string price)
        {
            if (string.IsNullOrEmpty(price))
            {
                _cellPriceText.text = "unknown";
            }
            else
            {
                _cellPriceText.text = price;
            }
        }

        public void OnPressedBuyButton()
        {
            if (_cellPriceText.text == "unknown")
            {
                Debug.Log("This Price is unknown..!");
                return;
            }

            switch (_myCellType)
            {
                case StoreCellType.AdRemove :
                    Singleton<BillingManager>.Instance.BuyItem(_cellProductId, ProductType.NonConsumable);
                    break;
                case StoreCellType.Gem :
                    Debug.Log("[ZQ] Buy Coin!!:" + _cellProductId);
                    Singleton<BillingManager>.Instance.BuyItem(_cellProductId, ProductType.Consumable);
                    break;
            }
        }
    }
}
