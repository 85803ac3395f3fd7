/*
 * More driver structs in native field order. DualBufferInfo is a read-only command followed by two
 * length-and-pointer pairs. ItemArrayParameter and ElementArrayHolder each pair a count with a
 * pointer to an array of ModuleInfoNative or ParameterEntry, and they convert that array through
 * QuavoRix.IntPtrTools. Both holders set their command in a parameterless constructor, so a
 * default instance carries the enum's zero command instead.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Holds five fields read from native memory: the command, then a length and a pointer for a first
/// buffer and for a second. There is no constructor or setter, so the values come from marshaling
/// or stay zero.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal readonly struct DualBufferInfo : ICommandProvider
{
    private readonly IoControlCommand _command;

    private readonly uint _firstLength;

    private readonly IntPtr _firstPointer;

    private readonly uint _secondLength;

    private readonly IntPtr _secondPointer;

    /// <inheritdoc />
    public IoControlCommand Command
    {
        get
        {
            return this._command;
        }
    }

    internal uint FirstLength
    {
        get
        {
            return this._firstLength;
        }
    }

    internal IntPtr FirstPointer
    {
        get
        {
            return this._firstPointer;
        }
    }

    internal uint SecondLength
    {
        get
        {
            return this._secondLength;
        }
    }

    internal IntPtr SecondPointer
    {
        get
        {
            return this._secondPointer;
        }
    }

    /// <summary>
    /// Command and SecondPointer under the event item names the link's event handler reads.
    /// </summary>
    internal IoControlCommand EventType => this._command;

    internal IntPtr EventData => this._secondPointer;
}

[StructLayout(LayoutKind.Sequential)]
internal struct ItemArrayParameter : ICommandProvider
{
    private readonly IoControlCommand _command;

    private uint _count;

    private IntPtr _items;

    public ItemArrayParameter()
    {
        this._count = 0;
        this._items = IntPtr.Zero;
        this._command = IoControlCommand.ModuleId;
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
    /// Unlike the other holders, this setter reads value.Length before calling ToPtr. A null array
    /// therefore throws NullReferenceException before any conversion starts.
    /// </summary>
    internal ModuleInfoNative[] Items
    {
        readonly get
        {
            return QuavoRix.IntPtrTools.ToArray<ModuleInfoNative>(this._items, this.Count);
        }

        set
        {
            this._count = (uint)value.Length;
            this._items = QuavoRix.IntPtrTools.ToPtr<ModuleInfoNative>(value, 0);
        }
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct ElementArrayHolder : ICommandProvider
{
    private readonly IoControlCommand _command;
    private uint _count;
    private IntPtr _entries;

    public ElementArrayHolder()
    {
        this._count = 0;
        this._entries = IntPtr.Zero;
        this._command = IoControlCommand.ResourceStatus;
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
    /// Each ParameterEntry is three uints, or twelve bytes, so the native block spans Count times
    /// twelve bytes. For example, 4 entries cover 48 bytes.
    /// </summary>
    internal ParameterEntry[] Entries
    {
        readonly get
        {
            return QuavoRix.IntPtrTools.ToArray<ParameterEntry>(this._entries, this.Count);
        }

        set
        {
            this._entries = QuavoRix.IntPtrTools.ToPtr<ParameterEntry>(value, 0);
            this._count = (uint)value.Length;
        }
    }
}
