// Stand-in for UnityEngine.Gradient and its colour and alpha keys (Unity engine): blends linearly between keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Evaluate always blends linearly between keys; unlike Unity's Gradient, there is no mode
        /// setting that steps from key to key without blending.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color color = Color.white;
            if (colorKeys.Length > 0)
            {
                color = Blend(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color, time);
            }

            if (alphaKeys.Length > 0)
            {
                color.a = Blend(alphaKeys.Length, i => alphaKeys[i].time, i => new Color(0f, 0f, 0f, alphaKeys[i].alpha), time).a;
            }

            return color;
        }

        // Keys are taken in time order; before the first and after the last the end key holds.
        private static Color Blend(int count, Func<int, float> timeOf, Func<int, Color> colorOf, float time)
        {
            int[] order = new int[count];
            for (int i = 0; i < count; i++)
            {
                order[i] = i;
            }

            Array.Sort(order, (p, q) => timeOf(p).CompareTo(timeOf(q)));
            if (time <= timeOf(order[0]))
            {
                return colorOf(order[0]);
            }

            for (int i = 1; i < count; i++)
            {
                float t0 = timeOf(order[i - 1]), t1 = timeOf(order[i]);
                if (time <= t1)
                {
                    return Color.Lerp(colorOf(order[i - 1]), colorOf(order[i]), t1 > t0 ? (time - t0) / (t1 - t0) : 1f);
                }
            }

            return colorOf(order[count - 1]);
        }
    }
}
