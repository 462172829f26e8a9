// Stand-in for Unity's Component, Behaviour, MonoBehaviour, Transform and RectTransform (engine not available here): hierarchy and TRS in plain fields, simple geometry (position = parent.position + parent.lossyScale * localPosition).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        /// <summary>Switching a running MonoBehaviour calls OnEnable/OnDisable (its coroutines keep running, as in Unity).</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.live) Runtime.SetEnabledState(mb, value);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnableCalled, started;

        /// <summary>Runs the first step at once; later steps after Update each frame. Refused (null) on an inactive object, as in Unity.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Runtime.Log("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Runtime.coroutines.Add(c);
            Runtime.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            Runtime.coroutines.Remove(routine);
        }

        /// <summary>Calls the parameterless method of that name after the delay (simulated clock).</summary>
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Runtime.Send(this, methodName);
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Moves this object under parent (null: a root of its scene), last among the siblings.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = gameObject.live;
            SceneData scene = gameObject.root.scene;
            if (m_Parent != null) m_Parent.children.Remove(this);
            else scene?.roots.Remove(gameObject);
            m_Parent = parent;
            if (parent != null) parent.children.Add(this);
            else { gameObject.scene = scene; scene?.AddRoot(gameObject); }
            if (worldPositionStays)
            {
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                position = wp;
                rotation = wr;
            }
            Runtime.LiveChanged(gameObject, was);
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        List<Transform> Siblings => m_Parent != null ? m_Parent.children : gameObject.root.scene?.roots.ConvertAll(g => g.m_Transform);
        public int GetSiblingIndex() => Siblings?.IndexOf(this) ?? 0;
        public void SetAsFirstSibling() => Move(true);
        public void SetAsLastSibling() => Move(false);

        void Move(bool first)
        {
            if (m_Parent != null)
            {
                m_Parent.children.Remove(this);
                if (first) m_Parent.children.Insert(0, this); else m_Parent.children.Add(this);
                return;
            }
            List<GameObject> roots = gameObject.scene?.roots;
            if (roots == null || !roots.Remove(gameObject)) return;
            if (first) roots.Insert(0, gameObject); else roots.Add(gameObject);
        }

        /// <summary>A direct child by name, or a path "a/b"; inactive children are found too.</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.m_Name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        /// <summary>
        /// Rotation plays no part here, unlike Unity, where a rotated parent with a non-uniform
        /// scale mixes the axes of lossyScale.
        /// </summary>
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            // Parent rotation is not applied to the local position, unlike Unity, which rotates it
            // before scaling and adding it: with unit scale, a child at local (1,0,0) under a
            // parent turned 90° about y sits at parent.position + (1,0,0) here but at
            // parent.position + (0,0,-1) in Unity.
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, m_LocalPosition);
            set
            {
                if (m_Parent == null) { m_LocalPosition = value; return; }
                Vector3 p = m_Parent.position, s = m_Parent.lossyScale;
                m_LocalPosition = new Vector3(Div(value.x - p.x, s.x), Div(value.y - p.y, s.y), Div(value.z - p.z, s.z));
            }
        }

        /// <summary>Rotation is only stored: world = parent's Euler angles plus the local ones.</summary>
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Euler(value.eulerAngles - m_Parent.rotation.eulerAngles);
        }
    }

    /// <summary>anchoredPosition is localPosition.xy; rect is sizeDelta centred on the pivot (anchors are only stored).</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set { Vector2 max = offsetMax; Set(value, max); }
        }

        public Vector2 offsetMax
        {
            get => offsetMin + sizeDelta;
            set { Vector2 min = offsetMin; Set(min, value); }
        }

        void Set(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = min + new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right of the rect in world (= screen) space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            // The corners always stay axis-aligned because rotation is ignored, unlike Unity,
            // which turns them with the transform's rotation.
            Rect r = rect;
            Vector3 p = position, s = lossyScale;
            corners[0] = new Vector3(p.x + r.xMin * s.x, p.y + r.yMin * s.y, p.z);
            corners[1] = new Vector3(p.x + r.xMin * s.x, p.y + r.yMax * s.y, p.z);
            corners[2] = new Vector3(p.x + r.xMax * s.x, p.y + r.yMax * s.y, p.z);
            corners[3] = new Vector3(p.x + r.xMax * s.x, p.y + r.yMin * s.y, p.z);
        }

        /// <summary>The rect in world (= screen) space, for hit tests.</summary>
        internal bool Contains(Vector2 point)
        {
            Vector3[] c = new Vector3[4];
            GetWorldCorners(c);
            return Runtime.Between(point.x, c[0].x, c[2].x) && Runtime.Between(point.y, c[0].y, c[2].y);
        }
    }
}
