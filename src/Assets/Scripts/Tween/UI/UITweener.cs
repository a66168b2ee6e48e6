using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI解决方案 中用到的动画效果集合 
/// </summary>
namespace Ixvalin.Tween.UI
{
    /// <summary>
    /// UI Animation Tween
    /// </summary>
    [Obsolete]
    public static class UITweener
    {
        #region UIEdge

        /// <summary>
        /// Tween (via EdgeAlignment) the RectTransform to the specified location over a duration.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenEdge(this RectTransform rectTransform, RectTransform dock, EdgeAlignment from, EdgeAlignment to, float inset, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // Both ends are world positions resolved now, at call time, not when the coroutine
            // starts.
            return Tweener.TweenPosition(rectTransform, EdgeToPosition(rectTransform, dock, from, inset), EdgeToPosition(rectTransform, dock, to, inset), duration, easeType, delay);
        }

        /// <summary>
        /// Tween (via EdgeAlignment) the RectTransform to the specified location over a duration.当前界面使用的是全屏 所有dock就放在了父级
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenEdge(this RectTransform rectTransform, RectTransform dock, EdgeAlignment from, EdgeAlignment to, float inset, float duration, EasingCurve.EaseType easeType)
        {
            // The overloads without delay pass 0.
            return TweenEdge(rectTransform, dock, from, to, inset, duration, easeType, 0);
        }

