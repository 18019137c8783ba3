/*
 * Editor asset mapping each CharColorType to a CharacterSkinSet and to a list of ball indexes.
 * IntArray wraps an int array so it can serve as a dictionary value.
 */
using System;
using UnityEngine;

namespace FENLEVIA.Sdb
{
    [CreateAssetMenu(fileName = "CharacterSkinSetting", menuName = "LineBomb/CharacterSkinSetting", order = 1)]
    public class CharacterSkinSetting : ScriptableObject
    {
        public CharacterSkinSetDictionary characterSkinSetDictionary;
        public CharacterSkinBallIdxsDictionary characterSkinBallIdxsDictionary;
    }

    [Serializable]
    public class CharacterSkinSetDictionary : SerializableDictionary<CharColorType, CharacterSkinSet>{ }

    [Serializable]
    public class CharacterSkinBallIdxsDictionary : SerializableDictionary<CharColorType, IntArray>{}

    [Serializable]
    public class IntArray
    {
        public int[] array;
    }
}
