using System;
using System.Text;

namespace RP1210
{
	/// <summary>
	/// Direct Wrapper API from C# to an RP1210 DLL
	/// (use hungarian notation to describe types to allow the same parameter names as the C syntax)
	/// </summary>
	public interface IRp1210Library : IDisposable
	{
		/// <summary>
		/// true the Library is open and ready for use; false otherwise.
		/// </summary>
		bool IsOpen { get; }

		/// <summary>
		/// The location/filename of the library
		/// </summary>
		string LibraryFilename { get; }

		/// <summary>
		/// Connects the application to a Vehicle Network Interface (VNI).
		/// </summary>
		/// <param name="nDeviceId">The Device ID to be connected.</param>
		/// <param name="fpchProtocol">
		/// A pointer to a string defining the protocol requested to be used.
		/// Statically assigned in enum Rp1210ProtocolConnections. /// See Appendix B1: List of Protocol Descriptions
		/// </param>
		/// <param name="lSendBuffer">The length of the transmit message queue that the DLL should allocate.</param>
		/// <param name="lReceiveBuffer">lReceive Buffer – - The length of the receive message queue that the DLL should allocate.</param>
		/// <param name="nIsAppPacketizingIncomingMessages"></param>
		/// <returns>A number greater than 0 that represents the Client ID number or an error code as defined</returns>
		short ClientConnect(
			short nDeviceId,
			string fpchProtocol,
			int lSendBuffer,
			int lReceiveBuffer,
			short nIsAppPacketizingIncomingMessages);

		/// <summary>
		/// Disconnects a previously connected application from the VNI. If the last client is disconnected from a data pipe, 
		/// then the data pipe closes. It is safe to call this command for every RP1210_ClientConnect call issued.
		/// It is safe to call this command multiple times without error. However, if an ECU is disconnected and then connected 
		/// again to a network hardware device, ECUs later in the address list may get a new address.
		/// </summary>
		/// <param name="nClientId">The Client ID returned in the RP1210_ClientConnect call.</param>
		short ClientDisconnect(short nClientId);
		
		/// <summary>
		/// Closes the Dynamically Linked Library (*.dll) that implements this RP1210 API Specification
		/// </summary>
		void CloseLibrary();

		/// <summary>
		/// Provides a textual error String.
		/// </summary>
		/// <param name="err_code">A value greater than RP1210_ERR_MAX as defined above</param>
		/// <param name="fpchMessage">The error description string.</param>
		short GetErrorMsg(short err_code, StringBuilder fpchMessage);

		/// <summary>
		/// Gets the hardware status and error bytes.
		/// </summary>
		/// <param name="nClientID">Valid ClientID. When zero is used will return status from all clients.</param>
		/// <param name="fpchClientInfo">Pointer to a string. Maximum length: bytes = 9 * number of protocols</param>
		/// <param name="nInfoSize">Size of the buffer as reserved by the application</param>
		/// <param name="nBlockOnRequest">
		/// Possible Values:
		/// 0 – Do not block. Just return device status information received since last request.
		/// 1 – Wait for a device status packet to be received to guarantee most current status information.
		/// </param>
		short GetHardwareStatus(
			short nClientID,
			byte[] fpchClientInfo,
			short nInfoSize,
			short nBlockOnRequest);

		/// <summary>
		/// Provides textual error strings and error codes.
		/// </summary>
		/// <param name="err_code">A value greater than RP1210_ERR_MAX as defined above</param>
		/// <param name="sub_err_code">Module specific error code.</param>
		/// <param name="fpchMessage">The error description string.</param>
		/// <param name="nClientID">Valid ClientID. When zero returns the last value recorded by the system.</param>
		short GetLastErrorMsg(
			short err_code,
			out int sub_err_code,
			StringBuilder fpchMessage,
			short nClientID);

		/// <summary>
		/// Opens dynamically linked library (*.dll) that implements the RP1210 API Specification
		/// </summary>
		/// <param name="filename">driver filename</param>
		void OpenLibrary(string filename);

