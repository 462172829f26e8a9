// Stand-in for Unity's UnityEngine.GameObject (engine not available here): a name, an active flag and a component list whose first entry is the Transform; the lifecycle runs through Runtime.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true;
        /// <summary>The scene of a root object (children go by their root); SceneData.Asset for prefabs.</summary>
        internal SceneData scene;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        /// <summary>A new object in the scene being built, or else in the active scene; UI types bring a RectTransform.</summary>
        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            Transform t = Array.Exists(components, Runtime.NeedsRect) ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            this.components.Add(m_Transform = t);
            scene = Runtime.Target;
            scene.AddRoot(this);
            foreach (Type c in components) AddComponent(c);
        }

        internal GameObject(string name, bool bare) { m_Name = name; }

        public Transform transform => m_Transform;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);

        internal GameObject root { get { Transform t = m_Transform; while (t.m_Parent != null) t = t.m_Parent; return t.gameObject; } }

        /// <summary>Lifecycle messages run: alive, active in the hierarchy, in a loaded scene that is not being built.</summary>
        internal bool live
        {
            get
            {
                if (destroyed || !activeInHierarchy) return false;
                SceneData s = root.scene;
                return s != null && !s.isAsset && !s.building;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = live;
            m_Active = value;
            Runtime.LiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) UseRectTransform();
                return m_Transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            if (Runtime.NeedsRect(type)) UseRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && live) Runtime.Wake(mb);
            return c;
        }

        void UseRectTransform()
        {
            if (m_Transform is RectTransform) return;
            Transform old = m_Transform;
            var rt = new RectTransform
            {
                m_GameObject = this, m_Parent = old.m_Parent, children = old.children,
                m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale,
            };
            foreach (Transform c in rt.children) c.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = rt;
            components[0] = m_Transform = rt;
            old.destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>Depth first from this object; inactive objects are skipped.</summary>
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(this, list, true);
            return list.ToArray();
        }

        // Inactive children are skipped; the object asked is searched whatever its own state, so
        // a hidden panel can set up its children before it shows.
        static void Collect<T>(GameObject go, List<T> list, bool first = false)
        {
            if (!first && !go.activeSelf) return;
            foreach (Component c in go.components)
                if (c is T t) list.Add(t);
            foreach (Transform child in go.m_Transform.children) Collect(child.gameObject, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.components)
                    if (c is T found) return found;
            }
            return default;
        }

        /// <summary>Calls the method of that name (with the argument, or without one) on every MonoBehaviour here.</summary>
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        x => x.Name == methodName && x.GetParameters().Length <= 1);
                    if (m == null) continue;
                    Runtime.Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                    break;
                }
            }
        }

        /// <summary>The first active object of that name in the loaded scenes (depth first); "a/b" paths go below an object named a.</summary>
        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            foreach (GameObject go in Runtime.ActiveTree())
            {
                if (go.m_Name != first) continue;
                if (slash < 0) return go;
                Transform t = go.m_Transform.Find(name.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
