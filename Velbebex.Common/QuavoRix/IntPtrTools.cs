using System;
using System.Runtime.InteropServices;

namespace QuavoRix
{
    /// <summary>
    /// Copies between managed values and unmanaged memory. The pointers that ToPtr returns come
    /// from Marshal.AllocHGlobal; the caller frees them with Marshal.FreeHGlobal.
    /// </summary>
    public static class IntPtrTools
    {
        /// <summary>
        /// Reads count consecutive elements of T starting at ptr. A count of 0 gives an empty array.
        /// </summary>
        public static T[] ToArray<T>(this IntPtr ptr, uint count)
        {
            var result = new T[count];
            if (count == 0)
                return result;
            if (ptr == IntPtr.Zero)
                throw new ArgumentNullException(nameof(ptr), $"A null pointer cannot hold {count} elements.");

            var elementSize = Marshal.SizeOf(typeof(T));
            for (var i = 0; i < count; i++)
                result[i] = (T)Marshal.PtrToStructure(ptr + (i * elementSize), typeof(T));
            return result;
        }

        public static T ToStruct<T>(this IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                throw new ArgumentNullException(nameof(ptr));
            return (T)Marshal.PtrToStructure(ptr, typeof(T));
        }

        /// <summary>
        /// Copies the value into newly allocated unmanaged memory.
        /// </summary>
        public static IntPtr ToPtr<T>(this T value) where T : struct
        {
            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(value, ptr, false);
            return ptr;
        }

        /// <summary>
        /// Copies the elements into newly allocated unmanaged memory with room for at least
        /// minimumElementCount elements; room beyond the elements is zeroed (a buffer the native
        /// side may fill up to that count). Nothing to allocate gives IntPtr.Zero.
        /// </summary>
        public static IntPtr ToPtr<T>(this T[] array, int minimumElementCount)
        {
            var elementCount = Math.Max(array?.Length ?? 0, minimumElementCount);
            if (elementCount <= 0)
                return IntPtr.Zero;

            var elementSize = Marshal.SizeOf(typeof(T));
            var size = elementCount * elementSize;
            var ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(new byte[size], 0, ptr, size);
            for (var i = 0; i < (array?.Length ?? 0); i++)
                Marshal.StructureToPtr(array[i], ptr + (i * elementSize), false);
            return ptr;
        }
    }
}
