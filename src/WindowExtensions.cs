// The Windows window-style and show-window constants that WinApiTest passes to user32.
public static class WindowExtensions
{
    public const int GWL_STYLE = -16;
    public const int GWL_EXSTYLE = -20;
    public const int SWP_FRAMECHANGED = 0x0020;
    public const int SWP_SHOWWINDOW = 0x0040;
    public const int SW_MAXIMIZE = 3;
}
