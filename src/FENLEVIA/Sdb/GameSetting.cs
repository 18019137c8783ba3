/*
 * Loads settings assets from Resources and builds derived stage lookups. SdbInstance<T> loads one
 * asset per type the first time that type is touched and returns the cached reference afterwards.
 * GameSetting holds gameplay tuning plus stage and challenge tables. PreInitGameSettingData must
 * run before stageGroupDictionary, challengeStageList or challengeModeInfoList are read, because
 * it builds them from those tables.
 */
using System;
using System.Collections.Generic;
using LineBomb.Ingame;
using FENLEVIA.Extensions;
using Sirenix.OdinInspector;
using UI.Popup;
using UnityEngine;

namespace FENLEVIA.Sdb
{
    public static class SdbInstance<T> where T : ScriptableObject
    {
        private static T sdbData;

        static SdbInstance()
        {
            // Example: SdbInstance<GameSetting> loads Sdb/GameSetting; if no such asset exists,
            // Get returns null.
            sdbData = Resources.Load<T>("Sdb/"+typeof(T).Name);
        }

        public static T Get()
        {
            return sdbData;
        }

    }
    
    [CreateAssetMenu(fileName = "GameSetting", menuName = "LineBomb/GameSetting", order = 1)]
    public class GameSetting : ScriptableObject
    {
        public int feverSpeed;
        public int feverIgnoreFirstSpawnMeter;
        public int feverSpawnRandomRange;
        public int feverIgnoreSpawnMeter;
        public int gemSpawnMeterInterval;
        public int stageClearRewardGems;
        public int repeatStartStageIndex;
        public int maxDirStackCount;
        public float defaultInterval;
        public float holeSpikeWidth;
        public float difficultyPreInterval;
        
        public MapDirectionDictionary mapDirectionDictionary;
        public ObstacleGlobalSettingDictionary obstacleGlobalSettingDictionary;
        public ObstaclePatternSkinSet obstacleSkinSet;
        public Stage allStages;
        public StageOrder stageOrder;
        /// <summary>
        /// Unity does not serialize Dictionary fields, so this is filled only by
        /// PreInitGameSettingData.
        /// </summary>
        public Dictionary<int, List<StageData>> stageGroupDictionary;
        public Challenge challengeStages;
        public List<ChallengeModeInfo> challengeModeInfoList;
        
        [HideInInspector] public List<StageData> challengeStageList;

        public void PreInitGameSettingData()
        {
            // Each call rebuilds all three collections from scratch, so repeated calls do not
            // duplicate entries and inspector values are replaced.
            stageGroupDictionary = new Dictionary<int, List<StageData>>();
            StageData[] stageArr = allStages.dataArray;
            foreach (StageData data in stageArr)
            {
                // Stages go into lists by Group in array order; for example, groups 1, 1, 2 give
                // key 1 with two stages and key 2 with one.
                int group = data.Group;
                if (!stageGroupDictionary.ContainsKey(group))
                {
                    stageGroupDictionary.Add(group, new List<StageData>());
                }
                stageGroupDictionary[group].Add(data);
            }

            challengeStageList = new List<StageData>();
            challengeStageList.AddRange(challengeStages.dataArray.ToStageDataArray());

            challengeModeInfoList = new List<ChallengeModeInfo>();
            // One info per challenge row, in row order, carrying only its item count.
            foreach (ChallengeData data in challengeStages.dataArray)
            {
                ChallengeModeInfo info = new ChallengeModeInfo { itemCount = data.Itemcount };
                challengeModeInfoList.Add(info);
            }
        }
    }

    public class ChallengeModeInfo
    {
        public int itemCount;
    }

    [Serializable]
    public class ObstacleSkinSetArray
    {
        public ObstacleSkinArray[] skinSetArray;
    }
    
    [Serializable]
    public class ObstacleSkinArray
    {
        public Sprite[] skinArray;
    }
    
    /// <summary>
    /// Per obstacle type, a minimum interval and an additional width.
    /// </summary>
    [Serializable]
    public class ObstacleGlobalSettingDictionary : SerializableDictionary<ObstacleType, ObstacleGlobalSetting>{}
    [Serializable]
    public class ObstacleGlobalSetting
    {
        public float minInterval;
        public float additionalWidth;
    }
    
    [Serializable]
    public class MapDirectionDictionary : SerializableDictionary<NormalPathDirection, int> {}
}
