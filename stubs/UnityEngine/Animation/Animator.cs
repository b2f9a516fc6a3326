// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimationClip, AnimationEvent and RuntimeAnimatorController (Unity engine): parameters and the state each layer plays, moved by Play and cross-fades on the loop's clock; a controller's clips send their animation events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    /// <summary>
    /// The stand-in's controller: its clips are its states. The first is the entry state, played
    /// once the animator's object is active; a trigger plays the clip of the same name.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;
        internal AnimatorStateInfo(string name, float normalizedTime) { _name = name; this.normalizedTime = normalizedTime; }
        public int shortNameHash => _name == null ? 0 : Animator.StringToHash(_name);
        public float normalizedTime { get; }
        public bool IsName(string name) => _name != null && (name == _name || name.EndsWith("." + _name));
    }

    public class Animator : Behaviour
    {
        private class Layer { public string Current, Next; public float StartedAt, NextAt; }

        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private readonly Dictionary<int, Layer> _layers = new Dictionary<int, Layer>();
        [SerializeField] private float _speed = 1f;
        [SerializeField] private RuntimeAnimatorController _controller;
        private AnimationClip _clip;
        private float _clipTime;
        private bool _entered;

        public float speed { get => _speed; set => _speed = value; }
        public RuntimeAnimatorController runtimeAnimatorController { get => _controller; set => _controller = value; }

        public Animator() => EngineLoop.AfterUpdate += PlayClip;

        /// <summary>
        /// Moves the playing clip on by the frame's time and sends each animation event it passes
        /// to the scripts on the animator's object, as Unity does.
        /// </summary>
        private void PlayClip()
        {
            if (gameObject == null) { EngineLoop.AfterUpdate -= PlayClip; return; }
            if (_controller == null || !isActiveAndEnabled || gameObject.IsAsset) return;
            if (!_entered) { _entered = true; _clip = _controller.animationClips.FirstOrDefault(); _clipTime = 0f; }
            AnimationClip clip = _clip;
            if (clip == null) return;
            float from = _clipTime;
            _clipTime += Time.deltaTime * _speed;
            foreach (AnimationEvent animationEvent in clip.events.Where(e => e.time >= from && e.time < _clipTime))
                if (gameObject != null) gameObject.SendMessage(animationEvent.functionName);
            if (_clip == clip && _clipTime > clip.length) _clip = null;
        }

        // FNV-1a: a stable id per name.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            // The trigger stays set until ResetTrigger, and GetBool reads it as true; Unity clears
            // a trigger once a transition consumes it.
            _parameters[id] = true;
            AnimationClip clip = _controller?.animationClips.FirstOrDefault(c => StringToHash(c.name) == id);
            if (clip != null) { _entered = true; _clip = clip; _clipTime = 0f; }
        }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _parameters[id] = false;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => _parameters.TryGetValue(id, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _parameters.TryGetValue(id, out object v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => _parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => _parameters.TryGetValue(id, out object v) && v is int i ? i : 0;

        private Layer At(int layer)
        {
            // A negative layer maps to layer 0; Unity reads -1 as the first layer that holds the
            // named state.
            if (layer < 0) layer = 0;
            if (!_layers.TryGetValue(layer, out Layer l)) _layers[layer] = l = new Layer();
            if (l.Next != null && Time.time >= l.NextAt) { l.Current = l.Next; l.StartedAt = l.NextAt; l.Next = null; }
            return l;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            Layer l = At(layer);
            // Only the state name and start time change; unlike Unity's Play, no clip starts, so
            // the state's animation events do not fire.
            l.Current = stateName; l.Next = null; l.StartedAt = Time.time - normalizedTime;
        }
        /// <summary>
        /// The duration goes on as seconds; Unity reads it as a fraction of the current state's
        /// length.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) => CrossFadeInFixedTime(stateName, normalizedTransitionDuration, layer);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1)
        {
            Layer l = At(layer);
            l.Next = stateName; l.NextAt = Time.time + fixedTransitionDuration;
            At(layer);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = At(layerIndex);
            // Elapsed seconds times speed, never divided by a clip length: 2 s at speed 1 gives 2
            // for any state, where Unity counts whole loops of the state.
            return new AnimatorStateInfo(l.Current, (Time.time - l.StartedAt) * _speed);
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            Layer l = At(layerIndex);
            return new AnimatorStateInfo(l.Next, 0f);
        }
    }
}
