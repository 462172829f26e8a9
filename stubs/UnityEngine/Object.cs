// Stand-in for Unity's UnityEngine.Object (engine not available here): identity, "fake null" after Destroy, deferred Destroy, DontDestroyOnLoad and Instantiate by reflection; plus the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal string m_Name;
        /// <summary>Set when the object is really destroyed (end of frame); from then on it compares equal to null.</summary>
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() => id;
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => (other == null || other is Object) && Same(this, other as Object);

        static bool Same(Object a, Object b)
        {
            bool an = a is null, bn = b is null;
            if (an && bn) return true;
            if (bn) return a.destroyed;
            if (an) return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) => Same(a, b);
        public static bool operator !=(Object a, Object b) => !Same(a, b);
        public static implicit operator bool(Object o) => !Same(o, null);

        /// <summary>Destroyed at the end of the frame (a GameObject with its children and components).</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null && !Runtime.pendingDestroy.Contains(obj)) Runtime.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Runtime.DestroyNow(obj);

        /// <summary>Moves a root object (or a component's root object) to the scene that survives Single loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Runtime.Log("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            SceneData s = go.scene;
            if (s == null || s.isAsset || s == Runtime.dontDestroy) return;
            s.roots.Remove(go);
            go.scene = Runtime.dontDestroy;
            Runtime.dontDestroy.roots.Add(go);
        }

        public static Object Instantiate(Object original) => Clone(original, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        /// <summary>
        /// Deep clone of the hierarchy and of every component's fields; references to objects inside
        /// the cloned hierarchy point to their clones, outside references stay. Awake runs at once for
        /// active clones in a running scene.
        /// </summary>
        static Object Clone(Object original, Transform parent)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // This is only a shallow copy, so reference fields such as lists stay shared with
                // the original, unlike Unity, which copies the serialized data into the new
                // object.
                Object copy = (Object)original.MemberwiseClone();
                copy.id = ++nextId;
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, map);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
            root.m_Name = src.m_Name + "(Clone)";
            if (parent != null)
            {
                root.m_Transform.m_Parent = parent;
                parent.children.Add(root.m_Transform);
            }
            else
            {
                root.scene = Runtime.Target;
                root.scene.AddRoot(root);
            }
            if (root.live) Runtime.Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, true) { m_Active = src.m_Active };
            map[src] = go;
            foreach (Component c in src.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            go.m_Transform = (Transform)go.components[0];
            foreach (Transform child in src.m_Transform.children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.children.Add(cg.m_Transform);
            }
            return go;
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(dst, CloneValue(f.GetValue(src), map));
        }

        /// <summary>Unity objects are remapped; events, lists and arrays get their own copies; anything else is shared.</summary>
        internal static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case Events.UnityEventBase e:
                    return e.Clone(map);
                case Array a:
                    Array na = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < na.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l) nl.Add(CloneValue(x, map));
                    return nl;
                default:
                    // Plain class instances, including [Serializable] ones, are shared with the
                    // original here, whereas Unity gives the clone its own copy of a serializable
                    // class field.
                    return v;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() : this(8) { }
        public SpaceAttribute(float height) { this.height = height; }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    }
}
