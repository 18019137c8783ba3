using FENLEVIA.Data;
using FENLEVIA.Libraries;
using UI.Popup;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class CommonTopbar : Singleton<CommonTopbar>
    {
        private const float FadeTime = 0.2f;

        [SerializeField] private GoodsDictionary _goodsDictionary;

        public void HideAll(bool isImmediately = false)
        {
            foreach (var pair in _goodsDictionary)
            {
                pair.Value.SetActiveCanvasGroup(false, isImmediately ? 0f : FadeTime);
            }
        }

        // GoodsType.None 이면 모두 숨김
        public void ShowGoodType(bool isImmediately, GoodsType type)
        {
            foreach (var pair in _goodsDictionary)
            {
                pair.Value.SetActiveCanvasGroup(pair.Key == type, isImmediately ? 0f : FadeTime);
            }

            // Only gems get a value refresh, set at once without animation.
            if (type == GoodsType.Gems)
                ChangeGoodsValue(type, Singleton<GameDataManager>.Instance.userInfo.gems, GoodsChangeType.Once);
        }

        public void ChangeGoodsValue(GoodsType type, int value, GoodsChangeType changeType, float time = 0f)
        {
            // Throws KeyNotFoundException if the type has no area in _goodsDictionary.
            _goodsDictionary[type].ChangeValue(value, changeType, time);
        }

        // 이어하기/결과 팝업에서 가면 게임 중 상점: 돌아오면 그 팝업을 다시 띄운다
        public void OnPressedGemButton()
        {
            var sceneManager = Singleton<GameSceneManager>.Instance;
            // Ignored during a transition or while already in the store.
            if (sceneManager.IsTransition || sceneManager.CurrSceneType == SceneType.GemStore)
                return;

            var popupManager = Singleton<PopupManager>.Instance;
            foreach (var type in new[] { PopupType.ContinuePopup, PopupType.ResultPopup })
            {
                if (!popupManager.IsTopPopup(type))
                    continue;

                // Remembers which popup was on top and hides it. The flag also stops IngameSection
                // from releasing the game when it hides.
                GlobalValue.isGoGemStoreDuringGame = true;
                GlobalValue.savePopupTypeDuringGame = type;
                popupManager.PopHidePopup();
            }

            // The store opens with isSaveBeforeScene set so back from the store returns to this
            // scene.
            sceneManager.ChangeScene(SceneType.GemStore, false, false, true);
        }
    }
}
