namespace RP1210
{
	/// <summary>
	/// A list of RP1210 commands according to RP1210 API document
	/// </summary>
	public enum Rp1210Command
	{
		/// <summary>
		/// Resets Device Protocol Handler Module, Resets RX and TX buffers, and Clears Networking variables.(J1939), 
		/// </summary>
		ResetDevice = 0x00,

		/// <summary>
		/// Sets all filters states to receive (at least initially), 
		/// </summary>
		SetAllFiltersStatesToPass = 0x03,

		/// <summary>
		/// Sets the communications state for a given set of messages. All messages are initially set to be discarded. 
		/// Can request an address be claimed if supported by hardware.(J1939)
		/// </summary>
		SetMessageFilteringForJ1939 = 0x04,

		/// <summary>
		/// Sets the communications state for a given set of messages. All messages are initially set to be discarded. (Can)
		/// </summary>
		SetMessageFilteringForCan = 0x05,

		/// <summary>
		/// Sets the communications state for a given set of messages. All messages are initially set to be discarded. (J1708)
		/// </summary>
		SetMessageFilteringForJ1708 = 0x07,

		/// <summary>
		/// Sets the communications state for a given set of messages. All messages are initially set to be discarded. (J1850)
		/// </summary>
		SetMessageFilteringForJ1850 = 0x08,

		/// <summary>
		/// Sets the communications state for a given set of messages. All messages are initially set to be discarded. (Iso15765)
		/// </summary>
		SetMessageFilteringForIso15765 = 0x09,

		/// <summary>
		/// Request that the device pack up all requested (and pertinent) neworking variables into a packet and deliver them to the application. (J1939)
		/// </summary>
		GenericDriverCommand = 0x0E,

		/// <summary>
		/// Sets the J1708 mode rotocol mode for the J1708 device. Will only work on devices that support multiple J1708 modes. 
		/// The application must first attach to the device to determine if multiple J1708 modes are supported on the device. (J1708)
		/// </summary>
		SetJ1708Mode = 0x0F,

		/// <summary>
		/// Controls whether or not transmitted messages will be echoed to the receive queue. 0 = Do not echo Tx messages in RX buffers, 
		/// 1 = Do echo Tx messages in RX buffers
		/// </summary>
		EchoTransmittedMessages = 0x10,

		/// <summary>
		/// Sets all filters states to discard (at least initially),
		/// </summary>
		SetAllFiltersStatesToDiscard = 0x11,

		/// <summary>
		/// Sets the global message reception state to block (0) or allow (1). 
		/// This command is used to control message reception while an application is communicating over the network. 
		/// For example, an application may request to receive some set of messages that, when combined with additional messages 
		/// programmed by another application, may result in the application being swamped with messages. 
		/// This command can be used to temporarily prevent messages from being received until the application is ready to handle them.
		/// </summary>
		SetMessageReceive = 0x12,

		/// <summary>
		/// Prevents a certain address from being used as well as releases that address if it is already in use. (J1708)
		/// </summary>
		ProtectJ1939Address = 0x13,

		/// <summary>
		/// Sets the communications state for messages addressed to 255 (Broadcasts) for J1708. 
		/// Default is set to block. Use command 4 to set protocol specific valid messages. (J1708)
		/// </summary>
		SetBroadcastForJ1708 = 0x14,

		/// <summary>
		/// Sets the communications state for messages addressed to (Broadcasts) for Can.
		/// Default is set to block. Use command 4 to set protocol specific valid messages.
		/// </summary>
		SetBroadcastForCan = 0x15,

		/// <summary>
		/// Sets the communications state for messages addressed to 255 (Broadcasts) for J1939. 
		/// Default is set to block. Use command 4 to set protocol specific valid messages. (J1939)
		/// </summary>
		SetBroadcastForJ1939 = 0x16,

		/// <summary>
		/// Sets the communications state for messages addressed to 255 (Broadcasts) for J1850. 
		/// Default is set to block. Use command 4 to set protocol specific valid messages.(J1850)
		/// </summary>
		SetBroadcastForJ1850 = 0x17,

		/// <summary>
		/// Sets the action that will happen when a packet received matches the filter condition or not. (J1708)
		/// </summary>
		SetJ1708FilterType = 0x18,

		/// <summary>
		///  Sets the action that will happen when a packet received matches the filter condition or not. (J1939)
		/// </summary>
		SetJ1939FilterType = 0x19,

		/// <summary>
		/// Sets the action that will happen when a packet received matches the filter condition or not. (Can)
		/// </summary>
		SetCanFilterType = 0x1A,

		/// <summary>
		/// Sets wait time between <Brd-X> and <X> where X is the CA who shares the same MAC address.(J1939)
		/// </summary>
		SetJ1939InterpacketTime = 0x1B,

