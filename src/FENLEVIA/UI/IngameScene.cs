/*
 * Scene that hosts gameplay and routes between its Ingame, Continue and Result sections. PreInit
 * caches the Ingame section from the section dictionary, so that key must exist. Showing the scene
 * sets AdManager.IsShowBannerDuringBackground to true (TitleScene sets it back to false) and opens
 * Ingame. On game over, a game that was not yet continued goes to Continue and any other goes to
 * Result. The back key pauses only while a game is playing.
 */
using LineBomb.Ingame;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using System.Collections;
using UI.Popup;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class IngameScene : SceneBase
    {
        [SerializeField] private CanvasRootObject _blurObject;

        private IngameSection _ingameSection;

        public override void PreInit()
        {
            base.PreInit();

            _ingameSection = (IngameSection)_sectionDictionary["Ingame"];
        }

        public override IEnumerator ShowWill()
        {
            Singleton<AdManager>.Instance.IsShowBannerDuringBackground = true;

            ChangeSection("Ingame");
            yield return base.ShowWill();
        }

        public void OnGameOver(bool isContinued)
        {
            if (!isContinued)
                ChangeSection("Continue");
            else
            {
                ChangeSection("Result");
            }
        }

        public override void OnPressedBackKey()
        {
            if (Singleton<IngameController>.Instance.IsPlaying)
                _ingameSection.OnPressedPauseButton();
        }

        /// <summary>
        /// 블러 뿌려주기
        /// </summary>
        public void SetBlur(bool isOn)
        {
            // A zero duration switches the blur on or off immediately.
            _blurObject.SetActiveCanvasGroup(isOn, 0f);
        }
    }
}
