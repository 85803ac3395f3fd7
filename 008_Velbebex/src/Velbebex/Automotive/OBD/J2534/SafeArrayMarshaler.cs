using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// Custom marshaler passing a byte array to native code as a length followed by a pointer to the data.
    /// </summary>
    internal class SafeArrayMarshaler : ICustomMarshaler
    {
        /// <summary>
        /// Pointers dictionary to avoid memory leaks
        /// </summary>
        private readonly Dictionary<IntPtr, IntPtr> _pointers = new Dictionary<IntPtr, IntPtr>();
        /// <summary>
        /// Data dictionary to avoid memory leaks
        /// </summary>
        private readonly Dictionary<IntPtr, byte[]> _data = new Dictionary<IntPtr, byte[]>();
        /// <summary>
        /// Single instance of the marshaler.
        /// </summary>
        private static SafeArrayMarshaler _marshaler;

        /// <summary>
        /// Returns the instance of this custom marshaler.
        /// </summary>
        /// <param name="cookie">Not used.</param>
        /// <returns></returns>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            // Lazily created single instance; nothing locks this, so two first calls on different
            // threads may each build one.
            return _marshaler ?? (_marshaler = new SafeArrayMarshaler());
        }

        /// <summary>
        /// Converts native data to a managed one. Currently, it only marshals
        /// the SAFEARRAY to a byte[] array.
        /// </summary>
        /// <param name="pNativeData">The pointer to the unmanaged data to be
        /// wrapped in a object.</param>
        /// <returns>
        /// An object that represents the pNativeData parameter. If pNativeData
        /// is IntPtr.Zero, then the marshaler returns null; it can not return
        /// a null reference (Nothing in Visual Basic) because null references
        /// are interpreted as errors.
        /// </returns>
        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            // No data given
            if (pNativeData.Equals(IntPtr.Zero))
                return null;

            // Copy the general structure
            int[] sa = new int[2];
            // The native description is two 32-bit words: the element count, then the data
            // address.
            Marshal.Copy(pNativeData, sa, 0, sa.Length);
            // Determine the array size
            byte[] contents = _data[pNativeData];
            // Marshal SAFEARRAY contents to a byte[]
            Marshal.Copy(new IntPtr(sa[1]), contents, 0, Math.Min(sa[0], contents.Length));

            return contents;
        }

        /// <summary>
        /// Marshal a byte[] array to an unmanaged SAFEARRAY with SafeArrayOf
        ///  VT_UI1 (if the managedObj is really not a byte[], then return IntPtr.Zero).
        /// </summary>
        /// <param name="managedObj">The managed object to be converted.</param>
        /// <returns>
        /// IntPtr that represents the pointer to the COM SafeArray
        /// of Bytes to be passed as an argument.
        /// </returns>
        public IntPtr MarshalManagedToNative(object managedObj)
        {
            // Any type other than byte[] is marshalled as a null pointer.
            byte[] managedArray = managedObj as byte[];

            // No data given or incorrect type
            if (managedArray == null)
                return IntPtr.Zero;

            // Allocate binary data and copy array contents into it
            IntPtr data = Marshal.AllocHGlobal(managedArray.Length);
            Marshal.Copy(managedArray, 0, data, managedArray.Length);

            // Allocate SAFEARRAY description
            byte[] sa = new byte[GetNativeDataSize()];
            // Length
            byte[] lengthArray = BitConverter.GetBytes((uint)managedArray.Length);
            Array.Copy(lengthArray, 0, sa, 0, lengthArray.Length);
            // Pointer to data
            byte[] dataArray = BitConverter.GetBytes((uint)data.ToInt32()); ;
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
        /// Clean up the data from MarshalManagedToNative method before.
        /// </summary>
        /// <param name="pNativeData">The as IntPtr pointer to be cleaned up.</param>
        public void CleanUpNativeData(IntPtr pNativeData)
        {
            // Get the allocated pointer to free
            IntPtr ptr;
            // A pointer not made here still has its description freed below, but there is no data
            // buffer to free.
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
        /// A currently not needed method implemented from ICustomMarshaler
        /// </summary>
        /// <param name="managedObj">The managed object to be destroyed.</param>
        public void CleanUpManagedData(object managedObj)
        {
        }

        /// <summary>
        /// The size of the arrays used for SAFEARRAY data allocation.
        /// It represents the number of bytes needed for marshalling
        /// an array of type byte (8, 2x32bits)
        /// </summary>
        /// <returns>Returns the default size of 8 bytes</returns>
        public int GetNativeDataSize()
        {
            // Four bytes of count plus four bytes of 32-bit pointer.
            return 8;
        }
    }
}
