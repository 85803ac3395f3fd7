/*
 * Exposes whether the vehicle battery check should be skipped.
 */
namespace Velbebex.Automotive.OBD
{
    public interface ISupportsShouldSkipVehicleBatteryCheck
    {
        bool ShouldSkipVehicleBatteryCheck { get; }
    }
}
