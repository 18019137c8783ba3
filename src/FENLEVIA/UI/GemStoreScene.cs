/*
 * Gem store scene built around a StoreList. PreInit creates the store cells. Each ShowWill sets up
 * the top bar and title and calls InitStoreList, which retries loading prices. DimissWill restores
 * a popup that was saved during a game.
 */
using System.Collections;
using System.Collections.Generic;
using FENLEVIA.Libraries;
using UI.Popup;
using UnityEngine;

using I2.Loc;
using FENLEVIA;
using FENLEVIA.Data;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using FENLEVIA.Base;

namespace FENLEVIA.UI
{
    public class GemStoreScene : SceneBase
    {
        [SerializeField] ParticleSystem _bgParticleSystem;
        [SerializeField] StoreList _storeList;
        [SerializeField] UnityEngine.UI.Text _titleText;

        public override void PreInit()
        {
            base.PreInit();
            _storeList.PreInitStoreList();
        }

        public override IEnumerator ShowWill()
        {
            Singleton<CommonTopbar>.Instance.ShowGoodType(false, GoodsType.Gems);

            _bgParticleSystem.Clear();
            _bgParticleSystem.Stop();

            _titleText.text = GlobalValue.isLackGemTitle ? I2.Loc.ScriptLocalization.lackGemTitle :
             I2.Loc.ScriptLocalization.storeTitle;

             // The lack-of-gems title is one-shot, so later visits show the normal store title.
             GlobalValue.isLackGemTitle = false;

            _storeList.InitStoreList();

            yield return base.ShowWill();
        }

        public override IEnumerator DimissWill()
        {
            if (GlobalValue.isGoGemStoreDuringGame)
            {
                // When the store was opened from inside a game, the popup type saved at that point
                // is shown again as the scene leaves.
                Singleton<PopupManager>.Instance.ShowPopup(GlobalValue.savePopupTypeDuringGame, false, true);

            }
            yield return base.DimissWill();
        }

        public override void OnPressedBackKey()
        {
            // Ignored during a transition. Otherwise this returns to the saved earlier scene, or
            // to the Title scene if none is restored.
            if (Singleton<GameSceneManager>.Instance.IsTransition)
            {
                return;
            }

            if (!Singleton<GameSceneManager>.Instance.ChangeSaveBeforeScene())
            {
                Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Title, true, isCheckTransition: false, isSaveBeforeScene: false);
            }
        }
    }
}
