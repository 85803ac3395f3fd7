/*
 * Abstract base for a connected VCI that talks OBD-II, holding the vehicle identity, a
 * logging-enabled callback and a PidSupport table for each device. Subclasses supply the protocol
 * and battery voltage and override SendPidRequest. PidRequest wraps SendPidRequest with a retry
 * budget that counts connection exceptions and missing responses and throws once a count passes
 * the limit. Connection tests and PID-range discovery are handed to PidSupport, which calls back
 * into SendPidRequest.
 */
using System;
using System.Diagnostics;
using Velbebex.Automotive.OBD.Commands;
using NorleFen;

namespace Velbebex.Automotive.OBD
{
    public abstract class ObdiiDevice : ConnectedVciDevice
    {
        /// <summary>
        /// One limit serves both the device-wide connection-failure count and the missing-response
        /// count kept on each request.
        /// </summary>
        private const int MaxPidRequestRetries = 3;
        private string vehicleId;
        private string obdiiDeviceName;
        private Func<bool> getObdLoggingEnabledFunction;
        private readonly PidSupport pidSupport = new PidSupport();
        /// <summary>
        /// Counted across every request on this device and never reset here, so the third
        /// ConnectionException in total is rethrown.
        /// </summary>
        private int timeoutCount;
        /// <summary>
        /// Lets one missing response right after a successful one pass without being charged to the
        /// request.
        /// </summary>
        private bool mostRecentPidRequestSucceeded;

        protected ObdiiDevice(Func<bool> getObdLoggingEnabledFunction)
        {
            GetObdLoggingEnabledFunction = getObdLoggingEnabledFunction;
        }

        public bool AllPidSupportChecksAreComplete => PidSupport.AllPidSupportChecksAreComplete;

        public PidSupport PidSupport => pidSupport;

        public abstract ObdiiProtocol ObdiiProtocol { get; }

        public override string Name => ObdiiDeviceName;

        protected abstract float BatteryVoltage { get; }

        /// <summary>
        /// The callback is invoked on every read, so the current setting is used rather than a
        /// cached one.
        /// </summary>
        protected bool ObdLoggingEnabled => GetObdLoggingEnabledFunction();

        public override string VehicleIdentificationNumber => VehicleId;

        protected string VehicleId
        {
            get => vehicleId;
            set => vehicleId = value;
        }

        protected string ObdiiDeviceName
        {
            get => obdiiDeviceName;
            set => obdiiDeviceName = value;
        }

        protected Func<bool> GetObdLoggingEnabledFunction
        {
            get => getObdLoggingEnabledFunction;
            set => getObdLoggingEnabledFunction = value;
        }

        /// <summary>
        /// Call ObdiiProtocol.PidRequest(), instead of calling this function, when
        /// there might not be any vehicle there.
        /// </summary>
        public virtual byte[] SendPidRequest(IObdiiPidLowerRequest request)
        {
            // The base implementation sends nothing; it only fails on a dead battery and returns
            // null, which callers treat as no response.
            CheckVehicleBattery();

            return null;
        }

        /// <remarks>
        /// When 'catchTimeoutException' is true, connection failures are counted and rethrown once the retry limit is
        /// reached, and repeated missing responses mark the request as failed.
        /// </remarks>
        public byte[] PidRequest(IObdiiPidLowerRequest request, bool catchTimeoutException)
        {
            byte[] responseBytes = null;

            try
            {
                responseBytes = SendPidRequest(request);
            }
            catch (ConnectionException e)
            {
                // With catchTimeoutException false the exception is only traced, and the call goes
                // on to return null.
                Trace.WriteLine(e.Message);
                if (catchTimeoutException)
                {
                    timeoutCount++;
                    // Example: with a limit of 3, the first and second failures fall through and
                    // return null, and the third rethrows.
                    if (timeoutCount >= MaxPidRequestRetries)
                    {
                        throw;
                    }
                }
            }

            if (catchTimeoutException && responseBytes == null)
            {
                // Example: after a success the first null is free; later nulls raise
                // FailedResponseCount to 1, 2, 3, 4, and the fourth exceeds 3 and throws.
                if (!mostRecentPidRequestSucceeded)
                {
                    request.FailedResponseCount++;
                    if (request.FailedResponseCount > MaxPidRequestRetries)
                    {
                        throw new ObdiiDeviceException();
                    }
                }
            }

            // Recorded after the checks, so the next call can see whether this one got data.
            mostRecentPidRequestSucceeded = responseBytes != null;
            return responseBytes;
        }

        public void CheckVehicleBattery()
        {
            // Devices that implement ISupportsShouldSkipVehicleBatteryCheck can bypass the voltage
            // test.
            if (this is ISupportsShouldSkipVehicleBatteryCheck proto)
            {
                if (proto.ShouldSkipVehicleBatteryCheck)
                {
                    return;
                }
            }

            // A reading below 1 V is treated as no vehicle power, and the reading goes into the
            // exception message.
            if (BatteryVoltage < 1)
            {
                throw new ObdiiDeviceException($"Battery Voltage {BatteryVoltage}V");
            }
        }

        public void ResetPidSupport()
        {
            PidSupport.Reset();
        }

        public override bool TestVehicleConnection()
        {
            return TestVehicleConnectionUsingAPidRequest();
        }

        public void CheckSupportForMorePids()
        {
            // The returned flag is discarded here, so callers repeat this until
            // AllPidSupportChecksAreComplete is true.
            PidSupport.CheckSupportForMorePids(this);
        }

        protected bool TestVehicleConnectionUsingAPidRequest()
        {
            return pidSupport.TestVehicleConnectionViaPidSupportRequest(this);
        }
    }
}
