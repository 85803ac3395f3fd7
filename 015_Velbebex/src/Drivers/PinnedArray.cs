using System;
using System.Runtime.InteropServices;

namespace Velbebex.Drivers
{
    /// <summary>
    /// A simple class to allow us to pin an array (default
    /// constructor) or allocate a pinned array (by simply
    /// asking for size).  This saves a load of boiler-plate
    /// code in driver examples.
    /// </summary>
    /// <typeparam name="T">Type to pin (or allocate if default constructor)</typeparam>
    public class PinnedArray<T>
    {
        #region Fields

        /// <summary>
        /// Held for the object's lifetime so the pinned array can't be collected while native code
        /// still holds its address.
        /// </summary>
        private T[] array;
        /// <summary>
        /// A default handle reports IsAllocated false, so IsPinned is false until Pin runs and
        /// again after UnPin frees it.
        /// </summary>
        private GCHandle handle;
	
		#endregion Fields

        #region Properties
        /// <summary>
        /// Get our underlying data array.
        /// </summary>
        public T[] Array { get { return array; } }

        /// <summary>
        /// The pinned array, under the name the device classes use.
        /// </summary>
        public T[] Target { get { return array; } }

        /// <summary>
        /// True if pinned.
        /// </summary>
        public bool IsPinned { get { return handle.IsAllocated; } }

		#endregion Properties

        #region Methods
        /// <summary>
        /// Allocates a pinned array of the specified length in elements.
        /// </summary>
        /// <param name="length">Number of elements.</param>
        public PinnedArray(int length)
            : this(new T[length])
        {
        }

        /// <summary>
        /// Pin our specified array (so that the actual array
        /// wont be cleaned-up by the GC).
        /// </summary>
        /// <param name="array">Array to pin.</param>
        public PinnedArray(T[] array)
        {
            this.array = array;
            // Pinning happens at construction, so GetPointer is valid right away; a caller who
            // pins again throws.
            this.Pin();
        }

        /// <summary>
        /// Destructor will automatically unpin to
        /// let the GC clean-up our data.
        /// </summary>
        ~PinnedArray()
        {
            // The check matters because UnPin throws when not pinned, and an exception escaping a
            // finalizer ends the process.
            if (IsPinned)
                UnPin();
        }

        /// <summary>
        /// Pin our data array.
        /// </summary>
        public void Pin()
        {
            if (this.IsPinned)
                throw new InvalidOperationException("Array is already pinned.");

            // Pinned handles only accept arrays of blittable element types; other element types
            // throw here.
            handle = GCHandle.Alloc(array, GCHandleType.Pinned);
        }

        /// <summary>
        /// Frees the pin so the GC may move or collect the array; any pointer taken before this
        /// becomes invalid.
        /// </summary>
        public void UnPin()
        {
            if (! this.IsPinned)
                throw new InvalidOperationException("Array is not pinned.");

            handle.Free();
        }

        /// <summary>
        /// Get a pointer to our data for use in
        /// Foreign Function Interface (FFI) code.
        /// </summary>
        public IntPtr GetPointer()
        {
            // Only meaningful while pinned; call it after Pin and stop using the result after
            // UnPin.
            return handle.AddrOfPinnedObject();
        }

		#endregion Methods
    }    
}
