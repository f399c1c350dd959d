// Stand-in for the Unity engine: animation curves (Hermite between keyframes, as a curve editor draws them) and colour gradients, evaluated for real.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        /// <summary>
        /// These properties are read-only here, whereas Unity's Keyframe lets its time, value and
        /// tangents be set after construction.
        /// </summary>
        public float time { get; }
        public float value { get; }
        public float inTangent { get; }
        public float outTangent { get; }
    }

    /// <summary>A curve through keyframes, held flat at the first and last key's value outside them.</summary>
    public class AnimationCurve
    {
        private readonly Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
        }

        public float Evaluate(float time)
        {
            if (m_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            Keyframe last = m_keys[m_keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (m_keys[i].time < time)
            {
                i++;
            }
            Keyframe a = m_keys[i - 1];
            Keyframe b = m_keys[i];
            float span = b.time - a.time;
            if (span <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                // An infinite tangent is a step: the value holds until the next key.
                return a.value;
            }
            float s = (time - a.time) / span;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * a.value + h10 * span * a.outTangent + h01 * b.value + h11 * span * b.inTangent;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Colour and alpha keys blended linearly between neighbours; a new gradient is opaque white.</summary>
    public class Gradient
    {
        private GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Any number of keys is kept here; Unity's Gradient takes at most eight colour keys and
        /// eight alpha keys.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_colorKeys = colorKeys.OrderBy(k => k.time).ToArray();
            m_alphaKeys = alphaKeys.OrderBy(k => k.time).ToArray();
        }

        public Color Evaluate(float time)
        {
            Color c = Blend(m_colorKeys, k => k.time, k => k.color, Color.Lerp, Color.white, time);
            c.a = Blend(m_alphaKeys, k => k.time, k => k.alpha, Mathf.Lerp, 1f, time);
            return c;
        }

        private static T Blend<TKey, T>(TKey[] keys, Func<TKey, float> timeOf, Func<TKey, T> valueOf, Func<T, T, float, T> lerp, T none, float time)
        {
            if (keys.Length == 0)
            {
                return none;
            }
            if (time <= timeOf(keys[0]))
            {
                return valueOf(keys[0]);
            }
            for (int i = 1; i < keys.Length; i++)
            {
                float end = timeOf(keys[i]);
                if (time <= end)
                {
                    float start = timeOf(keys[i - 1]);
                    float t = end > start ? (time - start) / (end - start) : 1f;
                    return lerp(valueOf(keys[i - 1]), valueOf(keys[i]), t);
                }
            }
            return valueOf(keys[keys.Length - 1]);
        }
    }
}
