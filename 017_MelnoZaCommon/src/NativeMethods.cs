/*
 * Holds Win32 constants used for window messages, hit-testing and window styles, together with a
 * wrapper around user32's AnimateWindow. Values are written in decimal. For example, WM_NCHITTEST
 * 132 is 0x84 and WS_EX_NOACTIVATE 134217728 is 0x08000000. The AnimationFlags bits combine with
 * |, such as Slide | VerticalPositive, and are passed unchanged to the native call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

internal static class NativeMethods
{
    internal const int WM_NCHITTEST = 132;
    internal const int WM_NCACTIVATE = 134;
    internal const int WS_EX_NOACTIVATE = 134217728;
    internal const int HTTRANSPARENT = -1;
    internal const int HTLEFT = 10;
    internal const int HTRIGHT = 11;
    internal const int HTTOP = 12;
    internal const int HTTOPLEFT = 13;
    internal const int HTTOPRIGHT = 14;
    internal const int HTBOTTOM = 15;
    internal const int HTBOTTOMLEFT = 16;
    internal const int HTBOTTOMRIGHT = 17;
    internal const int WM_PRINT = 791;
    internal const int WM_USER = 1024;
    /// <summary>
    /// WM_REFLECT 8192 is 0x2000, the offset Windows Forms adds to a notification message when
    /// reflecting it back to the control that sent it.
    /// </summary>
    internal const int WM_REFLECT = 8192;
    internal const int WM_COMMAND = 273;
    internal const int CBN_DROPDOWN = 7;
    internal const int WM_GETMINMAXINFO = 36;

    [DllImport("user32.dll", EntryPoint = "AnimateWindow", CharSet = CharSet.Auto)]
    [SuppressUnmanagedCodeSecurity]
    private static extern int AnimateWindow(HandleRef windowHandle, int time, AnimationFlags flags);

    /// <summary>
    /// Reading control.Handle creates the window handle if needed. When the unmanaged-code demand
    /// fails, or the platform has no user32 AnimateWindow (Mono on Linux), the exception is
    /// swallowed and the control appears without animation.
    /// </summary>
    internal static void AnimateWindow(Control control, int time, AnimationFlags flags)
    {
        try
        {
            var permission = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
            permission.Demand();
            // The native return value is discarded, so a failed animation is not reported to the
            // caller.
            AnimateWindow(new HandleRef(control, control.Handle), time, flags);
        }
        catch (SecurityException)
        {
        }
        catch (DllNotFoundException)
        {
        }
        catch (EntryPointNotFoundException)
        {
        }
    }

    [System.Flags]
    internal enum AnimationFlags
    {
        /// <summary>
        /// Roll and None share 0: with neither Slide nor Blend set, AnimateWindow uses its default
        /// roll animation.
        /// </summary>
        Roll = 0,
        None = 0,
        HorizontalPositive = 1,
        HorizontalNegative = 2,
        VerticalPositive = 4,
        VerticalNegative = 8,
        Center = 16,
        Hide = 65536,
        Activate = 131072,
        Slide = 262144,
        Blend = 524288,
        /// <summary>
        /// Mask is 0xFFFFF, which covers every bit of the flags above.
        /// </summary>
        Mask = 1048575
    }
}
