using Velbebex.Automotive.OBD.Commands;

namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// Callbacks from the VCI communication handler. Live-editing PID values arrive through their
    /// own method, apart from normal PID values.
    /// </summary>
    public interface IVciCommunicationHandlerListener
    {
        /// <summary>
        /// The device name and the VIN are reported separately, each when it changes.
        /// </summary>
        void VciDeviceNameChanged(string name);
        void VehicleIdentificationNumberChanged(string vin);

        /// <summary>
        /// Called when a vehicle command responds with a valid PID response value
        /// </summary>
        /// <param name="request">PID response value</param>
        void NewPidValueReceived(IObdiiPidLowerRequest request);

        /// <summary>
        /// Called when a vehicle command responds with a valid PID response value
        /// </summary>
        /// <param name="request">PID response value</param>
        void NewLiveEditingPidValueReceived(IObdiiPidLowerRequest request);

        /// <summary>
        /// Called when a vehicle command is successfully captured
        /// </summary>
        void CapturingListUpdated();
    }
}
