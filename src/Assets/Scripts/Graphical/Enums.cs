namespace Ixvalin.Graphical
{
    public enum SceneCategory
    {
        TwoD,
        Unity,
        ThreeJs
    }

    public enum ElementType
    {
        Image,
        Text,
        Audio,
        Video
    }

    public enum CommandType
    {
        None,
        OpenUrl
    }

    // The "style" and "animation" of an element: stored, read by nothing.
    public sealed class ElementStyle
    {
    }

    public sealed class ElementAnimation
    {
    }
}
