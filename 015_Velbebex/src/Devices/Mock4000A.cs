/*
 * Stands in for a four-channel converter without hardware. It builds its channel list once in the
 * constructor, reports fixed identity data, and keeps State, CaptureMode and NvhEnabled as plain
 * fields with no side effects. BaseDevice equality and hashing both go through Information, so two
 * mocks built with the same variant compare equal and hash alike.
 */
using Velbebex.Common;
using Velbebex.Common.Dal;
using Velbebex.Drivers;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;

namespace Velbebex.Devices
{
    /// <summary>
    /// Initial support for test only
    /// </summary>
    public class Mock4000A : BaseDevice, ITestConverter
    {
        private readonly List<IChannel> _channel;
        /// <summary>
        /// Holds the variant as its integer value; it is the only part of Information that differs
        /// between instances.
        /// </summary>
        private readonly int _device;
        private DeviceStates deviceState;
        private CaptureModes captureMode;
        private bool nvhEnabled;

        /// <summary>
        /// noChannels sets the channel count. Zero or a negative value leaves the list empty, and
        /// any count below three makes the inherited IsLessThanThreeChannels true.
        /// </summary>
        public Mock4000A(int noChannels = 4, OemType variant = OemType.None)
        {
            _device = (int)variant;
            this._channel = new List<IChannel>();
            for (int i = 0; i < noChannels; i++)
            {
                // Each channel is created with this mock and its loop index i, in order, so list
                // position i holds the channel created with index i.
                _channel.Add(PS4000A.CreateChannel(this, i, 0f));
            }
        }
        public override VelbebexDeviceInformation Information
        {
            get
            {
                // A new struct is built on each read. The variant is formatted with at least three
                // digits, so a variant value of 7 gives "007"; family, type and display name are
                // fixed text.
                return new VelbebexDeviceInformation(
                "GarraRio4000A",
                "4425",
                this._device.ToString("D3"),
                string.Empty,
                string.Empty,
                "GarraRio 4425");
            }
        }

        public override DeviceStates State
        {
            get
            {
                // Returns whatever the protected setter last stored. Nothing in this class assigns
                // it, so it holds the enum default until a subclass sets it.
                return deviceState;
            }

            protected set
            {
                deviceState = value;
            }
        }

        public override bool IsDataAvailable
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override IList<IChannel> Channel
        {
            get
            {
                return _channel;
            }
        }

        public override ITrigger Trigger
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override ITimeBase TimeBase
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override CaptureModes CaptureMode
        {
            get
            {
                return this.captureMode;
            }

            set
            {
                this.captureMode = value;
            }
        }

        public override bool NvhEnabled
        {
            get
            {
                return this.nvhEnabled;
            }

            set
            {
                this.nvhEnabled = value;
            }
        }

        public override Version DriverVersion
        {
            get
            {
                return Velbebex.Drivers.PS4000A.Version;
            }
        }

        public override void CloseUnit()
        {
            throw new NotImplementedException();
        }

        public override void DisableAllChannels()
        {
            throw new NotImplementedException();
        }

        public override void ResetAllChannels()
        {
            throw new NotImplementedException();
        }

        public override void Start()
        {
            throw new NotImplementedException();
        }

        public override void Stop()
        {
            throw new NotImplementedException();
        }

        public override Signal[] GetData()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns without doing anything, so pinging the mock always succeeds.
        /// </summary>
        public override void Ping()
        {
        }

        public override void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
