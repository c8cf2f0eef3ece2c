// Stand-in for Unity's animation types: Animator and its controllers and clips, and ParticleSystem with its
// renderer. Nothing moves: an Animator keeps its parameters and the state it was told to play, and a
// state's time runs with the game clock over the length of its clip, so what the code waits on ends
// (a blank clip is 0 long: its state is at its end at once). A state is its controller's clip of that name:
// an enabled animator enters the first clip (the default state), a trigger or a bool set true enters the clip
// of its name where there is one (the transition it fires), and a clip's events call their functions on the animator's object
// as the state's time passes them. A particle system keeps its settings and playing state and emits no
// particles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip() { }
        [field: SerializeField] public float length { get; set; }
        [SerializeField] AnimationEvent[] m_Events = new AnimationEvent[0];
        public AnimationEvent[] events { get => m_Events.ToArray(); set => m_Events = value ?? new AnimationEvent[0]; }
        public void AddEvent(AnimationEvent evt) => m_Events = m_Events.Append(evt).ToArray();
    }

    // A clip's call of a function, by name, on the components of the animator's object at a time in the clip.
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;

        internal void Send(GameObject target)
        {
            foreach (var mb in target.GetComponents<MonoBehaviour>())
            {
                var m = Engine.FindMethod(mb.GetType(), functionName);
                if (m == null) continue;
                var p = m.GetParameters().Select(x => x.ParameterType).FirstOrDefault();
                object arg = p == null ? null : p == typeof(string) ? stringParameter : p == typeof(float) ? floatParameter
                    : p == typeof(int) ? intParameter : p == typeof(AnimationEvent) ? this : (object)objectReferenceParameter;
                Engine.Send(mb, functionName, p == null ? null : new[] { arg });
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] protected AnimationClip[] m_Clips = new AnimationClip[0];
        protected RuntimeAnimatorController() { }
        public virtual AnimationClip[] animationClips => m_Clips.ToArray();
    }

    public sealed class AnimationClipPair
    {
        public AnimationClip originalClip;
        public AnimationClip overrideClip;
    }

    // The base controller's clips, each replaced by its override where one is set.
    public sealed class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();
        public AnimatorOverrideController() { }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        AnimationClip[] Originals => runtimeAnimatorController == null ? new AnimationClip[0] : runtimeAnimatorController.animationClips;

        public AnimationClipPair[] clips
        {
            get => Originals.Select(c => new AnimationClipPair { originalClip = c, overrideClip = overrides.TryGetValue(c, out var o) ? o : null }).ToArray();
            set { foreach (var p in value) if (p.originalClip != null) overrides[p.originalClip] = p.overrideClip; }
        }
        public override AnimationClip[] animationClips =>
            Originals.Select(c => overrides.TryGetValue(c, out var o) && o != null ? o : c).ToArray();
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string stateName) => name == stateName || name != null && name.EndsWith("." + stateName);
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight => 1f;
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string state = "";
        float enteredAt, eventsDoneTo;
        bool entered;

        [SerializeField] RuntimeAnimatorController m_Controller;
        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (ClipNamed(name) != null) Play(name);
        }
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
            if (value && state != name && ClipNamed(name) != null) Play(name);
        }
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName ?? "";
            enteredAt = Time.time - normalizedTime * Length;
            eventsDoneTo = normalizedTime * Length - 1e-4f;
            if (isActiveAndEnabled) entered = true;
        }

        // Once a frame: enters the default state when the animator comes on, and sends the events of the current
        // state's clip that its time has passed since the last frame.
        internal void Step()
        {
            if (!isActiveAndEnabled) { entered = false; return; }
            if (!entered)
            {
                entered = true;
                var first = m_Controller?.animationClips.FirstOrDefault(c => c != null);
                if (first != null) Play(first.name);
            }
            var clip = Clip;
            float from = eventsDoneTo, to = (Time.time - enteredAt) * speed;
            eventsDoneTo = to;
            foreach (var e in clip.events.Where(e => e.time > from && e.time <= to).OrderBy(e => e.time))
            {
                if (state != clip.name || !isActiveAndEnabled) break;
                e.Send(gameObject);
            }
        }

        // Puts the current state at the given time (seconds into its clip).
        public void SetTime(double time) => enteredAt = Time.time - (float)time;

        // The current state's clip: the controller's clip of that name, else a blank one named after it.
        AnimationClip Clip => ClipNamed(state) ?? new AnimationClip { name = state };
        AnimationClip ClipNamed(string name) => m_Controller?.animationClips.FirstOrDefault(c => c != null && c.name == name);
        float Length => Clip.length;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float len = Length, t = (Time.time - enteredAt) * speed;
            return new AnimatorStateInfo { name = state, length = len, normalizedTime = len > 0 ? t / len : 1f };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { clip = Clip } };
    }

    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }
    public enum ParticleSystemRenderSpace { View, World, Local, Facing }

    // Unity gives every particle system its renderer.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        [SerializeField] bool m_Emission = true;
        [field: SerializeField] public ParticleSystemScalingMode scalingMode { get; set; }
        [field: SerializeField] public float startSize { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public int particleCount => 0;

        // A view of the system's emission settings, as Unity's module structs are.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.m_Emission; set => system.m_Emission = value; }
        }
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        [field: SerializeField] public ParticleSystemRenderMode renderMode { get; set; }
        [field: SerializeField] public ParticleSystemRenderSpace alignment { get; set; }
    }
}
