/*
 * Shows the view model's progress fraction as a whole percentage without the percent sign, and
 * lets pointer raycasts pass through this view.
 */
namespace Ixvalin.ComponentModel.View
{
    using static IxbeNix.Tween.EasingCurve;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(ProgressPieViewModel))]
    public sealed class ProgressPie : UIView<ProgressPieViewModel>
    {
        [SerializeField]
        private Text _text;

        protected override BlockRaycastType BlockRaycasts
        {
            get { return BlockRaycastType.Ignore; }
        }

        [PropertyChangedCallback("Progress")]
        private void OnProgressChanged()
        {
            // For example, 0.42 formats as "42%" with P0; TrimEnd strips only a trailing '%'.
            _text.text = Context.Progress.ToString("P0").TrimEnd('%');
        }
    }
}
