// Stand-in for UnityEngine's AudioClip and AudioSource (playback state and position, no sound): each
// Play, Pause, UnPause, Stop and PlayOneShot is reported as an [Audio] log line with the clip's name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> all = Ticking.Register<AudioSource>((s, dt, udt) => s.Step(udt));
        AudioClip _clip, _heard; // the clip last played
        bool playing, paused;
        float oneShotLeft;

        public AudioSource() { all.Add(this); }

        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying => !paused && (playing || oneShotLeft > 0f);

        public AudioClip clip
        {
            get => _clip;
            set { _clip = value; playing = false; time = 0f; }
        }

        void Report(string what)
        {
            var heard = _heard ?? _clip;
            if (heard != null) Debug.Log("[Audio] " + what + " " + heard.name);
        }

        public void Play()
        {
            _heard = clip;
            Report("play");
            playing = clip != null;
            paused = false;
            time = 0f;
        }

        public void Pause() { paused = true; Report("pause"); }
        public void UnPause() { paused = false; Report("unpause"); }

        public void Stop()
        {
            Report("stop");
            playing = paused = false;
            time = oneShotLeft = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            _heard = clip;
            Report("play");
            oneShotLeft = Math.Max(oneShotLeft, clip.length / pitch);
        }

        void Step(float dt)
        {
            // Disabling the source only freezes it here, so isPlaying and position are kept; in
            // Unity, disabling the component stops its sound.
            if (!enabled || paused) return;
            oneShotLeft -= dt;
            if (!playing) return;
            time += dt * pitch;
            if (time < clip.length) return;
            if (loop) time = clip.length > 0f ? time % clip.length : 0f;
            else { playing = false; time = 0f; }
        }
    }
}
