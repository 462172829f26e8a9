// Stand-in for DOTween's static DOTween class (DG.Tweening, library not available here): the live tween list and its per-frame ticker.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Top-level tweens in creation order; each frame they are advanced in this order, so when
        // several write the same value the newest wins.
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenTicker ticker;

        public static Sequence Sequence()
        {
            return Register(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, () => getter(), x => setter(x), endValue, duration, Lerp);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(null, () => getter(), x => setter(x), endValue, duration,
                        (a, b, e) => (int)Math.Round(a + (b - a) * (double)e));
        }

        /// <summary>True while a live top-level tween has this target or id (paused ones count).</summary>
        public static bool IsTweening(object targetOrId)
        {
            return tweens.Exists(t => !t.killed && t.parent == null && Matches(t, targetOrId));
        }

        /// <summary>Kills the top-level tweens with this target or id at once, without callbacks.</summary>
        public static int Kill(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in tweens)
            {
                if (!t.killed && t.parent == null && Matches(t, targetOrId))
                {
                    t.DoKill();
                    n++;
                }
            }
            return n;
        }

        private static bool Matches(Tween t, object targetOrId)
        {
            return Equals(t.target, targetOrId) || Equals(t.id, targetOrId);
        }

        internal static float Lerp(float a, float b, float e)
        {
            return a + (b - a) * e;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float e)
        {
            return a + (b - a) * e;
        }

        /// <summary>A tweener whose getter is read when it starts (the first frame it is rendered).</summary>
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            Tweener t = new Tweener { target = target, duration = duration };
            t.start = () => from = get();
            t.apply = e => set(lerp(from, end, e));
            return Register(t);
        }

        private static T Register<T>(T t) where T : Tween
        {
            // The ticker lives on a hidden DontDestroyOnLoad object; if it is gone (the world was
            // reset), the tweens of the old world go with it.
            if (ticker == null)
            {
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                ticker = go.AddComponent<DOTweenTicker>();
            }
            tweens.Add(t);
            return t;
        }

        /// <summary>
        /// One frame: advances every live top-level tween by dt. Tweens created during the frame
        /// start on the next one; killed, finished and nested tweens leave the list.
        /// </summary>
        internal static void Tick(float dt)
        {
            int n = tweens.Count;
            for (int i = 0; i < n; i++)
            {
                Tween t = tweens[i];
                if (t.killed || t.paused || t.parent != null) continue;
                try
                {
                    t.Advance(dt);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode does, an error inside a tween or callback is logged
                    // and the other tweens still run.
                    Debug.Log("DOTween: " + e);
                }
            }
            tweens.RemoveAll(t => t.killed || t.parent != null);
        }
    }

    internal sealed class DOTweenTicker : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Tick(Time.deltaTime);
        }
    }
}
