/*
 * Names the numeric RP1210 error codes, so an int returned by a driver call can be cast to a named
 * value. Rp1210ErrorCodeWrapperException does this cast to build its message. The values mix hex
 * and decimal literals and are not contiguous.
 */
namespace RP1210
{
	/// <summary>
	/// A list of the RP1210 error codes as defined in the RP1210 Api document
	/// </summary>
    public enum Rp1210ErrorCode
    {
	    /// <summary>
	    /// Zero is the only value here that means success.
	    /// </summary>
	    NoErrors = 0x000,
	    /// <summary>
	    /// The error codes start at 0x080 (128), so values 0x001 to 0x07F have no name in this
	    /// enum.
	    /// </summary>
	    DllNotInitialized = 0x080,
	    InvalidClientId = 0x081,
	    ClientAlreadyConnected = 0x082,
	    ClientAreaFull = 0x083,
	    FreeMemory = 0x084,
	    NotEnoughMemory = 0x085,
	    InvalidDevice = 0x086,
	    DeviceInUse = 0x087,
	    InvalidProtocol = 0x088,
	    TxQueueFull = 0x089,
	    TxQueueCorrupt = 0x08A,
	    RxQueueFull = 0x08B,
	    RxQueueCorrupt = 0x08C,
	    MessageTooLong = 0x08D,
	    HardwareNotResponding = 0x08E,
	    CommandNotSupported = 0x08F,
	    InvalidCommand = 0x090,
	    TxMessageStatus = 0x091,
	    AddressClaimFailed = 0x092,
	    CannotSetPriority = 0x093,
	    ClientDisconnected = 0x094,
	    ConnectNotAllowed = 0x095,
	    ChangeModeFailed = 0x096,
	    BusOff = 0x097,
	    CouldNotTxAddressClaimed = 0x098,
	    AddressLost = 0x099,
	    CodeNotFound = 0x09A,
	    BlockNotAllowed = 0x09B,
	    MultipleClientsConnected = 0x09C,
	    AddressNeverClaimed = 0x09D,
	    WindowHandleRequired = 0x09E,
	    MessageNotSent = 0x09F,
	    MaxNotifyExceeded = 0x0A0,
	    MaxFiltersExceeded = 0x0A1,
	    HardwareStatusChange = 0x0A2,
	    /// <summary>
	    /// The codes jump from 0x0A2 (162) to 0x0CA (202) here.
	    /// </summary>
	    IniFileNotInWinDir = 0x0CA,
	    IniSectionNotFound = 0x0CC,
	    IniKeyNotFound = 0x0CD,
	    InvalidKeyString = 0x0CE,
	    DeviceNotSupported = 0x0CF,
	    InvalidPortParam = 0x0D0,
	    CommandTimedOut = 0x0D5,
	    OsNotSupported = 0x0DC,
	    CommandQueueIsFull = 0x0DE,
	    CannotSetCanBaudrate = 0x0E0,
	    CannotClaimBroadcastAddress = 0x0E1,
	    OutOfAddressResources = 0x0E2,
	    AddressReleaseFailed = 0x0E3,
	    CommDeviceInUse = 0x0E6,
	    /// <summary>
	    /// 0x1B9 is 441. The summaries on the codes that follow give the older decimal number of
	    /// each.
	    /// </summary>
	    DataLinkConflict = 0x1B9,

		/// <summary>
		/// 192 old
		/// </summary>
	    AdapterNotResponding = 0x1C5,

		/// <summary>
		/// 193 old
		/// </summary>
	    CanBaudSetNonstandard = 0x1C6,

		/// <summary>
		/// 196 old
		/// </summary>
	    MultipleConnectionsNotAllowedNow = 0x1C7,

		/// <summary>
		/// 194 old
		/// </summary>
	    J1708BaudSetNonstandard = 0x1C8,

		/// <summary>
		/// 195 old
		/// </summary>
	    J1939BaudSetNonstandard = 0x1C9,

		/// <summary>
		/// 197 old
		/// </summary>
	    Iso15765BaudSetNonstandard = 0x1CA,

		/// <summary>
		/// 198 old
		/// </summary>
	    J1850BaudSetNonstandard = 0x1CB,
	    /// <summary>
	    /// Decimal literals start here. 600 is 0x258, which puts these four above every hex-valued
	    /// code.
	    /// </summary>
	    InvalidIoctlId = 600,
	    NullParameter = 601,
	    HardwareNotSupported = 602,
	    CannotDetermineBaudRate = 603
	    }
}
