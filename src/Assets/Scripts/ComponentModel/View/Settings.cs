/*
 * Settings panel that shows the cache size, refreshed each time the panel is shown and whenever
 * CacheSize changes. A rightward swipe inside the boundary hides the content.
 */
namespace Ixvalin.ComponentModel.View
{
    using static IxbeNix.Tween.EasingCurve;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(SettingsViewModel))]
    public sealed class Settings : UISwipeView<SettingsViewModel>
    {
        [SerializeField]
        private Text _cacheText;

        [SerializeField]
        private Content _content;

        protected override void OnShow(float duration, EaseType easeType)
        {
            base.OnShow(duration, easeType);
            // Refreshing on every show keeps the label current even if no change notification
            // arrived while the panel was hidden.
            OnCacheSizeChanged();
        }

        [PropertyChangedCallback("CacheSize")]
        private void OnCacheSizeChanged()
        {
            // CacheSize is treated as bytes: 524288 gives 512, shown as "512.00 KB"; 3145728 gives
            // 3072, which is at least 1024 and so is shown as "3.00 MB".
            var size = Context.CacheSize / 1024f;
            _cacheText.text = size < 1024 ? string.Format("{0} KB", size.ToString("F")) : string.Format("{0} MB", (size / 1024).ToString("F"));
        }

        protected override void OnSwipe(bool inBoundary, bool right)
        {
            // A right swipe inside the boundary hides the shared content; every other swipe is
            // ignored.
            if (inBoundary)
            {
                if (right)
                    _content.Hide();
            }
        }
    }
}
