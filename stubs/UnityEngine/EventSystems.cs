// Stand-in for Unity's UnityEngine.EventSystems pointer events (engine not available here): the host sends pointer-down and drags to one object through Runtime.PointerDown/Drag.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    /// <summary>Passes the events it receives to the entries of that type.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers.ToArray())
                if (e.eventID == id) e.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
    }
}

namespace UnityEngine
{
    public static partial class Runtime
    {
        /// <summary>OnPointerDown on the handlers of that object (position = press position = a screen point).</summary>
        public static void PointerDown(GameObject target, Vector2 position)
        {
            var e = new PointerEventData { position = position, pressPosition = position };
            Deliver<IPointerDownHandler>(target, h => h.OnPointerDown(e));
        }

        /// <summary>Begin at from, then steps drag events towards to, one per frame (Step), then the end of the drag.</summary>
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps)
        {
            var e = new PointerEventData { position = from, pressPosition = from };
            Deliver<IBeginDragHandler>(target, h => h.OnBeginDrag(e));
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = from + (to - from) * ((float)i / steps);
                e.delta = p - e.position;
                e.position = p;
                Deliver<IDragHandler>(target, h => h.OnDrag(e));
                Step();
            }
            e.delta = Vector2.zero;
            Deliver<IEndDragHandler>(target, h => h.OnEndDrag(e));
        }

        /// <summary>To the enabled components of an active object that handle the event; an exception is logged, as in Unity.</summary>
        static void Deliver<T>(GameObject target, Action<T> call)
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (Component c in target.components.ToArray())
            {
                if (!(c is T h) || (c is Behaviour b && !b.enabled)) continue;
                try { call(h); }
                catch (Exception ex) { LogException(ex); }
            }
        }
    }
}
