/*
 * A result-screen banner offered only while a GemReward rewarded video is ready. It shows the
 * configured adReward amount, and when pressed it plays that video with HideResultBanner as the
 * callback; ShowDone does nothing.
 */
using FENLEVIA.Base;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    // 보상형 영상(GemReward)을 보면 adReward 보석 (지급은 AdListener)
    public class AdFreeGemResultBanner : ResultBannerBase
    {
        [SerializeField] private Text _rewardText;

        public override void PreInit()
        {
            base.PreInit();
            _rewardText.text = SdbInstance<CommonSetting>.Get().adReward.ToString();
        }

        public override void ShowDone()
        {
        }

        public override bool IsCanShow()
        {
            return Singleton<AdManager>.Instance.IsRewardedVideoReady(RewardPlacement.GemReward);
        }

        public override void OnPressedBanner()
        {
            Singleton<AdManager>.Instance.ShowRewardVideo(RewardPlacement.GemReward, HideResultBanner, null);
        }
    }
}
