/*
 * Confirmation view shown after sign-up; it only selects the direct alpha transition before show
 * and after hide.
 */
namespace Ixvalin.ComponentModel.View
{
    using static IxbeNix.Tween.EasingCurve;

    public sealed class SignUpComplete : UIView
    {
        protected override AlphaType AlphaTransition
        {
            get { return AlphaType.DirectBeforeShowDirectAfterHide; }
        }
    }
}
