/*
 * Sorts tach input types by whether their readings come through the vehicle communication
 * interface, which holds only for OBDScan and ElectricVehicleViaObd; the second method is its
 * exact negation.
 */
namespace NoiseVibrationHarshness.Tach
{
    public static class TachInputExtensionMethods
    {
        public static bool UsesVehicleCommunicationInterface(this TachInputTypes value)
        {
            return value == TachInputTypes.OBDScan ||
                   value == TachInputTypes.ElectricVehicleViaObd;
        }

        public static bool DoesNotUseVehicleCommunicationInterface(this TachInputTypes value)
        {
            return value != TachInputTypes.OBDScan &&
                   value != TachInputTypes.ElectricVehicleViaObd;
        }
    }
}
