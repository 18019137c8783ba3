/*
 * Settings popup that mirrors the sound manager's background-music and effect switches in two
 * toggles and shows the app version. It also has a button that flips a global free-continue flag
 * and recolors its label.
 */
using DG.Tweening;
using LineBomb.Sound;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popup
{
    public class SettingPopup : PopupBase
    {
        [SerializeField] private Toggle _bgmToggle;
        [SerializeField] private Toggle _sfxToggle;
        [SerializeField] private Text _gameVersionText;
        [SerializeField] private Text _kevinText;
        [SerializeField] private Color _textOriColor;
        [SerializeField] private Color _specialColor;

        public override void PreInit()
        {
            base.PreInit();
            // The toggles take the sound manager's current state during setup, so they open
            // matching it.
            _bgmToggle.isOn = Singleton<SoundManager>.Instance.IsBgmOn;
            _sfxToggle.isOn = Singleton<SoundManager>.Instance.IsSfxOn;
            _gameVersionText.text = "Ver." + Application.version;
        }

        public void OnChangedBgmToggle(bool isOn)
        {
            Singleton<SoundManager>.Instance.SetSound(SoundType.Bgm, isOn);
        }
        public void OnChangedSoundToggle(bool isOn)
        {
            Singleton<SoundManager>.Instance.SetSound(SoundType.SFX, isOn);
        }

        public void OnPressedKevin()
        {
            GlobalValue.isContinueFree = !GlobalValue.isContinueFree;
            // The label color shows the flag's state: the special color while it is on, the
            // original color while it is off.
            _kevinText.color = (GlobalValue.isContinueFree) ? _specialColor : _textOriColor;
        }
    }
}
