/*
 * Editor asset choosing a UISkinSet for each ColorType through the serializable dictionary
 * declared beside it.
 */
using System;
using UnityEngine;

namespace FENLEVIA.Sdb
{
    [CreateAssetMenu(fileName = "UISkinSetting", menuName = "LineBomb/UISkinSetting", order = 1)]
    public class UISkinSetting : ScriptableObject
    {
        public UISkinSetDictionary uiSkinSetDictionary;
    }  
    
    [Serializable]
    public class UISkinSetDictionary : SerializableDictionary<ColorType, UISkinSet>{ }
}