        /// <summary>
        /// Tween (via EdgeAlignment) the RectTransform to the specified location over a duration.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenEdge(this RectTransform rectTransform, EdgeAlignment from, EdgeAlignment to, float inset, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // Without a dock, the parent's RectTransform serves as the dock.
            return Tweener.TweenPosition(rectTransform, EdgeToPosition(rectTransform, from, inset), EdgeToPosition(rectTransform, to, inset), duration, easeType, delay);
        }

        /// <summary>
        /// Tween (via EdgeAlignment) the RectTransform to the specified location over a duration.当前界面使用的是全屏 所有dock就放在了父级
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenEdge(this RectTransform rectTransform, EdgeAlignment from, EdgeAlignment to, float inset, float duration, EasingCurve.EaseType easeType)
        {
            return TweenEdge(rectTransform, from, to, inset, duration, easeType, 0);
        }

        /// <summary>
        /// Tween (via EdgeAlignment) the RectTransform to the specified location over a duration.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenEdgeTo(this RectTransform rectTransform, RectTransform dock, EdgeAlignment to, float inset, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // Starts from the world position read at call time, so a move made before the
            // coroutine runs is ignored.
            return Tweener.TweenPosition(rectTransform, rectTransform.position, EdgeToPosition(rectTransform, dock, to, inset), duration, easeType, delay);
        }

        /// <summary>
        /// Tween (via EdgeAlignment) the RectTransform to the specified location over a duration.当前界面使用的是全屏 所有dock就放在了父级
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenEdgeTo(this RectTransform rectTransform, RectTransform dock, EdgeAlignment to, float inset, float duration, EasingCurve.EaseType easeType)
        {
            return TweenEdgeTo(rectTransform, dock, to, inset, duration, easeType, 0);
        }

        /// <summary>
        /// Tween (via EdgeAlignment) the RectTransform to the specified location over a duration.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenEdgeTo(this RectTransform rectTransform, EdgeAlignment to, float inset, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // Same as above, with the parent as dock.
            return Tweener.TweenPosition(rectTransform, rectTransform.position, EdgeToPosition(rectTransform, to, inset), duration, easeType, delay);
        }

        /// <summary>
        /// Tween (via EdgeAlignment) the RectTransform to the specified location over a duration.当前界面使用的是全屏 所有dock就放在了父级
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenEdgeTo(this RectTransform rectTransform, EdgeAlignment to, float inset, float duration, EasingCurve.EaseType easeType)
        {
            return TweenEdgeTo(rectTransform, to, inset, duration, easeType, 0);
        }



        [Obsolete]
        internal static Vector3 EdgeToPosition(this RectTransform target, EdgeAlignment edgeAlignment, float inset)
        {
            // The parent must carry a RectTransform, which becomes the dock.
            return EdgeToPosition(target, target.parent.GetComponent<RectTransform>(), edgeAlignment, inset);
        }

        [Obsolete]
        internal static Vector3 EdgeToPosition(this RectTransform target, RectTransform dock, EdgeAlignment edgeAlignment, float inset = 0)
        {
            // Each edge is transformed with the other axis at 0, so this rect matches the dock's
            // world bounds only while the dock is not rotated.
            Rect dockRect = Rect.MinMaxRect(dock.TransformPoint(dock.rect.xMin, 0, 0).x, dock.TransformPoint(0, dock.rect.yMin, 0).y, dock.TransformPoint(dock.rect.xMax, 0, 0).x, dock.TransformPoint(0, dock.rect.yMax, 0).y);
            // Half the target's size in world units, including scale. A 200x100 rect at scale 0.5
            // gives (50, 25). The offsets below assume the pivot sits at the rect centre.
            Vector3 targetHalfSize = target.TransformVector(target.rect.width / 2, target.rect.height / 2, 0);

            // Only the axis the alignment names is changed; the other axis keeps the target's
            // current world coordinate.
            Vector3 position = target.position;
            switch (edgeAlignment)
            {
                case EdgeAlignment.CenterOnCenter:
                    // Keeps the target where it is; the dock is not consulted.
                    break;
                case EdgeAlignment.CenterOnTop:
                    // Center cases put the pivot on the edge. inset is added in world units, so a
                    // positive value moves up or right.
                    position.y = dockRect.yMax + inset;
                    break;
                case EdgeAlignment.CenterOnBottom:
                    position.y = dockRect.yMin + inset;
                    break;
                case EdgeAlignment.CenterOnLeft:
                    position.x = dockRect.xMin + inset;
                    break;
                case EdgeAlignment.CenterOnRight:
                    position.x = dockRect.xMax + inset;
                    break;
                case EdgeAlignment.TopOnCenter:
                    // The OnCenter cases shift from the current position by half the size instead
                    // of using the dock.
                    position.y -= targetHalfSize.y + inset;
                    break;
                case EdgeAlignment.TopOnTop:
                    // Example: with a dock spanning world y 0..1000, half height 50 and inset 0,
                    // TopOnTop gives 950, TopOnBottom -50, BottomOnTop 1050 and BottomOnBottom 50.
                    position.y = dockRect.yMax - targetHalfSize.y + inset;
                    break;
                case EdgeAlignment.TopOnBottom:
                    position.y = dockRect.yMin - targetHalfSize.y + inset;
                    break;
                case EdgeAlignment.BottomOnCenter:
                    position.y = position.y + targetHalfSize.y + inset;
                    break;
                case EdgeAlignment.BottomOnTop:
                    position.y = dockRect.yMax + targetHalfSize.y + inset;
                    break;
                case EdgeAlignment.BottomOnBottom:
                    position.y = dockRect.yMin + targetHalfSize.y + inset;
                    break;
                case EdgeAlignment.LeftOnCenter:
                    position.x = position.x + targetHalfSize.x + inset;
                    break;
                case EdgeAlignment.LeftOnLeft:
                    position.x = dockRect.xMin + targetHalfSize.x + inset;
                    break;
                case EdgeAlignment.LeftOnRight:
                    position.x = dockRect.xMax + targetHalfSize.x + inset;
                    break;
                case EdgeAlignment.RightOnCenter:
                    position.x -= targetHalfSize.x + inset;
                    break;
                case EdgeAlignment.RightOnLeft:
                    position.x = dockRect.xMin - targetHalfSize.x + inset;
                    break;
                case EdgeAlignment.RightOnRight:
                    position.x = dockRect.xMax - targetHalfSize.x + inset;
                    break;
                default:
                    // Any value outside the listed alignments throws.
                    throw new ArgumentOutOfRangeException();
            }

            return position;
        }

        #endregion

        /// <summary>
        /// Tween the color of a graphic from one color to another.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenColor(this Graphic graphic, Color from, Color to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // This is an iterator, so Tweener.Run is reached only when the enumerator is first
            // advanced. Unity runs a yielded IEnumerator as a nested coroutine.
            yield return Tweener.Run(value =>
            {
                // Unclamped, so an ease that overshoots 1 overshoots the color too.
                graphic.color = Color.LerpUnclamped(from, to, value);
            }, duration, easeType, delay);
        }

        /// <summary>
        /// Tween the color of a graphic from one color to another.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenColor(this Graphic graphic, Color from, Color to, float duration, EasingCurve.EaseType easeType)
        {
            return TweenColor(graphic, from, to, duration, easeType, 0);
        }

        /// <summary>
        /// Tween the color of a graphic from one color to another.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenColorTo(this Graphic graphic, Color to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // The start color is read when this is called, not when the coroutine runs.
            return TweenColor(graphic, graphic.color, to, duration, easeType, delay);
        }

        /// <summary>
        /// Tween the color of a graphic from one color to another .
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenColorTo(this Graphic graphic, Color to, float duration, EasingCurve.EaseType easeType)
        {
            return TweenColorTo(graphic, to, duration, easeType, 0);
        }

        /// <summary>
        /// Tween the alpha of a canvasgroup from one value to another.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenAlpha(this CanvasGroup group, float from, float to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // Unlike TweenColor, this calls Tweener.Run immediately and returns its enumerator.
            return Tweener.Run(value =>
            {
                group.alpha = Mathf.LerpUnclamped(from, to, value);
            }, duration, easeType, delay);
        }

        /// <summary>
        /// Tween the alpha of a canvasgroup from one value to another.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenAlpha(this CanvasGroup group, float from, float to, float duration, EasingCurve.EaseType easeType)
        {
            return TweenAlpha(group, from, to, duration, easeType, 0);
        }

        /// <summary>
        /// Tween the alpha of a canvasgroup from one value to another.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenAlphaTo(this CanvasGroup group, float to, float duration, EasingCurve.EaseType easeType, float delay)
        {
            // The start alpha is read at call time.
            return TweenAlpha(group, group.alpha, to, duration, easeType, delay);
        }

        /// <summary>
        /// Tween the alpha of a canvasgroup from one value to another.
        /// </summary>
        [Obsolete]
        public static IEnumerator TweenAlphaTo(this CanvasGroup group, float to, float duration, EasingCurve.EaseType easeType)
        {
            return TweenAlphaTo(group, to, duration, easeType, 0);
        }
    }
}
