/*
 * Score panel for the Normal game type: it shows the reward and best score, then counts the score
 * label up from 0 to the final score.
 */
using DG.Tweening;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    public class ResultFreeModeArea : CanvasRootObject
    {
        [SerializeField] private Text _scoreText;
        [SerializeField] private Text _rewardGemsText;
        [SerializeField] private Text _bestScoreText;

        private int _showingScore;
        /// <summary>
        /// The setter rewrites the label, so the tween in StartChangeScoreValue updates the text on
        /// every step.
        /// </summary>
        public int ShowingScore
        {
            get { return _showingScore; }
            set
            {
                _showingScore = value;
                _scoreText.text = _showingScore.ToString();
            }
        }

        private int _endShowScore;

        public void InitResultScoreArea(int score, int bestScore, int reward)
        {
            SetActiveCanvasGroup(true, 0f);
            
            ShowingScore = 0;
            _endShowScore = score;

            _bestScoreText.text = "Best " + bestScore;
            _rewardGemsText.text = reward.ToString();
        }

        public void StartChangeScoreValue()
        {
            // Tweens from the current value (0 after InitResultScoreArea) to the stored final
            // score over 0.2 seconds at constant speed.
            DOTween.To(() => ShowingScore, n => ShowingScore = n,  _endShowScore, 0.2f).SetEase(Ease.Linear);
        }

        public void StartCoinAnimation()
        {
            // Passes the already-updated gem total, and the top bar counts up to it.
            Singleton<CommonTopbar>.Instance.ChangeGoodsValue(GoodsType.Gems,
                Singleton<GameDataManager>.Instance.userInfo.gems, GoodsChangeType.CountUp, 0.2f);
        }
    }
}
