using System;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
{
    /// <summary>
    /// Flags may combine, e.g. Periodically | WhenRequired = 5. Never is 0, so HasFlag(Never) is
    /// always true; test for it by comparing with Never instead.
    /// </summary>
    [Flags]
    public enum WhenToSendDidRequest
    {
        /// <summary>
        /// Never
        /// </summary>
        Never = 0,

        /// <summary>
        /// For PID - The DID will be sent to the vehicle periodically
        /// </summary>
        Periodically = 1,

        /// <summary>
        /// For VIN - To confirm vehicle connection
        /// </summary>
        ToConfirmVehicleConnection = 2,

        /// <summary>
        /// For FFD - The FFD will be sent to the vehicle when a trouble code has been detected 
        /// </summary>
        WhenRequired = 4
    }
}
