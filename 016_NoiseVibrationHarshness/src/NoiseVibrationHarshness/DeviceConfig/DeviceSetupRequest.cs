namespace NoiseVibrationHarshness.DeviceConfig
{
    using System.Collections;
    using System.Collections.Generic;
    using Velbebex.Devices;
    using BrivaVik.Ranges;

    /// <summary>
    /// Class that encapsulates details of a request to the device.
    /// </summary>
    public class DeviceSetupRequest
    {
        /// <summary>
        /// Channels keep the order in which they were added, and both GetActiveChannels and
        /// ChannelRequest follow that order.
        /// </summary>
        private readonly List<ChannelSetupRequest> channelSetup =
            new List<ChannelSetupRequest>();

        private readonly int sampleInterval;
        private readonly CaptureModes captureMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupRequest"/> class.
        /// </summary>
        /// <param name="sampleInterval">The sample interval.</param>
        /// <param name="mode">The mode.</param>
        internal DeviceSetupRequest(
            int sampleInterval,
            CaptureModes mode)
        {
            this.sampleInterval = sampleInterval;
            captureMode = mode;
        }

        /// <summary>
        /// Gets the sample interval.
        /// </summary>
        /// <value>
        /// The sample interval.
        /// </value>
        public int SampleInterval
        {
            get
            {
                return sampleInterval;
            }
        }

        /// <summary>
        /// Gets the capture modes.
        /// </summary>
        /// <value>
        /// The capture modes.
        /// </value>
        public CaptureModes CaptureModes
        {
            get
            {
                return captureMode;
            }
        }

        /// <summary>
        /// Gets the get active channels.
        /// </summary>
        /// <value>
        /// The get active channels.
        /// </value>
        public int[] GetActiveChannels
        {
            get
            {
                // Every added channel is listed, because AddChannel always marks a channel active.
                // Duplicate ids are kept.
                ArrayList list = new ArrayList();
                foreach (ChannelSetupRequest chSetup in channelSetup)
                {
                    list.Add(chSetup.ChannelId);
                }

                // ToArray with typeof(int) unboxes the stored ints into a typed array; an empty
                // request gives a zero-length array.
                return (int[])list.ToArray(typeof(int));
            }
        }

        /// <summary>
        /// Gets the channel request.
        /// </summary>
        /// <value>
        /// The channel request.
        /// </value>
        public IEnumerable<ChannelSetupRequest> ChannelRequest
        {
            get
            {
                // The live list is returned, so a caller that casts it back to a list can change
                // the request after it was built.
                return channelSetup;
            }
        }

        /// <summary>
        /// Adds the channel.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="currentSource">if set to <c>true</c> [current source].</param>
        /// <param name="isRpm">if set to <c>true</c> [RPM channel].</param>
        public void AddChannel(RangeD range, int channel, bool currentSource, bool isRpm)
        {
            // Every channel added here is active; inactive requests can only be created through
            // the public constructor.
            ChannelSetupRequest channelInfo = new(channel, range, true, currentSource) { RPMChannel = isRpm };
            channelSetup.Add(channelInfo);
        }

        /// <summary>
        /// Contains the channel information needed to setup a channel.
        /// </summary>
        public class ChannelSetupRequest
        {
            private bool isRpm;
            private int channelIndex;
            private RangeD channelRange;
            private bool channelActive;
            private bool channelCurrentSource;

            /// <summary>
            /// Initializes a new instance of the <see cref="ChannelSetupRequest"/> class.
            /// </summary>
            /// <param name="channel">The channel.</param>
            /// <param name="range">The range.</param>
            /// <param name="active">if set to <c>true</c> [active].</param>
            /// <param name="currentSource">if set to <c>true</c> [current source].</param>
            public ChannelSetupRequest(
                int channel,
                RangeD range,
                bool active,
                bool currentSource)
            {
                ChannelId = channel;
                Range = range;
                Active = active;
                CurrentSource = currentSource;
                // A new request always starts as a non-RPM channel; AddChannel overrides this with
                // an initializer.
                RPMChannel = false;
            }

            /// <summary>
            /// Gets or sets a value indicating whether this request is for the RPM channel.
            /// </summary>
            /// <value>
            ///   <c>true</c> if [RPM channel]; otherwise, <c>false</c>.
            /// </value>
            public bool RPMChannel
            {
                get
                {
                    return isRpm;
                }

                set
                {
                    isRpm = value;
                }
            }

            /// <summary>
            /// Gets the channel id.
            /// </summary>
            /// <value>
            /// The channel id.
            /// </value>
            public int ChannelId
            {
                get
                {
                    return channelIndex;
                }

                private set
                {
                    channelIndex = value;
                }
            }

            /// <summary>
            /// Gets the range.
            /// </summary>
            /// <value>
            /// The range.
            /// </value>
            public RangeD Range
            {
                get
                {
                    return channelRange;
                }

                private set
                {
                    channelRange = value;
                }
            }

            /// <summary>
            /// Gets whether the channel is active.
            /// </summary>
            /// <value>
            /// Whether the channel is active.
            /// </value>
            public bool Active
            {
                get
                {
                    return channelActive;
                }

                private set
                {
                    channelActive = value;
                }
            }

            /// <summary>
            /// Gets a value indicating whether [current source].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [current source]; otherwise, <c>false</c>.
            /// </value>
            public bool CurrentSource
            {
                get
                {
                    return channelCurrentSource;
                }

                private set
                {
                    channelCurrentSource = value;
                }
            }

            /// <summary>
            /// To the string.
            /// </summary>
            /// <returns>The channel index.</returns>
            public override string ToString()
            {
                // Only the id is printed, which is what the setup trace shows for each request.
                return ChannelId.ToString();
            }
        }
    }
}
