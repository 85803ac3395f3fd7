/*
 * Helpers that connect WPF windows and visuals to the Win32 APIs behind them. DpiExtensions maps a
 * point on a visual to screen pixels and scales it back to 96-DPI units using the visual's
 * composition transform. WindowExtensions gets the window handle through
 * WindowZOrderExtensions.GetWindowHandle and passes it to NativeWindowStateMethods to read and
 * write the extended style, placement and show state. GetWindowPositionOnScreen also computes a
 * window's on-screen origin, asking NativeMethods for the work area when the window is maximized.
 */
namespace ConverterSupport
{
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Text;
	using System.Windows;
	using System.Windows.Interop;
	using System.Windows.Media;

	internal static class DpiExtensions
	{
		/// <summary>
		/// Maps the point to screen pixels, then divides each axis by its DPI to get 96-DPI units.
		/// If TransformToDevice.M11 is 1.5, the X DPI is 144, so screen X 300 becomes 300 * 96 /
		/// 144 = 200. Without a source or composition target, both axes fall back to 96 and the
		/// pixel values pass through unchanged.
		/// </summary>
		public static Point GetDpiPosition(this Visual visual, Point point)
		{
			// PointToScreen runs before the presentation source is looked up, so the visual must
			// already be connected; TryGetDpiPosition checks for a source first.
			Point screenPoint = visual.PointToScreen(point);
			PresentationSource presentationSource = PresentationSource.FromVisual(visual);
			double baseDpiX = 96.0;
			Matrix? matrixX = presentationSource?.CompositionTarget?.TransformToDevice;
			// M11 is the horizontal device scale; M22 plays the same role for Y below.
			double? scaledDpiX = ((matrixX != null) ? new double?(baseDpiX * matrixX.Value.M11) : null);
			double dpiX = ((scaledDpiX == null) ? 96.0 : scaledDpiX.Value);
			double baseDpiY = 96.0;
			Matrix? matrixY = presentationSource?.CompositionTarget?.TransformToDevice;
			double? scaledDpiY = ((matrixY != null) ? new double?(baseDpiY * matrixY.Value.M22) : null);
			double dpiY = ((scaledDpiY == null) ? 96.0 : scaledDpiY.Value);
			return new Point(screenPoint.X * 96.0 / dpiX, screenPoint.Y * 96.0 / dpiY);
		}

		/// <summary>
		/// Same conversion as GetDpiPosition, but it returns false instead of converting when the
		/// visual has no presentation source.
		/// </summary>
		public static bool TryGetDpiPosition(this Visual visual, Point point, out Point dpiPoint)
		{
			// On the false path the caller receives (NaN, NaN) rather than a usable point.
			dpiPoint = new Point(double.NaN, double.NaN);
			PresentationSource presentationSource = PresentationSource.FromVisual(visual);
			if (presentationSource == null)
			{
				return false;
			}
			Point screenPoint = visual.PointToScreen(point);
			double baseDpiX = 96.0;
			Matrix? matrixX = presentationSource?.CompositionTarget?.TransformToDevice;
			double? scaledDpiX = ((matrixX != null) ? new double?(baseDpiX * matrixX.Value.M11) : null);
			double dpiX = ((scaledDpiX == null) ? 96.0 : scaledDpiX.Value);
			double baseDpiY = 96.0;
			Matrix? matrixY = presentationSource?.CompositionTarget?.TransformToDevice;
			double? scaledDpiY = ((matrixY != null) ? new double?(baseDpiY * matrixY.Value.M22) : null);
			double dpiY = ((scaledDpiY == null) ? 96.0 : scaledDpiY.Value);
			dpiPoint = new Point(screenPoint.X * 96.0 / dpiX, screenPoint.Y * 96.0 / dpiY);
			return true;
		}
	}

	internal static class NativeMethods
	{
		[DllImport("user32.dll")]
		public static extern int GetSystemMetrics(int index);

