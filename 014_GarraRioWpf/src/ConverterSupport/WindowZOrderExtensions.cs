/*
 * Reads and changes the stacking order of an application's WPF windows through user32 calls. All
 * top-level window handles are listed from the top of the z-order and matched by handle to the
 * application's own windows, giving a bottom-up or top-down window list. SetZIndex moves a window
 * within the bottom-up list. CheckWindowOrder then restacks every adjacent pair with SetWindowPos
 * and reads the order again to confirm the change. Overloads without an Application argument use
 * Application.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using GarraRio.Wpf.Helpers;

namespace ConverterSupport {
    /// <summary>
    /// P/Invoke declarations used to walk and rearrange the z-order of top-level windows.
    /// </summary>
    internal static class NativeWindowMethods {
        #region User32

        [DllImport("user32.dll", EntryPoint = "GetTopWindow", CharSet = CharSet.Auto)]
        public static extern IntPtr GetTopWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetWindow", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos", CharSet = CharSet.Auto)]
        public static extern uint SetWindowPos(
            IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        #endregion
    }

    internal static class WindowZOrderExtensions {
        #region Constants

        // uFlags of SetWindowPos()
        private const int Internal_SWP_NOSIZE = 0x0001,
                          Internal_SWP_NOMOVE = 0x0002,
                          Internal_SWP_NOACTIVATE = 0x0010;

        // nCmd of GetWindow()
        private const int Internal_GW_HWNDNEXT = 2;

        #endregion

        #region Custom methods

        /// <summary>
        /// With IntPtr.Zero, GetTopWindow returns the topmost desktop window. The loop follows the
        /// next-window link until it reaches a zero handle, so the list is built top-down. If there
        /// is no top window, the result is empty.
        /// </summary>
        public static IntPtr[] GetWindowHandles(
            IntPtr startWindowHandle,
            WindowZOrderControl.ZIndexOrdering ordering) {
            var hWnd = NativeWindowMethods.GetTopWindow(startWindowHandle);
            var hasNext = (hWnd != IntPtr.Zero);
            var list = new List<IntPtr>();

            while (hasNext) {
                // Add the current handle to the list
                list.Add(hWnd);

                // Move on to the next window handle
                hWnd = GetNextWindow(hWnd);
                hasNext = (hWnd != IntPtr.Zero);
            }

            // If the requested order is BottomToTop, the list needs to be reversed
            if (ordering == WindowZOrderControl.ZIndexOrdering.BottomUp) {
                list.Reverse();
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns the window just below the given one in the z-order, or zero at the bottom.
        /// </summary>
        public static IntPtr GetNextWindow(IntPtr inputHWnd) =>
            NativeWindowMethods.GetWindow(inputHWnd, Internal_GW_HWNDNEXT);

        public static IntPtr[] GetAllWindowHandles(
            WindowZOrderControl.ZIndexOrdering ordering) =>
            GetWindowHandles(IntPtr.Zero, ordering);

        /// <summary>
        /// The handle is zero while the native window has not been created, and enumeration never
        /// yields zero, so such windows never appear in ordered lists.
        /// </summary>
        public static IntPtr GetWindowHandle(this Window window) {
            return new WindowInteropHelper(window).Handle;
        }

        public static List<Window> GetOrderedWindows(WindowZOrderControl.ZIndexOrdering ordering) {
            return GetOrderedWindows(Application.Current, ordering);
        }

        /// <summary>
        /// Handles that belong to other windows, including other processes' windows, fail the
        /// lookup and are skipped. Application windows with no matching handle are dropped too, so
        /// the result can be shorter than application.Windows.
        /// </summary>
        public static List<Window> GetOrderedWindows(
            this Application application,
            WindowZOrderControl.ZIndexOrdering ordering) {
            var handles = GetAllWindowHandles(ordering);
            var windows = application.Windows.ToWindowList();
            var first = MapByHandle(windows);
            var res = new List<Window>(windows.Count);

            foreach (var c in handles) {
                if (!first.TryGetValue(c, out var window)) {
                    continue;
                }
                
                res.Add(window);
            }

            return res;
        }

        /// <summary>
        /// Treats the list as bottom-up. A TopDown list is first copied and reversed, so the
        /// caller's list is left unchanged.
        /// </summary>
        public static bool CheckWindowOrder(
            this Application application,
            List<Window> order,
            WindowZOrderControl.ZIndexOrdering ordering) {
            if (ordering == WindowZOrderControl.ZIndexOrdering.TopDown) {
                order = order.ToList();
                order.Reverse();
            }

            return application.CheckWindowOrder(order);
        }

        /// <summary>
        /// Walks from the second-topmost entry downward. SetWindowPos puts each window directly
        /// below the one after it; for [A, B, C], B goes under C, then A under B. Lists with fewer
        /// than two windows skip the loop.
        /// </summary>
        private static bool CheckWindowOrder(this Application application, List<Window> order) {
            var finalResult = true;
            for (var index = order.Count - 2; index >= 0; index--) {
                var curr = order[index];
                var next = order[index + 1];
                var result = curr.TryStackAbove(next);
                finalResult &= result;
            }

            // Even if every SetWindowPos call succeeded, the result is false unless the order read
            // back agrees.
            var matches = MatchesCurrentOrder(application, order);
            finalResult &= matches;

            return finalResult;
        }
        
        /// <summary>
        /// Only windows in the requested list are compared. A requested window that is absent from
        /// the live order makes the sequences differ.
        /// </summary>
        private static bool MatchesCurrentOrder(Application application, List<Window> order) {
            var internalOrder = application.GetOrderedWindows(WindowZOrderControl.ZIndexOrdering.BottomUp);

            CleanupOrdering(order, internalOrder);
            return internalOrder.SequenceEqual(order);
        }

        /// <summary>
        /// Trims basis in place to the windows that also appear in cleanup. A copy is iterated so
        /// that removal does not break the enumeration.
        /// </summary>
        private static void CleanupOrdering(List<Window> cleanup, List<Window> basis) {
            foreach (var w in basis.ToList()) {
                if (cleanup.Contains(w)) {
                    continue;
                }

                basis.Remove(w);
            }
        }
        
        public static bool BringToFront(this Window window) {
            return window.BringToFront(Application.Current);
        }

        public static bool BringToFront(this Window window, Application application) {
            // int.MaxValue is clamped by SetZIndex to the top slot.
            return window.SetZIndex(int.MaxValue, application);
        }

        public static bool SendToBack(this Window window) {
            return window.SendToBack(Application.Current);
        }

        public static bool SendToBack(this Window window, Application application) {
            return window.SetZIndex(0, application);
        }

        public static int GetZIndex(this Window window) {
            return GetZIndex(window, Application.Current);
        }

        /// <summary>
        /// Gives the window's position counted from the bottom, or -1 when it is not among the
        /// matched windows.
        /// </summary>
        public static int GetZIndex(this Window window, Application application) {
            return application.GetOrderedWindows(WindowZOrderControl.ZIndexOrdering.BottomUp)
                .IndexOf(window);
        }

        public static bool SetZIndex(this Window window, int zIndex) {
            return SetZIndex(window, zIndex, Application.Current);
        }

        /// <summary>
        /// Returns false without touching any window when the window is not in the current order.
        /// With four windows, removing one leaves three, so a zIndex of 10 clamps to 3 and the
        /// window is appended at the top; negative values become 0. The whole list is then
        /// restacked.
        /// </summary>
        public static bool SetZIndex(this Window window, int zIndex, Application application) {
            var result = false;

            // Get the list of windows in the application
            var order = application.GetOrderedWindows(WindowZOrderControl.ZIndexOrdering.BottomUp);
            if (!order.Remove(window)) {
                return result;
            }

            zIndex = Math.Max(0, zIndex);
            zIndex = Math.Min(order.Count, zIndex);

            // Add the window at the required position
            order.Insert(zIndex, window);
            result = application.CheckWindowOrder(order, WindowZOrderControl.ZIndexOrdering.BottomUp);

            return result;
        }

        public static bool CheckWindowOrder(
            List<Window> order,
            WindowZOrderControl.ZIndexOrdering ordering) {
            return CheckWindowOrder(Application.Current, order, ordering);
        }

        /// <summary>
        /// WindowCollection enumerates as non-generic objects, so the explicit Window loop variable
        /// casts each item while copying into a list.
        /// </summary>
        public static List<Window> ToWindowList(this WindowCollection windows) {
            var windowList = new List<Window>();
            foreach (Window window in windows) {
                windowList.Add(window);
            }

            return windowList;
        }

        /// <summary>
        /// SetWindowPos inserts the source window right after the following window in the z-order,
        /// which places it directly beneath it. A nonzero return value means success.
        /// </summary>
        public static bool TryStackAbove(this Window sourceWindow, Window followingWindow) {
            var hWndSource = sourceWindow.GetWindowHandle();
            var hWndFollowing = followingWindow.GetWindowHandle();
            var zIndex = NativeWindowMethods.SetWindowPos(
                hWndSource,
                hWndFollowing,
                0,
                0,
                0,
                0,
                Internal_SWP_NOACTIVATE | Internal_SWP_NOMOVE | Internal_SWP_NOSIZE);

            return (zIndex > 0);
        }

        public static bool IsBelow(this Window sourceWindow, Window followingWindow) {
            return IsBelow(sourceWindow, followingWindow, Application.Current);
        }

        /// <summary>
        /// Returns false when either window is missing from the matched list, so IsBelow and
        /// IsAbove can both be false for the same pair.
        /// </summary>
        public static bool IsBelow(this Window sourceWindow, Window followingWindow, Application application) {
            var windows = application.GetOrderedWindows(WindowZOrderControl.ZIndexOrdering.BottomUp);

            var srcIndex = windows.IndexOf(sourceWindow);
            var followingIndex = windows.IndexOf(followingWindow);

            if (srcIndex < 0) {
                return false;
            }

            if (followingIndex < 0) {
                return false;
            }

            return srcIndex < followingIndex;
        }

        public static bool IsAbove(this Window sourceWindow, Window followingWindow) {
            return IsAbove(sourceWindow, followingWindow, Application.Current);
        }

        public static bool IsAbove(this Window sourceWindow, Window followingWindow, Application application) {
            return IsBelow(followingWindow, sourceWindow, application);
        }

        /// <summary>
        /// A later window with the same handle overwrites an earlier one. Windows without a native
        /// handle all share the key zero, so at most one of them is kept.
        /// </summary>
        private static Dictionary<IntPtr, Window> MapByHandle(IEnumerable<Window> windows) {
            var map = new Dictionary<IntPtr, Window>();
            foreach (var window in windows) {
                map[window.GetWindowHandle()] = window;
            }

            return map;
        }
        #endregion
    }
}
