/*
 * Implements IRp1210Library by forwarding each member, through late binding with
 * Type.InvokeMember, to one COM object created from a fixed CLSID in the constructor. The two
 * readonly fields are set once there and shared by every call. Plain calls pass their arguments in
 * an object array and unbox the returned value. Calls with text outputs put null placeholders in
 * the array, mark those slots by-ref with a ParameterModifier, and afterwards append the strings
 * the COM method wrote to the caller's StringBuilders. Dispose and the finalizer share one release
 * path, and isDisposed limits it to a single run.
 */
using System;
using System.Reflection;
using System.Text;
using RP1210;

internal sealed class Rp1210ComLibrary : IRp1210Library
{
    private readonly Type rp1210Type;
    private readonly object rp1210Instance;

    private bool isDisposed;

    public Rp1210ComLibrary()
    {
        // Looks up the COM class by its CLSID; the null check below turns a failed lookup into a
        // COMException before any instance is created.
        rp1210Type = Type.GetTypeFromCLSID(new Guid("78496DF8-A031-4922-A132-200E7A6DE93F"));
        if (rp1210Type == null)
        {
            throw new System.Runtime.InteropServices.COMException("COM Type was not registered.");  
        }

        // Every member below invokes methods on this one instance, so its state (such as whether a
        // library is open) is shared across calls.
        rp1210Instance = Activator.CreateInstance(rp1210Type);
    }

    /// <summary>
    /// Passes false, so the instance's own IDisposable.Dispose is skipped during finalization, but
    /// the COM reference is still released.
    /// </summary>
    ~Rp1210ComLibrary()
    {
        Dispose(false);
    }

    /// <summary>
    /// The unboxing cast needs the COM property to return a bool; any other boxed type throws
    /// InvalidCastException.
    /// </summary>
    public bool IsOpen => (bool)rp1210Type.InvokeMember("IsOpen", BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.Instance, null, rp1210Instance, new object[] { });

    public string LibraryFilename => (string)rp1210Type.InvokeMember("LibraryFilename", BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.Instance, null, rp1210Instance, new object[] { });

    public short ClientConnect(short nDeviceId, string fpchProtocol, int lSendBuffer, int lReceiveBuffer,
        short nIsAppPacketizingIncomingMessages)
    {
        // InvokeMember binds by position, so the array order must match the COM method's parameter
        // order; the result must come back as a boxed short for the cast to succeed.
        return (short)rp1210Type.InvokeMember("ClientConnect",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[]
                {nDeviceId, fpchProtocol, lSendBuffer, lReceiveBuffer, nIsAppPacketizingIncomingMessages});
    }

    public short ClientDisconnect(short nClientId)
    {
        return (short)rp1210Type.InvokeMember("ClientDisconnect",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[] { nClientId });
    }

    public void CloseLibrary()
    {
        rp1210Type.InvokeMember("CloseLibrary",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[] { });
    }

    public void Dispose()
    {
        Dispose(true);
        // The finalizer is suppressed because the COM reference has already been released here.
        GC.SuppressFinalize(this);
    }

    public short GetErrorMsg(short err_code, StringBuilder fpchMessage)
    {
        // Slot 1 starts as null and receives the message string written by the COM method.
        object[] args = { err_code, null };

        // Marking index 1 by-ref makes InvokeMember copy the value written by the callee back into
        // args[1]; without it the slot would stay null.
        var parameterModifiers = new ParameterModifier(args.Length)
        {
            [1] = true
        };

        // This overload takes the modifiers; the culture and named-parameter arguments are null,
        // so binding stays positional.
        var result = (short)rp1210Type.InvokeMember("GetErrorMsg",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance, args,
            new[] { parameterModifiers }, null, null);

        // Append keeps whatever the caller's builder already holds; a null string in the slot
        // appends nothing.
        fpchMessage.Append((string)args[1]);

        return result;
    }

    public short GetHardwareStatus(short nClientID, byte[] fpchClientInfo, short nInfoSize,
        short nBlockOnRequest)
    {
        return (short)rp1210Type.InvokeMember("GetHardwareStatus",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[]
                {nClientID, fpchClientInfo, nInfoSize, nBlockOnRequest});
    }

    public short GetLastErrorMsg(short err_code, out int sub_err_code, StringBuilder fpchMessage,
        short nClientID)
    {
        // Slots 1 and 2 receive the sub-error code and the message, while err_code and nClientID
        // are passed by value.
        object[] args = { err_code, null, null, nClientID };

        var parameterModifiers = new ParameterModifier(args.Length)
        {
            [1] = true,
            [2] = true
        };

        var result = (short)rp1210Type.InvokeMember("GetLastErrorMsg",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance, args,
            new[] { parameterModifiers }, null, null);

        // Unboxing to int succeeds only if the COM method wrote an int into slot 1; a null slot
        // throws NullReferenceException.
        sub_err_code = (int)args[1];

        fpchMessage.Append((string)args[2]);

        return result;
    }