		[DllImport("user32.dll")]
		public static extern bool SystemParametersInfo(int uiAction, int uiParam, ref NativeMethods.NativeRect pvParam, int fWinIni);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool GetMonitorInfo(HandleRef hmonitor, [In][Out] NativeMethods.MonitorInfo lpmi);

		[DllImport("user32.dll")]
		public static extern IntPtr MonitorFromWindow(HandleRef handle, int flags);

		/// <summary>
		/// Edge-based rectangle that Win32 fills in field order; Width and Height are derived from
		/// opposite edges, so left 10 and right 110 give a Width of 100.
		/// </summary>
		public struct NativeRect
		{
			public int left;
			public int top;
			public int Right;
			public int bottom;

			public int Width
			{
				get
				{
					return this.Right - this.left;
				}
			}

			public int Height
			{
				get
				{
					return this.bottom - this.top;
				}
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
		public class MonitorInfo
		{
			/// <summary>
			/// Preset to this class's marshaled size, which GetMonitorInfo reads to know what
			/// structure it is filling.
			/// </summary>
			public int Size = Marshal.SizeOf(typeof(NativeMethods.MonitorInfo));

			public NativeMethods.NativeRect MonitorBounds;

			public NativeMethods.NativeRect WorkBounds;

			/// <summary>
			/// The fixed 32-character buffer keeps the marshaled size constant, so the Size
			/// computed above matches the layout.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public char[] DeviceName = new char[32];

			public int Flags;
		}
	}

	internal static class WindowExtensions
	{
		/// <summary>
		/// Overwrites the whole extended style rather than adding bits, so a caller changing one
		/// flag should start from GetWindowFlags. A failed write surfaces as a Win32Exception from
		/// SetWindowLongWithErrorCheck.
		/// </summary>
		internal static void SetWindowFlags(this Window window, WindowFlags value)
		{
			// Index -20 (GWL_EXSTYLE) is the extended-style slot that the WS_EX_* flags belong
			// to; GetWindowFlags reads back the same slot.
			NativeWindowStateMethods.SetWindowLongWithErrorCheck(WindowZOrderExtensions.GetWindowHandle(window), -20, (IntPtr)((int)value));
		}

		internal static WindowFlags GetWindowFlags(this Window window)
		{
			return (WindowFlags)((int)NativeWindowStateMethods.GetWindowLong(WindowZOrderExtensions.GetWindowHandle(window), -20));
		}

		/// <summary>
		/// Reads the window's placement and returns its showCmd field; a failed call throws instead
		/// of returning a default value.
		/// </summary>
		internal static ShowCommand GetShowCommand(this Window window)
		{
			WindowPlacement placement = default(WindowPlacement);
			IntPtr handle = WindowZOrderExtensions.GetWindowHandle(window);

			NativeWindowStateMethods.GetWindowPlacementOrThrow(new HandleRef(window, handle), ref placement);
			return (ShowCommand)placement.showCmd;
		}

		internal static WindowShowResult ShowWindow(this Window window, ShowCommand command)
		{
			return ShowWindow(window, (int)command);
		}

		/// <summary>
		/// The Win32 return value reports the window's visibility before the call, not whether the
		/// call succeeded.
		/// </summary>
		internal static WindowShowResult ShowWindow(this Window window, int command)
		{
			IntPtr handle = WindowZOrderExtensions.GetWindowHandle(window);
			return NativeWindowStateMethods.ShowWindow(new HandleRef(window, handle), command) ? WindowShowResult.WasVisible : WindowShowResult.WasHidden;
		}

