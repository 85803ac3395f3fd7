using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using QuavoRix;
using Velbebex.Automotive.Iso22900.Data;
using Velbebex.Automotive.Iso22900.Types;
using InterfacePin = Velbebex.Automotive.Iso22900.Data.InterfacePin;

namespace Velbebex.Automotive.Iso22900
{
    /// <summary>
    /// Wraps one MVCI module handle. The module is connected as soon as it is constructed and
    /// disconnected on Dispose or finalization.
    /// </summary>
    public class Module : IDisposable
    {
        /// <summary>
        /// Links created by this module. Entries leave when a link raises Destroyed, and Dispose
        /// clears the list after disposing each link.
        /// </summary>
        private readonly List<ComLogicalLink> logicalLinks = new List<ComLogicalLink>();
        private Iso22900Api api;
        private readonly ModuleInformation information;
        /// <summary>
        /// Kept in a field so the delegate passed to the native library stays reachable for as long
        /// as it is registered; a delegate held only by native code could be collected while
        /// callbacks still arrive.
        /// </summary>
        private Iso22900Api.PDUEventCallbackFunction eventCallback;

        #region Events

        /// <summary>
        /// This event is invoked if this module lost its connection to the hardware of the MVCI module.
        /// </summary>
        public event EventHandler LostConnection;

        /// <summary>
        /// This event is invoked if this module changed the state of the MVCI module.
        /// </summary>
        public event EventHandler<ModuleStateChangedEventArgs> StateChanged;

        /// <summary>
        /// This event is invoked if this module detects an error in the MVCI module.
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorNotification;

        /// <summary>
        /// This event is invoked if the MVCI module returned a result.
        /// </summary>
        public event EventHandler<ResultEventArgs> ResultNotification;

        #endregion

        #region Communication Properties

        /// <summary>
        /// Gets information about the module.
        /// </summary>
        public ModuleInformation Information => information;

        /// <summary>
        /// Gets a value that indicates whether the module is connected.
        /// </summary>
        public bool IsConnected { get; private set; }

        private bool isDisposed { get; set; }

        #endregion

        /// <summary>
        /// Connect runs inside the constructor, so a failing connect throws out of construction and
        /// no instance is returned.
        /// </summary>
        internal Module(ModuleInformation information, Iso22900Api api)
        {
            this.api = api;
            this.information = information;
            Connect();
        }

        ~Module()
        {
            // Runs on the finalizer thread with disposing false. The same path still disposes
            // links and calls into the native library.
            Dispose(disposing: false);
        }

        /// <summary>
        /// Gets information about the hardware, firmware and software versions.
        /// </summary>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        public VersionInformation GetVersion()
        {
            VersionInformation pduVersionData;
            PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetVersion>()(Information.Handle, out pduVersionData));
            return pduVersionData;
        }

