/*
 * Plays a frame sequence on an Image by picking a sprite from the array according to the tween
 * percent. Forward, the sprite shown is the one after the current index; backward, it is the one
 * before it. index is carried between updates and reset at the start of each direction.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 序列动画
    /// </summary>
    [Obsolete]
    public class UITweenSprites : TweenBase
    {
        [SerializeField] protected Image target;
        [SerializeField] protected Sprite[] sprites;
        protected int index;
        protected override bool IsValid { get { return base.IsValid && target && sprites.Length > 1; } }
        protected override void Reset()
        {
            target = GetComponent<Image>();
            if (target)
            {
                sprites = new Sprite[] { target.sprite };
            }
        }
        protected override void OnUpdateTween(float percent)
        {
            switch (state)
            {
                case State.Forward:
                    if (percent <= 0f) { index = 0; }
                    // With 4 sprites, percent 0 shows sprites[1]. Percent 0.5 moves index to 1 and
                    // shows sprites[2]. Percent 1 reaches the cap of 2 and shows sprites[3].
                    while (percent > (index + 1f) / (sprites.Length - 1) && index < sprites.Length - 2) { index++; }
                    target.sprite = sprites[index + 1];
                    break;
                case State.Backward:
                    if (percent >= 1f) { index = sprites.Length - 1; }
                    while (percent < (index - 1f) / (sprites.Length - 1) && index > 1) { index--; }
                    // With 4 sprites, percent 1 shows sprites[2]. Percent 0.5 lowers index to 2
                    // and shows sprites[1]. Percent 0 stops at index 1 and shows sprites[0].
                    target.sprite = sprites[index - 1];
                    break;
            }
        }
    }
}
