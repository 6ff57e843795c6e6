/*
 * Concrete tweens for float, vectors, Color and Quaternion, each passing a static interpolation
 * function to the Tween<float> style base constructor, which calls it with start, end and a
 * progress value. The functions are held in static readonly fields, so every instance of a type
 * shares one delegate instead of creating one per construction.
 */
using System;
using UnityEngine;

namespace DigitalRuby.Tween
{
    /// <summary>
    /// A float tween
    /// </summary>
    public class FloatTween : Tween<float>
    {
        /// <summary>
        /// Converting the method group once here avoids a new delegate for every FloatTween
        /// created.
        /// </summary>
        private static readonly Func<ITween<float>, float, float, float, float> LerpFunc = LerpFloat;

        /// <summary>
        /// Constructor
        /// </summary>
        public FloatTween() : base(LerpFunc)
        {
        }

        private static float LerpFloat(ITween<float> t, float start, float end, float progress)
        {
            // This formula does not clamp: going from 0 to 10 with progress 1.5 gives 15, whereas
            // the Unity Lerp calls below clamp progress to the range 0 to 1.
            return start + (end - start) * progress;
        }
    }

    /// <summary>
    /// A Vector2 tween
    /// </summary>
    public class Vector2Tween : Tween<Vector2>
    {
        private static readonly Func<ITween<Vector2>, Vector2, Vector2, float, Vector2> LerpFunc = LerpVector2;

        /// <summary>
        /// Constructor
        /// </summary>
        public Vector2Tween() : base(LerpFunc)
        {
        }

        private static Vector2 LerpVector2(ITween<Vector2> t, Vector2 start, Vector2 end, float progress)
        {
            // Vector2.Lerp clamps progress, so easing curves that overshoot stop exactly at the
            // end value.
            return Vector2.Lerp(start, end, progress);
        }
    }

    /// <summary>
    /// A Vector3 tween
    /// </summary>
    public class Vector3Tween : Tween<Vector3>
    {
        private static readonly Func<ITween<Vector3>, Vector3, Vector3, float, Vector3> LerpFunc = LerpVector3;

        /// <summary>
        /// Constructor
        /// </summary>
        public Vector3Tween() : base(LerpFunc)
        {
        }

        private static Vector3 LerpVector3(ITween<Vector3> t, Vector3 start, Vector3 end, float progress)
        {
            return Vector3.Lerp(start, end, progress);
        }
    }

    /// <summary>
    /// A Vector4 tween
    /// </summary>
    public class Vector4Tween : Tween<Vector4>
    {
        private static readonly Func<ITween<Vector4>, Vector4, Vector4, float, Vector4> LerpFunc = LerpVector4;

        /// <summary>
        /// Constructor
        /// </summary>
        public Vector4Tween() : base(LerpFunc)
        {
        }

        private static Vector4 LerpVector4(ITween<Vector4> t, Vector4 start, Vector4 end, float progress)
        {
            return Vector4.Lerp(start, end, progress);
        }
    }

    /// <summary>
    /// A Color tween
    /// </summary>
    public class ColorTween : Tween<Color>
    {
        private static readonly Func<ITween<Color>, Color, Color, float, Color> LerpFunc = LerpColor;

        /// <summary>
        /// Constructor
        /// </summary>
        public ColorTween() : base(LerpFunc)
        {
        }

        private static Color LerpColor(ITween<Color> t, Color start, Color end, float progress)
        {
            // Color.Lerp blends each RGBA channel linearly and also clamps progress.
            return Color.Lerp(start, end, progress);
        }
    }

    /// <summary>
    /// A Quaternion tween
    /// </summary>
    public class QuaternionTween : Tween<Quaternion>
    {
        private static readonly Func<ITween<Quaternion>, Quaternion, Quaternion, float, Quaternion> LerpFunc = LerpQuaternion;

        /// <summary>
        /// Constructor
        /// </summary>
        public QuaternionTween() : base(LerpFunc)
        {
        }

        private static Quaternion LerpQuaternion(ITween<Quaternion> t, Quaternion start, Quaternion end, float progress)
        {
            // Quaternion.Lerp blends component-wise and normalizes the result, which is cheaper
            // than Slerp but does not turn at a constant angular speed.
            return Quaternion.Lerp(start, end, progress);
        }
    }
}
