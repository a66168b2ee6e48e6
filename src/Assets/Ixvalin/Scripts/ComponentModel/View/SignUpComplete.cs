namespace Ixvalin.ComponentModel.View
{
    using IxbeNix.Tween.EasingCurve;

    public sealed class SignUpComplete : UIView
    {
        protected override AlphaType AlphaTransition
        {
            get { return AlphaType.DirectBeforeShowDirectAfterHide; }
        }
    }
}
