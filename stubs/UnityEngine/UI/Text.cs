// Stand-in for UnityEngine.UI (not Unity's code): Text, Font, TextAnchor - the string and style a label would draw.
namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's nine anchors exist here; their values match Unity's.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4
    }

    public class Font : Object
    {
        // No fonts are rendered here: a named, blank font.
        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            return new Font { name = fontname };
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; }

        public bool resizeTextForBestFit { get; set; }

        public int resizeTextMaxSize { get; set; } = 40;
    }
}
