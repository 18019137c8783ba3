// Stand-in for UnityEngine's Animator, AnimationClip and animation events (state time advanced each frame, events sent by name).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> list = new List<AnimationEvent>();

        public float length { get; set; }

        public void AddEvent(AnimationEvent evt)
        {
            list.Add(evt);
            list.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> all = Ticking.Register<Animator>((a, dt, udt) => a.Step(dt));
        AnimationClip current;
        float time;
        int nextEvent;

        public Animator() { all.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            // States are found by clip name here; Unity matches the controller's state names,
            // which can differ from clip names.
            current = runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == stateName);
            time = normalizedTime * (current?.length ?? 0f);
            nextEvent = current == null ? 0 : current.list.Count(e => e.time < time);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = current?.length ?? 0f };
        }

        void Step(float dt)
        {
            if (!enabled || current == null) return;
            time += dt;
            // Time never wraps, so each event fires once per Play, even where Unity would loop the
            // clip.
            while (enabled && current != null && nextEvent < current.list.Count && current.list[nextEvent].time <= time)
                SendMessage(current.list[nextEvent++].functionName);
        }
    }
}
