namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// These are the return codes of the PassThru functions. The enum is int-backed, unlike the
    /// uint-backed J2534 enums beside it, so cast returned codes explicitly. NoError is 0, so an
    /// unset value reads as success. Codes 0x00 to 0x1D are contiguous. Enum.IsDefined returns
    /// false for any vendor code not listed, so code receiving unknown values must not assume one
    /// of these members.
    /// </summary>
    public enum PassThruError
    {
        /// <summary>
        /// The function call was successful
        /// </summary>
        NoError = 0x00000000,

        /// <summary>
        /// The function is not supported
        /// </summary>
        NotSupported = 0x00000001,

        /// <summary>
        /// Invalid Channel ID value
        /// </summary>
        InvalidChannelID = 0x00000002,

        /// <summary>
        /// Invalid protocol ID value
        /// </summary>
        InvalidProtocolID = 0x00000003,

        /// <summary>
        /// NULL pointer supplied where a valid pointer is required
        /// </summary>
        NullParameter = 0x00000004,

        /// <summary>
        /// IOCTL Value is not supported
        /// </summary>
        InvalidIoctlValue = 0x00000005,

        /// <summary>
        /// Invalid flags values
        /// </summary>
        InvalidFlags = 0x00000006,

        /// <summary>
        /// Undefined error, use PassThruGetLastError for text description
        /// </summary>
        Failed = 0x00000007,

        /// <summary>
        /// Given device ID does not point to an open device
        /// </summary>
        DeviceNotConnected = 0x00000008,

        /// <summary>
        /// Timeout while reading or writing messages
        /// </summary>
        Timeout = 0x00000009,

        /// <summary>
        /// Invalid message structure pointed to by pMsg. Error will indicate exactly which part of the structure is wrong
        /// </summary>
        InvalidMsg = 0x0000000A,

        /// <summary>
        /// Timeout value is larger than J2534_MAX_TIMEOUT
        /// </summary>
        InvalidTimeInterval = 0x0000000B,

        /// <summary>
        /// Number of filters cannot exceed 10
        /// </summary>
        ExceededLimit = 0x0000000C,

        /// <summary>
        /// Invalid message ID
        /// </summary>
        InvalidMsgID = 0x0000000D,

        /// <summary>
        /// Returned when someone either uses the same physical device over two tools or if more than 1 tool is open on the m300
        /// </summary>
        DeviceInUse = 0x0000000E,

        /// <summary>
        /// Invalid ioctl identifier used
        /// </summary>
        InvalidIoctlID = 0x0000000F,

        /// <summary>
        /// No messages available for reading
        /// </summary>
        BufferEmpty = 0x00000010,

        /// <summary>
        /// Returned if adding this message to a buffer would cause that buffer to exceed its allocated size
        /// </summary>
        BufferFull = 0x00000011,

        /// <summary>
        /// Currently not returned by any vendor
        /// </summary>
        BufferOverflow = 0x00000012,

        /// <summary>
        /// The pin requested for the specific ioctl is already in use
        /// </summary>
        PinInvalid = 0x00000013,

        /// <summary>
        /// The specific channel is already open
        /// </summary>
        ChannelInUse = 0x00000014,

        /// <summary>
        /// The message protocol does not match the channel in which the message is being sent
        /// </summary>
        MsgProtocolID = 0x00000015,

        /// <summary>
        /// The filter_id value was invalid, too many filters were attempted to be set, or no filter was set with that identified and an attempt to clear it or use it in the flow_control_message ioctl was used
        /// </summary>
        InvalidFilterID = 0x00000016,

        /// <summary>
        /// No flow control filter with the pattern message was present and ISO-15765 flags_check_consec_frame value of ISO15765_CHECH_FOR_FLOWCTRL_FUNCTIONAL or ISO15765_CHECH_FOR_FLOWCTRL_PHYSICAL was set
        /// </summary>
        NoFlowControl = 0x00000017,

        /// <summary>
        /// Typically occurs when a multichannel is opened and details message or protocol information overlapped between the channels
        /// </summary>
        NotUnique = 0x00000018,

        /// <summary>
        /// The baud requested is impossible based on data_rate of the device or based on a mismatch in the set channels baud rate to a previously set baud rate
        /// </summary>
        InvalidBaudrate = 0x00000019,

        /// <summary>
        /// The device ID provided does not match a currently connected and open device
        /// </summary>
        InvalidDeviceID = 0x0000001A,

        /// <summary>
        /// Error occurred trying to read or write a vehicle manufacturer specific ioctl value in the config file
        /// </summary>
        InvalidKeyword = 0x0000001B,

        /// <summary>
        /// A critical error occurred during the function_library load
        /// </summary>
        FunctionLibraryNotFound = 0x0000001C,

        /// <summary>
        /// No summary text is given for this code.
        /// </summary>
        ApiOpenDeviceCallFailed = 0x0000001D,

        /// <summary>
        /// This value lies far outside the contiguous 0x00 to 0x1D block. A range check such as
        /// value &lt;= 0x1D misses it, so compare against the member itself.
        /// </summary>
        AddressNotClaimed = 0x00010000
    }
}
