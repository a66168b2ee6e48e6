namespace Ixvalin.Tween.UI
{
    // which edge (or centre) of a RectTransform goes onto which edge of its dock (see UITweener.EdgeToPosition)
    public enum EdgeAlignment
    {
        /// <summary>
        /// Unity serializes enum fields by integer value, so reordering or inserting members
        /// changes what saved components point at.
        /// </summary>
        CenterOnCenter,
        CenterOnTop,
        CenterOnBottom,
        CenterOnLeft,
        CenterOnRight,
        TopOnCenter,
        TopOnTop,
        TopOnBottom,
        BottomOnCenter,
        BottomOnTop,
        BottomOnBottom,
        LeftOnCenter,
        LeftOnLeft,
        LeftOnRight,
        RightOnCenter,
        RightOnLeft,
        RightOnRight
    }
}
