/*
 * A continue offer: spending Price gems or watching a ContinueReward video leads to Revive, while
 * the close button, the back key or the end of the countdown ends the game. Price, Init and the
 * countdown all read the CommonSetting cached in PopupPreInit.
 */
using System.Collections;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using LineBomb.Ingame;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    public class ContinuePopup : PopupBase
    {
        [SerializeField] private Text _timeText;
        [SerializeField] private Text _priceText;
        [SerializeField] private Button _videoButton;

        private CommonSetting _commonSetting;

        // 무료 이어하기(설정 팝업의 숨은 토글)면 보석 없이 이어하기
        private int Price => GlobalValue.isContinueFree ? 0 : _commonSetting.continueGemPrice;

        protected override void PopupPreInit()
        {
            _commonSetting = SdbInstance<CommonSetting>.Get();
        }

        public override void Init()
        {
            base.Init();
            _timeText.text = _commonSetting.continueAvailableTime.ToString();
            _priceText.text = Price.ToString();
            // This is checked once per Init, so the button does not update if a video becomes
            // ready while the popup is open.
            _videoButton.interactable = Singleton<AdManager>.Instance.IsRewardedVideoReady(RewardPlacement.ContinueReward);
        }

        public override IEnumerator ShowPopup()
        {
            yield return base.ShowPopup();

            var adManager = Singleton<AdManager>.Instance;
            // With continueAvailableTime 5 the label reads 5 down to 1, a second each, and then
            // the popup gives up. After each second the countdown also waits out any rewarded
            // video on screen.
            for (var left = _commonSetting.continueAvailableTime; left > 0; left--)
            {
                _timeText.text = left.ToString();
                yield return new WaitForSeconds(1f);
                while (adManager.isRewardVideoShown)
                    yield return null;
            }

            OnPressedCloseButton();
        }

        public void OnPressedContinueButton()
        {
            var userInfo = Singleton<GameDataManager>.Instance.userInfo;
            // When continuing is free, Price is 0, so this check never stops the player.
            if (userInfo.gems < Price)
            {
                GlobalValue.isLackGemTitle = true;
                Singleton<CommonTopbar>.Instance.OnPressedGemButton();
                return;
            }

            userInfo.gems -= Price;
            userInfo.SaveData("gems");
            Singleton<CommonTopbar>.Instance.ChangeGoodsValue(GoodsType.Gems, userInfo.gems, GoodsChangeType.CountUp, 0.2f);
            Revive();
        }

        public void OnPressedVideoButton()
        {
            Singleton<AdManager>.Instance.ShowRewardVideo(RewardPlacement.ContinueReward, Revive, null);
        }

        /// <summary>
        /// PopHidePopup stops this popup's coroutines, which ends the countdown so it cannot later
        /// close the popup and end the game after a revive.
        /// </summary>
        private void Revive()
        {
            Singleton<PopupManager>.Instance.PopHidePopup();
            Singleton<IngameController>.Instance.OnReviveCharacter();
        }

        // 포기(또는 시간 초과): 결과로
        public override void OnPressedCloseButton()
        {
            Singleton<PopupManager>.Instance.PopHidePopup();
            Singleton<IngameController>.Instance.OnGameEnded();
        }

        public override void OnPressedBackKey()
        {
            OnPressedCloseButton();
        }
    }
}
