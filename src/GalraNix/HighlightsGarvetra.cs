/*
 * Recognises a fixed sequence of swipe directions and raises OnGarvetraEntered when the whole
 * sequence is completed. It subscribes to the inherited OnSwipeDetected event only when secretCode
 * is non-empty, and unsubscribes on destroy under the same condition. Each swipe either advances
 * or resets a step counter, timed against the previous swipe.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GalraNix
{
    public class HighlightsGarvetra: SwipeManager
    {

        private const float MAX_TIME_BETWEEN_GESTURES = 3.0f;

        private float timer;
        private int stepsDone;

        public Swipe[] secretCode;

        public UnityEvent OnGarvetraEntered;

        void Awake()
        {
            base.Awake();
            if (secretCode.Length > 0)
            {
                OnSwipeDetected += DetectGarvetraCodeHandler;
            }
        }

        void OnDestroy()
        {
            if (secretCode.Length > 0)
            {
                OnSwipeDetected -= DetectGarvetraCodeHandler;
            }
        }

        void DetectGarvetraCodeHandler(Swipe swipeDirection, Vector2 swipeVelocity)
        {

            // A pause of more than three seconds since the previous swipe restarts the sequence.
            if (Time.time - timer > MAX_TIME_BETWEEN_GESTURES)
            {
                stepsDone = 0;
            }

            timer = Time.time;

            if (secretCode[stepsDone] == swipeDirection)
            {
                stepsDone++;
                if (stepsDone == secretCode.Length)
                {
                    stepsDone = 0;
                    OnSuccess();
                }
            }
            else
            {
                // A wrong swipe is not counted as a new first step. With the code Up, Up, Down,
                // the swipes Up, Up, Up leave stepsDone at 0.
                stepsDone = 0;
            }

        }

        void OnSuccess()
        {
            OnGarvetraEntered.Invoke();
        }
    }
}
