/*
 * Builds CAN, UART and LIN frames as strings of '0' and '1' in wire order, which the tests turn
 * into voltage levels; CanFrame adds its own CRC and stuffing, and LinFrame is built from
 * UartFrame bytes. I2cBus writes an I2C waveform directly.
 */
using System.Linq;
using System.Text;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins.Tests
{
    /// <summary>The bits of frames on the wire, line levels in time order (CAN with its CRC and stuffing, UART, LIN).</summary>
    static class Frames
    {
        static string CanCrc(string bits)
        {
            int r = 0;
            foreach (char b in bits)
            {
                // Each input bit XOR the register's top bit decides whether 0x4599 is xored in
                // after the 15-bit shift, and the result is returned as 15 bits, most significant
                // first.
                int next = (b - '0') ^ ((r >> 14) & 1);
                r = (r << 1) & 0x7FFF;
                if (next == 1) r ^= 0x4599;
            }
            return Wave.Bits(r, 15);
        }

        public static string CanFrame(int id, bool extended, bool remote, byte[] data, bool badCrc = false)
        {
            string rtr = remote ? "1" : "0";
            // A standard frame is SOF, an 11-bit ID, RTR, IDE 0 and r0. An extended frame is the
            // top 11 ID bits, SRR and IDE as 1, the low 18 bits, RTR and two 0s. The DLC follows,
            // and a remote frame sends no data.
            string head = "0" + Wave.Bits(extended ? id >> 18 : id, 11)
                + (extended ? "11" + Wave.Bits(id & 0x3FFFF, 18) + rtr + "00" : rtr + "00")
                + Wave.Bits(data.Length, 4) + string.Concat(remote ? new string[0] : data.Select(b => Wave.Bits(b, 8)));
            string crc = CanCrc(head);
            if (badCrc) crc = crc.Substring(0, 14) + (crc[14] == '1' ? "0" : "1");
            var stuffed = new StringBuilder();
            int run = 0; char last = ' ';
            foreach (char b in head + crc)
            {
                stuffed.Append(b);
                run = b == last ? run + 1 : 1; last = b;
                // After five equal bits the opposite bit is inserted and starts the next run, so
                // stuff bits count too.
                if (run == 5) { char s = b == '1' ? '0' : '1'; stuffed.Append(s); last = s; run = 1; }
            }
            // The unstuffed tail is the CRC delimiter, a dominant ACK slot, the ACK delimiter,
            // seven end-of-frame bits and three intermission bits.
            return stuffed + "1" + "0" + "1" + "1111111" + "111";
        }

        public static string UartFrame(int value, string parity = "", string stop = "1")
        {
            return "0" + Wave.Lsb(value, 8) + parity + stop;
        }

        public static string LinFrame(int id, byte[] data, bool badChecksum = false, bool badParity = false)
        {
            int p0 = ((id >> 0) ^ (id >> 1) ^ (id >> 2) ^ (id >> 4)) & 1;
            int p1 = 1 - (((id >> 1) ^ (id >> 3) ^ (id >> 4) ^ (id >> 5)) & 1);
            int pid = (id | (p0 << 6) | (p1 << 7)) ^ (badParity ? 0x40 : 0);
            int sum = id == 60 || id == 61 ? 0 : pid; // diagnostic frames take the classic sum
            // Sums above 255 wrap back in by subtracting 255, and the result is inverted: 0x50 +
            // 0x12 + 0x34 = 0x96 gives checksum 0x69.
            foreach (byte b in data) { sum += b; if (sum >= 256) sum -= 255; }
            int checksum = (~sum & 0xFF) ^ (badChecksum ? 1 : 0);
            return "11111" + new string('0', 13) + "1" + UartFrame(0x55) + UartFrame(pid)
                + string.Concat(data.Select(b => UartFrame(b))) + UartFrame(checksum) + new string('1', 12);
        }
    }

    /// <summary>An I2C bus at 1 µs a sample (SDA, SCL): STARTs, bits clocked 8 samples each, STOPs.</summary>
    class I2cBus
    {
        public readonly Wave Wave = new Wave(1e-6).Hold(8, 3.3, 3.3);
        double sda = 3.3;
        public I2cBus Start() { Wave.Hold(4, 0, 3.3).Hold(2, 0, 0); sda = 0; return this; }
        public I2cBus Bits(string bits)
        {
            // Each bit is 8 samples of SCL low 2, high 4 and low 2, with SDA held across the whole
            // high phase.
            foreach (char b in bits) { sda = b == '1' ? 3.3 : 0; Wave.Hold(2, sda, 0).Hold(4, sda, 3.3).Hold(2, sda, 0); }
            return this;
        }
        public I2cBus Stop() { Wave.Hold(2, 0, 0).Hold(4, 0, 3.3).Hold(8, 3.3, 3.3); return this; }
    }
}
