/*
 * Builds and lays out the gem store: an optional remove-ads cell, then one cell per gem product,
 * stacked downward, with an iPhone-only restore button below. PreInitStoreList creates the cells
 * and subscribes to purchase events. InitStoreList runs on each show and loads prices until they
 * all arrive. The purchase callbacks update saved user data and the top bar. Buying ad removal
 * re-lays the remaining cells from the top.
 */
using System.Collections;
using System.Collections.Generic;
using FENLEVIA.BoomThrow.UI;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.Purchasing;

namespace FENLEVIA.UI
{
	public class StoreList : MonoBehaviour
	{
		[SerializeField] StoreCell _storeCellPrefab;
		[SerializeField] StoreFreeGemButton _storeFreeGem;
		[SerializeField] float _eachSizeY;

		[SerializeField] RectTransform _iosRestoreButton;
		float _spawnPosY;
		bool _isRestoreButtonVisible;

		string[] _gemProducts;
		string[] _removeAdProduct;

		bool _isPreInitDone;

		StoreCell _removeAdCell;
		StoreCell[] _gemCells;

		bool _isLoadAllProduct;

		Coroutine _delayChangeRoutine;

        public void PreInitStoreList()
        {
            // The restore purchases button is shown only on iPhone builds.
            _isRestoreButtonVisible = Application.platform == RuntimePlatform.IPhonePlayer;

            _gemProducts = Singleton<BillingManager>.Instance.GetProductIdsByKeywords(ProductType.Consumable, 
                "gem");

            _removeAdProduct = Singleton<BillingManager>.Instance.GetProductIdsByKeywords(ProductType.NonConsumable, 
                "remove");

            _isLoadAllProduct = false;

            bool isRemovedAd = Singleton<GameDataManager>.Instance.userInfo.isRemovedAd;
            _storeFreeGem.PreInitStoreFreeButton();

            if (!isRemovedAd)
            {
                // The remove-ads cell is created only for players who still see ads. It uses the
                // first id returned for the "remove" keyword.
                _removeAdCell = CreateStoreCell(StoreCellType.AdRemove, I2.Loc.ScriptLocalization.removeAdTitle, string.Empty, _removeAdProduct[0]);
            }

			int[] gemValArray = SdbInstance<CommonSetting>.Get().gems;
            _gemCells = new StoreCell[_gemProducts.Length];
            for (int i = 0; i < _gemProducts.Length; i++)
            {
                // Gem amounts come from CommonSetting.gems at the same index as the product, and
                // replace "XX" in the localized label.
                string gemString = I2.Loc.ScriptLocalization.gem.Replace("XX", gemValArray[i].ToString());
                _gemCells[i] = CreateStoreCell(StoreCellType.Gem, gemString, string.Empty, _gemProducts[i], cellIdx:i);
            }

            _iosRestoreButton.gameObject.SetActive(_isRestoreButtonVisible);

            if (_isRestoreButtonVisible)
            {
                // The restore button sits 50 units above the next free slot. With _eachSizeY 200
                // and four cells at 0, -200, -400 and -600, _spawnPosY ends at -800 and the button
                // at -750.
                _iosRestoreButton.anchoredPosition = new Vector2(0f, _spawnPosY + 50f);
            }

            _isPreInitDone = true;

            // Purchase events from the billing listener drive OnBuygedGem and OnBuyedRemoveAd.
            Singleton<BillingManager>.Instance.billingListener.OnBuyedGem += OnBuygedGem;
            Singleton<BillingManager>.Instance.billingListener.OnBuyedRemoveAd += OnBuyedRemoveAd;
        }

        StoreCell CreateStoreCell(StoreCellType storeCellType, string productName, string price, string productId = null, int cellIdx = 0)
        {
            var storeCell = Instantiate<StoreCell>(_storeCellPrefab, transform);
            
            // Cells start with an empty price, which shows as "unknown", until LoadProducts sets
            // them.
            storeCell.PreInitShopCell(storeCellType, productName, price, productId, cellIdx);
            storeCell.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, _spawnPosY);
            // Each new cell takes the current slot, and the cursor moves down one row.
            _spawnPosY -= _eachSizeY;

            return storeCell;
        }

        public void InitStoreList()
        {
            // InitBillingManager runs on every show, before any prices are read.
            Singleton<BillingManager>.Instance.InitBillingManager();

            if (!_isLoadAllProduct)
            {
                // Prices are loaded until one call succeeds. After that, later shows skip the
                // lookup.
                LoadProducts();
            }

            _storeFreeGem.InitFreeGemButton();
        }

