using UnityEngine;

namespace LineBomb.Ingame
{
    /// <summary>
    /// Dead is also set directly when a cleared stage ends, not only on death.
    /// </summary>
    public enum CharacterState
    {
        Running,
        Jumping,
        Dead
    }

    public enum CharacterAction
    {
        None,
        Jump,
        Switch
    }

    public enum DeathType
    {
        Falling,
        Explode
    }

    /// <summary>
    /// 공 스킨 한 벌 (공 모양, 피버 글로우, 피버 파티클 4색, 피버 트레일 색)
    /// </summary>
    public class CharacterSkinInfo
    {
        public Sprite ballSprite;
        public Sprite glowSprite;
        public Color[] particleColors;
        /// <summary>
        /// Used by the fever trail.
        /// </summary>
        public Color feverTrailColor;
    }
}
