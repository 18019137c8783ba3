/*
 * Runs the purchase of a random ball skin each time the ball-get section opens, then hands off to
 * its animation. ShowSection picks an unowned skin id, stores it in GlobalValue.newBallId, charges
 * the dice price in gems and saves both the owned list and the gem count before the base show
 * animation plays. This method does not check the gem balance; BallListSection checks it before
 * switching here. When the section animation ends a BallGetPopup is shown, and the back action
 * returns to the BallList section.
 */
using LineBomb.Sound;
using FENLEVIA.Base;
using FENLEVIA.Data;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using System;
using System.Collections;
using System.Collections.Generic;
using UI.Popup;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class BallGetSection : AnimatorSection, ISectionBackable
    {
        private CommonSetting _commonSetting;

        public override void PreInit()
        {
            base.PreInit();

            _commonSetting = FENLEVIA.Sdb.SdbInstance<CommonSetting>.Get();
        }

        public override IEnumerator ShowSection()
        {
            var userInfo = Libraries.Singleton<GameDataManager>.Instance.userInfo;
            int dicePrice = _commonSetting.dicePrice;
            // The id is drawn before it is added to ballIdList, so the draw excludes every skin
            // already owned.
            int randomId = GetRandomId(_commonSetting.skinSprites.Length, userInfo.ballIdList);
            // 넣어줍니다.
            GlobalValue.newBallId = randomId;
            userInfo.gems -= dicePrice;
            userInfo.ballIdList.Add(randomId);

            userInfo.SaveData("ballIdList", "gems");

            Singleton<CommonTopbar>.Instance.ChangeGoodsValue(GoodsType.Gems, userInfo.gems, GoodsChangeType.CountUp, 0.2f);

            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.GetNewBallDice);

            yield return base.ShowSection();
        }

        /// <summary>
        /// Collects each id in 0..idLength-1 that is not in the exclusion list and picks one
        /// uniformly: for idLength 5 and owned {0, 2} the candidates are {1, 3, 4}, and the integer
        /// Random.Range(0, 3) picks index 0, 1 or 2.
        /// </summary>
        private int GetRandomId(int idLength, List<int> execptionIdList)
        {
            if (idLength >= execptionIdList.Count)
                new UnityException("I CANT GET RANDOM ID!!");

            var possibleIdList = new List<int>();
            for (int i = 0; i < idLength; ++i)
            {
                if (execptionIdList.Contains(i))
                    continue;

                possibleIdList.Add(i);
            }

            return possibleIdList[UnityEngine.Random.Range(0, possibleIdList.Count)];
        }

        public void OnPressedBack()
        {
            sectionAnimator.enabled = false;
            ((BallStoreScene)Libraries.Singleton<GameSceneManager>.Instance.GetScene(SceneType.BallStore)).ChangeSection("BallList");
        }

        public void OnEndedSectionAnimation()
        {
            Libraries.Singleton<PopupManager>.Instance.ShowPopup(PopupType.BallGetPopup, false);
        }
    }
}
