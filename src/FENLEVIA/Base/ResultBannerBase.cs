/*
 * Base for result-screen banners that start hidden, wait off-screen to the left, then fade in and
 * slide to x = 0. PreInit must run first, since it caches the RectTransform that every other
 * method uses.
 */
using DG.Tweening;
using UnityEngine;

namespace FENLEVIA.Base
{
    public abstract class ResultBannerBase : CanvasRootObject
    {
        private RectTransform _rectTrs;

        public override void PreInit()
        {
            base.PreInit();
            _rectTrs = GetComponent<RectTransform>();
            SetActiveCanvasGroup(false, 0);
        }

        public virtual void InitReusltBanner()
        {
            _rectTrs.localPosition = new Vector2(-Screen.width, 0);
        }
        
        public virtual void ShowResultBanner(Vector2 showLocalPosition, float delay)
        {
            _rectTrs.localPosition= showLocalPosition;
            
            SetActiveCanvasGroup(true, 0.2f);
            
            // The slide waits for the delay, so staggered banners enter in turn; ShowDone fires
            // only when the slide finishes.
            _rectTrs.DOLocalMoveX(0f, 0.3f).SetDelay(delay).OnComplete(ShowDone);
        }
        public virtual void HideResultBanner()
        {
            SetActiveCanvasGroup(false, 0f);
        }

        public float GetHeight()
        {
            return _rectTrs.sizeDelta.y;
        }

        public abstract void ShowDone();
        
        public abstract bool IsCanShow();
        public abstract void OnPressedBanner();
    }
}
