using System;

namespace QuavoRix
{
    public static class Global
    {
        /// <summary>
        /// True when every argument is non-null.
        /// </summary>
        public static bool Assigned<T1, T2>(T1 value1, T2 value2)
            => value1 != null && value2 != null;

        public static bool Assigned<T1, T2, T3>(T1 value1, T2 value2, T3 value3)
            => value1 != null && value2 != null && value3 != null;

        public static bool Assigned<T1, T2, T3, T4>(T1 value1, T2 value2, T3 value3, T4 value4)
            => value1 != null && value2 != null && value3 != null && value4 != null;

        /// <summary>
        /// Disposes the object, if any, and sets the variable to null.
        /// </summary>
        public static void DisposeAndNull<T>(ref T disposable) where T : class, IDisposable
        {
            var toDispose = disposable;
            disposable = null;
            toDispose?.Dispose();
        }
    }
}
