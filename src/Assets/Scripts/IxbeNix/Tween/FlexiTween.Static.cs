namespace IxbeNix.Tween
{
    public static partial class FlexiTween
    {
    }
}
