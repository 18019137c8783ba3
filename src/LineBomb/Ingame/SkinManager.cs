using System;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using UnityEngine;

namespace LineBomb.Ingame
{
    /// <summary>
    /// UI 색(ColorType 별 UISkinSetting)과 공 스킨(CommonSetting.skinSprites + CharacterSkinSetting)을 적용합니다.
    /// Dark 는 피버 색, 나머지는 난이도마다 차례로 바뀌는 색입니다.
    /// </summary>
    public class SkinManager : Singleton<SkinManager>
    {
        private const ColorType FeverColorType = ColorType.Dark;
        private const float ChangeTime = 0.4f;

        private ColorType _currColorType = ColorType.Yellow;
        private bool _isFeverSkin;

        /// <summary>
        /// Rebuilt on every access. It lists enum order without the fever color and without colors
        /// that have no UI skin set. If it is empty, the modulo callers throw a divide-by-zero
        /// error.
        /// </summary>
        private static List<ColorType> NormalColorTypes => Enum.GetValues(typeof(ColorType)).Cast<ColorType>()
            .Where(c => c != FeverColorType && SdbInstance<UISkinSetting>.Get().uiSkinSetDictionary.ContainsKey(c)).ToList();

        public void SetCharacterSkin(Character character, int ballId)
        {
            var charSkinSetting = SdbInstance<CharacterSkinSetting>.Get();
            // Throws if no color lists ballId. ballId must also be a valid index into skinSprites.
            var charColorType = charSkinSetting.characterSkinBallIdxsDictionary.First(pair => pair.Value.array.Contains(ballId)).Key;
            var skinSet = charSkinSetting.characterSkinSetDictionary[charColorType];
            character.SetCharacterSkin(new CharacterSkinInfo
            {
                ballSprite = SdbInstance<CommonSetting>.Get().skinSprites[ballId],
                glowSprite = skinSet.glowSprite,
                particleColors = skinSet.particleColors,
                feverTrailColor = skinSet.trailColor
            });
        }

        public void SetDefaultSkin(ColorType colorType, float time)
        {
            _currColorType = colorType;
            _isFeverSkin = false;
            ApplySkin(colorType, time);
        }

        public void SetDefaultSkin(int challengeIdx, float time)
        {
            var colorTypes = NormalColorTypes;
            // Wraps the challenge index. With 4 normal colors, challenge 5 picks index 1. A
            // negative index gives a negative remainder and goes out of range.
            SetDefaultSkin(colorTypes[challengeIdx % colorTypes.Count], time);
        }

        public void SetNextColor()
        {
            var colorTypes = NormalColorTypes;
            // A color missing from the list gives IndexOf -1, so the next color is index 0.
            _currColorType = colorTypes[(colorTypes.IndexOf(_currColorType) + 1) % colorTypes.Count];
            // During fever the color still advances but stays hidden. EnableFeverSkin(false) shows
            // it.
            if (!_isFeverSkin)
            {
                ApplySkin(_currColorType, ChangeTime);
            }
        }

        public void EnableFeverSkin(bool isEnable)
        {
            _isFeverSkin = isEnable;
            ApplySkin(isEnable ? FeverColorType : _currColorType, ChangeTime);
        }

        private void ApplySkin(ColorType colorType, float time)
        {
            var skinSet = SdbInstance<UISkinSetting>.Get().uiSkinSetDictionary[colorType];
            // Passing true includes inactive objects, so hidden UI is recolored too.
            var skinObjects = FindObjectsOfType<MonoBehaviour>(true);
            foreach (var skinObject in skinObjects.OfType<ISkinObject>())
            {
                // Objects whose key is absent from this set keep their current color.
                if (skinSet.colorsDictionary.TryGetValue(skinObject.SkinKey, out var color))
                {
                    skinObject.TweenColor(new[] { color }, time);
                }
            }

            foreach (var skinSpriteObject in skinObjects.OfType<ISkinSpriteObject>())
            {
                skinSpriteObject.ChangeSprite(skinSet._sideGradient, time);
            }
        }
    }
}
