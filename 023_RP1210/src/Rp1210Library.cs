/*
 * Wraps one native RP1210 DLL. OpenLibrary loads it by file name and resolves eleven exported
 * functions into instance delegates. Each forwarding method checks that the instance is neither
 * disposed nor closed, then passes its arguments to the matching delegate. CloseLibrary frees the
 * DLL and clears the delegates. The module handle is static while the delegates and ownership flag
 * belong to each instance, so only one DLL is loaded through this class at a time, and only the
 * instance that loaded it can use or free it.
 */
namespace RP1210
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Text;
    using RP1210.Exceptions;

    public class Rp1210Library : IRp1210Library, IDisposable
    {
        /// <summary>
        /// Static, so one loaded handle is shared by every instance. Once any instance opens, a
        /// second OpenLibrary on any instance throws; IsOpen is true only for the instance that
        /// opened it, as only that one holds the delegates.
        /// </summary>
        private static IntPtr library = IntPtr.Zero;

        /// <summary>
        /// Set once by Dispose(bool). After that, calls that begin with ThrowIfDisposed throw, and
        /// further Dispose calls do nothing.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Marks this instance as the one that loaded the shared handle. It keeps IsOpen false on
        /// other instances while the handle is set.
        /// </summary>
        private bool ownsLibrary = false;

        /// <summary>
        /// These are filled by GetDelegateFunctions and set back to null by ClearDelegates. Once
        /// OpenLibrary has returned, all eleven are non-null for as long as IsOpen is true, which
        /// is why the forwarding methods call them without a null check.
        /// </summary>
        private Rp1210Delegates.RP1210_ClientConnect clientConnectDelegate;
        private Rp1210Delegates.RP1210_ClientDisconnect clientDisconnectDelegate;
        private Rp1210Delegates.RP1210_SendMessage sendMessageDelegate;
        private Rp1210Delegates.RP1210_ReadMessage readMessageDelegate;
        private Rp1210Delegates.RP1210_ReadVersion readVersionDelegate;
        private Rp1210Delegates.RP1210_ReadDetailedVersion readDetailedVersionDelegate;
        private Rp1210Delegates.RP1210_GetErrorMsg getErrorMsgDelegate;
        private Rp1210Delegates.RP1210_GetLastErrorMsg getLastErrorMsgDelegate;
        private Rp1210Delegates.RP1210_GetHardwareStatus getHardwareStatusDelegate;
        private Rp1210Delegates.RP1210_SendCommand sendCommandDelegate;
        private Rp1210Delegates.RP1210_Ioctl ioctlDelegate;

        private string libraryFilename;

        /// <summary>
        /// Initializes a new instance of the <see cref="Rp1210Library"/> class.
        /// </summary>
        public Rp1210Library()
        {
            this.LibraryFilename = string.Empty;
        }

        /// <summary>
        /// Finalizes an instance of Rp1210Library.
        /// </summary>
        ~Rp1210Library()
        {
            // Dispose(false) does the same work as Dispose(true), so an owning instance that is
            // never disposed still frees the DLL when it is finalized.
            this.Dispose(false);
        }

        public bool IsOpen
        {
            // Both parts are needed. The static handle alone would report open on instances that
            // never loaded the DLL and hold no delegates.
            get { return library != IntPtr.Zero && this.ownsLibrary; }
        }

        public string LibraryFilename
        {
            get { return this.libraryFilename; }
            private set { this.libraryFilename = value; }
        }

        public void OpenLibrary(string filename)
        {
            this.ThrowIfDisposed();

            if (library != IntPtr.Zero)
            {
                throw new LibraryAlreadyOpenException("Rp1210Library is already open.");
            }

            library = NativeMethods.LoadLibrary(filename);
            if (library == IntPtr.Zero)
            {
                // The Win32 error is read straight after the failed load, before another call can
                // replace the thread's last error code.
                var innerException = new Win32Exception(Marshal.GetLastWin32Error());
                var reason = innerException.Message;

                throw new OpeningLibraryFailedException(
                    string.Format("Opening library {0} failed: {1}", filename, reason),
                    innerException);
            }

            // Ownership is claimed before the delegates are resolved so that the CloseLibrary in
            // the catch sees IsOpen as true and frees the handle. Without this, the static handle
            // would stay set and every later OpenLibrary on any instance would throw
            // LibraryAlreadyOpenException.
            this.ownsLibrary = true;

            try
            {
                // Every export is looked up even after one is missing, so the exception lists all
                // absent names at once.
                var missingFunctions = this.GetDelegateFunctions();
                if (missingFunctions.Length > 0)
                {
                    throw new NecessaryLibraryFunctionsMissingException(
                        "Could not locate the following functions in library:" + string.Join(Environment.NewLine, missingFunctions),
                        missingFunctions);
                }
            }
            catch (Exception)
            {
                // Clears any delegates that did resolve and releases the handle. The bare throw
                // then passes the original exception on with its stack trace.
                this.CloseLibrary();
                throw;
            }

            // Set only after every function has resolved, so a failed open leaves the name empty.
            this.LibraryFilename = filename;
        }

        public void CloseLibrary()
        {
            this.ThrowIfDisposed();

            // An instance that does not own the handle, or has none open, does nothing here.
            if (this.IsOpen && this.ownsLibrary)
            {
                var closed = NativeMethods.FreeLibrary(library);
                // On failure nothing is reset: the handle, ownership and delegates stay as they
                // were, so the instance still counts as open.
                if (!closed)
                {
                    var innerException = new Win32Exception(Marshal.GetLastWin32Error());
                    var reason = innerException.Message;

                    throw new ClosingLibraryFailedException("Closing library failed: " + reason, innerException);
                }

                // Delegates are dropped before the handle is zeroed, so the instance keeps no
                // callable pointers into the freed module.
                this.ClearDelegates();

                library = IntPtr.Zero;
                this.ownsLibrary = false;
                this.LibraryFilename = string.Empty;
            }
        }

        public short ClientConnect(short nDeviceId, string fpchProtocol, int lSendBuffer, int lReceiveBuffer, short nIsAppPacketizingIncomingMsgs)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            // No window handle is passed, and the protocol string is wrapped in a new
            // StringBuilder to match the delegate's parameter type. The DLL's result is returned
            // unchanged.
            return this.clientConnectDelegate.Invoke(IntPtr.Zero, nDeviceId, new StringBuilder(fpchProtocol), lSendBuffer, lReceiveBuffer, nIsAppPacketizingIncomingMsgs);
        }

        public short ClientDisconnect(short nClientId)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            return this.clientDisconnectDelegate.Invoke(nClientId);
        }

        public short SendMessage(short nClientId, byte[] fpchClientMessage, short nNotifyStatusOnTx, short nBlockOnSend)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            // The size comes from the array length cast to short. A null array throws
            // NullReferenceException before the DLL is called, and in an unchecked context a
            // length above 32767 wraps to a negative size.
            return this.sendMessageDelegate.Invoke(nClientId, fpchClientMessage, (short)fpchClientMessage.Length, nNotifyStatusOnTx, nBlockOnSend);
        }

        public short ReadMessage(short nClientId, byte[] fpchAPIMessage, short nBufferSize, short nBlockOnSend)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            // Unlike SendMessage, the buffer size is passed as given rather than taken from
            // fpchAPIMessage.Length, so nothing here ties it to the array's real length.
            return this.readMessageDelegate.Invoke(nClientId, fpchAPIMessage, nBufferSize, nBlockOnSend);
        }

        public short ReadVersion(StringBuilder fpchDLLMajorVersion, StringBuilder fpchDLLMinorVersion, StringBuilder fpchAPIMajorVersion, StringBuilder fpchAPIMinorVersion)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            return this.readVersionDelegate.Invoke(fpchDLLMajorVersion, fpchDLLMinorVersion, fpchAPIMajorVersion, fpchAPIMinorVersion);
        }

        public short ReadDetailedVersion(short nClientID, StringBuilder fpchAPIVersionInfo, StringBuilder fpchDLLVersionInfo, StringBuilder fpchFWVersionInfo)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            return this.readDetailedVersionDelegate.Invoke(nClientID, fpchAPIVersionInfo, fpchDLLVersionInfo, fpchFWVersionInfo);
        }

        public short GetErrorMsg(short err_code, StringBuilder fpchMessage)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            return this.getErrorMsgDelegate.Invoke(err_code, fpchMessage);
        }

        public short GetLastErrorMsg(short err_code, out int sub_err_code, StringBuilder fpchMessage, short nClientID)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            return this.getLastErrorMsgDelegate.Invoke(err_code, out sub_err_code, fpchMessage, nClientID);
        }

        public short GetHardwareStatus(short nClientID, byte[] fpchClientInfo, short nInfoSize, short nBlockOnRequest)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            return this.getHardwareStatusDelegate.Invoke(nClientID, fpchClientInfo, nInfoSize, nBlockOnRequest);
        }

        /// <summary>
        /// This is the core overload. The others forward here, and it is the only one that checks
        /// the library is open. The DLL's short result is widened to int.
        /// </summary>
        public int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand, short nMessageSize)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            return this.sendCommandDelegate.Invoke(nCommandNumber, nClientId, fpchClientCommand, nMessageSize);
        }

        public int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand)
        {
            this.ThrowIfDisposed();

            // A null command array is sent with size 0; otherwise the size is the array length
            // cast to short.
            var nMessageSize = fpchClientCommand == null ? (short)0 : (short)fpchClientCommand.Length;
            return this.SendCommand(nCommandNumber, nClientId, fpchClientCommand, nMessageSize);
        }

        public int SendCommand(short nCommandNumber, short nClientId)
        {
            this.ThrowIfDisposed();

            return this.SendCommand(nCommandNumber, nClientId, null, 0);
        }

        public int SendCommand(Rp1210Command command, short nClientId, byte[] fpchClientCommand, short nMessageSize)
        {
            this.ThrowIfDisposed();

            // The enum is cast to its numeric value, so the command number sent is whatever short
            // that Rp1210Command member holds.
            return this.SendCommand((short)command, nClientId, fpchClientCommand, nMessageSize);
        }

        public int SendCommand(Rp1210Command command, short nClientId, byte[] fpchClientCommand)
        {
            this.ThrowIfDisposed();

            var nMessageSize = fpchClientCommand == null ? (short)0 : (short)fpchClientCommand.Length;
            return this.SendCommand((short)command, nClientId, fpchClientCommand, nMessageSize);
        }

        public int SendCommand(Rp1210Command command, short nClientId)
        {
            this.ThrowIfDisposed();

            return this.SendCommand((short)command, nClientId, null, 0);
        }

        public short Ioctl(short nClientID, int nIoctlID, IntPtr pInput, IntPtr pOutput)
        {
            this.ThrowIfDisposed();
            this.ThrowIfClosed();

            return this.ioctlDelegate.Invoke(nClientID, nIoctlID, pInput, pOutput);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // CloseLibrary must run before disposed is set, because it starts with
                // ThrowIfDisposed; reversing the two lines would make every Dispose throw. If
                // CloseLibrary throws, disposed stays false and a later Dispose tries again.
                this.CloseLibrary();
                this.disposed = true;
            }
        }

        /// <summary>
        /// Reads the static handle, so it only works after LoadLibrary has set it. A name that
        /// resolves to a zero address is recorded as missing, and the zero pointer is still
        /// returned for the caller to skip.
        /// </summary>
        private static IntPtr GetDelegate(string name, List<string> missingFunctions)
        {
            var address = NativeMethods.GetProcAddress(library, name);
            if (address == IntPtr.Zero)
            {
                missingFunctions.Add(name);
            }

            return address;
        }

        private void ThrowIfDisposed()
        {
            if (this.disposed)
            {
                throw new System.ObjectDisposedException("Rp1210Library has been disposed.");
            }
        }

        private void ClearDelegates()
        {
            this.clientConnectDelegate = null;
            this.clientDisconnectDelegate = null;
            this.sendMessageDelegate = null;
            this.readMessageDelegate = null;
            this.readVersionDelegate = null;
            this.readDetailedVersionDelegate = null;
            this.getErrorMsgDelegate = null;
            this.getLastErrorMsgDelegate = null;
            this.getHardwareStatusDelegate = null;
            this.sendCommandDelegate = null;
            this.ioctlDelegate = null;
        }

        private string[] GetDelegateFunctions()
        {
            var missingFunctions = new List<string>();

            // Each export is converted only when found, so a partial set of delegates can exist
            // until the catch in OpenLibrary clears them.
            var functionPointer = GetDelegate("RP1210_ClientConnect", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.clientConnectDelegate = (Rp1210Delegates.RP1210_ClientConnect)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_ClientConnect));
            }

            functionPointer = GetDelegate("RP1210_ClientDisconnect", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.clientDisconnectDelegate = (Rp1210Delegates.RP1210_ClientDisconnect)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_ClientDisconnect));
            }

            functionPointer = GetDelegate("RP1210_SendMessage", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.sendMessageDelegate = (Rp1210Delegates.RP1210_SendMessage)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_SendMessage));
            }

            functionPointer = GetDelegate("RP1210_ReadMessage", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.readMessageDelegate = (Rp1210Delegates.RP1210_ReadMessage)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_ReadMessage));
            }

            functionPointer = GetDelegate("RP1210_ReadVersion", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.readVersionDelegate = (Rp1210Delegates.RP1210_ReadVersion)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_ReadVersion));
            }

            functionPointer = GetDelegate("RP1210_ReadDetailedVersion", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.readDetailedVersionDelegate = (Rp1210Delegates.RP1210_ReadDetailedVersion)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_ReadDetailedVersion));
            }

            functionPointer = GetDelegate("RP1210_GetErrorMsg", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.getErrorMsgDelegate = (Rp1210Delegates.RP1210_GetErrorMsg)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_GetErrorMsg));
            }

            functionPointer = GetDelegate("RP1210_GetLastErrorMsg", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.getLastErrorMsgDelegate = (Rp1210Delegates.RP1210_GetLastErrorMsg)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_GetLastErrorMsg));
            }

            functionPointer = GetDelegate("RP1210_GetHardwareStatus", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.getHardwareStatusDelegate = (Rp1210Delegates.RP1210_GetHardwareStatus)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_GetHardwareStatus));
            }

            functionPointer = GetDelegate("RP1210_SendCommand", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.sendCommandDelegate = (Rp1210Delegates.RP1210_SendCommand)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_SendCommand));
            }

            functionPointer = GetDelegate("RP1210_Ioctl", missingFunctions);
            if (functionPointer != IntPtr.Zero)
            {
                this.ioctlDelegate = (Rp1210Delegates.RP1210_Ioctl)Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(Rp1210Delegates.RP1210_Ioctl));
            }

            return missingFunctions.ToArray();
        }

        private void ThrowIfClosed()
        {
            // IsOpen is false on instances that did not load the DLL, so they throw here even
            // while another instance holds it open.
            if (!this.IsOpen)
            {
                throw new LibraryNotOpenException("Library is not open.");
            }
        }
    }
}
