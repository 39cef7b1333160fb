namespace Cynerix.MultilabGlobal.Wpf.Client.Dialogs
{
    /// <summary>The Win32 window messages the dialogs' message filters look at.</summary>
    public enum WinMessage
    {
        WM_KEYDOWN = 0x0100,
        WM_KEYUP = 0x0101,
        WM_CHAR = 0x0102,
        WM_MOUSEMOVE = 0x0200,
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
        WM_RBUTTONDOWN = 0x0204,
        WM_MOUSEWHEEL = 0x020A
    }
}
