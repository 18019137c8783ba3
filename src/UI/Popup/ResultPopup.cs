/*
 * Result popup shown when a run ends. Init settles the run: it adds a first-clear stage reward and
 * hides and resets the bottom buttons. It then picks a promo banner and fills either the Normal
 * score panel or the stage panel. Finally it updates best score, stage progress, play count and
 * gems, and flags a rate-app prompt. ShowPopup plays the opening, the stage panel sequence, the
 * optional rating prompt and the banner, and at the end scales the bottom buttons in. The button
 * handlers may show an interstitial ad before the chosen scene change or reset.
 */
using System.Collections;
using DG.Tweening;
using LineBomb.Ingame;
using LineBomb.Sound;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using UI.Popup;
using UnityEngine;

namespace UI.Popup
{
    public class ResultPopup : AnimatorPopup
    {
        [SerializeField] private ResultBannerArea _resultBannerArea;
        [SerializeField] private ResultFreeModeArea _resultFreeModeArea;
        [SerializeField] private ResultStageModeArea _resultStageModeArea;
        [SerializeField] private Transform[] _bottomButtons;
        [SerializeField] private Transform _bottomButtonsParent;
        
        [SerializeField] private RectTransform _retryButtonIcon;
        [SerializeField] private CanvasRootObject _retryButton;
        [SerializeField] private CanvasRootObject _nextStageButton;
        
        [SerializeField] private Transform _menuButton;
        [SerializeField] private Transform _homeButton;

        /// <summary>
        /// Zero means no banner was picked; ShowPopup and the panel layout both branch on this.
        /// </summary>
        private float _currTotalBannerHeight;
        /// <summary>
        /// Saved once in PreInit, so OnEndedResultAnimation offsets from the original position
        /// instead of stacking shifts.
        /// </summary>
        private float _oriBottomButtonsParentLocalY;
        private CommonSetting _commonSetting;
        private bool _isShowRateApp;
        
        public override void PreInit()
        {
            base.PreInit();
            _resultBannerArea.PreInit();
            _oriBottomButtonsParentLocalY = _bottomButtonsParent.localPosition.y;
            _commonSetting = SdbInstance<CommonSetting>.Get();
        }
        
        public override void Init()
        {
            base.Init();

            var score = Singleton<IngameController>.Instance.Score;
            var userData = Singleton<GameDataManager>.Instance.userInfo;

            GlobalValue.ignoreMapGene = false;

            if (GlobalValue.isClearStage && userData.clearedChallengeIdx < GlobalValue.currChallengeIdx)
            {
                // The bonus applies only to a stage not cleared before, and it is computed before
                // gems are added below. Integer division steps it every 10 stages: at index 23 it
                // is base + 2 * 5 = base + 10.
                Singleton<IngameController>.Instance.GetGems += _commonSetting.challengeRewardBaseGems + GlobalValue.currChallengeIdx / 10 * 5;
            }
            
            foreach (var v in _bottomButtons)
            {
                // Leftover scale tweens are killed before zeroing, so the buttons stay hidden
                // until PlayBottomButtonsAnimation.
                v.DOKill();
                v.localScale = Vector3.zero;
            }

            _menuButton.DOKill();
            _menuButton.localScale = Vector3.zero;

            _homeButton.DOKill();
            _homeButton.localScale = Vector3.zero;

            // When this flag is set, Init stops here: no banner is chosen and no score, gems or
            // play count are saved.
            if (GlobalValue.isGoGemStoreDuringGame)
            {
                return;
            }
            
            _currTotalBannerHeight = 0f;
            _currTotalBannerHeight = _resultBannerArea.InitResultBannerArea();
            
            // The panel sits higher (480 rather than 360) when a banner was picked.
            _resultFreeModeArea.transform.parent.localPosition = new Vector2(0f, _currTotalBannerHeight > 0 ? 480 : 360);
            _resultFreeModeArea.SetActiveCanvasGroup(false, 0f);
            _resultStageModeArea.SetActiveCanvasGroup(false, 0f);
            _retryButton.SetActiveCanvasGroup(false, 0f);
            _nextStageButton.SetActiveCanvasGroup(false, 0f);

            if (GlobalValue.gameType == GameType.Normal)
            {
                // The stored best is passed before the update below, so the label shows the
                // previous best.
                _resultFreeModeArea.InitResultScoreArea(Singleton<IngameController>.Instance.Score, userData.bestScore, Singleton<IngameController>.Instance.GetGems);
                _retryButton.SetActiveCanvasGroup(true, 0f);
                
                if (score > userData.bestScore)
                {
                    userData.bestScore = score;
                    userData.SaveData(new[] { "bestScore" });
                }
            }
            else
            {
                // The stage number is 1-based for display, and the score serves as progress toward
                // the stage's obstacle count.
                _resultStageModeArea.InitResultStageArea(GlobalValue.currChallengeIdx + 1, Singleton<IngameController>.Instance.Score, GlobalValue.currChallengeMaxObstacleCount, Singleton<IngameController>.Instance.GetGems);
                if (GlobalValue.isClearStage)
                {
                    _nextStageButton.SetActiveCanvasGroup(true, 0f);

                    if (userData.clearedChallengeIdx < GlobalValue.currChallengeIdx)
                    {
                        userData.clearedChallengeIdx = GlobalValue.currChallengeIdx;
                        userData.SaveData(new[] { "clearedChallengeIdx" });
                    }
                    
                }
                else
                {
                    _retryButton.SetActiveCanvasGroup(true, 0f);
                }
            }
            
            // The play count rises before the rate-app check and before IsCanShowInterInterval
            // reads it.
            userData.playCount++;
            
            userData.gems += Singleton<IngameController>.Instance.GetGems;
            userData.SaveData(new[] { "gems", "playCount" });
            
            // Because this is an equality test, the prompt appears only on the run whose count
            // matches the setting exactly.
            _isShowRateApp = userData.playCount == _commonSetting.rateAppMinimalPlayCount;

            if (GlobalValue.gameType == GameType.Normal)
                Singleton<GameServiceManager>.Instance.ReportScore(RankingBoardType.bestScore, score);
        }

