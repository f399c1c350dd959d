// Stand-in for HOTween: tweens really move a named property or field (float, Vector2, Vector3, Color) of the target over time on the engine's clock, then call their completion callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInOutQuad
    }

    /// <summary>
    /// What a tween does: the properties to move and where to, its ease, its start delay and its
    /// completion callback. Each setter returns the same parameters so calls can be chained.
    /// </summary>
    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> m_props = new List<KeyValuePair<string, object>>();
        internal EaseType m_ease = EaseType.Linear;
        internal float m_delay;
        internal Action m_onComplete;

        public TweenParms Prop(string propertyName, object endValue)
        {
            m_props.Add(new KeyValuePair<string, object>(propertyName, endValue));
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            m_ease = easeType;
            return this;
        }

        public TweenParms Delay(float delay)
        {
            m_delay = delay;
            return this;
        }

        public TweenParms OnComplete(Action onComplete)
        {
            m_onComplete = onComplete;
            return this;
        }
    }

    /// <summary>
    /// One running tween. The start values are read when the delay has passed, so the tween moves
    /// from wherever the target is at that moment.
    /// </summary>
    public class Tweener
    {
        private readonly object m_target;
        private readonly float m_duration;
        private readonly TweenParms m_parms;
        private readonly List<TweenedMember> m_members = new List<TweenedMember>();
        private float m_elapsed;
        private bool m_started;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            m_target = target;
            m_duration = duration;
            m_parms = parms;
        }

        /// <summary>
        /// Advances the tween; returns true once it has finished (or its target is gone).
        /// </summary>
        internal bool Advance(float deltaTime)
        {
            if (m_target is UnityEngine.Object unityTarget && unityTarget == null)
            {
                return true;
            }
            m_elapsed += deltaTime;
            if (m_elapsed < m_parms.m_delay)
            {
                return false;
            }
            if (!m_started)
            {
                m_started = true;
                foreach (KeyValuePair<string, object> prop in m_parms.m_props)
                {
                    m_members.Add(new TweenedMember(m_target, prop.Key, prop.Value));
                }
            }
            float time = m_elapsed - m_parms.m_delay;
            float t = m_duration <= 0f ? 1f : Mathf.Clamp01(time / m_duration);
            float eased = Evaluate(m_parms.m_ease, t);
            foreach (TweenedMember member in m_members)
            {
                member.Apply(m_target, eased);
            }
            if (t < 1f)
            {
                return false;
            }
            m_parms.m_onComplete?.Invoke();
            return true;
        }

        private static float Evaluate(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.EaseInOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                default:
                    return t;
            }
        }

        /// <summary>
        /// A property or field of the target, read and written by reflection.
        /// </summary>
        private class TweenedMember
        {
            private readonly PropertyInfo m_property;
            private readonly FieldInfo m_field;
            private readonly object m_from;
            private readonly object m_to;

            public TweenedMember(object target, string name, object endValue)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                Type type = target.GetType();
                m_property = type.GetProperty(name, flags);
                if (m_property == null)
                {
                    m_field = type.GetField(name, flags);
                }
                if (m_property == null && m_field == null)
                {
                    throw new ArgumentException("HOTween: " + type.Name + " has no property or field named '" + name + "'.");
                }
                m_from = m_property != null ? m_property.GetValue(target) : m_field.GetValue(target);
                m_to = endValue;
            }

            public void Apply(object target, float t)
            {
                object value = Interpolate(m_from, m_to, t);
                if (m_property != null)
                {
                    m_property.SetValue(target, value);
                }
                else
                {
                    m_field.SetValue(target, value);
                }
            }

            private static object Interpolate(object from, object to, float t)
            {
                switch (to)
                {
                    case float end:
                        return Mathf.Lerp(Convert.ToSingle(from), end, t);
                    case Vector3 end:
                        return Vector3.Lerp((Vector3)from, end, t);
                    case Vector2 end:
                        return Vector2.Lerp((Vector2)from, end, t);
                    case Color end:
                        return Color.Lerp((Color)from, end, t);
                    default:
                        throw new ArgumentException("HOTween: cannot tween a value of type " + to.GetType().Name + ".");
                }
            }
        }
    }

    public static class HOTween
    {
        /// <summary>
        /// Starts a tween of the target's properties to the given values over the duration, in
        /// seconds of the engine's (scaled) clock.
        /// </summary>
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener tweener = new Tweener(target, duration, parms);
            TweenUpdater.Get().Add(tweener);
            return tweener;
        }
    }
}

namespace Holoville.HOTween.Core
{
    /// <summary>
    /// The hidden object that advances every tween by Time.deltaTime each frame. It is created on
    /// first use and kept across scene loads.
    /// </summary>
    internal class TweenUpdater : MonoBehaviour
    {
        private static TweenUpdater s_instance;
        private readonly List<Tweener> m_tweens = new List<Tweener>();

        public static TweenUpdater Get()
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("HOTween");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<TweenUpdater>();
            }
            return s_instance;
        }

        public void Add(Tweener tweener)
        {
            m_tweens.Add(tweener);
        }

        private void Update()
        {
            foreach (Tweener tweener in m_tweens.ToArray())
            {
                bool finished;
                try
                {
                    finished = tweener.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    finished = true;
                }
                if (finished)
                {
                    m_tweens.Remove(tweener);
                }
            }
        }
    }
}
