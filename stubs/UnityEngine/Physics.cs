// Stand-in for Unity's Camera, 2D colliders, Physics2D, RectTransformUtility and Resources (engine not available here): screen = world one to one, boxes tested against positions and rects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Camera.main always exists (an asset object, outside every scene) and maps screen to world one to one.</summary>
    public sealed class Camera : Behaviour
    {
        static Camera m_Main;

        public static Camera main
        {
            get
            {
                if (m_Main == null) m_Main = Runtime.Prefab(() => new GameObject("Main Camera", typeof(Camera))).GetComponent<Camera>();
                return m_Main;
            }
        }

        internal static void ResetMain() { m_Main = null; }

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool OverlapPoint(Vector2 point) => false;
    }

    /// <summary>Covers size (scaled) around its position + offset; a zero size on a RectTransform covers its rect.</summary>
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size;
        public Vector2 offset;

        internal override bool OverlapPoint(Vector2 point)
        {
            if (size.x == 0 && size.y == 0 && transform is RectTransform rt) return rt.Contains(point);
            Vector3 p = transform.position, s = transform.lossyScale;
            float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y, hx = size.x * s.x / 2, hy = size.y * s.y / 2;
            return Runtime.Between(point.x, cx - hx, cx + hx) && Runtime.Between(point.y, cy - hy, cy + hy);
        }
    }

    public class Physics2D
    {
        /// <summary>Enabled colliders on active objects of the loaded scenes that contain the point.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            var hits = new List<Collider2D>();
            foreach (GameObject go in Runtime.ActiveTree())
                foreach (Component c in go.components)
                    if (c is Collider2D col && col.enabled && col.OverlapPoint(point)) hits.Add(col);
            return hits.ToArray();
        }
    }

    public sealed class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => rect.Contains(screenPoint);

        /// <summary>The point relative to the rect's position (its pivot), in its own scale.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.position, s = rect.lossyScale;
            localPoint = new Vector2(s.x == 0 ? 0 : (screenPoint.x - p.x) / s.x, s.y == 0 ? 0 : (screenPoint.y - p.y) / s.y);
            return true;
        }
    }

    /// <summary>What the host registered with Runtime.RegisterResource; a GameObject is a prefab asset.</summary>
    public class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Runtime.LoadResource(path);
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }
}
