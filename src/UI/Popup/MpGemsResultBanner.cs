/*
 * Banner that advertises one cross-promoted app and grants gems when pressed. The app list arrives
 * through a download-done event subscribed in PreInit, and IsCanShow reports false until it has
 * arrived. Each showing takes the app at a cursor that starts at a random index and advances with
 * wraparound. A press starts a cooldown, grants gems, leaves the result popup for a scene change,
 * then opens the store link for the current platform.
 */
using System.Collections.Generic;
using FENLEVIA.Base;
using FENLEVIA.Data;
using MPGamePackage;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using UI.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    public class MpGemsResultBanner : ResultBannerBase
    {
        [SerializeField] private Text _adFreeReward;
        
        [SerializeField] private Text _appNameText;
        [SerializeField] private Image _appIconImage;

        private List<BannerIconModel> _bannerIconModelList;
        private BannerIconModel _currIconModel;
        private AdInfo _adInfo;
        private CommonSetting _commonSetting;

        private int _currIdx;

        public override void PreInit()
        {
            base.PreInit();
            _commonSetting = SdbInstance<CommonSetting>.Get();
            _adInfo = Singleton<GameDataManager>.Instance.adInfo;
            Singleton<CrossPromotionManager_new>.Instance.OnDownalodDoneBannerIconAction += OnPrepareMpFreeCoinRes;
        }

        private void OnPrepareMpFreeCoinRes(List<BannerIconModel> bannerIconModelList)
        {
            _bannerIconModelList = bannerIconModelList;
            // The int overload of Random.Range excludes the upper bound, so with 4 apps the cursor
            // starts somewhere from 0 to 3.
            _currIdx = Random.Range(0, _bannerIconModelList.Count);
        }

        public override void ShowResultBanner(Vector2 showLocalPosition, float delay)
        {
            _adFreeReward.text = _commonSetting.mpClickReward.ToString();

            _currIconModel = _bannerIconModelList[_currIdx];
            _appIconImage.sprite = _currIconModel.appIcon;
            _appIconImage.SetNativeSize();
            _appNameText.text = _currIconModel.appName;
            
            // The cursor advances after reading, so the next showing uses the following app; with
            // 3 apps it runs from 2 back to 0.
            _currIdx++;
            if (_currIdx == _bannerIconModelList.Count)
            {
                _currIdx = 0;
            }
            
            base.ShowResultBanner(showLocalPosition, delay);
        }
        public override void ShowDone()
        {
            
        }

        public override bool IsCanShow()
        {
            // The banner is hidden while the cooldown runs: if the saved reset time is now or
            // later, the difference is non-negative and the banner is skipped.
            if (_adInfo.resetMpCoinTime - System.DateTime.Now >= new System.TimeSpan(0, 0, 0, 0))
                return false;

            return _bannerIconModelList != null;
        }
        
        public override void OnPressedBanner()
        {
            // Starts the cooldown that IsCanShow checks and saves only that field; for example, an
            // mpCoinPacingMin of 30 keeps the banner out for 30 minutes.
            _adInfo.resetMpCoinTime = System.DateTime.Now.AddMinutes(_commonSetting.mpCoinPacingMin);
            _adInfo.SaveData(new[] { "resetMpCoinTime" });

            var userInfo = Singleton<GameDataManager>.Instance.userInfo;
            userInfo.gems += _commonSetting.mpClickReward;
            userInfo.SaveData(new[] { "gems" });

            Singleton<CommonTopbar>.Instance.ChangeGoodsValue(GoodsType.Gems, userInfo.gems, GoodsChangeType.CountUp, 0.4f);

            Singleton<PopupManager>.Instance.PopHidePopup();
            GlobalValue.isCharDistanceReset = true;
            if (GlobalValue.gameType == LineBomb.Ingame.GameType.Normal)
            {
                Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Title, true, false, false);
            }
            else
            {
                Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Challenge, false, false, false);
            }
            
            // Platforms other than Android and iOS open no link.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    Application.OpenURL(_currIconModel.andLink);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    Application.OpenURL(_currIconModel.iosLink);
                    break;
            }
        }
    }
}
