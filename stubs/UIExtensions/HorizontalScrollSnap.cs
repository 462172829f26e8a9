// Stand-in for Unity UI Extensions' HorizontalScrollSnap (library not available here): snaps a ScrollRect's content to pages, written from CustomHorizontalScrollSnap's use of it.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Page i sits at x = i * (Distance + Spacing) in the ScrollRect's content; the content shows page
    /// i at _positions[i]. The ScrollRect moves the content during a drag; this class only snaps.
    /// Nothing happens before Init().
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        // Optional: one Toggle child per page, on for the current page.
        public GameObject Pagination;
        public int Distance;
        public int Spacing;
        // Lerp factor per second while snapping.
        public float transitionSpeed = 7.5f;
        // A drag shorter than FastSwipeTime seconds that moves the pointer more than
        // FastSwipeThreshold pixels turns one page.
        public int FastSwipeThreshold = 100;
        public float FastSwipeTime = 1f;

        protected Transform _screensContainer;
        protected int _screens;
        protected List<Vector3> _positions = new List<Vector3>();
        protected Vector3 _lerp_target;
        protected bool _lerp;
        protected int _currentScreen;

        private Vector2 _dragStart;
        private float _dragTime;
        private bool _dragging;
        private bool _settled;

        /// <summary>Lays out the pages now under the content and takes the content's position as page 0.</summary>
        public virtual void Init()
        {
            _screensContainer = GetComponent<ScrollRect>().content;
            DistributePages();
            _screens = _screensContainer.childCount;
            Vector3 first = _screensContainer.localPosition;
            _positions = new List<Vector3>();
            for (int i = 0; i < _screens; i++)
            {
                _positions.Add(new Vector3(first.x - i * (Distance + Spacing), first.y, first.z));
            }
            _lerp = false;
            _currentScreen = CurrentScreen();
            ChangeBulletsInfo(_currentScreen);
        }

        protected void Update()
        {
            if (_dragging) _dragTime += Time.deltaTime;
            if (!_lerp)
            {
                _settled = false;
                return;
            }
            Vector3 p = Vector3.Lerp(_screensContainer.localPosition, _lerp_target, transitionSpeed * Time.deltaTime);
            bool near = Vector3.Distance(p, _lerp_target) < 0.005f;
            _screensContainer.localPosition = near ? _lerp_target : p;
            // _lerp stays set for the frame in which the content arrives, so a subclass sees the
            // arrival (even of a snap that had no way to go); it clears on the next frame.
            _lerp = !(near && _settled);
            _settled = near && _lerp;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _dragStart = eventData.position;
            _dragTime = 0f;
            _dragging = true;
            _currentScreen = CurrentScreen();
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            _lerp = false;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _dragging = false;
            float dx = eventData.position.x - _dragStart.x;
            if (_dragTime < FastSwipeTime && Mathf.Abs(dx) > FastSwipeThreshold)
            {
                if (dx < 0f) NextScreenCommand();
                else PrevScreenCommand();
            }
            else
            {
                _lerp = true;
                _lerp_target = FindClosestFrom(_screensContainer.localPosition, _positions);
            }
        }

        /// <summary>The page whose position is nearest the content's.</summary>
        public virtual int CurrentScreen()
        {
            return Closest(_screensContainer.localPosition, _positions);
        }

        /// <summary>Jumps (useLerp false: at once, with no lerp left running) or lerps to a page.</summary>
        public virtual void MoveTo(int screenIndex, bool useLerp)
        {
            _lerp = useLerp;
            if (useLerp) _lerp_target = _positions[screenIndex];
            else _screensContainer.localPosition = _positions[screenIndex];
            _currentScreen = screenIndex;
            ChangeBulletsInfo(screenIndex);
        }

        /// <summary>Starts a lerp to the next page, if there is one; the content moves in Update.</summary>
        public virtual void NextScreen()
        {
            int c = CurrentScreen();
            if (c >= 0 && c < _screens - 1)
            {
                _lerp = true;
                _lerp_target = _positions[c + 1];
                ChangeBulletsInfo(c + 1);
            }
        }

        public virtual void PreviousScreen()
        {
            int c = CurrentScreen();
            if (c > 0 && c < _screens)
            {
                _lerp = true;
                _lerp_target = _positions[c - 1];
                ChangeBulletsInfo(c - 1);
            }
        }

        /// <summary>A fast swipe to the left: the page after the one the drag began on.</summary>
        protected virtual void NextScreenCommand()
        {
            if (_currentScreen < _screens - 1)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen + 1];
                ChangeBulletsInfo(_currentScreen + 1);
            }
        }

        protected virtual void PrevScreenCommand()
        {
            if (_currentScreen > 0)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen - 1];
                ChangeBulletsInfo(_currentScreen - 1);
            }
        }

        protected virtual Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
        {
            return positions[Closest(start, positions)];
        }

        protected virtual void ChangeBulletsInfo(int currentScreen)
        {
            if (Pagination)
            {
                for (int i = 0; i < Pagination.transform.childCount; i++)
                {
                    Pagination.transform.GetChild(i).GetComponent<Toggle>().isOn = i == currentScreen;
                }
            }
        }

        /// <summary>Puts page i at x = i * (Distance + Spacing), as wide as this object, and sizes the content.</summary>
        protected virtual void DistributePages()
        {
            int offset = 0;
            float width = GetComponent<RectTransform>().rect.width;
            for (int i = 0; i < _screensContainer.childCount; i++)
            {
                RectTransform page = _screensContainer.GetChild(i).GetComponent<RectTransform>();
                offset = i * (Distance + Spacing);
                page.anchoredPosition = new Vector2(offset, 0f);
                page.sizeDelta = new Vector2(width, page.sizeDelta.y);
            }
            _screensContainer.GetComponent<RectTransform>().offsetMax = new Vector2(offset, 0f);
        }

        private static int Closest(Vector3 from, List<Vector3> positions)
        {
            int best = 0;
            for (int i = 1; i < positions.Count; i++)
            {
                if (Vector3.Distance(from, positions[i]) < Vector3.Distance(from, positions[best])) best = i;
            }
            return best;
        }
    }
}
