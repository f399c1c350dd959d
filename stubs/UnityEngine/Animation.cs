// Stand-in for the Unity engine: legacy Animation that draws nothing but plays its named clips on the simulated clock, each for its length, then stops (or loops), sending the clips' events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2
    }

    /// <summary>A message sent to the animated object when its clip's playing passes the time.</summary>
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }

        public float time { get; set; }
    }

    /// <summary>A clip is known by its name, length, wrap mode and events; the Player sets them when it builds a scene.</summary>
    public class AnimationClip : Object
    {
        [SerializeField] private float m_length;
        [SerializeField] private WrapMode m_wrapMode;
        [SerializeField] private List<AnimationEvent> m_events = new List<AnimationEvent>();

        public float length
        {
            get { return m_length; }
            set { m_length = value; }
        }

        /// <summary>Loop plays the clip over and over; any other mode plays it once.</summary>
        public WrapMode wrapMode
        {
            get { return m_wrapMode; }
            set { m_wrapMode = value; }
        }

        public AnimationEvent[] events
        {
            get { return m_events.ToArray(); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            m_events.Add(evt);
        }

        /// <summary>Sends the events whose times lie in [from, to) (or [from, to] when the clip ends at to) to the object.</summary>
        internal void SendEvents(GameObject target, float from, float to, bool includeEnd)
        {
            foreach (AnimationEvent evt in m_events)
            {
                if (evt.time >= from && (evt.time < to || (includeEnd && evt.time <= to)))
                {
                    target.SendMessage(evt.functionName, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>The playing state of one clip of an Animation.</summary>
    public sealed class AnimationState
    {
        internal readonly AnimationClip m_clip;
        internal bool m_playing;

        internal AnimationState(AnimationClip clip)
        {
            m_clip = clip;
        }

        public float speed { get; set; } = 1f;

        /// <summary>Seconds into the clip.</summary>
        public float time { get; set; }

        /// <summary>The time as a fraction of the clip's length.</summary>
        public float normalizedTime
        {
            get { return m_clip.length > 0f ? time / m_clip.length : 0f; }
            set { time = value * m_clip.length; }
        }
    }

    /// <summary>
    /// Holds its default clip and the other clips a scene gives it (serialized, so Instantiate copies
    /// them). Play starts a clip from its beginning unless it is already playing and stops the others;
    /// each frame a playing clip moves on by the frame's time times its speed and stops at its end.
    /// </summary>
    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_clip;
        [SerializeField] private AnimationClip[] m_clips;
        [SerializeField] private bool m_playAutomatically = true;

        private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        private readonly Queue<string> m_queued = new Queue<string>();

        /// <summary>The default clip, which Play() plays.</summary>
        public AnimationClip clip
        {
            get { return m_clip; }
        }

        /// <summary>Whether the default clip starts playing by itself when the object starts.</summary>
        public bool playAutomatically
        {
            get { return m_playAutomatically; }
            set { m_playAutomatically = value; }
        }

        public bool isPlaying
        {
            get { return m_states.Values.Any(s => s.m_playing); }
        }

        /// <summary>The state of the named clip, or null when this Animation holds no clip of that name.</summary>
        public AnimationState this[string name]
        {
            get { return GetState(name); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = GetState(name);
            return state != null && state.m_playing;
        }

        public bool Play()
        {
            return m_clip != null && Play(m_clip.name);
        }

        public bool Play(string name)
        {
            AnimationState state = GetState(name);
            if (state == null)
            {
                Debug.LogWarning("Animation on " + this.name + " has no clip named " + name + " to play.");
                return false;
            }
            foreach (AnimationState other in m_states.Values)
            {
                if (other != state && other.m_playing)
                {
                    other.m_playing = false;
                    other.time = 0f;
                }
            }
            if (!state.m_playing)
            {
                state.time = 0f;
                state.m_playing = true;
            }
            return true;
        }

        /// <summary>Nothing is drawn, so a cross-fade is the same as playing the clip at once.</summary>
        public void CrossFade(string name, float fadeLength)
        {
            Play(name);
        }

        /// <summary>Plays the clip once whatever is playing now has stopped (at once if nothing is).</summary>
        public AnimationState PlayQueued(string name)
        {
            AnimationState state = GetState(name);
            if (state == null)
            {
                Debug.LogWarning("Animation on " + this.name + " has no clip named " + name + " to queue.");
                return null;
            }
            if (isPlaying)
            {
                m_queued.Enqueue(name);
            }
            else
            {
                Play(name);
            }
            return state;
        }

        public void Rewind()
        {
            foreach (AnimationState state in AllStates())
            {
                state.time = 0f;
            }
        }

        public void Stop()
        {
            m_queued.Clear();
            foreach (AnimationState state in AllStates())
            {
                state.m_playing = false;
                state.time = 0f;
            }
        }

        private void Start()
        {
            if (m_playAutomatically && m_clip != null && !isPlaying)
            {
                Play();
            }
        }

        private void Update()
        {
            foreach (AnimationState state in m_states.Values.ToList())
            {
                if (!state.m_playing)
                {
                    continue;
                }
                AnimationClip clip = state.m_clip;
                float from = state.time;
                state.time += Time.deltaTime * state.speed;
                if (state.speed > 0f && state.time >= clip.length)
                {
                    if (clip.wrapMode == WrapMode.Loop && clip.length > 0f)
                    {
                        clip.SendEvents(gameObject, from, clip.length, false);
                        from = 0f;
                        state.time %= clip.length;
                    }
                    else
                    {
                        // A finished clip keeps its end time, so a caller reading time sees it complete.
                        state.time = clip.length;
                        state.m_playing = false;
                        clip.SendEvents(gameObject, from, clip.length, true);
                        continue;
                    }
                }
                clip.SendEvents(gameObject, from, state.time, false);
            }
            if (m_queued.Count > 0 && !isPlaying)
            {
                Play(m_queued.Dequeue());
            }
        }

        private IEnumerable<AnimationState> AllStates()
        {
            foreach (AnimationClip c in Clips())
            {
                GetState(c.name);
            }
            return m_states.Values;
        }

        private IEnumerable<AnimationClip> Clips()
        {
            if (m_clip != null)
            {
                yield return m_clip;
            }
            if (m_clips != null)
            {
                foreach (AnimationClip c in m_clips)
                {
                    if (c != null)
                    {
                        yield return c;
                    }
                }
            }
        }

        private AnimationState GetState(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (m_states.TryGetValue(name, out AnimationState state))
            {
                return state;
            }
            AnimationClip found = Clips().FirstOrDefault(c => c.name == name);
            if (found == null)
            {
                return null;
            }
            state = new AnimationState(found);
            m_states[name] = state;
            return state;
        }
    }
}
