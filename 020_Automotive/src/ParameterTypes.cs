/*
 * Native-layout structs that are handed to the driver or read back from it. Every type here except
 * the element types ModuleInfoNative and IdPair starts with an IoControlCommand, so it can serve
 * as an ICommandProvider. The array holders store a count and a pointer, and their array
 * properties convert between a managed array and unmanaged memory through QuavoRix.IntPtrTools.
 * Because the getter passes Count along with the pointer, the count and the pointer have to change
 * together. The writable command structs fix their command in a parameterless constructor, while
 * the readonly structs have no setters at all and take their values from native memory.
 */
using System;
using System.Runtime.InteropServices;
using Velbebex.Automotive.Iso22900;

using Types = Velbebex.Automotive.Iso22900.Types;

/// <summary>
/// Holds a command, a count and a pointer in native order. It has no constructor or setter, so its
/// fields hold what marshaling from native memory wrote into them, or zero for a default value.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal readonly struct ReadOnlyCountPointer : ICommandProvider
{
    private readonly IoControlCommand _command;
    private readonly uint _count;
    private readonly IntPtr _pointer;

    /// <inheritdoc />
    public IoControlCommand Command
    {
        get
        {
            return this._command;
        }
    }

    internal uint Count
    {
        get
        {
            return this._count;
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

/// <summary>
/// Native layout is command, parameter id, data type, parameter class, then a pointer to the value
/// buffer. The field order must match the driver.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct PduParameterValue : ICommandProvider
{
    /// <summary>
    /// This field is readonly and set only in the constructor, so a constructed value keeps
    /// ComParameter as its command. The id, data type, class and value buffer are chosen through
    /// the setters.
    /// </summary>
    private readonly IoControlCommand _command;

    private uint _id;

    private ParameterDataType _dataType;

    private Types.PduParameterClass _parameterClass;

    /// <summary>
    /// The value buffer, laid out as DataType says.
    /// </summary>
    private IntPtr _valuePointer;

    /// <summary>
    /// Writing new PduParameterValue() runs this constructor and sets Command to ComParameter. A
    /// default(PduParameterValue) or an element of a new array skips the constructor, so its
    /// Command is the enum's zero value.
    /// </summary>
    public PduParameterValue()
    {
        this._id = 0;
        this._dataType = default(ParameterDataType);
        this._parameterClass = default(Types.PduParameterClass);
        this._valuePointer = IntPtr.Zero;
        this._command = IoControlCommand.ComParameter;
    }

    /// <inheritdoc />
    public readonly IoControlCommand Command
    {
        get
        {
            return this._command;
        }
    }

    internal uint Id
    {
        readonly get
        {
            return this._id;
        }

        set
        {
            this._id = value;
        }
    }

    internal ParameterDataType DataType
    {
        readonly get
        {
            return this._dataType;
        }

        set
        {
            this._dataType = value;
        }
    }

    internal Types.PduParameterClass ParameterClass
    {
        readonly get
        {
            return this._parameterClass;
        }

        set
        {
            this._parameterClass = value;
        }
    }

    /// <summary>
    /// The parameter class under the name ComParameter reads it by.
    /// </summary>
    internal readonly Types.PduParameterClass Type => this._parameterClass;

    /// <summary>
    /// The value pointer under its D-PDU API name, as ComParameter reads it.
    /// </summary>
    internal readonly IntPtr pData => this._valuePointer;

    /// <summary>
    /// This is the same field that pData returns. Setting it only replaces the stored pointer and
    /// frees nothing, so whoever allocated the buffer still owns it and must keep it alive while
    /// the driver reads it.
    /// </summary>
    internal IntPtr Data
    {
        readonly get
        {
            return this._valuePointer;
        }

        set
        {
            this._valuePointer = value;
        }
    }
}

/// <summary>
/// Holds the resource conflict result, a count of IdPair entries followed by a pointer to them. The
/// constructor fixes the command as ResourceConflict.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct PairArrayHolder : ICommandProvider
{
    private readonly IoControlCommand _command;

    private uint _count;

    private IntPtr _pairs;

    public PairArrayHolder()
    {
        this._count = 0;
        this._pairs = IntPtr.Zero;
        this._command = IoControlCommand.ResourceConflict;
    }

    /// <inheritdoc />
    public readonly IoControlCommand Command
    {
        get
        {
            return this._command;
        }
    }

    internal readonly uint Count
    {
        get
        {
            return this._count;
        }
    }

    /// <summary>
    /// Reading goes through ToArray with the stored pointer and Count, so both must describe the
    /// same block. The setter keeps them in step by storing value.Length right after ToPtr: a
    /// two-element array gives a Count of 2, and an empty array gives 0. The pointer it replaces is
    /// overwritten here, not released.
    /// </summary>
    internal IdPair[] Pairs
    {
        readonly get
        {
            return QuavoRix.IntPtrTools.ToArray<IdPair>(this._pairs, this.Count);
        }

        set
        {
            this._pairs = QuavoRix.IntPtrTools.ToPtr<IdPair>(value, 0);
            this._count = (uint)value.Length;
        }
    }
}

/// <summary>
/// The unique response identifier table (item 0x1700): an array of MarshalBlock entries, one per
/// ECU response identifier.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ResponseArrayHolder : ICommandProvider
{
    private readonly IoControlCommand _command;
    private uint _count;
    private IntPtr _blocks;

    public ResponseArrayHolder()
    {
        this._count = 0;
        this._blocks = IntPtr.Zero;
        this._command = IoControlCommand.UniqueResponseIdTable;
    }

    /// <inheritdoc />
    public readonly IoControlCommand Command
    {
        get
        {
            return this._command;
        }
    }

    internal readonly uint Count
    {
        get
        {
            return this._count;
        }
    }

    /// <summary>
    /// Works like PairArrayHolder.Pairs but with MarshalBlock entries. Each entry carries its own
    /// pointer to com parameters, which this holder neither reads nor frees.
    /// </summary>
    internal MarshalBlock[] Entries
    {
        readonly get
        {
            return QuavoRix.IntPtrTools.ToArray<MarshalBlock>(this._blocks, this.Count);
        }

        set
        {
            this._blocks = QuavoRix.IntPtrTools.ToPtr<MarshalBlock>(value, 0);
            this._count = (uint)value.Length;
        }
    }
}

/// <summary>
/// One element of the ItemArrayParameter list: a type id, a handle, two ANSI C strings and the
/// device status. When the struct is marshaled from native memory, the LPStr fields become managed
/// strings. Only the two ids have setters.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ModuleInfoNative
{
    private uint _moduleTypeId;

    private uint _moduleHandle;

    [MarshalAs(UnmanagedType.LPStr)]
    private readonly string _vendorModuleName;

    [MarshalAs(UnmanagedType.LPStr)]
    private readonly string _vendorAdditionalInfo;

    private readonly Types.PduStatus _deviceStatus;

    internal uint ModuleTypeId
    {
        readonly get
        {
            return this._moduleTypeId;
        }

        set
        {
            this._moduleTypeId = value;
        }
    }

    /// <summary>
    /// The module handle.
    /// </summary>
    internal uint VModuleId
    {
        readonly get
        {
            return this._moduleHandle;
        }

        set
        {
            this._moduleHandle = value;
        }
    }

    internal readonly string PVendorModuleName
    {
        get
        {
            return this._vendorModuleName;
        }
    }

    internal readonly string PVendorAdditionalInfo
    {
        get
        {
            return this._vendorAdditionalInfo;
        }
    }

    internal readonly Types.PduStatus DeviceStatus
    {
        get
        {
            return this._deviceStatus;
        }
    }
}

/// <summary>
/// Element of PairArrayHolder, made of two 32-bit words, an id and a length. It has no setters.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal readonly struct IdPair
{
    private readonly uint _id;

    private readonly uint _length;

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
}
