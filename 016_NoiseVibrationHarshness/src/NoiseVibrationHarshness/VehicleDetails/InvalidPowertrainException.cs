/*
 * Exception that carries only a message, passed unchanged to Exception.
 */
using System;

namespace NoiseVibrationHarshness.VehicleDetails
{
    public class InvalidPowertrainException : Exception
    {
        public InvalidPowertrainException(string errorMsg)
            : base(errorMsg)
        {
        }
    }
}
