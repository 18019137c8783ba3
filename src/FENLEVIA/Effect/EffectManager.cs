/*
 * Plays pooled effects. Pop takes an idle instance of the requested type or instantiates its
 * prefab under the manager, Play activates it and restarts its particle systems, and a coroutine
 * waits that type's duration, hides it and pushes it back onto the type's stack. Each stack is
 * created on the first Pop of its type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENLEVIA.Libraries;
using UnityEngine;

namespace FENLEVIA.Effect
{
    [Serializable]
    public class EffectInfo
    {
        public GameObject prefab;
        public float duration;
    }

    [Serializable]
    public class EffectDictionary : SerializableDictionary<EffectType, EffectInfo> { }

    /// <summary>
    /// 이펙트 종류별 풀에서 꺼내 위치에 재생하고, 재생 시간이 지나면 풀로 되돌립니다.
    /// </summary>
    public class EffectManager : Singleton<EffectManager>
    {
        [SerializeField] private EffectDictionary _effectDictionary;

        private readonly Dictionary<EffectType, Stack<GameObject>> _effectPool = new Dictionary<EffectType, Stack<GameObject>>();

        public void FireParticle(EffectType effectType, Vector3 pos)
        {
            Play(effectType, Pop(effectType, pos));
        }

        public void FireTextParticle(EffectType effectType, string text, Vector2 pos)
        {
            var effect = Pop(effectType, pos);
            // The text is set before Play activates the object; the true argument lets the lookup
            // reach the component while a pooled instance is still inactive.
            effect.GetComponentInChildren<ITextEffect>(true).SetValueBeforePlay(text);
            Play(effectType, effect);
        }

        private GameObject Pop(EffectType effectType, Vector3 pos)
        {
            if (!_effectPool.TryGetValue(effectType, out var pool))
            {
                pool = new Stack<GameObject>();
                _effectPool.Add(effectType, pool);
            }

            var effect = pool.Count > 0 ? pool.Pop() : Instantiate(_effectDictionary[effectType].prefab, transform);
            effect.transform.position = pos;
            return effect;
        }

        private void Play(EffectType effectType, GameObject effect)
        {
            effect.SetActive(true);
            foreach (var particle in effect.GetComponentsInChildren<ParticleSystem>())
            {
                // Clear drops particles left from an earlier use of a pooled instance before it
                // plays again.
                particle.Clear();
                particle.Play();
            }

            StartCoroutine(PushAfterDuration(effectType, effect));
        }

        private IEnumerator PushAfterDuration(EffectType effectType, GameObject effect)
        {
            // WaitForSeconds counts scaled time, so while Time.timeScale is 0 an effect stays out
            // of the pool.
            yield return new WaitForSeconds(_effectDictionary[effectType].duration);
            effect.SetActive(false);
            _effectPool[effectType].Push(effect);
        }
    }
}
