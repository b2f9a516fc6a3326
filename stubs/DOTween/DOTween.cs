// Stand-in for DG.Tweening's DOTween, settings and shortcut extensions (DOTween): builds the tweens the game starts on values, transforms and images.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new Tweener(duration, null, relative =>
            {
                float start = getter(), end = relative ? start + endValue : endValue;
                return p => setter(start + (end - start) * p);
            });

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new Tweener(duration, null, relative =>
            {
                int start = getter(), end = relative ? start + endValue : endValue;
                return p => setter(Mathf.RoundToInt(start + (end - start) * p));
            });

        public static Sequence Sequence() => new Sequence();

        public static int Kill(object target, bool complete = false)
        {
            var tweens = TweenRunner.WithTarget(target).ToList();
            foreach (Tween t in tweens) t.Kill(complete);
            return tweens.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { if (!t.started) t.isRelative = isRelative; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (!t.started) t.loops = loops == 0 ? 1 : loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        private static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        private static Vector3 With(Vector3 v, int axis, float f) => new Vector3(axis == 0 ? f : v.x, axis == 1 ? f : v.y, axis == 2 ? f : v.z);

        private static Tweener Vector(Transform t, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 endValue) =>
            new Tweener(duration, t, relative =>
            {
                Vector3 start = get(), end = relative ? start + endValue : endValue;
                return p => set(Lerp(start, end, p));
            });

        private static Tweener Axis(Transform t, float duration, Func<Vector3> get, Action<Vector3> set, int axis, float endValue) =>
            new Tweener(duration, t, relative =>
            {
                float start = Get(get(), axis), end = relative ? start + endValue : endValue;
                return p => set(With(get(), axis, start + (end - start) * p));
            });

        private static Tweener Rotate(Transform t, float duration, bool local, Vector3 endValue, RotateMode mode) =>
            new Tweener(duration, t, relative =>
            {
                Action<Quaternion> set = q => { if (local) t.localRotation = q; else t.rotation = q; };
                if (mode == RotateMode.FastBeyond360)
                {
                    Vector3 startEuler = local ? t.localEulerAngles : t.eulerAngles;
                    Vector3 endEuler = relative ? startEuler + endValue : endValue;
                    return p => set(Quaternion.Euler(Lerp(startEuler, endEuler, p)));
                }
                // Every RotateMode other than FastBeyond360 is slerped along the shortest path
                // here. DOTween's LocalAxisAdd and WorldAxisAdd modes, which add the rotation
                // around local or world axes, get no behaviour of their own.
                Quaternion start = local ? t.localRotation : t.rotation;
                Quaternion end = relative ? start * Quaternion.Euler(endValue) : Quaternion.Euler(endValue);
                return p => set(Quaternion.Slerp(start, end, p));
            });

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => Vector(t, duration, () => t.position, v => t.position = v, endValue);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) => Axis(t, duration, () => t.position, v => t.position = v, 0, endValue);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) => Axis(t, duration, () => t.position, v => t.position = v, 1, endValue);
        public static Tweener DOMoveZ(this Transform t, float endValue, float duration) => Axis(t, duration, () => t.position, v => t.position = v, 2, endValue);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) => Vector(t, duration, () => t.localPosition, v => t.localPosition = v, endValue);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) => Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 0, endValue);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) => Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 1, endValue);
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration) => Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 2, endValue);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => Vector(t, duration, () => t.localScale, v => t.localScale = v, endValue);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) => Axis(t, duration, () => t.localScale, v => t.localScale = v, 0, endValue);
        public static Tweener DOScaleZ(this Transform t, float endValue, float duration) => Axis(t, duration, () => t.localScale, v => t.localScale = v, 2, endValue);
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, duration, false, endValue, mode);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, duration, true, endValue, mode);

        public static Tweener DOLocalRotateQuaternion(this Transform t, Quaternion endValue, float duration) =>
            new Tweener(duration, t, relative =>
            {
                Quaternion start = t.localRotation, end = relative ? start * endValue : endValue;
                return p => t.localRotation = Quaternion.Slerp(start, end, p);
            });

        // Moves straight to endValue while the height arcs numJumps times, jumpPower above the straight line.
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            new Tweener(duration, t, relative =>
            {
                // DOTween's own DOJump builds and returns a Sequence, but this stub returns a
                // single Tweener whose height follows one parabola per jump and whose ease is
                // always forced to Linear.
                Vector3 start = t.position, end = relative ? start + endValue : endValue;
                int jumps = Math.Max(numJumps, 1);
                return p =>
                {
                    float f = p >= 1f ? 0f : p * jumps % 1f;
                    t.position = Lerp(start, end, p) + Vector3.up * (jumpPower * 4f * f * (1f - f));
                };
            }).SetEase(Ease.Linear);

        // Shakes the scale around its start value, vibrato times, fading out, and ends back on the start scale.
        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f) =>
            new Tweener(duration, t, relative =>
            {
                Vector3 start = t.localScale;
                // One random direction is drawn when the tween starts and kept for the whole
                // shake. DOTween instead shakes toward a different random direction at each step.
                Vector3 direction = Quaternion.Euler(UnityEngine.Random.Range(-randomness, randomness), UnityEngine.Random.Range(-randomness, randomness), 0f) * Vector3.one.normalized;
                return p => t.localScale = start + direction * (strength * (1f - p) * Mathf.Sin(p * vibrato * Mathf.PI * 2f));
            }).SetEase(Ease.Linear);

        // Pushes the scale by punch and springs back, vibrato times, ending on the start scale.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            new Tweener(duration, t, relative =>
            {
                Vector3 start = t.localScale;
                // The elasticity argument is ignored here. The sine always swings the scale as far
                // past the start value as toward punch, which DOTween does only when elasticity is
                // 1.
                return p => t.localScale = start + punch * ((1f - p) * Mathf.Sin(p * Mathf.Max(vibrato, 1) * Mathf.PI));
            }).SetEase(Ease.Linear);

        public static Tweener DOFillAmount(this Image image, float endValue, float duration) =>
            new Tweener(duration, image, relative =>
            {
                float start = image.fillAmount, end = Mathf.Clamp01(endValue);
                return p => image.fillAmount = start + (end - start) * p;
            });

        public static Tweener DOColor(this Image image, Color endValue, float duration) =>
            new Tweener(duration, image, relative =>
            {
                Color start = image.color;
                return p => image.color = new Color(start.r + (endValue.r - start.r) * p, start.g + (endValue.g - start.g) * p,
                    start.b + (endValue.b - start.b) * p, start.a + (endValue.a - start.a) * p);
            });

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
