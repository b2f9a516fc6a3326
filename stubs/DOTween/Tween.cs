// Stand-in for DG.Tweening's Tween, Tweener and Sequence (DOTween): tweens advance with the stand-in loop's time, ease their value and call back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Ease enum has many more curves than these seven; here only these exist, and
    /// Evaluate treats Linear as its fallthrough case.
    /// </summary>
    public enum Ease { Linear, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutBounce }
    /// <summary>
    /// DOTween's RotateMode also offers axis-add modes that this stub lacks.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal float duration, position;
        /// <summary>
        /// Loops here only restart from the beginning, since Restart is the sole per-loop hook;
        /// DOTween's Yoyo and Incremental loop types have no counterpart in this stub.
        /// </summary>
        internal int loops = 1;
        internal Ease ease;
        internal bool isRelative, unscaled, isPlaying = true, active = true, started, completed;
        internal object target;
        internal TweenCallback onComplete, onUpdate;

        protected Tween() => TweenRunner.Add(this);

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal void KillTween(bool complete)
        {
            if (!active) return;
            if (complete && !completed && loops >= 0) GotoTime(FullDuration);
            active = false;
            KillNested();
            TweenRunner.Remove(this);
        }


        internal int loopIndex;

        internal virtual void KillNested() { }
        internal virtual void Restart() { }
        internal abstract void Startup();
        internal abstract void Apply(float loopTime);

        // Moves the tween to a point on its own timeline (all loops), applying values and firing callbacks.
        internal void GotoTime(float time)
        {
            if (!active || completed) return;
            if (!started) { started = true; Startup(); }
            bool done = loops >= 0 && time >= FullDuration;
            int loop = done || duration <= 0f ? Math.Max(loops, 1) - 1 : (int)(time / duration);
            if (loop != loopIndex) { loopIndex = loop; Restart(); }
            Apply(done || duration <= 0f ? duration : time - loop * duration);
            onUpdate?.Invoke();
            if (done) { completed = true; onComplete?.Invoke(); }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            t = Mathf.Clamp01(t);
            switch (ease)
            {
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutBounce: return Bounce(t);
                default: return t;
            }
        }

        private static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Func<bool, Action<float>> _setup;
        private Action<float> _apply;

        // setup runs when the tween starts (it reads the start value then) and answers how to apply an eased progress 0..1.
        internal Tweener(float duration, object target, Func<bool, Action<float>> setup)
        {
            this.duration = duration;
            this.target = target;
            ease = Ease.OutQuad;
            _setup = setup;
        }

        internal override void Startup() => _apply = _setup(isRelative);
        internal override void Apply(float loopTime) =>
            _apply(Evaluate(ease, duration > 0f ? loopTime / duration : 1f));
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> _items = new List<(float, Tween, TweenCallback)>();
        private readonly HashSet<int> _fired = new HashSet<int>();
        private float _lastStart;

        internal Sequence() => ease = Ease.Linear;

        public Sequence Append(Tween t) { _lastStart = duration; return Insert(duration, t); }
        public Sequence Join(Tween t) => Insert(_lastStart, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            _items.Add((atPosition, null, callback));
            duration = Mathf.Max(duration, atPosition);
            return this;
        }

        private Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active) return this;
            TweenRunner.Remove(t);
            _items.Add((atPosition, t, null));
            duration = Mathf.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        internal override void KillNested() { foreach (var item in _items) item.tween?.Kill(); }
        internal override void Startup() { }
        internal override void Restart()
        {
            _fired.Clear();
            foreach (var item in _items) if (item.tween != null) { item.tween.completed = false; item.tween.loopIndex = 0; }
        }

        internal override void Apply(float loopTime)
        {
            float time = duration > 0f ? Evaluate(ease, loopTime / duration) * duration : 0f;
            for (int i = 0; i < _items.Count; i++)
            {
                var (at, tween, callback) = _items[i];
                if (time < at) continue;
                if (tween != null) tween.GotoTime(time - at);
                else if (_fired.Add(i)) callback?.Invoke();
            }
        }
    }

    internal static class TweenRunner
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        static TweenRunner() => EngineLoop.AfterUpdate += Update;

        internal static void Add(Tween t) => _tweens.Add(t);
        internal static void Remove(Tween t) => _tweens.Remove(t);
        internal static IEnumerable<Tween> WithTarget(object target) => _tweens.Where(t => ReferenceEquals(t.target, target)).ToList();

        // A tween whose target was destroyed dies quietly; one whose callback throws is logged and dropped.
        private static void Update()
        {
            foreach (Tween t in _tweens.ToList())
            {
                if (!t.active || !t.isPlaying || !_tweens.Contains(t)) continue;
                if (t.target is Component c ? !c || !c.gameObject : t.target is UnityEngine.Object o && !o) { t.Kill(); continue; }
                t.position += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                try { t.GotoTime(t.position); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
                if (t.completed) t.Kill();
            }
        }
    }
}
