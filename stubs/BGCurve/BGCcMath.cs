// Stand-in for BansheeGz BGCcMath (distance table of a BGCurve: position/tangent by distance, closest point).
using System;
using System.Collections.Generic;
using BansheeGz.BGSpline.Curve;
using UnityEngine;

namespace BansheeGz.BGSpline.Components
{
    public class BGCcMath : MonoBehaviour
    {
        private const int Sections = 30;
        private readonly List<Vector3> pos = new List<Vector3>(), tan = new List<Vector3>();
        private readonly List<float> dist = new List<float>();

        // Samples every segment's cubic Bezier (world space); point i is sample i * Sections.
        public void Recalculate(bool force = false)
        {
            // force is ignored and the table is always rebuilt from scratch. BGCcMath also
            // rebuilds its data by itself when the curve changes, which nothing in this stub does,
            // so here point edits show up only after Recalculate is called again.
            pos.Clear();
            tan.Clear();
            dist.Clear();
            var pts = GetComponent<BGCurve>().Points;
            if (pts.Length == 1)
            {
                Add(pts[0].PositionWorld, Vector3.zero);
            }
            for (int i = 0; i + 1 < pts.Length; i++)
            {
                Vector3 p0 = pts[i].PositionWorld, c0 = pts[i].ControlSecondWorld, c1 = pts[i + 1].ControlFirstWorld, p1 = pts[i + 1].PositionWorld;
                for (int s = i == 0 ? 0 : 1; s <= Sections; s++)
                {
                    float t = s / (float)Sections, u = 1 - t;
                    var d = 3 * u * u * (c0 - p0) + 6 * u * t * (c1 - c0) + 3 * t * t * (p1 - c1);
                    if (d.sqrMagnitude < 1e-8f)
                    {
                        d = t < 0.5f ? c1 - p0 : p1 - c0;
                    }
                    Add(u * u * u * p0 + 3 * u * u * t * c0 + 3 * u * t * t * c1 + t * t * t * p1, d.normalized);
                }
            }
        }

        private void Add(Vector3 p, Vector3 t)
        {
            dist.Add(pos.Count == 0 ? 0 : dist[dist.Count - 1] + (p - pos[pos.Count - 1]).magnitude);
            pos.Add(p);
            tan.Add(t);
        }

        public float GetDistance(int pointIndex = -1) => pointIndex < 0 ? (dist.Count == 0 ? 0 : dist[dist.Count - 1]) : dist[pointIndex * Sections];

        public Vector3 CalcPositionByDistance(float distance, bool useLocal = false) => CalcPositionAndTangentByDistance(distance, out _, useLocal);


        public Vector3 CalcPositionAndTangentByDistance(float distance, out Vector3 tangent, bool useLocal = false)
        {
            distance = Mathf.Clamp(distance, 0, GetDistance());
            var i = dist.BinarySearch(distance);
            i = Math.Max(0, Math.Min(i >= 0 ? i : ~i - 1, pos.Count - 2));
            var j = Math.Min(i + 1, pos.Count - 1);
            var len = dist[j] - dist[i];
            var t = len > 0 ? (distance - dist[i]) / len : 0;
            return Result(i, j, t, out tangent, useLocal);
        }

        public Vector3 CalcPositionByClosestPoint(Vector3 point, out float distance, bool skipSectionsOptimization = false, bool skipPointsOptimization = false) =>
            CalcPositionByClosestPoint(point, out distance, out _, skipSectionsOptimization, skipPointsOptimization);

        // Closest point on the sampled polyline.
        public Vector3 CalcPositionByClosestPoint(Vector3 point, out float distance, out Vector3 tangent, bool skipSectionsOptimization = false, bool skipPointsOptimization = false)
        {
            int best = 0;
            float bestT = 0, bestD2 = float.MaxValue;
            for (int i = 0; i + 1 < pos.Count; i++)
            {
                var seg = pos[i + 1] - pos[i];
                var sq = seg.sqrMagnitude;
                var t = sq > 0 ? Mathf.Clamp01(Vector3.Dot(point - pos[i], seg) / sq) : 0;
                var d2 = (point - (pos[i] + seg * t)).sqrMagnitude;
                if (d2 < bestD2)
                {
                    bestD2 = d2;
                    best = i;
                    bestT = t;
                }
            }
            var j = Math.Min(best + 1, pos.Count - 1);
            distance = dist[best] + (dist[j] - dist[best]) * bestT;
            return Result(best, j, bestT, out tangent, false);
        }

        private Vector3 Result(int i, int j, float t, out Vector3 tangent, bool useLocal)
        {
            var p = Vector3.LerpUnclamped(pos[i], pos[j], t);
            tangent = Vector3.LerpUnclamped(tan[i], tan[j], t).normalized;
            if (!useLocal)
            {
                return p;
            }
            var local = transform.InverseTransformPoint(p);
            tangent = (transform.InverseTransformPoint(p + tangent) - local).normalized;
            return local;
        }
    }
}
