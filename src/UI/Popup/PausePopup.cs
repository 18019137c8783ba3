/*
 * A pause popup: showing it sets Time.timeScale to 0, and resume, close and back all restore 1 and
 * pop it. The home button also resumes first, then leaves for the title or challenge scene
 * depending on the game type.
 */
using System.Collections;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using LineBomb.Ingame;
using UnityEngine;

namespace UI.Popup
{
    public class PausePopup : PopupBase
    {
        // 게임 시간을 멈추므로 연출 없이 바로 뜬다
        protected override void PopupPreInit()
        {
            popupShowType = PopupShowType.None;
        }

        public override IEnumerator ShowPopup()
        {
            Time.timeScale = 0f;
            return base.ShowPopup();
        }

        public void OnPressedResumeButton()
        {
            Time.timeScale = 1f;
            Singleton<PopupManager>.Instance.PopHidePopup();
        }

        public void OnPressedHomeButton()
        {
            // Resuming first restores the time scale and pops this popup before the scene change
            // starts.
            OnPressedResumeButton();
            Singleton<IngameController>.Instance.ShowWillTitle(); // 볼과 장애물 생성을 타이틀 상태로
            GlobalValue.isCharDistanceReset = true;
            // Normal games return to the title; any other game type returns to the challenge
            // scene.
            if (GlobalValue.gameType == GameType.Normal)
                Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Title, true, false, false);
            else
                Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Challenge, false, false, false);
        }

        public override void OnPressedCloseButton()
        {
            OnPressedResumeButton();
        }

        public override void OnPressedBackKey()
        {
            OnPressedResumeButton();
        }
    }
}