        /// <summary>
        /// Gets the current status of the module.
        /// </summary>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        public ObjectStatus GetStatus()
        {
            PduStatus statusData;
            uint timestamp;
            uint extraInfo;
            // uint.MaxValue is passed for both the link and primitive arguments, so the call
            // addresses the module itself and not a link on it.
            PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetStatus>()(Information.Handle, uint.MaxValue, uint.MaxValue, out statusData, out timestamp, out extraInfo));
            return new ObjectStatus(statusData, timestamp, extraInfo);
        }

        /// <summary>
        /// Gets error information that have been detected before.
        /// </summary>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        public ErrorInfo GetLastError()
        {
            EventError errorCode;
            uint instanceId;
            uint uniqueRespId;
            uint timestamp;
            PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetLastError>()(Information.Handle, uint.MaxValue, out errorCode, out instanceId, out uniqueRespId, out timestamp));
            return new ErrorInfo(errorCode, uniqueRespId, timestamp, instanceId);
        }

        /// <summary>
        /// Gets a timestamp that does not carry any time information but is used to compare timestamps
        /// of recorded data on the same module.
        /// </summary>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        public uint GetTimestamp()
        {
            uint timestamp;
            PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetTimestamp>()(Information.Handle, out timestamp));
            return timestamp;
        }

        /// <summary>
        /// Gets the current resource status of a module.
        /// </summary>
        /// <param name="resourceIds">resource identifiers to check</param>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        public IEnumerable<ResourceStatus> GetResourceStatus(IEnumerable<uint> resourceIds)
        {
            // Every entry carries this module's handle as its index and one requested resource id
            // as its value. An empty input sends an empty array.
            ParameterEntry[] statusInfoList = resourceIds.Select(id => new ParameterEntry { Index = Information.Handle, Value = id }).ToArray();
            ElementArrayHolder pduResourceStatusParams = new ElementArrayHolder { Entries = statusInfoList };
            try
            {
                PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetResourceStatus>()(ref pduResourceStatusParams));
                statusInfoList = pduResourceStatusParams.Entries;
                // The status flags come back in each entry's Reserved field. The query is lazy but
                // reads the array already copied into statusInfoList before the finally block
                // runs.
                return statusInfoList.Select(a => new ResourceStatus(a.Value, (ResourceStatusFlags)a.Reserved));
            }
            finally
            {
                // The native item is released whether or not the call fails, so the result must be
                // copied out before this point.
                api.DestroyItem(pduResourceStatusParams.ToPtr());
            }
        }

        /// <summary>
        /// Creates a communication link in this module.
        /// </summary>
        /// <param name="protocolId">protocol for the new communication link</param>
        /// <param name="busTypeId">bus for the new communication link</param>
        /// <param name="pinData">configuration data for the new communication link</param>
        /// <param name="flags">additional options for link creation</param>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        public ComLogicalLink CreateComLogicalLink(uint protocolId, uint busTypeId, IEnumerable<InterfacePin> pinData, CreateComLogicalLinkFlags flags = CreateComLogicalLinkFlags.None)
        {
            UInt32Marshal instanceFlags = new UInt32Marshal { Value = (uint)flags };
            InterfacePin[] pins = pinData.ToArray();
            // ExtendedBuffer's fields are reused here: Length holds the protocol id, Flags the bus
            // type and Count the pin count. Pointer points to unmanaged memory that the finally
            // block frees.
            ExtendedBuffer unknownData = new ExtendedBuffer { Length = protocolId, Flags = busTypeId, Count = (uint)pins.Length, Pointer = pins.ToPtr(0) };
            try
            {
                uint id;
                // 4294967294u is 0xFFFFFFFE, passed as the resource id so that the protocol, bus
                // and pins in unknownData pick the resource.
                PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUCreateComLogicalLink__UnknownResourceId>()(Information.Handle, unknownData, 4294967294u, IntPtr.Zero, out id, ref instanceFlags));
                ComLogicalLink comLogicalLink = new ComLogicalLink(id, this, api);
                // The link is tracked before it is returned so that Dispose can tear it down.
                // Destroyed removes it from the list again.
                logicalLinks.Add(comLogicalLink);
                comLogicalLink.Destroyed += link_Destroyed;
                return comLogicalLink;
            }
            finally
            {
                Marshal.FreeHGlobal(unknownData.Pointer);
            }
        }

        /// <summary>
        /// Creates a communication link in this module.
        /// </summary>
        /// <param name="resourceId">resource to use for the new communication link</param>
        /// <param name="flags">additional options for link creation</param>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        public ComLogicalLink CreateComLogicalLink(uint resourceId, CreateComLogicalLinkFlags flags = CreateComLogicalLinkFlags.None)
        {
            UInt32Marshal instanceFlags = new UInt32Marshal { Value = (uint)flags };
            // A null pointer is passed for the unknown-resource data, so only resourceId selects
            // the resource.
            PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUCreateComLogicalLink__SpecificResourceId>()(Information.Handle, IntPtr.Zero, resourceId, IntPtr.Zero, out uint id, ref instanceFlags));
            ComLogicalLink comLogicalLink = new ComLogicalLink(id, this, api);
            logicalLinks.Add(comLogicalLink);
            comLogicalLink.Destroyed += link_Destroyed;
            return comLogicalLink;
        }

        /// <summary>
        /// Queries possible resources for the specified combination of protocol and bus.
        /// </summary>
        /// <param name="protocolId">protocol to search for resources</param>
        /// <param name="busTypeId">bus to search for resources</param>
        /// <param name="pinData">configuration data for resources</param>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        public IEnumerable<uint> GetResourceIds(uint protocolId, uint busTypeId, IEnumerable<InterfacePin> pinData)
        {
            IntPtr resourceData = IntPtr.Zero;
            InterfacePin[] pins = pinData.ToArray();
            ExtendedBuffer unknownData = new ExtendedBuffer { Length = protocolId, Flags = busTypeId, Count = (uint)pins.Length, Pointer = pins.ToPtr(0) };
            try
            {
                // unknownData is an out argument, so the native call can overwrite the Pointer
                // that the finally block frees.
                PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetResourceIds>()(Information.Handle, out unknownData, ref resourceData));
                // The native result is read as a single count and pointer header. Each handle in
                // it then points to its own array of uint ids, and these are flattened into one
                // array.
                ReadOnlyCountPointer resourceInfo = resourceData.ToArray<ReadOnlyCountPointer>(1u).First();
                return resourceInfo.Pointer.ToArray<ReadOnlyHandle>(resourceInfo.Count).SelectMany(a => a.Pointer.ToArray<uint>(a.Length)).ToArray();
            }
            finally
            {
                // Both the native result item and the pin buffer are released even when the call
                // throws.
                api.DestroyItem(resourceData);
                Marshal.FreeHGlobal(unknownData.Pointer);
            }
        }

        /// <summary>
        /// Disposes the current object.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        internal ModuleInfoNative BuildModuleRequest()
        {
            return new ModuleInfoNative
            {
                VModuleId = Information.Handle,
                ModuleTypeId = Information.ModuleTypeId
            };
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }
            // Set before teardown so that a repeated call, or the finalizer after a failed
            // Dispose, returns early.
            isDisposed = true;
            if (IsConnected)
            {
                try
                {
                    foreach (ComLogicalLink logicalLink in logicalLinks)
                    {
                        // The handler is detached before each link is disposed so that
                        // link_Destroyed does not remove entries from logicalLinks while it is
                        // being enumerated.
                        logicalLink.Destroyed -= link_Destroyed;
                        logicalLink.Dispose();
                    }
                    Disconnect();
                }
                catch (PduApiException)
                {
                }
            }
            logicalLinks.Clear();
            api = null;
        }

        /// <summary>
        /// Opens this MVCI module.
        /// </summary>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        private void Connect()
        {
            if (!IsConnected)
            {
                PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUModuleConnect>()(Information.Handle));
                // IsConnected is set before the callback is registered. If registration fails, the
                // module still counts as connected and Dispose will try to disconnect it.
                IsConnected = true;
                eventCallback = new Iso22900Api.PDUEventCallbackFunction(module_Event);
                PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDURegisterEventCallback>()(Information.Handle, uint.MaxValue, eventCallback));
            }
        }

        /// <summary>
        /// Closes this MVCI module.
        /// </summary>
        /// <exception cref="PduApiException">the hardware returned an error status</exception>
        [DebuggerStepThrough]
        private void Disconnect()
        {
            if (IsConnected)
            {
                // Passing a null callback unregisters the event callback before the module is
                // closed.
                PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDURegisterEventCallback>()(Information.Handle, uint.MaxValue, null));
                PduApiException.ThrowIfError(api.FunctionLibrary.GetDelegate<Iso22900Api.PDUModuleDisconnect>()(Information.Handle));
                IsConnected = false;
            }
        }

        private void link_Destroyed(object sender, EventArgs e)
        {
            if (sender != null)
            {
                logicalLinks.Remove((ComLogicalLink)sender);
            }
        }

        /// <summary>
        /// Handles incoming events from the MVCI module by invoking the appropriate module events.
        /// </summary>
        private void module_Event(LinkMode eventType, uint vModuleId, uint eventCounter, IntPtr eventParam, IntPtr userData)
        {
            // The api is captured locally because Dispose sets the field to null, and a callback
            // may still be running at that time.
            Iso22900Api currentApi = api;
            DpduReturnCode status;
            do
            {
                IntPtr data;
                // The event queue is drained until it reports NoEventItems. A single callback can
                // therefore deliver several items.
                status = currentApi.FunctionLibrary.GetDelegate<Iso22900Api.PDUGetEventItem>()(Information.Handle, uint.MaxValue, out data);
                try
                {
                    if (status == DpduReturnCode.NoEventItems)
                    {
                        // In a do-while loop, continue jumps to the while test, which ends the
                        // loop. The finally block still runs for this item.
                        continue;
                    }
                    PduApiException.ThrowIfError(status);
                    DualBufferInfo eventItem = data.ToStruct<DualBufferInfo>();
                    if (eventItem.Command == IoControlCommand.Status)
                    {
                        PduStatus pduStatus = (PduStatus)eventItem.SecondPointer.ToStruct<ushort>();
                        // Only status values 32864 to 32867 (0x8060 to 0x8063) are turned into
                        // ModuleState. Any other status code is ignored.
                        if ((ushort)pduStatus >= 32864 && (ushort)pduStatus <= 32867)
                        {
                            StateChanged?.Invoke(this, new ModuleStateChangedEventArgs((ModuleState)pduStatus));
                        }
                    }
                    else if (eventItem.Command == IoControlCommand.Info)
                    {
                        if (eventItem.SecondPointer.ToStruct<PinRecord>().Record == InfoCode.ModuleListChanged)
                        {
                            LostConnection?.Invoke(this, EventArgs.Empty);
                        }
                    }
                    else if (eventItem.Command == IoControlCommand.Error)
                    {
                        ErrorEvent errorInfo = eventItem.SecondPointer.ToStruct<ErrorEvent>();
                        ErrorNotification?.Invoke(this, new ErrorEventArgs(errorInfo));
                    }
                    else if (eventItem.Command == IoControlCommand.Result)
                    {
                        ResultData resultData = eventItem.SecondPointer.ToStruct<ResultData>();
                        ResultNotification?.Invoke(this, new ResultEventArgs(resultData));
                    }
                }
                catch (PduApiException)
                {
                    return;
                }
                finally
                {
                    // Every item is released after it is handled, including when a handler throws
                    // or the status is an error.
                    currentApi.DestroyItem(data);
                }
            }
            while (status != DpduReturnCode.NoEventItems);
        }
    }
}
