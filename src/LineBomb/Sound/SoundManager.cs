/*
 * Singleton that plays background music and one-shot effects, with on/off switches stored in the
 * user record. InitSoundManager must run first. It loads the effect clips and the main BGM from
 * Resources, copies the saved switches from GameDataManager's user info and starts or stops music
 * to match. SetSound changes one switch, saves that field and reapplies it. Delayed effects go
 * through a queue drained by Invoke callbacks.
 */
using DG.Tweening;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using UnityEngine;
using System.Collections.Generic;
using FENLEVIA;
using UI.Popup;

namespace LineBomb.Sound
{
    public class SoundManager : Singleton<SoundManager>
    {
        [SerializeField] private AudioSource _bgmSource;
        [SerializeField] private AudioSource _effSource;
        public bool IsSfxOn { get; private set; }
        public bool IsBgmOn { get; private set; }
        private Dictionary<EffectSound, AudioClip> _effectDic;
        private AudioClip[] _comboClips;
        /// <summary>
        /// Each delayed PlayEffect queues one clip and schedules one callback, which plays the
        /// oldest clip. Example: A with delay 1 then B with delay 0.5 makes A sound at 0.5 and B at
        /// 1.
        /// </summary>
        private Queue<AudioClip> _delayEffQueue;

        private UserInfo _userInfo;

        public void InitSoundManager()
        {
            _delayEffQueue = new Queue<AudioClip>();

            // PlayEffect indexes this map directly, so only these sixteen keys are accepted; a
            // clip missing from Sounds/SFX is stored as null and later skipped silently.
            _effectDic = new Dictionary<EffectSound, AudioClip>
            {
                {EffectSound.ObstacleHit,GetSFX(EffectSound.ObstacleHit.ToString())},
                {EffectSound.GetFeverItem,GetSFX(EffectSound.GetFeverItem.ToString())},
                {EffectSound.GetGemItem,GetSFX(EffectSound.GetGemItem.ToString())},
                {EffectSound.SwitchBall,GetSFX(EffectSound.SwitchBall.ToString())},
                {EffectSound.BallJump_AND,GetSFX(EffectSound.BallJump_AND.ToString())},
                {EffectSound.BallJump_IOS,GetSFX(EffectSound.BallJump_IOS.ToString())},
                {EffectSound.GameOver,GetSFX(EffectSound.GameOver.ToString())},
                {EffectSound.BallDestroy,GetSFX(EffectSound.BallDestroy.ToString())},
                {EffectSound.GameResult,GetSFX(EffectSound.GameResult.ToString())},
                {EffectSound.Continue,GetSFX(EffectSound.Continue.ToString())},
                {EffectSound.FeverSound,GetSFX(EffectSound.FeverSound.ToString())},
                {EffectSound.HighScore,GetSFX(EffectSound.HighScore.ToString())},
                {EffectSound.GetNewBallDice,GetSFX(EffectSound.GetNewBallDice.ToString())},
                {EffectSound.GetNewBallPopup,GetSFX(EffectSound.GetNewBallPopup.ToString())},
                {EffectSound.Backbutton, GetSFX(EffectSound.Backbutton.ToString())},
                {EffectSound.ButtonClick, GetSFX(EffectSound.ButtonClick.ToString())},
            };
            

            InitSources();

            // GameDataManager's userInfo must be loaded before this runs; the reference is kept so
            // later switch changes write to the same object.
            _userInfo = GameDataManager.Instance.userInfo;
            IsBgmOn = _userInfo.isBgmOn;
            IsSfxOn = _userInfo.isSfxOn;
            ApplySetting();
            _bgmSource.volume = 0.75f;
        }

        private void InitSources()
        {
            _bgmSource.clip = Resources.Load<AudioClip>("Sounds/BGM/Main");
        }

        /// <summary>
        /// An unmatched SoundType changes nothing but still reapplies the current settings.
        /// </summary>
        public void SetSound(SoundType soundType, bool isOn)
        {
            switch (soundType)
            {
                case SoundType.Bgm:
                    IsBgmOn = isOn;
                    _userInfo.isBgmOn = IsBgmOn;
                    _userInfo.SaveData(new[] {"isBgmOn"});
                    break;
                case SoundType.SFX:
                    IsSfxOn = isOn;
                    _userInfo.isSfxOn = IsSfxOn;
                    _userInfo.SaveData(new[] {"isSfxOn"});
                    break;
            }

            ApplySetting();
        }

        /// <summary>
        /// Turning music off calls Stop, so turning it on again restarts the track from the start.
        /// </summary>
        public void ApplySetting()
        {
            if (IsBgmOn)
            {
                PlayBGM();
            }
            else
            {
                StopBGM();
            }
        }

        public void PlayBGM()
        {
            if (IsBgmOn && !_bgmSource.isPlaying)
            {
                _bgmSource.Play();
            }
        }

        public void PauseBGM()
        {
            if (IsBgmOn && _bgmSource.isPlaying)
            {
                _bgmSource.Pause();
            }
        }

        public void ResumeBGM()
        {
            if (IsBgmOn)
            {
                _bgmSource.UnPause();
            }
        }

        public void StopBGM()
        {
            _bgmSource.Stop();
        }

        /// <summary>
        /// The pitch tweens over 0.2 seconds only while music is on and playing; otherwise the
        /// request is dropped, not remembered.
        /// </summary>
        public void SetPitch(float pitch)
        {
            if (IsBgmOn && _bgmSource.isPlaying)
            {
                _bgmSource.DOPitch(pitch, 0.2f);
            }
        }


        private AudioClip GetSFX(string sfxName)
        {
            return Resources.Load<AudioClip>("Sounds/SFX/" + sfxName);
        }

        public void PlayEffect(EffectSound effSound, float delay = 0)
        {
            if (!IsSfxOn)
            {
                return;
            }

            AudioClip clip = _effectDic[effSound];
            if (clip == null)
            {
                return;
            }

            // Only a delay of exactly 0 plays at once; any other value takes the queued path.
            if (delay == 0)
            {
                _effSource.PlayOneShot(clip);
            }
            else
            {
                _delayEffQueue.Enqueue(clip);
                // Invoke finds the method by name, so renaming DelayPlayEffect breaks delayed
                // sounds with no compile error.
                Invoke("DelayPlayEffect", delay);
            }
        }

        private void DelayPlayEffect()
        {
            if (_delayEffQueue.Count == 0)
            {
                return;
            }

            AudioClip clip = _delayEffQueue.Dequeue();
            _effSource.PlayOneShot(clip);
        }

        /// <summary>
        /// On pause, each source pauses only if it is playing and its switch is on; on resume, each
        /// source is unpaused whenever its switch is on.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if (_effSource.isPlaying && IsSfxOn)
                {
                    _effSource.Pause();
                }

                if (_bgmSource.isPlaying && IsBgmOn)
                {
                    _bgmSource.Pause();
                }
            }
            else
            {
                if (IsSfxOn)
                {
                    _effSource.UnPause();
                }

                if (IsBgmOn)
                {
                    _bgmSource.UnPause();
                }
            }
        }
    }
}
