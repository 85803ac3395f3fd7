/*
 * Wraps an ISO 22900 function library. The constructor constructs the API session and registers
 * OnEvent as its event callback. Each query resolves a delegate from the library, turns a failing
 * return code into an exception, copies the native result into managed structures, and hands
 * native results back to the library through DestroyItem. OnEvent reads queued event items and
 * routes them to three .NET events. Dispose destructs the session if it was constructed, and
 * disposes the library only when called explicitly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using Velbebex.Automotive.Iso22900.Files.CableDescriptionFile;
using Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile;
using Velbebex.Automotive.Iso22900.Types;
using static QuavoRix.IntPtrTools;

namespace Velbebex.Automotive.Iso22900
{
    public sealed class Iso22900Api : IDisposable
    {
        /// <summary>
        /// These delegate types are resolved by type through GetDelegate, so each signature and
        /// marshalling attribute has to match the native entry point it is bound to, or calls will
        /// corrupt arguments or the stack.
        /// </summary>
        internal delegate DpduReturnCode PDUCancelComPrimitive(UInt32 hMod, UInt32 hCll, UInt32 hCoP);
        internal delegate DpduReturnCode PDUConnect(UInt32 hMod, UInt32 hCll);
        private delegate DpduReturnCode PDUConstruct(String option, IntPtr apiTag);
        /// <summary>
        /// Two delegate types for the same create call: this one passes resource data as a raw
        /// pointer, the next one marshals it as an ExtendedBuffer struct.
        /// </summary>
        internal delegate DpduReturnCode PDUCreateComLogicalLink__SpecificResourceId(UInt32 hMod, IntPtr pResourceData, UInt32 resourceId, IntPtr pCllTag, out UInt32 phCll, [In, Out, MarshalAs(UnmanagedType.Struct)] ref TransmitFlagsStruct cllCreateFlag);
        internal delegate DpduReturnCode PDUCreateComLogicalLink__UnknownResourceId(UInt32 hMod, [In, MarshalAs(UnmanagedType.Struct)] ExtendedBuffer resourceData, UInt32 resourceId, IntPtr pCllTag, out UInt32 phCll, [In, Out, MarshalAs(UnmanagedType.Struct)] ref TransmitFlagsStruct cllCreateFlag);
        internal delegate DpduReturnCode PDUDestroyComLogicalLink(UInt32 hMod, UInt32 hCll);
        private delegate DpduReturnCode PDUDestroyItem(IntPtr pPduItem);
        private delegate DpduReturnCode PDUDestruct();
        internal delegate DpduReturnCode PDUDisconnect(UInt32 hMode, UInt32 hCll);
        /// <summary>
        /// Signature of the callback the native side invokes; the instance keeps its bound delegate
        /// in eventCallback.
        /// </summary>
        internal delegate void PDUEventCallbackFunction(LinkMode eventType, UInt32 hMod, UInt32 hCll, IntPtr pCllTag, IntPtr pApiTag);
        internal delegate DpduReturnCode PDUGetComParam(UInt32 hMod, UInt32 hCll, UInt32 paramId, out IntPtr pPduParameterItem);
        private delegate DpduReturnCode PDUGetConflictingResources(UInt32 resourceId, IntPtr pModuleItems, out IntPtr pResourceConflictItems);
        internal delegate DpduReturnCode PDUGetEventItem(UInt32 hMod, UInt32 hCll, out IntPtr pEventItem);
        internal delegate DpduReturnCode PDUGetLastError(UInt32 hMod, UInt32 hCll, out EventError errorCode, out UInt32 phCoP, out UInt32 timestamp, out UInt32 extraErrorInfo);
        private delegate DpduReturnCode PDUGetModuleIds(out IntPtr pModuleItems);
        private delegate DpduReturnCode PDUGetObjectId(ObjectType objectType, String shortName, out UInt32 objectId);
        internal delegate DpduReturnCode PDUGetResourceIds(UInt32 hMod, [MarshalAs(UnmanagedType.Struct)] out ExtendedBuffer resourceData, ref IntPtr pResourceIdItem);
        internal delegate DpduReturnCode PDUGetResourceStatus([In, Out, MarshalAs(UnmanagedType.Struct)] ref ElementArrayHolder pResourceStatus);
        internal delegate DpduReturnCode PDUGetStatus(UInt32 hMod, UInt32 hCll, UInt32 hCop, out Velbebex.Automotive.Iso22900.Types.PduStatus statusCode, out UInt32 timestamp, out UInt32 extraInfo);
        internal delegate DpduReturnCode PDUGetTimestamp(UInt32 hMod, out UInt32 timestamp);
        internal delegate DpduReturnCode PDUGetUniqueRespIdTable(UInt32 hMod, UInt32 hCll, out IntPtr pUniqueRespIdTableItem);
        internal delegate DpduReturnCode PDUGetVersion(UInt32 hMod, [MarshalAs(UnmanagedType.Struct)] out VersionInformation versionData);
        internal delegate DpduReturnCode PDULockResource(UInt32 hMod, UInt32 hCll, UInt32 lockMask);
        internal delegate DpduReturnCode PDUModuleConnect(UInt32 hMod);
        internal delegate DpduReturnCode PDUModuleDisconnect(UInt32 hMod);
        internal delegate DpduReturnCode PDURegisterEventCallback(UInt32 hMod, UInt32 hCll, [In, MarshalAs(UnmanagedType.FunctionPtr)] PDUEventCallbackFunction callback);
        internal delegate DpduReturnCode PDUSetComParam(UInt32 hMod, UInt32 hCll, IntPtr pduParameterItem);
        internal delegate DpduReturnCode PDUSetUniqueRespIdTable(UInt32 hMod, UInt32 hCll, IntPtr pUniqueResponseIdTableItem);
        internal delegate DpduReturnCode PDUStartComPrimitive(UInt32 hMod, UInt32 hCll, ComPrimitiveType coPType, UInt32 coPDataSize, IntPtr pCoPData, IntPtr pCopCtrlData, IntPtr pCoPTag, out UInt32 phCoP);
        internal delegate DpduReturnCode PDUUnlockResource(UInt32 hMod, UInt32 hCll, UInt32 lockMask);

        /// <summary>
        /// Stamped into each ModuleInformation this instance creates; GetModule compares against it
        /// to reject modules from another instance.
        /// </summary>
        private readonly Guid id = Guid.NewGuid();
        private readonly FileInfo moduleDescriptionFile;
        private readonly FileInfo cableDescriptionFile;
        private EventHandler<ErrorEventArgs> errorNotification;
        private EventHandler<ResultEventArgs> resultNotification;
        private EventHandler moduleListChanged;
        private readonly String name;
        /// <summary>
        /// Set to true only after PDUConstruct succeeds; Dispose calls Destruct only while it is
        /// true.
        /// </summary>
        private bool isConstructed;
        private readonly IVciFunctionLibrary functionLibrary;
        private Boolean disposeFlag;
        /// <summary>
        /// Keeps the delegate handed to PDURegisterEventCallback reachable for the object's
        /// lifetime. A delegate referenced only by native code can be garbage collected, and a
        /// later callback would then call freed code.
        /// </summary>
        private PDUEventCallbackFunction eventCallback;

        /// <summary>
        /// Construction happens here with a null option, so a failing PDUConstruct or callback
        /// registration throws out of the constructor. If registration fails after PDUConstruct
        /// succeeded, IsConstructed is already true, and the finalizer's Dispose(false) will still
        /// call Destruct.
        /// </summary>
        public Iso22900Api(IVciFunctionLibrary functionLibrary, FileInfo moduleDescriptionFile, FileInfo cableDescriptionFile, String name)
        {
            this.name = name;
            this.functionLibrary = functionLibrary;
            this.moduleDescriptionFile = moduleDescriptionFile;
            this.cableDescriptionFile = cableDescriptionFile;

            Construct(null);
        }

        ~Iso22900Api()
        {
            Dispose(false);
        }

        /// <summary>
        /// Lock-free subscribe: read the current delegate, combine, and store it only if the field
        /// still holds the value that was read; otherwise retry. This way two concurrent
        /// subscribers cannot overwrite each other's change. Remove uses the same loop with
        /// Delegate.Remove.
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorNotification
        {
            add
            {
                EventHandler<ErrorEventArgs> before_value;
                EventHandler<ErrorEventArgs> combinedDelegate;

                do
                {
                    before_value = errorNotification;
                    combinedDelegate = (EventHandler<ErrorEventArgs>)Delegate.Combine(before_value, value);
                } while (before_value != System.Threading.Interlocked.CompareExchange(ref errorNotification, combinedDelegate, before_value));
            }
            remove
            {
                EventHandler<ErrorEventArgs> before_value;
                EventHandler<ErrorEventArgs> combinedDelegate;

                do
                {
                    before_value = errorNotification;
                    combinedDelegate = (EventHandler<ErrorEventArgs>)Delegate.Remove(before_value, value);
                } while (before_value != System.Threading.Interlocked.CompareExchange(ref errorNotification, combinedDelegate, before_value));
            }
        }

        /// <summary>
        /// Same compare-exchange pattern as ErrorNotification, over resultNotification.
        /// </summary>
        public event EventHandler<ResultEventArgs> ResultNotification
        {
            add
            {
                EventHandler<ResultEventArgs> before_value;
                EventHandler<ResultEventArgs> combinedDelegate;

                do
                {
                    before_value = resultNotification;
                    combinedDelegate = (EventHandler<ResultEventArgs>)Delegate.Combine(before_value, value);
                } while (before_value != System.Threading.Interlocked.CompareExchange(ref resultNotification, combinedDelegate, before_value));
            }
            remove
            {
                EventHandler<ResultEventArgs> before_value;
                EventHandler<ResultEventArgs> combinedDelegate;

                do
                {
                    before_value = resultNotification;
                    combinedDelegate = (EventHandler<ResultEventArgs>)Delegate.Remove(before_value, value);
                } while (before_value != System.Threading.Interlocked.CompareExchange(ref resultNotification, combinedDelegate, before_value));
            }
        }

        /// <summary>
        /// Same compare-exchange pattern, over moduleListChanged.
        /// </summary>
        public event EventHandler ModuleListChanged
        {
            add
            {
                EventHandler before_value;
                EventHandler combinedDelegate;

                do
                {
                    before_value = moduleListChanged;
                    combinedDelegate = (EventHandler)Delegate.Combine(before_value, value);
                } while (before_value != System.Threading.Interlocked.CompareExchange(ref moduleListChanged, combinedDelegate, before_value));
            }
            remove
            {
                EventHandler before_value;
                EventHandler combinedDelegate;

                do
                {
                    before_value = moduleListChanged;
                    combinedDelegate = (EventHandler)Delegate.Remove(before_value, value);
                } while (before_value != System.Threading.Interlocked.CompareExchange(ref moduleListChanged, combinedDelegate, before_value));
            }
        }

        public Guid Id => this.id;

        public String Name => this.name;

        /// <summary>
        /// The public setter changes whether Dispose will call Destruct, so setting it by hand can
        /// skip or force the native destruct.
        /// </summary>
        public Boolean IsConstructed
        {
            get { return this.isConstructed; }
            set { this.isConstructed = value; }
        }

        internal IVciFunctionLibrary FunctionLibrary => this.functionLibrary;

        /// <summary>
        /// Guards Dispose so the native destruct and the library dispose run at most once.
        /// </summary>
        private Boolean IsDisposed
        {
            get { return this.disposeFlag; }
            set { this.disposeFlag = value; }
        }

        /// <summary>
        /// The file is read and deserialized again on every call; nothing is cached.
        /// </summary>
        public ModuleDescriptionFile GetModuleDescriptionFile()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ModuleDescriptionFile));
            using (XmlReader reader = XmlReader.Create(this.moduleDescriptionFile.FullName))
            {
                return (ModuleDescriptionFile)serializer.Deserialize(reader);
            }
        }

        public CableDescriptionFile GetCableDescriptionFile()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(CableDescriptionFile));
            using (XmlReader reader = XmlReader.Create(this.cableDescriptionFile.FullName))
            {
                return (CableDescriptionFile)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// ThrowIfError sits inside the try, so the pointer from PDUGetModuleIds reaches
        /// DestroyItem even when the call failed. DestroyItem skips a zero pointer. Each native
        /// entry is wrapped through the private overload so it carries this instance's Id.
        /// </summary>
        [DebuggerStepThrough]
        public IEnumerable<ModuleInformation> GetModuleInformation()
        {
            IntPtr ptr;
            DpduReturnCode status = this.FunctionLibrary.GetDelegate<PDUGetModuleIds>()(out ptr);
            try
            {
                PduApiException.ThrowIfError(status);
                ItemArrayParameter moduleIdTable = ptr.ToArray<ItemArrayParameter>(1).First();
                return moduleIdTable.Items.Select(GetModuleInformation);
            }
            finally
            {
                DestroyItem(ptr);
            }
        }

        /// <summary>
        /// Two checks happen here. The module must come from this instance (Id match), and its
        /// handle must still appear in a fresh module list. The returned Module is built from the
        /// caller's moduleInfo, not from the native entry.
        /// </summary>
        [DebuggerStepThrough]
        public Module GetModule(ModuleInformation moduleInfo)
        {
            if (moduleInfo.ApiId != this.Id)
            {
                throw new ArgumentException("The module information provided did not originate from the requested API.");
            }
            IntPtr ptr;
            DpduReturnCode status = this.FunctionLibrary.GetDelegate<PDUGetModuleIds>()(out ptr);
            try
            {
                PduApiException.ThrowIfError(status);
                ItemArrayParameter moduleIdTable = ptr.ToArray<ItemArrayParameter>(1).First();
                // Linear scan by VModuleId. The return inside the loop still runs the finally, so
                // the list is released on success too.
                foreach (ModuleInfoNative module in moduleIdTable.Items)
                {
                    if (module.VModuleId == moduleInfo.Handle)
                    {
                        return new Module(moduleInfo, this);
                    }
                }
            }
            finally
            {
                DestroyItem(ptr);
            }
            // Reached only when no entry matched; the list has already been released by the
            // finally.
            throw new PduApplicationException("The requested module could not be found.");
        }

        /// <summary>
        /// Each module is turned into its native request and the array is marshalled into unmanaged
        /// memory for the call. ResourceConflict receives the whole modules sequence together with
        /// each returned pair.
        /// </summary>
        [DebuggerStepThrough]
        public IEnumerable<ResourceConflict> GetConflictingResources(UInt32 resourceId, IEnumerable<Module> modules)
        {
            ModuleInfoNative[] moduleIds = modules.Select(x => x.BuildModuleRequest()).ToArray();
            // Starts at zero so the finally can call DestroyItem safely even if the native call
            // never set it.
            IntPtr resultPtr = IntPtr.Zero;
            IntPtr modulePtr = new ItemArrayParameter { Items = moduleIds }.ToPtr();
            try
            {
                PduApiException.ThrowIfError(this.FunctionLibrary.GetDelegate<PDUGetConflictingResources>()(resourceId, modulePtr, out resultPtr));
                PairArrayHolder resourceConflictTable = resultPtr.ToArray<PairArrayHolder>(1).First();
                return resourceConflictTable.Pairs.Select(x => new ResourceConflict(modules, x));
            }
            finally
            {
                // The driver's result goes back through PDUDestroyItem; modulePtr was built on this
                // side by ToPtr and is freed here. If destroying resultPtr throws, modulePtr is not
                // freed.
                DestroyItem(resultPtr);
                Marshal.FreeHGlobal(modulePtr);
            }
        }

        /// <summary>
        /// Maps a short name of the given object type to its numeric id; any error code becomes a
        /// PduApiException.
        /// </summary>
        [DebuggerStepThrough]
        public UInt32 GetObjectId(ObjectType type, String shortName)
        {
            uint id;
            PduApiException.ThrowIfError(this.FunctionLibrary.GetDelegate<PDUGetObjectId>()(type, shortName, out id));
            return id;
        }

        /// <summary>
        /// Explicit disposal path; suppressing finalization prevents the finalizer from running
        /// Dispose(false) again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases a structure the library allocated. A zero pointer is ignored, which lets
        /// callers pass the output of a failed call unconditionally. A failing release throws.
        /// </summary>
        internal void DestroyItem(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                PduApiException.ThrowIfError(this.FunctionLibrary.GetDelegate<PDUDestroyItem>()(ptr));
            }
        }

        /// <summary>
        /// The flag is set before any work, so a second call returns at once even if Destruct
        /// throws. Destruct errors are swallowed, because this also runs on the finalizer thread,
        /// where an exception would end the process. The library is disposed only on the explicit
        /// path, since during finalization it may already have been finalized.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (this.IsDisposed)
            {
                return;
            }
            this.IsDisposed = true;
            if (IsConstructed)
            {
                try
                {
                    Destruct();
                }
                catch (Exception)
                {
                }
            }
            if (disposing)
            {
                this.functionLibrary.Dispose();
            }
        }

        private void Construct(String option)
        {
            // The API tag passed is IntPtr.Zero, so callbacks receive no tag that identifies this
            // instance.
            PduApiException.ThrowIfError(this.FunctionLibrary.GetDelegate<PDUConstruct>()(option, IntPtr.Zero));
            // Set before registration so that a failed registration still leaves the session
            // marked for Destruct.
            IsConstructed = true;
            // The delegate is stored in the field before it is passed to native code, which keeps
            // it from being collected.
            this.eventCallback = OnEvent;
            PduApiException.ThrowIfError(this.FunctionLibrary.GetDelegate<PDURegisterEventCallback>()(0xFFFFFFFF, 0xFFFFFFFF, this.eventCallback));
        }

        private void Destruct()
        {
            // IsConstructed is cleared only if PDUDestruct succeeds; on failure it stays true, and
            // Dispose has already set its flag.
            PduApiException.ThrowIfError(this.FunctionLibrary.GetDelegate<PDUDestruct>()());
            IsConstructed = false;
        }

        /// <summary>
        /// The callback's arguments are not used; the method pulls event items until
        /// PDUGetEventItem reports NoEventItems. Example: with two queued items, the loop handles
        /// item one, handles item two, then gets NoEventItems and stops.
        /// </summary>
        private void OnEvent(LinkMode eventType, UInt32 moduleHandle, UInt32 clHandle, IntPtr pClTag, IntPtr pApiTag)
        {
            DpduReturnCode status;

            do
            {
                IntPtr pEventItem;
                status = this.functionLibrary.GetDelegate<PDUGetEventItem>()(0xFFFFFFFF, 0xFFFFFFFF, out pEventItem);

                try
                {
                    if (status == DpduReturnCode.NoEventItems)
                    {
                        // Inside a do-while, continue jumps to the loop condition. With
                        // NoEventItems that condition is false, so this ends the loop after the
                        // finally runs.
                        continue;
                    }

                    // An error other than NoEventItems is caught below and ends the callback, so it
                    // never reaches the driver; any events still queued stay until the next callback.
                    PduApiException.ThrowIfError(status);
                    // The event item is copied into a managed struct; its EventData pointer is
                    // then read according to EventType before the item is released.
                    EventItemStruct updateEvent = pEventItem.ToStruct<EventItemStruct>();

                    // Each handler is copied to a local before the null check, so an unsubscribe
                    // on another thread between the check and the call cannot cause a null
                    // invocation.
                    if (updateEvent.EventType == IoControlCommand.Result)
                    {
                        ResultData resultData = updateEvent.EventData.ToStruct<ResultData>();
                        var handler = this.resultNotification;
                        handler?.Invoke(this, new ResultEventArgs(resultData));
                    }

                    else if (updateEvent.EventType == IoControlCommand.Error)
                    {
                        ErrorStruct errorEvent = updateEvent.EventData.ToStruct<ErrorStruct>();
                        var handler = this.errorNotification;
                        handler?.Invoke(this, new ErrorEventArgs(errorEvent));
                    }

                    else if (updateEvent.EventType == IoControlCommand.Info)
                    {
                        ResourceEventStruct errorEvent = updateEvent.EventData.ToStruct<ResourceEventStruct>();
                        // Only resource events whose Change equals InfoCode.ModuleListChanged raise
                        // ModuleListChanged. Other resource events are read and released without
                        // being reported.
                        if (errorEvent.Change == InfoCode.ModuleListChanged)
                        {
                            var handler = this.moduleListChanged;
                            handler?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }
                catch (PduApiException)
                {
                    return;
                }
                finally
                {
                    // Runs for every pass, including the NoEventItems and error passes.
                    // DestroyItem ignores a zero pointer.
                    DestroyItem(pEventItem);
                }
            } while (status != DpduReturnCode.NoEventItems);
        }

        /// <summary>
        /// Used as the method group in GetModuleInformation's Select, which ties each native entry
        /// to this instance.
        /// </summary>
        private ModuleInformation GetModuleInformation(ModuleInfoNative item)
        {
            return new ModuleInformation(item, this);
        }
    }
}
