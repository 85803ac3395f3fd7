/*
 * Plain native records exchanged with the driver, a static decoder for packed version and date
 * words, and NativeRequest, the one type here that owns unmanaged memory. ResponseBlock,
 * ConfigBlock, ReadOnlyHandle, MarshalBlock, ExtendedBuffer and NestedBuffer only store or expose
 * pointers; they never allocate or free them. The Flags and ExpectedResponses setters of
 * NativeRequest free the buffer they replace and then store a new one from QuavoRix.IntPtrTools.
 * Dispose frees whatever buffers are current, so a request must be disposed exactly once, after
 * the driver no longer needs it.
 */
using System;
using System.Runtime.InteropServices;
using Velbebex.Automotive.Iso22900;

/// <summary>
/// Holds a length, flags and a pointer as three sequential fields. The setters just store values,
/// so the caller keeps ownership of the buffer behind Pointer and must keep Length matching it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ResponseBlock
{
    private uint _length;

    private uint _flags;

    private IntPtr _pointer;

    internal uint Length
    {
        readonly get
        {
            return this._length;
        }

        set
        {
            this._length = value;
        }
    }

    internal uint Flags
    {
        readonly get
        {
            return this._flags;
        }

        set
        {
            this._flags = value;
        }
    }

    internal IntPtr Pointer
    {
        readonly get
        {
            return this._pointer;
        }

        set
        {
            this._pointer = value;
        }
    }
}

/// <summary>
/// Has the same fields and layout as ResponseBlock but is a distinct type, so one cannot be passed
/// where the other is expected.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ConfigBlock
{
    private uint _length;
    private uint _flags;
    private IntPtr _pointer;

    internal uint Length
    {
        readonly get
        {
            return this._length;
        }

        set
        {
            this._length = value;
        }
    }

    internal uint Flags
    {
        readonly get
        {
            return this._flags;
        }

        set
        {
            this._flags = value;
        }
    }

    internal IntPtr Pointer
    {
        readonly get
        {
            return this._pointer;
        }

        set
        {
            this._pointer = value;
        }
    }
}

/// <summary>
/// Holds an id, a length and a pointer read from native memory. With no setters, its values come
/// from marshaling or stay zero for a default value.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal readonly struct ReadOnlyHandle
{
    private readonly uint _id;
    private readonly uint _length;
    private readonly IntPtr _pointer;

    internal uint Id
    {
        get
        {
            return this._id;
        }
    }

    internal uint Length
    {
        get
        {
            return this._length;
        }
    }

    internal IntPtr Pointer
    {
        get
        {
            return this._pointer;
        }
    }
}

internal static class VersionCodec
{
    /// <summary>
    /// Reads the top three bytes as major, minor and patch and ignores the lowest byte. For
    /// example, 0x01020300 gives 1.2.3, and 0x010203FF gives the same. Each part is at most 255, so
    /// the Version constructor never receives a negative value.
    /// </summary>
    internal static Version FromPackedVersion(uint numericVersion)
    {
        uint major = (numericVersion >> 24);
        int minor = (int)((numericVersion >> 16) & 0xFF);
        int patch = (int)((numericVersion >> 8) & 0xFF);
        return new Version((int)major, minor, patch);
    }

    /// <summary>
    /// Splits the bytes the same way, but the top byte counts years after 1970, so a top byte of 0
    /// means 1970. A month or day byte of 0, a month above 12 or a day past the month's end makes
    /// the DateTime constructor throw ArgumentOutOfRangeException. The lowest byte is ignored.
    /// </summary>
    internal static DateTime FromPackedDate(uint date)
    {
        uint year = 1970 + (date >> 24);
        int month = (int)((date >> 16) & 0xFF);
        int day = (int)((date >> 8) & 0xFF);
        return new DateTime((int)year, month, day);
    }
}

