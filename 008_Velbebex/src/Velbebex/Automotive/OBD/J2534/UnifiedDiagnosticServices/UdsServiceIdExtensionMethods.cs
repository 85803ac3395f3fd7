/*
 * Reports whether a UDS service takes a sub-function byte right after the service ID. The twelve
 * services listed return true; any other UdsServiceId value falls through to false. Callers can
 * use it when laying out or parsing the bytes of a request.
 */
namespace Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices
{
    public static class UdsServiceIdExtensionMethods
    {
        public static bool UsesSubFunctionByte(this UdsServiceId serviceId)
        {
            switch (serviceId)
            {
                case UdsServiceId.DiagnosticSessionControl:
                case UdsServiceId.EcuReset:
                case UdsServiceId.ReadDtcInformation:
                case UdsServiceId.SecurityAccess:
                case UdsServiceId.CommunicationControl:
                case UdsServiceId.DynamicallyDefineDataIdentifier:
                case UdsServiceId.RoutineControl:
                case UdsServiceId.TesterPresent:
                case UdsServiceId.AccessTimingParameters:
                case UdsServiceId.ControlDtcSetting:
                case UdsServiceId.ResponseOnEvent:
                case UdsServiceId.LinkControl:
                    return true;
                default:
                    return false;
            }
        }
    }
}
