using System;
using System.Collections;
using System.Collections.Generic;
using FENLEVIA.Base;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using UnityEngine;

namespace UI.Popup
{
    [Serializable]
    public class PopupDictionary : SerializableDictionary<PopupType, PopupBase>
    {
    }

    public class PopupManager : Singleton<PopupManager>
    {
        [SerializeField] private PopupDictionary _popupDictionary;

        public readonly Stack<PopupBase> popupStack = new Stack<PopupBase>();
        private readonly HashSet<PopupBase> _topbarPopups = new HashSet<PopupBase>();

        public void PreInitPopupManager()
        {
            popupStack.Clear();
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
            popupStack.Push(popup);
            popup.StartCoroutine(ShowRoutine(popup, isWaitTransition));
        }

        private IEnumerator ShowRoutine(PopupBase popup, bool isWaitTransition)
        {
            while (isWaitTransition && Singleton<GameSceneManager>.Instance.IsTransition)
                yield return null;

            yield return popup.ShowPopup();
        }

        public void PopHidePopup()
        {
            if (popupStack.Count == 0)
                return;

            var popup = popupStack.Pop();
            if (_topbarPopups.Remove(popup))
                Singleton<CommonTopbar>.Instance.HideAll();

            popup.StopAllCoroutines();
            popup.StartCoroutine(popup.HidePopup());
        }

        public bool IsTopPopup(PopupType type)
        {
            return popupStack.Count > 0 && popupStack.Peek() == _popupDictionary[type];
        }

        public void OnPressedBackKey()
        {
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
