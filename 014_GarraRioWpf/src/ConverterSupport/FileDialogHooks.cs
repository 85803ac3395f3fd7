/*
 * Changes a file dialog button's caption by hooking the owner window's messages. On each
 * WM_WINDOWPOSCHANGED the owner receives, the code enumerates top-level windows for one whose
 * parent is the owner and whose title equals the dialog's title. It then finds a child Button with
 * the given caption and sends WM_SETTEXT with the new text. The hook stays active until the
 * returned disposable is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace ConverterSupport
{
    static class FileDialogHooks
    {
        /// <summary>
        /// Standard Win32 message identifiers for WM_SETTEXT and WM_WINDOWPOSCHANGED.
        /// </summary>
        const int WmSetText = 0x000C;
        const int WmWindowPosChanged = 0x0047;

        // sets the text of the OK button.
        public static IDisposable AttachButtonHook(this FileDialog fileDialog, HwndSource parentHwndSource, string name, string focusedControlName)
        {
            // The title is read once here, so a title changed later will not be matched; the last
            // argument is the text sent to the button.
            return SetUpButtonHook(parentHwndSource, fileDialog.Title, name, focusedControlName);
        }

        static IDisposable SetUpButtonHook(HwndSource owner, string windowTitle, string buttonCaption, string actionText)
        {
            // Each step returns silently when nothing is found, so the search simply repeats on
            // the next position change.
            void AttemptFindDialog(HwndSource hwndSource, string fileDialogTitle, string okButtonName, string buttonFocus)
            {
                IntPtr dialogHandle = FindDialog(hwndSource, fileDialogTitle);
                if (dialogHandle == IntPtr.Zero) return;
                // Only direct children of the dialog are searched, matching class Button and exact
                // caption.
                IntPtr handle = UnsafeNativeMethods.FindWindowEx(dialogHandle, IntPtr.Zero, "Button", okButtonName);
                if (handle == IntPtr.Zero) return;
                UnsafeNativeMethods.SendMessage(handle, WmSetText, IntPtr.Zero, buttonFocus);
            }

            IntPtr HookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                if (msg == WmWindowPosChanged)
                    AttemptFindDialog(owner, windowTitle, buttonCaption, actionText);
                // Handled is never set, so the owner still processes every message normally.
                return IntPtr.Zero;
            }

            owner.AddHook(HookProc);
            // Disposing removes the hook; the Rx disposable runs the removal at most once.
            return Disposable.Create(() => owner.RemoveHook(HookProc));
        }

        static IntPtr FindDialog(IWin32Window owner, string windowTitle)
        {
            var foundHandle = IntPtr.Zero;

            bool MatchChildWindow(int hwnd, int lParam)
            {
                var intPtr = new IntPtr(hwnd);
                // For an owned top-level window, GetParent returns its owner, which is how the
                // dialog is tied to this owner.
                if (UnsafeNativeMethods.GetParent(intPtr) != owner.Handle)
                    return true; // just move on

                // The buffer holds 255 characters plus the terminator, so longer titles are cut
                // and will not match.
                var title = new System.Text.StringBuilder(256);
                UnsafeNativeMethods.GetWindowText(intPtr, title, 256);

                if (!title.ToString().Equals(windowTitle))
                    return true; // just move on

                // found it!
                foundHandle = intPtr;
                // Returning false stops EnumWindows, so the first match wins.
                return false; // stop enumeration
            }

            UnsafeNativeMethods.EnumWindows(MatchChildWindow, IntPtr.Zero);

            // Stays IntPtr.Zero when no window matched.
            return foundHandle;
        }
    }

    // P/Invoke methods
    static class UnsafeNativeMethods
    {
        [DllImport("User32.dll")]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, string lParam);

        [return: MarshalAs(UnmanagedType.Bool)]
        public delegate bool EnumWindowsProc(int hwnd, int lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hwnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder title, int size);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumWindows(EnumWindowsProc enumProc, IntPtr lParam);
    }
}
