namespace RP1210
{
    /// <summary>
    /// Several sample public group numbers (i.e. PGNs)
    /// </summary>
    public static class ParameterGroupNumbers 
    {
        /// <summary>
        /// The engine's torque and speed along with other parameters.
        /// 
        /// Example: { 0x00, 0xF0, 0x90, 0xF7, 0x10, 0xFF, 0x20, 0x38 }
        ///          { 0x00, 0xF0, 0x04, 0xF7, 0x10, 0xFF, 0x50, 0x9E }
        /// </summary>
        public const int ElectronicEngineController1 = 0xF004;

        /// <summary>
        /// The speed that the vehicle intends to go, and the speed it reports it is actually going.
        /// 
        /// Example { 0x00, 0x97, 0xFF, 0x57, 0xFF, 0xFF, 0xFF, 0xFF }
        /// </summary>
        public const int CruiseControlAndVehicleSpeed = 0xFEF1;

        /// <summary>
        /// Vehicle speed along with a tachograph's record of other parameters
        /// 
        /// Example { 0x01, 0x88, 0x3E, 0x73, 0x80, 0x7D, 0x00, 0x7B }
        ///         { 0x01, 0x88, 0x3E, 0x73, 0x80, 0x7D, 0x00, 0x7B }
        /// </summary>
        public const int Tachograph = 0xFE6C;

        /// <summary>
        /// The direction the vehicle is moving. Only available on Naviation Based Vehicle Systems (NVS).
        /// </summary>
        public const int VehicleDirectionAndSpeedPgn = 0xFEE8;

        /// <summary>
        /// The vehicle's speed and other parameters (park brake switch, seat belt switch, etc.)
        /// 
        /// Example: { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x5F, 0xFF }
        /// </summary>
        public const int WheelSpeedInformation = 0xFEBF;

        /// <summary>
        /// The vehicle's speed with more granularity and other parameters (park brake switch, seat belt switch, etc.)
        /// 
        /// Example { 0xFF, 0xFF, 0x01, 0x00, 0xF8, 0xFF, 0xFF, 0xFF }
        /// </summary>
        public const int HighResolutionWheelSpeed = 0xFE6E;

        /// <summary>
        /// The vehicle's VIN. This PGN (probably) will cause a J1939 TP request for the fully qualified PGN. 
        /// 
        /// Example (Connection Management Message) { 0x20, 0x85, 0x00, 0x05, 0xFF, 0xCC, 0xFE, 0x00 }
        /// Example (Request) { 0x60, 0xEC, 0xFF, 0x67, 0x00, 0x00, 0xCC, 0xFE, 0x00 }
        /// </summary>
        public const int VehicleIdentificationNumber = 0xFEEC;

        /// <summary>
        /// The vehicle's Product Identification Number (PIN). This can be an example the gateway's PIN or the ECM's PIN
        /// 
        /// { 0x4D, 0x4D, 0x2A, 0x30, 0x31, 0x32, 0x38, 0x35 }
        /// </summary>
        public const int ProductIdentificationNumber = 0xFF16;

        /// <summary>
        /// A PGN Request.
        /// </summary>
        public const int Request = 0xEA00;
    }
}
