namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// The different states the VCI state machine can be in
    /// </summary>
    public enum VciStateMachineState
    {
        /// <summary>
        /// Values are unnumbered and follow declaration order, so inserting a member shifts every
        /// later value.
        /// </summary>
        ConnectingToVehicleCommunicationInterface,
        ConnectingToVehicle,
        QuerySupportedPids,
        AcquireVin,
        Connected,
        VehicleDisconnected,
        VehicleCommunicationInterfaceDisconnected,
        UpdateRoadSpeedUnits,
        DetectingAvailableEcus,
        DetectingAvailablePids,

        // The names 016's connection screens use for the same states.
        Searching = ConnectingToVehicleCommunicationInterface,
        DeviceConnected = ConnectingToVehicle,
        DetectingEcus = DetectingAvailableEcus,
        DetectingPids = DetectingAvailablePids,
        AcquiringVin = AcquireVin,
        ExecutingNominal = Connected,
        Disconnecting = VehicleDisconnected,
        Deinitializing = VehicleCommunicationInterfaceDisconnected,
    }
}
