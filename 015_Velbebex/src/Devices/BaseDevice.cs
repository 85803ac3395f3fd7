using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Drivers;
using NorleFen.DalDefinitions.Probes;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;

namespace Velbebex.Devices
{
    /// <summary>
    /// Base for scope devices. Equality and hashing go only through Information, so two instances
    /// reporting the same identity compare equal and collide in hash sets.
    /// </summary>
    public abstract class BaseDevice : IConverter, IDisposable
    {
        /// <summary>

        /// Hardware Device status
        /// </summary>
        protected DeviceStates state;

        /// <summary>
        /// Handle internal to driver
        /// </summary>
        protected DriverHandle handle;

        /// <summary>
        /// Static object to lock the driver instance
        /// </summary>
        protected static object DriverLock = new object();

        #region Event hadlers

        /// <summary>
        /// Event raised when successfully connected to oscilloscope
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Event raised when oscilloscope is disconnected. Only raised during oscilloscope running, after a Stop command or Close command are not raised
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Event raised when over range occurs during data collection. Only raised during oscilloscope running
        /// </summary>
        public event EventHandler OverRange;

        /// <summary>
        /// Event raised when oscilloscope has been stopped and data is ready for use/download
        /// </summary>
        public event EventHandler DataReady;

        /// <summary>
        /// Event raised when the device state turn to Running state
        /// </summary>
        public event EventHandler StateRunning;

        /// <summary>
        /// Event raised when a smart probe status has been changed
        /// </summary>
        public event Action IntelligentProbeStateChanged;

        /// <summary>
        /// Raises the connected event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">    The args.</param>
        protected void OnConnected(object sender, EventArgs args)
        {
            // The null-conditional call reads the delegate once, so a handler removed on another
            // thread between check and call cannot cause a null reference.
            Connected?.Invoke(sender, args);
        }

        /// <summary>
        /// Raises the disconnected event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">    The args.</param>
        protected void OnDisconnected(object sender, EventArgs args)
        {
            Disconnected?.Invoke(sender, args);
        }

        /// <summary>
        /// Raises the data ready event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">    The arguments.</param>
        protected void OnDataReady(object sender, EventArgs args)
        {
            DataReady?.Invoke(sender, args);
        }

        /// <summary>
        /// Raises the over range event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">    The args.</param>
        protected void OnOverRange(object sender, EventArgs args)
        {
            OverRange?.Invoke(sender, args);
        }

        /// <summary>
        /// Raises the state running event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">    The args.</param>
        protected void OnStateRunning(object sender, EventArgs args)
        {
            StateRunning?.Invoke(sender, args);
        }

        /// <summary>
        /// Raises the intelligent probe state changed event.
        /// </summary>
        protected void OnIntelligentProbeStateChanged()
        {
            IntelligentProbeStateChanged?.Invoke();
        }

        #endregion Event hadlers

        #region Public Properties

        /// <summary>
        /// Basic information about the device
        /// </summary>
        public abstract VelbebexDeviceInformation Information { get; }

