using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RP1210
{
    /// <summary>
    /// Signatures for the driver exports that GetDelegateForFunctionPointer binds. Parameter types
    /// and order must match the native functions exactly, or the stack is corrupted at call time.
    /// StringBuilder parameters are passed as writable character buffers, so the caller's Capacity
    /// sets how much the driver may write.
    /// </summary>
    public class Rp1210Delegates
    {
        /// <summary>
        /// Forms a RP1210_ClientConnect call for .NET.
        /// </summary>
        /// <param name="hwndClient">This parameter is the handle of the calling window. This parameter is IntPtr.Null unless the call to RP1210_ClientConnect is to be made in response to the button-up of the left mouse button while the mouse cursor is located on top of the Main Menu icon of an wprite. When this function is called because of a Main Menu icon, the value of hwndClient will be the handle of the calling application.</param>
        /// <param name="nDeviceId">This parameter is the ID value for the device as specified in the RP121032.INI file.</param>
        /// <param name="fpchProtocol">This parameter is the protocol to use. The protocols currently supported are CAN, J1939, SAEJ1708, and SAEJ1939. The protocol string is not case sensitive. Each protocol string has an optional portion to the string. This portion is added to the string after a colon (:). When no optional string is used, the colon is not used. When extended connect strings are required, the additional string needs to be defined in the appropriate RP121032.INI file (e.g. J1939ConnectionModes).</param>
        /// <param name="lSendBuffer">This parameter is the size of the buffer to allocate at initial start up.</param>
        /// <param name="lReceiveBuffer">This parameter is the size of the buffer to allocate at initial start up.</param>
        /// <param name="nIsAppPacketizingIncomingMessages">If the API Application is packetizing incoming messages then nIsAppPacketizingIncomingMessages is set to ‘1’. If the windows DLL is providing this function then one should use ‘0’ as the value passed.</param>
        /// <returns>The return value of the function is either the ID of the client that is attached (a value ranging from 0 to 127) for the communications channel, or a negative number representing an error condition.</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_ClientConnect(
            IntPtr hwndClient,
            short nDeviceId,
            StringBuilder fpchProtocol,
            int lSendBuffer,
            int lReceiveBuffer,
            short nIsAppPacketizingIncomingMessages);

        /// <summary>
        /// Forms a RP1210_ClientDisconnect call for .NET.
        /// </summary>
        /// <param name="nClientID">ID of the communication channel.</param>
        /// <returns>A value of zero is returned for a good status or a negative value for an error.</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_ClientDisconnect(short nClientId);

        /// <summary>
        /// Forms a RP1210_GetErrorMsg call for .NET.
        /// </summary>
        /// <param name="err_code">Error code to get the message from.</param>
        /// <param name="fpchMessage">If the function is successful, then fpchMessage will reference a character string stating the reason for the error.</param>
        /// <returns>A value of zero is returned for a good status or a negative value for an error.</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_GetErrorMsg(
            short err_code,
            StringBuilder fpchMessage);

        /// <summary>
        /// Forms a RP1210_GetHardwareStatus call for .NET.
        /// </summary>
        /// <param name="nClientID">This parameter is the identifier of the device.</param>
        /// <param name="fpchClientInfo">Since the logical communication channel is not conceptually associated with a single device, the fpchClientInfo parameter identifies which device hardware status should read.</param>
        /// <param name="nInfoSize">If the nInfoSize is zero, then the information is placed in the fpchClientInfo buffer. Otherwise, it is assumed to reference the memory space allocated to an array of integers referenced by fpchClientInfo, which represents messages.</param>
        /// <returns>At communication setup and communications recovery, RP1210 implementors should provide in the fpchClientInfo a status which the application can use to query its hardware. This is provided as a value of 0xF0. This value indicates that the API can do communications. This value will be sent in the fpchClientInfo buffer as described above. If the value 0xF0 is returned, then the normal hardware status checks should be performed. Multiple return value are returned and informative ERR_HARDWARE_STATUS_CHANGE status are returned from when the connected device suppliers RP1240 information.</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_GetHardwareStatus(
            short nClientID,
            byte[] fpchClientInfo,
            short nInfoSize,
            short nBlockOnRequest);

        /// <summary>
        /// Forms a RP1210_GetLastErrorMsg call for .NET.
        /// </summary>
        /// <param name="err_code">Error code to get the message from.</param>
        /// <param name="sub_err_code">Sub-error code to get the message from.</param>
        /// <param name="fpchMessage">The error message retrieved. Must be at least 80 characters.</param>
        /// <param name="nClientID">Client ID.</param>
        /// <returns>Character string describing the error.</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_GetLastErrorMsg(
            short err_code,
            out int subErrorCode,
            StringBuilder fpchMessage,
            short nClientID);

        /// <summary>
        /// Forms a RP1210_Ioctl call for .NET.
        /// </summary>
        /// <param name="nClientID">This parameter is the identifier of the device.</param>
        /// <param name="nIoctlID">This parameter is the command identifier for the I/O control operation. An integer value that specifies an operation. If this parameter is zero and the device is a CAN device the application will reset the device but not claim any addresses. If this parameter is zero and the device is a CAN device one of the following operations has been deemed to be an invalid address claim:
        /// 1) If the application has already attempted to re-address the device at least 3 times in an attempt to obtain $fe or $ff
        /// 2) If an address (0x0 through 0xfd) was sent be the app to the DLL during startup. A software defined flag has been set to indicate this is an invalid address claim. (0xfe and 0xff can not be used on startup due to SAE J1939 methodology.)
        /// </param>
        /// <param name="pInput">This parameter is a pointer to the memory space allocated to non-integer input structures.</param>
        /// <param name="pOutput">This parameter is a pointer to the memory space allocated to integer output structures.</param>
        /// <returns>Returns an operation-specific value. The set of return values for CMD_1_THROUGH_10 are defined below along with a return value for the high level ‘Ioctl’ command.</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_Ioctl(
            short nClientID,
            int nIoctlID,
            IntPtr pInput,
            IntPtr pOutput);

        /// <summary>
        /// Forms a RP1210_ReadDetailedVersion call for .NET.
        /// </summary>
        /// <param name="nClientID">This parameter is the ID of the client.  This is the ID obtained from the RP1210 client connect function.</param>
        /// <param name="fpchAPIVersionInfo">This parameter is the buffer in which the API Version Information string is written. The string is written such that inserting a null character (0) after the last character of the string is inserted will always yield a properly terminated text string. The client application must allocate a memory buffer at least 1024 bytes in length for the parameter.</param>
        /// <param name="fpchDLLVersionInfo">This parameter is the buffer in which the API DLL Version Information string is written. The string is written such that inserting a null character (0) after the last character of the string is inserted will always yield a properly terminated text string. The client application must allocate a memory buffer at least 1024 bytes in length for the parameter.</param>
        /// <param name="fpchFWVersionInfo">This parameter is the buffer in which the Firmware Version Information string is written. The string is written such that inserting a null character (0) after the last character of the string is inserted will always yield a properly terminated text string. The client application must allocate a memory buffer at least 1024 bytes in length for the parameter.</param>
        /// <returns>A value of zero is returned for a good status or a negative value for an error.</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_ReadDetailedVersion(
            short nClientID,
            StringBuilder fpchAPIVersionInfo,
            StringBuilder fpchDLLVersionInfo,
            StringBuilder fpchFWVersionInfo);

        /// <summary>
        /// Forms a RP1210_ReadMessage call for .NET.
        /// </summary>
        /// <param name="nClientID">ID of the communication channel.</param>
        /// <param name="fpchAPIMessage">Message buffer to read to. For J1939 API’s, the buffer size required should be at least as large as the number of messages expected to be received on every call. The first data element of the string is a 32-bit timestamp in binary format. This timestamp has interpretation and values similar to the SAE J1939-21 GPS Time information sent in the GPS Time Message (Parameter Group Number 65090). Specifically, the resolution is 250 microseconds. It takes about 35.8 minutes to roll over back to zero hours. Zero zero hours is defined as midnight. The second byte of the message will be defined as an Echo Indication byte. If the echo is on within the protocol string, the echo indication byte shall be set to one (1) in the receive buffer array. If echo is off, the echo indication byte shall be set to zero (0). The DLL will be capable of supporting 254 nodes. The source address is the next byte, and the destination address is specified in the next byte. These source and destination addresses shall be specified from 0 (zero) to 253 (fd Hex).</param>
        /// <param name="nBufferSize">This is the size of fpchAPIMessage</param>
        /// <param name="nBlockOnSend">This parameter specifies whether the call should block or return immediately when no messages are in the wprite message queue. When set to one (1), the function blocks until a message is ready to be returned. There is a maximum of approximately 90 seconds for this function to block. After approximately 90 seconds ERR_COMMAND_TIMEOUT status is returned. The nBlockOnSend parameter should not be confused with the ability to block in Auto-Detect Baud mode.</param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_ReadMessage(
            short nClientID,
            byte[] fpchAPIMessage,
            short nBufferSize,
            short nBlockOnSend);

        /// <summary>
        /// Forms a RP1210_ReadVersion call for .NET.
        /// </summary>
        /// <param name="fpchDLLMajorVersion">This parameter is used to return the DLL Major Version as a NULL terminated string. The client application must allocate a memory buffer at least 5 bytes in length for the parameter.</param>
        /// <param name="fpchDLLMinorVersion">This parameter is used to return the DLL Minor Version as a NULL terminated string. The client application must allocate a memory buffer at least 5 bytes in length for the parameter.</param>
        /// <param name="fpchAPIMajorVersion">This parameter is used to return the API Major Version as a NULL terminated string. The client application must allocate a memory buffer at least 5 bytes in length for the parameter.</param>
        /// <param name="fpchAPIMinorVersion">This parameter is used to return the API Minor Version as a NULL terminated string. The client application must allocate a memory buffer at least 5 bytes in length for the parameter.</param>
        /// <returns>A value of zero is returned for a good status or a negative value for an error.</returns>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate short RP1210_ReadVersion(
            StringBuilder fpchDLLMajorVersion,
            StringBuilder fpchDLLMinorVersion,
            StringBuilder fpchAPIMajorVersion,
            StringBuilder fpchAPIMinorVersion);

        /// <summary>
        /// Forms a RP1210_SendCommand call for .NET.
        /// </summary>
        /// <param name="nCommandNumber">This parameter is the command integer to send. Valid commands are: <see cref="Rp1210Command"/></param>
        /// <param name="nClientID">ID of the communication channel.</param>
        /// <param name="fpchClientCommand">This parameter references an array of bytes which specify the additional parameters to use in the command. When no additional parameters are required, this parameter should be set to IntPtr.Zero.</param>
        /// <param name="nMessageSize">The number of bytes in the fpchClientCommand array. This parameter is ignored by all commands other than CMD_SEND_FILTER and CMD_REPLACE_FILTER.</param>
        /// <returns>The value returned by this function is dependant on the command number as defined in the standard.</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_SendCommand(
            short nCommandNumber,
            short nClientID,
            byte[] fpchClientCommand,
            short nMessageSize);

        /// <summary>
        /// Forms a RP1210_SendMessage call for .NET.
        /// </summary>
        /// <param name="nClientID">ID of the communication channel.</param>
        /// <param name="fpchClientMessage">This parameter references an array of bytes to send. The format of these bytes will mimic the format of bytes returned by RP1210_ReadMessage.</param>
        /// <param name="nMessageSize">This is the size of fpchClientMessage.</param>
        /// <param name="nNotifyStatusOnTx">This parameter should be set to zero for normal operations. When set to non-zero, the corresponding message is sent back on the received message queue.</param>
        /// <param name="nBlockOnSend">This parameter specifies whether the call should block or return immediately until the message has been sent. When set to one (1), the function blocks until a message can be loaded in the transmit queue. There is a maximum of approximately 30 seconds for this function to block. After approximately 30 seconds ERR_COMMAND_TIMEOUT status is returned. Also the function can block until address claiming has been completed.</param>
        /// <returns>If the function is successful, the return value is zero. Otherwise a negative value is returned.</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate short RP1210_SendMessage(
            short nClientID,
            byte[] fpchClientMessage,
            short nMessageSize,
            short nNotifyStatusOnTx,
            short nBlockOnSend);
    }
}
