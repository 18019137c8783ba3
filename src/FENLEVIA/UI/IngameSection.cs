/*
 * Gameplay HUD with the score text and its shadow, stage and high-score banners, control buttons
 * and pause. ShowSection and HideSection share GlobalValue.isGoGemStoreDuringGame, so a trip to
 * the gem store mid-game keeps the running game instead of starting or releasing it. Banners go
 * through a queue drained by one coroutine that keeps the current item at the head until it
 * finishes, so a new item starts the coroutine only when the queue was empty. Control presses go
 * to IngameController and flash their icon only when it accepts the action.
 */
using DG.Tweening;
using LineBomb.Ingame;
using LineBomb.Sound;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UI.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class IngameSection : SectionBase
    {
        [SerializeField] private TMP_Text _scoreText;
        [SerializeField] private TMP_Text _scoreTextShadow;
        [SerializeField] private TMP_Text _stageText;
        [SerializeField] private GameObject _gameControlButtonParnet;
        [SerializeField] private Image _leftIcon;
        [SerializeField] private Image _rightIcon;
        [SerializeField] private GameObject _pauseButton;

        private Queue<TopTextData> _topTextDataQueue;

        private UserInfo _userInfo;
        /// <summary>
        /// Keeps the high-score banner to at most once per game; ClearScoreText resets it, except
        /// when the section is left for the gem store.
        /// </summary>
        private bool _isShowedHighScore;

        private float _defaultStageFontSize = 9f;

        public override void PreInit()
        {
            base.PreInit();
            _topTextDataQueue = new Queue<TopTextData>();
            _userInfo = Singleton<GameDataManager>.Instance.userInfo;

            ClearScoreText();
        }

        public override IEnumerator ShowSection()
        {
            Debug.Log("INGAME SECTION SHOW, GlobalValue.isGoGemStoreDuringGame: " + GlobalValue.isGoGemStoreDuringGame);

            // Normal mode shows a bare score at size 2.2, and other modes show the longer "score /
            // max" form at 1.3.
            SetFontSize(GlobalValue.gameType == GameType.Normal ? 2.2f : 1.3f);
            if (GlobalValue.isGoGemStoreDuringGame) {
                // Returning from the gem store: the game was kept, so only the score label, which
                // was cleared on hide, needs restoring.
                if (Singleton<IngameController>.Instance.IsPlaying) {
                    OnChangedScore(Singleton<IngameController>.Instance.Score);
                }
            }
            else {
                Singleton<CommonTopbar>.Instance.HideAll();

                // Stage games start before the show animation, and Normal games start only after
                // it has finished.
                if(GlobalValue.gameType == GameType.Stage)
                    Singleton<IngameController>.Instance.OnStartGame();
            }

            yield return base.ShowSection();

            if (!GlobalValue.isGoGemStoreDuringGame) {
                if(GlobalValue.gameType == GameType.Normal)
                    Singleton<IngameController>.Instance.OnStartGame();
            }

            // The flag is consumed here so the next show counts as a fresh entry.
            GlobalValue.isGoGemStoreDuringGame = false;
        }

        public override void HideSection(float time = 0.1f)
        {
            Debug.Log("HIDE SECTION INGAME!");
            base.HideSection(time);

            // Leaving for the gem store keeps the game and the high-score-shown flag; any other
            // hide releases the game.
            if (GlobalValue.isGoGemStoreDuringGame) {
                ClearScoreText(true);
                return;
            }

            Singleton<IngameController>.Instance.ReleaseGame();

            ClearScoreText();
        }

        public void SetEnableIngameUi(bool enable)
        {
            _gameControlButtonParnet.SetActive(enable);
            _pauseButton.SetActive(enable);
        }

        public void OnEndedGame()
        {
            SetActiveCanvasGroup(false);
            ClearScoreText();
        }

        public void ClearScoreText(bool isChangedGemStore = false)
        {
            _scoreText.text = " ";
            _scoreTextShadow.text = " ";
            _stageText.text = string.Empty;
            _stageText.alpha = 0;

            if (!isChangedGemStore)
                _isShowedHighScore = false;
        }

        public void OnChangedScore(int newScore)
        {
            if (GlobalValue.gameType == GameType.Normal)
            {
                string str = newScore.ToString();
                _scoreText.text = str;
                _scoreTextShadow.text = str;
                // No banner appears when there is no previous best (0) or when it was already
                // shown. With a best of 10, score 10 shows nothing and score 11 shows it once.
                if (_userInfo.bestScore == 0 || _isShowedHighScore)
                    return;
                
                if(newScore <= _userInfo.bestScore)
                    return;

                ShowHighScoreText();
                _isShowedHighScore = true;
            }
            else
            {
                // Stage mode shows the score against GlobalValue.currChallengeMaxObstacleCount;
                // score 5 with 20 gives "5 / 20".
                string str = newScore.ToString() + " / " + GlobalValue.currChallengeMaxObstacleCount;

                _scoreText.text = str;
                _scoreTextShadow.text = str;
            }
        }

        public void OnPressedLeftKey()
        {
            if (!Singleton<IngameController>.Instance.PressedCharActionProcess(CharacterAction.Switch))
                return;

            ButtonEffect(_leftIcon);
        }

        public void OnPressedRightKey()
        {
            if (!Singleton<IngameController>.Instance.PressedCharActionProcess(CharacterAction.Jump))
                return;

            ButtonEffect(_rightIcon);
        }

        private void ButtonEffect(Image iconImage)
        {
            // Completing the previous tween first makes rapid presses restart the flash from full
            // opacity instead of stacking fades; the icon then fades to half opacity over 0.4 s.
            iconImage.DOComplete();
            var originColor = iconImage.color;
            iconImage.color = new Color(originColor.r, originColor.g, originColor.b, 1f);
            iconImage.DOFade(0.5f, 0.4f);
        }

        public void SetStageText(int stageIdx)
        {
            Debug.Log("SET STAGE TEXT: " + stageIdx);
            // stageIdx is zero-based, so index 0 shows "STAGE 1".
            _topTextDataQueue.Enqueue(new TopTextData()
            {
                showText = "STAGE " + (stageIdx + 1),
                showType = TopTextShowType.StageText,
                fontSize = _defaultStageFontSize
            });

            // A count of 1 means the queue was empty and no drain coroutine is running, because a
            // running one keeps its item queued until that item is done.
            if (_topTextDataQueue.Count == 1)
                StartCoroutine(ShowTopText());
        }

        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.U))
                ShowHighScoreText();
        }

        public void ShowHighScoreText()
        {
            _topTextDataQueue.Enqueue(new TopTextData()
            {
                showText = "HIGH SCORE!",
                showType = TopTextShowType.HighScore,
                fontSize = _defaultStageFontSize
            });

            if (_topTextDataQueue.Count == 1)
                StartCoroutine(ShowTopText());
        }

        public void ShowTopText(string text, float fontSize = 9f)
        {
            // Custom text uses the HighScore presentation, including its sound and pop-in.
            _topTextDataQueue.Enqueue(new TopTextData()
            {
                showText = text,
                showType = TopTextShowType.HighScore,
                fontSize = fontSize
            });

            if (_topTextDataQueue.Count == 1)
                StartCoroutine(ShowTopText());
        }

        private IEnumerator ShowTopText()
        {
            while (_topTextDataQueue.Count > 0)
            {
                // Peek rather than Dequeue: the item stays at the head while shown, so new items
                // see Count > 1 and do not start a second coroutine.
                var showTextData = _topTextDataQueue.Peek();

                // Kills tweens left over from the previous item so they cannot fight the new one.
                _stageText.DOKill();
                _stageText.transform.DOKill();
                _stageText.text = showTextData.showText;
                _stageText.fontSize = showTextData.fontSize;
                switch (showTextData.showType)
                {
                    case TopTextShowType.StageText:
                        {
                            _stageText.alpha = 0;
                            _stageText.DOKill();
                            // Stage text fades in over 0.5 s, holds for 0.4 s and fades out over
                            // 0.4 s, 1.3 s in all.
                            yield return _stageText.DOFade(1f, 0.5f).WaitForCompletion();
                            yield return new WaitForSeconds(0.4f);
                            yield return _stageText.DOFade(0f, 0.4f).WaitForCompletion();
                        }
                        break;

                    case TopTextShowType.HighScore:
                        {
                            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.HighScore);
                            // High score pops up from zero scale with an overshooting ease over
                            // 0.4 s, holds for 1 s, then fades out over 0.4 s.
                            _stageText.transform.localScale = Vector3.zero;
                            _stageText.alpha = 1;
                            yield return _stageText.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack, 3f).WaitForCompletion();
                            yield return new WaitForSeconds(1f);
                            yield return _stageText.DOFade(0f, 0.4f).WaitForCompletion();
                        }
                        break;
                }

                _stageText.text = string.Empty;
                _topTextDataQueue.Dequeue();
            }
        }

        public void OnPressedPauseButton()
        {
            Singleton<PopupManager>.Instance.ShowPopup(PopupType.PausePopup, false, false);
        }

        private void SetFontSize(float size)
        {
            _scoreText.fontSize = size;
            _scoreTextShadow.fontSize = size;
        }
    }
}
