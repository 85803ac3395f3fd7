using System.Runtime.InteropServices;

namespace ConverterSupport
{
    /// <summary>
    /// How ShowWindow shows a window, and how GetWindowPlacement reports it (Win32 SW_* values).
    /// </summary>
    internal enum ShowCommand
    {
        Hide = 0,
        ShowNormal = 1,
        ShowMinimized = 2,
        ShowMaximized = 3,
    }

    /// <summary>
    /// What ShowWindow reports: whether the window was visible before the call.
    /// </summary>
    internal enum WindowShowResult
    {
        WasHidden,
        WasVisible,
    }

    /// <summary>
    /// Extended window styles (Win32 WS_EX_* values).
    /// </summary>
    [System.Flags]
    internal enum WindowFlags
    {
        None = 0,
        ToolWindow = 0x00000080,
    }

    /// <summary>
    /// The Win32 WINDOWPLACEMENT structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WindowPlacement
    {
        public int length;
        public int flags;
        public int showCmd;
        public int minPositionX;
        public int minPositionY;
        public int maxPositionX;
        public int maxPositionY;
        public int normalLeft;
        public int normalTop;
        public int normalRight;
        public int normalBottom;
    }

    /// <summary>
    /// The order in which windows are listed by their place on the screen's z-order.
    /// </summary>
    internal static class WindowZOrderControl
    {
        internal enum ZIndexOrdering
        {
            TopDown,
            BottomUp,
        }
    }
}