        void LoadProducts()
        {
            string[] removeAdPrice = Singleton<BillingManager>.Instance.GetPriceByKeyword(ProductType.NonConsumable,
                     "remove_ad");

            string[] gemPrice = Singleton<BillingManager>.Instance.GetPriceByKeyword(ProductType.Consumable, "gem");

            // A null array means prices are not available yet. The flag stays false, so the next
            // InitStoreList tries again.
            if (removeAdPrice == null || gemPrice == null)
            {
                _isLoadAllProduct = false;
                return;
            }

            if (_removeAdCell != null && removeAdPrice.Length > 0)
            {
                _removeAdCell.SetPrice(removeAdPrice[0]);
            }

            for (int i = 0; i < _gemProducts.Length; i++)
            {
                // Gem prices are matched to cells by index, so the keyword lookup must return
                // prices in the same order as the product ids.
                _gemCells[i].SetPrice(gemPrice[i]);
            }

            _isLoadAllProduct = true;
        }

        void UpdateProducts()
        {
            if (!_isPreInitDone) return;

            bool isRemovedAd = Singleton<GameDataManager>.Instance.userInfo.isRemovedAd;
            // Layout restarts from the top, so the gem cells move up into the slot freed by a
            // destroyed remove-ads cell.
            _spawnPosY = 0f;
            //remove ad
            if (_removeAdCell != null)
            {
                if (!isRemovedAd)
                {
                    SetPositionCell(_removeAdCell);
                }
                else
                {
                    DestroyObject(_removeAdCell.gameObject);
                    _removeAdCell = null;
                }
            }

            //set Gem Cell

            if (_gemCells != null)
            {
                for (int i = 0; i < _gemProducts.Length; i++)
                {
                    SetPositionCell(_gemCells[i]);
                }
            }

            if (_isRestoreButtonVisible)
            {
                _iosRestoreButton.anchoredPosition = new Vector2(0f, _spawnPosY + 50f);
            }
        }

        void SetPositionCell(StoreCell cell)
        {
            cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, _spawnPosY);
            _spawnPosY -= _eachSizeY;
        }

        public void OnPressedRestroeButton()
        {
            Singleton<BillingManager>.Instance.RestorePurchase();
        }

        public void OnBuyedRemoveAd()
        {
            Debug.Log("[ZQ] On Buyed RemoveAD!!, " + Singleton<GameDataManager>.Instance.userInfo.isRemovedAd);

            // Returning early when the flag is already set keeps repeated events, such as a
            // restore, from hiding the banner and saving again.
            if (Singleton<GameDataManager>.Instance.userInfo.isRemovedAd)
            {
                return;
            }

            Singleton<GameDataManager>.Instance.userInfo.isRemovedAd = true;

            Singleton<AdManager>.Instance.ShowBanner(isShow: false);

            Singleton<GameDataManager>.Instance.userInfo.SaveData("isRemovedAd");

            UpdateProducts();
        }

		void OnBuygedGem(int idx)
        {
            // The top bar gets the new total before the stored value changes. For example, 120
            // held plus 50 bought shows 170, then userInfo.gems becomes 170 and is saved.
            int currGems = Singleton<GameDataManager>.Instance.userInfo.gems;
			int addedGems = SdbInstance<CommonSetting>.Get().gems[idx];

			Debug.Log("CUR gems : " + currGems + ", ADD gem : " + addedGems);

            Singleton<CommonTopbar>.Instance.ChangeGoodsValue(GoodsType.Gems, currGems + addedGems, GoodsChangeType.OncePunchScale);

            Singleton<GameDataManager>.Instance.userInfo.gems += addedGems;
            Singleton<GameDataManager>.Instance.userInfo.SaveData("gems");
		}

        IEnumerator DelayChangeValue(int gemVal, float delay)
        {
            float curTime = 0f;
            // Adds up frame time until delay seconds have passed, then sets the top bar gem value.
            while (curTime < delay)
            {
                curTime += Time.deltaTime;
                yield return null;
            }

            Singleton<CommonTopbar>.Instance.ChangeGoodsValue(GoodsType.Gems, gemVal, GoodsChangeType.OncePunchScale);
        }

        protected Coroutine RestartCo(Coroutine stopCo, IEnumerator startCo)
        {
            if (stopCo != null)
            {
                StopCoroutine(stopCo);
                // Nulling the parameter does not clear the caller's field, so the caller must keep
                // the returned handle instead.
                stopCo = null;
            }
            if (startCo != null)
            {
                return StartCoroutine(startCo);
            }
            else
            {
                return null;
            }
        }
    }
}
