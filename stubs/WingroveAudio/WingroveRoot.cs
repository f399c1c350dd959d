// Stand-in for WingroveAudio: the scene's audio root records and logs each posted event; mute and unmute events silence or restore their group, and a muted group's events are recorded as muted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WingroveAudio
{
    /// <summary>
    /// The audio root of the audio scene. Instance is the one in the scene; if the scene has none,
    /// one is created. It is kept across scene loads, as the audio scene is loaded once per run.
    /// </summary>
    public class WingroveRoot : MonoBehaviour
    {
        /// <summary>
        /// A group of events that is muted and unmuted together. An event belongs to the first
        /// group with a name part that the event name contains; a group with no name parts takes
        /// every event that no other group claims.
        /// </summary>
        [Serializable]
        public class AudioGroup
        {
            public string m_name;
            public string m_muteEvent;
            public string m_unmuteEvent;
            public string[] m_eventNameParts;

            [NonSerialized]
            public bool m_muted;

            public AudioGroup()
            {
            }

            public AudioGroup(string name, string muteEvent, string unmuteEvent, params string[] eventNameParts)
            {
                m_name = name;
                m_muteEvent = muteEvent;
                m_unmuteEvent = unmuteEvent;
                m_eventNameParts = eventNameParts;
            }
        }

        /// <summary>
        /// One posted event: its name, the group it fell in, whether that group was muted, and the
        /// engine time it was posted at.
        /// </summary>
        public struct PostedEvent
        {
            public string Name;
            public string Group;
            public bool Muted;
            public float Time;
        }

        private const int s_maxRecorded = 1000;
        private static WingroveRoot s_instance;

        [SerializeField]
        private AudioGroup[] m_groups = new AudioGroup[]
        {
            new AudioGroup("Music", "MUTE_MUSIC", "UNMUTE_MUSIC", "BGM", "MUSIC"),
            new AudioGroup("SFX", "MUTE_SFX", "UNMUTE_SFX"),
        };

        /// <summary>The events posted to this root (the latest 1000), oldest first.</summary>
        public readonly List<PostedEvent> PostedEvents = new List<PostedEvent>();

        public static WingroveRoot Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<WingroveRoot>();
                    if (s_instance == null)
                    {
                        GameObject go = new GameObject("WingroveRoot");
                        DontDestroyOnLoad(go);
                        s_instance = go.AddComponent<WingroveRoot>();
                    }
                }
                return s_instance;
            }
        }

        private void Awake()
        {
            if (s_instance == null || s_instance == this)
            {
                s_instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// A group's mute or unmute event changes that group's state; any other event is played in
        /// its group, or recorded as muted when the group is muted.
        /// </summary>
        public void PostEvent(string eventName)
        {
            foreach (AudioGroup group in m_groups)
            {
                if (!string.IsNullOrEmpty(eventName) && (eventName == group.m_muteEvent || eventName == group.m_unmuteEvent))
                {
                    group.m_muted = eventName == group.m_muteEvent;
                    Record(eventName, group.m_name, false);
                    Debug.Log("[WingroveAudio] " + eventName + ": group " + group.m_name + (group.m_muted ? " muted" : " unmuted"));
                    return;
                }
            }
            AudioGroup owner = FindGroup(eventName);
            bool muted = owner != null && owner.m_muted;
            Record(eventName, owner != null ? owner.m_name : null, muted);
            Debug.Log("[WingroveAudio] PostEvent " + eventName + (owner != null ? " (" + owner.m_name + ")" : "") + (muted ? " muted" : ""));
        }

        private AudioGroup FindGroup(string eventName)
        {
            AudioGroup fallback = null;
            foreach (AudioGroup group in m_groups)
            {
                if (group.m_eventNameParts == null || group.m_eventNameParts.Length == 0)
                {
                    fallback = fallback ?? group;
                    continue;
                }
                foreach (string part in group.m_eventNameParts)
                {
                    if (!string.IsNullOrEmpty(part) && eventName != null && eventName.Contains(part))
                    {
                        return group;
                    }
                }
            }
            return fallback;
        }

        private void Record(string eventName, string groupName, bool muted)
        {
            PostedEvents.Add(new PostedEvent { Name = eventName, Group = groupName, Muted = muted, Time = UnityEngine.Time.time });
            if (PostedEvents.Count > s_maxRecorded)
            {
                PostedEvents.RemoveAt(0);
            }
        }
    }
}
