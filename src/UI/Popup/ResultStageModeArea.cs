/*
 * Stage-mode result panel. Init fills the stage number, progress, pass or fail label and reward
 * while leaving those elements invisible. ShowResultArea, run as a coroutine by the result popup,
 * reveals them in sequence, with particle bursts on a clear.
 */
using System.Collections;
using DG.Tweening;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Extensions;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    public class ResultStageModeArea : CanvasRootObject
    {
        [SerializeField] private Text _stageText;
        [SerializeField] private Text _progressText;
        [SerializeField] private Text _passOrFailText;
        [SerializeField] private Text _rewardGemsText;

        [SerializeField] private Image _rewardIcon;
        [SerializeField] private ParticleSystem[] _pangparae;

        public void InitResultStageArea(int stageNum, int currProgress, int maxProgress, int reward)
        {
            SetActiveCanvasGroup(true, 0f);
            
            _stageText.text = stageNum.ToString();
            _progressText.text = currProgress + "/" + maxProgress;
            // The stage counts as passed only when progress reaches the maximum exactly, e.g.
            // 12/12 shows COMPLETED and 11/12 shows FAILED.
            _passOrFailText.text = currProgress == maxProgress ? "COMPLETED" : "FAILED";
            _rewardGemsText.text = reward.ToString();

            // These start transparent or scaled to zero so ShowResultArea can fade and scale them
            // up to 1.
            _stageText.SetAlpha(0f);
            _progressText.SetAlpha(0f);
            _rewardGemsText.SetAlpha(0f);
            _passOrFailText.transform.SetScale(0f);
            _rewardIcon.transform.SetScale(0f);
        }

        public IEnumerator ShowResultArea()
        {
            if (GlobalValue.isClearStage)
            {
                foreach (var p in _pangparae)
                {
                    p.Play();
                }
            }
            
            // The stage fade is not awaited and runs alongside the progress fade; the coroutine
            // waits only on the progress fade, the pass label pop and the reward icon pop.
            _stageText.DOFade(1f, 0.3f);
            yield return _progressText.DOFade(1f, 0.2f).WaitForCompletion();
            
            // OutBack with an overshoot of 4 makes the label bounce past full size.
            yield return _passOrFailText.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack, 4f).WaitForCompletion();
            _rewardGemsText.DOFade(1f, 0.2f).SetEase(Ease.OutBack, 3f);
            yield return _rewardIcon.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack, 3f).WaitForCompletion();
        }

        public void StartChangeScoreValue()
        {
            
        }

        public void StartCoinAnimation()
        {
            Singleton<CommonTopbar>.Instance.ChangeGoodsValue(GoodsType.Gems,
                Singleton<GameDataManager>.Instance.userInfo.gems, GoodsChangeType.CountUp, 0.2f);
        }
    }
}
