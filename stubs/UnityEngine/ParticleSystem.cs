// Stand-in for UnityEngine.ParticleSystem (play state, playback time, main module start colour) and Gradient types.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> all = Ticking.Register<ParticleSystem>((p, dt, udt) => { if (p.isPlaying) p.time += dt; });
        MinMaxGradient _startColor = new MinMaxGradient { color = Color.white };

        public ParticleSystem() { all.Add(this); }

        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public MainModule main => new MainModule(this);

        /// <summary>
        /// Play and Stop touch only this system, unlike Unity, whose defaults also reach child
        /// systems; no particles are simulated, and playing only advances time.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public void Clear() { time = 0f; }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxGradient startColor { get => ps._startColor; set => ps._startColor = value; }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Gradient gradient { get; set; }
            public ParticleSystemGradientMode mode { get; set; }
        }
    }

    public enum ParticleSystemGradientMode
    {
        Color, Gradient, TwoColors, TwoGradients, RandomColor
    }

    public class Gradient
    {
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientMode mode { get; set; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public enum GradientMode
    {
        Blend, Fixed
    }
}
