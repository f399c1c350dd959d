// Stand-in for the Unity engine: game objects with active state, layer, tag and components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_keepOnLoad;
        internal bool m_isAsset;
        private Transform m_transform;

        /// <summary>
        /// Any int is stored as the layer here, unlike Unity, which keeps layers in the range 0 to
        /// 31 and logs an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag, since this stub keeps no list of defined tags; Unity
        /// reports an error when a tag that is not defined is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_isAsset = EngineHost.CreatingAsset;
            m_transform = new Transform();
            m_transform.Attach(this);
            m_components.Add(m_transform);
            EngineHost.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = m_transform.parent;
                return m_activeSelf && !m_destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>True while the object is a scene object: not a prefab asset and not destroyed.</summary>
        internal bool IsLive
        {
            get { return !m_destroyed && !m_transform.root.gameObject.m_isAsset; }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                EngineHost.OnHierarchyActiveChanged(this, !wasActive);
            }
        }

        /// <summary>
        /// A tag that is not defined simply compares false in this stub, where Unity logs an error.
        /// </summary>
        public bool CompareTag(string other)
        {
            return tag == other;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            Serialization.FillDefaults(c);
            m_components.Add(c);
            EngineHost.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
        }

        public Component GetComponent(string typeName)
        {
            return m_components.FirstOrDefault(c => c.GetType().Name == typeName && !c.m_destroyed);
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type)
        {
            return (Component)GetComponentsInChildren(type, false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents(type));
            foreach (Transform child in m_transform.m_children.ToList())
            {
                child.gameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentsInParent<T>().FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    found.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToList())
            {
                if (c is MonoBehaviour mb && !c.m_destroyed)
                {
                    received |= Messages.Send(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        /// <summary>
        /// The options argument is ignored. Every object gets the message without requiring a
        /// receiver, so nothing is logged when no script handles it, unlike Unity under
        /// RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Transform t in m_transform.m_children.ToList())
            {
                t.gameObject.BroadcastMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            }
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string path)
        {
            string fromRoot = path.TrimStart('/');
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (go.activeInHierarchy && (go.name == path || go.HierarchyPath() == fromRoot || go.HierarchyPath().EndsWith("/" + fromRoot)))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null here, and an empty array in
            // FindGameObjectsWithTag, where Unity throws.
            return EngineHost.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.SceneObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }

        /// <summary>The names from the root down to this object, joined with '/'.</summary>
        public string HierarchyPath()
        {
            Transform parent = m_transform.parent;
            return parent == null ? name : parent.gameObject.HierarchyPath() + "/" + name;
        }
    }
}
