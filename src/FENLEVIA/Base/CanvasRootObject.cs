/*
 * Base for a UI root that shows or hides itself and blocks input through one CanvasGroup, which is
 * cached on first lookup and added to the object if it has none.
 */
using DG.Tweening;
using UnityEngine;

namespace FENLEVIA.Base
{
    // CanvasGroup 으로 보이기/입력 받기를 켜고 끄는 UI 루트
    public class CanvasRootObject : MonoBehaviour
    {
        [SerializeField] protected CanvasGroup _canvasGroup;

        public virtual void PreInit()
        {
            FindCanvasGroup();
        }

        public virtual void Init() { }

        public void SetActiveCanvasGroup(bool isActive, float time = 0.1f)
        {
            var canvasGroup = FindCanvasGroup();
            canvasGroup.interactable = isActive;
            canvasGroup.blocksRaycasts = isActive;
            // DOKill stops a fade still running, so an older tween can't keep changing alpha after
            // the new state is set; a time of zero or less skips the tween.
            canvasGroup.DOKill();
            if (time > 0f)
                canvasGroup.DOFade(isActive ? 1f : 0f, time);
            else
                canvasGroup.alpha = isActive ? 1f : 0f;
        }

        private CanvasGroup FindCanvasGroup()
        {
            if (_canvasGroup == null)
                _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            return _canvasGroup;
        }
    }
}