    public void OpenLibrary(string filename)
    {
        rp1210Type.InvokeMember("OpenLibrary", BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance, new object[] { filename });
    }

    public short ReadDetailedVersion(short nAPIImplementationNumber, StringBuilder fpchAPIVersion,
        StringBuilder fpchDLLVersion, StringBuilder fpchFirmwareVersion)
    {
        // Only the implementation number is an input; slots 1 to 3 receive the API, DLL and
        // firmware version strings in that order.
        object[] args = { nAPIImplementationNumber, null, null, null };

        var parameterModifiers = new ParameterModifier(args.Length)
        {
            [1] = true,
            [2] = true,
            [3] = true
        };

        var result = (short)rp1210Type.InvokeMember("ReadDetailedVersion",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance, args,
            new[] { parameterModifiers }, null, null);

        fpchAPIVersion.Append((string)args[1]);
        fpchDLLVersion.Append((string)args[2]);
        fpchFirmwareVersion.Append((string)args[3]);

        return result;
    }

    public short ReadMessage(short nClientId, byte[] fpchAPIMessage, short nBufferSize, short nBlockOnSend)
    {
        return (short)rp1210Type.InvokeMember("ReadMessage",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[]
                {nClientId, fpchAPIMessage, nBufferSize, nBlockOnSend});
    }

    public short ReadVersion(StringBuilder fpchDLLMajorVersion, StringBuilder fpchDLLMinorVersion,
        StringBuilder fpchAPIMajorVersion, StringBuilder fpchAPIMinorVersion)
    {
        // All four arguments are outputs, so the array starts with four nulls and every slot is
        // marked by-ref below.
        object[] args = new object[4];

        var parameterModifiers = new ParameterModifier(args.Length)
        {
            [0] = true,
            [1] = true,
            [2] = true,
            [3] = true
        };

        var result = (short)rp1210Type.InvokeMember("ReadVersion",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance, args,
            new[] { parameterModifiers }, null, null);

        // The slot order (DLL major, DLL minor, API major, API minor) must match the builders'
        // order in the signature.
        fpchDLLMajorVersion.Append((string)args[0]);
        fpchDLLMinorVersion.Append((string)args[1]);
        fpchAPIMajorVersion.Append((string)args[2]);
        fpchAPIMinorVersion.Append((string)args[3]);

        return result;
    }

    /// <summary>
    /// The enum is converted to int before the call, so the COM side receives the command's numeric
    /// value; the result is unboxed as int.
    /// </summary>
    public int SendCommand(Rp1210Command command,short nClientId)
    {
        return (int)rp1210Type.InvokeMember("SendCommand",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[] {(int) command, nClientId});
    }

    public int SendCommand(Rp1210Command command, short nClientId, byte[] fpchClientCommand)
    {
        return (int)rp1210Type.InvokeMember("SendCommand",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[] { (int)command, nClientId, fpchClientCommand });
    }

    public int SendCommand(Rp1210Command command, short nClientId, byte[] fpchClientCommand,
        short nMessageSize)
    {
        return (int)rp1210Type.InvokeMember("SendCommand",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[] { (int)command, nClientId, fpchClientCommand, nMessageSize });
    }

    /// <summary>
    /// Unlike the enum overloads, this one passes the command number as a boxed short, so late
    /// binding sees a short argument type.
    /// </summary>
    public int SendCommand(short nCommandNumber, short nClientId)
    {
        return (int)rp1210Type.InvokeMember("SendCommand",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[] { nCommandNumber, nClientId });
    }

    public int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand)
    {
        return (int)rp1210Type.InvokeMember("SendCommand",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[] { nCommandNumber, nClientId, fpchClientCommand });
    }

    public int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand,
        short nMessageSize)
    {
        return (int)rp1210Type.InvokeMember("SendCommand",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[] { nCommandNumber, nClientId, fpchClientCommand, nMessageSize });
    }

    public short SendMessage(short nClientId, byte[] fpchClientMessage, short nNotifyStatusOnTx,
        short nBlockOnSend)
    {
        return (short)rp1210Type.InvokeMember("SendMessage",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, rp1210Instance,
            new object[] { nClientId, fpchClientMessage, nNotifyStatusOnTx, nBlockOnSend });
    }

    private void Dispose(bool disposing)
    {
        // Makes repeated calls, whether from Dispose or the finalizer, a no-op after the first.
        if (isDisposed)
        {
            return;
        }

        isDisposed = true;

        // Only an explicit Dispose call disposes the instance as IDisposable; the finalizer path
        // skips this.
        if (disposing && rp1210Instance is IDisposable disposable)
        {
            disposable.Dispose();
        }

        // ReleaseComObject decrements the runtime callable wrapper's reference count; the check
        // skips it when the instance is not a COM object.
        if (System.Runtime.InteropServices.Marshal.IsComObject(rp1210Instance))
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(rp1210Instance);
        }
    }
}
