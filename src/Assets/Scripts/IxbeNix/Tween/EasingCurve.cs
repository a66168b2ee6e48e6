/*
 * Maps a progress fraction through one of the named easing curves and interpolates between two
 * values with the result. GetValue shapes the fraction with Ease and then calls LerpUnclamped, so
 * curves that leave 0..1 (Back and Elastic) carry the value past start or end. Several curves are
 * built from a counterpart by mirroring, 1 - f(1 - t). InOut runs the ease-in curve at double
 * speed for the first half and its mirror for the second half. Custom behaves like Linear here.
 */
using System;
using UnityEngine;

namespace IxbeNix.Tween
{
    // easing equations: the eased value between start and end at fraction t (0..1)
    public static class EasingCurve
    {
        public enum EaseType
        {
            Linear,
            EaseInQuad,
            EaseOutQuad,
            EaseInOutQuad,
            EaseInCubic,
            EaseOutCubic,
            EaseInOutCubic,
            EaseInQuart,
            EaseOutQuart,
            EaseInOutQuart,
            EaseInQuint,
            EaseOutQuint,
            EaseInOutQuint,
            EaseInSine,
            EaseOutSine,
            EaseInOutSine,
            EaseInExpo,
            EaseOutExpo,
            EaseInOutExpo,
            EaseInCirc,
            EaseOutCirc,
            EaseInOutCirc,
            EaseInBack,
            EaseOutBack,
            EaseInOutBack,
            EaseInElastic,
            EaseOutElastic,
            EaseInOutElastic,
            EaseInBounce,
            EaseOutBounce,
            EaseInOutBounce,
            Custom
        }

        public static float GetValue(EaseType type, float start, float end, float t)
        {
            // EaseInQuad from 10 to 20 at t = 0.5 shapes the fraction to 0.25 and returns 12.5.
            return Mathf.LerpUnclamped(start, end, Ease(type, t));
        }

        static float Ease(EaseType type, float t)
        {
            switch (type)
            {
                case EaseType.EaseInQuad: return t * t;
                case EaseType.EaseOutQuad: return 1 - Pow(1 - t, 2);
                case EaseType.EaseInOutQuad: return InOut(EaseType.EaseInQuad, t);
                case EaseType.EaseInCubic: return t * t * t;
                case EaseType.EaseOutCubic: return 1 - Pow(1 - t, 3);
                case EaseType.EaseInOutCubic: return InOut(EaseType.EaseInCubic, t);
                case EaseType.EaseInQuart: return Pow(t, 4);
                case EaseType.EaseOutQuart: return 1 - Pow(1 - t, 4);
                case EaseType.EaseInOutQuart: return InOut(EaseType.EaseInQuart, t);
                case EaseType.EaseInQuint: return Pow(t, 5);
                case EaseType.EaseOutQuint: return 1 - Pow(1 - t, 5);
                case EaseType.EaseInOutQuint: return InOut(EaseType.EaseInQuint, t);
                case EaseType.EaseInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case EaseType.EaseOutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case EaseType.EaseInOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
                // t <= 0 is handled separately because 2^(10(t-1)) is about 0.001 at t = 0, not 0;
                // EaseOutExpo does the same at t = 1.
                case EaseType.EaseInExpo: return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
                case EaseType.EaseOutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case EaseType.EaseInOutExpo: return InOut(EaseType.EaseInExpo, t);
                // Max(0, ...) keeps the square root defined when t lies outside -1..1.
                case EaseType.EaseInCirc: return 1 - Mathf.Sqrt(Mathf.Max(0, 1 - t * t));
                case EaseType.EaseOutCirc: return Mathf.Sqrt(Mathf.Max(0, 1 - (1 - t) * (1 - t)));
                case EaseType.EaseInOutCirc: return InOut(EaseType.EaseInCirc, t);
                // With Back = 1.70158 the curve dips below 0 before rising: t = 0.2 gives 0.04 *
                // (2.70158*0.2 - 1.70158) ≈ -0.046.
                case EaseType.EaseInBack: return t * t * ((Back + 1) * t - Back);
                case EaseType.EaseOutBack: return 1 - Ease(EaseType.EaseInBack, 1 - t);
                case EaseType.EaseInOutBack: return InOut(EaseType.EaseInBack, t);
                case EaseType.EaseInElastic: return 1 - Ease(EaseType.EaseOutElastic, 1 - t);
                case EaseType.EaseOutElastic:
                    // At or beyond 0 and 1 it returns the clamped t. In between it is a sine with
                    // a period of 0.3 around 1, damped by 2^(-10t).
                    return t <= 0 || t >= 1 ? Mathf.Clamp01(t) : Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * 2 * Mathf.PI / 0.3f) + 1;
                case EaseType.EaseInOutElastic: return InOut(EaseType.EaseInElastic, t);
                case EaseType.EaseInBounce: return 1 - Ease(EaseType.EaseOutBounce, 1 - t);
                case EaseType.EaseOutBounce:
                    // Four parabolic arcs split at 1/2.75, 2/2.75 and 2.5/2.75, each later arc
                    // lifted nearer 1. For example, t = 0.5 falls in the second arc: 7.5625 * (0.5
                    // - 0.54545)^2 + 0.75 ≈ 0.7656.
                    if (t < 1 / 2.75f)
                        return 7.5625f * t * t;
                    if (t < 2 / 2.75f)
                        return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                    if (t < 2.5f / 2.75f)
                        return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                    return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
                case EaseType.EaseInOutBounce: return InOut(EaseType.EaseInBounce, t);
                case EaseType.Linear:
                case EaseType.Custom:
                    return t;
                default:
                    // Any value outside the enum throws.
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        const float Back = 1.70158f;

        // first half eases in, second half eases out (mirror of the ease-in)
        static float InOut(EaseType easeIn, float t)
        {
            // EaseInOutQuad at t = 0.25 gives Ease(0.5)/2 = 0.125, and at t = 0.75 gives 1 -
            // Ease(0.5)/2 = 0.875; the two halves meet at 0.5.
            return t < 0.5f ? Ease(easeIn, t * 2) / 2 : 1 - Ease(easeIn, (1 - t) * 2) / 2;
        }

        static float Pow(float f, int p)
        {
            return Mathf.Pow(f, p);
        }
    }
}
