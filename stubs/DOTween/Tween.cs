// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening, library not available here): a timeline engine written from the game's calls.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, InSine, OutSine, OutQuad, OutBack, OutBounce, OutElastic, InOutElastic }

    public enum RotateMode { Fast }

    /// <summary>
    /// A tween or sequence. Top-level ones are advanced by DOTween's ticker; nested ones are rendered
    /// by their parent sequence. Time inside one loop runs from 0 to duration.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal float overshootOrAmplitude = 1.70158f, period;
        internal object id, target;
        // SetLink: the tween is killed once this object is destroyed.
        internal UnityEngine.GameObject link;
        internal Sequence parent;
        internal bool killed, paused;
        // Bumped by Kill and Restart, so an update in progress (a callback killed or restarted its
        // own sequence) stops at once.
        internal int generation;
        private float position;
        private bool begun;
        private int loopsDone;

        internal Tween Root { get { return parent == null ? this : parent.Root; } }

        /// <summary>Moves the playhead inside one loop from 'from' (-1: before the start) to 'to'.</summary>
        internal abstract void Render(float from, float to);

        internal void Advance(float dt)
        {
            if ((object)link != null && link == null)
            {
                DoKill();
                return;
            }
            int g = generation;
            while (true)
            {
                float start = begun ? position : 0f;
                float to = Math.Min(start + dt, duration);
                float from = begun ? position : -1f;
                dt -= to - start;
                begun = true;
                position = to;
                Render(from, to);
                if (generation != g || to < duration) return;
                // A finished tween is killed (auto-kill); an infinite loop starts over.
                if (loops >= 0 && ++loopsDone >= loops)
                {
                    DoKill();
                    return;
                }
                begun = false;
                position = 0f;
                if (dt <= 0f || duration <= 0f) return;
            }
        }

        internal void DoKill(bool complete = false)
        {
            if (killed) return;
            if (complete) Render(begun ? position : -1f, duration);
            killed = true;
            generation++;
        }

        internal void DoRestart()
        {
            if (killed) return;
            generation++;
            begun = false;
            position = 0f;
            loopsDone = 0;
            paused = false;
        }
    }

    /// <summary>Tweens one value from what its getter returns when it starts to an end value.</summary>
    public sealed class Tweener : Tween
    {
        internal Action start;
        internal Action<float> apply;
        private bool started;

        internal override void Render(float from, float to)
        {
            // A tween whose Unity target was destroyed takes its top-level tween down with it.
            if (target is UnityEngine.Object o && o == null)
            {
                Root.DoKill();
                return;
            }
            if (!started)
            {
                started = true;
                start();
            }
            apply(duration > 0f ? Eases.Evaluate(ease, to / duration, overshootOrAmplitude, period) : 1f);
        }
    }

    /// <summary>
    /// Items placed on a timeline, kept sorted by start time (stable, so callbacks at one position
    /// run in the order they were added). Sequences are linear: their own ease is not applied.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private struct Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> items = new List<Item>();
        internal float lastStart;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal Sequence Add(float at, Tween tween, TweenCallback callback)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, new Item { at = at, tween = tween, callback = callback });
            lastStart = at;
            if (tween != null)
            {
                tween.parent = this;
                duration = Math.Max(duration, at + tween.duration);
            }
            return this;
        }

        internal override void Render(float from, float to)
        {
            Tween root = Root;
            int g = root.generation;
            for (int i = 0; i < items.Count; i++)
            {
                Item it = items[i];
                if (it.callback != null)
                {
                    if (from < it.at && it.at <= to) it.callback();
                }
                else if (it.at <= to && from < it.at + it.tween.duration)
                {
                    it.tween.Render(from < it.at ? -1f : from - it.at, Math.Min(to - it.at, it.tween.duration));
                }
                if (root.generation != g) return;
            }
        }
    }

    /// <summary>Ease curves on 0..1 (the usual Penner forms); OutBack and the elastics may overshoot.</summary>
    internal static class Eases
    {
        internal static float Evaluate(Ease ease, float t, float a, float p)
        {
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutBack: t -= 1f; return t * t * ((a + 1f) * t + a) + 1f;
                case Ease.OutBounce: return Bounce(t);
                case Ease.OutElastic: return Elastic(t, a, p == 0f ? 0.3f : p) + 1f;
                case Ease.InOutElastic:
                    t *= 2f;
                    return t < 1f ? -0.5f * Elastic(1f - t, a, p == 0f ? 0.45f : p, true)
                                  : 0.5f * Elastic(t - 1f, a, p == 0f ? 0.45f : p) + 1f;
                default: return -t * (t - 2f);
            }
        }

        // The decaying wave a * 2^(-10u) * sin((u - s) * 2pi / p); 'mirror' gives the rising half.
        private static float Elastic(float u, float a, float p, bool mirror = false)
        {
            double s;
            if (a < 1f) { a = 1f; s = p / 4; }
            else s = p / (2 * Math.PI) * Math.Asin(1 / a);
            double x = mirror ? -u : u;
            return (float)(a * Math.Pow(2, -10 * u) * Math.Sin((x - s) * 2 * Math.PI / p));
        }

        private static float Bounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
