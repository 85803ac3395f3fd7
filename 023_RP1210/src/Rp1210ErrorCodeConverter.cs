/*
 * Turns an Rp1210ErrorCode into display text with a single switch. Some members get a full
 * sentence, while the rest get their own member name as a string. Any value the switch does not
 * match falls through to one fallback string.
 */
namespace RP1210
{
    public static class Rp1210ErrorCodeConverter
    {
        /// <summary>
        /// There is no default branch. A value that is not listed, including an integer cast to the
        /// enum that matches no member, ends at the return after the switch. Because C# rejects
        /// duplicate case labels, every listed member has its own underlying value.
        /// </summary>
        public static string ConvertErrorCodeToMessage(Rp1210ErrorCode errorCode)
        {
            switch (errorCode)
            {
                // Success also produces text, so a caller cannot tell success from failure by
                // whether a string came back and must compare the code itself.
                case Rp1210ErrorCode.NoErrors:
                return "No error occurred";
                // This case and many below return the member name unchanged rather than a
                // sentence, so their text adds nothing to what the enum already tells the caller.
                // Turning one into a sentence changes only the message shown.
                case Rp1210ErrorCode.CommandTimedOut:
                return "CommandTimedOut";
                case Rp1210ErrorCode.DllNotInitialized:
                return "The API DLL was not initialized.";
                case Rp1210ErrorCode.InvalidClientId:
                return "The identifier for the client was invalid.";
                case Rp1210ErrorCode.ClientAlreadyConnected:
                return "The client is already connection to the specified device.";
                case Rp1210ErrorCode.ClientAreaFull:
                return "The maximum number of connections has been reached.";
                case Rp1210ErrorCode.FreeMemory:
                return "FreeMemory";
                case Rp1210ErrorCode.NotEnoughMemory:
                return "The API DLL could not allocate enough memory to create the client.";
                case Rp1210ErrorCode.InvalidDevice:
                return "The specified device ID is invalid.";
                case Rp1210ErrorCode.DeviceInUse:
                return "The specified device is already in use and does not have the ability to maintain connections with multiple clients simultaneously.";
                // The text names fpchProtocol, the connect string that Rp1210Library.ClientConnect
                // passes to the DLL, so this code points the reader at that argument.
                case Rp1210ErrorCode.InvalidProtocol:
                return "The specified protocol is invalid or unsupported or the extended connect string (fpchProtocol) was incorrect or unsupported.";
                // The four transmit and receive queue codes, full and corrupt, all return bare
                // names.
                case Rp1210ErrorCode.TxQueueFull:
                return "TxQueueFull";
                case Rp1210ErrorCode.TxQueueCorrupt:
                return "TxQueueCorrupt";
                case Rp1210ErrorCode.RxQueueFull:
                return "RxQueueFull";
                case Rp1210ErrorCode.RxQueueCorrupt:
                return "RxQueueCorrupt";
                case Rp1210ErrorCode.MessageTooLong:
                return "MessageTooLong";
                case Rp1210ErrorCode.HardwareNotResponding:
                return "The device is not connected or has gone into a state of not responding.";
                case Rp1210ErrorCode.CommandNotSupported:
                return "CommandNotSupported";
                case Rp1210ErrorCode.InvalidCommand:
                return "Command number not supported or the associated command parameters are specified incorrectly.";
                case Rp1210ErrorCode.TxMessageStatus:
                return "TxMessageStatus";
                case Rp1210ErrorCode.AddressClaimFailed:
                return "AddressClaimFailed";
                case Rp1210ErrorCode.CannotSetPriority:
                return "CannotSetPriority";
                case Rp1210ErrorCode.ClientDisconnected:
                return "ClientDisconnected";
                // This and MultipleConnectionsNotAllowedNow both describe a refused extra
                // connection. Only the latter's text names the call that caused the refusal.
                case Rp1210ErrorCode.ConnectNotAllowed:
                return "Only one connection is allowed in the requested mode.";
                case Rp1210ErrorCode.ChangeModeFailed:
                return "ChangeModeFailed";
                case Rp1210ErrorCode.BusOff:
                return "BusOff";
                case Rp1210ErrorCode.CouldNotTxAddressClaimed:
                return "CouldNotTxAddressClaimed";
                case Rp1210ErrorCode.AddressLost:
                return "AddressLost";
                case Rp1210ErrorCode.CodeNotFound:
                return "CodeNotFound";
                case Rp1210ErrorCode.BlockNotAllowed:
                return "BlockNotAllowed";
                case Rp1210ErrorCode.MultipleClientsConnected:
                return "MultipleClientsConnected";
                case Rp1210ErrorCode.AddressNeverClaimed:
                return "AddressNeverClaimed";
                case Rp1210ErrorCode.WindowHandleRequired:
                return "WindowHandleRequired";
                case Rp1210ErrorCode.MessageNotSent:
                return "MessageNotSent";
                case Rp1210ErrorCode.MaxNotifyExceeded:
                return "MaxNotifyExceeded";
                case Rp1210ErrorCode.MaxFiltersExceeded:
                return "MaxFiltersExceeded";
                case Rp1210ErrorCode.HardwareStatusChange:
                return "HardwareStatusChange";
                case Rp1210ErrorCode.IniFileNotInWinDir:
                return "IniFileNotInWinDir";
                case Rp1210ErrorCode.IniSectionNotFound:
                return "IniSectionNotFound";
                case Rp1210ErrorCode.IniKeyNotFound:
                return "IniKeyNotFound";
                case Rp1210ErrorCode.InvalidKeyString:
                return "InvalidKeyString";
                case Rp1210ErrorCode.DeviceNotSupported:
                return "DeviceNotSupported";
                case Rp1210ErrorCode.InvalidPortParam:
                return "InvalidPortParam";
                case Rp1210ErrorCode.OsNotSupported:
                return "OsNotSupported";
                case Rp1210ErrorCode.CommandQueueIsFull:
                return "CommandQueueIsFull";
                case Rp1210ErrorCode.CannotSetCanBaudrate:
                return "CannotSetCanBaudrate";
                case Rp1210ErrorCode.CannotClaimBroadcastAddress:
                return "CannotClaimBroadcastAddress";
                case Rp1210ErrorCode.OutOfAddressResources:
                return "OutOfAddressResources";
                case Rp1210ErrorCode.AddressReleaseFailed:
                return "AddressReleaseFailed";
                case Rp1210ErrorCode.CommDeviceInUse:
                return "CommDeviceInUse";
                case Rp1210ErrorCode.DataLinkConflict:
                return "DataLinkConflict";
                case Rp1210ErrorCode.AdapterNotResponding:
                return "AdapterNotResponding";
                case Rp1210ErrorCode.CanBaudSetNonstandard:
                return "CanBaudSetNonstandard";
                case Rp1210ErrorCode.MultipleConnectionsNotAllowedNow:
                return "There is a currently an established connection which has disallowed multiple connections (using RP1210_Disallow_Further_Connections).";
                // This and the three cases that follow share one sentence shape, differing only in
                // the protocol named: J1708, J1939, ISO15765 and J1850. Each reports that a
                // connection already open with a custom baud rate blocks the new one.
                case Rp1210ErrorCode.J1708BaudSetNonstandard:
                return "Unable to connect using J1708 as there is a connection currently established which has a custom baud rate set.";
                case Rp1210ErrorCode.J1939BaudSetNonstandard:
                return "Unable to connect using J1939 as there is a connection currently established which has a custom baud rate set.";
                case Rp1210ErrorCode.Iso15765BaudSetNonstandard:
                return "Unable to connect using ISO15765 as there is a connection currently established which has a custom baud rate set.";
                case Rp1210ErrorCode.J1850BaudSetNonstandard:
                return "Unable to connect using J1850 as there is a connection currently established which has a custom baud rate set.";
                case Rp1210ErrorCode.InvalidIoctlId:
                return "InvalidIoctlId";
                case Rp1210ErrorCode.NullParameter:
                return "NullParameter";
                case Rp1210ErrorCode.HardwareNotSupported:
                return "HardwareNotSupported";
                case Rp1210ErrorCode.CannotDetermineBaudRate:
                return "CannotDetermineBaudRate";
            }

            // Reached for any code the switch does not list. Adding a member to Rp1210ErrorCode
            // without a case here yields this text rather than a compile error.
            return "Unknown error";
        }
    }
}
