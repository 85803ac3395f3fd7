using System;

namespace Velbebex.Automotive.Vin
{
    /// <summary>
    /// The vehicle description is a VIN specific decoder that allows you to parse information about a vehicle based on its
    /// VIN.
    /// </summary>
    public class VehicleDescription
    {
        /// <summary>
        /// Creates a new vehicle description. Throws an exception if a valid VIN (17 character string)
        /// is not passsed in.
        /// </summary>
        public VehicleDescription(string vin)
        {
            // A null vin throws NullReferenceException here, not the general Exception.
            if(vin.Length != 17)
            {
                throw new Exception("Number of ascii characters in VIN is not valid.");
            }
            this.vin = vin;
        }

        /// <summary>
        /// Gets the 3 Digit World manufacturer identifier
        /// </summary>
        public string Wmi
        {
            // Safe because the constructor enforces exactly 17 characters, so the first three
            // always exist.
            get { return vin.Substring(0, 3); }
        }

        private readonly string vin;
    }
}
