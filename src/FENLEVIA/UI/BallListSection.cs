/*
 * Shows the ball skin list with the dice price and starts a random skin draw. PreInit prepares the
 * scroll view and the price label once, and each show hides the top bar's goods display, enables
 * cell updates and rebuilds the list data. The draw button does nothing once the player owns as
 * many skins as skinNames lists. A player short of gems is sent to the gem store with
 * isLackGemTitle set. Otherwise the button switches to the BallGet section, which performs the
 * purchase.
 */
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace FENLEVIA.UI
{
    public class BallListSection : SectionBase
    {
        [SerializeField] private BallScrollView _boomScrollVeiw;
        [SerializeField] private Text _dicePriceText;
        [SerializeField] private RectTransform _adFreeButton;

        private CommonSetting _commonSetting;

        public override void PreInit()
        {
            base.PreInit();

            _boomScrollVeiw.PreInitBoomScrollView();
            _commonSetting = FENLEVIA.Sdb.SdbInstance<CommonSetting>.Get();

            _dicePriceText.text = FENLEVIA.Sdb.SdbInstance<CommonSetting>.Get().dicePrice.ToString();
        }

        public override IEnumerator ShowSection()
        {
            Singleton<CommonTopbar>.Instance.ShowGoodType(false, GoodsType.None);
            // InitBallScrollView has to run before RefreshBallScrollView, because cell updates are
            // skipped while the view is not initialised.
            _boomScrollVeiw.InitBallScrollView();
            _boomScrollVeiw.RefreshBallScrollView();
            yield return base.ShowSection();
        }

        #region OnPress Method
        public void OnPressedGetRandomSkinButton()
        {
            var userInfo = Libraries.Singleton<GameDataManager>.Instance.userInfo;
            int totalSkinCount = _commonSetting.skinNames.Length;

            // 가진 스킨이 총 스킨보다 많으면 뽑기가 불가능합니다. 예외처리를 해주자.
            if (userInfo.ballIdList.Count >= totalSkinCount)
            {
                return;
            }

            // 재화가 부족하면 상점으로, 충분하면 뽑을 수 있습니다.
            if (userInfo.gems < _commonSetting.dicePrice)
            {
                GlobalValue.isLackGemTitle = true;
                Libraries.Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.GemStore, false, false, true);
            }
            else
            {
                ((BallStoreScene)Libraries.Singleton<GameSceneManager>.Instance.GetScene(SceneType.BallStore)).ChangeSection("BallGet");
            }
        }

        public void OnPressedBackButton()
        {
        }
        #endregion
    }
}
