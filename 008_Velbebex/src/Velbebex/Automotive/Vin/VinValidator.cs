using System;
using System.Linq;

namespace Velbebex.Automotive.Vin
{
    /// <summary>
    /// The VIN Validator class handles all of the logic of validating a Vehicle Identifier Number (VIN)
    /// </summary>
    public class VinValidator
    {
        #region Public Members
        #region Constructors
        /// <summary>
        /// Creates a new instance of the VinValidator class
        /// </summary>
        /// <param name="vin">Vehicle Identifier Nuymber VIN</param>
        public VinValidator(string vin)
        {
            if (vin == null)
            {
                throw new ArgumentNullException(nameof(vin));
            }
            this.vin = vin;
            // Length is recorded and not thrown on, unlike VehicleDescription, so callers check
            // IssuesDetected.
            hasIncorrectLength = vin.Length != 17;
            ValidateChars(vin);
        }
        #endregion Constructors

        #region Accessors
        /// <summary>
        /// Gets the Vin that was passed in in the constructor
        /// </summary>
        public string Vin
        {
            get { return vin; }
        }

        /// <summary>
        /// Gets whether the specified VIN contains a character that is not allowed in a VIN
        /// </summary>
        public bool ContainsDisallowedCharacters
        {
            get { return foundBadChar; }
            private set { foundBadChar = value; }
        }

        /// <summary>
        /// Returns true if the VIN's length is incorrect (not 17), false otherwise (if 17).
        /// </summary>
        public bool HasIncorrectLength
        {
            get { return hasIncorrectLength; }
        }

        /// <summary>
        /// Returns true if there are any disallowed characters or if the length of the VIN is incorrect.
        /// </summary>
        public bool IssuesDetected
        {
            get { return HasIncorrectLength || ContainsDisallowedCharacters; }
        }
        #endregion Accessors
        #endregion Public Members

        #region Private Members
        private const string BadChars = @"OIQ";
        private readonly string vin;
        private bool foundBadChar;
        private readonly bool hasIncorrectLength;

        private void ValidateChars(string val)
        {
            ContainsDisallowedCharacters = false;
            foreach(var badChar in BadChars)
            {
                // Stops at the first disallowed letter found. Only the flag is kept, not which
                // character or where.
                if(val.Contains(badChar))
                {
                    ContainsDisallowedCharacters = true;
                    return;
                }
            }
        }
        #endregion Private Members
    }
}
