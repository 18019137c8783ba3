/*
 * Editor asset for one UI colour skin: colours keyed by SkinKeys, plus a side gradient sprite.
 */
using UnityEngine;

namespace FENLEVIA.Sdb
{
    [CreateAssetMenu(fileName = "UISkin", menuName = "LineBomb/UISkin", order = 1)]
    public class UISkinSet : ScriptableObject
    {
        public ColorDictionary colorsDictionary;
        public Sprite _sideGradient;
    }

    [System.Serializable]
    public class ColorDictionary : SerializableDictionary<SkinKeys, Color>{}
    
}
