/*
 * Wraps the Win32 calls that get a window's device context, query its capabilities and release it.
 * Each successful GetDeviceContext must be paired with ReleaseDeviceContext on the same window
 * handle.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace ConverterSupport
{
	//------------------------------//
	// NativeDeviceContext
	//------------------------------//
	internal static class NativeDeviceContext
	{
		[DllImport("user32.dll", EntryPoint = "GetDC", CharSet = CharSet.Auto, SetLastError = true)]
		[SecurityCritical]
		[SuppressUnmanagedCodeSecurity]
		private static extern IntPtr GetDC(HandleRef hWnd);

		[DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", CharSet = CharSet.Auto, SetLastError = true)]
		[SecurityCritical]
		[SuppressUnmanagedCodeSecurity]
		public static extern Int32 GetDeviceCaps(HandleRef hDC, Int32 nIndex);

		[DllImport("user32.dll", EntryPoint = "ReleaseDC", CharSet = CharSet.Auto)]
		[SecurityCritical]
		[SuppressUnmanagedCodeSecurity]
		private static extern Int32 ReleaseDC(HandleRef hWnd, HandleRef hDC);

		//------------------------------//
		// GetDeviceContext
		//------------------------------//
		[SecurityCritical]
		public static IntPtr GetDeviceContext(HandleRef hWnd)
		{
			IntPtr deviceContext = NativeDeviceContext.GetDC(hWnd);

			// GetDC returns null on failure. SetLastError lets the parameterless Win32Exception
			// read the error code that the call set.
			if (deviceContext == IntPtr.Zero)
				throw new Win32Exception();

			return deviceContext;
		}

		//------------------------------//
		// ReleaseDeviceContext
		//------------------------------//
		[SecurityCritical]
		public static Int32 ReleaseDeviceContext(HandleRef hWnd, HandleRef hDC)
		{
			// ReleaseDC returns 1 when the context was released and 0 otherwise. The value is
			// passed back unchecked.
			return NativeDeviceContext.ReleaseDC(hWnd, hDC);
		}
	}
}
