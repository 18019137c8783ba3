/*
 * Base popup on a canvas root. PreInit keeps the GameObject active but hides its canvas group.
 * ShowPopup brings the popup to the front and reveals it with the entrance chosen by
 * popupShowType, and HidePopup hides it at once. isShown turns true only when the entrance
 * finishes. The back key and the close button both pop the top popup through the PopupManager
 * singleton.
 */
using System.Collections;
using DG.Tweening;
using UI.Popup;
using UnityEngine;

namespace FENLEVIA.Base
{
    public class PopupBase : CanvasRootObject
    {
        public bool isShown { get; protected set; }
        public PopupShowType popupShowType;
        public bool isDimming = true;

        public override void PreInit()
        {
            base.PreInit();
            isShown = false;
            // The object stays active while hidden, so visibility rests on the canvas group alone.
            gameObject.SetActive(true);
            SetActiveCanvasGroup(false, 0f);
            PopupPreInit();
        }

        protected virtual void PopupPreInit()
        {
        }

        public virtual void InitBeforeShow() { }

        public virtual IEnumerator ShowPopup()
        {
            // As last sibling it draws over the other children of the same parent.
            transform.SetAsLastSibling();
            switch (popupShowType)
            {
                case PopupShowType.None:
                    SetActiveCanvasGroup(true, 0f);
                    break;
                case PopupShowType.Common:
                    SetActiveCanvasGroup(true, 0f);
                    transform.localScale = Vector3.one;
                    yield return transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 8, 0.5f)
                        .WaitForCompletion();
                    break;
                case PopupShowType.ScaleUp:
                    transform.localScale = Vector3.zero;
                    SetActiveCanvasGroup(true, 0f);
                    yield return transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack)
                        .WaitForCompletion();
                    break;
            }

            // Scale is reset after every case, including a popupShowType that no case matches.
            transform.localScale = Vector3.one;
            isShown = true;
        }

        public virtual IEnumerator HidePopup()
        {
            isShown = false;
            SetActiveCanvasGroup(false, 0f);
            yield break;
        }

        public virtual void OnPressedBackKey()
        {
            PopupManager.Instance.PopHidePopup();
        }

        public virtual void OnPressedCloseButton()
        {
            PopupManager.Instance.PopHidePopup();
        }
    }
}