/// <summary>
/// Request layout handed to the driver. It owns the unmanaged flag and expected-response buffers
/// and releases both in Dispose.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct NativeRequest : IDisposable
{
    private uint _sendFrequency;
    private int _sendNumber;
    private int _receiveNumber;
    private uint _temporaryParameterUpdate;
    /// <summary>
    /// An owned unmanaged buffer holding one UInt32Marshal. It is IntPtr.Zero until Flags is first
    /// set.
    /// </summary>
    private IntPtr _transmitFlags;
    private uint _responseCount;
    /// <summary>
    /// An owned unmanaged array of _responseCount ExpectedResponseData entries. It is IntPtr.Zero
    /// until ExpectedResponses is first set.
    /// </summary>
    private IntPtr _expectedResponses;

    /// <summary>
    /// The cycle time between sends.
    /// </summary>
    internal uint SendFrequency
    {
        readonly get
        {
            return this._sendFrequency;
        }

        set
        {
            this._sendFrequency = value;
        }
    }

    internal int SendNumber
    {
        readonly get
        {
            return this._sendNumber;
        }

        set
        {
            this._sendNumber = value;
        }
    }

    internal int ReceiveNumber
    {
        readonly get
        {
            return this._receiveNumber;
        }

        set
        {
            this._receiveNumber = value;
        }
    }

    internal uint TemporaryParameterUpdate
    {
        readonly get
        {
            return this._temporaryParameterUpdate;
        }

        set
        {
            this._temporaryParameterUpdate = value;
        }
    }

    /// <summary>
    /// The transmit flags.
    /// </summary>
    internal UInt32Marshal Flags
    {
        // Reads the struct back from the owned buffer, so it reflects the value most recently set.
        readonly get
        {
            return QuavoRix.IntPtrTools.ToStruct<UInt32Marshal>(this._transmitFlags);
        }

        set
        {
            // Releases the earlier flag buffer before allocating the new one, so repeated assignment
            // does not leak.
            if (this._transmitFlags != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this._transmitFlags);
            }

            // The flags are copied into newly allocated unmanaged memory, so later changes to the
            // value passed in do not reach the driver.
            this._transmitFlags = QuavoRix.IntPtrTools.ToPtr<UInt32Marshal>(value);
        }
    }

    internal readonly uint ResponseCount
    {
        get
        {
            return this._responseCount;
        }
    }

    /// <summary>
    /// The getter reads _responseCount entries from the owned buffer. The setter frees the old
    /// array before storing the new pointer, so the pointer and the count are replaced together. An
    /// empty array leaves a count of 0.
    /// </summary>
    internal ExpectedResponseData[] ExpectedResponses
    {
        readonly get
        {
            return QuavoRix.IntPtrTools.ToArray<ExpectedResponseData>(this._expectedResponses, this._responseCount);
        }

        set
        {
            if (this._expectedResponses != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this._expectedResponses);
            }

            this._expectedResponses = QuavoRix.IntPtrTools.ToPtr<ExpectedResponseData>(value, 0);
            this._responseCount = (uint)value.Length;
        }
    }

    /// <summary>
    /// Frees both owned buffers. FreeHGlobal does nothing for IntPtr.Zero, so a request whose
    /// buffers were never set can still be disposed. The fields are not reset, and any copy of this
    /// struct holds the same pointers. After this call, neither this value nor any copy may read
    /// the buffers or dispose them again.
    /// </summary>
    public readonly void Dispose()
    {
        Marshal.FreeHGlobal(this._expectedResponses);
        Marshal.FreeHGlobal(this._transmitFlags);
    }
}

/// <summary>
/// One entry of the unique response identifier table (ResponseArrayHolder): the response id, the
/// number of com parameters and a pointer to them.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct MarshalBlock
{
    private uint _uniqueRespId;
    private uint _numParams;
    private IntPtr _parameters;

    internal uint UniqueRespId
    {
        readonly get
        {
            return this._uniqueRespId;
        }

        set
        {
            this._uniqueRespId = value;
        }
    }

    internal uint NumParams
    {
        readonly get
        {
            return this._numParams;
        }

        set
        {
            this._numParams = value;
        }
    }

    /// <summary>
    /// Points to NumParams com parameter entries. The setter only stores the pointer, so the caller
    /// allocates that memory, keeps it alive and frees it.
    /// </summary>
    internal IntPtr Parameters
    {
        readonly get
        {
            return this._parameters;
        }

        set
        {
            this._parameters = value;
        }
    }
}

