// Stand-in for UnityEngine's renderers, Sprite, Camera and Screen (state only, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Per-frame stepping for engine components that change over time (particles, audio, animators).
    internal static class Ticking
    {
        internal static List<T> Register<T>(Action<T, float, float> step) where T : Component
        {
            var list = new List<T>();
            Engine.Tickers.Add((dt, udt) =>
            {
                list.RemoveAll(c => c == null);
                foreach (var c in list.ToArray())
                    if (c.gameObject.activeInHierarchy) step(c, dt, udt);
            });
            Engine.Resetters.Add(list.Clear);
            return list;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public Gradient colorGradient { get; set; } = new Gradient();

        /// <summary>
        /// Empty because no trail points are kept; in Unity it removes all points of the trail.
        /// </summary>
        public void Clear() { }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        // Non-Unity factory (Unity builds sprites from textures): a sprite of the given pixel size at 100 pixels a unit.
        public static Sprite Create(int widthPx, int heightPx, string name)
        {
            return new Sprite { name = name, bounds = new Bounds(Vector3.zero, new Vector3(widthPx / 100f, heightPx / 100f, 0f)) };
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>
        /// The camera is treated as orthographic and unrotated, while Unity takes its projection
        /// and rotation into account.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = orthographicSize * 2f, w = h * Screen.width / Screen.height;
            var pos = transform.position;
            return new Vector3(pos.x + (p.x - 0.5f) * w, pos.y + (p.y - 0.5f) * h, pos.z + p.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here with fixed defaults; Unity's Screen.width and Screen.height are read-only.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }
}