		/// <summary>
		/// Reads the detailed version information for the DLL, firmware, and application interface.
		/// </summary>
		/// <param name="nClientID">90608-3. Add nClientID as a parameter to identify the DLL instance.</param>
		/// <param name="fpchAPIVersionInfo"> Returns the API’s version as a vendor specified string.</param>
		/// <param name="fpchDLLVersionInfo">Returns the DLL’s version as a vendor specified string.</param>
		/// <param name="fpchFWVersionInfo">Returns the Firmware’s version as a vendor specified string.</param>
		short ReadDetailedVersion(
			short nClientID,
			StringBuilder fpchAPIVersionInfo,
			StringBuilder fpchDLLVersionInfo,
			StringBuilder fpchFWVersionInfo);

		/// <summary>
		/// Reads a message from the protocol specified by nClientId.
		/// </summary>
		/// <param name="nClientId">The Client ID number returned from RP1210_ClientConnect.</param>
		/// <param name="fpchAPIMessage">
		/// Pointer to the message structure to which the message will be written.
		/// Maximum length of a received J1939 message = 2069 bytes (see 4.1.0 for message structure)
		/// </param>
		/// <param name="nBufferSize">The length of the user buffer.</param>
		/// <param name="nBlockOnSend">90608-8. Added in release F&F/GG.
		/// 0x00 – Block until message received.
		/// 0x01 – Return immediately, any message available returned.</param>
		/// <returns>
		/// < 0 if an error occurred
		/// = 0 if no message was waiting to be processed
		/// Greater than zero if the message was read successfully. The number returned is the ClientID of the client for which the message was read.
		/// </returns>
		short ReadMessage(
			short nClientId,
			byte[] fpchAPIMessage,
			short nBufferSize,
			short nBlockOnSend);

		/// <summary>
		/// Returns the version numbers of the RP1210 API Specification to which the DLL is written.
		/// </summary>
		/// <param name="fpchDLLMajorVersion">Major version number of the DLL</param>
		/// <param name="fpchDLLMinorVersion">Minor version number of the DLL</param>
		/// <param name="fpchAPIMajorVersion">Major version number of the RP1210 Specification</param>
		/// <param name="fpchAPIMinorVersion">Minor version number of the RP1210 Specification</param>
		/// <returns>
		/// If the call failed, the return value will be zero; call RP1210_GetError to retrieve the cause of the failure. 
		/// Otherwise, it will be greater than zero.
		/// </returns>
		short ReadVersion(
			StringBuilder fpchDLLMajorVersion,
			StringBuilder fpchDLLMinorVersion,
			StringBuilder fpchAPIMajorVersion,
			StringBuilder fpchAPIMinorVersion);

		/// <summary>
		/// Sends Protocol and Hardware specific commands.
		/// </summary>
		/// <param name="command">The commands' index code.</param>
		/// <param name="nClientId">
		/// Client ID returned from client connect The specified client ID only affects commands to hardware. 
		/// The device may service commands from all connected clients.
		/// </param>
		int SendCommand(
			Rp1210Command command,
			short nClientId);

		/// <summary>
		/// Sends Protocol and Hardware specific commands.
		/// </summary>
		/// <param name="command">The commands' index code.</param>
		/// <param name="nClientId">
		/// Client ID returned from client connect The specified client ID only affects commands to hardware. 
		/// The device may service commands from all connected clients.
		/// </param>
		/// <param name="fpchClientCommand">
		/// A pointer to the buffer containing data for the action.  If nCommandNumber is equal to 0, 3 - 9, 15, 17, 19, 22, or 25, 
		/// the pointer may be a null pointer, since no additional data is required. Strings must be null terminated with no escape byte prior to the null.
		/// </param>
		int SendCommand(
			Rp1210Command command,
			short nClientId,
			byte[] fpchClientCommand);

