/*
 * The tween base, the factory that runs every tween from one runner object it makes for itself,
 * and the easing curves. A tween under a key replaces the one running under that key; a null key
 * never replaces anything. Each frame a tween advances by Time.deltaTime, reports its value, and
 * calls its completion once after the last report.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.Tween
{
    /// <summary>
    /// The only thing progress and completion callbacks can read: the value reached so far.
    /// </summary>
    public interface ITween<T>
    {
        T CurrentValue { get; }
    }

    public enum TweenStopBehavior
    {
        DoNotModify
    }

    /// <summary>
    /// Lets the factory's single list hold tweens of every value type and step them without knowing
    /// T.
    /// </summary>
    internal interface ITweenStep
    {
        object Key { get; }
        bool Step(float deltaTime);
        void Complete();
    }

    /// <summary>
    /// Holds one run's settings; Add fills them through Setup, and the runner then advances the
    /// tween through ITweenStep.
    /// </summary>
    public class Tween<T> : ITween<T>, ITweenStep
    {
        /// <summary>
        /// Supplied by the constructor; given the tween, start, end and the eased fraction, it
        /// returns the value to report.
        /// </summary>
        private readonly Func<ITween<T>, T, T, float, T> lerpFunc;
        private object key;
        private T start, end;
        /// <summary>
        /// time counts the seconds run so far and never goes past duration, because Step clamps it.
        /// </summary>
        private float duration, time;
        private Func<float, float> scaleFunc;
        private Action<ITween<T>> progress, completion;

        public T CurrentValue { get; private set; }

        public Tween(Func<ITween<T>, T, T, float, T> lerpFunc)
        {
            this.lerpFunc = lerpFunc;
        }

        /// <summary>
        /// Called only by Add, before the tween joins the list; CurrentValue starts at start, so a
        /// read before the first frame sees the start value.
        /// </summary>
        internal void Setup(object key, T start, T end, float duration, Func<float, float> scaleFunc, Action<ITween<T>> progress, Action<ITween<T>> completion)
        {
            this.key = key;
            this.start = start;
            this.end = end;
            this.duration = duration;
            this.scaleFunc = scaleFunc;
            this.progress = progress;
            this.completion = completion;
            CurrentValue = start;
        }

        object ITweenStep.Key { get { return key; } }

        /// <summary>
        /// Returns true once the end is reached; the last report is exactly scaleFunc(1).
        /// </summary>
        bool ITweenStep.Step(float deltaTime)
        {
            // With duration 0.5 and frames of 0.2, time goes 0.2, 0.4, then 0.5 after clamping,
            // the fractions are 0.4, 0.8 and 1, and the third step returns true.
            time = Mathf.Min(time + deltaTime, duration);
            // With a zero or negative duration the fraction is 1 at once, so the first step
            // reports the end value and finishes.
            CurrentValue = lerpFunc(this, start, end, scaleFunc(duration > 0 ? time / duration : 1f));
            // Progress runs on every step, including the last one, before Complete.
            if (progress != null) progress(this);
            return time >= duration;
        }

        void ITweenStep.Complete()
        {
            if (completion != null) completion(this);
        }
    }

    public static class TweenFactory
    {
        /// <summary>
        /// Shared by every tween of every type; the runner is the only code that steps them.
        /// </summary>
        private static readonly List<ITweenStep> tweens = new List<ITweenStep>();
        private static Runner runner;

        private class Runner : MonoBehaviour
        {
            void Update()
            {
                // Walks a snapshot, so a tween added by a callback during this frame is first
                // stepped on the next frame.
                foreach (var tween in tweens.ToArray())
                {
                    // A callback earlier in this frame may have stopped it.
                    if (tweens.Contains(tween) && tween.Step(Time.deltaTime))
                    {
                        tweens.Remove(tween);
                        tween.Complete();
                    }
                }
            }
        }

        private static TTween Add<TTween, T>(TTween tween, object key, T start, T end, float duration, Func<float, float> scaleFunc, Action<ITween<T>> progress, Action<ITween<T>> completion) where TTween : Tween<T>
        {
            // Unity's == also treats a destroyed runner as null, which is how a runner that is
            // gone gets noticed and replaced.
            if (runner == null)
            {
                // Tweens left from a runner that is gone have no one to run them.
                tweens.Clear();
                var gameObject = new GameObject("Tween Runner");
                runner = gameObject.AddComponent<Runner>();
                // Kept across scene loads, so running tweens carry on after a new scene opens.
                UnityEngine.Object.DontDestroyOnLoad(gameObject);
            }
            // The replaced tween is dropped without its completion being called.
            if (key != null)
                RemoveTweenKey(key, TweenStopBehavior.DoNotModify);
            tween.Setup(key, start, end, duration, scaleFunc, progress, completion);
            tweens.Add(tween);
            return tween;
        }

        public static void RemoveTweenKey(object key, TweenStopBehavior stopBehavior)
        {
            // Keys match by reference rather than by Equals, so a boxed int key never matches a
            // separate boxing of the same number; matched tweens get no completion call.
            tweens.RemoveAll(t => t.Key == key);
        }

        /// <summary>
        /// Each overload only picks the tween class for its value type; completion is optional and
        /// may be left null.
        /// </summary>
        public static FloatTween Tween(object key, float start, float end, float duration, Func<float, float> scaleFunc, Action<ITween<float>> progress, Action<ITween<float>> completion = null)
        {
            return Add(new FloatTween(), key, start, end, duration, scaleFunc, progress, completion);
        }

        public static Vector2Tween Tween(object key, Vector2 start, Vector2 end, float duration, Func<float, float> scaleFunc, Action<ITween<Vector2>> progress, Action<ITween<Vector2>> completion = null)
        {
            return Add(new Vector2Tween(), key, start, end, duration, scaleFunc, progress, completion);
        }

        public static Vector3Tween Tween(object key, Vector3 start, Vector3 end, float duration, Func<float, float> scaleFunc, Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion = null)
        {
            return Add(new Vector3Tween(), key, start, end, duration, scaleFunc, progress, completion);
        }

        public static Vector4Tween Tween(object key, Vector4 start, Vector4 end, float duration, Func<float, float> scaleFunc, Action<ITween<Vector4>> progress, Action<ITween<Vector4>> completion = null)
        {
            return Add(new Vector4Tween(), key, start, end, duration, scaleFunc, progress, completion);
        }

        public static ColorTween Tween(object key, Color start, Color end, float duration, Func<float, float> scaleFunc, Action<ITween<Color>> progress, Action<ITween<Color>> completion = null)
        {
            return Add(new ColorTween(), key, start, end, duration, scaleFunc, progress, completion);
        }

        public static QuaternionTween Tween(object key, Quaternion start, Quaternion end, float duration, Func<float, float> scaleFunc, Action<ITween<Quaternion>> progress, Action<ITween<Quaternion>> completion = null)
        {
            return Add(new QuaternionTween(), key, start, end, duration, scaleFunc, progress, completion);
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// A float tween keyed by the component itself.
        /// </summary>
        public static FloatTween Tween(this Component obj, float start, float end, float duration, Func<float, float> scaleFunc, Action<ITween<float>> progress, Action<ITween<float>> completion = null)
        {
            return TweenFactory.Tween(obj, start, end, duration, scaleFunc, progress, completion);
        }
    }

    public static class TweenScaleFunctions
    {
        public static float QuadraticEaseInOut(float t)
        {
            // For example, t = 0.25 gives 0.125, t = 0.5 gives 0.5 and t = 0.75 gives 0.875; the
            // curve maps 0 to 0 and 1 to 1.
            return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
        }

        public static float CubicEaseOut(float t)
        {
            // For example, t = 0.5 gives 0.875, so most of the movement happens early.
            return 1f - (1f - t) * (1f - t) * (1f - t);
        }

        public static float QuarticEaseOut(float t)
        {
            // For example, t = 0.5 gives 0.9375, which eases out more sharply than the cubic
            // curve.
            return 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
        }
    }
}