        /// <summary>
        /// The operating state of the device
        /// </summary>
        public abstract DeviceStates State { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether a connection is open to the hardware.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Open is tested twice, so the true states are Open, Opening and Running. NotFound
                // and any other state count as not connected.
                return this.state == DeviceStates.Open
                    || this.state == DeviceStates.Opening
                    || this.state == DeviceStates.Open
                    || this.state == DeviceStates.Running;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [data available].
        /// </summary>
        public abstract bool IsDataAvailable { get; }

        /// <summary>
        /// Channels
        /// </summary>
        public abstract IList<IChannel> Channel { get; }

        /// <summary>
        /// Trigger
        /// </summary>
        public abstract ITrigger Trigger { get; }

        /// <summary>
        /// TimeBase
        /// </summary>
        public abstract ITimeBase TimeBase { get; }

        /// <summary>
        /// Capture mode to be used (block or streaming)
        /// </summary>
        public abstract CaptureModes CaptureMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether NVH is enabled
        /// </summary>
        public abstract bool NvhEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether [less than three channels].
        /// </summary>
        public bool IsLessThanThreeChannels
        {
            get
            {
                // Counts the channels the derived class built, so a four-channel device gives
                // false and a two-channel one gives true.
                return Channel.Count < 3;
            }
        }

        /// <summary>
        /// Driver version
        /// </summary>
        public abstract Version DriverVersion { get; }

        /// <summary>
        /// Returns the handle used for direct driver access
        /// </summary>
        /// <returns></returns>
        public DriverHandle Handle
        {
            get
            {
                return handle;
            }
        }
        #endregion Public Properties

        #region Probe operations

        /// <summary>
        /// Gets the calibration status for the probe connected to provided channel.
        /// </summary>
        /// <returns>A <see cref="IDeviceProbeStatus"/>implementation containing the probe status. If the channel is not valid or a probe is not connected, returns null.</returns>
        public virtual IDeviceProbeStatus[] GetChannelProbeStatuses()
        {
            // Default for devices without smart probe support. Callers must handle null rather
            // than an empty array.
            return null;
        }

        /// <summary>
        /// Calibrates the probe connected to the provided channel.
        /// </summary>
        /// <param name="channelIndex">Index of the channel.</param>
        /// <returns>Returns a value indicating whether the channel is calibrated</returns>
        public virtual CalibrationProcessResult CalibrateChannel(int channelIndex)
        {
            // Default for devices that cannot calibrate. Pending is returned without any
            // calibration being attempted.
            return CalibrationProcessResult.Pending;
        }
        #endregion Probe operations

        #region Public functions

        /// <summary>
        /// Close oscilloscope unit, power supply must be removed before calling this method.
        /// </summary>
        public abstract void CloseUnit();

        /// <summary>
        /// Disables all channels
        /// </summary>
        public abstract void DisableAllChannels();

        /// <summary>
        /// Disables all channels, clears all probes and reset all ranges and offsets
        /// </summary>
        public abstract void ResetAllChannels();

        /// <summary>
        /// Method that calls the driver start methods and starts data collection
        /// </summary>
        public abstract void Start();

        /// <summary>
        /// Method that calls the driver stop methods and stops data collection
        /// </summary>
        public abstract void Stop();

        /// <summary>
        /// Method to acquire data from the driver.
        /// </summary>
        /// <returns></returns>
        public abstract Signal[] GetData();

        /// <summary>
        /// Ping the device
        /// </summary>
        public abstract void Ping();

        /// <summary>
        /// Disposes the device.
        /// </summary>
        public abstract void Dispose();
        #endregion Public functions

        #region Object overrides

        public override bool Equals(object obj)
        {
            // Matches any IConverter, not only BaseDevice, so a different converter type with
            // equal Information is equal to this one.
            if (obj is IConverter device)
            {
                return device.Information.Equals(this.Information);
            }

            return false;
        }

        public void Close()
        {
            // Opening must be checked first. Closing then would race the pending open, so the call
            // is refused instead.
            if (this.State == DeviceStates.Opening)
            {
                // Cannot wait for an asynchronous operation. Throw exception
                throw new System.InvalidOperationException("Device is in asynchronous opening operation.");
            }

            if (this.State != DeviceStates.NotFound)
            {
                // Acquisition is stopped before the unit is closed, so the driver is not closed
                // while still capturing.
                if (this.State == DeviceStates.Running)
                {
                    this.Stop();
                }

                // CloseUnit needs a valid driver handle. The handle object itself is still closed
                // below in either case.
                if (!this.handle.IsInvalid)
                {
                    this.CloseUnit();
                }

                this.handle.Close();
            }
        }
        #endregion Object overrides

        public override int GetHashCode()
        {
            // Built from the same data that Equals compares, so equal devices always get equal
            // hash codes.
            return -165847395 + this.Information.GetHashCode();
        }
    }
}
