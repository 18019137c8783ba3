using System;
using LineBomb.Ingame;
using UnityEngine;

namespace FENLEVIA.Sdb
{
    /// <summary>
    /// Skin sprite sets per obstacle type, referenced from GameSetting.obstacleSkinSet.
    /// </summary>
    public class ObstaclePatternSkinSet : ScriptableObject
    {
        public ObstacleSkinSetDictionary obstacleSkinSetDictionary;
    }

    [Serializable]
    public class ObstacleSkinSetDictionary : SerializableDictionary<ObstacleType, ObstacleSkinSetArray> { }
}
