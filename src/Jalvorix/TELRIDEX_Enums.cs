namespace Jalvorix
{
    // What a style attribute applies to: the kind of UI element, the element's role, and the property set.
    public enum TELRIDEX_type { All, Text, Image, RawImage }
    public enum TELRIDEX_selector { All, Default }
    public enum TELRIDEX_property { Default, TextColor, TextFont, SizeInt, padding, spacing, Image, Background }
}
