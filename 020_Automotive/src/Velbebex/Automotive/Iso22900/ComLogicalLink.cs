/*
 * Wraps one native D-PDU logical link handle that belongs to a module and drives it through
 * delegates fetched from the API function library. Native return codes become exceptions via
 * PduApiException.ThrowIfError, and most public members first check IsDestroyed. Buffers handed
 * back by native getters are released with DestroyItem in finally blocks, so they are freed
 * whether or not the call failed. The constructor registers RaiseEvent as the link's callback, and
 * RaiseEvent drains queued event items into .NET events. Teardown runs through Dispose or the
 * finalizer: it disconnects if needed, unregisters the callback, destroys the native link and
 * raises Destroyed at most once.
 */
using Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Velbebex.Automotive.Iso22900.Types;
using QuavoRix;

namespace Velbebex.Automotive.Iso22900;

public sealed class ComLogicalLink : IDisposable
{
    private Module module;

    /// <summary>
    /// Cleared by SendDestroyEvents and Dispose, and public members check IsDestroyed before they
    /// use it.
    /// </summary>
    private Iso22900Api ecuApi;

    private bool isDestroyed;

    /// <summary>
    /// Tracks only Connect and Disconnect calls made through this object that succeeded; teardown
    /// reads it to decide whether to disconnect first.
    /// </summary>
    private bool isConnected;

    private readonly uint handle;

    /// <summary>
    /// Set once Dispose(bool) has completed a run, so later Dispose calls and the finalizer do
    /// nothing.
    /// </summary>
    private bool readonlyDispose;

    /// <summary>
    /// Maps short names to parameter descriptions, filled from the module description file in the
    /// constructor; the string overloads of GetComParameter and SetComParameter resolve names
    /// through it.
    /// </summary>
    private readonly Dictionary<string, ComParam> commParams = new Dictionary<string, ComParam>();

    /// <summary>
    /// Kept in a field so the delegate handed to native code stays reachable for as long as this
    /// object lives, because a delegate referenced only from native code can be collected by the
    /// garbage collector.
    /// </summary>
    private readonly Iso22900Api.PDUEventCallbackFunction eventCallback;

    public event EventHandler? Destroyed;

    /// <summary>
    /// This event and those below it, apart from Destroyed, are raised from RaiseEvent while it
    /// drains the native event queue.
    /// </summary>
    public event EventHandler? ResourceLockChanged;

    public event EventHandler? PhysicalComParameterChanged;

    public event EventHandler<ComPrimitiveStateChangedEventArgs>? ComPrimitiveStateChanged;

    public event EventHandler<ComLogicalLinkStateChangedEventArgs>? StateChanged;

    public event EventHandler<ErrorEventArgs>? ErrorNotification;

    public event EventHandler<ResultEventArgs>? ResultNotification;

    public bool IsDestroyed
    {
        get
        {
            return isDestroyed;
        }
        private set
        {
            isDestroyed = value;
        }
    }

    public bool IsConnected
    {
        get
        {
            return isConnected;
        }
        private set
        {
            isConnected = value;
        }
    }

    internal uint LinkId => handle;

    private bool ReadonlyDispose
    {
        get
        {
            return readonlyDispose;
        }
        set
        {
            readonlyDispose = value;
        }
    }

    internal ComLogicalLink(uint handle, Module module, Iso22900Api ecuApi)
    {
        this.handle = handle;
        this.ecuApi = ecuApi;
        this.module = module;
        ModuleDescriptionFile moduleDescriptionFile = this.ecuApi.GetModuleDescriptionFile();
        // Dictionary.Add throws on a repeated short name, so a description file with duplicate
        // names makes construction fail.
        foreach (ComParam item in moduleDescriptionFile.CommunicationParameters)
        {
            commParams.Add(item.ShortName, item);
        }

        eventCallback = new Iso22900Api.PDUEventCallbackFunction(RaiseEvent);
        // A failed registration throws out of the constructor.
        PduApiException.ThrowIfError(this.ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDURegisterEventCallback>()(this.module.Information.Handle, this.LinkId, eventCallback));
    }

    /// <summary>
    /// The finalizer runs the same teardown as Dispose, including native calls that may throw;
    /// their exceptions are dropped here so they cannot end the process on the finalizer thread.
    /// </summary>
    ~ComLogicalLink()
    {
        try
        {
            Dispose(disposing: false);
        }
        catch (Exception)
        {
        }
    }

