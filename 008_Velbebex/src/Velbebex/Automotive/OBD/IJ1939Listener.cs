/*
 * Callbacks for a changed VIN, a changed interface device name and each received J1939 message.
 */
namespace Velbebex.Automotive.OBD
{
    public interface IJ1939Listener
    {
        void VehicleIdentificationNumberChanged(string vin);
        void VciDeviceNameChanged(string name);
        void J1939MessageUpdate(global::RP1210.J1939Messages.Received.ReceivedJ1939Message receivedJ1939Message);
    }
}
