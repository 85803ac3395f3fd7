/*
 * Checks the J1939 message layer. It covers packing and unpacking a message for transmission,
 * turning a receive buffer into a typed message, validating decoded values, and picking vehicle
 * speed from the preferred message type. The typed messages are EEC1, EBC2, CCVS, vehicle
 * identification or unknown. Every receive test runs buffer →
 * ConvertMessageInputBufferContentsToJ1939Message → typed message → validator or speed extractor,
 * with ReceiveBuffer building the input.
 */
using System;
using System.Linq;
using System.Text;
using RP1210.J1939Messages.Received;
using RP1210.J1939Messages.Received.PreferredVehicleSpeed;
using RP1210.J1939Messages.Transmitted;
using Xunit;

namespace RP1210.Tests
{
    public class J1939MessagesTests
    {
        /// <summary>
        /// A receive buffer as RP1210_ReadMessage fills it (echo off): 4 timestamp bytes, the PGN
        /// low byte first, the flags byte, source and destination, then the data.
        /// </summary>
        private static byte[] ReceiveBuffer(int pgn, byte flags, byte source, byte destination, params byte[] data)
        {
            // The timestamp bytes 0x00 0x00 0x01 0x02 are read big-endian as 258. The PGN takes
            // three bytes, lowest first: 0xF004 becomes 0x04 0xF0 0x00.
            var header = new byte[] { 0x00, 0x00, 0x01, 0x02, (byte)pgn, (byte)(pgn >> 8), (byte)(pgn >> 16), flags, source, destination };
            return header.Concat(data).ToArray();
        }

        [Fact]
        public void ToArray_PacksARequestForTransmission()
        {
            // The VIN request J1939Connection sends: PGN 59904 asking for PGN 65260, to everyone.
            var message = new J1939MessageForTransmission
            {
                ParameterGroupNumber = 59904,
                HowToSendLargerMessages = J1939TransportType.BroadcastAnnouncementMessage,
                MessagePriority = 6,
                SourceAddress = 0xF9,
                Data = new byte[] { 0xEC, 0xFE, 0x00 }
            };
            message.SetDestinationAddressToBroadcast();

            // PGN 59904 = 0xEA00 is written low byte first as 00 EA 00. Next comes 0x86, the
            // broadcast-announcement bit 0x80 combined with priority 6. Then source 0xF9,
            // destination 0xFF from SetDestinationAddressToBroadcast, and then the data.
            Assert.Equal(new byte[] { 0x00, 0xEA, 0x00, 0x86, 0xF9, 0xFF, 0xEC, 0xFE, 0x00 }, message.ToArray());
        }

        [Fact]
        public void FromArray_ReadsTheTransportBitAndFields()
        {
            // Flags byte 0x03 has the 0x80 bit clear, so the transport type is connection
            // management and the priority is 3.
            var message = J1939MessageForTransmission.FromArray(new byte[] { 0xF1, 0xFE, 0x00, 0x03, 0x11, 0x22, 0xAA });

            Assert.Equal(0xFEF1, message.ParameterGroupNumber);
            Assert.Equal(J1939TransportType.ConnectionManagement, message.HowToSendLargerMessages);
            Assert.Equal(3, message.MessagePriority);
            Assert.Equal(0x11, message.SourceAddress);
            Assert.Equal(0x22, message.DestinationAddress);
            Assert.Equal(new byte[] { 0xAA }, message.Data);
        }

        [Fact]
        public void Transmission_RejectsWhatJ1939CannotCarry()
        {
            var message = new J1939MessageForTransmission();

            // 1786 bytes is one more than the 1785-byte limit of the J1939 transport protocol.
            // 0xFF is refused as a source, and FromArray refuses five bytes because the header
            // alone takes six.
            Assert.Throws<ArgumentException>(() => message.Data = new byte[1786]);
            Assert.Throws<ArgumentException>(() => message.SourceAddress = 0xFF);
            Assert.Throws<ArgumentOutOfRangeException>(() => message.ParameterGroupNumber = 0x1000000);
            Assert.Throws<ArgumentException>(() => J1939MessageForTransmission.FromArray(new byte[5]));
        }

        [Fact]
        public void Convert_ReadsEngineSpeedFromReceivedEec1()
        {
            // Engine speed 0x1F40 at 0.125 rpm per bit.
            var buffer = ReceiveBuffer(0xF004, 0x80, 0x00, 0xFF, 0xF0, 0x7D, 0x7D, 0x40, 0x1F, 0x00, 0xF0, 0x7D);

            // The last argument says whether echo is on, which decides where the fields start.
            var message = ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(buffer, buffer.Length, false);

            var eec1 = Assert.IsType<ElectronicEngineController1Message>(message);
            // Data bytes 3 and 4 (0x40, 0x1F) give 0x1F40 = 8000, and 8000 × 0.125 = 1000 rpm.
            Assert.Equal(1000f, eec1.Rpm);
            Assert.Equal(0xF004, eec1.ParameterGroupNumber);
            // Flags 0x80 reads as broadcast announcement, matching the transmit side.
            Assert.Equal(J1939TransportType.BroadcastAnnouncementMessage, eec1.TransportType);
            Assert.Equal(258u, eec1.TimestampAsInteger);
            Assert.True(ReceivedJ1939MessageValidator.MainMessageFieldsValid(eec1));
        }

