/*
 * A popup announcing a newly obtained ball: Init fills its image and name from CommonSetting using
 * GlobalValue.newBallId, and showing it plays a sound. The use button saves that id as the ball in
 * use and then closes, which pops the popup and sends the BallStore scene its back-key action.
 */
using System.Collections;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using LineBomb.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    public class BallGetPopup : PopupBase
    {
        [SerializeField] private Image _ballImage;
        [SerializeField] private Text _ballNameText;

        public override void Init()
        {
            base.Init();
            var commonSetting = SdbInstance<CommonSetting>.Get();
            // newBallId indexes two parallel arrays, so it must be valid for both skinSprites and
            // skinNames.
            _ballImage.sprite = commonSetting.skinSprites[GlobalValue.newBallId];
            _ballNameText.text = commonSetting.skinNames[GlobalValue.newBallId];
        }

        public override IEnumerator ShowPopup()
        {
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.GetNewBallPopup);
            return base.ShowPopup();
        }

        public void OnPressedUseButton()
        {
            var userInfo = Singleton<GameDataManager>.Instance.userInfo;
            userInfo.ballUsingId = GlobalValue.newBallId;
            userInfo.SaveData("ballUsingId");
            OnPressedCloseButton();
        }

        // 닫으면 공 목록으로 (BallGetSection.OnPressedBack)
        public override void OnPressedCloseButton()
        {
            Singleton<PopupManager>.Instance.PopHidePopup();
            Singleton<GameSceneManager>.Instance.GetScene(SceneType.BallStore).OnPressedBackKey();
        }

        /// <summary>
        /// The back key behaves exactly like the close button.
        /// </summary>
        public override void OnPressedBackKey()
        {
            OnPressedCloseButton();
        }
    }
}
