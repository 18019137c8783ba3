/*
 * A result-screen banner that takes the player to the ball store to draw a ball at once. It is
 * offered only when the player has dicePrice gems and does not yet own as many balls as there are
 * skins.
 */
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    // 보석이 공 뽑기 가격만큼 있으면: 공 상점으로 가서 바로 뽑기
    public class GetNewBallResultBanner : ResultBannerBase
    {
        [SerializeField] private Text _priceText;

        private CommonSetting _commonSetting;

        public override void PreInit()
        {
            base.PreInit();
            _commonSetting = SdbInstance<CommonSetting>.Get();
            _priceText.text = _commonSetting.dicePrice.ToString();
        }

        public override void ShowDone()
        {
        }

        public override bool IsCanShow()
        {
            var userInfo = Singleton<GameDataManager>.Instance.userInfo;
            // With 12 skins and 12 owned balls the banner stays hidden, whatever the gem count.
            return userInfo.gems >= _commonSetting.dicePrice && userInfo.ballIdList.Count < _commonSetting.skinSprites.Length;
        }

        public override void OnPressedBanner()
        {
            GlobalValue.isImmediatelyGetBall = true;
            GlobalValue.isCharDistanceReset = true;
            Singleton<PopupManager>.Instance.PopHidePopup();
            Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.BallStore, false, false, false);
        }
    }
}
