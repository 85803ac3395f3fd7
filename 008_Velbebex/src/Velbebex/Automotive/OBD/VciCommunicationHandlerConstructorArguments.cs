using System;
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.VehicleTypeDefinitions.General;

namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// Settings bag handed to the VCI communication handler in place of many constructor overloads;
    /// every member is a plain settable property with no validation.
    /// </summary>
    public class
        VciCommunicationHandlerConstructorArguments //this class was created as an alternative to using an endless overload list of every possible combination of constructor arguments
    {
        /// <summary>
        /// Left null unless assigned, so code that calls this for each message has to allow for a
        /// missing function.
        /// </summary>
        private Func<bool>
            _getObdLoggingEnabledFunction; //function that will get called for every OBD message to see if it should be logged or not
        /// <summary>
        /// VIN capture defaults to on for OBDII, WWH-OBD, UDS on CAN and J1939, while both PIN
        /// captures default to off, so callers must opt in to PIN reads.
        /// </summary>
        private bool _obdiiVinCaptureEnabled = true; //if over OBDII CAN
        private bool _wwhObdVinCaptureEnabled = true; //if over OBDII CAN
        private bool _udsOnCanVinCaptureEnabled = true; //if over UDS on CAN
        private bool _j1939VinCaptureEnabled = true;
        private bool _udsPinOnCanCaptureEnabled; //if over UDS On CAN
        private bool _kwp2000PinOnIso15765Enabled; //if over ISO 15765 (CAN)
        /// <summary>
        /// Every instance starts with its own throttle built with 40.0; the unit of that value is
        /// not stated here, and assigning this property replaces the throttle wholesale.
        /// </summary>
        private J2534MessageSendingThrottle _messageSendingThrottle = new J2534MessageSendingThrottle(40.0);
        /// <summary>
        /// Reference fields and auto-properties stay null and VehicleType stays at its default
        /// value until the caller sets them.
        /// </summary>
        private VciAndProtocol _userSelectedVciAndProtocol;
        private VehicleType _vehicleType;

        public Func<bool> GetObdLoggingEnabledFunction
        {
            get => _getObdLoggingEnabledFunction;
            set => _getObdLoggingEnabledFunction = value;
        }

        public CustomObdiiStoringClass CustomObdiiStoringClass
        {
            get;
            set;
        }

        public bool RunningValvivelOemVersionOfApplication
        {
            get;
            set;
        }

        public AdvancedConfiguration.AdvancedConfiguration AdvancedConfiguration
        {
            get;
            set;
        }

        public bool ObdiiVinCaptureEnabled
        {
            get => _obdiiVinCaptureEnabled;
            set => _obdiiVinCaptureEnabled = value;
        }

        public bool WwhObdVinCaptureEnabled
        {
            get => _wwhObdVinCaptureEnabled;
            set => _wwhObdVinCaptureEnabled = value;
        }

        public bool UdsOnCanVinCaptureEnabled
        {
            get => _udsOnCanVinCaptureEnabled;
            set => _udsOnCanVinCaptureEnabled = value;
        }


        public bool J1939VinCaptureEnabled
        {
            get => _j1939VinCaptureEnabled;
            set => _j1939VinCaptureEnabled = value;
        }

        public bool UdsPinOnCanCaptureEnabled
        {
            get => _udsPinOnCanCaptureEnabled;
            set => _udsPinOnCanCaptureEnabled = value;
        }

        public bool Kwp2000PinOnIso15765Enabled
        {
            get => _kwp2000PinOnIso15765Enabled;
            set => _kwp2000PinOnIso15765Enabled = value;
        }

        public VciAndProtocol UserSelectedVciAndProtocol
        {
            get => _userSelectedVciAndProtocol;
            set => _userSelectedVciAndProtocol = value;
        }

        public J2534MessageSendingThrottle MessageSendingThrottle
        {
            get => _messageSendingThrottle;
            set => _messageSendingThrottle = value;
        }

        public VehicleType VehicleType
        {
            get => _vehicleType;
            set => _vehicleType = value;
        }
    }
}
