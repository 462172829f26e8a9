using UnityEngine;

namespace GalraNix
{
    /// <summary>
    /// Detects swipes of the first touch (from Began to Ended, at least minSwipeLength pixels) in
    /// eight directions and raises OnSwipeDetected with the direction and the velocity in pixels
    /// per second.
    /// </summary>
    public class SwipeManager : MonoBehaviour
    {
        public delegate void OnSwipeDetectedHandler(Swipe swipeDirection, Vector2 swipeVelocity);
        public static event OnSwipeDetectedHandler OnSwipeDetected;

        public float minSwipeLength = 50f;

        private Vector2 startPosition;
        private float startTime;

        protected virtual void Awake()
        {
        }

        void Update()
        {
            if (Input.touchCount == 0)
            {
                return;
            }

            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                startPosition = touch.position;
                startTime = Time.time;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                float dx = touch.position.x - startPosition.x;
                float dy = touch.position.y - startPosition.y;
                if (System.Math.Sqrt(dx * dx + dy * dy) < minSwipeLength)
                {
                    return;
                }

                float duration = System.Math.Max(Time.time - startTime, 0.001f);
                Vector2 velocity = new Vector2(dx / duration, dy / duration);
                if (OnSwipeDetected != null)
                {
                    OnSwipeDetected(GetDirection(dx, dy), velocity);
                }
            }
        }

        /// <summary>
        /// Eight 45-degree sectors centred on the directions (y grows upwards).
        /// </summary>
        private static Swipe GetDirection(float dx, float dy)
        {
            int sector = (int)System.Math.Round(System.Math.Atan2(dy, dx) / (System.Math.PI / 4));
            switch (sector)
            {
                case 0: return Swipe.Right;
                case 1: return Swipe.UpRight;
                case 2: return Swipe.Up;
                case 3: return Swipe.UpLeft;
                case -1: return Swipe.DownRight;
                case -2: return Swipe.Down;
                case -3: return Swipe.DownLeft;
                default: return Swipe.Left;
            }
        }
    }
}
