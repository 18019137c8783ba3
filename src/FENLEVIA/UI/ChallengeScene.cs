/*
 * Challenge selection scene wrapping ChallengeScrollView. PreInit sets up the grid, then after a
 * 0.1 second Invoke marks it initialised and builds the model data. ShowWill repeats that init and
 * refresh so each visit reflects the latest cleared challenge. ShowWill also stops the background
 * particles, hides the map lines and configures the top bar.
 */
using System.Collections;
using System.Collections.Generic;
using LineBomb.Ingame;
using FENLEVIA.Base;
using FENLEVIA.BoomThrow.UI;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Native;
using FENLEVIA.Sdb;
using UnityEngine;

namespace FENLEVIA.UI
{
	public class ChallengeScene : SceneBase
    {
        [SerializeField] ChallengeScrollView _challengeScrollView;
        [SerializeField] ParticleSystem _bgParticleSystem;
		
		public override void PreInit()
		{
			base.PreInit();

            _challengeScrollView.PreInitChallengeScrollView();

            Invoke("DelayInit", 0.1f);
		}

        /// <summary>
        /// Called by its string name through Invoke from PreInit, so renaming it silently stops the
        /// delayed init.
        /// </summary>
        void DelayInit()
        {
            _challengeScrollView.InitChallengeScrollView();
            _challengeScrollView.RefreshChallengeScrollView();
        }

        public override IEnumerator ShowWill()
        {
            Singleton<AdManager>.Instance.IsShowBannerDuringBackground = false;

            _bgParticleSystem.Clear();
            _bgParticleSystem.Stop();

            Singleton<MapGenerator>.Instance.Map.SetEnableLine(false);

            Singleton<CommonTopbar>.Instance.ShowGoodType(false, GoodsType.Gems);

            _challengeScrollView.InitChallengeScrollView();
            _challengeScrollView.RefreshChallengeScrollView();

            yield return base.ShowWill();
        }

        public override void OnPressedBackKey()
        {
            // Back presses during a scene transition are ignored. Otherwise the previously saved
            // scene is restored if ChangeSaveBeforeScene succeeds, with the Title scene as the
            // fallback.
            if (Singleton<GameSceneManager>.Instance.IsTransition)
            {
                return;
            }

            if (!Singleton<GameSceneManager>.Instance.ChangeSaveBeforeScene())
            {
                Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.Title, true, isCheckTransition: false, isSaveBeforeScene: false);
            }
        }
    }
}
