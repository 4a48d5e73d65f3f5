/*
 * Wraps native window functions from the WindowsStudio3 library and user32 for the Unity window.
 * It covers minimum size, first-run maximize, an Alt+Enter fullscreen toggle, a folder browser,
 * sending files to the recycle bin, and title changes. Start does nothing in the editor; in a
 * player it logs the library's Talk text, applies the minimum size and maximizes once. Every call
 * targets whichever window is active when it runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class WindowsExtensions : MonoBehaviour
{

    [DllImport("WindowsStudio3")]
    private static extern IntPtr SetMinimumSize(IntPtr handle, int minWidth, int minHeight);
    [DllImport("WindowsStudio3")]
    private static extern void Maximize(IntPtr handle);
    [DllImport("WindowsStudio3")]
    private static extern bool ToggleFullscreen(IntPtr handle);
    [DllImport("WindowsStudio3", CharSet = CharSet.Ansi)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    private static extern string BrowseFolder(IntPtr handle, StringBuilder builder);
    [DllImport("WindowsStudio3", CharSet = CharSet.Ansi)]
    private static extern bool RecycleFile(StringBuilder path);
    [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
    static extern IntPtr GetActiveWindow();
    [DllImport("WindowsStudio3")]
    private static extern void KeepAlive(IntPtr handle);
    [DllImport("WindowsStudio3")]
    private static extern IntPtr Talk();
    /// <summary>
    /// https://stackoverflow.com/questions/2815427/how-to-change-the-title-of-a-windows-form-with-external-source-in-c-sharp
    /// </summary>
    /// <param name="hwnd"></param>
    /// <param name="lpString"></param>
    /// <returns></returns>
    [DllImport("user32.dll")]
    public static extern bool SetWindowText(IntPtr hwnd, string lpString);

    [DllImport("user32.dll")]
    public static extern IntPtr FindWindow(string className, string windowName);
    public int minWidth = 800;
    public int minHeight = 600;

    public static IntPtr GetWindowHandle()
    {
        // GetActiveWindow returns the active window attached to the calling thread, so this
        // depends on the game window having focus.
        return GetActiveWindow();
    }

    protected void Start()
    {
        if (Application.isEditor)
            return;

        Debug.LogError("WindowsExtensions says:SetMinimumSize();");
        // Talk returns a pointer to an ANSI string, which is read into a managed string and
        // logged.
        var value = Marshal.PtrToStringAnsi(Talk());
        Debug.LogError(value);

        var handle = GetWindowHandle();
        SetMinimumSize(handle, minWidth, minHeight);
        // The "maximized" preference is set to 1 before maximizing, so the window is maximized
        // only on a run where the preference is not yet 1.
        bool maxd = PlayerPrefs.GetInt("maximized", 0) == 1;
        if (!maxd)
        {
            PlayerPrefs.SetInt("maximized", 1);
            Maximize(handle);
        }
    }

    public void ChangeWindowTitle(string newTitle)
    {
        SetWindowText(GetWindowHandle(), newTitle);
    }

    protected void Update()
    {
        // Alt+Enter: either Alt key held while Return goes down this frame.
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                GoFullscreen();
            }
        }
    }

    public void GoFullscreen()
    {
        var handle = GetWindowHandle();
        var fullscreen = ToggleFullscreen(handle);
    }

    public void KeepWindowAlive()
    {
        Debug.LogError("Keeping alive...");
        var handle = GetWindowHandle();
        KeepAlive(handle);
    }

    public static string SelectFolder(string initialFolder)
    {
        Debug.LogError("Starting browser with : " + initialFolder);

        // The initial folder goes in a StringBuilder; the chosen folder comes back as an ANSI
        // string from BrowseFolder.
        return BrowseFolder(GetWindowHandle(), new StringBuilder(initialFolder));
    }

    public static bool SendPathToRecycleBin(string path)
    {
        // Returns the native call's success flag.
        return RecycleFile(new StringBuilder(path));
    }
}