		/// <summary>
		/// A window that is not maximized returns its Left and Top unchanged. A maximized window
		/// returns the origin of a work area shifted 8 units left and up. The system metric picks
		/// the source: one area from SystemParametersInfo, or the work area of the monitor chosen
		/// for this window.
		/// </summary>
		public static Point GetWindowPositionOnScreen(this Window window)
		{
			Int32Rect workArea;

			if (window.WindowState != WindowState.Maximized)
			{
				return new Point(window.Left, window.Top);
			}
			bool useSystemWorkArea = NativeMethods.GetSystemMetrics(48) == 0;
			if (useSystemWorkArea)
			{
				NativeMethods.NativeRect rect = default;
				NativeMethods.SystemParametersInfo(48, 0, ref rect, 0);
				workArea = new Int32Rect(rect.left, rect.top, rect.Width, rect.Height);
			}
			else
			{
				WindowInteropHelper windowInteropHelper = new WindowInteropHelper(window);
				// EnsureHandle creates the window handle if none exists yet, so MonitorFromWindow
				// receives a real handle even before the window is shown.
				IntPtr monitor = NativeMethods.MonitorFromWindow(new HandleRef(null, windowInteropHelper.EnsureHandle()), 2);
				NativeMethods.MonitorInfo monitorInfo = new NativeMethods.MonitorInfo();
				NativeMethods.GetMonitorInfo(new HandleRef(null, monitor), monitorInfo);
				workArea = new Int32Rect(monitorInfo.WorkBounds.left, monitorInfo.WorkBounds.top, monitorInfo.WorkBounds.Width, monitorInfo.WorkBounds.Height);
			}
			return new Point(workArea.X - 8, workArea.Y - 8);
		}
	}

	internal sealed class NativeWindowStateMethods
	{
		[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
		public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", SetLastError = true, EntryPoint = "SetWindowLongPtr")]
		private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

		[DllImport("user32.dll", SetLastError = true, EntryPoint = "SetWindowLong")]
		private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("kernel32.dll", EntryPoint = "SetLastError")]
		public static extern void SetLastError(int errorCode);

		/// <summary>
		/// Clears the thread's last error first, because zero can also be a valid previous value.
		/// Only a zero result with a nonzero error code counts as failure and is thrown as
		/// Win32Exception; otherwise the slot's previous value is returned.
		/// </summary>
		public static IntPtr SetWindowLongWithErrorCheck(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
		{
			int error;
			IntPtr result;
			NativeWindowStateMethods.SetLastError(0);
			// In a 32-bit process the 32-bit entry point is used, and the new value is narrowed to
			// int.
			if (IntPtr.Size == 4)
			{
				int value = NativeWindowStateMethods.SetWindowLong32(hWnd, nIndex, NativeWindowStateMethods.IntPtrToInt32(dwNewLong));
				result = new IntPtr(value);
				error = Marshal.GetLastWin32Error();
			}
			else
			{
				result = NativeWindowStateMethods.SetWindowLongPtr(hWnd, nIndex, dwNewLong);
				error = Marshal.GetLastWin32Error();
			}
			if (result == IntPtr.Zero && error != 0)
			{
				throw new Win32Exception(error);
			}
			return result;
		}

		/// <summary>
		/// Casts through Int64, so only the low 32 bits reach SetWindowLong32.
		/// </summary>
		private static int IntPtrToInt32(IntPtr p)
		{
			return (int)p.ToInt64();
		}

		[SecurityCritical]
		[SecuritySafeCritical]
		public static void GetWindowPlacementOrThrow(HandleRef handle, ref WindowPlacement placement)
		{
			// Any false return becomes a Win32Exception whose message comes from StringVault.
			if (!NativeWindowStateMethods.GetWindowPlacement(handle, ref placement))
			{
				throw new Win32Exception(StringVault.GetString(59918));
			}
		}

		[DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "GetWindowPlacement")]
		private static extern bool GetWindowPlacement(HandleRef handle, ref WindowPlacement placement);

		[DllImport("User32.dll", SetLastError = true, EntryPoint = "ShowWindow")]
		public static extern bool ShowWindow(HandleRef hWnd, int nCmdShow);
	}
}