		/// <summary>
		/// Sends Protocol and Hardware specific commands.
		/// </summary>
		/// <param name="command">The commands' index code.</param>
		/// <param name="nClientId">
		/// Client ID returned from client connect The specified client ID only affects commands to hardware. 
		/// The device may service commands from all connected clients.
		/// </param>
		/// <param name="fpchClientCommand">
		/// A pointer to the buffer containing data for the action.  If nCommandNumber is equal to 0, 3 - 9, 15, 17, 19, 22, or 25, 
		/// the pointer may be a null pointer, since no additional data is required. Strings must be null terminated with no escape byte prior to the null.
		/// </param>
		/// <param name="nMessageSize">The size of the message being sent. For strings include any null terminators.</param>
		int SendCommand(
			Rp1210Command command,
			short nClientId,
			byte[] fpchClientCommand,
			short nMessageSize);

		/// <summary>
		/// Sends Protocol and Hardware specific commands.
		/// </summary>
		/// <param name="nCommandNumber">The commands' index code.</param>
		/// <param name="nClientId">
		/// Client ID returned from client connect The specified client ID only affects commands to hardware. 
		/// The device may service commands from all connected clients.
		/// </param>
		int SendCommand(
			short nCommandNumber,
			short nClientId);

		/// <summary>
		/// Sends Protocol and Hardware specific commands.
		/// </summary>
		/// <param name="nCommandNumber">The commands' index code.</param>
		/// <param name="nClientId">
		/// Client ID returned from client connect The specified client ID only affects commands to hardware. 
		/// The device may service commands from all connected clients.
		/// </param>
		/// <param name="fpchClientCommand">
		/// A pointer to the buffer containing data for the action.  If nCommandNumber is equal to 0, 3 - 9, 15, 17, 19, 22, or 25, 
		/// the pointer may be a null pointer, since no additional data is required. Strings must be null terminated with no escape byte prior to the null.
		/// </param>
		int SendCommand(
			short nCommandNumber,
			short nClientId,
			byte[] fpchClientCommand);

		/// <summary>
		/// Sends Protocol and Hardware specific commands.
		/// </summary>
		/// <param name="nCommandNumber">The commands' index code.</param>
		/// <param name="nClientId">
		/// Client ID returned from client connect The specified client ID only affects commands to hardware. 
		/// The device may service commands from all connected clients.
		/// </param>
		/// <param name="fpchClientCommand">
		/// A pointer to the buffer containing data for the action.  If nCommandNumber is equal to 0, 3 - 9, 15, 17, 19, 22, or 25, 
		/// the pointer may be a null pointer, since no additional data is required. Strings must be null terminated with no escape byte prior to the null.
		/// </param>
		/// <param name="nMessageSize">The size of the message being sent. For strings include any null terminators.</param>
		int SendCommand(
			short nCommandNumber,
			short nClientId,
			byte[] fpchClientCommand,
			short nMessageSize);

		/// <summary>
		/// Queues a message to be transmitted across the protocol specified by nClientId.
		/// </summary>
		/// <param name="nClientId">The Client ID number returned from RP1210_ClientConnect.</param>
		/// <param name="fpchClientMessage">
		///	Pointer to the message structure to be transmitted.
		/// Maximum length of a transmitted J1939 message = 1037 bytes (see 4.1.0 for message structure)
		/// </param>
		/// <param name="nNotifyStatusOnTx">
		/// Sets whether or not a message should be placed in the receive	queue when transmitted. 
		/// 0 – Do not notify application upon transmit. 
		/// 1– Notify application upon transmit. 
		/// 2– Notify upon errors (6.10 only)
		/// </param>
		/// <param name="nBlockOnSend">
		/// Added in release F&F/GG. 
		/// 0– Block until message sent. 
		/// 1– Return immediately, message may not have been sent
		/// </param>
		/// <returns>
		/// < 0 if an error occurred 
		/// = 0 if no message was waiting to be processed 
		/// > 0 if the message was sent successfully. The number returned is the ClientID of the client for which the message was sent.
		/// </returns>
		short SendMessage(
			short nClientId,
			byte[] fpchClientMessage,
			short nNotifyStatusOnTx,
			short nBlockOnSend);
	}
}
