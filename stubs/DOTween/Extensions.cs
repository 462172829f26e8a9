// Stand-in for DOTween's extension methods (DG.Tweening, library not available here): settings, control and the shortcuts the game calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>-1 loops forever (restart type).</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshootOrAmplitude = overshoot;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            t.overshootOrAmplitude = amplitude;
            t.period = period;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t.link = gameObject;
            return t;
        }

        /// <summary>Places the tween at the current end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.Add(s.duration, t, null);
        }

        /// <summary>Places the tween where the previous item started.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            return s.Add(s.lastStart, t, null);
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += interval;
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            return s.Add(s.duration, null, callback);
        }
    }

    /// <summary>Control. As in DOTween, a null tween is ignored (IsPlaying answers false).</summary>
    public static class TweenExtensions
    {
        /// <summary>Stops at once; pending callbacks never run unless complete is true.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.DoKill(complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.paused = true;
            return t;
        }

        /// <summary>Resumes a paused tween; a killed one stays dead.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.paused = false;
            return t;
        }

        /// <summary>Plays again from 0; safe from inside the tween's own callback.</summary>
        public static void Restart(this Tween t)
        {
            if (t != null) t.DoRestart();
        }

        /// <summary>False when paused or killed, which includes having finished.</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && !t.killed && !t.paused;
        }
    }

    /// <summary>Shortcuts: the receiver is the tween's target (what DOTween.IsTweening/Kill match).</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, () => t.position, v => t.position = v, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, () => t.localPosition.x, x =>
            {
                Vector3 p = t.localPosition;
                p.x = x;
                t.localPosition = p;
            }, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, () => t.localPosition.y, y =>
            {
                Vector3 p = t.localPosition;
                p.y = y;
                t.localPosition = p;
            }, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, () => t.localScale, v => t.localScale = v, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, DOTween.Lerp);
        }

        /// <summary>
        /// Shakes the scale around its start value: 'vibrato' half-waves of 'punch' that die out
        /// by the end; the backward swings are scaled by 'elasticity'.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return DOTween.Make(t, () => t.localScale, v => t.localScale = v, punch, duration, (start, p, e) =>
            {
                float wave = Mathf.Sin(e * vibrato * Mathf.PI) * (1f - e);
                return start + p * (wave < 0f ? wave * elasticity : wave);
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
        {
            return DOTween.Make(t, () => t.anchoredPosition.y, y =>
            {
                Vector2 p = t.anchoredPosition;
                p.y = y;
                t.anchoredPosition = p;
            }, endValue, duration, DOTween.Lerp);
        }

        /// <summary>Fades an Image or a Text: tweens color.a.</summary>
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return DOTween.Make(g, () => g.color.a, a =>
            {
                Color c = g.color;
                c.a = a;
                g.color = c;
            }, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return DOTween.Make(g, () => g.alpha, a => g.alpha = a, endValue, duration, DOTween.Lerp);
        }

        public static Tweener DOFillAmount(this Image i, float endValue, float duration)
        {
            return DOTween.Make(i, () => i.fillAmount, f => i.fillAmount = f, endValue, duration, DOTween.Lerp);
        }
    }
}
