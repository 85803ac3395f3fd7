namespace Velbebex.Automotive.VehicleCommunicationInterfaceDetection
{
    /// <summary>
    /// Values marked as used in .vehicletypedefinition files must stay exactly as written.
    /// Otherwise existing files will no longer match them.
    /// </summary>
    public static class VciProtocolStrings
    {
        public const string Obd = "OBD"; // Used in the "*.vehicletypedefinition" files
        public const string WwhObd = "WWH-OBD"; // Used in the "*.vehicletypedefinition" files
        public const string Uds = "UDS";
        public const string Iso9141 = "ISO 9141"; // Used in the "*.vehicletypedefinition" files
        public const string J1850Pwm = "J1850 PWM";
        public const string J1850Vpw = "J1850 VPW";
        public const string Iso14230 = "ISO 14230";
        public const string J1939 = "J1939";
        public const string AutomaticallyDetected = "Automatically detected";
        public const string ElectricVehicle = "EV";
    }
}