    [DebuggerStepThrough]
    public ObjectStatus GetStatus()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);
        Velbebex.Automotive.Iso22900.Types.PduStatus status;
        uint history;
        uint historyCount;
        PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetStatus>()(module.Information.Handle, LinkId, uint.MaxValue, out status, out history, out historyCount));
        return new ObjectStatus(status, history, historyCount);
    }

    [DebuggerStepThrough]
    public ErrorInfo GetLastError()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);
        EventError error;
        uint errorHandle;
        uint errorCode;
        uint vendorSpecificErrorCode;
        // ErrorInfo takes the outputs in a different order than the native call returns them:
        // error, code, vendor code, then handle.
        PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetLastError>()(module.Information.Handle, LinkId, out error, out errorHandle, out errorCode, out vendorSpecificErrorCode));
        return new ErrorInfo(error, errorCode, vendorSpecificErrorCode, errorHandle);
    }

    [DebuggerStepThrough]
    public IDictionary<uint, IEnumerable<ComParameter>> GetUniqueResponseIdentifierTable()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);
        // The native call allocates the table, and the finally below releases it after the entries
        // have been converted.
        PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetUniqueRespIdTable>()(module.Information.Handle, LinkId, out var ptrToCommParams));
        // Only one table struct is read from the pointer; its Entries carry the per-identifier
        // parameter arrays.
        UniqueRespIdTable table = IntPtrTools.ToArray<UniqueRespIdTable>(ptrToCommParams, 1u).First();
        try
        {
            Dictionary<uint, IEnumerable<ComParameter>> tables = new Dictionary<uint, IEnumerable<ComParameter>>();
            {
                foreach (UniqueRespIdEntry item in table.Entries)
                {
                    IEnumerable<ComParamStruct> comParams = IntPtrTools.ToArray<ComParamStruct>(item.Parameters, item.NumParams);
                    // Dictionary.Add throws if two entries share a UniqueRespId.
                    tables.Add(item.UniqueRespId, comParams.Select(ComParameter.CreateFromStruct));
                }

                return tables;
            }
        }
        finally
        {
            ecuApi.DestroyItem(ptrToCommParams);
        }
    }

    [DebuggerStepThrough]
    public ComParameter GetComParameter(uint parameterId)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);

        // The call is made before the try, so the buffer it returns is released in finally even
        // when the return code is an error and ThrowIfError throws.
        DpduReturnCode error = ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetComParam>()(module.Information.Handle, LinkId, parameterId, out var bufferPointer);

        try
        {
            PduApiException.ThrowIfError(error);
            ComParamStruct comParams = IntPtrTools.ToStruct<ComParamStruct>(bufferPointer);
            // CreateFromStruct chooses the ComParameter<T> that matches the struct's DataType.
            return ComParameter.CreateFromStruct(comParams);
        }
        finally
        {
            ecuApi.DestroyItem(bufferPointer);
        }
    }

    [DebuggerStepThrough]
    public ComParameter GetComParameter(string parameterShortName)
    {
        // Names are looked up in the table built by the constructor, and an unknown name throws
        // before any native call; the destroyed check happens in the id overload.
        if (!commParams.TryGetValue(parameterShortName, out var value))
        {
            throw new ArgumentException("The parameter short name was not valid.");
        }
        uint id = value.Id;
        return GetComParameter(id);
    }

    [DebuggerStepThrough]
    public ComParameter<T> GetComParameter<T>(uint parameterId)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);

        DpduReturnCode error = ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetComParam>()(module.Information.Handle, LinkId, parameterId, out var bufferPointer);

        try
        {
            PduApiException.ThrowIfError(error);
            ComParamStruct comParams = IntPtrTools.ToStruct<ComParamStruct>(bufferPointer);
            // Here T is whatever the caller chose, unlike the untyped overload, which picks the
            // type from the struct's DataType.
            return new ComParameter<T>(comParams);
        }
        finally
        {
            ecuApi.DestroyItem(bufferPointer);
        }
    }

    [DebuggerStepThrough]
    public void SetUniqueResponseIdentifierTable(uint responseIdentifier, IEnumerable<ComParameter> table)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);

        // Each parameter goes through ToStruct, which fills Data from GetNativeValue.
        ComParamStruct[] comParams = table.Select((ComParameter x) => x.ToStruct()).ToArray();
        IntPtr mainPtr = IntPtr.Zero;

        try
        {
            IntPtr entryParamsPtr = IntPtrTools.ToPtr<ComParamStruct>(comParams, 0);

            // The table holds exactly one entry pointing at the marshalled array; for example,
            // three parameters give NumParams 3.
            UniqueRespIdEntry tableEntry = new UniqueRespIdEntry
            {
                UniqueRespId = responseIdentifier,
                NumParams = (uint)comParams.Length,
                Parameters = entryParamsPtr
            };

            UniqueRespIdTable mainTable = new UniqueRespIdTable
            {
                Entries = new UniqueRespIdEntry[1] { tableEntry }
            };
            mainPtr = IntPtrTools.ToPtr<UniqueRespIdTable>(mainTable);
            PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUSetUniqueRespIdTable>()(module.Information.Handle, LinkId, mainPtr));
        }
        finally
        {
            ecuApi.DestroyItem(mainPtr);
        }
    }

    [DebuggerStepThrough]
    public void SetComParameter(ComParameter parameter)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);

        // The current parameter is read from the link first, so id, class and data type come from
        // the link's own struct and only Data is replaced with the caller's value.
        DpduReturnCode error = ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetComParam>()(module.Information.Handle, LinkId, parameter.Id, out var bufferPointer);
        IntPtr commParamBufferPtr = IntPtr.Zero;

        try
        {
            PduApiException.ThrowIfError(error);
            ComParamStruct param = IntPtrTools.ToStruct<ComParamStruct>(bufferPointer);
            param.Data = parameter.GetNativeValue();
            commParamBufferPtr = IntPtrTools.ToPtr<ComParamStruct>(param);
            error = ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUSetComParam>()(module.Information.Handle, LinkId, commParamBufferPtr);
            PduApiException.ThrowIfError(error);
        }
        finally
        {
            // Both the buffer the link returned and the buffer marshalled for the set call are
            // released here, whether or not either call failed.
            ecuApi.DestroyItem(bufferPointer);
            ecuApi.DestroyItem(commParamBufferPtr);
        }
    }

    [DebuggerStepThrough]
    public void SetComParameter(string shortName, object value)
    {
        // Reads the parameter by name, changes its value in managed form, then writes it back
        // through the object overload; one call therefore makes two native reads and one write.
        ComParameter comParameter = GetComParameter(shortName);
        comParameter.SetValue(value);
        SetComParameter(comParameter);
    }

    [DebuggerStepThrough]
    public void Connect()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);
        PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUConnect>()(module.Information.Handle, LinkId));
        // The flag changes only after the native call succeeds; a failing call throws and leaves
        // it as it was.
        IsConnected = true;
    }

    [DebuggerStepThrough]
    public void Disconnect()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);
        PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUDisconnect>()(module.Information.Handle, LinkId));
        IsConnected = false;
    }

    [DebuggerStepThrough]

    public void LockResource(LockFlags lockMask)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);
        // The LockFlags value reaches the native API as its raw uint bits.
        PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDULockResource>()(module.Information.Handle, LinkId, (uint)lockMask));
    }

    [DebuggerStepThrough]
    public void UnlockResource(LockFlags lockMask)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);
        PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUUnlockResource>()(module.Information.Handle, LinkId, (uint)lockMask));
    }

    /// <summary>
    /// The payload and the response descriptions are marshalled into unmanaged buffers that exist
    /// only during the native start call; the returned primitive handle is wrapped with this link's
    /// id and module handle in a new ComPrimitive.
    /// </summary>
    public ComPrimitive StartComPrimitive(ComPrimitiveType type, byte[] comPrimitiveData, ExpectedResponseData[] expectedResponse, TransmitFlags txFlags = TransmitFlags.None, int sendCycleCount = 1, int receiveCycleCount = -2, uint sendFrequency = 250u, bool useTemporaryComParameterUpdate = false)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(IsDestroyed);
        TransmitFlagsStruct flags = new TransmitFlagsStruct
        {
            TxFlags = (uint)txFlags
        };
        ComPrimitiveStruct rawData = new ComPrimitiveStruct
        {
            ExpectedResponses = expectedResponse,
            Flags = flags,
            SendNumber = sendCycleCount,
            ReceiveNumber = receiveCycleCount,
            SendFrequency = sendFrequency,
            TemporaryParameterUpdate = Convert.ToUInt32(useTemporaryComParameterUpdate)
        };
        IntPtr rawDataPtr = IntPtrTools.ToPtr<ComPrimitiveStruct>(rawData);
        IntPtr bufferPtr = IntPtrTools.ToPtr<byte>(comPrimitiveData, 0);
        try
        {
            PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUStartComPrimitive>()(module.Information.Handle, LinkId, type, (uint)comPrimitiveData.Length, bufferPtr, rawDataPtr, IntPtr.Zero, out var comPrimitiveHandle));
            return new ComPrimitive(ecuApi, comPrimitiveHandle, LinkId, module.Information.Handle);
        }
        finally
        {
            // Both marshalled buffers are freed and rawData is disposed whether the start call
            // succeeded or threw.
            Marshal.FreeHGlobal(bufferPtr);
            Marshal.FreeHGlobal(rawDataPtr);
            rawData.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        // If Dispose(true) throws, this line is skipped, and the finalizer can still attempt
        // teardown later.
        GC.SuppressFinalize(this);
    }

    [DebuggerStepThrough]
    private void SendDestroyEvents()
    {
        // Returns early so that the native link is destroyed and Destroyed is raised at most once.
        if (IsDestroyed)
        {
            return;
        }

        if (IsConnected)
        {
            // Runs while IsDestroyed is still false, so Disconnect's own destroyed check passes.
            Disconnect();
        }
        // Passing null detaches RaiseEvent, and this happens before destruction, while the link
        // handle is still valid.
        PduApiException.ThrowIfError(this.ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDURegisterEventCallback>()(this.module.Information.Handle, this.LinkId, null));
        PduApiException.ThrowIfError(ecuApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUDestroyComLogicalLink>()(module.Information.Handle, LinkId));
        ecuApi = null;
        // Set only after both native calls succeed; if either throws, the object stays live and a
        // later Dispose retries, skipping Disconnect when it already went through.
        IsDestroyed = true;
        this.Destroyed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Each native notification starts a loop that pulls this link's event items one at a time
    /// until the API reports NoEventItems, and translates each item by its type; the callback's own
    /// arguments are not read.
    /// </summary>
    private void RaiseEvent(LinkMode eventType, uint clientConnectionHandle, uint objectHandle, IntPtr userDefData, IntPtr callbackData)
    {
        // The local keeps the loop on one API reference even if teardown clears the field in the
        // meantime.
        Iso22900Api api = ecuApi;
        DpduReturnCode error;
        do
        {
            error = api.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetEventItem>()(module.Information.Handle, LinkId, out var data);
            try
            {
                if (error == DpduReturnCode.NoEventItems)
                {
                    // In a do-while, continue jumps to the condition, which is false for
                    // NoEventItems, so the loop ends; the finally block still runs for this pass.
                    continue;
                }
                PduApiException.ThrowIfError(error);
                EventItemStruct eventItem = IntPtrTools.ToStruct<EventItemStruct>(data);
                if (eventItem.EventType == IoControlCommand.Status)
                {
                    // The status is read as a ushort; for example, 0x8012 falls in the first range
                    // and is reported as a ComPrimitiveState, 0x8051 falls in the second and is
                    // reported as a ComLogicalLinkState, and any other value raises nothing.
                    Velbebex.Automotive.Iso22900.Types.PduStatus status = (Velbebex.Automotive.Iso22900.Types.PduStatus)IntPtrTools.ToStruct<ushort>(eventItem.EventData);
                    if ((ushort)status >= 0x8010 && (ushort)status <= 0x8014)
                    {
                        this.ComPrimitiveStateChanged?.Invoke(this, new ComPrimitiveStateChangedEventArgs((ComPrimitiveState)status));
                    }
                    else if ((ushort)status >= 0x8050 && (ushort)status <= 0x8052)
                    {
                        this.StateChanged?.Invoke(this, new ComLogicalLinkStateChangedEventArgs((ComLogicalLinkState)status));
                    }
                }
                else if (eventItem.EventType == IoControlCommand.Info)
                {
                    ResourceEventStruct resourceState = IntPtrTools.ToStruct<ResourceEventStruct>(eventItem.EventData);
                    switch (resourceState.ResStatus)
                    {
                        case InfoCode.ResourceLockChanged:
                            this.ResourceLockChanged?.Invoke(this, EventArgs.Empty);
                            break;
                        case InfoCode.PhysicalComParameterChanged:
                            this.PhysicalComParameterChanged?.Invoke(this, EventArgs.Empty);
                            break;
                        // Unknown info codes and module-list changes return from the whole
                        // callback instead of going on to the next item; finally still releases
                        // this one.
                        default:
                            return;
                        case InfoCode.ModuleListChanged:
                            return;
                    }
                }
                else if (eventItem.EventType == IoControlCommand.Error)
                {
                    ErrorStruct errorData = IntPtrTools.ToStruct<ErrorStruct>(eventItem.EventData);
                    this.ErrorNotification?.Invoke(this, new ErrorEventArgs(errorData));
                }
                else if (eventItem.EventType == IoControlCommand.Result)
                {
                    ResultData result = IntPtrTools.ToStruct<ResultData>(eventItem.EventData);
                    this.ResultNotification?.Invoke(this, new ResultEventArgs(result));
                }
            }
            catch (PduApiException)
            {
                // A PduApiException from reading the item ends the callback here instead of
                // propagating, and finally still releases the current item.
                return;
            }
            finally
            {
                // Runs on every pass, including the NoEventItems pass and passes that return
                // early.
                api.DestroyItem(data);
            }
        }
        while (error != DpduReturnCode.NoEventItems);
    }

    private void Dispose(bool disposing)
    {
        // The disposing flag is never read, so the explicit and finalizer paths behave
        // identically.
        if (ReadonlyDispose)
        {
            return;
        }
        // The flag is set after SendDestroyEvents so an exception there leaves a retry possible on
        // the next Dispose.
        SendDestroyEvents();
        ReadonlyDispose = true;
        // Dropping these references lets the module and API objects be collected even while this
        // wrapper is still referenced.
        ecuApi = null;
        module = null;
    }
}
