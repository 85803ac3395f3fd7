using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// Used to convert an array of <see cref="SConfig"/> values to/from the native format and back into a C# array.
    /// </summary>
    internal class SConfigArrayMarshaler : ICustomMarshaler
    {
        private readonly Dictionary<IntPtr, IntPtr> _pointers = new Dictionary<IntPtr, IntPtr>();
        private readonly Dictionary<IntPtr, SConfig[]> _data = new Dictionary<IntPtr, SConfig[]>();

        private static SConfigArrayMarshaler _marshaler;

        /// <summary>
        /// Gets an instance of this marshaler.  Only one is really needed.  The output is cached.
        /// </summary>
        /// <param name="cookie">Not used.  Not really sure what's this for.  Apparently can be used
        /// in cases where you have multiple ways you want to convert raw C# object data to an unmanaged pointer.</param>
        /// <returns></returns>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            // One shared instance, created without locking.
            return _marshaler ?? (_marshaler = new SConfigArrayMarshaler());
        }

        /// <summary>
        /// Once a native pointer is filled with data from a C unmanaged API, copies that unmanaged data
        /// into the managed (C#) array.
        /// </summary>
        /// <param name="pNativeData">Typically the pointer that has been modified by unmanaged C code
        /// and is ready to be interpretted back into a C# array.</param>
        /// <returns></returns>
        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            if (pNativeData == IntPtr.Zero) return null;

            int[] data = new int[2];

            // Reads the count and 32-bit data address that MarshalManagedToNative wrote.
            Marshal.Copy(pNativeData, data, 0, data.Length);

            var result = _data[pNativeData];

            // The count comes from native memory; a count larger than the stored array would index
            // past it.
            for (int p_index = 0; p_index < data[0]; p_index++)
            {
                // Each element lies at base address plus index times the struct size, e.g. element
                // 2 of an 8-byte struct is at +16.
                result[p_index] = (SConfig)Marshal.PtrToStructure(new IntPtr(data[1] + (p_index * Marshal.SizeOf(typeof(SConfig)))), typeof(SConfig));
            }

            return result;
        }

        /// <summary>
        /// Takes a C# array of <see cref="SConfig"/> objects and converts them to a raw unmanaged array the C API can use.
        /// </summary>
        /// <param name="managedObj">The C# object to get converted.</param>
        /// <returns></returns>
        public IntPtr MarshalManagedToNative(object managedObj)
        {
            SConfig[] managedArray = managedObj as SConfig[];

            if (managedArray == null) return IntPtr.Zero;

            // A zero-length array still gets an allocation, which cleanup later frees.
            IntPtr data = Marshal.AllocHGlobal(managedArray.Length * Marshal.SizeOf(typeof(SConfig)));

            for (int p_index = 0; p_index < managedArray.Length; p_index++)
            {
                Marshal.StructureToPtr(managedArray[p_index], new IntPtr(data.ToInt64() + (p_index * Marshal.SizeOf(typeof(SConfig)))), false);
            }

            // Allocate SAFEARRAY description
            byte[] sa = new byte[GetNativeDataSize()];
            // Length
            byte[] lengthArray = BitConverter.GetBytes((uint)managedArray.Length);
            Array.Copy(lengthArray, 0, sa, 0, lengthArray.Length);
            // Pointer to data
            byte[] dataArray = BitConverter.GetBytes((uint)data.ToInt32());
            Array.Copy(dataArray, 0, sa, lengthArray.Length, dataArray.Length);

            // Allocate and copy SAFEARRAY description
            IntPtr result = Marshal.AllocHGlobal(sa.Length);
            Marshal.Copy(sa, 0, result, sa.Length);

            // Remember the pointer to avoid memory leaks
            _pointers.Add(result, data);
            _data.Add(result, managedArray);

            // Return allocated and marshalled SAFEARRAY
            return result;
        }

        /// <summary>
        /// Frees the native memory when done with an unmanaged pointer from calling <see cref="MarshalManagedToNative"/>, and having
        /// I presume copied all of the data from its unmanaged form to a C# managed array.
        /// </summary>
        /// <param name="pNativeData"></param>
        public void CleanUpNativeData(IntPtr pNativeData)
        {
            // Get the allocated pointer to free
            IntPtr ptr;
            if (_pointers.TryGetValue(pNativeData, out ptr))
            {
                Marshal.FreeHGlobal(ptr);
                _pointers.Remove(pNativeData);
                _data.Remove(pNativeData);
            }

            // Free the allocated SAFEARRAY that was returned by MarshalManagedToNative
            Marshal.FreeHGlobal(pNativeData);
        }

        /// <summary>
        /// Currently not in use.
        /// </summary>
        /// <param name="managedObj"></param>
        public void CleanUpManagedData(object managedObj)
        {
        }

        /// <summary>
        /// Size in bytes of the native array description (count and pointer).
        /// </summary>
        /// <returns></returns>
        public int GetNativeDataSize()
        {
            // Four bytes of count plus four bytes of 32-bit pointer.
            return 8;
        }
    }
}
