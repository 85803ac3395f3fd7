namespace Velbebex.Drivers
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Lightweight typed handle implementation for unmanaged resources.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 2)]
    public struct DriverHandle : IDisposable
    {
        /// <summary>
        /// The native driver passes a 16-bit handle, so this struct is exactly two bytes with no
        /// padding and marshals as a short.
        /// </summary>
        private short Value;

        /// <summary>
        /// Only code in this assembly can build a handle; value 0 stands for a closed handle or,
        /// for some calls, the most recently opened unit.
        /// </summary>
        internal DriverHandle(short value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="DriverHandle" /> is closed.
        /// </summary>
        /// <value><c>true</c> if closed; otherwise, <c>false</c>.</value>
        public bool IsClosed
        {
            get { return Value == 0; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="DriverHandle" /> is invalid.
        /// </summary>
        /// <value><c>true</c> if the handle is closed or invalid; otherwise, <c>false</c>.</value>
        public bool IsInvalid
        {
            // Negative values count as invalid as well as zero, so a failed open that returns a
            // negative handle is rejected here.
            get { return Value <= 0; }
        }

        /// <summary>
        /// Close the driver connection.
        /// </summary>
        public void Close()
        {
            // This only clears the local value and does not call the driver's close function, so
            // the unit stays open until CloseUnit is called.
            Release();
        }

        /// <summary>
        /// Because this is a struct, disposing a copy clears only that copy; other copies keep the
        /// old value.
        /// </summary>
        void IDisposable.Dispose()
        {
            Release();
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified <see cref="System.Object">Object</see> instance.
        /// </summary>
        /// <returns>
        /// true if value is an instance of <see cref="DriverHandle"/> and equals the value of this instance; otherwise, false.
        /// </returns>
        /// <param name="obj">An object to compare to this instance, or null. </param>
        public override bool Equals(object obj)
        {
            // Two handles are equal when their 16-bit values match, so a closed handle equals any
            // other closed one.
            return obj is DriverHandle && Value.Equals(((DriverHandle)obj).Value);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Resets the handle value to mark it as closed.
        /// </summary>
        private void Release()
        {
            Value = 0;
        }
    }
}
