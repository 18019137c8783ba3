using System;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using LineBomb.Ingame;
using UI.Popup;

namespace FENLEVIA.Native
{
    // 보상형 광고 보상은 모두 여기서 지급합니다.
    public class AdListener
    {
        public Action<bool> OnChangedRewardAvailablity;

        public void OnShowDoneRewardVideo(RewardPlacement rewardPlacement)
        {
            switch (rewardPlacement)
            {
                case RewardPlacement.GemReward:
                    var userInfo = Singleton<GameDataManager>.Instance.userInfo;
                    userInfo.gems += SdbInstance<CommonSetting>.Get().adReward;
                    userInfo.SaveData("gems");
                    Singleton<CommonTopbar>.Instance.ChangeGoodsValue(GoodsType.Gems, userInfo.gems, GoodsChangeType.CountUp, 0.4f);
                    break;
                case RewardPlacement.ContinueReward:
                    Singleton<PopupManager>.Instance.PopHidePopup();
                    Singleton<IngameController>.Instance.OnReviveCharacter();
                    break;
            }
        }
    }
}
