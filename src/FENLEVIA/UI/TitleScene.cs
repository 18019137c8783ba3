/*
 * Title screen showing the best score, the next stage, and a notice when the player can afford a
 * ball draw. Its buttons lead to the ranking board, settings, gem store, stage select, ball store
 * and a Normal game. PreInit lays out the background gradients from the main camera once, and
 * ShowWill refreshes the labels and the notice each time the scene appears, waiting 0.2 s before
 * the base show. Going to stage select or the ball store clears and stops the background
 * particles. The back key quits the application unless the cross interstitial is showing.
 */
using DG.Tweening;
using LineBomb.Ingame;
using LineBomb.Sound;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using MPGamePackage;
using System.Collections;
using UI.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class TitleScene : SceneBase
    {
        [SerializeField] private ParticleSystem _bgParticleSystem;
        [SerializeField] private Text _bestText;
        [SerializeField] private Text _stageText;
        [SerializeField] private DOTweenAnimation _notiAnimation;
        [SerializeField] private SpriteRenderer _homeGradient;
        [SerializeField] private SpriteRenderer[] _gradients;
        [SerializeField] private CrossIntersitial _crossInter;

        public override void PreInit()
        {
            base.PreInit();
            // Viewport (0, 0) is the bottom-left corner in world space. Its x places the left
            // gradient and, mirrored, the right one, while the home gradient sits at
            // orthographicSize, the camera's half-height, at z 10.
            var bottomPos = Camera.main.ViewportToWorldPoint(Vector3.zero);
            _homeGradient.transform.localPosition = new Vector3(0, Camera.main.orthographicSize, 10);
            _gradients[0].transform.localPosition = new Vector2(bottomPos.x, 0);
            _gradients[1].transform.localPosition = new Vector2(-bottomPos.x, 0);
        }

        public override IEnumerator ShowWill()
        {
            Libraries.Singleton<AdManager>.Instance.IsShowBannerDuringBackground = false;
            Libraries.Singleton<MapGenerator>.Instance.Map.SetEnableLine(true);
            _bestText.text = "Best " + Libraries.Singleton<GameDataManager>.Instance.userInfo.bestScore.ToString();
            // Shows clearedChallengeIdx + 2; with clearedChallengeIdx 3 the label reads "Stage 5".
            _stageText.text = "Stage " + (Libraries.Singleton<GameDataManager>.Instance.userInfo.clearedChallengeIdx + 2).ToString();

            _homeGradient.enabled = true;

            // Same threshold as the draw button in BallListSection: the notice appears when a draw
            // would not send the player to the gem store.
            if (Libraries.Singleton<GameDataManager>.Instance.userInfo.gems >= SdbInstance<CommonSetting>.Get().dicePrice) {
                _notiAnimation.DORestart();
                _notiAnimation.gameObject.SetActive(true);
            }
            else
                _notiAnimation.gameObject.SetActive(false);

            Libraries.Singleton<CommonTopbar>.Instance.ShowGoodType(false, GoodsType.None);
            Libraries.Singleton<IngameController>.Instance.ShowWillTitle();

            yield return new WaitForSeconds(0.2f);

            yield return base.ShowWill();
        }

        public override IEnumerator DimissWill()
        {
            _homeGradient.enabled = false;
            _notiAnimation.gameObject.SetActive(false);
            yield return base.DimissWill();
            // Rewound after the base dismissal so the notice is back at its starting pose, and
            // ShowWill restarts it before showing it again.
            _notiAnimation.DORewind();
        }

        public override void OnPressedBackKey()
        {
            if (_crossInter.isShowing)
                return;

            Application.Quit();
        }

        #region Custom Method
        public void OnPressedRankingButton()
        {
            Libraries.Singleton<GameServiceManager>.Instance.ShowHighScoreRanking(RankingBoardType.bestScore);
        }

        public void OnPressedSettingButton()
        {
            Libraries.Singleton<PopupManager>.Instance.ShowPopup(PopupType.SettingPopup, false);
        }

        public void OnPressedGemShopButton()
        {
            Libraries.Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.GemStore);
        }

        public void OnPressedStageButton()
        {
            Libraries.Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Challenge);
            _bgParticleSystem.Clear();
            _bgParticleSystem.Stop();
        }

        public void OnPressedTapToPlay()
        {
            // IngameSection reads gameType to choose the font size and when to start the game, so
            // it is set before the scene change.
            GlobalValue.gameType = GameType.Normal;
            Libraries.Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.InGame, true);
        }

        public void OnPressedBoomStore()
        {
            // Ignored during a transition, so the particles are not stopped and a second scene
            // change is not requested.
            if (Libraries.Singleton<GameSceneManager>.Instance.IsTransition)
                return;

            _bgParticleSystem.Clear();
            _bgParticleSystem.Stop();

            Libraries.Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.BallStore);
        }
        #endregion
    }
}
