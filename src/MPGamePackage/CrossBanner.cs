/*
 * Displays a cross-promotion banner built from a BannerModel: BindResources accepts only a fully
 * downloaded model, applies its sprites and wires the button to the store link for the running
 * platform. SetPrePosition must run before ShowBanner, since it caches the RectTransform and
 * original position that ShowBanner moves. ShowBanner slides the banner in from x -960 to 0 over
 * 0.4 s, then starts a repeating icon hop that loops while the component is enabled.
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using FENLEVIA.UI;

namespace MPGamePackage
{
    public class CrossBanner : MonoBehaviour
    {
        [SerializeField] Button button;
        [SerializeField] Image bg;
        [SerializeField] Image appIcon;

        BannerModel defaultBanner;
        string bannerLink;

        BannerModel curBannerModel;

        Coroutine iconAni = null;
        RectTransform rectTrs;
        Vector2 oriAnchoredPos;

        public void BindResources(BannerModel newBannerModel)
        {
            if (newBannerModel == null || !newBannerModel.IsAllDownloadDone())
            {
                Debug.Log("[YC] BANNER MODEL IS NOT BIND!!");
                return;
            }

            curBannerModel = newBannerModel;
            AttachToBanner(curBannerModel);
        }

        /// <summary>
        /// The original anchored position is cached only on the first call, so later calls restore
        /// it; the icon is reset to x 92.
        /// </summary>
        public void SetPrePosition()
        {
            gameObject.SetActive(true);

            if (rectTrs == null)
            {
                rectTrs = GetComponent<RectTransform>();
                oriAnchoredPos = rectTrs.anchoredPosition;
            }

            rectTrs.anchoredPosition = oriAnchoredPos;

            var iconTrs = appIcon.transform;
            iconTrs.localPosition = new Vector3(92f, 0f);
        }

        public virtual IEnumerator ShowBanner()
        {
            // Without a bound model nothing is moved or animated.
            if (curBannerModel == null) yield break;

            rectTrs.anchoredPosition = new Vector2(-960f, rectTrs.anchoredPosition.y);

            yield return rectTrs.DOAnchorPosX(0, 0.4f).WaitForCompletion();

            // Stops an earlier icon loop so repeated shows never run two at once.
            if(iconAni != null) StopCoroutine(iconAni);
            iconAni = StartCoroutine(PlayAppIconAni());

            yield return null;
        }

        private void AttachToBanner(BannerModel bm)
        {
            // Listeners are cleared so rebinding replaces the link rather than adding a second
            // handler; on platforms other than Android and iOS the button gets no handler.
            button.onClick.RemoveAllListeners();
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    button.onClick.AddListener(()=>
                    {
                        OnPressedCrossBanner(bm.andLink);
                    });
                    break;
                case RuntimePlatform.IPhonePlayer:
                    button.onClick.AddListener(()=>
                    {
                        OnPressedCrossBanner(bm.iosLink);
                    });
                    break;
            }

            bg.sprite = bm.bannerBG;
            bg.SetNativeSize();

            appIcon.sprite = bm.appIcon;
            appIcon.SetNativeSize();
        }

        /// <summary>
        /// Each cycle raises the icon to y 110 in 0.3 s, bounces it back to 0 in 0.7 s and waits 5
        /// s; enabled is checked only between cycles, and afterwards the icon snaps to y 0.
        /// </summary>
        private IEnumerator PlayAppIconAni()
        {
            var iconTrs = appIcon.transform;

            while (enabled)
            {
                yield return iconTrs.DOLocalMoveY(110f, 0.3f).WaitForCompletion();
                yield return iconTrs.DOLocalMoveY(0f, 0.7f).SetEase(Ease.OutBounce, 2f).WaitForCompletion();
                yield return new WaitForSeconds(5f);
            }
            iconTrs.DOLocalMoveY(0f, 0f);
        }

        void OnPressedCrossBanner(string appLink)
        {
            Application.OpenURL(appLink);
        }
    }
}