/// <summary>
/// Error event payload read from native memory: an EventError code followed by a 32-bit extra-info
/// word.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal readonly struct ErrorEvent
{
    private readonly EventError _error;
    private readonly uint _code;

    internal EventError ErrorCode
    {
        get
        {
            return this._error;
        }
    }

    internal uint ExtraInfo
    {
        get
        {
            return this._code;
        }
    }
}

/// <summary>
/// A size word followed by four inline bytes. ByValArray with SizeConst 4 places the byte array
/// inside the struct instead of storing a pointer to it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct UInt32Marshal
{
    private uint _size;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.U1)]
    private byte[] _bytes;

    /// <summary>
    /// Converts in machine byte order in both directions, so a set followed by a get returns the
    /// same number. On a default instance _bytes is null, and the getter throws
    /// ArgumentNullException.
    /// </summary>
    internal uint Value
    {
        readonly get
        {
            return BitConverter.ToUInt32(this._bytes, 0);
        }

        // Sets _size to 4, the byte count of a uint. On a little-endian machine, a value of 1
        // gives the bytes 01 00 00 00.
        set
        {
            this._bytes = BitConverter.GetBytes(value);
            this._size = 4;
        }
    }

    /// <summary>
    /// The value under the name the link code sets transmit flags by.
    /// </summary>
    internal uint TxFlags
    {
        readonly get => this.Value;
        set => this.Value = value;
    }
}

/// <summary>
/// An InfoCode followed by a 32-bit number, read from native memory. It has no setters.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal readonly struct PinRecord
{
    private readonly InfoCode _record;
    private readonly uint _number;

    internal InfoCode Record
    {
        get
        {
            return this._record;
        }
    }

    /// <summary>
    /// Record under the names the link's and the API's event handlers read it by.
    /// </summary>
    internal InfoCode ResStatus => this._record;

    internal InfoCode Change => this._record;

    internal uint Number
    {
        get
        {
            return this._number;
        }
    }
}

/// <summary>
/// Flags, a length, a count and a pointer in native order. The setters only store values, so
/// whoever sets Pointer owns that memory.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ExtendedBuffer
{
    private uint _flags;
    private uint _length;
    private uint _count;
    private IntPtr _pointer;

    internal uint Flags
    {
        readonly get
        {
            return this._flags;
        }

        set
        {
            this._flags = value;
        }
    }

    internal uint Length
    {
        readonly get
        {
            return this._length;
        }

        set
        {
            this._length = value;
        }
    }

    internal uint Count
    {
        readonly get
        {
            return this._count;
        }

        set
        {
            this._count = value;
        }
    }

    internal IntPtr Pointer
    {
        readonly get
        {
            return this._pointer;
        }

        set
        {
            this._pointer = value;
        }
    }
}

/// <summary>
/// Three uints in twelve bytes: an index, a value and a reserved word. The reserved word has no
/// setter, so it stays zero unless the struct is read from native memory.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ParameterEntry
{
    private uint _index;
    private uint _value;
    private readonly uint _reserved;

    internal uint Index
    {
        readonly get
        {
            return this._index;
        }

        set
        {
            this._index = value;
        }
    }

    internal uint Value
    {
        readonly get
        {
            return this._value;
        }

        set
        {
            this._value = value;
        }
    }

    internal readonly uint Reserved
    {
        get
        {
            return this._reserved;
        }
    }
}

/// <summary>
/// Same shape as ExtendedBuffer, except the first word is a StructFieldType rather than raw flags.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct NestedBuffer
{
    private StructFieldType _structType;

    private uint _length;

    private uint _count;

    private IntPtr _pointer;

    internal StructFieldType StructType
    {
        readonly get
        {
            return this._structType;
        }

        set
        {
            this._structType = value;
        }
    }

    internal uint Length
    {
        readonly get
        {
            return this._length;
        }

        set
        {
            this._length = value;
        }
    }

    internal uint Count
    {
        readonly get
        {
            return this._count;
        }

        set
        {
            this._count = value;
        }
    }

    internal IntPtr Pointer
    {
        readonly get
        {
            return this._pointer;
        }

        set
        {
            this._pointer = value;
        }
    }
}
