/*
 * Tests each protocol decoder plug-in by building a sampled waveform with Wave, decoding it
 * through SerialDecodingEngine and checking each packet's type, values, label and error text. Each
 * test turns a bit string into voltage levels held for a fixed number of samples at a chosen
 * sample interval. The bit strings come from the Frames helpers, from Wave.Bits (most significant
 * bit first) or from Wave.Lsb (least significant bit first). Options passed to Decode are
 * "name=value" strings, which Wave splits at '=' into the engine's option dictionary. The last
 * test checks that plug-in discovery in the test output folder finds exactly the twelve decoder
 * types used here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Xunit;
using static Velbebex.GarraRio.ProtocolDecoderPlugins.Tests.Frames;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins.Tests
{
    /// <summary>
    /// Each decoder plug-in decodes a waveform the test makes, through GarraRio's decode engine.
    /// </summary>
    public class DecoderTests
    {
        // ---------- CAN ----------

        static Wave CanWave(params string[] frames)
        {
            // The 100 leading samples give ten recessive bit times of idle before the first frame.
            var wave = new Wave(0.2e-6).Hold(100, 2.5);          // 500 kbit/s, 10 samples a bit, recessive idle
            // The frames are joined with no idle inserted between them; a '0' is a dominant bit
            // and any other character is recessive.
            foreach (char b in string.Concat(frames))
                wave.Hold(10, b == '0' ? 3.5 : 2.5);              // CAN_H: dominant 3.5 V, recessive 2.5 V
            return wave;
        }

        [Fact]
        public void Can_DecodesDataExtendedAndRemoteFrames()
        {
            // The expected extended ID of 0x48D is 0x12345678 >> 18, the top 11 of its 29 bits, so
            // for an extended frame the decoder's ID value holds only that part.
            var packets = CanWave(CanFrame(0x123, false, false, new byte[] { 0xDE, 0xAD }),
                CanFrame(0x12345678, true, false, new byte[] { 0x01 }),
                CanFrame(0x456, false, true, new byte[0])).Decode(new CanHighProtocolPlugin());

            Assert.Equal(new[] { "Data", "Extended Data", "Remote" }, packets.Select(p => p.Type));
            Assert.All(packets, p => Assert.Equal("", p.Error));
            Assert.Equal("0x123", packets[0].Values["ID"]);
            Assert.Equal("2", packets[0].Values["DLC"]);
            // Data bytes are joined into one hex number, so 0xDE then 0xAD reads "0xDEAD"; the DLC
            // of 2 is the count of those bytes.
            Assert.Equal("0xDEAD", packets[0].Values["Data bytes"]);
            Assert.Equal("0x48D", packets[1].Values["ID"]);
            Assert.Equal("0x01", packets[1].Values["Data bytes"]);
            Assert.Equal("0x456", packets[2].Values["ID"]);
        }

        [Fact]
        public void Can_BadCrcIsLabelled()
        {
            var packets = CanWave(CanFrame(0x123, false, false, new byte[] { 0x55 }, badCrc: true),
                CanFrame(0x12345678, true, false, new byte[] { 0x01 }, badCrc: true)).Decode(new CanHighProtocolPlugin());

            // Both frames still come out as packets, so a bad CRC is reported in Error rather than
            // dropping the frame.
            Assert.Equal(2, packets.Count);
            Assert.All(packets, p => Assert.Equal("Error: CRC", p.Error));
        }

        [Fact]
        public void Can_AChannelsOwnThresholdWinsOverThePluginsAndTheCommonOne()
        {
            // CAN_H between 0 and 1 V: below the plug-in's 2.7 V, so only the channel's own threshold finds the frame.
            var wave = new Wave(0.2e-6).Hold(100, 0);
            // The dominant level is 1 V and the recessive level is 0 V, all below the plug-in's
            // own level.
            foreach (char b in CanFrame(0x123, false, false, new byte[] { 0x55 }))
                wave.Hold(10, b == '0' ? 1 : 0);

            // A common threshold of 0.5 V on its own finds nothing, so the plug-in's level wins
            // over it.
            Assert.Empty(wave.Decode(new CanHighProtocolPlugin(), "threshold=0.5"));
            // "threshold.0" sets channel 0's own level to 0.5 V, which decodes the frame even
            // though the common value is 5 V.
            Assert.Equal("0x123", wave.Decode(new CanHighProtocolPlugin(), "threshold=5", "threshold.0=0.5").Single().Values["ID"]);
        }

        // ---------- UART ----------

        static Wave Uart(double high, double low, params string[] frames)
        {
            // The interval gives 16 samples per bit at 57600 baud, and 32 samples at the idle
            // level make two bit times before the first frame.
            var wave = new Wave(1.0 / 57600 / 16).Hold(32, high);
            foreach (string frame in frames)
                foreach (char b in frame + "11")
                    wave.Hold(16, b == '1' ? high : low);
            return wave;
        }

        [Fact]
        public void Uart_DecodesBytes()
        {
            // The ASCII codes of 'H', 'i' and '!' are 0x48, 0x69 and 0x21.
            var packets = Uart(3.3, 0, UartFrame('H'), UartFrame('i'), UartFrame('!')).Decode(new UartProtocolDecoder());

            Assert.Equal(new[] { "0x48", "0x69", "0x21" }, packets.Select(p => p.Values["Data bytes"]));
            Assert.All(packets, p => Assert.Equal("", p.Error));
        }

        [Fact]
        public void Uart_ParityAndStopBitErrorsAreLabelled()
        {
            // RS232 polarity (a 1 is the low level), decoded inverted, with even parity and one parity bit.
            var packets = Uart(-5, 5, UartFrame(0x41, "0"), UartFrame(0x43, "0"), UartFrame(0x44, "0", stop: "0"))
                .Decode(new UartProtocolDecoder(), "invert=on", "Parity=Even", "Parity Bits=1");

            // The data byte is still reported when its parity or stop bit is wrong.
            Assert.Equal(new[] { "0x41", "0x43", "0x44" }, packets.Select(p => p.Values["Data bytes"]));
            // 0x41 has two set bits, so parity 0 is even and passes. 0x43 has three set bits, so
            // its 0 parity bit fails. 0x44's parity is right, but its stop bit is 0.
            Assert.Equal(new[] { "", "Error: Even Parity", "Error: In Stop Bit" }, packets.Select(p => p.Error));
        }

        [Fact]
        public void Uart_ChosenParityDecodesItsParityBit()
        {
            // Even parity chosen, the parity bits' width left as the plug-in gives it.
            var packets = Uart(3.3, 0, UartFrame(0x41, "0"), UartFrame(0x43, "1")).Decode(new UartProtocolDecoder(), "Parity=Even");

            Assert.Equal(new[] { "0x41", "0x43" }, packets.Select(p => p.Values["Data bytes"]));
            Assert.Equal(new[] { "", "" }, packets.Select(p => p.Error));
            // The Parity Bits value shows the bit as received.
            Assert.Equal(new[] { "0", "1" }, packets.Select(p => p.Values["Parity Bits"]));
        }

        // ---------- LIN ----------

        static Wave LinWave(params string[] frames)
        {
            // There is no idle hold, so the wave starts on the frame string's first bit; 16
            // samples per bit at 19200 baud, with a 1 at 12 V.
            var wave = new Wave(1.0 / 19200 / 16);
            foreach (char b in string.Concat(frames)) wave.Hold(16, b == '1' ? 12 : 0);
            return wave;
        }

        [Fact]
        public void Lin_DecodesFrames()
        {
            var packets = LinWave(LinFrame(0x10, new byte[] { 0x12, 0x34 }), LinFrame(0x05, new byte[] { 0xF0, 0x20, 0x01 }))
                .Decode(new LinDecoder());

            Assert.Equal(2, packets.Count);
            // The PID adds the two LIN parity bits above the 6-bit ID. For ID 0x10, P0 =
            // ID0^ID1^ID2^ID4 = 1 and P1 = !(ID1^ID3^ID4^ID5) = 0, giving 0x50. For ID 0x05, P0 =
            // 0 and P1 = 1, giving 0x85.
            Assert.Equal(new[] { "0x50", "0x85" }, packets.Select(p => p.Values["PID"]));
            Assert.Equal(new[] { "0x1234", "0xF02001" }, packets.Select(p => p.Values["Data bytes"]));
            Assert.All(packets, p => Assert.Equal("Unconditional", p.Label));
            Assert.All(packets, p => Assert.Equal("", p.Error));
        }

        [Fact]
        public void Lin_EveryIdentifierPassesItsParityAndAWrongParityBitIsLabelled()
        {
            var packets = LinWave(Enumerable.Range(0, 64).Select(id => LinFrame(id, new byte[] { 0x12 })).ToArray())
                .Decode(new LinDecoder());
            // Every one of the 64 six-bit identifiers yields one packet with no parity error.
            Assert.Equal(64, packets.Count);
            Assert.All(packets, p => Assert.Equal("", p.Error));
            // Packet 60 carries identifier 0x3C, which is labelled Diagnostic.
            Assert.Equal("Diagnostic", packets[60].Label);

            var wrong = LinWave(LinFrame(0x2A, new byte[] { 0x12 }, badParity: true)).Decode(new LinDecoder());
            Assert.Equal("Error: Parity", wrong.Single().Error);
        }

        [Fact]
        public void Lin_ChecksumErrorIsLabelledForEnhancedAndClassicSums()
        {
            var enhanced = LinWave(LinFrame(0x10, new byte[] { 0x12, 0x34 }, badChecksum: true)).Decode(new LinDecoder());
            // Only the start of the error text is checked.
            Assert.StartsWith("Error: Checksum", enhanced.Single().Error);

            // A classic sum leaves the PID out, so the enhanced frame's checksum is wrong for it.
            var classic = LinWave(LinFrame(0x10, new byte[] { 0x12, 0x34 })).Decode(new LinDecoder(), "Checksum=Classic");
            Assert.StartsWith("Error: Checksum", classic.Single().Error);
        }

        // ---------- I2C ----------

        [Fact]
        public void I2c_DecodesAddressesDataAndReservedAddressLabels()
        {
            // Each Bits call is eight bits followed by the acknowledge bit (0 for acknowledged, 1
            // for not). The three transactions are a write to 1010000, a write to the all-zero
            // address, and a byte starting 11110 with the read bit set.
            var bus = new I2cBus()
                .Start().Bits("1010000" + "0" + "0").Bits(Wave.Bits(0xA5, 8) + "0").Bits(Wave.Bits(0x3C, 8) + "1").Stop()
                .Start().Bits("0000000" + "0" + "0").Bits(Wave.Bits(0x06, 8) + "0").Stop()
                .Start().Bits("1111010" + "1" + "0").Bits(Wave.Bits(0x5A, 8) + "0").Stop();
            var packets = bus.Wave.Decode(new I2cProtocolDecoder());

            Assert.Equal(new[] { "Address(7)", "Data", "Data", "Address(7)", "Data", "Address(10)", "Address(Byte)" }, packets.Select(p => p.Type));
            // By default the Address value is the whole first byte, 0xA0, with its write bit 0
            // still in it.
            Assert.Equal("0xA0", packets[0].Values["Address"]);
            Assert.Equal("Write", packets[0].Values["Read/Write"]);
            Assert.Equal(new[] { "0xA5", "0x3C" }, packets.Skip(1).Take(2).Select(p => p.Values["Data bytes"]));
            Assert.Equal("1", packets[2].Values["Acknowledge"]);
            // The all-zero address is labelled as the general call.
            Assert.Equal("General Call Address", packets[3].Label);
            // The 11110 prefix marks 10-bit addressing, and the byte that follows, 0x5A, comes out
            // as a separate Address(Byte) packet.
            Assert.Equal("10-bit Address", packets[5].Label);
            Assert.Equal("Read", packets[5].Values["Read/Write"]);
            Assert.Equal("0x5A", packets[6].Values["Address"]);
        }

        [Fact]
        public void I2c_SevenBitModeShowsTheAddressWithoutTheReadWriteBit()
        {
            var bus = new I2cBus().Start().Bits("1010000" + "1" + "0").Bits(Wave.Bits(0x3C, 8) + "1").Stop();
            var packets = bus.Wave.Decode(new I2cProtocolDecoder(), "AddressingMode=7 Bit Address");

            // In seven-bit mode the same 1010000 address shows as 0x50, without the read/write
            // bit.
            Assert.Equal("0x50", packets[0].Values["Address"]);
            Assert.Equal("Read", packets[0].Values["Read/Write"]);
        }

        // ---------- SPI ----------

        [Fact]
        public void Spi_DecodesBytesWhileChipSelectIsLow()
        {
            // The columns are data, clock and chip select; the wave starts idle with chip select
            // high.
            var wave = new Wave(1e-6).Hold(4, 0, 0, 3.3);
            Action<string, double> send = (bits, cs) =>
            {
                // Each bit spans four samples, two with the clock low and two with it high, and
                // the data is held across both halves.
                foreach (char b in bits) { double d = b == '1' ? 3.3 : 0; wave.Hold(2, d, 0, cs).Hold(2, d, 3.3, cs); }
            };
            // Chip select falls two samples before the first clock.
            wave.Hold(2, 0, 0, 0);
            send(Wave.Bits(0xA5, 8) + Wave.Bits(0x3C, 8), 0);
            wave.Hold(4, 0, 0, 3.3);
            send(Wave.Bits(0xFF, 8), 3.3);                        // chip select high: no bits
            wave.Hold(2, 0, 0, 0);
            send(Wave.Bits(0x7E, 8), 0);
            wave.Hold(4, 0, 0, 3.3);

            var packets = wave.Decode(new SpiProtocolPlugin());

            // The 0xFF sent while chip select was high is not among the packets.
            Assert.Equal(new[] { "0xA5", "0x3C", "0x7E" }, packets.Select(p => p.Values["Data bytes"]));
        }

        // ---------- I2S ----------

        [Fact]
        public void I2s_DecodesOneWordPerWordSelectPhase()
        {
            int[] words = { 0x1111, 0x1234, 0xABCD, 0x0F0F, 0x2222, 0x3333 };   // left, right, left, ...
            string data = string.Concat(words.Select(w => Wave.Bits(w, 16)));
            var wave = new Wave(1e-6);
            for (int j = 0; j < data.Length; j++)
            {
                // Word select leads the word's most significant bit by one clock.
                double ws = ((j + 1) / 16 % 2 == 1) ? 3.3 : 0, d = data[j] == '1' ? 3.3 : 0;
                wave.Hold(2, d, 0, ws).Hold(2, d, 3.3, ws);
            }

            var packets = wave.Decode(new I2sProtocolPlugin(), "order=msb");

            // 0x1111 is not expected, and only the first four packets are compared, so the
            // decoder's result for 0x3333 is not checked.
            Assert.Equal(new[] { "0x1234", "0xABCD", "0x0F0F", "0x2222" }, packets.Take(4).Select(p => p.Values["Data"]));
        }

        [Fact]
        public void I2s_DecodesMostSignificantBitFirstByDefault()
        {
            int[] words = { 0x1111, 0x1234, 0xABCD, 0x0F0F };
            string data = string.Concat(words.Select(w => Wave.Bits(w, 16)));
            var wave = new Wave(1e-6);
            for (int j = 0; j < data.Length; j++)
            {
                double ws = ((j + 1) / 16 % 2 == 1) ? 3.3 : 0, d = data[j] == '1' ? 3.3 : 0;
                wave.Hold(2, d, 0, ws).Hold(2, d, 3.3, ws);
            }

            var packets = wave.Decode(new I2sProtocolPlugin());

            Assert.Equal(new[] { "0x1234", "0xABCD" }, packets.Take(2).Select(p => p.Values["Data"]));
        }

        // ---------- USB ----------

        static string UsbPacket(int pid, string payload)
        {
            // The 8-bit sync is followed by the PID's four bits least significant first, then
            // their complement. For ACK (0x2) that is "0100" then "1011".
            string bits = "00000001" + Wave.Lsb(pid, 4) + Wave.Lsb(~pid & 0xF, 4) + payload;
            var stuffed = new StringBuilder();
            int ones = 0;
            foreach (char b in bits)
            {
                stuffed.Append(b);
                // The count of consecutive ones restarts at any 0 and after each inserted 0.
                ones = b == '1' ? ones + 1 : 0;
                // A 0 goes in after every sixth consecutive 1, counting the sync's final 1 as
                // well.
                if (ones == 6) { stuffed.Append('0'); ones = 0; }
            }
            return stuffed.ToString();
        }

        [Fact]
        public void Usb_DecodesPacketsWithBitStuffing()
        {
            // Eight samples per bit at 12 Mbit/s, with ten bit times of idle at the high level
            // first.
            var wave = new Wave(1.0 / 12e6 / 8).Hold(80, 3.3);
            foreach (string packet in new[] {
                UsbPacket(0x5, Wave.Lsb(0x123, 11) + Wave.Lsb(0x0A, 5)),                              // SOF, frame 0x123
                UsbPacket(0x1, Wave.Lsb(0x15, 7) + Wave.Lsb(0x3, 4) + Wave.Lsb(0x0A, 5)),             // OUT, address 0x15, endpoint 3
                UsbPacket(0x3, Wave.Lsb(0xFF, 8) + Wave.Lsb(0xFF, 8) + Wave.Lsb(0x1234, 16)),        // DATA0 FF FF
                UsbPacket(0x2, "") })                                                                // ACK
            {
                // Each packet's NRZI starts from the idle high level that the previous hold ended
                // on.
                double level = 3.3;
                foreach (char b in packet)
                {
                    if (b == '0') level = level > 0 ? 0 : 3.3;   // NRZI: a 0 is a change
                    wave.Hold(8, level);
                }
                wave.Hold(16, 0).Hold(100, 3.3);                 // end of packet: two bits SE0, then idle J
            }

            var packets = wave.Decode(new UsbSingleEndedPlugin());

            Assert.Equal(new[] { "Token SOF", "Token OUT", "DATA0", "Handshake ACK" }, packets.Select(p => p.Type));
            // The frame number is shown in decimal: 0x123 is 291.
            Assert.Equal("291", packets[0].Values["Frame Number"]);
            Assert.Equal(new[] { "0x15", "0x3" }, new[] { packets[1].Values["Address"], packets[1].Values["EndPoint"] });
            Assert.Equal("0xFFFF", packets[2].Values["Data"]);
            // The 16 bits after the two data bytes are reported as the CRC, 0x1234 as sent.
            Assert.Equal("0x1234", packets[2].Values["CRC"]);
            // The Packet ID shows the 4-bit PID most significant bit first.
            Assert.Equal("0010", packets[3].Values["Packet ID"]);
        }

        // ---------- FlexRay ----------

        static string FlexRayFrame(int frameId, byte[] payload)
        {
            // This 40-bit header puts the frame ID in bits 24 to 34, the payload length in
            // two-byte words in bits 17 to 23 (2 bytes give 1), the constant 0x2AA in bits 6 to 16
            // and 3 in the low six bits. Of the top bits, only bit 37 is set.
            long header = (0L << 39) | (0L << 38) | (1L << 37) | ((long)frameId << 24) | ((long)(payload.Length / 2) << 17) | (0x2AAL << 6) | 3;
            // Shifting by 32, 24, 16, 8 and 0 yields the header's five bytes, most significant
            // first. The payload and three fixed trailer bytes follow.
            var bytes = Enumerable.Range(0, 5).Select(i => (int)(header >> (32 - 8 * i)) & 0xFF)
                .Concat(payload.Select(b => (int)b)).Concat(new[] { 0x12, 0x34, 0x56 });
            // The frame starts with five low bits and then a 1; each byte is preceded by "10". It
            // ends with "01" and then 20 idle high bits.
            return "00000" + "1" + string.Concat(bytes.Select(b => "10" + Wave.Bits(b, 8))) + "01" + new string('1', 20);
        }

        [Fact]
        public void FlexRay_DecodesFramesAndRejectsFrameIdZero()
        {
            // Ten samples of 10 ns give 100 ns per bit.
            var wave = new Wave(1e-8).Hold(100, 3.3);
            foreach (char b in FlexRayFrame(5, new byte[] { 0xAB, 0xCD }) + FlexRayFrame(0, new byte[] { 0x01, 0x02 }))
                wave.Hold(10, b == '1' ? 3.3 : 0);

            var packets = wave.Decode(new FlexRayProtocolDecoder());

            // The frame with ID 0 still produces a packet, and it carries the error.
            Assert.Equal(2, packets.Count);
            Assert.Equal("0x005", packets[0].Values["Frame ID"]);
            Assert.Equal("0xABCD", packets[0].Values["Payload"]);
            Assert.Equal("", packets[0].Error);
            Assert.Equal("Error: FrameID Invalid", packets[1].Error);
        }

        // ---------- DMX512 ----------

        [Fact]
        public void Dmx512_DecodesStartCodeAndChannelSlots()
        {
            // One sample per microsecond and four samples per bit give 4 µs bits, after 20 µs of
            // idle high.
            var wave = new Wave(1e-6).Hold(20, 5);
            Action<int[]> packet = slots =>
            {
                // A 25-bit (100 µs) low break, a 3-bit mark, then each slot as a 0 start bit,
                // eight bits least significant first and two 1 stop bits, then 12 idle bits.
                string bits = new string('0', 25) + "111" + string.Concat(slots.Select(s => "0" + Wave.Lsb(s, 8) + "11")) + new string('1', 12);
                foreach (char b in bits) wave.Hold(4, b == '1' ? 5 : 0);
            };
            packet(new[] { 0x00, 0x11, 0x22, 0x80 });
            packet(new[] { 0x00, 0xFF });

            var packets = wave.Decode(new Dmx512ProtocolPlugin());

            Assert.Equal(new[] { "0x00", "0x00" }, packets.Select(p => p.Values["Start Code"]));
            // The slots after the start code are joined into one hex string: 0x11, 0x22, 0x80
            // reads "0x112280".
            Assert.Equal(new[] { "0x112280", "0xFF" }, packets.Select(p => p.Values["Channel Data"]));
        }

        // ---------- DCC ----------

        [Fact]
        public void Dcc_DecodesPacketsFromPulseWidths()
        {
            var wave = new Wave(2e-6);
            Action<string> bits = s =>
            {
                foreach (char b in s) { int half = b == '1' ? 29 : 58; wave.Hold(half, 15).Hold(half, -15); }   // 58 us / 116 us halves
            };
            // Each packet's last byte is the XOR of the others: 0x03 ^ 0x3F = 0x3C, and 0xFF ^
            // 0x00 = 0xFF.
            foreach (var packet in new[] { new[] { 0x03, 0x3F, 0x3C }, new[] { 0xFF, 0x00, 0xFF } })
                bits(new string('1', 14) + string.Concat(packet.Select(b => "0" + Wave.Bits(b, 8))) + "1");
            // The trailing run of ones follows the last packet's closing bit.
            bits(new string('1', 14));

            var packets = wave.Decode(new DigitalCommandControlPlugin());

            // The bytes are shown in decimal, separated by spaces.
            Assert.Equal(new[] { "3 63 60", "255 0 255" }, packets.Select(p => p.Values["Data bytes"]));
        }

        // ---------- 1-Wire ----------

        [Fact]
        public void OneWire_DecodesRomAfterResetPulse()
        {
            // The holds are 50 µs idle, a 480 µs low reset, 30 µs high, a 120 µs low presence
            // pulse, then 300 µs high.
            var wave = new Wave(1e-6).Hold(50, 5).Hold(480, 0).Hold(30, 5).Hold(120, 0).Hold(300, 5);  // reset, presence
            var bytes = new[] { 0x33, 0x28, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x9A };
            // Bits go least significant first, each slot 70 µs long: a 1 is 6 µs low then 64 µs
            // high, and a 0 is 60 µs low then 10 µs high.
            foreach (char b in string.Concat(bytes.Select(x => Wave.Lsb(x, 8))))
                if (b == '1') wave.Hold(6, 0).Hold(64, 5); else wave.Hold(60, 0).Hold(10, 5);

            var packet = wave.Decode(new OneWireProtocolPlugin()).Single();

            Assert.Equal("0x33", packet.Values["Command"]);
            Assert.Equal("0x28", packet.Values["Family Code"]);
            // The six middle bytes make up the serial number in the order sent.
            Assert.Equal("0x010203040506", packet.Values["Serial Number"]);
            Assert.Equal("0x9A", packet.Values["CRC"]);
        }

        // ---------- ARINC 429 ----------

        [Fact]
        public void Arinc429_DecodesBipolarWords()
        {
            var wave = new Wave(1e-6).Hold(50, 0);
            foreach (var word in new[] { new { Label = 0x83, Sdi = 1, Data = 0x5A5A5, Ssm = 3 }, new { Label = 0x31, Sdi = 2, Data = 0x00001, Ssm = 0 } })
            {
                // The label goes most significant bit first; SDI, data and SSM go least
                // significant first; 32 bits in all with the final 1.
                string bits = Wave.Bits(word.Label, 8) + Wave.Lsb(word.Sdi, 2) + Wave.Lsb(word.Data, 19) + Wave.Lsb(word.Ssm, 2) + "1";
                // Each bit is 5 µs at +5 V or -5 V, then 5 µs back at 0 V, so 10 µs per bit; 60 µs
                // at 0 V separates the words.
                foreach (char b in bits) wave.Hold(5, b == '1' ? 5 : -5).Hold(5, 0);
                wave.Hold(60, 0);
            }

            var packets = wave.Decode(new Arinc429DecoderPlugin());

            Assert.Equal(new[] { "0x83", "0x31" }, packets.Select(p => p.Values["Label"]));
            Assert.Equal(new[] { "0x1", "0x2" }, packets.Select(p => p.Values["Source/Destination Id"]));
            // The data is shown as five hex digits, keeping leading zeros.
            Assert.Equal(new[] { "0x5A5A5", "0x00001" }, packets.Select(p => p.Values["Data"]));
            Assert.Equal(new[] { "0x3", "0x0" }, packets.Select(p => p.Values["Sign/Status Matrix"]));
        }

        // ---------- plug-in discovery ----------

        [Fact]
        public void Discovery_FindsAndCreatesEachPluginInTheOutputFolder()
        {
            // The application base directory is the test output folder, where the plug-in
            // assemblies sit.
            var plugins = ProtocolPluginDiscovery.Discover(AppDomain.CurrentDomain.BaseDirectory);

            // The names are sorted with the ordinal comparer, so the expected alphabetical list
            // does not depend on culture.
            Assert.Equal(new[] { "Arinc429DecoderPlugin", "CanHighProtocolPlugin", "DigitalCommandControlPlugin", "Dmx512ProtocolPlugin",
                "FlexRayProtocolDecoder", "I2cProtocolDecoder", "I2sProtocolPlugin", "LinDecoder", "OneWireProtocolPlugin",
                "SpiProtocolPlugin", "UartProtocolDecoder", "UsbSingleEndedPlugin" }, plugins.Select(p => p.GetType().Name).OrderBy(n => n, StringComparer.Ordinal));
        }
    }
}
