/*
 * Range-checks decoded values of a received message: the speed of any message that exposes a
 * preferred speed, and the RPM of an engine controller message, applying both checks when one
 * message matches both.
 */
namespace RP1210.J1939Messages.Received
{
    public static class ReceivedJ1939MessageValidator
    {
        public static bool MainMessageFieldsValid(ReceivedJ1939Message receivedMessage)
        {
            // Starts true, so a message of neither type passes unchecked; each matching check can
            // only turn it false.
            bool returnResult = true;

            var vehicleSpeedMessage = receivedMessage as IVehiclePreferredSpeed;
            if (vehicleSpeedMessage != null)
            {
                // Bounds are inclusive; a NaN speed fails both comparisons and makes the result
                // false.
                bool speedIsValid = vehicleSpeedMessage.PreferredVehicleSpeedInKph >= 0f &&
                                    vehicleSpeedMessage.PreferredVehicleSpeedInKph <= 250.9961f;
                returnResult = returnResult && speedIsValid;
            }

            var eec1Message = receivedMessage as ElectronicEngineController1Message;
            if (eec1Message != null)
            {
                bool rpmIsValid = eec1Message.Rpm >= 0f && eec1Message.Rpm <= 8031.875f;
                returnResult = returnResult && rpmIsValid;
            }

            return returnResult;
        }
    }
}
