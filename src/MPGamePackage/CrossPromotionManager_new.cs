/*
 * Fills the cross-promotion banner, a title-screen interstitial and a list of banner icons from
 * the promotions returned by CrossPromotionService, loading every sprite with Resources.Load.
 * LoadCrossPromotion picks a random app for the banner and starts its show coroutine. It stores a
 * model for another random app and starts a coroutine that binds it once the title scene is
 * current and not in transition. It then hands one icon model per promotion to
 * OnDownalodDoneBannerIconAction, and Release drops the stored model and the interstitial
 * reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MPGamePackage
{
    // 크로스 프로모션 서버에서 배너, 전면, 배너 아이콘 광고를 받아 붙입니다. 전면 광고는 타이틀 화면에서 한 번 보여줍니다.
    public class CrossPromotionManager_new : Singleton<CrossPromotionManager_new>
    {
        [SerializeField] CrossBanner _crossBanner;
        [SerializeField] CrossIntersitial _crossInter;

        public Action<List<BannerIconModel>> OnDownalodDoneBannerIconAction;

        IntersitialModel _interModel;

        public void LoadCrossPromotion()
        {
            // Random.Range with int arguments excludes its upper bound, so with 4 promotions the
            // index is 0 to 3.
            var promotions = CrossPromotionService.GetPromotions();

            var bannerApp = promotions[Random.Range(0, promotions.Length)];
            _crossBanner.BindResources(new BannerModel
            {
                appIcon = Resources.Load<Sprite>(bannerApp.iconPath),
                bannerBG = Resources.Load<Sprite>(bannerApp.bannerPath),
                andLink = bannerApp.andLink,
                iosLink = bannerApp.iosLink
            });
            _crossBanner.SetPrePosition();
            _crossBanner.StartCoroutine(_crossBanner.ShowBanner());

            // This pick is drawn independently of the banner's, so both can show the same app.
            var interApp = promotions[Random.Range(0, promotions.Length)];
            _interModel = new IntersitialModel
            {
                btn_close = Resources.Load<Sprite>(CrossPromotionService.CloseButtonPath),
                content = Resources.Load<Sprite>(interApp.interPath),
                btn_play = Resources.Load<Sprite>(CrossPromotionService.PlayButtonPath),
                andLink = interApp.andLink,
                iosLink = interApp.iosLink
            };
            StartCoroutine(ShowIntersitialOnTitle());

            var iconModels = new List<BannerIconModel>();
            foreach (var app in promotions)
            {
                iconModels.Add(new BannerIconModel
                {
                    appIcon = Resources.Load<Sprite>(app.iconPath),
                    appName = app.appName,
                    andLink = app.andLink,
                    iosLink = app.iosLink
                });
            }
            // Only handlers subscribed before this call receive the icon list.
            if (OnDownalodDoneBannerIconAction != null) OnDownalodDoneBannerIconAction(iconModels);
        }

        IEnumerator ShowIntersitialOnTitle()
        {
            var sceneManager = Singleton<GameSceneManager>.Instance;
            while (sceneManager.CurrSceneType != SceneType.Title || sceneManager.IsTransition)
                yield return null;

            _crossInter.BindResources(_interModel, true);
        }

        // 전면 광고를 닫으면 호출됩니다: 다시 보이지 않도록 리소스를 놓습니다.
        public void Release()
        {
            _interModel = null;
            _crossInter = null;
        }
    }
}
