/*
 * Two-step control tutorial popup: it highlights the jump control and waits for the player to
 * jump, does the same for the switch control, then closes itself. Each step tells IngameController
 * which action is allowed and resets its tutoCurrCount, then polls every frame until that count
 * reaches the step's target. Closing kills the listed DOTween animations, pops the popup and then
 * ends the tutorial in IngameController. The back key is ignored, so the sequence cannot be
 * skipped that way.
 */
using DG.Tweening;
using LineBomb.Ingame;
using FENLEVIA.Base;
using FENLEVIA.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    public class TutorialPopup : PopupBase
    {
        [SerializeField] private FENLEVIA.Base.CanvasRootObject _switchRootObj;
        [SerializeField] private FENLEVIA.Base.CanvasRootObject _jumpRootObj;
        [SerializeField] private Image _switchFadeImage;
        [SerializeField] private Image _jumpFadeImage;
        [SerializeField] private Image _switchIconImage;
        [SerializeField] private Image _jumpIconImage;

        public DOTweenAnimation[] doTweenAnimations;

        private const int JumpCount = 1;
        private const int SwitchCount = 1;

        public override void PreInit()
        {
            base.PreInit();

            _switchRootObj.SetActiveCanvasGroup(false, 0f);
            _jumpRootObj.SetActiveCanvasGroup(false, 0f);
            _switchFadeImage.enabled = false;
            _jumpFadeImage.enabled = false;

            // Players who already finished the tutorial have its animations stopped at startup.
            if (FENLEVIA.Libraries.Singleton<FENLEVIA.Data.GameDataManager>.Instance.userInfo.isPlayedTutorial)
                StopAllTutoTweenAnimation();
        }

        public override IEnumerator ShowPopup()
        {
            // 맨 위에 표시
            transform.SetAsLastSibling();
            SetActiveCanvasGroup(true,0f);
            transform.localScale = Vector3.one;

            this.isShown = true;
            StartCoroutine(TutorialProcess());

            // Returns at once: the tutorial runs in its own coroutine, so the popup's show does
            // not wait for the player.
            yield break;
        }


        IEnumerator TutorialProcess()
        {
            // 문구 노출 
            _jumpIconImage.SetAlpha(1f);
            _jumpFadeImage.enabled = true;

            _jumpRootObj.SetActiveCanvasGroup(true, 0.2f);

            FENLEVIA.Libraries.Singleton<IngameController>.Instance.availableTutoAction = CharacterAction.Jump;
            FENLEVIA.Libraries.Singleton<IngameController>.Instance.tutoCurrCount = 0;
            while(FENLEVIA.Libraries.Singleton<IngameController>.Instance.tutoCurrCount < JumpCount)
                yield return null;

            // After the jump: a 1 s pause, the icon dims, the hint fades out over 0.2 s, and a 0.4
            // s wait comes before the switch step.
            yield return new WaitForSeconds(1f);

            _jumpIconImage.SetAlpha(0.5f);
            _jumpFadeImage.enabled = false;

            _jumpRootObj.SetActiveCanvasGroup(false, 0.2f);

            yield return new WaitForSeconds(0.4f);

            _switchIconImage.SetAlpha(1f);
            _switchFadeImage.enabled = true;

            _switchRootObj.SetActiveCanvasGroup(true, 0.2f);

            FENLEVIA.Libraries.Singleton<IngameController>.Instance.availableTutoAction = CharacterAction.Switch;
            FENLEVIA.Libraries.Singleton<IngameController>.Instance.tutoCurrCount = 0;
            while(FENLEVIA.Libraries.Singleton<IngameController>.Instance.tutoCurrCount < SwitchCount)
                yield return null;

            yield return new WaitForSeconds(1f);
            _switchIconImage.SetAlpha(0.5f);
            _switchFadeImage.enabled = false;

            _switchRootObj.SetActiveCanvasGroup(false, 0.2f);

            yield return new WaitForSeconds(0.4f);

            // 튜토리얼 닫기
            OnPresseTutorialCloseButton();
        }

        public override void OnPressedBackKey()
        {
        }

        public void OnPresseTutorialCloseButton()
        {
            StopAllTutoTweenAnimation();

            FENLEVIA.Libraries.Singleton<PopupManager>.Instance.PopHidePopup();

            // 강제로 튜토리얼 종료
            FENLEVIA.Libraries.Singleton<IngameController>.Instance.OnEndedTutorial();
        }

        private void StopAllTutoTweenAnimation()
        {
            for(int i = 0; i < doTweenAnimations.Length; i++)
                doTweenAnimations[i].DOKill();
        }
    }
}
