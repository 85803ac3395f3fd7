/*
 * Holds a result record copied from unmanaged memory by the module event handler, which passes it
 * on through ResultNotification. Flags, ExtraFlags and Data read through stored native pointers
 * each time they are accessed.
 */
using System;
using QuavoRix;
using Velbebex.Automotive.Iso22900.Data;
using Velbebex.Automotive.Iso22900.Types;

namespace Velbebex.Automotive.Iso22900
{
    public readonly struct ResultData
    {
        /// <summary>
        /// Field order and types must match the native layout, because the struct is filled by
        /// copying raw memory.
        /// </summary>
        private readonly IntPtr pFlags;
        private readonly uint tainted;
        private readonly uint reserved1;
        private readonly IntPtr vParam;
        private readonly uint bufferSize;
        private readonly IntPtr buffer;
        private readonly uint userDataSize;
        private readonly IntPtr pUserData;

        internal ReceiveFlags Flags => (ReceiveFlags)pFlags.ToStruct<UInt32Marshal>().Value;

        internal uint FirstValue => tainted;

        internal uint SecondValue => reserved1;

        internal uint ExtraFlags => vParam.ToStruct<UInt32Marshal>().Value;

        internal uint ThirdValue => bufferSize;

        internal IntPtr Pointer => buffer;

        internal uint DataLength => userDataSize;

        /// <summary>
        /// Reads DataLength bytes starting at pUserData on every access.
        /// </summary>
        internal byte[] Data => pUserData.ToArray<byte>(DataLength);
    }
}
