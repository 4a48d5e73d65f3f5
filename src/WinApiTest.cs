/*
 * Turns the active window into a borderless, semi-transparent window on startup through user32
 * calls. It strips caption and border style bits, sets a layered extended style with alpha, then
 * applies the frame change and maximizes.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class WinApiTest : MonoBehaviour {

    [DllImport("user32.dll", EntryPoint = "SetWindowLongA")]
    static extern int SetWindowLong(int hwnd, int nIndex, long dwNewLong);
    [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
    static extern bool ShowWindowAsync(int hWnd, int nCmdShow);
    [DllImport("user32.dll", EntryPoint = "SetLayeredWindowAttributes")]
    static extern int SetLayeredWindowAttributes(int hwnd, int crKey, byte bAlpha, int dwFlags);
    [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
    static extern int GetActiveWindow();
    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    static extern long GetWindowLong(int hwnd, int nIndex);
    [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
    static extern int SetWindowPos(int hwnd, int hwndInsertAfter, int x, int y, int cx, int cy, int uFlags);

    void Start()
    {
        ////Get Handle
        int hwnd = GetActiveWindow();
        int width = Screen.width;
        int height = Screen.height;

        //Boarderless
        long lStyle = GetWindowLong(hwnd, WindowExtensions.GWL_STYLE);
        // Style bits cleared below to remove title bar, system menu and borders.
        int WS_CAPTION = 0xc00000;
        int WS_SYSMENU = 0x00100000;
        int WS_BORDER = 0X00200000;
        int WS_DLGFRAME = 0X00080000;
        lStyle  &= ~(WS_CAPTION | WS_SYSMENU | WS_BORDER | WS_DLGFRAME);
        int WS_EX_TRANSPARENT = 0x01000000;
        lStyle &= WS_EX_TRANSPARENT;
        SetWindowLong(hwnd, WindowExtensions.GWL_STYLE, lStyle);
        ////Transparent screen
        int colorMask = 0x0;

        int result;
        int styleMask = WindowExtensions.GWL_EXSTYLE;
        int WS_EX_LAYERED = 0x00080000;

        long oi = WS_EX_LAYERED | 0x00000020;
        // Replaces the whole extended style with these bits rather than adding to it.
        result = SetWindowLong(hwnd, styleMask, oi);

        // With flag 0x2 the alpha byte applies to the whole window: 0x33 is 51 of 255, about 20%
        // opacity.
        result = SetLayeredWindowAttributes(hwnd, colorMask, 0x33, 0x2);
        // SWP_FRAMECHANGED makes the style changes take effect.
        result = SetWindowPos(hwnd, 0, 0, 0, width, height, WindowExtensions.SWP_FRAMECHANGED | WindowExtensions.SWP_SHOWWINDOW);

        ShowWindowAsync(hwnd, WindowExtensions.SW_MAXIMIZE);

    }


}