		/// <summary>
		/// Sets the maximum number of error bytes to be returned in the receive buffer. (Can)
		/// </summary>
		SetMaxErrorMsgSize = 0x1C,

		/// <summary>
		/// Fail all future connection request from client applications. (J1939)
		/// </summary>
		DisallowFurtherConnections = 0x1D,

		/// <summary>
		/// Sets the action that will happen when a packet received matches the filter condition or not. (J1850)
		/// </summary>
		SetJ1850FilterType = 0x1E,

		/// <summary>
		/// Add addresses to the list of those in which this DLL will respond with CANNOT CLAIM ADDRESS. (J1939)
		/// </summary>
		ReleaseJ1939Address = 0x1F,

		/// <summary>
		/// Sets the action that will happen when a packet received matches the filter condition or not. (Iso15765)
		/// </summary>
		SetIso15765FilterType = 0x20,

		/// <summary>
		/// Sets the communications state for messages addressed to 255 (Broadcasts) for Iso15765. 
		/// Default is set to block. Use command 4 to set protocol specific valid messages. (I15765)
		/// </summary>
		SetBroadcastForIso15765 = 0x21,

		/// <summary>
		/// Instructs module to implement multi-frame transport with address flow control for ISO15765-2. (Iso15765)
		/// </summary>
		SetIso15765FlowControl = 0x22,

		/// <summary>
		/// Removes the multi-frame transport flow control being implemented by command 34 for ISO15765-2. (Iso15765)
		/// </summary>
		ClearIso15765FlowControl = 0x23,

		/// <summary>
		/// Instructs module to set the initial Tx identifier according to the message link type: 
		///		6 = 250 kbps 11-bit 
		///		7 = 250 kbps 29-bit 
		///		8 = 500 kbps 11-bit 
		///		9 = 500 kbps 29-bit for ISO15765-2. (Iso15765)
		/// </summary>
		SetIso15765LinkType = 0x24,

		/// <summary>
		/// Sets the J1939 network Baud Rate. (J1939)
		/// </summary>
		SetJ1939Baud = 0x25,

		/// <summary>
		/// Sets the Iso15765 Network Baud Rate. 
		/// This is the physical hardware of the CAN bus, not the baud rate of the adapter. (Iso15765)
		/// </summary>
		SetIso15765Baud = 0x26,

		/// <summary>
		/// Flushes the message transmit and receive buffers. (J1939, Can, J1708, J1850, Iso15765)
		/// </summary>
		FlushTxRxBuffers = 0x27,

		/// <summary>
		/// Sets the communications state for messages addressed to 255 (Broadcasts) for Kwp200. 
		/// Default is set to block. Use command 4 to set protocol specific valid messages.
		/// </summary>
		SetBroadcastForKwp2000 = 0x29,

		/// <summary>
		/// Sets the communications state for messages addressed to 255 (Broadcasts) for Iso9141.
		/// Default is set to block. Use command 4 to set protocol specific valid messages. 
		/// </summary>
		SetBroadcastForIso9141 = 0x2A,

		/// <summary>
		/// Return the current connection speed of the Protocol in Bits per Second.
		/// The output will have a maximum of 7 ASCII numerals, and text include “bps”. 
		/// The nClientID parameter should be used to specify the Protocol of interest. (all protocols)
		/// </summary>
		GetProtocolConnectionSpeed = 0x2D,

		/// <summary>
		/// Sets the ISO9141/KWP2000 mode to 5Baud (Legacy), Always Double Speed (N2000), and 
		/// Douple Speed with Tester Addressing (KWP2000) (Iso9141, Kwp2000)
		/// </summary>
		SetIso9141Kwp2000Mode = 0x2E,

		/// <summary>
		/// Channel 0 is the primary CAN connection, (Can)
		/// Channel 1 is the secondary CAN connection (if supported), (Can)
		/// Bit 7 of nBaud determines listen-only or normal mode. (Can)
		/// Return value is 1 if the channel is listen-only or 0 if the channel is in normal mode.
		/// </summary>
		SetCanBaud = 0x2F,

		/// <summary>
		/// Gets the state of hardware power for processing messages. If wireless communication between
		/// PC and hardware is lost, hardware power is disabled before communication is restored.
		/// Returns: 1 If hardware is transmitting, 0 if hardware is not transmitting. (Can)
		/// </summary>
		GetWirelessState = 0x30,

		/// <summary>
		/// Sets the number of milliseconds that the VNI will block on a SendMessage request. 
		/// This will only applies to VNI hardware that supports a multi-frame protocol.
		/// </summary>
		SetBlockTimeout = 0xD7,

		/// <summary>
		/// The the slowest connection speed in bits per second required to be supported. (J1708)
		/// </summary>
		SetJ1708Baud = 0x131
	}
}
