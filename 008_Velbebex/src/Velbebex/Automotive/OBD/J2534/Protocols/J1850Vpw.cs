/*
 * Opens and configures a J2534 channel for SAE J1850 VPW, and builds and decodes OBD-II mode/PID
 * messages for it. Connect opens the channel and runs StartFilters, which installs two pass
 * filters and drains the receive queue. Unlike the PWM and ISO 9141 setups, it sends no
 * configuration or initialisation first. TesterNodeId is the third byte of each request and also
 * the value the second filter requires in byte 1 of a message.
 */
using System;
using System.Collections.Generic;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    internal class J1850Vpw : J2534Protocol
    {
        /// <summary>
        /// Passed to the driver's Connect and stamped on every message this class creates.
        /// </summary>
        internal const uint J1850VpwId = 1;
        private const byte TesterNodeId = 0xF1;

        private J1850Vpw(IPassThruApi api, uint channelId, J2534MessageSendingThrottle messageSendingThrottle)
            : base(api, channelId, messageSendingThrottle)
        {
        }

        public override ObdiiProtocol ObdiiProtocol
        {
            get
            {
                return ObdiiProtocol.SAEJ1850VPW;
            }
        }

        protected override uint ProtocolId
        {
            get
            {
                return J1850VpwId;
            }
        }

        /// <summary>
        /// Channel-open errors come back in a connection with a null protocol. A
        /// ConnectionException during setup disposes the protocol and returns null, while other
        /// exceptions dispose it and are rethrown.
        /// </summary>
        public static J2534VciProtocolConnection Connect(IPassThruApi api, uint deviceId,
            bool electricVehicleTachInputSelected, Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration advancedConfiguration,
            J2534MessageSendingThrottle messageSendingThrottle,
            VciAndProtocol vciAndProtocol, Velbebex.Automotive.VehicleTypeDefinitions.General.Connection vehicleTypeConnection)
        {
            PassThruError error = api.Connect(deviceId, J1850VpwId, 0, 10400, out uint channelId);
            if (error != PassThruError.NoError)
            {
                return new J2534VciProtocolConnection(null, error);
            }
            var connection = new J1850Vpw(api, channelId, messageSendingThrottle);
            try
            {
                error = connection.StartFilters();
                return new J2534VciProtocolConnection(connection, error);
            }
            catch (global::ConnectionException exception)
            {
                VciCommunicationHandler.TraceException("Connecting protocol", exception);
            }
            catch (Exception exception)
            {
                VciCommunicationHandler.TraceException("Connecting protocol", exception);
                connection.Dispose();
                throw;
            }
            connection.Dispose();
            return null;
        }

        internal override PassThruMessage? GetObdiiPidRequestMessageForTransmission(byte mode, byte pid, bool allowPidRedirection)
        {
            // For example mode 0x09 with PID 0x02 gives 68 6A F1 09 02.
            return new PassThruMessage(ProtocolId) { Data = new byte[] { 0x68, 0x6A, TesterNodeId, mode, pid } };
        }

        internal override bool ResponseMatchesServiceNumberAndPid(ObdiiMode mode, byte pid, PassThruMessage receivedMessage)
        {
            if (receivedMessage.ExtraDataIndex != 0)
            {
                // Masking 0x40 maps reply service 0x49 back to mode 0x09; messages with
                // ExtraDataIndex 0 never match.
                if ((receivedMessage.Data[3] & ~0x40) == (byte)mode)
                {
                    return receivedMessage.Data[4] == pid;
                }
            }
            return false;
        }

        internal override byte[] GetObdiiPidResponse(PassThruMessage rxMsg)
        {
            var data = new List<byte>();
            // Bytes from index 3 up to ExtraDataIndex, with the three header bytes dropped.
            for (int index = 3; index < rxMsg.ExtraDataIndex; index++)
            {
                data.Add(rxMsg.Data[index]);
            }
            return data.ToArray();
        }

        private PassThruError StartFilters()
        {
            // Byte 1 is masked with 0xFE, so both 0x6A and 0x6B pass.
            PassThruMessage maskMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0xFE, 0x00 } };
            PassThruMessage patternMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0x6A, 0x00 } };
            PassThruError error = Api.StartMsgFilter2(ChannelId, FilterType.PassFilter, ref maskMessage, ref patternMessage,
                IntPtr.Zero, out uint filterId);
            if (error != PassThruError.NoError)
            {
                return error;
            }
            ActiveMessageFilters.Add(new ActiveJ2534MessageFilter(filterId, filterParameters: null));

            maskMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0xFF, 0x00 } };
            // Second filter requires byte 1 to equal TesterNodeId exactly.
            patternMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, TesterNodeId, 0x00 } };
            error = Api.StartMsgFilter2(ChannelId, FilterType.PassFilter, ref maskMessage, ref patternMessage,
                IntPtr.Zero, out filterId);
            if (error != PassThruError.NoError)
            {
                return error;
            }
            // If this second start had failed, the first filter would remain active and recorded
            // until ClearFilters runs.
            ActiveMessageFilters.Add(new ActiveJ2534MessageFilter(filterId, filterParameters: null));

            // Drains anything received during setup before the first request.
            ClearIncomingMessageQueue();
            return error;
        }
    }
}
