/*
 * Extension methods that build tweeners for UI and rendering values such as alphas, colors, sizes,
 * volumes, fill amounts, scroll positions and sprite or texture sequences. Most wrap an
 * EaseTweener whose update lerps one property, unclamped, between two endpoints. Their From and To
 * forms read the current value when the method is called. Alpha tweens on a material or camera
 * instead capture the current color once, at first enumeration, and replace only its alpha. Frame
 * sequences give each frame one PathTweener segment. RectTransform alpha, screen masks, alignment
 * and shadows hand off to dedicated tweener classes that create and remove their own helper
 * objects.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace IxbeNix.Tween
{
    // tween UI
    public static partial class FlexiTween
    {
        // alpha

        [NotNull]
        public static EaseTweener TweenAlpha([NotNull] this CanvasGroup group, float from, float to)
        {
            // The eased fraction is applied through LerpUnclamped, so an overshooting ease can
            // carry alpha past the endpoints.
            return new EaseTweener().AddUpdate((tweenable, value) => group.alpha = Mathf.LerpUnclamped(from, to, value));
        }

        [NotNull]
        public static EaseTweener TweenAlphaFrom([NotNull] this CanvasGroup group, float from)
        {
            return TweenAlpha(group, from, group.alpha);
        }

        [NotNull]
        public static EaseTweener TweenAlphaTo([NotNull] this CanvasGroup group, float to)
        {
            // The current group alpha is read at call time as the start value.
            return TweenAlpha(group, group.alpha, to);
        }

        [NotNull]
        public static AlphaTweener TweenAlpha([NotNull] this RectTransform rectTransform, float from, float to)
        {
            // Unlike the CanvasGroup overload, this one clamps both endpoints to 0..1. It adds a
            // CanvasGroup when the object has none and removes it when the tween ends, unless the
            // tweener is made persistent.
            return new AlphaTweener(rectTransform).SetFrom(from).SetTo(to);
        }

        [NotNull]
        public static EaseTweener TweenAlpha([NotNull] this Material material, float from, float to)
        {
            // Both colors start as placeholders and are filled by the initialization callback. The
            // material's current RGB is therefore read only when the tween first runs, not at
            // creation.
            var fromColor = Color.clear;
            var toColor = Color.clear;
            var tweener = new EaseTweener();
            tweener.AddBegin(tweenable =>
            {
                // The render-mode switch applies only to the built-in Standard shader exposing
                // _Mode. Any other shader is left unchanged and only a warning is logged; the
                // color still lerps, whether or not the shader shows alpha.
                if (material.shader == Shader.Find("Standard") && material.HasProperty("_Mode"))
                {
                    if (material.GetInt("_Mode") != 2) // 2 = Fade
                    {
                        material.SetInt("_Mode", 2);
                        // These writes set the Standard shader's fade configuration. Blending uses
                        // source alpha over one minus source alpha, depth writes are off, only the
                        // alpha-blend keyword is on, and the render queue moves to 3000, the
                        // Transparent queue.
                        material.SetInt("_SrcBlend", (int) UnityEngine.Rendering.BlendMode.SrcAlpha);
                        material.SetInt("_DstBlend", (int) UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                        material.SetInt("_ZWrite", 0);
                        material.DisableKeyword("_ALPHATEST_ON");
                        material.EnableKeyword("_ALPHABLEND_ON");
                        material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                        material.renderQueue = 3000;
                    }
                }
                else
                {
                    Debug.LogWarning("This material might not support alpha blend");
                }
                // RGB comes from the current main color and only alpha is replaced, so the fade
                // keeps the hue. Because this runs on the Initialized event, a replay after Reset
                // reuses these colors.
                fromColor = material.color;
                fromColor.a = from;
                toColor = material.color;
                toColor.a = to;
            });
            tweener.AddUpdate((tweenable, value) => material.color = Color.LerpUnclamped(fromColor, toColor, value));
            return tweener;
        }

        [Obsolete("Please use TweenColor(Material, string, Color, Color) instead")]
        [NotNull]
        public static EaseTweener TweenAlphaFrom([NotNull] this Material material, float from)
        {
            // Reads the current alpha at call time, while TweenAlpha reads the RGB later, at first
            // enumeration.
            return TweenAlpha(material, from, material.color.a);
        }

        [Obsolete("Please use TweenColor(Material, string, Color) instead")]
        [NotNull]
        public static EaseTweener TweenAlphaTo([NotNull] this Material material, float to)
        {
            return TweenAlpha(material, material.color.a, to);
        }

        [NotNull]
        public static EaseTweener TweenAlpha([NotNull] this Camera camera, float from, float to)
        {
            // Same capture scheme as the material overload, applied to the camera background
            // color.
            var fromColor = Color.clear;
            var toColor = Color.clear;
            var tweener = new EaseTweener();
            tweener.AddBegin(tweenable =>
            {
                // The warning is only a hint; the background alpha is written whatever the clear
                // flags are.
                if (camera.clearFlags != CameraClearFlags.SolidColor)
                    Debug.LogWarning("Set camera alpha with current clear flags might not work");
                fromColor = camera.backgroundColor;
                fromColor.a = from;
                toColor = camera.backgroundColor;
                toColor.a = to;
            });
            tweener.AddUpdate((tweenable, value) => camera.backgroundColor = Color.LerpUnclamped(fromColor, toColor, value));
            return tweener;
        }

        [NotNull]
        public static EaseTweener TweenAlphaFrom([NotNull] this Camera camera, float from)
        {
            // The current background alpha is read at call time as the end value.
            return TweenAlpha(camera, from, camera.backgroundColor.a);
        }

        [NotNull]
        public static EaseTweener TweenAlphaTo([NotNull] this Camera camera, float to)
        {
            return TweenAlpha(camera, camera.backgroundColor.a, to);
        }

        // color
        
        [NotNull]
        public static EaseTweener TweenColor([NotNull] this Graphic graphic, Color from, Color to)
        {
            // Writes Graphic.color directly; any vertex color or material tint on the graphic is
            // left as it is.
            return new EaseTweener().AddUpdate((tweenable, value) => graphic.color = Color.LerpUnclamped(from, to, value));
        }

        [NotNull]
        public static EaseTweener TweenColorFrom([NotNull] this Graphic graphic, Color from)
        {
            return TweenColor(graphic, from, graphic.color);
        }

        [NotNull]
        public static EaseTweener TweenColorTo([NotNull] this Graphic graphic, Color to)
        {
            return TweenColor(graphic, graphic.color, to);
        }

        [NotNull]
        public static PathTweener TweenColorPath([NotNull] this Graphic graphic, [NotNull] Color[] path)
        {
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                graphic.color = Color.LerpUnclamped(path[from], path[to], value));
        }

        [NotNull]
        public static EaseTweener TweenColor([NotNull] this Light light, Color from, Color to)
        {
            // Light color is lerped per channel, including alpha.
            return new EaseTweener().AddUpdate((tweenable, value) => light.color = Color.LerpUnclamped(from, to, value));
        }

        [NotNull]
        public static EaseTweener TweenColorFrom([NotNull] this Light light, Color from)
        {
            return TweenColor(light, from, light.color);
        }

        [NotNull]
        public static EaseTweener TweenColorTo([NotNull] this Light light, Color to)
        {
            return TweenColor(light, light.color, to);
        }

        [NotNull]
        public static PathTweener TweenColorPath([NotNull] this Light light, [NotNull] Color[] path)
        {
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                light.color = Color.LerpUnclamped(path[from], path[to], value));
        }

        [NotNull]
        public static EaseTweener TweenColor([NotNull] this Camera camera, Color from, Color to)
        {
            var tweener = new EaseTweener();
            // Only the warning runs in the initialization callback. Unlike the camera alpha tween,
            // both endpoints are fixed arguments.
            tweener.AddBegin(tweenable =>
            {
                if (camera.clearFlags != CameraClearFlags.SolidColor)
                    Debug.LogWarning("Set camera color with current clear flags might not work");
            });
            tweener.AddUpdate((tweenable, value) => camera.backgroundColor = Color.LerpUnclamped(from, to, value));
            return tweener;
        }

        [NotNull]
        public static EaseTweener TweenColorFrom([NotNull] this Camera camera, Color from)
        {
            // The current background color is read at call time as the end value.
            return TweenColor(camera, from, camera.backgroundColor);
        }

        [NotNull]
        public static EaseTweener TweenColorTo([NotNull] this Camera camera, Color to)
        {
            return TweenColor(camera, camera.backgroundColor, to);
        }

        [NotNull]
        public static PathTweener TweenColorPath([NotNull] this Camera camera, [NotNull] Color[] path)
        {
            // Each segment lerps between neighbouring colors; fewer than two colors throw in the
            // PathTweener constructor.
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                camera.backgroundColor = Color.LerpUnclamped(path[from], path[to], value));
        }

        [Obsolete("Please use TweenColor(Material, string, Color, Color) instead")]
        [NotNull]
        public static EaseTweener TweenColor([NotNull] this Material material, Color from, Color to)
        {
            // Writes the material's main color property.
            return new EaseTweener().AddUpdate((tweenable, value) => material.color = Color.LerpUnclamped(from, to, value));
        }

        [Obsolete("Please use TweenColorFrom(Material, string, Color) instead")]
        [NotNull]
        public static EaseTweener TweenColorFrom([NotNull] this Material material, Color from)
        {
            // Reads the main color at call time as the end value.
            return TweenColor(material, from, material.color);
        }

        [Obsolete("Please use TweenColorTo(Material, string, Color) instead")]
        [NotNull]
        public static EaseTweener TweenColorTo([NotNull] this Material material, Color to)
        {
            return TweenColor(material, material.color, to);
        }

        [Obsolete("Please use TweenColorPath(Material, string, Color[]) instead")]
        [NotNull]
        public static PathTweener TweenColorPath([NotNull] this Material material, [NotNull] Color[] path)
        {
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                material.color = Color.LerpUnclamped(path[from], path[to], value));
        }

        // mask

        [NotNull]
        public static MaskTweener TweenMask([CanBeNull] this Camera camera, Color from, Color to)
        {
            // camera may be null, in which case the MaskTweener builds a screen-space overlay
            // canvas instead of a camera canvas.
            return new MaskTweener().SetFrom(from).SetTo(to).SetCamera(camera);
        }


        [NotNull]
        public static MaskTweener TweenMask(Color from, Color to)
        {
            // Non-extension form for an overlay mask that needs no camera.
            return new MaskTweener().SetFrom(from).SetTo(to);
        }

        #region alignment

        [NotNull]
        public static HorizontalTweener TweenAlignment([NotNull] this RectTransform rectTransform,
            HorizontalAlignment from, HorizontalAlignment to)
        {
            // Each endpoint is resolved to a world x coordinate once, when the tween is first
            // enumerated, from this rect's and its parent's world corners.
            return new HorizontalTweener(rectTransform).SetFrom(from).SetTo(to);
        }

        [NotNull]
        public static HorizontalTweener TweenAlignmentFrom([NotNull] this RectTransform rectTransform,
            HorizontalAlignment from)
        {
            // To stays at its default None, which resolves to the rect's current x. The tween
            // therefore moves from the given alignment back to where the rect already is.
            return new HorizontalTweener(rectTransform).SetFrom(from);
        }

        [NotNull]
        public static HorizontalTweener TweenAlignmentTo([NotNull] this RectTransform rectTransform,
            HorizontalAlignment to)
        {
            // From stays None, so the tween starts at the rect's current x.
            return new HorizontalTweener(rectTransform).SetTo(to);
        }

        [NotNull]
        public static VerticalTweener TweenAlignment([NotNull] this RectTransform rectTransform, VerticalAlignment from,
            VerticalAlignment to)
        {
            return new VerticalTweener(rectTransform).SetFrom(from).SetTo(to);
        }

        [NotNull]
        public static VerticalTweener TweenAlignmentFrom([NotNull] this RectTransform rectTransform,
            VerticalAlignment from)
        {
            // Vertical counterparts follow the same scheme: the side left unset stays None and
            // means the current y.
            return new VerticalTweener(rectTransform).SetFrom(from);
        }

        [NotNull]
        public static VerticalTweener TweenAlignmentTo([NotNull] this RectTransform rectTransform,
            VerticalAlignment to)
        {
            return new VerticalTweener(rectTransform).SetTo(to);
        }

        #endregion

        // size

        [NotNull]
        public static EaseTweener TweenSize([NotNull] this RectTransform rectTransform, Vector2 from, Vector2 to)
        {
            // sizeDelta is the size relative to the anchors. On stretched anchors it is a
            // difference from the anchored area, not an absolute size.
            return new EaseTweener().AddUpdate((tweenable, value) => rectTransform.sizeDelta = Vector2.LerpUnclamped(from, to, value));
        }

        [NotNull]
        public static EaseTweener TweenSizeFrom([NotNull] this RectTransform rectTransform, Vector2 from)
        {
            return TweenSize(rectTransform, from, rectTransform.sizeDelta);
        }

        [NotNull]
        public static EaseTweener TweenSizeTo([NotNull] this RectTransform rectTransform, Vector2 to)
        {
            return TweenSize(rectTransform, rectTransform.sizeDelta, to);
        }

        [NotNull]
        public static EaseTweener TweenAnchoredSize([NotNull] this RectTransform rectTransform, Vector2 from, Vector2 to)
        {
            return new EaseTweener().AddUpdate((tweenable, value) =>
            {
                // The size here is absolute. SetSizeWithCurrentAnchors turns each axis into the
                // sizeDelta that yields this width or height under the current anchors, so
                // stretched rects work too.
                var size = Vector2.LerpUnclamped(from, to, value);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            });
        }

        [NotNull]
        public static EaseTweener TweenAnchoredSizeFrom([NotNull] this RectTransform rectTransform, Vector2 from)
        {
            // rect.size, the actual size the rect has now, is read at call time as the end value.
            return TweenAnchoredSize(rectTransform, from, rectTransform.rect.size);
        }

        [NotNull]
        public static EaseTweener TweenAnchoredSizeTo([NotNull] this RectTransform rectTransform, Vector2 to)
        {
            return TweenAnchoredSize(rectTransform, rectTransform.rect.size, to);
        }
        
        // volume

        [NotNull]
        public static EaseTweener TweenVolume([NotNull] this AudioSource audioSource, float from, float to)
        {
            return new EaseTweener().AddUpdate((tweenable, value) =>
                audioSource.volume = Mathf.LerpUnclamped(from, to, value));
        }

        [NotNull]
        public static EaseTweener TweenVolumeFrom([NotNull] this AudioSource audioSource, float from)
        {
            // The current volume is read at call time as the end value.
            return TweenVolume(audioSource, from, audioSource.volume);
        }

        [NotNull]
        public static EaseTweener TweenVolumeTo([NotNull] this AudioSource audioSource, float to)
        {
            return TweenVolume(audioSource, audioSource.volume, to);
        }

        // image

        [NotNull]
        public static EaseTweener TweenFill([NotNull] this Image image, float from, float to)
        {
            // fillAmount receives the unclamped lerp; how the Image treats values outside 0..1 is
            // up to the Image.
            return new EaseTweener().AddUpdate((tweenable, value) => image.fillAmount = Mathf.LerpUnclamped(from, to, value));
        }

        [NotNull]
        public static EaseTweener TweenFillFrom([NotNull] this Image image, float from)
        {
            return TweenFill(image, from, image.fillAmount);
        }

        [NotNull]
        public static EaseTweener TweenFillTo([NotNull] this Image image, float to)
        {
            return TweenFill(image, image.fillAmount, to);
        }

        [NotNull]
        public static EaseTweener TweenProgress([NotNull] this Slider slider, float from, float to)
        {
            // Sets slider.value through the property, so the slider's own value handling applies
            // on every frame.
            return new EaseTweener().AddUpdate((tweenable, value) => slider.value = Mathf.LerpUnclamped(from, to, value));
        }

        [NotNull]
        public static EaseTweener TweenProgressFrom([NotNull] this Slider slider, float from)
        {
            return TweenProgress(slider, from, slider.value);
        }

        [NotNull]
        public static EaseTweener TweenProgressTo([NotNull] this Slider slider, float to)
        {
            return TweenProgress(slider, slider.value, to);
        }

        [NotNull]
        public static EaseTweener TweenProgress([NotNull] this Scrollbar scrollbar, float from, float to)
        {
            return new EaseTweener().AddUpdate((tweenable, value) => scrollbar.value = Mathf.LerpUnclamped(from, to, value));
        }

        [NotNull]
        public static EaseTweener TweenProgressFrom([NotNull] this Scrollbar scrollbar, float from)
        {
            // The scrollbar's current value is read at call time as the end value.
            return TweenProgress(scrollbar, from, scrollbar.value);
        }

        [NotNull]
        public static EaseTweener TweenProgressTo([NotNull] this Scrollbar scrollbar, float to)
        {
            return TweenProgress(scrollbar, scrollbar.value, to);
        }

        [NotNull]
        public static EaseTweener TweenProgress([NotNull] this ScrollRect scrollRect, float from, float to, RectTransform.Axis axis)
        {
            return new EaseTweener().AddUpdate((tweenable, value) =>
            {
                // Axis picks which normalized scroll position is written; the other axis is left
                // alone.
                if (axis == RectTransform.Axis.Horizontal)
                    scrollRect.horizontalNormalizedPosition = Mathf.LerpUnclamped(from, to, value);
                else
                    scrollRect.verticalNormalizedPosition = Mathf.LerpUnclamped(from, to, value);
            });
        }

        [NotNull]
        public static EaseTweener TweenProgressFrom([NotNull] this ScrollRect scrollRect, float from, RectTransform.Axis axis)
        {
            // The current normalized position on the chosen axis is read at call time.
            return TweenProgress(scrollRect, from, axis == RectTransform.Axis.Horizontal ? scrollRect.horizontalNormalizedPosition : scrollRect.verticalNormalizedPosition, axis);
        }

        [NotNull]
        public static EaseTweener TweenProgressTo([NotNull] this ScrollRect scrollRect, float to, RectTransform.Axis axis)
        {
            // The current normalized position on the chosen axis is read at call time as the start
            // value.
            return TweenProgress(scrollRect, axis == RectTransform.Axis.Horizontal ? scrollRect.horizontalNormalizedPosition : scrollRect.verticalNormalizedPosition, to, axis);
        }

        [NotNull]
        public static PathTweener TweenSprites([NotNull] this SpriteRenderer renderer, [NotNull] Sprite[] sprites)
        {
            // Each sprite owns an equal share of the tween. With 5 sprites and a fraction of 0.5
            // segment 2 is active and sprites[2] is shown. During a bounce back, Min of the index
            // pair again gives the segment being crossed.
            return new PathTweener(sprites.Length).AddUpdate((tweenable, from, to, value) =>
                renderer.sprite = sprites[Mathf.Min(from, to)]);
        }

        [NotNull]
        public static PathTweener TweenSprites([NotNull] this Image image, [NotNull] Sprite[] sprites)
        {
            // Same frame stepping as the SpriteRenderer overload, written to the Image.
            return new PathTweener(sprites.Length).AddUpdate((tweenable, from, to, value) =>
                image.sprite = sprites[Mathf.Min(from, to)]);
        }

        [NotNull]
        public static PathTweener TweenTextures([NotNull] this RawImage rawImage, [NotNull] Texture[] textures)
        {
            // Textures are swapped whole, one per equal share of the tween, with no blending.
            return new PathTweener(textures.Length).AddUpdate((tweenable, from, to, value) =>
                rawImage.texture = textures[Mathf.Min(from, to)]);
        }

        [Obsolete("Please use TweenTextures(Material, string, Texture2D[]) instead")]
        [NotNull]
        public static PathTweener TweenTextures([NotNull] this Material material, [NotNull] Texture2D[] textures)
        {
            // Swaps the material's main texture with the same one-texture-per-segment stepping.
            return new PathTweener(textures.Length).AddUpdate((tweenable, from, to, value) =>
                material.mainTexture = textures[Mathf.Min(from, to)]);
        }

        [NotNull]
        public static ShadowTweener TweenShadow([NotNull] this RectTransform rectTransform)
        {
            // The shadow tweener builds its mask, image and texture on first enumeration and
            // removes them when it ends.
            return new ShadowTweener(rectTransform);
        }
    }
}
