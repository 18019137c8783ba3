/*
 * Shows a full-screen cross-promotion interstitial from an IntersitialModel. BindResources applies
 * the three sprites and sets canShow, which ShowIntersitial requires, and can show the ad right
 * away. Showing from the title scene disables the back key; the close button re-enables it, asks
 * CrossPromotionManager_new to release, and destroys this object, while tapping the content opens
 * the platform's store link.
 */
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.UI;
using FENLEVIA.Native;
using DG.Tweening;
namespace MPGamePackage
{
    public class CrossIntersitial : MonoBehaviour
    {
        [SerializeField] Image closeImg;
        [SerializeField] Image contentImg;
        [SerializeField] Image playImg;

        [SerializeField] DOTweenAnimation playAni;

        public bool isShowing = false;

        IntersitialModel curInterModel;
        /// <summary>
        /// Set only after a complete model is bound, so ShowIntersitial does nothing before that.
        /// </summary>
        protected bool canShow = false;

        public void BindResources(IntersitialModel newInterModel, bool showImmediately)
        {
            if (newInterModel == null || !newInterModel.IsAllDownloadDone())
            {
                Debug.Log("[YC] INTER MODEL CAN'T BIND!!");
                return;
            }

            curInterModel = newInterModel;

            AttachAndSetNative(closeImg, curInterModel.btn_close);
            AttachAndSetNative(contentImg, curInterModel.content);
            AttachAndSetNative(playImg, curInterModel.btn_play);
            canShow = true;
            if (showImmediately) ShowIntersitial();
        }

        void AttachAndSetNative(Image img, Sprite spr)
        {
            img.sprite = spr;
            img.SetNativeSize();
        }

        public virtual void ShowIntersitial()
        {
            Debug.Log("SHOW INTER!!!!!!");

            if (!canShow) return;

            // The back key is blocked only on the title scene, while the overlay is up.
            if (GameSceneManager.Instance.CurrSceneType == SceneType.Title)
            {
                BackKeyManager.Instance.isEnable = false;
            }

            gameObject.SetActive(true);
            playAni.DOPlay();
            isShowing = true;
        }

        public void OnPressedCloseButton()
        {
            // Re-enabled regardless of scene, which also undoes the title-scene block from
            // ShowIntersitial.
            BackKeyManager.Instance.isEnable = true;
            CrossPromotionManager_new.Instance.Release();
            DestroyImmediate(this.gameObject);
            isShowing = false;
        }
        /// <summary>
        /// Opens the link for Android or iOS; on other platforms or with no bound model the tap
        /// does nothing.
        /// </summary>
        public void OnPressedIntersitial()
        {
            if (curInterModel != null)
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        Application.OpenURL(curInterModel.andLink);
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        Application.OpenURL(curInterModel.iosLink);
                        break;
                }
            }
        }
    }
}
