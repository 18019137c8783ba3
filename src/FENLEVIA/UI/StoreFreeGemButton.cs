/*
 * Button that plays a rewarded video for free gems. It caches ad availability from the AdManager
 * listener event. It enables itself only when a video is available and the gem placement is not
 * capped. Enabling starts a pulsing scale tween, and disabling stops it.
 */
using System;
using DG.Tweening;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class StoreFreeGemButton : MonoBehaviour
    {
        [SerializeField] Text _freeAdText;
        [SerializeField] Button _button;
        [SerializeField] Image _buttonBg;
        [SerializeField] Color _enableColor;
        [SerializeField] Color _disableColor;
        [SerializeField] RectTransform _rectTrs;

        string oriString;
        CommonSetting _commonSetting;

        bool _isAvailableVideo;

        public bool IsEnabled { get; set; }

        public void PreInitStoreFreeButton()
        {
            _commonSetting = SdbInstance<CommonSetting>.Get();
            _freeAdText.text = _freeAdText.text.Replace("XX", _commonSetting.adReward.ToString());

            // oriString keeps the label with the reward amount filled in, so EnableButton can
            // restore it after UpdateCoolDown has replaced the text.
            oriString = _freeAdText.text;

            Singleton<AdManager>.Instance.adListener.OnChangedRewardAvailablity += OnChangedRewardAvailablity;

        }

        public void InitFreeGemButton()
        {
            // Uses the last availability the event reported. Before any event it is false, so the
            // button starts disabled.
            SetEnableByAvailable(_isAvailableVideo);
        }

        public void OnPressedCoinButton()
        {
            // Both callbacks passed to ShowRewardVideo re-check availability and the cap.
            Singleton<AdManager>.Instance.ShowRewardVideo(RewardPlacement.GemReward, () => SetEnableByAvailable(_isAvailableVideo),
                () => SetEnableByAvailable(_isAvailableVideo));
        }

        public void UpdateCoolDown(TimeSpan leftTime)
        {
            // Formats hours, minutes and seconds as two digits each. For example, 1 h 5 m 3 s
            // becomes "01:05:03".
            string coolDownString = string.Format("{0:D2}:{1:D2}:{2:D2}", leftTime.Hours, leftTime.Minutes, leftTime.Seconds);
            _freeAdText.text = coolDownString;
        }

        void OnChangedRewardAvailablity(bool isAvailable)
        {
            _isAvailableVideo = isAvailable;
            SetEnableByAvailable(_isAvailableVideo);
        }

        void SetEnableByAvailable(bool isAvailable)
        {
            if (isAvailable && !Singleton<AdManager>.Instance.IsCapped(RewardPlacement.GemReward))
            {
                EnableButton(true);

            }
            else
            {
                EnableButton(false);
            }
        }

        public void EnableButton(bool isEnable)
        {
            Debug.Log("[ZQ] ENABLE BUTTON: " + isEnable);

            // Killing tweens and resetting the scale first keeps repeated calls from stacking
            // pulses or leaving the button shrunk.
            _rectTrs.DOKill();
            _rectTrs.localScale = Vector3.one;

            if (isEnable)
            {
                _rectTrs.DOScale(0.95f, 0.4f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
            }

            IsEnabled = isEnable;

            _button.interactable = isEnable;
            _buttonBg.color = isEnable ? _enableColor : _disableColor;
            _freeAdText.text = oriString.Replace("XX", _commonSetting.adReward.ToString());

        }
    }
}
