/*
 * Editor asset with one character skin's particle colours, trail colour and glow sprite;
 * CharColorDictionary maps CharSkinKeys to colours.
 */
using UnityEngine;
using System;

namespace FENLEVIA.Sdb
{
    [CreateAssetMenu(fileName = "CharSkinSet", menuName = "LineBomb/CharSkinSet", order = 1)]
    public class CharacterSkinSet : ScriptableObject
    {
        public Color[] particleColors;
        public Color trailColor;
        public Sprite glowSprite;
    }

    [Serializable]
    public class CharColorDictionary : SerializableDictionary<CharSkinKeys, Color>{}
}
