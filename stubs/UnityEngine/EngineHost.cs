// Stand-in for the Unity engine: the player loop (lifecycle messages, frames, scene loading, destruction) that the console Player drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<string> s_sceneOrder = new List<string>();
        private static readonly List<Object> s_endOfFrameDestroys = new List<Object>();
        private static readonly List<KeyValuePair<float, Object>> s_timedDestroys = new List<KeyValuePair<float, Object>>();
        private static readonly HashSet<Behaviour> s_awoken = new HashSet<Behaviour>();
        private static readonly HashSet<Behaviour> s_enabledState = new HashSet<Behaviour>();
        private static readonly HashSet<Behaviour> s_started = new HashSet<Behaviour>();
        private static int s_deferDepth;
        private static int s_assetDepth;

        /// <summary>Seconds that each simulated frame advances the clock.</summary>
        public const float FrameStep = 1f / 30f;

        /// <summary>Names of the scenes asked for, in order (the Player and the tests read it).</summary>
        public static readonly List<string> LoadedScenes = new List<string>();

        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs at the end of each frame after OnGUI, so the Player can read the frame's overlay.</summary>
        public static event Action FrameEnded;

        internal static bool CreatingAsset
        {
            get { return s_assetDepth > 0; }
        }

        /// <summary>Registers the builder that creates the objects of the scene with this name.</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            s_sceneBuilders[sceneName] = build;
            if (!s_sceneOrder.Contains(sceneName))
            {
                s_sceneOrder.Add(sceneName);
            }
        }

        public static bool HasScene(string sceneName)
        {
            return s_sceneBuilders.ContainsKey(sceneName);
        }

        /// <summary>Creates a prefab asset: its objects are kept out of the scene and get no messages until instantiated.</summary>
        public static GameObject CreateAsset(string assetName, Action<GameObject> build)
        {
            s_assetDepth++;
            try
            {
                GameObject go = new GameObject(assetName);
                build?.Invoke(go);
                return go;
            }
            finally
            {
                s_assetDepth--;
            }
        }

        /// <summary>Runs an action with Awake and OnEnable held back until it ends, as a scene or prefab loads whole.</summary>
        public static void Deferred(Action action)
        {
            s_deferDepth++;
            try
            {
                action();
            }
            finally
            {
                s_deferDepth--;
                if (s_deferDepth == 0)
                {
                    RefreshAll();
                }
            }
        }

        /// <summary>
        /// The old scene is unloaded and the new one built within this call, whereas a scene loaded
        /// with Unity's SceneManager.LoadScene is only ready in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, bool additive)
        {
            LoadedScenes.Add(sceneName);
            if (!additive)
            {
                foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.m_keepOnLoad).ToList())
                {
                    DestroyNow(go);
                }
            }
            if (!s_sceneBuilders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogWarning("Scene '" + sceneName + "' has no builder yet; nothing was loaded.");
                return;
            }
            Deferred(build);
            // The index passed on is the scene's place in registration order, where Unity passes
            // the scene's build index.
            int index = s_sceneOrder.IndexOf(sceneName);
            foreach (Behaviour b in LiveBehaviours())
            {
                Messages.Call(b, "OnLevelWasLoaded", index);
            }
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return s_objects.Where(go => go.IsLive).ToList();
        }

        private static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in SceneObjects())
            {
                foreach (Component c in go.m_components)
                {
                    if (c is Behaviour b && s_enabledState.Contains(b))
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        internal static void OnComponentAdded(Component c)
        {
            Refresh(c.gameObject);
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool becameActive)
        {
            Refresh(go);
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            Refresh(b.gameObject);
        }

        internal static void OnReparented(GameObject go, bool wasLive, bool wasActive)
        {
            Refresh(go);
        }

        private static void RefreshAll()
        {
            foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null))
            {
                Refresh(go);
            }
        }

        /// <summary>
        /// Brings each behaviour under the object to the state its activity asks for: Awake once, then OnEnable or OnDisable;
        /// after its Awake, a behaviour is told once that the app runs (OnApplicationPause(false)), as the engine does as it starts.
        /// </summary>
        private static void Refresh(GameObject go)
        {
            if (s_deferDepth > 0 || go.m_destroyed)
            {
                return;
            }
            bool active = go.IsLive && go.activeInHierarchy;
            foreach (Component c in go.m_components.ToList())
            {
                if (!(c is Behaviour b) || c.m_destroyed)
                {
                    continue;
                }
                bool waking = active && s_awoken.Add(b);
                if (waking)
                {
                    Messages.Call(b, "Awake", null);
                }
                bool shouldBeEnabled = active && b.enabled && !b.m_destroyed;
                if (shouldBeEnabled && s_enabledState.Add(b))
                {
                    Messages.Call(b, "OnEnable", null);
                }
                else if (!shouldBeEnabled && s_enabledState.Remove(b))
                {
                    Messages.Call(b, "OnDisable", null);
                }
                if (waking)
                {
                    Send(b, "OnApplicationPause", false);
                }
                if (!active && b is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.m_children.ToList())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                s_timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
            }
            else if (!s_endOfFrameDestroys.Contains(obj))
            {
                s_endOfFrameDestroys.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            if (obj is Transform t)
            {
                Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.m_components.ToList())
                {
                    DestroyComponent(c);
                }
                go.m_destroyed = true;
                go.transform.m_destroyed = true;
                go.transform.parent?.m_children.Remove(go.transform);
                s_objects.Remove(go);
                return;
            }
            if (obj is Component comp)
            {
                DestroyComponent(comp);
                comp.gameObject.m_components.Remove(comp);
                return;
            }
            obj.m_destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                return;
            }
            if (c is Behaviour b)
            {
                if (s_enabledState.Remove(b))
                {
                    Messages.Call(b, "OnDisable", null);
                }
                if (s_awoken.Remove(b))
                {
                    Messages.Call(b, "OnDestroy", null);
                }
                s_started.Remove(b);
                if (b is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                    Coroutines.CancelInvoke(mb, null);
                }
            }
            c.m_destroyed = true;
        }

        /// <summary>Runs one frame: Start, Update, coroutines and invokes, LateUpdate, OnGUI, end-of-frame work, destruction.</summary>
        public static void Frame()
        {
            // The clock moves by the same fixed step every frame, whereas Unity's deltaTime is the
            // real time the last frame took.
            Time.Advance(FrameStep);
            foreach (KeyValuePair<float, Object> due in s_timedDestroys.Where(d => d.Key <= Time.time).ToList())
            {
                s_timedDestroys.Remove(due);
                ScheduleDestroy(due.Value, 0f);
            }
            foreach (Behaviour b in LiveBehaviours())
            {
                if (s_enabledState.Contains(b) && s_started.Add(b))
                {
                    object result = Messages.Call(b, "Start", null);
                    if (result is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            // No FixedUpdate message is sent, unlike Unity's loop, which calls FixedUpdate on its
            // fixed timestep before Update.
            foreach (Behaviour b in LiveBehaviours())
            {
                if (Started(b))
                {
                    Messages.Call(b, "Update", null);
                }
            }
            Coroutines.RunFrame(false);
            foreach (Behaviour b in LiveBehaviours())
            {
                if (Started(b))
                {
                    Messages.Call(b, "LateUpdate", null);
                }
            }
            GUI.BeginFrame();
            // OnGUI runs once per frame here; Unity calls it several times a frame, once for each
            // GUI event such as layout and repaint.
            foreach (Behaviour b in LiveBehaviours())
            {
                if (Started(b))
                {
                    Messages.Call(b, "OnGUI", null);
                }
            }
            FrameEnded?.Invoke();
            Coroutines.RunFrame(true);
            foreach (Object obj in s_endOfFrameDestroys.ToList())
            {
                s_endOfFrameDestroys.Remove(obj);
                DestroyNow(obj);
            }
        }

        /// <summary>Update, LateUpdate and OnGUI reach a behaviour only once its Start has run.</summary>
        private static bool Started(Behaviour b)
        {
            return s_enabledState.Contains(b) && s_started.Contains(b);
        }

        /// <summary>Runs frames until the simulated clock has moved on by the given seconds.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - FrameStep * 0.5f && !QuitRequested)
            {
                Frame();
            }
        }

        /// <summary>
        /// Sends a message to every live, enabled behaviour (for OnApplicationPause and OnApplicationQuit); a
        /// handler written as a coroutine runs as one.
        /// </summary>
        public static void Broadcast(string message, object value)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                Send(b, message, value);
            }
        }

        private static void Send(Behaviour b, string message, object value)
        {
            if (Messages.Call(b, message, value) is IEnumerator routine && b is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
            }
        }

        /// <summary>Forgets every object and scene: a fresh engine, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToList())
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                }
            }
            s_objects.Clear();
            s_sceneBuilders.Clear();
            s_sceneOrder.Clear();
            s_endOfFrameDestroys.Clear();
            s_timedDestroys.Clear();
            s_awoken.Clear();
            s_enabledState.Clear();
            s_started.Clear();
            LoadedScenes.Clear();
            Resources.Forget();
            Coroutines.Clear();
            GUI.Reset();
            Time.Reset();
            QuitRequested = false;
            FrameEnded = null;
        }
    }
}
