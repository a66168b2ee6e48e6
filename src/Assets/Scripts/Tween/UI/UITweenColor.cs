/*
 * Tweens the colour of a UI Graphic in four ways: between fixed colours, by adding an offset to
 * the current colour, along a list of colours, and from the current colour to a fixed one.
 * OnUpdateTween turns the progress percent into a colour with unclamped lerps. The Add and To
 * variants capture their start colour in OnBeginTween, so each run begins from the colour as it is
 * then.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.Tween.UI
{
    [Obsolete]
    public class UITweenColor : TweenBase
    {
        [SerializeField]
        protected Graphic target;
        [SerializeField]
        protected Color from;
        [SerializeField]
        protected Color to;

        protected override bool IsValid => base.IsValid && target;

        protected override void Reset()
        {
            target = GetComponent<Graphic>();
            if (target)
            {
                // Both endpoints start as the current colour, so the tween changes nothing until
                // it is edited.
                from = target.color;
                to = target.color;
            }
        }

        protected override void OnUpdateTween(float percent)
        {
            target.color = Color.LerpUnclamped(from, to, percent);
        }
    }

    [Obsolete]
    public class UITweenColorAdd : TweenBase
    {
        [SerializeField]
        protected Graphic target;
        [SerializeField]
        protected Color add;

        protected Color to;
        protected Color from;

        protected override bool IsValid => base.IsValid && target;

        protected override void Reset()
        {
            target = GetComponent<Graphic>();
        }

        protected override void OnBeginTween()
        {
            from = target.color;
            // Colour addition works per channel, alpha included; for example, (0.5,0.5,0.5,1) plus
            // (0.2,0,0,0) gives (0.7,0.5,0.5,1), and each run adds again on top of the current
            // colour.
            to = from + add;
        }

        protected override void OnUpdateTween(float percent)
        {
            target.color = Color.LerpUnclamped(from, to, percent);
        }
    }

    [Obsolete]
    public class UITweenColorPath : TweenBase
    {
        [SerializeField]
        protected Graphic target;
        [SerializeField]
        protected Color[] path;

        /// <summary>
        /// The segment currently being lerped; it is kept between frames so each update walks on
        /// from the last segment instead of searching again.
        /// </summary>
        protected int index;

        /// <summary>
        /// At least two colours are needed to form one segment; the one-entry path set by Reset
        /// fails this check until a second colour is added.
        /// </summary>
        protected override bool IsValid => base.IsValid && target && path.Length > 1;

        protected override void Reset()
        {
            target = GetComponent<Graphic>();
            if (target)
                path = new Color[1] { target.color };
        }

        protected override void OnUpdateTween(float percent)
        {
            // A path of n colours splits the progress into n-1 equal segments; if state is neither
            // Forward nor Backward, the colour is left unchanged.
            if (state == State.Forward)
            {
                if (percent <= 0)
                    index = 0;
                // index only rises here and is reset to 0 only at percent 0 or below. Example with
                // 3 colours at percent 0.75: since 0.75 > 1/2, index becomes 1 and stops because
                // index < n-2 no longer holds. The local t is 0.75*2-1 = 0.5, halfway from path[1]
                // to path[2].
                while (percent > (index + 1f) / (path.Length - 1) && index < path.Length - 2)
                    index++;
                target.color = Color.LerpUnclamped(path[index], path[index + 1], percent * (path.Length - 1) - index);
            }
            else if (state == State.Backward)
            {
                if (percent >= 1)
                    index = path.Length - 1;
                // This mirrors the forward case: index only falls and is reset to n-1 at percent 1
                // or above, and the lerp runs from path[index] toward path[index-1]. With 3
                // colours at percent 0.25, index drops to 1 and t = 1-0.5 = 0.5, halfway from
                // path[1] to path[0].
                while (percent < (index - 1f) / (path.Length - 1) && index > 1)
                    index--;
                target.color = Color.LerpUnclamped(path[index], path[index - 1], index - percent * (path.Length - 1));
            }
        }
    }

    [Obsolete]
    public class UITweenColorTo : TweenBase
    {
        [SerializeField]
        protected Graphic target;
        [SerializeField]
        protected Color to;

        protected Color from;

        protected override bool IsValid => base.IsValid && target;

        protected override void Reset()
        {
            target = GetComponent<Graphic>();
            if (target)
                to = target.color;
        }

        protected override void OnBeginTween()
        {
            // The start colour is read on every run, so each tween begins from the current colour.
            from = target.color;
        }

        protected override void OnUpdateTween(float percent)
        {
            target.color = Color.LerpUnclamped(from, to, percent);
        }
    }
}
