/*
 * Keeps a stack of open popups looked up by PopupType. ShowPopup initializes and pushes a popup,
 * then runs a coroutine on it that may wait for a scene transition before bringing it to the front
 * and showing it. PopHidePopup pops the top one, stops its coroutines and starts its hide. A
 * shared dimming image and the gem top bar follow the open popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENLEVIA.Base;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    [Serializable]
    public class PopupDictionary : SerializableDictionary<PopupType, PopupBase>
    {
    }

    public class PopupManager : Singleton<PopupManager>
    {
        [SerializeField] private PopupDictionary _popupDictionary;
        [SerializeField] private Image _dimmingImage; // 화면을 덮어 아래 터치를 막는 배경

        public readonly Stack<PopupBase> popupStack = new Stack<PopupBase>();
        private readonly HashSet<PopupBase> _topbarPopups = new HashSet<PopupBase>();

        public void PreInitPopupManager()
        {
            popupStack.Clear();
            RefreshDimming();
            foreach (var pair in _popupDictionary)
            {
                pair.Value.PreInit();
            }
        }

        /// <param name="isWaitTransition">씬 전환 중이면 전환이 끝난 뒤에 보여줌</param>
        /// <param name="isShowTopbar">팝업이 떠 있는 동안 상단 보석 표시</param>
        public void ShowPopup(PopupType type, bool isWaitTransition = false, bool isShowTopbar = false)
        {
            var popup = _popupDictionary[type];
            if (isShowTopbar)
            {
                _topbarPopups.Add(popup);
                Singleton<CommonTopbar>.Instance.ShowGoodType(false, GoodsType.Gems);
            }

            popup.Init();
            popup.InitBeforeShow();
            // The popup is pushed before its show coroutine starts, so it counts as the top popup
            // even while it waits for a transition.
            popupStack.Push(popup);
            // The coroutine runs on the popup itself, so PopHidePopup's StopAllCoroutines also
            // cancels a show that is still waiting.
            popup.StartCoroutine(ShowRoutine(popup, isWaitTransition));
        }

        private IEnumerator ShowRoutine(PopupBase popup, bool isWaitTransition)
        {
            while (isWaitTransition && Singleton<GameSceneManager>.Instance.IsTransition)
                yield return null;

            popup.transform.SetAsLastSibling();
            RefreshDimming();
            yield return popup.ShowPopup();
        }

        // 떠 있는 팝업 중 맨 위의 isDimming 팝업 바로 아래에 배경을 둔다
        private void RefreshDimming()
        {
            PopupBase top = null;
            // A Stack enumerates from top to bottom, so the first dimming popup found is the
            // frontmost one.
            foreach (var popup in popupStack)
            {
                if (popup.isDimming)
                {
                    top = popup;
                    break;
                }
            }

            _dimmingImage.gameObject.SetActive(top != null);
            if (top == null)
                return;

            var dim = _dimmingImage.transform;
            var index = top.transform.GetSiblingIndex();
            // SetSiblingIndex shifts the other siblings. With the image at 2 and the popup at 5,
            // removing the image moves the popup to 4, so the image goes to 4, right under it.
            // With the image at 6, it goes to 5.
            dim.SetSiblingIndex(dim.GetSiblingIndex() < index ? index - 1 : index);
        }

        public void PopHidePopup()
        {
            if (popupStack.Count == 0)
                return;

            var popup = popupStack.Pop();
            if (_topbarPopups.Remove(popup) && _topbarPopups.Count == 0)
                Singleton<CommonTopbar>.Instance.HideAll();

            popup.StopAllCoroutines();
            popup.StartCoroutine(popup.HidePopup());
            RefreshDimming();
        }

        public bool IsTopPopup(PopupType type)
        {
            return popupStack.Count > 0 && popupStack.Peek() == _popupDictionary[type];
        }

        public void OnPressedBackKey()
        {
            // Stack.Peek throws InvalidOperationException when no popup is open.
            popupStack.Peek().OnPressedBackKey();
        }

        public void ShowLoadingPopup()
        {
            ShowPopup(PopupType.LoadingPoupup);
        }

        public void HideLoadingPopup()
        {
            if (IsTopPopup(PopupType.LoadingPoupup))
                PopHidePopup();
        }
    }
}
