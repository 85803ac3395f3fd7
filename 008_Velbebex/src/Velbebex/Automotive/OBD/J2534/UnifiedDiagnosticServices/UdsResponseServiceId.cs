/*
 * Positive-response service IDs of UDS (ISO 14229): each value is its request ID in UdsServiceId
 * plus 0x40, so ReadDataByIdentifier 0x22 is answered with 0x62.
 */
namespace Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices
{
    public enum UdsResponseServiceId
    {
        DiagnosticSessionControl = 0x50,
        EcuReset = 0x51,
        ClearDiagnosticInformation = 0x54,
        ReadDtcInformation = 0x59,
        ReadDataByIdentifier = 0x62,
        ReadMemoryByAddress = 0x63,
        ReadScalingDataByIdentifier = 0x64,
        SecurityAccess = 0x67,
        CommunicationControl = 0x68,
        ReadDataByPeriodicIdentifier = 0x6A,
        DynamicallyDefineDataIdentifier = 0x6C,
        WriteDataByIdentifier = 0x6E,
        InputOutputControlByIdentifier = 0x6F,
        RoutineControl = 0x71,
        RequestDownload = 0x74,
        RequestUpload = 0x75,
        TransferData = 0x76,
        RequestTransferExit = 0x77,
        RequestFileTransfer = 0x78,
        TesterPresent = 0x7E,
        WriteMemoryByAddress = 0x7D,
        /// <summary>
        /// Services from 0x83 upward answer at 0xC3 and above, still request plus 0x40.
        /// </summary>
        AccessTimingParameters = 0xC3,
        SecuredDataTransmission = 0xC4,
        ControlDtcSettings = 0xC5,
        ResponseOnEvent = 0xC6,
        LinkControl = 0xC7,
    }
}