        [Fact]
        public void Convert_WithEchoOn_ReadsEveryFieldOneByteLater()
        {
            var vin = Encoding.ASCII.GetBytes("1FUJA6CK14LM94383*");
            var echoed = ReceiveBuffer(65260, 0x00, 0x00, 0xFF, vin).ToList();
            // The extra byte goes right after the four timestamp bytes and pushes the PGN and
            // everything after it along by one.
            echoed.Insert(4, 0x01);
            var buffer = echoed.ToArray();

            var message = ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(buffer, buffer.Length, true);

            var vehicleIdentification = Assert.IsType<VehicleIdentificationMessage>(message);
            Assert.True(vehicleIdentification.IsEchoedMessage);
            // The trailing '*' is not part of the returned VIN.
            Assert.Equal("1FUJA6CK14LM94383", vehicleIdentification.VehicleIdentificationNumber);
            Assert.Equal(0xFF, vehicleIdentification.DestinationAddress);
        }

        [Fact]
        public void Convert_UnreadableOrUnknownMessages_BecomeUnknownMessages()
        {
            var noData = ReceiveBuffer(0xF004, 0x00, 0x00, 0xFF);
            var otherPgn = ReceiveBuffer(0xFEEE, 0x00, 0x00, 0xFF, 0x01);

            // A known PGN with no data and the unknown PGN 0xFEEE both become UnknownJ1939Message
            // instead of throwing.
            Assert.IsType<UnknownJ1939Message>(ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(noData, noData.Length, false));
            Assert.IsType<UnknownJ1939Message>(ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(otherPgn, otherPgn.Length, false));
        }

        [Fact]
        public void Validator_RejectsEngineSpeedAboveTheJ1939Range()
        {
            // 0xFFFF means "not available" and decodes to 8191.875 rpm.
            var buffer = ReceiveBuffer(0xF004, 0x00, 0x00, 0xFF, 0xF0, 0x7D, 0x7D, 0xFF, 0xFF, 0x00, 0xF0, 0x7D);

            var message = ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(buffer, buffer.Length, false);

            // 8191.875 rpm is outside the range the validator accepts, so the main fields fail.
            Assert.False(ReceivedJ1939MessageValidator.MainMessageFieldsValid(message));
        }

        [Fact]
        public void SpeedExtractor_TakesTheFrontAxleSpeedOfEbc2()
        {
            // Front axle 0x3200 at 1/256 km/h per bit = 50 km/h; every wheel delta byte 141 = +1 km/h.
            var buffer = ReceiveBuffer(0xFEBF, 0x00, 0x00, 0xFF, 0x00, 0x32, 141, 141, 141, 141, 141, 141);
            var ebc2 = ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(buffer, buffer.Length, false);

            // Data bytes 0 and 1 (0x00, 0x32) give 0x3200 = 12800, and 12800 / 256 = 50 km/h. The
            // wheel deltas leave the front axle speed unchanged.
            Assert.Equal(50f, J1939VehicleSpeedExtractor.GetVehicleSpeedFromMessage(ebc2, false));
        }

        [Fact]
        public void SpeedExtractor_IgnoresLessPreferredTypeWhilePreferredTypeIsFresh()
        {
            // CCVS speed 0x6400 at 1/256 km/h per bit = 100 km/h.
            var ccvsBuffer = ReceiveBuffer(0xFEF1, 0x00, 0x00, 0xFF, 0x00, 0x00, 0x64, 0x00, 0x00, 0x00, 0x00, 0x00);
            var ccvs = ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(ccvsBuffer, ccvsBuffer.Length, false);
            // The preference order is CCVS first, then EBC2.
            var extractor = new J1939VehicleSpeedExtractor(new[] { "CCVS", "EBC2" });
            var ebc2Buffer = ReceiveBuffer(0xFEBF, 0x00, 0x00, 0xFF, 0x00, 0x64, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00);
            var ebc2 = ReceivedJ1939Message.ConvertMessageInputBufferContentsToJ1939Message(ebc2Buffer, ebc2Buffer.Length, false);
            Assert.Equal("EBC2", ebc2.Acronym);

            // CCVS data bytes 1 and 2 (0x00, 0x64) give 0x6400 = 25600, and 25600 / 256 = 100
            // km/h.
            Assert.Equal(100f, extractor.GetVehicleSpeedFromPreferredMessageType(ccvs, false));
            // This EBC2 also encodes 100 km/h, but it comes straight after a CCVS, so null is
            // returned and the preferred source stands.
            Assert.Null(extractor.GetVehicleSpeedFromPreferredMessageType(ebc2, false));
        }
    }
}
