// Stand-in for Unity (the engine), written for this project from what the game's scripts call:
// an Animator without a state machine. The host gives it clips, each played by one parameter, with
// their animation events; the clips are what make the game move. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>At time seconds into its clip, calls functionName on the Animator's object.</summary>
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;

        public AnimationEvent() { }

        public AnimationEvent(float time, string functionName)
        {
            this.time = time;
            this.functionName = functionName;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly Animator animator;

        internal AnimatorStateInfo(Animator animator) { this.animator = animator; }

        /// <summary>True while the bool parameter of that name is set.</summary>
        public bool IsName(string name) => animator.GetBool(name);
    }

    /// <summary>
    /// A clip whose bool is set loops; when the bool is cleared it plays to the end of the loop it
    /// is in, then stops. A trigger's clip plays once (a trigger set while it plays waits for its
    /// end). Clips run side by side, each on its own clock of speed × 0.02 s a frame from the frame
    /// after the one that started them, and only while the Animator is enabled and its object active.
    /// </summary>
    public class Animator : Behaviour
    {
        sealed class Clip
        {
            public string name, parameter;
            public float length;
            public double clock;
            public AnimationEvent[] events;
            public bool playing, fresh;
            public int startFrame;
        }

        const double Slack = 1e-6; // so that rounding in the clock never costs a frame
        List<Clip> clips = new List<Clip>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        HashSet<string> triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        /// <summary>Host API: a clip of that length (in seconds at speed 1), played by the bool or trigger parameter.</summary>
        public void AddClip(string name, string parameter, float length, params AnimationEvent[] events) =>
            clips.Add(new Clip { name = name, parameter = parameter, length = length, events = events ?? new AnimationEvent[0] });

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (value)
                foreach (Clip clip in clips)
                    if (clip.parameter == name && !clip.playing) Play(clip, 0f);
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            PlayTriggered();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(this);

        /// <summary>Plays the clip of that name from fixedTime seconds in.</summary>
        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            Clip clip = clips.FirstOrDefault(c => c.name == stateName);
            if (clip == null) Debug.LogError("Animator.PlayInFixedTime: state '" + stateName + "' could not be found");
            else Play(clip, fixedTime);
        }

        void Play(Clip clip, float at)
        {
            clip.playing = true;
            clip.startFrame = Engine.CurrentFrame;
            clip.fresh = at <= 0;
            clip.clock = clip.length <= 0 ? 0 : GetBool(clip.parameter) ? Math.Max(at, 0) % clip.length : Math.Min(Math.Max(at, 0), clip.length);
        }

        void PlayTriggered()
        {
            foreach (string trigger in triggers.ToArray())
            {
                Clip[] idle = clips.Where(c => c.parameter == trigger && !c.playing).ToArray();
                if (idle.Length == 0) continue;
                triggers.Remove(trigger);
                foreach (Clip clip in idle) Play(clip, 0f);
            }
        }

        internal void Advance(double dt)
        {
            if (dt <= 0) return;
            foreach (Clip clip in clips.ToArray())
            {
                double left = clip.startFrame == Engine.CurrentFrame ? 0 : dt;
                while (clip.playing && left > 0)
                {
                    double from = clip.clock;
                    bool end = left >= clip.length - from - Slack, first = clip.fresh;
                    double to = end ? clip.length : from + left;
                    left = end ? left - (clip.length - from) : 0;
                    clip.clock = to;
                    clip.fresh = false;
                    foreach (AnimationEvent e in clip.events)
                        if ((e.time > from + Slack || first && e.time >= from) && e.time <= to + Slack) Fire(clip, e);
                    if (clip.clock != to || !end) break; // an event restarted the clip, or the step is spent
                    if (clip.length > 0 && GetBool(clip.parameter))
                    {
                        clip.clock = 0;
                        clip.fresh = true;
                    }
                    else
                    {
                        clip.playing = false;
                        PlayTriggered();
                    }
                }
            }
        }

        /// <summary>Like Unity's animation events: the method runs on every script of this object that has it.</summary>
        void Fire(Clip clip, AnimationEvent e)
        {
            bool received = false;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                if (Engine.FindMethod(mb.GetType(), e.functionName, 0) != null)
                {
                    received = true;
                    Engine.Send(mb, e.functionName);
                }
            if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver!");
        }

        /// <summary>As Unity does when the object is deactivated: the parameters are cleared and no clip plays.</summary>
        internal void Rebind()
        {
            bools.Clear();
            triggers.Clear();
            foreach (Clip clip in clips) clip.playing = false;
        }

        /// <summary>A copy made by Instantiate has the same clips and speed, and starts with nothing playing.</summary>
        internal void Cloned()
        {
            clips = clips.Select(c => new Clip { name = c.name, parameter = c.parameter, length = c.length, events = c.events }).ToList();
            bools = new Dictionary<string, bool>();
            triggers = new HashSet<string>();
        }
    }
}
