// FlexiTween's nested types (Tweenable, Tweener, Runner, LoopType, ...) are named without "FlexiTween." by the
// component files, and the older Ixvalin.Tween library names EasingCurve without an IxbeNix using.
global using static IxbeNix.Tween.FlexiTween;
global using EasingCurve = IxbeNix.Tween.EasingCurve;