        public override IEnumerator ShowPopup()
        {
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.GameResult, 0f);
            
            // Order matters: first the opening animation, then the stage panel sequence in stage
            // mode, then the rating prompt, then the banners.
            yield return base.ShowPopup();

            if(GlobalValue.gameType == GameType.Stage)
                yield return _resultStageModeArea.ShowResultArea();

            if (_isShowRateApp)
            {
                // The flag is cleared before the call, so the prompt does not repeat if the popup
                // shows again.
                _isShowRateApp = false;
                Singleton<NotificationManager>.Instance.TestRateApp();
            }
            
            if (_currTotalBannerHeight > 0f)
            {
                // The banner area calls back with false, which keeps the bottom buttons at their
                // original height; without a banner they are raised 100 units.
                _resultBannerArea.ShowResultBannerArea(OnEndedResultAnimation);
            }
            else
            {
                OnEndedResultAnimation(true);
            }
        }

        public override IEnumerator HidePopup()
        {
            // The retry icon loops forever, so its tween is killed and its scale reset to keep it
            // from carrying into the next showing.
            _retryButtonIcon.DOKill();
            _retryButtonIcon.localScale = Vector3.one;
            
            _resultBannerArea.HideAll();

            if (GlobalValue.isGoGemStoreDuringGame)
            {
                GlobalValue.savePopupTypeDuringGame = PopupType.ResultPopup;
            }
            
            yield return base.HidePopup();
        }

        public void OnStartScoreCount()
        {
            if (GlobalValue.gameType == GameType.Normal)
            {
                _resultFreeModeArea.StartChangeScoreValue();
            }
            else
            {
                _resultStageModeArea.StartChangeScoreValue();
            }
        }
        
        public void OnStartCoinAnimation()
        {
            if (GlobalValue.gameType == GameType.Normal)
            {
                _resultFreeModeArea.StartCoinAnimation();
            }
            else
            {
                _resultStageModeArea.StartCoinAnimation();
            }
        }

