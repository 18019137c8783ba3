/*
 * Saved player and ad data; SaveData writes only the fields whose names it is given, through
 * GameDataManager.SaveFields.
 */
using System;
using System.Collections.Generic;

namespace FENLEVIA.Data
{
    [Serializable]
    public class UserInfo
    {
        public int gems;
        public int bestScore;
        public List<int> ballIdList = new List<int>();
        public int ballUsingId;
        public int clearedChallengeIdx = -1;
        public bool isBgmOn = true;
        public bool isSfxOn = true;
        public bool isRemovedAd;
        public bool isPlayedTutorial;
        public int meterForGem;
        public int playCount;
        public int reviewCount;

        /// <summary>
        /// Pass names with nameof, e.g. SaveData(nameof(gems), nameof(bestScore)); with no names,
        /// no field is written but PlayerPrefs.Save still runs.
        /// </summary>
        public void SaveData(params string[] fieldNames)
        {
            GameDataManager.SaveFields(this, fieldNames);
        }
    }

    [Serializable]
    public class AdInfo
    {
        public DateTime resetMpCoinTime;

        public void SaveData(params string[] fieldNames)
        {
            GameDataManager.SaveFields(this, fieldNames);
        }
    }
}
