/*
 * Lists the kinds of effect and declares a text effect contract that receives its string before it
 * plays.
 */
using UnityEngine;

namespace FENLEVIA.Effect
{
    public enum EffectType
    {
        GemItem,
        TextEffect,
        CrashEffect,
        CrashParticle,
        CharacterExplodeParticle,
        LineExplodeParticle,
        ClearStageParticle
    }

    public interface ITextEffect
    {
        void SetValueBeforePlay(string text);
    }
}