        public void OnEndedResultAnimation(bool noneResultBanner = false)
        {
            _bottomButtonsParent.localPosition = new Vector2(0f, noneResultBanner ? _oriBottomButtonsParentLocalY + 100f : _oriBottomButtonsParentLocalY);
            
            // An infinite yoyo between full and 0.85 scale pulses the retry icon until HidePopup
            // kills it.
            _retryButtonIcon.DOScale(0.85f, 0.4f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
            
            PlayBottomButtonsAnimation();
        }

        private void PlayBottomButtonsAnimation()
        {
            foreach (var v in _bottomButtons)
            {
                v.DOScale(Vector3.one, 0.4f).SetEase(Ease.InOutBack);
            }

            // Normal mode reveals the home button and stage mode the menu button; the same split
            // drives the back key.
            if (GlobalValue.gameType == GameType.Normal)
            {
                _homeButton.DOScale(Vector3.one, 0.4f).SetEase(Ease.InOutBack);
            }
            else
            {
                _menuButton.DOScale(Vector3.one, 0.4f).SetEase(Ease.InOutBack);
            }
        }

        public override void OnPressedBackKey()
        {
            base.OnPressedBackKey();
            Debug.Log("[ZK] RESult POpup BACK KEY!!");
            if (GlobalValue.gameType == GameType.Normal)
            {
                OnPressedHomeButton();
            }
            else
            {
                OnPressedMenuButton();
            }
        }

        public void OnPressedMenuButton()
        {
            // Each navigation handler runs its action directly unless the interval check passes;
            // in that case the interstitial receives the action as its callback.
            if (!IsCanShowInterInterval())
            {
                GoStageMenuAction();
            }
            else
            {
                Singleton<AdManager>.Instance.ShowInterstitial(GoStageMenuAction,
                    InterPlacement.DefaultInterstitial);
            }
        }

        public void OnPressedRankingButton()
        {
            Singleton<GameServiceManager>.Instance.ShowHighScoreRanking(RankingBoardType.bestScore);
        }

        public void OnPressedRetryButton()
        {
            if (!IsCanShowInterInterval())
            {
                RetryAction();
            }
            else
            {
                Singleton<AdManager>.Instance.ShowInterstitial(RetryAction, InterPlacement.DefaultInterstitial);
            }
        }

        public void OnPressedHomeButton()
        {
            if (!IsCanShowInterInterval())
            {
                GoHomeAction();
            }
            else
            {
                Singleton<AdManager>.Instance.ShowInterstitial(GoHomeAction, InterPlacement.DefaultInterstitial);
            }
        }

        public void OnPressedNextStageButton()
        {
            // Advances to the next stage; past the last one, the index is restored and the
            // all-clear popup is shown over the challenge scene instead.
            GlobalValue.currChallengeIdx++;
            if (GlobalValue.currChallengeIdx < GlobalValue.challengeCount)
            {
                if (!IsCanShowInterInterval())
                {
                    Singleton<IngameController>.Instance.ResetGame();
                }
                else
                {
                    // Both branches reset the game with the already-advanced index.
                    Singleton<AdManager>.Instance.ShowInterstitial(RetryAction, InterPlacement.DefaultInterstitial);
                }
            }
            else
            {
                GlobalValue.currChallengeIdx--;
                Singleton<PopupManager>.Instance.PopHidePopup();
                Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Challenge, false, false, false);
                Singleton<PopupManager>.Instance.ShowPopup(PopupType.StageAllClearPopup, true, false);
            }
        }

        private bool IsCanShowInterInterval()
        {
            var userPlayCount = Singleton<GameDataManager>.Instance.userInfo.playCount;

            var showMinimalPlayCount = _commonSetting.interShowMinimalPlayCount;
            // Example with a minimum of 5 and an interval of 3: play counts 5, 8 and 11 return
            // true, while 6, 7 and anything below 5 return false.
            if (userPlayCount < showMinimalPlayCount)
            {
                return false;
            }

            return (userPlayCount - showMinimalPlayCount) % _commonSetting.interInterval == 0;
        }

        private void GoStageMenuAction()
        {
            // Both scene exits set the reset flag and pop the popup before changing scene; the
            // stage menu loads the challenge scene and home loads the title scene.
            GlobalValue.isCharDistanceReset = true;
            Singleton<PopupManager>.Instance.PopHidePopup();
            Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Challenge, false, false, false);
        }

        
        
        private void GoHomeAction()
        {
            GlobalValue.isCharDistanceReset = true;
            Singleton<PopupManager>.Instance.PopHidePopup();
            Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Title, true, false, false);
        }
        
        private void RetryAction()
        {
            Singleton<IngameController>.Instance.ResetGame();
        }
    }
}
