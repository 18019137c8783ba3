using System;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using FENLEVIA.UI;

namespace FENLEVIA.Native
{
    // 젬 보상 지급 (이어하기 보상은 ContinuePopup 의 성공 콜백)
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
            }
        }
    }
}
