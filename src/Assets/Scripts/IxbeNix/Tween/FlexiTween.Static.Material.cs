/*
 * Extension methods that animate named shader properties on a Material. Each returns a configured
 * but unstarted tweener whose update callback writes the interpolated value through the matching
 * Material setter. Each property kind comes in four shapes. The explicit form takes both
 * endpoints. The To and From forms read the current property value once, when the method is called
 * rather than when the tween starts. The Path form hands array segments to a PathTweener.
 * Interpolation is unclamped, so eased fractions outside 0..1 overshoot the endpoints. Texture
 * sequences swap whole textures instead of blending.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace IxbeNix.Tween
{
    // tween materials
    public static partial class FlexiTween
    {
        [NotNull]
        public static EaseTweener TweenColor([NotNull] this Material material, [NotNull] string property, Color from,
            Color to)
        {
            // The closure captures the material, the property name and both endpoints. The
            // fraction f, already eased by EaseTweener, goes straight into LerpUnclamped, so an
            // overshooting ease such as f = 1.1 writes a color beyond the target.
            return new EaseTweener().AddUpdate(
                (tweenable, f) => material.SetColor(property, Color.LerpUnclamped(from, to, f)));
        }

        [NotNull]
        public static EaseTweener TweenColorTo([NotNull] this Material material, [NotNull] string property, Color to)
        {
            // The current color is read here, at creation. Any change to the property between now
            // and the start of the tween is overwritten by the first update.
            return TweenColor(material, property, material.GetColor(property), to);
        }

        [NotNull]
        public static EaseTweener TweenColorFrom([NotNull] this Material material, [NotNull] string property,
            Color from)
        {
            return TweenColor(material, property, from, material.GetColor(property));
        }

        [NotNull]
        public static PathTweener TweenColorPath([NotNull] this Material material, [NotNull] string property,
            [NotNull] Color[] path)
        {
            // A path of n colors gives n - 1 segments, and PathTweener passes the two indices of
            // the active segment and the local fraction inside it. With fewer than two colors the
            // count drops below 1 and the PathTweener constructor throws ArgumentException.
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                material.SetColor(property, Color.LerpUnclamped(path[from], path[to], value)));
        }

        [NotNull]
        public static EaseTweener TweenFloat([NotNull] this Material material, [NotNull] string property, float from,
            float to)
        {
            // The float counterpart of TweenColor, with the same unclamped overshoot when the ease
            // goes past 0 or 1.
            return new EaseTweener().AddUpdate(
                (tweenable, f) => material.SetFloat(property, Mathf.LerpUnclamped(from, to, f)));
        }

        [NotNull]
        public static EaseTweener TweenFloatTo([NotNull] this Material material, [NotNull] string property, float to)
        {
            return TweenFloat(material, property, material.GetFloat(property), to);
        }

        [NotNull]
        public static EaseTweener TweenFloatFrom([NotNull] this Material material, [NotNull] string property,
            float from)
        {
            // The target is read at creation, so the tween plays from the given value back to the
            // value the property has now.
            return TweenFloat(material, property, from, material.GetFloat(property));
        }

        [NotNull]
        public static PathTweener TweenFloatPath([NotNull] this Material material, [NotNull] string property,
            [NotNull] float[] path)
        {
            // Worked example with path {0, 10, 20}, which makes two segments. At an overall
            // fraction of 0.75 segment 1 is active with local fraction 0.75 * 2 - 1 = 0.5, so the
            // property is set to 15.
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                material.SetFloat(property, Mathf.LerpUnclamped(path[from], path[to], value)));
        }

        [NotNull]
        public static EaseTweener TweenInt([NotNull] this Material material, [NotNull] string property, int from,
            int to)
        {
            // The lerped float is cast to int, which truncates toward zero. From 0 to 3, f = 0.9
            // gives 2.7 and sets 2, so the value 3 is written only when the fraction reaches
            // exactly 1.
            return new EaseTweener().AddUpdate(
                (tweenable, f) =>
                    material.SetInt(property, (int) Mathf.LerpUnclamped(from, to, f)));
        }

        [NotNull]
        public static EaseTweener TweenIntTo([NotNull] this Material material, [NotNull] string property, int to)
        {
            return TweenInt(material, property, material.GetInt(property), to);
        }

        [NotNull]
        public static EaseTweener TweenIntFrom([NotNull] this Material material, [NotNull] string property, int from)
        {
            return TweenInt(material, property, from, material.GetInt(property));
        }

        [NotNull]
        public static PathTweener TweenIntPath([NotNull] this Material material, [NotNull] string property,
            [NotNull] int[] path)
        {
            // Truncates like TweenInt: with path {0, 5}, a local fraction of 0.5 gives 2.5 and
            // writes 2.
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                material.SetInt(property, (int) Mathf.LerpUnclamped(path[from], path[to], value)));
        }

        [NotNull]
        public static EaseTweener TweenVector([NotNull] this Material material, [NotNull] string property,
            Vector4 from, Vector4 to)
        {
            // Vector4 suits any four-component shader property; each component interpolates
            // independently of the others.
            return new EaseTweener().AddUpdate((tweenable, f) =>
                material.SetVector(property, Vector4.LerpUnclamped(from, to, f)));
        }

        [NotNull]
        public static EaseTweener TweenVectorTo([NotNull] this Material material, [NotNull] string property, Vector4 to)
        {
            return TweenVector(material, property, material.GetVector(property), to);
        }

        [NotNull]
        public static EaseTweener TweenVectorFrom([NotNull] this Material material, [NotNull] string property,
            Vector4 from)
        {
            return TweenVector(material, property, from, material.GetVector(property));
        }

        [NotNull]
        public static PathTweener TweenVectorPath([NotNull] this Material material, [NotNull] string property,
            [NotNull] Vector4[] path)
        {
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                material.SetVector(property, Vector4.LerpUnclamped(path[from], path[to], value)));
        }

        [NotNull]
        public static EaseTweener TweenOffset([NotNull] this Material material, [NotNull] string property,
            Vector2 from, Vector2 to)
        {
            // Writes the placement offset of the texture in the named slot, so property must name
            // a texture property, not a vector property.
            return new EaseTweener().AddUpdate((tweenable, f) =>
                material.SetTextureOffset(property, Vector2.LerpUnclamped(from, to, f)));
        }

        [NotNull]
        public static EaseTweener TweenOffsetTo([NotNull] this Material material, [NotNull] string property, Vector2 to)
        {
            return TweenOffset(material, property, material.GetTextureOffset(property), to);
        }

        [NotNull]
        public static EaseTweener TweenOffsetFrom([NotNull] this Material material, [NotNull] string property,
            Vector2 from)
        {
            return TweenOffset(material, property, from, material.GetTextureOffset(property));
        }

        [NotNull]
        public static PathTweener TweenOffsetPath([NotNull] this Material material, [NotNull] string property,
            [NotNull] Vector2[] path)
        {
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                material.SetTextureOffset(property, Vector2.LerpUnclamped(path[from], path[to], value)));
        }

        [NotNull]
        public static EaseTweener TweenScale([NotNull] this Material material, [NotNull] string property, Vector2 from,
            Vector2 to)
        {
            // Same as TweenOffset but for the texture's tiling scale in the named slot.
            return new EaseTweener().AddUpdate((tweenable, f) =>
                material.SetTextureScale(property, Vector2.LerpUnclamped(from, to, f)));
        }

        [NotNull]
        public static EaseTweener TweenScaleTo([NotNull] this Material material, [NotNull] string property, Vector2 to)
        {
            return TweenScale(material, property, material.GetTextureScale(property), to);
        }

        [NotNull]
        public static EaseTweener TweenScaleFrom([NotNull] this Material material, [NotNull] string property,
            Vector2 from)
        {
            return TweenScale(material, property, from, material.GetTextureScale(property));
        }

        [NotNull]
        public static PathTweener TweenScalePath([NotNull] this Material material, [NotNull] string property,
            [NotNull] Vector2[] path)
        {
            return new PathTweener(path.Length - 1).AddUpdate((tweenable, from, to, value) =>
                material.SetTextureScale(property, Vector2.LerpUnclamped(path[from], path[to], value)));
        }

        [NotNull]
        public static PathTweener TweenTextures([NotNull] this Material material, [NotNull] string property,
            [NotNull] Texture2D[] textures)
        {
            // Unlike the value paths, the segment count equals the number of textures, so each
            // texture holds the material for an equal share of the tween. Mathf.Min picks the
            // lower index of the pair. Going forward that is (index, index + 1) and bouncing back
            // it is (index, index - 1); both give the segment being crossed. With 4 textures a
            // fraction of 0.6 shows textures[2]. The local fraction is ignored, so textures are
            // never blended.
            return new PathTweener(textures.Length).AddUpdate((tweenable, from, to, value) =>
                material.SetTexture(property, textures[Mathf.Min(from, to)]));
        }
    }
}
