using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using QuavoRix;

using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Velbebex.Common;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// An SAE J2534 struct representing a single message (messages can contain multiple CAN frames) sent to or received from the
    /// Pass-Thru interface.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PassThruMessage
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="protocolId"></param>
        public PassThruMessage(uint protocolId)
        {
            // The constructor is the only place ProtocolID is written, so a message keeps its
            // protocol for life; XML loading goes through here too.
            ProtocolID      = protocolId;
            RxStatus        = 0;
            TxFlags         = 0;
            Timestamp       = 0;
            ExtraDataIndex  = 0;
            _dataSize       = 0;

            // 4128 matches the SizeConst on _data, so the marshaller always finds a buffer of the
            // size the native struct declares.
            _data = new byte[4128];
        }

        /// <summary>
        /// Protocol Id.  Use the getter with the <see cref="Protocol"/> property.  There is no setter property
        /// for this protocol in this class to avoid confusion.  It is only set through the set of the this struct
        /// through the constructor.
        /// </summary>
        internal readonly uint ProtocolID;

        /// <summary>
        /// Returns the value of <see cref="ProtocolID"/> as a <see cref="J2534ProtocolId"/> enum.
        /// </summary>
        public readonly J2534ProtocolId Protocol => (J2534ProtocolId)ProtocolID;

        /// <summary>
        /// RxStatus flags.
        /// </summary>
        public RxStatus RxStatus;
        /// <summary>
        /// TxFlags.
        /// </summary>
        public TxFlags TxFlags;

        /// <summary>
        /// Timestamp of the PassThruMessage.  This is the number of microseconds from when the J2534DLL began timing.
        /// </summary>
        public uint     Timestamp;
        /// <summary>
        /// Size of the data.
        /// </summary>
        private uint     _dataSize;
        /// <summary>
        /// Unsupported data sitting after the <see cref="_data"/> that is normally empty.
        /// </summary>
        public uint     ExtraDataIndex;

        /// <summary>
        /// Data array.  The actual length of the data is in <see cref="_dataSize"/>;
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4128)]
        private readonly byte[] _data;

        /// <summary>
        /// Size of the data.  Value of this property is from <see cref="_dataSize"/>.
        /// </summary>
        public readonly uint DataSize => _dataSize;

        /// <summary>
        /// Gets the marshalled byte array; setting copies the value into it and updates <see cref="DataSize"/>.
        /// </summary>
        public byte[] Data
        {
            readonly get => _data;
            set
            {
                // DataSize follows the source length, not the buffer length; a null value leaves
                // the buffer contents alone but marks them as empty.
                _dataSize = value == null ? 0 : (uint)value.Length;

                if (value != null)
                {
                    // Copies into the fixed buffer rather than replacing it, so the marshalled
                    // array keeps its 4128 bytes; a value longer than 4128 makes Array.Copy throw
                    // after _dataSize has already been changed.
                    Array.Copy(value, _data, DataSize);
                }
            }
        }

        /// <summary>
        /// Returns true when the <see cref="RxStatus.Iso15765AddrType"/> flag is set and the protocol is <see cref="J2534ProtocolId.Iso15765"/>.
        /// Meaning 'true' is returned when the message was received after using extended addressing to send.
        /// </summary>
        public readonly bool ReceivedMessageUsesExtendedAddressing
        {
            get
            {
                return Protocol == J2534ProtocolId.Iso15765
                    && RxStatus.HasFlag(RxStatus.Iso15765AddrType);
            }
        }
        /// <summary>
        /// Returns true when the <see cref="TxFlags.Iso15765AddrType"/> bit is set and the protocol is <see cref="J2534ProtocolId.Iso15765"/>.
        /// </summary>
        public readonly bool UsesExtendedAddressingWhenSending
        {
            get
            {
                return Protocol == J2534ProtocolId.Iso15765
                    && TxFlags.HasFlag(TxFlags.Iso15765AddrType);
            }
        }
        /// <summary>
        /// Returns the CAN ID that was detected for this message if it has one.
        /// </summary>
        public readonly uint? ReceivedMessageCanId
        {
            get
            {
                uint? result = null;

                if (ProtocolSupportsCanId)
                {
                    // Checks the full buffer length, not DataSize, so the first four bytes are
                    // read even when fewer were received.
                    if (Data.Length >= 4)
                    {
                        // When using extended addressing with regards to the ISO 15765 boolean, then the CAN ID is determined by the data content of
                        // the message and that is handled elsewhere.
                        if (!ReceivedMessageUsesExtendedAddressing)
                        {
                            // For CAN and ISO 15765 the first four data bytes hold the CAN ID in
                            // big-endian order, e.g. 00 00 07 E8 gives 0x7E8.
                            result = BigEndianBitConverter.ToUInt32(Data, 0);
                        }
                    }
                }

                return result;
            }
        }
        /// <summary>
        /// Returns true when the protocol has a CAN ID anywhere in the message.
        /// </summary>
        public readonly bool ProtocolSupportsCanId
        {
            get
            {
                bool result = Protocol == J2534ProtocolId.Can
                           || Protocol == J2534ProtocolId.Iso15765;

                return result;
            }
        }
        /// <summary>
        /// Returns, if possible, the ID size of the message being sent.
        /// </summary>
        public readonly CanIdSize? CanIdSizeForMessageSending
        {
            get
            {
                CanIdSize? result = null;

                if (ProtocolSupportsCanId)
                {
                    // When the 29-bit flag is clear, an 11-bit ID is assumed.
                    if (TxFlags.HasFlag(TxFlags.Can29BitId))
                    {
                        result = CanIdSize.TwentyNineBit;
                    }
                    else
                    {
                        result = CanIdSize.ElevenBit;
                    }
                }

                return result;
            }
        }
        /// <summary>
        /// Returns, if possible, the ID size of the message received.
        /// </summary>
        public readonly CanIdSize? ReceivedMessageCanIdSize
        {
            get
            {
                CanIdSize? result = null;

                if (ProtocolSupportsCanId)
                {
                    // Same rule as for sending, but read from the receive status flags.
                    if (RxStatus.HasFlag(RxStatus.Can29BitId))
                    {
                        result = CanIdSize.TwentyNineBit;
                    }
                    else
                    {
                        result = CanIdSize.ElevenBit;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Creates a PassThruMessage from a serialized XML string.
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static PassThruMessage FromXml(string xml)
        {
            var serializer = new XmlSerializer(typeof(PassThruMessageSerializable));

            using (var reader = new StringReader(xml))
            {
                // Throws if the XML is malformed or has a different root element than
                // "PassThruMessage".
                var serializableObject = (PassThruMessageSerializable)(serializer.Deserialize(reader));
                var message = serializableObject.ToPassThruMessage();

                return message;
            }
        }
        /// <summary>
        /// Creates an XML string from this PassThruMessage.
        /// </summary>
        /// <returns></returns>
        public readonly string ToXml()
        {
            var serializableObject  = new PassThruMessageSerializable(this);
            var serializer          = new XmlSerializer(typeof(PassThruMessageSerializable));

            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, serializableObject);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Gets a copy of the data in a byte array of length <see cref="DataSize"/>.
        /// </summary>
        /// <returns></returns>
        public readonly byte[] GetDataWithoutPadding()
        {
            // Padding beyond DataSize is dropped so that XML and hex output show only the bytes
            // actually in use.
            return _data.CopyToNewArrayOfLength((int)DataSize);
        }

        /// <summary>
        /// Serializable version of PassThruMessage.
        /// </summary>
        [Serializable]
        [XmlRoot("PassThruMessage")]
        public class PassThruMessageSerializable
        {
            /// <summary>
            /// Ctor.
            /// </summary>
            public PassThruMessageSerializable() { }
            /// <summary>
            /// Ctor that takes a message to create from.
            /// </summary>
            /// <param name="message"></param>
            public PassThruMessageSerializable(PassThruMessage message)
            {
                Protocol        = (uint)message.Protocol;
                RxStatus        = (uint)message.RxStatus;
                TxFlags         = (uint)message.TxFlags;
                Timestamp       = message.Timestamp;
                ExtraDataIndex  = message.ExtraDataIndex;
                // Only the used bytes are stored; on load the Data setter rebuilds DataSize from
                // this length.
                Data            = message.GetDataWithoutPadding();
            }

            /// <summary>
            /// Protocol Id property.
            /// </summary>
            public uint Protocol { get; set; }

            /// <summary>
            /// RxStatus property.
            /// </summary>
            public uint RxStatus { get; set; }

            /// <summary>
            /// TxFlags property.
            /// </summary>
            public uint TxFlags { get; set; }

            /// <summary>
            /// Timestamp property.
            /// </summary>
            public uint Timestamp { get; set; }

            /// <summary>
            /// Unsupported data index from J2534 passthru message structure.
            /// </summary>
            public uint ExtraDataIndex { get; set; }
            /// <summary>
            /// Data property.
            /// </summary>
            [XmlElement(DataType = "hexBinary")]
            public byte[] Data { get; set; }

            /// <summary>
            /// Creates a PassThruMessage from this XML serializable version.
            /// </summary>
            /// <returns></returns>
            public PassThruMessage ToPassThruMessage()
            {
                var message = new PassThruMessage(Protocol)
                {
                    RxStatus        = (RxStatus)RxStatus,
                    TxFlags         = (TxFlags)TxFlags,
                    Timestamp       = Timestamp,
                    ExtraDataIndex  = ExtraDataIndex,
                    Data            = Data
                };

                return message;
            }
        }
        /// <summary>
        /// Returns data as a hexidecimal string form. Good for display purposes.
        /// </summary>
        /// <param name="maximumByteCount"></param>
        /// <returns></returns>
        public readonly string GetDataAsHexString(int maximumByteCount = 0)
        {
            string result;
            byte[] noPaddingData = GetDataWithoutPadding();

            // A value of zero or below means no limit; when the data is cut short, " .. " marks
            // the truncation, e.g. a limit of 2 on 01 02 03 shows the first two bytes then " .. ".
            if (maximumByteCount > 0 && noPaddingData.Length > maximumByteCount)
            {
                noPaddingData   = noPaddingData.Take(maximumByteCount).ToArray();
                result          = $"[{noPaddingData.ToHexString()} .. ]";
            }
            else
            {
                result = $"[{noPaddingData.ToHexString()}]";
            }

            return result;
        }

        public readonly UdsDidResponseData GetSingleUdsDidResponseValue()
        {
            UdsDidResponseData result = null;

            if (Protocol == J2534ProtocolId.Iso15765 || Protocol == J2534ProtocolId.Can)
            {
                byte[] cleanData = GetDataWithoutPadding();

                // Byte 4 follows the four CAN ID bytes; 0x62 is the positive reply to a read by
                // identifier, with the two-byte DID at 5 and the value from 7.
                if (cleanData.ValueAtIndexEquals(4, (byte)UdsResponseServiceId.ReadDataByIdentifier) && cleanData.IndexIsInRange(7))
                {
                    ushort did      = BigEndianBitConverter.ToUInt16(cleanData, 5);
                    byte[] value    = cleanData.Subarray(7);

                    result = new UdsDidResponseData(did, value);
                }
            }

            return result;
        }
    }
}
