/*
 * Small extension helpers for lists, UI alpha, uniform scale and turning challenge arrays into
 * stage arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.Extensions
{
    public static class ExtensionMethods
    {
        public static T GetLast<T>(this IList<T> list)
        {
            // On an empty list the index is -1 and the indexer throws.
            return list[list.Count - 1];
        }

        public static T GetRandom<T>(this IList<T> list)
        {
            // Integer Random.Range excludes its max, so the index runs 0 to Count-1; an empty list
            // gives 0 and the indexer throws.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }

        public static void SetScale(this Transform transform, float scale)
        {
            transform.localScale = new Vector3(scale, scale, scale);
        }

        public static StageData[] ToStageDataArray(this ChallengeData[] challengeDataArray)
        {
            return Array.ConvertAll(challengeDataArray, data => (StageData)data);
        }
    }
}
